using System.Collections.Generic;
using System.Globalization;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.Storage;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>Reads the disk library's replies and writes the update descriptions.</summary>
    public static class StorageDataConverter
    {
        private const string PhysicalDrivePrefix = "PhysicalDrive";

        /// <summary>The drives of a drive-set reply, or null when it holds none.</summary>
        public static List<ICStorageDiskDriveInfo> ToICStorageDiskDriveInfo(Device_Capability_Desp source)
        {
            if (source == null || source.Ext_Desp == null)
                return null;
            ICStorageTargetTypes target = ICStorageStringValue.ParseOutputParameter(source.Ext_Desp);
            string json = ICStorageStringValue.ExtractOutputParameterToString(target, source.Ext_Desp);
            if (string.IsNullOrWhiteSpace(json))
                return null;
            ICStorageOverallInfo info = (ICStorageOverallInfo)Json_Fun.From_Json_String(json, typeof(ICStorageOverallInfo));
            return info?.Infos;
        }

        /// <summary>The description of an update for the drive: it names the drive, which the writer reads back.</summary>
        public static string ToDetailInformationDescription(int physicalAddress)
        {
            return PhysicalDrivePrefix + physicalAddress.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToDetailInformationDescription4LatestVersion(int physicalAddress)
        {
            return ToDetailInformationDescription(physicalAddress);
        }

        public static bool DescriptionToPhysicalIndex(string description, out int physicalAddress)
        {
            physicalAddress = 0;
            if (string.IsNullOrEmpty(description) || !description.StartsWith(PhysicalDrivePrefix))
                return false;
            return int.TryParse(description.Substring(PhysicalDrivePrefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out physicalAddress);
        }
    }
}
