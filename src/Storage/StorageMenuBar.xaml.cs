/*
 * Shows one toggle button per detected disk beside a rescan button, and reports the chosen disk to
 * ancestors through bubbling routed events. A DeviceCapability whose parsed action is Retrieve
 * carries JSON describing the disks. That JSON is deserialized, sorted by physical address and
 * copied into Items, which rebuilds the buttons, and then SelectedIndex is set to 0. Changing
 * SelectedIndex checks the matching button, unchecks the rest and raises SelectionChanged. Each
 * disk button's Tag holds its position in Items, which is how a click maps back to SelectedIndex.
 */
using GBT_Comm_Fun;
using Gigabyte.IC.Data;
using Gigabyte.IC.Data.Storage;
using Gigabyte.IC.Profile;
using MB.CPNT.Internal.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>
    /// StorageMenuBar.xaml 的互動邏輯
    /// </summary>
    public partial class StorageMenuBar : UserControl
    {
        /// <summary>
        /// Bubbling event raised by the rescan button after the selection has been reset to -1; it
        /// carries plain RoutedEventArgs.
        /// </summary>
        public static readonly RoutedEvent RescanButtonClickEvent =
            EventManager.RegisterRoutedEvent("RescanButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StorageMenuBar));
        /// <summary>
        /// Declared with RoutedEventHandler, but the args are a
        /// StorageSelectionChangedRoutedEventArgs, so handlers cast e to read NewSelection. Only
        /// non-negative indices raise it.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StorageMenuBar));
        /// <summary>
        /// Each new value goes to HandleOnDeviceCapabilityPropertyChanged, which may disable the
        /// bar or rebuild the disk list.
        /// </summary>
        public static readonly DependencyProperty DeviceCapabilityProperty =
            DependencyProperty.Register("DeviceCapability", typeof(Device_Capability_Desp), typeof(StorageMenuBar),
                new PropertyMetadata(new Device_Capability_Desp(), new PropertyChangedCallback(OnDeviceCapabilityPropertyChanged)));
        /// <summary>
        /// Assigning a different list rebuilds the buttons through the callback; editing the
        /// current list does not, which is why GenerateToggleButtons calls the rebuild itself.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(List<ICStorageDiskDriveInfo>), typeof(StorageMenuBar), new PropertyMetadata(new List<ICStorageDiskDriveInfo>(), new PropertyChangedCallback(OnItemsPropertyChanged)));
        /// <summary>
        /// -1 means no disk is selected. WPF calls the callback only when the value changes, so
        /// assigning the current index again neither rechecks buttons nor raises SelectionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
    DependencyProperty.Register("SelectedIndex", typeof(int), typeof(StorageMenuBar), new PropertyMetadata(-1, new PropertyChangedCallback(OnSelectedIndexPropertyChanged)));

        public StorageMenuBar()
        {
            InitializeComponent();
            // Each bar holds a list of its own, not the property's shared default.
            Items = new List<ICStorageDiskDriveInfo>();
            if (Items.Count > 0)
            {
                Items.Clear();
            }
            if (SelectedIndex >= 0)
            {
                SelectedIndex = -1;
            }
        }

        public event RoutedEventHandler RescanButtonClick
        {
            add { AddHandler(RescanButtonClickEvent, value); }
            remove { RemoveHandler(RescanButtonClickEvent, value); }
        }
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }
        public Device_Capability_Desp DeviceCapability
        {
            get { return (Device_Capability_Desp)GetValue(DeviceCapabilityProperty); }
            set { SetValue(DeviceCapabilityProperty, value); }
        }
        public List<ICStorageDiskDriveInfo> Items
        {
            get { return (List<ICStorageDiskDriveInfo>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        #region System Methods
        protected void OnRescanButtonClick()
        {
            RoutedEventArgs newEventArgs = null;
            newEventArgs = new RoutedEventArgs(RescanButtonClickEvent);
            RaiseEvent(newEventArgs);
        }
        /// <summary>
        /// Wraps the index in StorageSelectionChangedRoutedEventArgs so listeners get the selection
        /// without reading SelectedIndex.
        /// </summary>
        private void OnSelectionChanged(int newSelectedIndex)
        {
            StorageSelectionChangedRoutedEventArgs newEventArgs = null;
            newEventArgs = new StorageSelectionChangedRoutedEventArgs(SelectionChangedEvent, newSelectedIndex);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Labels buttons by position (Disk0, Disk1, ...) and sets neither a Tag nor a Click
        /// handler, unlike HandleOnItemsPropertyChanged.
        /// </summary>
        private void GenerateToggleButtons(int newCount)
        {
            Style newButtonStyle = null;
            double buttonWidth = RescanButton.Width;
            double buttonHeight = RescanButton.Height;

            if (DiskStackPanel.Children.Count > 0)
            {
                DiskStackPanel.Children.Clear();
            }
            newButtonStyle = TryFindResource("GbtDiskToggleButtonStyle") as Style;
            for (int i = 0; i < newCount; i++)
            {
                ToggleButton newButton = new ToggleButton();
                if (newButtonStyle != null)
                {
                    newButton.Style = newButtonStyle;
                }
                newButton.Content = string.Format("Disk{0}", i);
                newButton.Width = buttonWidth;
                newButton.Height = buttonHeight;
                DiskStackPanel.Children.Add(newButton);
            }
        }
        /// <summary>
        /// Rebuilds Items in place from a Retrieve result. The same list instance is kept, so the
        /// Items callback does not fire and the button rebuild is called directly.
        /// </summary>
        private void GenerateToggleButtons(Dictionary<string, string> sourceDictionary)
        {
            List<ICStorageDiskDriveInfo> destinationInfos = null;
            if (Items == null)
            {
                return;
            }
            // Old entries go first, so an empty or failed retrieval leaves an empty list rather
            // than stale disks.
            if (Items.Count > 0)
            {
                Items.Clear();
            }

            destinationInfos = new List<ICStorageDiskDriveInfo>();
            RetrieveDiskDriveInfoByInformation(sourceDictionary, ref destinationInfos);
            if (destinationInfos.Count == 0)
            {
                // No disks now: the buttons of the earlier ones go too.
                HandleOnItemsPropertyChanged(Items);
                return;
            }
            // Sorting fixes the button order. For example, addresses 2 and 0 become 0, 2, giving
            // buttons Disk0 (Tag 0) and Disk2 (Tag 1).
            foreach (var info in destinationInfos.OrderBy(o => o.IdentifyDeviceData.PhysicalAddress).ToList())
            {
                Items.Add(info.Clone() as ICStorageDiskDriveInfo);
            }
            HandleOnItemsPropertyChanged(Items);
            // When SelectedIndex was -1, as RescanButton_Click leaves it, this counts as a change:
            // the first button gets checked and SelectionChanged is raised. If it was already 0,
            // nothing happens.
            SelectedIndex = 0;
        }
        /// <summary>
        /// Detaches DiskToggleButton_Click from each disk button before removing them, so removed
        /// buttons no longer hold a delegate to this bar.
        /// </summary>
        private void ClearDiskStackPanel()
        {
            if (DiskStackPanel.Children.Count > 0)
            {
                foreach (var item in DiskStackPanel.Children)
                {
                    var button = item as System.Windows.Controls.Primitives.ToggleButton;
                    if (button != null)
                    {
                        button.Click -= DiskToggleButton_Click;
                    }
                }
                DiskStackPanel.Children.Clear();
            }
        }

        /// <summary>
        /// Returns false only when parsing or the rebuild throws. A null capability, a failed
        /// conversion or a reported Error disables the bar and keeps the current buttons.
        /// </summary>
        private bool HandleOnDeviceCapabilityPropertyChanged(Device_Capability_Desp newArgs)
        {
            bool result = true;
            ICAsyncCompletedEventArgs destinationArgs = null;
            ICStorageTargetTypes action = ICStorageTargetTypes.None;

            if (newArgs == null)
            {
                IsEnabled = false;
                return result;
            }

            if (newArgs.Ext_Desp != null)
            {
                Internal.Utilities.EventArgsConverter.To(newArgs.Ext_Desp, out destinationArgs);
                if (destinationArgs == null || destinationArgs.Error != null)
                {
                    IsEnabled = false;
                    return result;
                }
            }
            try
            {
                result = true;
                // Retrieve rebuilds the disk list, and any other defined action changes nothing. A
                // value outside the enum's defined members disables the bar.
                action = ICStorageStringValue.ParseOutputParameter(newArgs.Ext_Desp);
                if (action == ICStorageTargetTypes.Retrieve)
                {
                    GenerateToggleButtons(newArgs.Ext_Desp);
                }
                else
                {
                    if (!Enum.IsDefined(typeof(ICStorageTargetTypes), action))
                    {
                        IsEnabled = false;
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Clears the old buttons, then creates one button per item, labelled with the disk's
        /// PhysicalAddress. Style comes from the resource when it exists, and size is copied from
        /// the rescan button. A null or empty list leaves the panel empty.
        /// </summary>
        private bool HandleOnItemsPropertyChanged(List<ICStorageDiskDriveInfo> newArgs)
        {
            Style newButtonStyle = null;
            double buttonWidth = RescanButton.Width;
            double buttonHeight = RescanButton.Height;
            int buttonCount = 0;

            ClearDiskStackPanel();
            if (newArgs == null || newArgs.Count == 0)
            {
                return true;
            }
            buttonCount = newArgs.Count;
            newButtonStyle = TryFindResource("GbtDiskToggleButtonStyle") as Style;
            for (int i = 0; i < buttonCount; i++)
            {
                ToggleButton newButton = new ToggleButton();
                if (newButtonStyle != null)
                {
                    newButton.Style = newButtonStyle;
                }
                newButton.Content = string.Format("Disk{0}", newArgs[i].IdentifyDeviceData.PhysicalAddress);
                // The Tag is the index into Items that DiskToggleButton_Click turns back into
                // SelectedIndex; the label can't serve, since addresses may skip numbers.
                newButton.Tag = i;
                newButton.Width = buttonWidth;
                newButton.Height = buttonHeight;
                newButton.Click += DiskToggleButton_Click; ;
                DiskStackPanel.Children.Add(newButton);
            }
            return true;
        }
        /// <summary>
        /// Makes the button at newArgs the only checked one, then raises SelectionChanged. With no
        /// buttons or a negative index it returns early, unchecking nothing and raising no event.
        /// An index past the last button unchecks them all and still raises the event with that
        /// index.
        /// </summary>
        private bool HandleOnSelectedIndexPropertyChanged(int newArgs)
        {
            bool result = true;
            int childrenLength = 0;
            if (DiskStackPanel.Children.Count == 0)
            {
                return result;
            }

            if (newArgs < 0)
            {
                return result;
            }
            childrenLength = DiskStackPanel.Children.Count;
            for (int i = 0; i < childrenLength; i++)
            {
                ToggleButton newButton = DiskStackPanel.Children[i] as ToggleButton;
                if (newButton != null)
                {
                    if (i == newArgs)
                    {
                        if (newButton.IsChecked == false)
                        {
                            newButton.IsChecked = true;
                        }
                    }
                    else
                    {
                        if (newButton.IsChecked == true)
                        {
                            newButton.IsChecked = false;
                        }
                    }
                }
            }
            OnSelectionChanged(newArgs);
            return result;
        }

        #endregion

        private void StorageMenuBar_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void StorageMenuBar_Unloaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// The selection is cleared before the event, so a later selection of 0 counts as a change.
        /// </summary>
        private void RescanButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedIndex = -1;
            OnRescanButtonClick();
        }
        /// <summary>
        /// A ToggleButton flips IsChecked before Click fires. Clicking another disk sets
        /// SelectedIndex, whose callback unchecks the rest. Clicking the selected disk would
        /// uncheck it, so it is checked again and one disk stays selected.
        /// </summary>
        private void DiskToggleButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton newButton = null;
            int toggleButtonIndex = 0;
            newButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (newButton == null)
            {
                return;
            }
            toggleButtonIndex = (int)newButton.Tag;
            if (toggleButtonIndex != SelectedIndex)
            {
                SelectedIndex = toggleButtonIndex;
            }
            else
            {
                if (newButton.IsChecked == false)
                {
                    newButton.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Fills destinationInfos with clones of the disks in the Retrieve output. The list is
        /// cleared first, and it stays empty when the extracted string is blank or doesn't
        /// deserialize to an ICStorageOverallInfo. A null list is left untouched.
        /// </summary>
        private void RetrieveDiskDriveInfoByInformation(Dictionary<string, string> sourceDictionary, ref List<ICStorageDiskDriveInfo> destinationInfos)
        {
            string informationString = string.Empty;
            ICStorageOverallInfo overallInformation = null;
            if (destinationInfos == null)
            {
                return;
            }
            if (destinationInfos.Count > 0)
            {
                destinationInfos.Clear();
            }
            informationString = ICStorageStringValue.ExtractOutputParameterToString(ICStorageTargetTypes.Retrieve, sourceDictionary);
            if (string.IsNullOrEmpty(informationString) || string.IsNullOrWhiteSpace(informationString))
            {
                return;
            }
            overallInformation = Json_Fun.From_Json_String(informationString, typeof(ICStorageOverallInfo)) as ICStorageOverallInfo;
            if (overallInformation == null)
            {
                return;
            }
            foreach (var info in overallInformation.Infos)
            {
                destinationInfos.Add(info.Clone() as ICStorageDiskDriveInfo);
            }
        }

        /// <summary>
        /// Forwards the new value to the instance handler and ignores other owner types.
        /// </summary>
        private static void OnDeviceCapabilityPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageMenuBar newMenuBar = null;
            Device_Capability_Desp newDeviceCapability = null;

            newMenuBar = obj as StorageMenuBar;
            if (newMenuBar == null)
            {
                return;
            }
            newDeviceCapability = (Device_Capability_Desp)args.NewValue;
            newMenuBar.HandleOnDeviceCapabilityPropertyChanged(newDeviceCapability);
        }
        /// <summary>
        /// Runs only when a different list instance is assigned.
        /// </summary>
        private static void OnItemsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageMenuBar newMenuBar = null;
            List<ICStorageDiskDriveInfo> newItems = null;

            newMenuBar = obj as StorageMenuBar;
            if (newMenuBar == null)
            {
                return;
            }
            newItems = (List<ICStorageDiskDriveInfo>)args.NewValue;
            newMenuBar.HandleOnItemsPropertyChanged(newItems);
        }
        /// <summary>
        /// The old index is not needed, because the handler sets every button's state anew.
        /// </summary>
        private static void OnSelectedIndexPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageMenuBar newMenuBar = null;
            int newSelectedIndex = -1;

            newMenuBar = obj as StorageMenuBar;
            if (newMenuBar == null)
            {
                return;
            }
            newSelectedIndex = (int)args.NewValue;
            newMenuBar.HandleOnSelectedIndexPropertyChanged(newSelectedIndex);
        }
    }
}
