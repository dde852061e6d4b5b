// Stand-in for the maker's Gigabyte.IC.Data.LED library (not to be had): the lighting enums the
// panels name.
using System;

namespace Gigabyte.IC.Data.LED
{
    /// <summary>
    /// The modes both libraries name share their numbers with UleLightingEffectModes; the steady
    /// colour (Static) and the switched-off light (Disable) are the same modes as Still and Off.
    /// </summary>
    public enum ICLightingEffectModes
    {
        Still = 0, Static = Still, Breath = 1, Blink = 2, DoubleFlash = 3, AutoAction = 4, Off = 5, Disable = Off,
        SmartLights3Ch = 8, None = 100, Undefined, Unknown, StaticColor, FixedColor, Effect_Static, Breathing, Effect_Breathing,
        Pulse, PulseColor, Pulsing, PulsingLight, SbPulseColor, Flash, Flashing, Effect_Flashing, FrequenceFlash,
        IteDoubleFlash, Flickering, StrobeColor, OnOff, Effect_Off, Cycle,
        ColorCycle, ColorCycling, CycleRainbow, Rainbow, IteRainbow, RainbowPhase, RainbowWave, Rainbow_Wave, RGBWave,
        ColorWave, WaveRight, ColorBar, Droplet, ColorDroplet, IteDroplet, FadeInOut, Flowing, Flowing2, Qualization,
        Effect_Music, VolumeLevel, Aorus, CorsairND00, CorsairND01, CorsairND03, CorsairND05
    }

    /// <summary>
    /// Device vendors. Names the panels spell in two ways stand for one vendor and share its number;
    /// the memory library's UleMemDeviceVendor uses the same numbers.
    /// </summary>
    public enum ICLedDeviceVendors
    {
        Unknown = 0, None = 2, ENE = 3, Ene = ENE, Aorus = 5, AORUSAPPEreation = Aorus, ADATA = 8, CORSAIR = 11,
        Corsair = CORSAIR, CorsairNuvoton = 14, KINGSTON = 15, Kingston = KINGSTON, NUVOTON = 18, Nuvoton = NUVOTON,
        Patriot = 20, SPECTRUM = 21, Satori = 22, Sonix = 23
    }

    public enum ICLedDeviceTypes
    {
        ICLedUnknown, Unknwon, None, ICLedRam, Dram, StandAlone, Storage, USB
    }

    [Flags]
    public enum ICLightingSupportMode : long
    {
        None = 0, NONE = 0,
        DARK = 1L << 0, Flashing = 1L << 1, SpectrumCycle = 1L << 2, Rainbow = 1L << 3, Music = 1L << 4, Test = 1L << 5,
        set_1_LED = 1L << 6, set_3_LED = 1L << 7, set_6_LED = 1L << 8, set_12_LED = 1L << 9, set_12mix_LED = 1L << 10,
        Breathing = 1L << 11, ColorCycle = 1L << 12, FixedColor = 1L << 13, FreqFlash = 1L << 14, StaticColor = 1L << 15,
        PulseMode = 1L << 16, StrobeMode = 1L << 17, VarietyColor = 1L << 18, Disable = 1L << 19, Aorus = 1L << 20,
        ENE = 1L << 21, Ene = 1L << 22, ITE = 1L << 23, Logo = 1L << 24, Onboard = 1L << 25, HardwareWord = 1L << 26,
        Lighting_Service = 1L << 27, WindARGB_Device = 1L << 28, Common = 1L << 29, All = 1L << 30, All2 = 1L << 31,
        All3 = 1L << 32, All_AdaptDevice = 1L << 33, Support_ALL = 1L << 34
    }
}
