// Stand-in for the maker's RgbCommon and GRgbStorage libraries (not to be had): called members
// only. The board and the M.2 and PCIe SSD LED controllers are devices; the caller (the host or a
// test) sets what this machine has, and the effects written are kept for it to read.
namespace RgbCommon
{
    public enum PLATFORM
    {
        Unknown, Intel, AMD
    }

    public enum MBIdentify
    {
        Unknown
    }

    public enum IT8232_LedMode
    {
        Normal, STATIC, BREATH, Breath, FLASHING, Flash, RAINBOW, WAVE, MUSIC, OFF, Color_FullCycle,
        Rithm_ColorPulse, CPU_Temperature, GPIO_Output
    }

    /// <summary>The board's SMBus access: platform and board number.</summary>
    public static class InvkSMBCtrl
    {
        public static bool uInitialed { get; set; } = true;
        public static PLATFORM sPlatform { get; set; }
        public static int BoardId { get; set; }

        public static int GetMBId()
        {
            return BoardId;
        }
    }

    /// <summary>The last effect written to an LED controller.</summary>
    public class RgbEffect
    {
        public int Mode { get; set; }
        public int Color { get; set; }
        public int Speed { get; set; }
        public int Brightness { get; set; }
    }
}

namespace GRgbStorage
{
    using RgbCommon;

    /// <summary>
    /// An SSD LED controller; DeviceName is empty when this machine has none. Each kind keeps its
    /// own InstalledDeviceName (set by the caller) and LastEffect.
    /// </summary>
    public abstract class RgbLedController<TSelf>
    {
        public static string InstalledDeviceName { get; set; } = string.Empty;

        public static RgbEffect LastEffect { get; private set; }

        protected RgbLedController()
        {
            DeviceName = InstalledDeviceName;
        }

        public string DeviceName { get; }

        public int SetLedEffect(int mode, int color, int speed, int brightness)
        {
            if (string.IsNullOrEmpty(DeviceName))
            {
                return -1;
            }
            LastEffect = new RgbEffect { Mode = mode, Color = color, Speed = speed, Brightness = brightness };
            return 0;
        }
    }

    /// <summary>The board's M.2 SSD LED controller.</summary>
    public class RGB_MDot2Collection : RgbLedController<RGB_MDot2Collection>
    {
        public RGB_MDot2Collection(string path, PLATFORM platform, MBIdentify board)
        {
        }
    }

    /// <summary>The LED controller of a PCIe SSD card.</summary>
    public class RGB_PCIeSSDCard : RgbLedController<RGB_PCIeSSDCard>
    {
        public RGB_PCIeSSDCard(string path, PLATFORM platform, MBIdentify board)
        {
        }
    }
}
