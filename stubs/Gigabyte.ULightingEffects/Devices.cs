// Stand-in for the maker's Gigabyte.ULightingEffects.Devices library (not to be had): the lighting
// modes and vendor lists the panels name.
namespace Gigabyte.ULightingEffects.Devices
{
    public enum UleLightingEffectModes
    {
        Still, Breath, Blink, DoubleFlash, AutoAction, Off, Wave, SmartLights2Ch, SmartLights3Ch,
        DdrFree, Ddr25, Ddr50, Ddr75, Ddr100, DdrLoad
    }

    public enum UleMiscDeviceVendor
    {
        nothing, UNKNOWN, DATABYTE, databyte, FLEXMIX, flexmix, JMICRON, jmicron, SURE_FIRE_OC_TIMER, sureFire,
        EC_MOUSEPAD, WD_AN1500, WD_D50, WD_P40, wdP40
    }

    /// <summary>
    /// Memory module vendors. The panels cast a vendor to Gigabyte.IC's ICLedDeviceVendors by number,
    /// so the vendors both lists name carry the same numbers here.
    /// </summary>
    public enum UleMemDeviceVendor
    {
        Unknown = 0, ENE = 3, Gigabyte = 5, Corsair = 11, Kingston = 15, Nuvoton = 18, Patriot = 20, Sonix = 23,
        GSkill = 100, IteW3Small, PatriotUH
    }
}

namespace Gigabyte.ULightingEffects.Devices
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Gigabyte.IC.Data.LED;

    public enum UleMcuTypes
    {
        TypeMcu
    }

    public enum UleMBIdentifyNumber
    {
        ULe_AllPlatform
    }

    /// <summary>
    /// The peripheral LED devices (memory modules, SSDs, USB devices). The caller (the host or a
    /// test) sets which manufacturer's disk and misc devices this machine has in InstalledManufacturer
    /// and InstalledMiscManufacturer (0: none);
    /// the effects written are kept in LastEffect.
    /// </summary>
    public class PeripheralDeviceManagement
    {
        /// <summary>The memory modules' vendor (Unknown: none), module count and LEDs per module.</summary>
        public static UleMemDeviceVendor InstalledMemoryVendor { get; set; }
        public static int InstalledDimmCount { get; set; }
        public static int InstalledLedsPerDimm { get; set; }

        /// <summary>Per module, the last mode, colours, brightness and speed written by MemENESetLedEffect.</summary>
        public static Dictionary<int, Tuple<int, List<Color>, int, int>> LastModuleEffects { get; } =
            new Dictionary<int, Tuple<int, List<Color>, int, int>>();

        /// <summary>Finds the installed memory modules, whatever their vendor.</summary>
        public static PeripheralDeviceManagement CreateInstance(string customizeDir)
        {
            return CreateInstance(InstalledMemoryVendor, customizeDir);
        }

        /// <summary>Finds the installed memory modules when they are of the given vendor.</summary>
        public static PeripheralDeviceManagement CreateInstance(UleMemDeviceVendor vendor, string customizeDir)
        {
            bool found = vendor != UleMemDeviceVendor.Unknown && vendor == InstalledMemoryVendor;
            return new PeripheralDeviceManagement
            {
                IsSupported = found,
                Manufacturer = found ? vendor : UleMemDeviceVendor.Unknown,
                Type = found ? ICLedDeviceTypes.ICLedRam : ICLedDeviceTypes.ICLedUnknown
            };
        }

        public string szManufacturer
        {
            get { return Manufacturer.ToString(); }
        }

        public ICLedDeviceTypes Type { get; private set; }

        public uint MemENEGetLedCapability(ref int dimmCount, ref int ledCount)
        {
            if (!IsSupported)
            {
                return 1;
            }
            dimmCount = InstalledDimmCount;
            ledCount = InstalledLedsPerDimm;
            return 0;
        }

        public uint MemENESetLedEffect(int mode, int dimmIndex, List<Color> colors, int brightness, int speed)
        {
            if (!IsSupported || dimmIndex < 0 || dimmIndex >= InstalledDimmCount)
            {
                return 1;
            }
            LastModuleEffects[dimmIndex] = Tuple.Create(mode, new List<Color>(colors), brightness, speed);
            return 0;
        }

        /// <summary>One effect for every module; it is kept in LastEffect as mode, colour, speed, brightness.</summary>
        public uint SetLEDEffect2(int mode, int color, int speed, int brightness, bool apply, bool allModules)
        {
            if (!IsSupported)
            {
                return 1;
            }
            LastEffect = new[] { mode, color, speed, brightness };
            return 0;
        }

        public static int InstalledManufacturer { get; set; }
        public static int InstalledMiscManufacturer { get; set; }

        /// <summary>The misc (USB) lighting devices found, in discovery order.</summary>
        public static List<UleMiscDeviceVendor> InstalledMiscDevices { get; } = new List<UleMiscDeviceVendor>();

        /// <summary>Per misc device index, the last mode, colour, speed and brightness written.</summary>
        public static Dictionary<int, int[]> LastMiscDeviceEffects { get; } = new Dictionary<int, int[]>();

        public UleMiscDeviceVendor[] ActiveDeviceArray
        {
            get { return IsSupported ? InstalledMiscDevices.ToArray() : new UleMiscDeviceVendor[0]; }
        }

        public uint MiscENESingleDeviceLedEffect(int index, int mode, int color, int speed, int brightness, bool apply, bool save)
        {
            if (!IsSupported || index < 0 || index >= InstalledMiscDevices.Count)
            {
                return 1;
            }
            LastMiscDeviceEffects[index] = new[] { mode, color, speed, brightness };
            return 0;
        }

        public static int[] LastEffect { get; private set; }

        public bool IsSupported { get; private set; }
        public UleMemDeviceVendor Manufacturer { get; private set; }

        public void Disk_LED_Object(UleMcuTypes mcu, int index, UleMBIdentifyNumber board, bool reserved)
        {
            IsSupported = InstalledManufacturer != 0;
        }

        public void Miscellaneous_LED_Object()
        {
            IsSupported = InstalledMiscManufacturer != 0 || InstalledMiscDevices.Count > 0;
        }

        public uint SetLEDEffect(int blue, int green, int red, int speed, int mode, bool apply)
        {
            if (!IsSupported)
            {
                return 1;
            }
            LastEffect = new[] { blue, green, red, speed, mode };
            return 0;
        }
    }
}

namespace Gigabyte.ULightingEffects.Devices
{
    /// <summary>A memory module's SPD vendor data, as WMI reports it.</summary>
    public class UleRamModuleInformation
    {
        public UleRamModuleInformation(string manufacture, string partNumber)
        {
            Manufacture = manufacture;
            PartNumber = partNumber;
        }

        public string Manufacture { get; set; }
        public string PartNumber { get; set; }
    }
}

namespace Gigabyte.ULightingEffects.Devices.ENE.MemoryModule
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Scans the memory bus for ENE lighting controllers. The caller sets the addresses that answer
    /// (ControllerAddresses, and OledAddresses for modules with a display).
    /// </summary>
    public class EneMemoryAssistant
    {
        public static EneMemoryAssistant Instance { get; } = new EneMemoryAssistant();

        public static List<UInt16> ControllerAddresses { get; } = new List<UInt16>();
        public static List<UInt16> OledAddresses { get; } = new List<UInt16>();

        private bool initialized;

        public void Init()
        {
            initialized = true;
        }

        public void Find(ref List<UInt16> addresses)
        {
            Scan(ControllerAddresses, addresses);
        }

        public void Find_OLED(ref List<UInt16> addresses)
        {
            Scan(OledAddresses, addresses);
        }

        private void Scan(List<UInt16> answering, List<UInt16> addresses)
        {
            if (initialized)
            {
                addresses.AddRange(answering);
            }
        }
    }
}

// The memory panels import this namespace; the SPD record stands in UleRamModuleInformation.

namespace Gigabyte.ULightingEffects.Metadata.SPD
{
    internal static class NamespaceAnchor
    {
    }
}
