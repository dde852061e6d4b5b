/*
 * Writes downloaded firmware to a disk chosen by physical index on a worker thread, reporting
 * progress along the way. DoWork turns the update item's link into the saved file path and
 * requires that file to exist. It then maps the item descriptions to a physical index and calls
 * Win32UpdateFirmware, which builds the request, serializes it and sends it through
 * Get_SetCapability. Progress goes to 5, then 20, 30, 40 and 50 as each stage passes, and then to
 * 100.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using GBT_Comm_Fun;
using Gigabyte.IC.Profile.Columns;
using Gigabyte.IC.Data.Storage;
using MB.CPNT.Internal.Utilities;
using Gigabyte.IC.Storage;

namespace MB.CPNT.Internal.Storage.BackgroundWorkers
{
    class StorageWriteFirmwareBackgroundWorkerEx : BackgroundWorker
    {
        public StorageWriteFirmwareBackgroundWorkerEx()
        {
            // Must stay true, because ReportProgress throws InvalidOperationException on a worker
            // that does not report progress.
            this.WorkerReportsProgress = true;
            this.WorkerSupportsCancellation = false;
            this.DoWork += Customization_DoWork;
        }
        private Device_Capability_Desp Win32UpdateFirmware(int targetDiskDrivePhysicalAddress, string targetDiskDriveFirmwareFilePath)
        {
            UI_Args_Class _uiArgs = null;
            string _getUiEventJsonString = string.Empty;
            Device_Capability_Desp _uiEvent = null;
            Device_Capability_Desp _hardwareCapabilityDesp = null;
            // Progress starts at 20 and grows by 10 after each stage, with a one-second pause
            // after each report. Reports go out at 20, 30, 40 and 50, so a full run waits at least
            // four seconds before the device call.
            int _downloadProgress = 20;
            int _minSleepTime = 1000;
            int _progressStep = 10;

            StorageGenerater.Create4WriteUIArgsByPhysicalAddress(ICStorageTargetTypes.StorageTarget_Firmware_Write,
                targetDiskDrivePhysicalAddress, targetDiskDriveFirmwareFilePath, out _uiArgs);
            if (_uiArgs == null) { return _hardwareCapabilityDesp; }
            this.ReportProgress(_downloadProgress);
            Thread.Sleep(_minSleepTime);
            _downloadProgress += _progressStep;

            StorageGenerater.CreateUIEventArgs(_uiArgs, out _uiEvent);
            if (_uiEvent == null) { return _hardwareCapabilityDesp; }
            this.ReportProgress(_downloadProgress);
            Thread.Sleep(_minSleepTime);
            _downloadProgress += _progressStep;


            _getUiEventJsonString = StorageGenerater.ToJsonString(_uiArgs);

            if (string.IsNullOrEmpty(_getUiEventJsonString))
                return _hardwareCapabilityDesp;

            this.ReportProgress(_downloadProgress);
            Thread.Sleep(_minSleepTime);
            _downloadProgress += _progressStep;

            ICDiskDriveDetector _diskDetector = ICDiskDriveDetector.Instance;

           
            // No step is added after this report, so 50 is the last value before DoWork reports
            // 100.
            this.ReportProgress(_downloadProgress);
            Thread.Sleep(_minSleepTime);

            // A refused write throws, so it reaches the completion handler through Error.
            if (!_diskDetector.Get_SetCapability(_getUiEventJsonString, out _hardwareCapabilityDesp))
                throw new InvalidOperationException();

            return _hardwareCapabilityDesp;
        }

        private void Customization_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateItemInfo _downloadItem = null;
            string _fileToSavePath = string.Empty;
            int _diskDrivePhysicalAddress = 0;
            Device_Capability_Desp _writeFirmwareFeedback = null;

            e.Result = null;

            _downloadItem = e.Argument as UpdateItemInfo;
            
            if (_downloadItem == null)
                throw new ArgumentNullException();

            if (string.IsNullOrEmpty(_downloadItem.Link) || string.IsNullOrWhiteSpace(_downloadItem.Link))
                throw new ArgumentNullException();

            _fileToSavePath = StorageDownloadFirmwareBase.LinkToSaveFilePath(_downloadItem.Link);
            // The firmware must already be saved at the path derived from the link. Otherwise
            // FileNotFoundException ends the run before any progress is reported.
            if (!File.Exists(_fileToSavePath))
                throw new FileNotFoundException();

            this.ReportProgress(5);
            // When the descriptions give no physical index, nothing is written and Result stays
            // null, yet progress still ends at 100.
            if (StorageDataConverter.DescriptionToPhysicalIndex(_downloadItem.ItemDescription.Descriptions, out _diskDrivePhysicalAddress))
            {
                _writeFirmwareFeedback = this.Win32UpdateFirmware(_diskDrivePhysicalAddress, _fileToSavePath);
                e.Result = _writeFirmwareFeedback;
            }

            this.ReportProgress(100);
        }
    }
}
