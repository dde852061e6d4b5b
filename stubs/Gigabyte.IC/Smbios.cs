// Stand-in for the maker's Gigabyte.IC.Data.SMBIOS library (not to be had): called members only.
using System;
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
}
