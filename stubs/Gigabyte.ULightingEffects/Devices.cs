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

    public enum UleMemDeviceVendor
    {
        Unknown, ENE, Corsair, GSKILL_TRIDENT_Z_ROYAL, GSkill, Gigabyte, ITE, ITE_GEN2, IteW3Small, Kingston, Kingstone,
        NUVOTON, Nuvoton, Patriot, PatriotUH, Sonix
    }
}

namespace Gigabyte.ULightingEffects.Devices
{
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
        public static int InstalledManufacturer { get; set; }
        public static int InstalledMiscManufacturer { get; set; }

        public static int[] LastEffect { get; private set; }

        public bool IsSupported { get; private set; }
        public int Manufacturer { get; private set; }

        public void Disk_LED_Object(UleMcuTypes mcu, int index, UleMBIdentifyNumber board, bool reserved)
        {
            Manufacturer = InstalledManufacturer;
            IsSupported = InstalledManufacturer != 0;
        }

        public void Miscellaneous_LED_Object()
        {
            Manufacturer = InstalledMiscManufacturer;
            IsSupported = InstalledMiscManufacturer != 0;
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
