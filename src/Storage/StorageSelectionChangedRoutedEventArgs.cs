/*
 * Routed-event args for StorageMenuBar's SelectionChanged, carrying the newly selected disk index
 * in NewSelection.
 */
using System.Windows;

namespace MB.CPNT.Internal.Storage
{
    public class StorageSelectionChangedRoutedEventArgs : RoutedEventArgs
    {
        public StorageSelectionChangedRoutedEventArgs(RoutedEvent routedEvent, int newDiskDriveSelection) : base(routedEvent)
        {
            NewSelection = newDiskDriveSelection;
        }

        public int NewSelection
        {
            get;
            set;
        }
    }
}
