/*
 * Runs a secure erase of one physical disk on a worker thread. DoWork takes the disk as the worker
 * argument. Win32SecureErase builds a write request for that disk, serializes it to JSON and
 * passes it to Get_SetCapability. The device reply becomes e.Result, and a refused or unbuilt
 * request is raised as InvalidOperationException.
 */
using System;
using System.ComponentModel;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.Storage;
using MB.CPNT.Internal.Utilities;
using Gigabyte.IC.Storage;
using MB.CPNT.Internal.Storage;

namespace MB.CPNT.Internal.Storage.BackgroundWorkers
{
    class StorageSecureEraseBackgroundWorker : BackgroundWorker
    {
        public StorageSecureEraseBackgroundWorker()
        {
            this.WorkerReportsProgress = false;
            this.WorkerSupportsCancellation = false;
            this.DoWork += StorageSecureEraseBackgroundWorker_DoWork;
        }

        private bool Win32SecureErase(ICStorageDiskDriveInfo targetDiskDrive, out Device_Capability_Desp targetResult)
        {
            bool bRet = false;
            UI_Args_Class _uiArgs = null;
            string _getUiEventJsonString = string.Empty;
            Device_Capability_Desp _hardwareCapabilityDesp = null;

            targetResult = null;

            StorageGenerater.Create4WriteUIArgs(ICStorageTargetTypes.StorageTarget_DiskDrive_ErasePhysicalDisk, targetDiskDrive, string.Empty, out _uiArgs);
            if (_uiArgs == null) { return bRet; }

            // A null event stops the erase before anything is sent to the device.
            StorageGenerater.CreateUIEventArgs(_uiArgs, out _hardwareCapabilityDesp);
            if (_hardwareCapabilityDesp == null) { return bRet; }

            _getUiEventJsonString = StorageGenerater.ToJsonString(_uiArgs);

            if (string.IsNullOrEmpty(_getUiEventJsonString))
                return bRet;

            bRet = ICDiskDriveDetector.Instance.Get_SetCapability(_getUiEventJsonString, out targetResult);

            return bRet;
        }

        private void StorageSecureEraseBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ICStorageDiskDriveInfo _storageDiskInfo = null;
            Device_Capability_Desp _hardwareCapabilityDesp = null;

            e.Result = null;

            _storageDiskInfo = e.Argument as ICStorageDiskDriveInfo;

            // Any argument that is not an ICStorageDiskDriveInfo, including null, is rejected
            // before a request is built.
            if (_storageDiskInfo == null)
                throw new ArgumentNullException();

            bool _b = this.Win32SecureErase(_storageDiskInfo, out _hardwareCapabilityDesp);

            e.Result = _hardwareCapabilityDesp;

            // Thrown after Result is set, so a failed erase reaches the completion handler through
            // Error.
            if (!_b)
                throw new InvalidOperationException();
        }
    }
}
