// Stand-in for the maker's Gigabyte.IC.Data.SMBIOS library (not to be had): called members only.
using System;
using System.Collections.Generic;
using System.Management;

namespace Gigabyte.IC.Data.SMBIOS
{
    /// <summary>The board's SMBIOS data, read through WMI.</summary>
    public class SMBIOSdata
    {
        /// <summary>The board's model name (Win32_BaseBoard.Product); empty where WMI cannot tell.</summary>
        public string GetModelNamefromWMI()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Product FROM Win32_BaseBoard"))
                {
                    foreach (ManagementBaseObject board in searcher.Get())
                    {
                        return Convert.ToString(board["Product"]);
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }

    /// <summary>SMBIOS memory device types (type 17, Memory Type).</summary>
    public enum SMBIOSMemoryTypes
    {
        Unknown = 2,
        DDR4 = 26,
        DDR5 = 34
    }

    public enum WmiPhysicalMemoryVendors
    {
        Unknown,
        Kingston
    }

    /// <summary>
    /// The memory modules installed. The caller (the host or a test) sets their type and their
    /// manufacturers; nothing is read from the machine.
    /// </summary>
    public class WmiPhysicalMemory
    {
        public static WmiPhysicalMemory Instance { get; } = new WmiPhysicalMemory();

        public SMBIOSMemoryTypes MemoryType { get; set; } = SMBIOSMemoryTypes.Unknown;

        public List<WmiPhysicalMemoryVendors> Manufacturers { get; } = new List<WmiPhysicalMemoryVendors>();

        public bool IsManufacture(WmiPhysicalMemoryVendors vendor)
        {
            return Manufacturers.Contains(vendor);
        }
    }
}
