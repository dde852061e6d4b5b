using System;
using System.Collections.Generic;
using Gigabyte.IC.Data;
using Gigabyte.IC.Data.Storage;

namespace MB.CPNT.Internal.Utilities
{
    public static class EventArgsConverter
    {
        /// <summary>The completion of a device reply: its error, if the reply holds one.</summary>
        public static void To(Dictionary<string, string> source, out ICAsyncCompletedEventArgs destination)
        {
            string error;

            destination = null;
            if (source == null)
                return;
            destination = new ICAsyncCompletedEventArgs(source.TryGetValue(ICStorageStringValue.ErrorKey, out error) ? new InvalidOperationException(error) : null);
        }
    }
}
