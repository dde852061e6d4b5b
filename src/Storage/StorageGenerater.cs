/*
 * Builds the request dictionaries the storage panels send for the SSD tool page, and turns a
 * request into the capability record reported to the host. Every builder starts from the
 * target-only request, then adds the drive's physical address and a file path; CreateUIEventArgs
 * reads those keys back.
 */
using System.Collections.Generic;
using System.Globalization;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.Storage;
using MB.CPNT.Internal.Utilities;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>Builds the requests that the panels send to the disk library.</summary>
    public static class StorageGenerater
    {
        public static void Create4ReadUIArgs(ICStorageTargetTypes target, out UI_Args_Class args)
        {
            // The base request holds the SSD tool page and the target's enum name under the input
            // key.
            args = new UI_Args_Class { FunctionPage = Capability_Keys.Cap_SsdTool };
            args.Ext_Desp[ICStorageStringValue.InputKey] = target.ToString();
        }

        public static void Create4ReadUIArgs(ICStorageTargetTypes target, ICStorageDiskDriveInfo drive, out UI_Args_Class args)
        {
            // A missing drive or missing identify data leaves args null; otherwise a read is the
            // write request with an empty file path.
            args = null;
            if (drive == null || drive.IdentifyDeviceData == null)
                return;
            Create4WriteUIArgsByPhysicalAddress(target, drive.IdentifyDeviceData.PhysicalAddress, string.Empty, out args);
        }

        public static void Create4WriteUIArgs(ICStorageTargetTypes target, ICStorageDiskDriveInfo drive, string filePath, out UI_Args_Class args)
        {
            args = null;
            if (drive == null || drive.IdentifyDeviceData == null)
                return;
            Create4WriteUIArgsByPhysicalAddress(target, drive.IdentifyDeviceData.PhysicalAddress, filePath, out args);
        }

        public static void Create4WriteUIArgsByPhysicalAddress(ICStorageTargetTypes target, int physicalAddress, string filePath, out UI_Args_Class args)
        {
            Create4ReadUIArgs(target, out args);
            // Invariant formatting keeps the address digits parseable by CreateUIEventArgs
            // whatever the current culture; a null path is stored as empty.
            args.Ext_Desp[ICStorageStringValue.PhysicalAddressKey] = physicalAddress.ToString(CultureInfo.InvariantCulture);
            args.Ext_Desp[ICStorageStringValue.FilePathKey] = filePath ?? string.Empty;
        }

        /// <summary>The capability record that reports the request to the host; null without a target.</summary>
        public static void CreateUIEventArgs(UI_Args_Class args, out Device_Capability_Desp capability)
        {
            string address;
            int index = 0;

            capability = null;
            // A request without the input key gives no record.
            if (args == null || args.Ext_Desp == null || !args.Ext_Desp.ContainsKey(ICStorageStringValue.InputKey))
                return;
            // A request with no address means drive index 0.
            if (args.Ext_Desp.TryGetValue(ICStorageStringValue.PhysicalAddressKey, out address))
                index = int.Parse(address, CultureInfo.InvariantCulture);
            UserControlConverter.GenerateStorage(index, out capability);
            // Every request entry is then copied onto the record and replaces any entry with the
            // same key that GenerateStorage put there.
            foreach (KeyValuePair<string, string> item in args.Ext_Desp)
                capability.Ext_Desp[item.Key] = item.Value;
        }

        public static string ToJsonString(UI_Args_Class args)
        {
            // Null args give an empty string rather than JSON.
            return args == null ? string.Empty : Json_Fun.Get_Json_String(args, typeof(UI_Args_Class));
        }
    }
}
