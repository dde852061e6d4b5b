// Stand-in for the maker's disk library (Gigabyte.IC.Data.Storage, Gigabyte.IC.Storage), which
// talks to the drives and to the firmware update server. Neither is to be had here: the drives,
// their S.M.A.R.T. reports and the firmware table are held in memory and filled by the caller
// (the host example or a test); every reply is computed from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using GBT_Comm_Fun;
using Newtonsoft.Json;

namespace Gigabyte.IC.Data
{
    public class ICAsyncCompletedEventArgs : EventArgs
    {
        public ICAsyncCompletedEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }
    }
}

namespace Gigabyte.IC.Data.Storage
{
    public enum ICStorageTargetTypes
    {
        None, Retrieve, PhysicalDevice, PhysicalDriveSetInfo, PhysicalDriveSmartInfo, PhysicalDriveSecureErase,
        SmartInfo, SecureErase, SsdSmart, StorageTarget_DiskDrive_Read, StorageTarget_DiskDrive_ErasePhysicalDisk,
        StorageTarget_Firmware_Write
    }

    public enum ICStorageSmartLogTypes
    {
        None, All, Temperature, PowerOn, PowerOnTime, Endurance, LifeRemain, AverageEraseCount, AverageErase
    }

    public enum ICStorageHealthLevels { Good, Caution, Bad }

    [Flags]
    public enum ICStorageControllerFeatureTypes
    {
        None = 0, FirmawreUpdate = 1, SecureErase = 2, SEED = 4, FirmwareDownload = 8
    }

    public class ICStorageIdentifyDeviceData
    {
        public int PhysicalAddress { get; set; }
        public string ModelNumber { get; set; }
        public string FirmwareRevision { get; set; }
        public string SerialNumber { get; set; }
        public double Capacity { get; set; }
        public int VendorID { get; set; }
        public ICStorageControllerFeatureTypes FeatureFlag { get; set; }
        public ICStorageControllerFunction ControllerFunction { get; set; }
    }

    public class ICStorageControllerFunction
    {
        public string Text { get; set; }
    }

    public class ICStorageDriveLetter
    {
        public List<string> Drive { get; set; } = new List<string>();
    }

    public class ICStorageDiskDriveInfo : ICloneable
    {
        public ICStorageIdentifyDeviceData IdentifyDeviceData { get; set; } = new ICStorageIdentifyDeviceData();
        public int ControllerVendor { get; set; }
        public int TemperatureSensorCount { get; set; }
        public ICStorageDriveLetter DriveLetter { get; set; } = new ICStorageDriveLetter();

        public object Clone()
        {
            return JsonConvert.DeserializeObject<ICStorageDiskDriveInfo>(JsonConvert.SerializeObject(this));
        }
    }

    public class ICStorageOverallInfo
    {
        public List<ICStorageDiskDriveInfo> Infos { get; set; } = new List<ICStorageDiskDriveInfo>();
    }

    public class ICStorageSmartValue
    {
        public int CurrentValue { get; set; }
        public int WorstValue { get; set; }
        public long RawData { get; set; }
    }

    /// <summary>One S.M.A.R.T. attribute; ToString gives its report line "ID,Name,Raw".</summary>
    public class ICStorageSmartAttribute : ICloneable
    {
        public int Identifier { get; set; }
        public string Name { get; set; }
        public ICStorageSmartValue OriginalValue { get; set; } = new ICStorageSmartValue();
        public float DecodeValue { get; set; }

        public object Clone()
        {
            ICStorageSmartAttribute copy = (ICStorageSmartAttribute)MemberwiseClone();
            copy.OriginalValue = new ICStorageSmartValue { CurrentValue = OriginalValue.CurrentValue, WorstValue = OriginalValue.WorstValue, RawData = OriginalValue.RawData };
            return copy;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}{3}", Identifier, Name, OriginalValue.RawData, Environment.NewLine);
        }
    }

    /// <summary>A value decoded from the attributes (temperature, power-on hours, endurance ...).</summary>
    public class ICStorageSmartLog
    {
        public ICStorageSmartLogTypes LogType { get; set; }
        public float DecodeValue { get; set; }
    }

    public class ICStorageSmartAttributeReport
    {
        public List<ICStorageSmartAttribute> Logs { get; set; } = new List<ICStorageSmartAttribute>();
        public List<ICStorageSmartLog> DecodeLogs { get; set; } = new List<ICStorageSmartLog>();
    }

    /// <summary>Health from the remaining endurance in percent.</summary>
    public static class ICStorageEnduranceRule
    {
        public static ICStorageHealthLevels ToLevel(float endurance)
        {
            if (endurance >= 30f)
                return ICStorageHealthLevels.Good;
            return endurance >= 10f ? ICStorageHealthLevels.Caution : ICStorageHealthLevels.Bad;
        }
    }

    /// <summary>
    /// The keys of a request and of a reply. A request names its target under InputKey; a reply
    /// names its kind under OutputKey and holds its JSON under the target's name.
    /// </summary>
    public static class ICStorageStringValue
    {
        public const string InputKey = "Storage_Input";
        public const string OutputKey = "Storage_Output";
        public const string PhysicalAddressKey = "Storage_PhysicalAddress";
        public const string FilePathKey = "Storage_FilePath";
        public const string ErrorKey = "Storage_Error";

        public static ICStorageTargetTypes ParseOutputParameter(Dictionary<string, string> source)
        {
            string value;
            ICStorageTargetTypes target;

            if (source == null || !source.TryGetValue(OutputKey, out value) || !Enum.TryParse(value, out target))
                return ICStorageTargetTypes.None;
            return target;
        }

        public static string ExtractOutputParameterToString(ICStorageTargetTypes target, Dictionary<string, string> source)
        {
            string value;

            if (source == null || !source.TryGetValue(target.ToString(), out value))
                return string.Empty;
            return value;
        }
    }

    public class ICStorageFirmwareFile
    {
        public string RelativePath { get; set; }
        public long Length { get; set; }
        public string NewVersion { get; set; }
        public DateTime ReleaseDate { get; set; }
    }

    /// <summary>One row of the firmware table: a controller, the revisions it replaces and the new file.</summary>
    public class ICStorageFirmwareUpdateCombinationV2
    {
        public int ControllerVendorID { get; set; }
        public List<string> OldVersionTable { get; set; } = new List<string>();
        public ICStorageFirmwareFile NewVersionFile { get; set; } = new ICStorageFirmwareFile();
    }
}

namespace Gigabyte.IC.Storage
{
    using Gigabyte.IC.Data.Storage;

    /// <summary>Answers the panels' requests from the drives it holds.</summary>
    public class ICDiskDriveDetector
    {
        public static ICDiskDriveDetector Instance { get; } = new ICDiskDriveDetector();

        public List<ICStorageDiskDriveInfo> DiskDrives { get; } = new List<ICStorageDiskDriveInfo>();

        /// <summary>S.M.A.R.T. reports by physical address.</summary>
        public Dictionary<int, ICStorageSmartAttributeReport> SmartReports { get; } = new Dictionary<int, ICStorageSmartAttributeReport>();

        /// <summary>Firmware files written, by physical address.</summary>
        public Dictionary<int, string> WrittenFirmware { get; } = new Dictionary<int, string>();

        public static bool IsDiskDriveExist(bool refresh = true)
        {
            return Instance.DiskDrives.Count > 0;
        }

        public bool Get_SetCapability(string request, out Device_Capability_Desp reply)
        {
            reply = null;
            UI_Args_Class args = JsonConvert.DeserializeObject<UI_Args_Class>(request);
            string value;
            ICStorageTargetTypes target;

            if (args == null || args.Ext_Desp == null || !args.Ext_Desp.TryGetValue(ICStorageStringValue.InputKey, out value)
                || !Enum.TryParse(value, out target))
                return false;

            int address = -1;
            if (args.Ext_Desp.TryGetValue(ICStorageStringValue.PhysicalAddressKey, out value))
                address = int.Parse(value, CultureInfo.InvariantCulture);
            ICStorageDiskDriveInfo drive = DiskDrives.FirstOrDefault(d => d.IdentifyDeviceData.PhysicalAddress == address);

            reply = new Device_Capability_Desp { Device_Category_ID = (int)Category_ID_Enum.Mid_Storage, Device_ID = Math.Max(address, 0) };
            ICStorageTargetTypes output = target;
            object result = null;
            string error = null;

            switch (target)
            {
                case ICStorageTargetTypes.Retrieve:
                case ICStorageTargetTypes.StorageTarget_DiskDrive_Read:
                case ICStorageTargetTypes.PhysicalDriveSetInfo:
                    output = target == ICStorageTargetTypes.PhysicalDriveSetInfo ? target : ICStorageTargetTypes.Retrieve;
                    result = new ICStorageOverallInfo { Infos = DiskDrives.ToList() };
                    break;
                case ICStorageTargetTypes.PhysicalDriveSmartInfo:
                case ICStorageTargetTypes.SmartInfo:
                case ICStorageTargetTypes.SsdSmart:
                    output = ICStorageTargetTypes.SsdSmart;
                    ICStorageSmartAttributeReport report = null;
                    if (drive == null || !SmartReports.TryGetValue(address, out report))
                        error = "No S.M.A.R.T. data for drive " + address;
                    result = report;
                    break;
                case ICStorageTargetTypes.PhysicalDriveSecureErase:
                case ICStorageTargetTypes.SecureErase:
                case ICStorageTargetTypes.StorageTarget_DiskDrive_ErasePhysicalDisk:
                    output = ICStorageTargetTypes.SecureErase;
                    if (drive == null)
                        error = "No drive at " + address;
                    else if (!drive.IdentifyDeviceData.FeatureFlag.HasFlag(ICStorageControllerFeatureTypes.SecureErase))
                        error = "Drive " + address + " does not support secure erase";
                    else
                        SmartReports.Remove(address);
                    break;
                case ICStorageTargetTypes.StorageTarget_Firmware_Write:
                    output = ICStorageTargetTypes.PhysicalDevice;
                    string path = args.Ext_Desp.GetValueOrDefault(ICStorageStringValue.FilePathKey);
                    if (drive == null)
                        error = "No drive at " + address;
                    else if (string.IsNullOrEmpty(path) || !File.Exists(path))
                        error = "Firmware file not found: " + path;
                    else
                        WrittenFirmware[address] = path;
                    break;
                default:
                    error = "Unsupported target " + target;
                    break;
            }

            reply.Ext_Desp[ICStorageStringValue.OutputKey] = output.ToString();
            if (error != null)
            {
                reply.Ext_Desp[ICStorageStringValue.ErrorKey] = error;
                return false;
            }
            if (result != null)
            {
                string json = JsonConvert.SerializeObject(result);
                reply.Ext_Desp[output.ToString()] = json;
                reply.Ext_Desp[target.ToString()] = json;
            }
            return true;
        }
    }

    public class StorageDownloadSiteAddress
    {
        public string SiteUri { get; set; }
    }

    public class StorageDownloadFirmwareBase
    {
        /// <summary>Where the firmware files are saved; a setting of the caller.</summary>
        public static string DownloadFolder { get; set; } = Path.Combine(Path.GetTempPath(), "StorageFirmware");

        public static string SizeToString(long length)
        {
            string[] units = { "Byte", "KB", "MB", "GB" };
            double size = length;
            int unit = 0;

            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return unit == 0 ? length + units[0] : size.ToString("0.##", CultureInfo.InvariantCulture) + units[unit];
        }

        public static string LinkToSaveFilePath(string link)
        {
            if (string.IsNullOrWhiteSpace(link))
                return string.Empty;
            string name = Path.GetFileName(new Uri(link, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(link).LocalPath : link);
            return string.IsNullOrEmpty(name) ? string.Empty : Path.Combine(DownloadFolder, name);
        }
    }

    /// <summary>The firmware update server: its address is a setting, its table is filled by the caller.</summary>
    public class StorageDownloadFirmwareEx : StorageDownloadFirmwareBase
    {
        public static string ServerUri { get; set; } = "http://localhost:8080/firmware/";

        public static List<ICStorageFirmwareUpdateCombinationV2> Table { get; } = new List<ICStorageFirmwareUpdateCombinationV2>();

        public StorageDownloadSiteAddress SiteAddress { get; } = new StorageDownloadSiteAddress { SiteUri = ServerUri };

        public void DownloadTable(ref List<ICStorageFirmwareUpdateCombinationV2> destination)
        {
            destination.AddRange(Table);
        }

        public bool DownloadFile(string link, out string localPath)
        {
            localPath = LinkToSaveFilePath(link);
            try
            {
                Directory.CreateDirectory(DownloadFolder);
                using (HttpClient client = new HttpClient())
                    File.WriteAllBytes(localPath, client.GetByteArrayAsync(link).GetAwaiter().GetResult());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
