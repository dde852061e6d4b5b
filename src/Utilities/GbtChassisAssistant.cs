/*
 * Decides whether the machine is a desktop or a notebook from the chassis type codes of its system
 * enclosures. The codes are read through WMI once, on the first IsDevice call. The answer, Unknown
 * after a failure included, is kept for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace MB.CPNT.Internal.Utilities
{
    /// <summary>
    /// Tells a desktop from a notebook by the SMBIOS chassis types of the system enclosure.
    /// </summary>
    static class GbtChassisAssistant
    {
        /// <summary>
        /// Lazy defers the WMI query until first use, and its default mode lets only one thread run
        /// it.
        /// </summary>
        private static readonly Lazy<ChassisTypes> s_current = new Lazy<ChassisTypes>(ReadChassisType);

        public static bool IsDevice(ChassisTypes chassisType)
        {
            // Asking for Unknown returns true when the chassis could not be determined.
            return s_current.Value == chassisType;
        }

        /// <summary>
        /// Maps SMBIOS chassis type codes to a chassis; the first code that names one decides.
        /// </summary>
        internal static ChassisTypes FromSmbiosCodes(IEnumerable<ushort> codes)
        {
            // Order decides: codes [1, 10, 3] give Notebook, because 1 matches no case and 10
            // comes before 3. An empty or wholly unmatched list gives Unknown.
            foreach (ushort code in codes)
            {
                switch (code)
                {
                    case 3: case 4: case 5: case 6: case 7: case 13: case 15: case 16: case 35: case 36:
                        return ChassisTypes.Desktop;
                    case 8: case 9: case 10: case 11: case 14: case 30: case 31: case 32:
                        return ChassisTypes.Notebook;
                }
            }

            return ChassisTypes.Unknown;
        }

        private static ChassisTypes ReadChassisType()
        {
            List<ushort> codes = new List<ushort>();

            if (!OperatingSystem.IsWindows())
            {
                return ChassisTypes.Unknown;
            }

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ChassisTypes FROM Win32_SystemEnclosure"))
                {
                    // Codes from every enclosure are joined in the order WMI returns them; an
                    // enclosure whose value is not a ushort array adds none.
                    foreach (ManagementBaseObject enclosure in searcher.Get())
                    {
                        if (enclosure["ChassisTypes"] is ushort[] values)
                        {
                            codes.AddRange(values);
                        }
                    }
                }
            }
            catch (ManagementException)
            {
                return ChassisTypes.Unknown;
            }

            return FromSmbiosCodes(codes);
        }
    }
}
