// The host's part and no more: it creates each top-level panel, hands it its arguments through
// UICulture/SyncUI/SyncDevice, listens to its events and shows it. The drive and the memory modules
// below stand for what the disk and lighting libraries would find on this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.SMBIOS;
using Gigabyte.IC.Data.Storage;
using Gigabyte.IC.Storage;
using Gigabyte.ULightingEffects.Devices;
using Gigabyte.ULightingEffects.Devices.ENE.MemoryModule;
using GRgbStorage;
using MB.CPNT.Internal.LED;
using MB.CPNT.Internal.Storage;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            // The host's theme: the rainbow swatches the lighting panels paint for multicolour effects.
            GradientStopCollection rainbow = new GradientStopCollection();
            foreach (Color color in new[] { Colors.Red, Colors.Yellow, Colors.Lime, Colors.Cyan, Colors.Blue, Colors.Magenta })
            {
                rainbow.Add(new GradientStop(color, rainbow.Count / 5.0));
            }
            app.Resources["Gbt.CPNT.Brushes.Rainbow"] = new LinearGradientBrush(rainbow, 0);
            app.Resources["Gbt.CPNT.Brushes.Rainbow_V"] = new LinearGradientBrush(rainbow, 90);
            ICStorageDiskDriveInfo drive = new ICStorageDiskDriveInfo();
            drive.IdentifyDeviceData.ModelNumber = "Example SSD";
            drive.IdentifyDeviceData.FirmwareRevision = "1.0";
            drive.IdentifyDeviceData.SerialNumber = "SN0001";
            drive.IdentifyDeviceData.ControllerFunction = new ICStorageControllerFunction { Text = "S.M.A.R.T., TRIM" };
            drive.IdentifyDeviceData.FeatureFlag = ICStorageControllerFeatureTypes.SecureErase | ICStorageControllerFeatureTypes.SEED;
            ICDiskDriveDetector.Instance.DiskDrives.Add(drive);
            WmiPhysicalMemory.Instance.MemoryType = SMBIOSMemoryTypes.DDR5;
            EneMemoryAssistant.ControllerAddresses.Add(0x70);
            PeripheralDeviceManagement.InstalledMemoryVendor = UleMemDeviceVendor.ENE;
            PeripheralDeviceManagement.InstalledDimmCount = 2;
            PeripheralDeviceManagement.InstalledLedsPerDimm = 8;
            PeripheralDeviceManagement.InstalledMiscDevices.Add(UleMiscDeviceVendor.JMICRON);
            PeripheralDeviceManagement.InstalledMiscDevices.Add(UleMiscDeviceVendor.DATABYTE);
            RGB_MDot2Collection.InstalledDeviceName = "Example M.2 SSD";
            // The AIC panel asks the misc LED object first, so with the USB devices above it takes
            // that path; the card is found once no misc device is given.
            RGB_PCIeSSDCard.InstalledDeviceName = "Example PCIe SSD card";

            TabControl tabs = new TabControl();
            foreach (IGBT_Usercontrol_Interface panel in new IGBT_Usercontrol_Interface[] { new StorageGroupPanel(), new DramPanel(), new M2SSDPanel(), new AicSSDPanel(), new UsbMiscPanel() })
            {
                string name = panel.GetType().Name;
                panel.UI_Event += args => Console.WriteLine("{0} UI_Event: {1} record(s)", name, args?.Count ?? 0);
                panel.device_Plug_Event += args => Console.WriteLine("{0} device_Plug_Event: {1} record(s)", name, args?.Count ?? 0);
                panel.UICulture(CultureInfo.CurrentUICulture.Name);
                // The storage page reads Cap_SsdTool; the lighting pages read FUNC_CAP_RGB_LED, and
                // the USB page makes Device_ID (the second USB device) the one it edits.
                panel.SyncUI(new UI_Ini_Device_Args_Class
                {
                    FunctionPage = panel is StorageGroupPanel ? Capability_Keys.Cap_SsdTool : Capability_Keys.FUNC_CAP_RGB_LED,
                    Device_ID = 1
                });
                panel.SyncDevice(new List<Device_Sync_Info>());
                tabs.Items.Add(new TabItem { Header = name, Content = panel });
            }
            app.Run(new Window { Title = "MB.CPNT.Internal host", Width = 1000, Height = 700, Content = tabs });
        }
    }
}
