/*
 * Writes a firmware image to one disk on a worker thread. The caller passes a two-item list
 * holding the disk info and then the firmware file path. DoWork checks both and hands them to
 * Win32UpdateFirmware, which builds a write request, serializes it to JSON and sends it through
 * Get_SetCapability. The reply becomes e.Result, while bad arguments throw ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GBT_Comm_Fun;
using Gigabyte.IC.Profile.Columns;
using Gigabyte.IC.Data.Storage;
using MB.CPNT.Internal.Utilities;
using Gigabyte.IC.Storage;

namespace MB.CPNT.Internal.Storage.BackgroundWorkers
{
    class StorageWriteFirmwareBackgroundWorker : BackgroundWorker
    {
        public StorageWriteFirmwareBackgroundWorker()
        {
            this.WorkerReportsProgress = false;
            this.WorkerSupportsCancellation = false;
            this.DoWork += StorageWriteFirmwareBackgroundWorker_DoWork;
        }
        /// <summary>
        /// Returns null when building the request, the event or its JSON fails. A write the device
        /// refuses throws, as a failed secure erase does, so it reaches the caller through Error.
        /// </summary>
        private Device_Capability_Desp Win32UpdateFirmware(ICStorageDiskDriveInfo targetDiskDrive, string targetDiskDriveFirmwareFilePath)
        {
            UI_Args_Class _uiArgs = null;
            string _getUiEventJsonString = string.Empty;
            Device_Capability_Desp _uiEvent = null;
            Device_Capability_Desp _hardwareCapabilityDesp = null;

            StorageGenerater.Create4WriteUIArgs(ICStorageTargetTypes.StorageTarget_Firmware_Write, targetDiskDrive,targetDiskDriveFirmwareFilePath, out _uiArgs);
            // Each early return hands back the reply that is still null, so no request reaches the
            // device.
            if (_uiArgs == null) { return _hardwareCapabilityDesp; }

            StorageGenerater.CreateUIEventArgs(_uiArgs, out _uiEvent);
            if (_uiEvent == null) { return _hardwareCapabilityDesp; }

            _getUiEventJsonString = StorageGenerater.ToJsonString(_uiArgs);

            if (string.IsNullOrEmpty(_getUiEventJsonString))
                return _hardwareCapabilityDesp;

            if (!ICDiskDriveDetector.Instance.Get_SetCapability(_getUiEventJsonString, out _hardwareCapabilityDesp))
                throw new InvalidOperationException();

            return _hardwareCapabilityDesp;
        }
        
        private void StorageWriteFirmwareBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> _storageDiskInfo_WriteFirmwareFilePath = null;
            ICStorageDiskDriveInfo _storageDiskInfo = null;
            Device_Capability_Desp _hardwareCapabilityDesp = null;
            string _submitFirmwareFilePath = string.Empty;

            e.Result = null;

            _storageDiskInfo_WriteFirmwareFilePath = e.Argument as List<object>;

            // The argument must be a List<object> of exactly two items, for example { diskInfo,
            // path }. A list of one or three items throws just as a null one does.
            if(_storageDiskInfo_WriteFirmwareFilePath == null || _storageDiskInfo_WriteFirmwareFilePath.Count != 2)
                throw new ArgumentNullException();

            // Item 0 must be the disk info; any other type reads as null and is rejected.
            _storageDiskInfo = _storageDiskInfo_WriteFirmwareFilePath[0] as ICStorageDiskDriveInfo;

            if(_storageDiskInfo == null)
                throw new ArgumentNullException();

            _submitFirmwareFilePath = _storageDiskInfo_WriteFirmwareFilePath[1] as string;
            // A path that is null, empty or only whitespace is rejected. Whether the file exists
            // is not checked here.
            if(string.IsNullOrEmpty(_submitFirmwareFilePath) || string.IsNullOrWhiteSpace(_submitFirmwareFilePath))
                throw new ArgumentNullException();

            // A null return here means the request, the event or the JSON could not be built. In
            // that case the worker completes with a null Result and no error.
            _hardwareCapabilityDesp = this.Win32UpdateFirmware(_storageDiskInfo, _submitFirmwareFilePath);

            e.Result = _hardwareCapabilityDesp;
        }
    }
}
