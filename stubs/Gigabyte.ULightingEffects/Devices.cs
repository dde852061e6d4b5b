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
