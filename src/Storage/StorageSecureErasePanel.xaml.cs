/*
 * Secure-erase panel that raises a bubbling Click when its Run button is pressed. It keeps that
 * button disabled while any assigned drive letter is the drive holding the system directory.
 * Assigning DriveLetters compares each entry with that root and sets IsOperatingSystemDisk, whose
 * callback sets RunButton.IsEnabled to the opposite value. DeviceCapability disables the whole
 * panel when its extended description converts to a null or failed result, and re-enables it when
 * the conversion succeeds. Header, Description, IsEnableRunButton and RunButtonContent have no
 * change callbacks in this class.
 */
using GBT_Comm_Fun;
using Gigabyte.IC.Data;
using MB.CPNT.Internal.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IOPath = System.IO.Path;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>
	/// StorageSecureErasePanel.xaml 
    /// </summary>
    public partial class StorageSecureErasePanel : UserControl
    {
        /// <summary>
        /// Raised from RunButton_Click; the panel only raises it and leaves the erase itself to
        /// handlers up the tree.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StorageSecureErasePanel));
        /// <summary>
        /// Only a non-null Ext_Desp affects the panel; see HandleOnDeviceCapabilityPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty DeviceCapabilityProperty =
            DependencyProperty.Register("DeviceCapability", typeof(Device_Capability_Desp), typeof(StorageSecureErasePanel),
                new PropertyMetadata(new Device_Capability_Desp(), new PropertyChangedCallback(OnDeviceCapabilityPropertyChanged)));
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(StorageSecureErasePanel), new PropertyMetadata("SECURE ERASE"));
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(StorageSecureErasePanel), new PropertyMetadata("Secure Erase permanently deletes all data on the selected Contoso SSD. This operation cannot run on boot drives with a partition."));
        /// <summary>
        /// True disables RunButton through its callback. The DriveLetters handler sets it, but
        /// callers may also set it directly.
        /// </summary>
        public static readonly DependencyProperty IsOperatingSystemDiskProperty =
            DependencyProperty.Register("IsOperatingSystemDisk", typeof(bool), typeof(StorageSecureErasePanel), new PropertyMetadata(false, new PropertyChangedCallback(OnIsOperatingSystemDiskPropertyChanged)));
        /// <summary>
        /// Each new list reruns the system-drive check; editing the current list does not.
        /// </summary>
        public static readonly DependencyProperty DriveLettersProperty =
            DependencyProperty.Register("DriveLetters", typeof(List<string>), typeof(StorageSecureErasePanel), new PropertyMetadata(new List<string>(), new PropertyChangedCallback(OnDriveLettersPropertyChanged)));
        /// <summary>
        /// Has no callback, so changing it does nothing within this class itself.
        /// </summary>
        public static readonly DependencyProperty IsEnableRunButtonProperty =
            DependencyProperty.Register("IsEnableRunButton", typeof(bool), typeof(StorageSecureErasePanel), new PropertyMetadata(false));
        public static readonly DependencyProperty RunButtonContentProperty =
            DependencyProperty.Register("RunButtonContent", typeof(string), typeof(StorageSecureErasePanel), new PropertyMetadata("Run"));

        public StorageSecureErasePanel()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }
        public Device_Capability_Desp DeviceCapability
        {
            get { return (Device_Capability_Desp)GetValue(DeviceCapabilityProperty); }
            set { SetValue(DeviceCapabilityProperty, value); }
        }
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        public bool IsOperatingSystemDisk
        {
            get { return (bool)GetValue(IsOperatingSystemDiskProperty); }
            set { SetValue(IsOperatingSystemDiskProperty, value); }
        }
        public List<string> DriveLetters
        {
            get { return (List<string>)GetValue(DriveLettersProperty); }
            set { SetValue(DriveLettersProperty, value); }
        }
        public bool IsEnableRunButton
        {
            get { return (bool)GetValue(IsEnableRunButtonProperty); }
            set { SetValue(IsEnableRunButtonProperty, value); }
        }
        public string RunButtonContent
        {
            get { return (string)GetValue(RunButtonContentProperty); }
            set { SetValue(RunButtonContentProperty, value); }
        }

        #region System Methods
        /// <summary>
        /// Internal, so other code in this assembly can raise Click as if Run were pressed.
        /// </summary>
        internal void OnSecureEraseButtonClick()
        {
            RoutedEventArgs newEventArgs = null;
            newEventArgs = new RoutedEventArgs(ClickEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Returns true on every path. A null capability or a null Ext_Desp leaves IsEnabled as it
        /// is. Otherwise the converted args decide: null or carrying an Error disables the panel,
        /// and anything else enables it.
        /// </summary>
        private bool HandleOnDeviceCapabilityPropertyChanged(Device_Capability_Desp newArgs)
        {
            bool result = true;
            ICAsyncCompletedEventArgs destinationArgs = null;

            if (newArgs != null)
            {
                if (newArgs.Ext_Desp != null)
                {
                    Internal.Utilities.EventArgsConverter.To(newArgs.Ext_Desp, out destinationArgs);
                    if (destinationArgs == null)
                    {
                        IsEnabled = false;
                        return result;
                    }
                    if (destinationArgs.Error != null)
                    {
                        IsEnabled = false;
                        return result;
                    }
                    if (!IsEnabled)
                    {
                        IsEnabled = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Run stays enabled only when the disk is not the OS disk.
        /// </summary>
        private bool HandleOnIsOperatingSystemDiskPropertyChanged(bool newArgs)
        {
            bool result = true;
            RunButton.IsEnabled = !newArgs;
            return result;
        }
        /// <summary>
        /// Sets IsOperatingSystemDisk to whether the system directory's root starts with any entry.
        /// With System32 under C:\, the root is C:\, so C: or C matches and D: does not. The
        /// comparison is case-sensitive, so c: does not match.
        /// </summary>
        private bool HandleOnDriveLettersPropertyChanged(List<string> newArgs)
        {
            bool result = true;
            string windowsDriveLetter = IOPath.GetPathRoot(Environment.SystemDirectory);
            bool systemFlag = false;
            // Without a root to compare against, IsOperatingSystemDisk keeps its previous value.
            if (string.IsNullOrEmpty(windowsDriveLetter) || string.IsNullOrWhiteSpace(windowsDriveLetter))
            {
                return result;
            }
            // A null list throws here, and the static callback swallows it, leaving
            // IsOperatingSystemDisk unchanged. An empty list counts as not the OS disk.
            if (newArgs.Count > 0)
            {
                systemFlag = false;
                for (int i = 0; i < newArgs.Count; i++)
                {
                    if (windowsDriveLetter.IndexOf(newArgs[i]) == 0)
                    {
                        systemFlag = true;
                        break;
                    }
                }
            }
            // WPF calls the callback only on change, so assigning the same flag leaves RunButton
            // as it is.
            IsOperatingSystemDisk = systemFlag;
            return result;
        }

        /// <summary>
        /// Exceptions from the handler are swallowed, so setting the property never throws to the
        /// caller.
        /// </summary>
        private static void OnDeviceCapabilityPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageSecureErasePanel newPanel = null;
            Device_Capability_Desp newDeviceCapability = null;
            newPanel = obj as StorageSecureErasePanel;
            if (newPanel == null)
            {
                return;
            }
            try
            {
                newDeviceCapability = (Device_Capability_Desp)args.NewValue;
                newPanel.HandleOnDeviceCapabilityPropertyChanged(newDeviceCapability);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same swallowing pattern as the DeviceCapability callback.
        /// </summary>
        private static void OnIsOperatingSystemDiskPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageSecureErasePanel newPanel = null;
            bool newSource = false;

            newPanel = obj as StorageSecureErasePanel;
            if (newPanel == null)
            {
                return;
            }

            try
            {
                newSource = (bool)args.NewValue;
                newPanel.HandleOnIsOperatingSystemDiskPropertyChanged(newSource);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Also swallows the exception a null list causes in the handler.
        /// </summary>
        private static void OnDriveLettersPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageSecureErasePanel newPanel = null;
            List<string> newSource = null;

            newPanel = obj as StorageSecureErasePanel;
            if (newPanel == null)
            {
                return;
            }

            try
            {
                newSource = (List<string>)args.NewValue;
                newPanel.HandleOnDriveLettersPropertyChanged(newSource);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        private void StorageSecureErasePanel_Loaded(object sender, RoutedEventArgs e)
        {

        }
        private void StorageSecureErasePanel_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Raises Click with no check of its own; RunButton being disabled for the OS disk is what
        /// blocks the press.
        /// </summary>
        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            OnSecureEraseButtonClick();
        }
    }
}
