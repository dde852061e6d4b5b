/*
 * Carries the S.M.A.R.T. logs of the reading just applied along with a routed event.
 */
using System.Collections.Generic;
using System.Windows;
using Gigabyte.IC.Data.Storage;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>NewLogs holds the decoded logs of the S.M.A.R.T. reading just applied.</summary>
    public class StorageSmartLogItemsChangedRoutedEventArgs : RoutedEventArgs
    {
        public StorageSmartLogItemsChangedRoutedEventArgs(RoutedEvent routedEvent, List<ICStorageSmartLog> newLogs) : base(routedEvent)
        {
            // After construction NewLogs is never null, because a null list becomes an empty one;
            // the setter can still store null.
            NewLogs = newLogs ?? new List<ICStorageSmartLog>();
        }

        public List<ICStorageSmartLog> NewLogs
        {
            get;
            set;
        }
    }
}
