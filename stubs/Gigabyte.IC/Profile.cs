// Stand-in for the maker's Gigabyte.IC.Profile library (not to be had): JSON writing and the
// profile file index, called members only.
using System;
using Newtonsoft.Json;

namespace Gigabyte.IC.Profile
{
    public static class ICJsonGenerater
    {
        public static string ToString(object value, Type type)
        {
            return JsonConvert.SerializeObject(value, type, Formatting.None, null);
        }
    }
}

namespace Gigabyte.IC.Profile.Columns
{
    /// <summary>One entry of a profile file index.</summary>
    public class ICFileInfoIndex
    {
    }
}
