using System;

namespace MB.CPNT.Internal.LED
{
    public enum DramProductTypes
    {
        None = 0,
        Generic = 1,
        SelteviaEne = 2,
        AorusEne = 3,
        SelteviaIte = 4,
        SelteviaNuvoton = 5
    }

    public enum Set_info_selection
    {
        Color_Solid = 0,
        Color_Liner = 1,
        Pattern = 2,
        Speed = 3,
        Brightness = 4,
        all = 5
    }

    /// <summary>
    /// Members carry explicit, non-contiguous values, for example Type_DDR6 = 29 is listed before
    /// Type_DDR1 = 24. Keep each number unchanged when adding or reordering members.
    /// </summary>
    internal enum UiPatterns
    {
        Type_Still = 0,
        Type_Breath = 1,
        Type_Flash = 4,
        Type_Wave = 6,
        Type_Off = 8,
        Type_Auto = 9,
        Type_DFlash = 11,
        Type_Default = 23,
        Type_DDR6 = 29,
        Type_AWave = 34,
        Type_DDR1 = 24,
        Type_DDR2 = 25,
        Type_DDR3 = 26,
        Type_DDR4 = 27,
        Type_DDR5 = 28,
        // The buttons below that PatternConverter.ToLibLedMode decodes share its numbers: a
        // steady colour is Still, a pulse Breath, a flash Blink, and both cycles AutoAction.
        Type_Static = 0,
        Type_Pulse = 1,
        Type_Flashing = 4,
        Type_DoubleFlash = 11,
        Type_Cycle = 5,
        Type_Rainbow = 9,
        Type_Wave1 = 46,
        Type_Wave2 = 47,
        Type_KingstonWave2 = 48,
        Type_Droplet = 49,
        Type_ColorDroplet = 50,
        Type_Cascade = 51,
        Type_ColorCasade = 52,
        Type_ColorStrob = 53,
        Type_Aorus = 54,
        Type_CommonEffectLeds = 55,
        Type_Logo_Ring_Ite = 56
    }

    public enum UsbMiscLightPatterns
    {
        None = 0,

        /// <summary>
        /// Onboard USB2.0 RGB LED Header
        /// </summary>
        Line = 1,

        /// <summary>
        /// Onboard USB3.1 Type-C RGB LED Header
        /// </summary>
        CircleWithTwoLine = 2
    }
}
