// Stand-in for the maker's Gigabyte.IC.Profile library (not to be had): JSON writing and the
// profile file index, called members only.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Gigabyte.IC.Profile
{
    /// <summary>The applications whose profiles the store keeps apart.</summary>
    public enum ICAPPTypes
    {
        LED, LED_CTRL, APP_DOT2, DIOServices, FusionRGB, MemoryColorSetting, RGB_Memory
    }

    public static class ICJsonGenerater
    {
        public static string ToString(object value, Type type)
        {
            return JsonConvert.SerializeObject(value, type, Formatting.None, null);
        }
    }

    /// <summary>One entry of a profile file index; KeyIndex and APPIndex are its primary key.</summary>
    public class ICFileInfoIndex
    {
        public int KeyIndex { get; set; }
        public ICAPPTypes APPIndex { get; set; }
        public string Description { get; set; } = string.Empty;
        public DateTime CreatedTime { get; set; } = DateTime.Now;
        public bool IsSelected { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Description;
        }

        /// <summary>Position of the entry with the same KeyIndex and APPIndex, or -1.</summary>
        public static int IndexOfPrimaryKey(IList<ICFileInfoIndex> items, ICFileInfoIndex key)
        {
            for (int i = 0; items != null && key != null && i < items.Count; i++)
            {
                if (items[i].KeyIndex == key.KeyIndex && items[i].APPIndex == key.APPIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Position of the first selected entry, or -1.</summary>
        public static int IndexOfSelection(IList<ICFileInfoIndex> items)
        {
            for (int i = 0; items != null && i < items.Count; i++)
            {
                if (items[i].IsSelected)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

namespace Gigabyte.IC.Profile.Columns
{
    // The storage workers import this namespace and use none of its types.
    internal static class NamespaceAnchor
    {
    }
}
