/*
 * Plain data shapes for firmware updates offered to the host. They hold an update's kind, product,
 * versions, link, size and details, its current step and percentage, and a counter of SyncUI calls
 * for the SSD tool page.
 */
using GBT_Comm_Fun;

namespace MB.CPNT.Internal.Storage
{
    public enum UpdateType
    {
        RecommendedUpdates,
        Firmware
    }

    public enum SetupStatus
    {
        None,
        Default,
        Downloading,
        Updating,
        Succeed,
        Complete
    }

    /// <summary>Where one update stands: its step and its percentage.</summary>
    public class StatusInfo
    {
        public SetupStatus StatusMsg { get; set; }
        public int ProgressValue { get; set; }
    }

    public class DetailInformation
    {
        public UpdateType Category { get; set; }
        public Category_ID_Enum ProductType { get; set; }
        public string Version { get; set; }
        public string Descriptions { get; set; }
        public string ReleasedDate { get; set; }
    }

    /// <summary>One firmware update offered to the host's update list.</summary>
    public class UpdateItemInfo
    {
        public UpdateType ItemType { get; set; }
        public Category_ID_Enum Product { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string NewVersion { get; set; }
        public bool RequireRestart { get; set; }
        public string Link { get; set; }
        public string FileSize { get; set; }
        public DetailInformation ItemDescription { get; set; }
        public StatusInfo Status { get; set; }
    }

    /// <summary>Counts the host's SyncUI calls for the Cap_SsdTool page.</summary>
    public class StorageIGBTTrackInfo
    {
        /// <summary>
        /// The count starts at zero and only grows, by one for each IncreaseSyncUI4Cap_SsdTool
        /// call.
        /// </summary>
        public int SyncUI4Cap_SsdTool { get; private set; }

        public void IncreaseSyncUI4Cap_SsdTool()
        {
            SyncUI4Cap_SsdTool++;
        }
    }
}
