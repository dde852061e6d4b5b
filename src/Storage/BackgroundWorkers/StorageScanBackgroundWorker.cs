/*
 * Reads storage drive information through ICDiskDriveDetector, either at once through a static
 * call or on a worker thread. Both paths build a read request with StorageGenerater, serialize it
 * to JSON and pass it to Get_SetCapability. The worker stores the reply in e.Result, which stays
 * null whenever a step fails.
 */
using System.ComponentModel;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.Storage;
using MB.CPNT.Internal.Utilities;
using Gigabyte.IC.Storage;


namespace MB.CPNT.Internal.Storage.BackgroundWorkers
{
    class StorageScanBackgroundWorker : BackgroundWorker
    {
        public StorageScanBackgroundWorker()
        {
            this.WorkerReportsProgress = false;
            this.WorkerSupportsCancellation = false;
            this.DoWork += StorageScanBackgroundWorker_DoWork;
        }

        /// <summary>Reads the drive set at once; the reply is null when no request can be built.</summary>
        internal static bool GetStorageInformation(out Device_Capability_Desp result)
        {
            UI_Args_Class _uiArgs = null;

            // Assigned before the early return, as an out parameter must be, so a false return
            // from this point always comes with a null reply.
            result = null;
            StorageGenerater.Create4ReadUIArgs(ICStorageTargetTypes.PhysicalDriveSetInfo, out _uiArgs);
            if (_uiArgs == null)
                return false;

            return ICDiskDriveDetector.Instance.Get_SetCapability(StorageGenerater.ToJsonString(_uiArgs), out result);
        }

        private void StorageScanBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            UI_Args_Class _uiArgs = null;
            string _getUiEventJsonString = string.Empty;
            Device_Capability_Desp _hardwareCapabilityDesp = null;

            // Stays null on each early return. A completion handler therefore sees a null Result,
            // not an error, when no request, JSON or reply is obtained.
            e.Result = null;

            StorageGenerater.Create4ReadUIArgs(ICStorageTargetTypes.StorageTarget_DiskDrive_Read, out _uiArgs);
            if (_uiArgs == null)
                return;

            _getUiEventJsonString = StorageGenerater.ToJsonString(_uiArgs);

            if (string.IsNullOrEmpty(_getUiEventJsonString))
                return;

            if (!ICDiskDriveDetector.Instance.Get_SetCapability(_getUiEventJsonString, out _hardwareCapabilityDesp))
                return;

            if (_hardwareCapabilityDesp == null)
                return;

            e.Result = _hardwareCapabilityDesp;
        }
    }
}
