/*
 * Runs each storage background worker against the shared disk drive detector. Each test adds
 * drives to the detector's list and runs a worker through the Run helper, which blocks until the
 * worker completes. The test then checks the reply, the type of error, or the firmware the
 * detector records as written. The constructor empties the drive list and the written-firmware
 * record before every test, because the detector is one shared instance and anything left over
 * would change what later scans and writes see. Failures are read from
 * RunWorkerCompletedEventArgs.Error, because exceptions thrown inside a worker arrive there rather
 * than being thrown to the test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.Storage;
using Gigabyte.IC.Storage;
using MB.CPNT.Internal.Storage;
using MB.CPNT.Internal.Storage.BackgroundWorkers;
using MB.CPNT.Internal.Utilities;
using Xunit;

namespace MB.CPNT.Internal.Tests
{
    /// <summary>The disk library holds its drives in one detector, so these tests run one at a time.</summary>
    [Collection("Disk drives")]
    public class StorageWorkerTests
    {
        /// <summary>
        /// Builds a drive with only the identify fields the workers read (address, model, feature
        /// flags) and registers it with the detector. It returns the drive so a test can pass it to
        /// a worker or remove it later.
        /// </summary>
        private static ICStorageDiskDriveInfo AddDrive(int address, string model, ICStorageControllerFeatureTypes features)
        {
            var drive = new ICStorageDiskDriveInfo();
            drive.IdentifyDeviceData.PhysicalAddress = address;
            drive.IdentifyDeviceData.ModelNumber = model;
            drive.IdentifyDeviceData.FeatureFlag = features;
            ICDiskDriveDetector.Instance.DiskDrives.Add(drive);
            return drive;
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test and resets
        /// the detector's shared lists.
        /// </summary>
        public StorageWorkerTests()
        {
            ICDiskDriveDetector.Instance.DiskDrives.Clear();
            ICDiskDriveDetector.Instance.WrittenFirmware.Clear();
        }

        /// <summary>
        /// Starts the worker and waits up to 30 seconds for its completed event, so a worker that
        /// never finishes fails the test instead of hanging it. When a list is given, progress is
        /// collected under a lock because the events may be raised on other threads.
        /// </summary>
        private static RunWorkerCompletedEventArgs Run(BackgroundWorker worker, object argument, List<int> progress = null)
        {
            var done = new ManualResetEventSlim();
            RunWorkerCompletedEventArgs completed = null;
            if (progress != null)
                worker.ProgressChanged += (s, e) => { lock (progress) progress.Add(e.ProgressPercentage); };
            worker.RunWorkerCompleted += (s, e) => { completed = e; done.Set(); };
            worker.RunWorkerAsync(argument);
            Assert.True(done.Wait(30000));
            return completed;
        }

        [Fact]
        public void ScanListsTheDrivesGiven()
        {
            AddDrive(0, "AORUS 1TB", ICStorageControllerFeatureTypes.SecureErase);
            AddDrive(2, "AORUS 2TB", ICStorageControllerFeatureTypes.FirmawreUpdate);

            // The scan worker takes no argument and reads the drives from the detector, so its
            // reply should list both drives in the order they were added.
            var reply = (Device_Capability_Desp)Run(new StorageScanBackgroundWorker(), null).Result;

            Assert.Equal(ICStorageTargetTypes.Retrieve, ICStorageStringValue.ParseOutputParameter(reply.Ext_Desp));
            Assert.Equal(new[] { "AORUS 1TB", "AORUS 2TB" },
                StorageDataConverter.ToICStorageDiskDriveInfo(reply).Select(d => d.IdentifyDeviceData.ModelNumber));

            // The group panel's commands read the drive set the same way, synchronously.
            Assert.True(StorageScanBackgroundWorker.GetStorageInformation(out var set));
            // The worker's reply is tagged Retrieve, but this synchronous call tags its reply as a
            // drive set.
            Assert.Equal(ICStorageTargetTypes.PhysicalDriveSetInfo, ICStorageStringValue.ParseOutputParameter(set.Ext_Desp));
            Assert.Equal(2, StorageDataConverter.ToICStorageDiskDriveInfo(set).Count);
        }

        [Fact]
        public void SecureEraseReportsItsResultAndItsErrors()
        {
            var drive = AddDrive(1, "AORUS", ICStorageControllerFeatureTypes.SecureErase);
            var unsupported = AddDrive(3, "Other", ICStorageControllerFeatureTypes.None);

            // The secure erase worker takes the drive object itself as its argument.
            var erased = Run(new StorageSecureEraseBackgroundWorker(), drive);
            Assert.Null(erased.Error);
            Assert.Equal(ICStorageTargetTypes.SecureErase, ICStorageStringValue.ParseOutputParameter(((Device_Capability_Desp)erased.Result).Ext_Desp));

            // A drive without the secure erase flag makes the worker fail with
            // InvalidOperationException rather than return a reply.
            Assert.IsType<InvalidOperationException>(Run(new StorageSecureEraseBackgroundWorker(), unsupported).Error);
            EventArgsConverter.To(((Device_Capability_Desp)erased.Result).Ext_Desp, out var success);
            Assert.Null(success.Error);
            // The panels read a refusal from the reply itself.
            StorageGenerater.Create4WriteUIArgs(ICStorageTargetTypes.PhysicalDriveSecureErase, unsupported, string.Empty, out var request);
            // Sent straight to the detector, the same request shows the refusal in two ways: the
            // call returns false, and the reply's description carries an error.
            Assert.False(ICDiskDriveDetector.Instance.Get_SetCapability(StorageGenerater.ToJsonString(request), out var refused));
            EventArgsConverter.To(refused.Ext_Desp, out var refusal);
            Assert.NotNull(refusal.Error);
            // Once the drive is removed from the detector, the same drive object is refused. An
            // argument that is not a drive at all is reported as ArgumentNullException.
            ICDiskDriveDetector.Instance.DiskDrives.Remove(drive);
            Assert.IsType<InvalidOperationException>(Run(new StorageSecureEraseBackgroundWorker(), drive).Error);
            Assert.IsType<ArgumentNullException>(Run(new StorageSecureEraseBackgroundWorker(), "not a drive").Error);
        }

        [Fact]
        public void FirmwareWriteNeedsADriveAndAPath()
        {
            var drive = AddDrive(0, "AORUS", ICStorageControllerFeatureTypes.FirmawreUpdate);
            string file = Path.GetTempFileName();

            // The argument is a list holding the drive, then the path. A missing path, a blank
            // path, or the two in swapped order each give ArgumentNullException.
            Assert.IsType<ArgumentNullException>(Run(new StorageWriteFirmwareBackgroundWorker(), new List<object> { drive }).Error);
            Assert.IsType<ArgumentNullException>(Run(new StorageWriteFirmwareBackgroundWorker(), new List<object> { drive, " " }).Error);
            Assert.IsType<ArgumentNullException>(Run(new StorageWriteFirmwareBackgroundWorker(), new List<object> { file, drive }).Error);

            Assert.NotNull(Run(new StorageWriteFirmwareBackgroundWorker(), new List<object> { drive, file }).Result);
            // The detector records the written file under the drive's physical address, which is 0
            // here.
            Assert.Equal(file, ICDiskDriveDetector.Instance.WrittenFirmware[0]);

            // A write the drive refuses (here: no such file) is an error, not a result.
            File.Delete(file);
            Assert.IsType<InvalidOperationException>(Run(new StorageWriteFirmwareBackgroundWorker(), new List<object> { drive, file }).Error);
        }

        [Fact]
        public void DownloadedFirmwareWithoutADriveInItsDescriptionIsNotWritten()
        {
            AddDrive(4, "AORUS", ICStorageControllerFeatureTypes.FirmawreUpdate);
            string link = "http://localhost/fw/ssd_" + Guid.NewGuid().ToString("N") + ".bin";
            // The Ex worker looks for the downloaded file at the save path derived from its link,
            // so the test writes the file there itself. The GUID makes the path unique for each
            // run.
            string path = StorageDownloadFirmwareBase.LinkToSaveFilePath(link);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "firmware");
            // This description is plain text, not one built by
            // StorageDataConverter.ToDetailInformationDescription. The expected outcome is no
            // error, no result and nothing written.
            var item = new UpdateItemInfo { Link = link, ItemDescription = new DetailInformation { Descriptions = "SSD 4" } };

            var completed = Run(new StorageWriteFirmwareBackgroundWorkerEx(), item);
            File.Delete(path);

            Assert.Null(completed.Error);
            Assert.Null(completed.Result);
            Assert.Empty(ICDiskDriveDetector.Instance.WrittenFirmware);
        }

        [Fact]
        public void DownloadedFirmwareIsWrittenToTheDriveItDescribesWithProgress()
        {
            AddDrive(4, "AORUS", ICStorageControllerFeatureTypes.FirmawreUpdate);
            string link = "http://localhost/fw/ssd_" + Guid.NewGuid().ToString("N") + ".bin";
            // The description is built from address 4 to point at the drive added above.
            var item = new UpdateItemInfo
            {
                Link = link,
                ItemDescription = new DetailInformation { Descriptions = StorageDataConverter.ToDetailInformationDescription(4) }
            };

            // Before any file exists at the save path, the worker fails with
            // FileNotFoundException. A blank link gives ArgumentNullException.
            Assert.IsType<FileNotFoundException>(Run(new StorageWriteFirmwareBackgroundWorkerEx(), item).Error);
            Assert.IsType<ArgumentNullException>(Run(new StorageWriteFirmwareBackgroundWorkerEx(), new UpdateItemInfo { Link = " " }).Error);

            string path = StorageDownloadFirmwareBase.LinkToSaveFilePath(link);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "firmware");
            var progress = new List<int>();
            var completed = Run(new StorageWriteFirmwareBackgroundWorkerEx(), item, progress);
            // Progress events can still arrive after the completed event, so the test waits up to
            // 5 seconds for all six reports. It sorts them before comparing, because the order
            // they arrive in is not fixed.
            SpinWait.SpinUntil(() => { lock (progress) return progress.Count == 6; }, 5000);
            // The drive it describes is gone: the refused write is an error, not a result.
            ICDiskDriveDetector.Instance.DiskDrives.Clear();
            var refused = Run(new StorageWriteFirmwareBackgroundWorkerEx(), item);
            File.Delete(path);

            Assert.Null(completed.Error);
            Assert.NotNull(completed.Result);
            // The single successful write is recorded under address 4, the drive the description
            // named.
            Assert.Equal(path, ICDiskDriveDetector.Instance.WrittenFirmware[4]);
            lock (progress)
                Assert.Equal(new[] { 5, 20, 30, 40, 50, 100 }, progress.OrderBy(p => p));
            Assert.IsType<InvalidOperationException>(refused.Error);
        }
    }
}
