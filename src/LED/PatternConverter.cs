/*
 * Translates lighting-effect modes between the UleLightingEffectModes enum, the
 * ICLightingEffectModes enum, the UiPatterns enum and bare integer pattern codes, with one static
 * method per direction and device family. The switch-based methods stand alone, each with its own
 * table. The Ite methods at the end instead share two parallel 13-entry arrays: the entry at an
 * index in IteUiPatterns pairs with the entry at the same index in IteLedModes. A count argument
 * limits those lookups to the first seven pairs for small modules. Nothing changes after type
 * initialization, so calls may come in any order.
 */
using Gigabyte.ULightingEffects.Devices;
using Gigabyte.IC.Data.LED;

namespace MB.CPNT.Internal.LED
{
	/// <summary>
	/// LED Pattern 轉換
	/// </summary>
	static class PatternConverter
	{
		/// <summary>
		/// L.EDSetting ==&gt; EneUIPattern(for general decice)
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static UiPatterns ToGenUiPattern(UleLightingEffectModes mode)
		{
			// Starting from Type_Default makes the default branch below only restate it; any mode
			// not listed, such as Wave or the Ddr modes, comes back as Type_Default.
			UiPatterns uiPattern = UiPatterns.Type_Default;

			switch(mode)
			{
				case UleLightingEffectModes.Still:
                    uiPattern = UiPatterns.Type_Still;
					break;

				case UleLightingEffectModes.Breath:
                    uiPattern = UiPatterns.Type_Breath;
					break;

				case UleLightingEffectModes.Blink:
                    uiPattern = UiPatterns.Type_Flash;
					break;

				case UleLightingEffectModes.DoubleFlash:
                    uiPattern = UiPatterns.Type_DFlash;
					break;

				case UleLightingEffectModes.AutoAction:
                    uiPattern = UiPatterns.Type_Auto;
					break;

				case UleLightingEffectModes.Off:
                    uiPattern = UiPatterns.Type_Off;
					break;

				default:
					uiPattern = UiPatterns.Type_Default;
					break;
			}

			return uiPattern;
		}

		/// <summary>
		/// L.EDSetting ==&gt; EneUIPattern(for misc device)
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static UiPatterns ToIteUiPattern(UleLightingEffectModes mode)
		{
            // There is no default branch, so this initial value is what unlisted modes, such as
            // SmartLights2Ch, return.
            UiPatterns uiPattern = UiPatterns.Type_Default;

			switch (mode)
			{
				case UleLightingEffectModes.Still:
                    uiPattern = UiPatterns.Type_Still;
					break;

				case UleLightingEffectModes.Breath:
                    uiPattern = UiPatterns.Type_Breath;
					break;

				case UleLightingEffectModes.Blink:
                    uiPattern = UiPatterns.Type_Flash;
					break;

                case UleLightingEffectModes.DoubleFlash:
                    uiPattern = UiPatterns.Type_DFlash;
					break;

                case UleLightingEffectModes.AutoAction:
                    uiPattern = UiPatterns.Type_Auto;
					break;

                case UleLightingEffectModes.Off:
                    uiPattern = UiPatterns.Type_Off;
					break;

				case UleLightingEffectModes.Wave:
					uiPattern = UiPatterns.Type_Wave;
					break;

				// DdrLoad goes to Type_DDR6, while DdrFree, Ddr25, Ddr50, Ddr75 and Ddr100 go to
				// Type_DDR1 through Type_DDR5 in that order.
				case UleLightingEffectModes.DdrLoad:
					uiPattern = UiPatterns.Type_DDR6;
					break;

                case UleLightingEffectModes.DdrFree:
                    uiPattern = UiPatterns.Type_DDR1;
					break;

				case UleLightingEffectModes.Ddr25:
                    uiPattern = UiPatterns.Type_DDR2;
					break;

                case UleLightingEffectModes.Ddr50:
                    uiPattern = UiPatterns.Type_DDR3;
					break;

                case UleLightingEffectModes.Ddr75:
                    uiPattern = UiPatterns.Type_DDR4;
					break;

                case UleLightingEffectModes.Ddr100:
                    uiPattern = UiPatterns.Type_DDR5;
					break;
			}

			return uiPattern;
		}

		/// <summary>
		/// L.EDSetting ==&gt; EneUIPattern(for misc device)
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static int ToEneUiPattern(UleLightingEffectModes mode)
		{
			// EneUiToLibLedMode reads these same integer codes back. Blink gives 4, and 4 gives
			// Blink again. A mode sent to the default branch, for example DoubleFlash, leaves as
			// 23 and comes back as Wave.
			int uiPattern = 0;

			switch (mode)
			{
				case UleLightingEffectModes.Still:
					uiPattern = 0;
					break;

				case UleLightingEffectModes.Breath:
					uiPattern = 1;
					break;

				case UleLightingEffectModes.Blink:
					uiPattern = 4;
					break;

				case UleLightingEffectModes.AutoAction:
					uiPattern = 9;
					break;

				case UleLightingEffectModes.Off:
					uiPattern = 8;
					break;

                case UleLightingEffectModes.SmartLights2Ch:
					uiPattern = 34;
					break;

                case UleLightingEffectModes.SmartLights3Ch:
					uiPattern = 29;
					break;

                case UleLightingEffectModes.Wave:
					uiPattern = 6;
					break;

				default:
					uiPattern = 23;
					break;
			}

			return uiPattern;
		}

		/// <summary>
		/// EneUIPattern ==&gt; L.EDSetting
		/// </summary>
		/// <param name="iPattern"></param>
		/// <returns></returns>
		public static UleLightingEffectModes EneUiToLibLedMode(int iPattern)
		{
			UleLightingEffectModes model = UleLightingEffectModes.Still;

			// Both 6 and 23 read back as Wave, so this is not a one-to-one inverse of
			// ToEneUiPattern; any code not listed, negatives included, falls back to Still.
			switch (iPattern)
			{
				case 6:
					model = UleLightingEffectModes.Wave;
					break;

				case 23:
					model = UleLightingEffectModes.Wave;
					break;

				case 0:
					model = UleLightingEffectModes.Still;
					break;

				case 1:
					model = UleLightingEffectModes.Breath;
					break;

				case 4:
					model = UleLightingEffectModes.Blink;
					break;

				case 8:
					model = UleLightingEffectModes.Off;
					break;

				case 9:
					model = UleLightingEffectModes.AutoAction;
					break;

				case 34:
					model = UleLightingEffectModes.SmartLights2Ch;
					break;

				case 29:
					model = UleLightingEffectModes.SmartLights3Ch;
					break;

				default:
					model = UleLightingEffectModes.Still;
					break;
			}

			return model;
		}

		/// <summary>
		/// ICLED Pattern ==&gt; EneUIPattern
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static int ToEneUiPattern(ICLightingEffectModes mode)
		{
			// VolumeLevel and every unlisted mode both give 23, so the result alone cannot tell
			// them apart. The other codes match the UleLightingEffectModes overload, which the
			// compiler picks by the argument's enum type.
			int uiPattern = 0;

			switch (mode)
			{
				case ICLightingEffectModes.Still:
					uiPattern = 0;
					break;

				case ICLightingEffectModes.Breath:
					uiPattern = 1;
					break;

				case ICLightingEffectModes.Blink:
					uiPattern = 4;
					break;

				case ICLightingEffectModes.AutoAction:
					uiPattern = 9;
					break;

				case ICLightingEffectModes.Off:
					uiPattern = 8;
					break;

				case ICLightingEffectModes.SmartLights3Ch:
					uiPattern = 29;
					break;

				case ICLightingEffectModes.VolumeLevel:
					uiPattern = 23;
					break;

				default:
					uiPattern = 23;
					break;
			}

			return uiPattern;
		}

		/// <summary>
		/// ICLED Pattern To ULELets Pattern
		/// </summary>
		/// <param name="iPattern"></param>
		/// <returns></returns>
		public static UleLightingEffectModes ToLibLedMode(int iPattern)
		{
			UleLightingEffectModes model = UleLightingEffectModes.Still;

			// This reading of the codes differs from EneUiToLibLedMode. Here 29 gives DdrLoad, not
			// SmartLights3Ch, and 5 and 9 both give AutoAction. Callers must pick the method that
			// matches where the code came from.
			switch (iPattern)
			{
				case 23:
					model = UleLightingEffectModes.Wave;
					break;

				case 0:
					model = UleLightingEffectModes.Still;
					break;

				case 1:
					model = UleLightingEffectModes.Breath;
					break;

				case 4:
					model = UleLightingEffectModes.Blink;
					break;

				case 5:
					model = UleLightingEffectModes.AutoAction;
					break;

				case 6:
					model = UleLightingEffectModes.Wave;
					break;

				case 8:
					model = UleLightingEffectModes.Off;
					break;

				case 9:
					model = UleLightingEffectModes.AutoAction;
					break;

				case 34:
					model = UleLightingEffectModes.SmartLights2Ch;
					break;

				// Codes 2 and 3 return the enum value -1 rather than the Still fallback, so
				// callers can tell them apart from unknown codes.
				case 2:
				case 3:
					model = unchecked((UleLightingEffectModes)(-1));
					break;

				case 11:
					model = UleLightingEffectModes.DoubleFlash;
					break;

				case 24:
					model = UleLightingEffectModes.DdrFree;
					break;

				case 25:
					model = UleLightingEffectModes.Ddr25;
					break;

				case 26:
					model = UleLightingEffectModes.Ddr50;
					break;

				case 27:
					model = UleLightingEffectModes.Ddr75;
					break;

				case 28:
					model = UleLightingEffectModes.Ddr100;
					break;

				case 29:
					model = UleLightingEffectModes.DdrLoad;
					break;

				default:
					model = UleLightingEffectModes.Still;
					break;
			}

			return model;
		}

		/// <summary>
		/// The ITE memory modules' buttons and effects; the first seven are those the small
		/// (W3) modules have.
		/// </summary>
		private static readonly UiPatterns[] IteUiPatterns =
		{
			UiPatterns.Type_Static, UiPatterns.Type_Pulse, UiPatterns.Type_Flash, UiPatterns.Type_DoubleFlash,
			UiPatterns.Type_Cycle, UiPatterns.Type_Wave1, UiPatterns.Type_Off, UiPatterns.Type_Wave2,
			UiPatterns.Type_ColorStrob, UiPatterns.Type_Droplet, UiPatterns.Type_ColorDroplet,
			UiPatterns.Type_Cascade, UiPatterns.Type_ColorCasade
		};

		/// <summary>
		/// This array is parallel to IteUiPatterns, so both must keep the same length and order,
		/// and an entry added to one needs its partner at the same index in the other.
		/// </summary>
		private static readonly ICLightingEffectModes[] IteLedModes =
		{
			ICLightingEffectModes.Static, ICLightingEffectModes.Pulse, ICLightingEffectModes.Flash,
			ICLightingEffectModes.IteDoubleFlash, ICLightingEffectModes.Cycle, ICLightingEffectModes.WaveRight,
			ICLightingEffectModes.Disable, ICLightingEffectModes.IteRainbow, ICLightingEffectModes.StrobeColor,
			ICLightingEffectModes.IteDroplet, ICLightingEffectModes.ColorDroplet, ICLightingEffectModes.Flowing,
			ICLightingEffectModes.Flowing2
		};

		/// <summary>
		/// With this limit only indices 0 to 6 are searched, so Type_Wave2 through
		/// Type_ColorCasade, and IteRainbow through Flowing2, are treated as unknown.
		/// </summary>
		private const int IteW3SmallCount = 7;

		/// <summary>
		/// ITE UIPattern ==&gt; ICLED Pattern; an unknown button gives Static.
		/// </summary>
		public static ICLightingEffectModes ToIteLedMode(int iPattern)
		{
			return ToIteLedMode(iPattern, IteUiPatterns.Length);
		}

		/// <summary>
		/// The integer value of Type_Wave2, found at index 7, gives Static here but IteRainbow from
		/// ToIteLedMode.
		/// </summary>
		public static ICLightingEffectModes ToIteW3SmallLedMode(int iPattern)
		{
			return ToIteLedMode(iPattern, IteW3SmallCount);
		}

		/// <summary>
		/// ICLED Pattern ==&gt; ITE UIPattern; an effect without a button gives Type_Static.
		/// </summary>
		public static UiPatterns ToIteUiPattern(ICLightingEffectModes mode)
		{
			return ToIteUiPattern(mode, IteLedModes.Length);
		}

		/// <summary>
		/// Flowing, at index 11, gives Type_Static here but Type_Cascade from the full lookup.
		/// </summary>
		public static UiPatterns ToIteW3SmallUiPattern(ICLightingEffectModes mode)
		{
			return ToIteUiPattern(mode, IteW3SmallCount);
		}

		private static ICLightingEffectModes ToIteLedMode(int iPattern, int count)
		{
			// The integer is cast to UiPatterns without a range check and searched in indices 0 to
			// count-1. Array.IndexOf throws ArgumentOutOfRangeException if count exceeds the array
			// length. On no match it returns -1, which falls back to Static, and if a value were
			// listed twice the first index would win.
			int index = System.Array.IndexOf(IteUiPatterns, (UiPatterns)iPattern, 0, count);
			return index < 0 ? ICLightingEffectModes.Static : IteLedModes[index];
		}

		private static UiPatterns ToIteUiPattern(ICLightingEffectModes mode, int count)
		{
			// The mode's index in IteLedModes selects the button at that index in IteUiPatterns,
			// and a mode outside the window gives Type_Static.
			int index = System.Array.IndexOf(IteLedModes, mode, 0, count);
			return index < 0 ? UiPatterns.Type_Static : IteUiPatterns[index];
		}
	}
}
