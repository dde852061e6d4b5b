// Stand-in for the maker's Gigabyte.IC.Data.LED library (not to be had): the lighting records the
// panels pass around, called members only.
using System;
using System.Collections.Generic;

namespace Gigabyte.IC.Data.LED
{
    /// <summary>One lighting configuration: effect, levels and colour.</summary>
    public class ICLedConfig
    {
        public ICLightingEffectModes EffectMode { get; set; }
        public int BrightnessLv { get; set; }
        public int SpeedLv { get; set; }
        public uint LedColor0 { get; set; }
        public uint LedColor1 { get; set; }
        public uint LedColor2 { get; set; }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>The effect a panel asks the device for; memory panels keep one entry per LED in Parameters.</summary>
    public class ICLedInputArgs : ICLedConfig
    {
        public Memory.ICLedMemoryTargetTypes FunctionSelection { get; set; }
        public List<ICLedConfig> Parameters { get; set; } = new List<ICLedConfig>();

        public override object Clone()
        {
            ICLedInputArgs copy = (ICLedInputArgs)MemberwiseClone();
            copy.Parameters = Parameters.ConvertAll(item => (ICLedConfig)item.Clone());
            return copy;
        }
    }

    public class ICLedMemoryInfo
    {
        public List<int> LedCount { get; set; } = new List<int>();
    }

    /// <summary>What a device is and which lighting it supports.</summary>
    public class ICLedOverallDetail
    {
        public ICLedDeviceVendors Vendor { get; set; }
        public ICLedDeviceTypes DeviceType { get; set; }
        public ICLightingSupportMode SupportMode { get; set; }
        public ICLedMemoryInfo MemoryInfo { get; set; } = new ICLedMemoryInfo();

        public object Clone()
        {
            ICLedOverallDetail copy = (ICLedOverallDetail)MemberwiseClone();
            copy.MemoryInfo = new ICLedMemoryInfo { LedCount = new List<int>(MemoryInfo.LedCount) };
            return copy;
        }
    }
}

namespace Gigabyte.IC.Data.LED.Memory
{
    public enum ICLedMemoryTargetTypes
    {
        Memory
    }
}

namespace Gigabyte.IC.Data.LED.RGB
{
    /// <summary>The lighting capability a device reports to the host (Device_Capability_Desp.Support_Flag).</summary>
    [Flags]
    public enum ICApabilityFlags
    {
        set_3_LED = 1 << 7
    }
}

namespace Gigabyte.IC.Storage.LED
{
    /// <summary>One device's lighting configuration, by device name, in a multi-device profile.</summary>
    public class ICLedConfig4MutliDev
    {
        public string DeviceName { get; set; }
        public Gigabyte.IC.Data.LED.ICLedConfig LedConfigs { get; set; }
    }
}
