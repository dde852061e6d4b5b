using System.Collections.Generic;
using GBT_Comm_Fun;

namespace MB.CPNT.Internal.Utilities
{
    /// <summary>Builds the capability records that the panels hand to the host.</summary>
    public static class UserControlConverter
    {
        public static void GenerateStorage(int index, out Device_Capability_Desp capability)
        {
            capability = new Device_Capability_Desp
            {
                Support_Flag = 2112,
                Device_Category_ID = 12,
                Device_ID = index,
                Device_Desp_Name = "SSD Toolbox",
                Ext_Desp = new Dictionary<string, string>()
            };
        }

        /// <summary>Adds the storage record to the list; a null list is first created.</summary>
        public static void GenerateStorage(ref List<Device_Capability_Desp> capabilities)
        {
            Device_Capability_Desp capability;

            if (capabilities == null)
                capabilities = new List<Device_Capability_Desp>();
            GenerateStorage(0, out capability);
            capabilities.Add(capability);
        }

        /// <summary>Adds the M.2 SSD lighting record to the list; a null list is first created.</summary>
        public static void GenerateRgbM2(ref List<Device_Capability_Desp> capabilities)
        {
            GenerateRgb(ref capabilities, "M.2 SSD RGB");
        }

        /// <summary>Adds the PCIe SSD card lighting record to the list; a null list is first created.</summary>
        public static void GenerateRgbAIC(ref List<Device_Capability_Desp> capabilities)
        {
            GenerateRgb(ref capabilities, "AIC SSD RGB");
        }

        /// <summary>Adds the memory lighting record to the list; a null list is first created.</summary>
        public static void GenerateRgbMemory(ref List<Device_Capability_Desp> capabilities)
        {
            GenerateRgb(ref capabilities, "Memory RGB");
        }

        /// <summary>Adds one USB lighting record per device, numbered from 0; a null list is first created.</summary>
        public static void GenerateRgbUsbEnclosure(int count, ref List<Device_Capability_Desp> capabilities)
        {
            for (int i = 0; i < count; i++)
            {
                GenerateRgb(ref capabilities, "USB RGB", i);
            }
        }

        private static void GenerateRgb(ref List<Device_Capability_Desp> capabilities, string name, int deviceId = 0)
        {
            if (capabilities == null)
                capabilities = new List<Device_Capability_Desp>();
            capabilities.Add(new Device_Capability_Desp
            {
                Device_Category_ID = 12,
                Device_ID = deviceId,
                Device_Desp_Name = name,
                Ext_Desp = new Dictionary<string, string>()
            });
        }
    }
}
