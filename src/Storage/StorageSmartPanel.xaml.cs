/*
 * Shows a storage device's SMART attribute table and lets the user save it as a CSV file. Setting
 * DeviceCapability runs OnDeviceCapabilityPropertyChanged, which passes the new value to
 * HandleOnDeviceCapabilityPropertyChanged. That handler enables or disables the control according
 * to the output target parsed from the capability's Ext_Desp dictionary. For SsdSmart data it
 * calls RefreshListView. RefreshListView deserializes the report through RetrieveDateBySMART, then
 * either rebuilds the shared Items collection or updates it in place. It raises the bubbling
 * ItemsChanged event with the decoded logs and syncs the save button. SaveButton_Click writes a
 * copy of Items through WriteToCsvFile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GBT_Comm_Fun;
using Gigabyte.IC.Data;
using Gigabyte.IC.Data.Storage;
using Gigabyte.IC.Profile;
using MB.CPNT.Internal.Utilities;
using Microsoft.Win32;

namespace MB.CPNT.Internal.Storage
{
    public partial class StorageSmartPanel : UserControl
    {
        #region Fields
        /// <summary>
        /// Bubbling routed event that carries the decoded logs in
        /// StorageSmartLogItemsChangedRoutedEventArgs, so any ancestor element can handle it by
        /// name.
        /// </summary>
        public static readonly RoutedEvent ItemsChangedEvent = EventManager.RegisterRoutedEvent("ItemsChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StorageSmartPanel));
        /// <summary>
        /// WPF runs OnDeviceCapabilityPropertyChanged only when the value actually changes, so
        /// assigning the same instance again does not refresh the list.
        /// </summary>
        public static readonly DependencyProperty DeviceCapabilityProperty = DependencyProperty.Register("DeviceCapability", typeof(Device_Capability_Desp), typeof(StorageSmartPanel), new PropertyMetadata(new Device_Capability_Desp(), OnDeviceCapabilityPropertyChanged));
        /// <summary>
        /// Column header and button captions start as English text and can be replaced by the host
        /// through these properties.
        /// </summary>
        public static readonly DependencyProperty IDColumnHeaderProperty = DependencyProperty.Register("IDColumnHeader", typeof(string), typeof(StorageSmartPanel), new PropertyMetadata("ID"));
        public static readonly DependencyProperty DescriptionColumnHeaderProperty = DependencyProperty.Register("DescriptionColumnHeader", typeof(string), typeof(StorageSmartPanel), new PropertyMetadata("Description"));
        public static readonly DependencyProperty NormalizedColumnHeaderProperty = DependencyProperty.Register("NormalizedColumnHeader", typeof(string), typeof(StorageSmartPanel), new PropertyMetadata("Normalized"));
        public static readonly DependencyProperty SaveButtonContentProperty = DependencyProperty.Register("SaveButtonContent", typeof(string), typeof(StorageSmartPanel), new PropertyMetadata("Save CSV"));
        /// <summary>
        /// A negative value, including the default -1, makes SaveButton_Click leave the number out
        /// of the default file name.
        /// </summary>
        public static readonly DependencyProperty PhysicalAddressProperty = DependencyProperty.Register("PhysicalAddress", typeof(int), typeof(StorageSmartPanel), new PropertyMetadata(-1));
        #endregion

        #region Constructors
        public StorageSmartPanel()
        {
            this.InitializeComponent();

            // Items is created once and bound as the list's source; RefreshListView changes this
            // same collection rather than replacing it.
            this.Items = new ObservableCollection<ICStorageSmartAttribute>();
            this.ContentListView.ItemsSource = this.Items;
        }
        #endregion

        #region Events
        public event RoutedEventHandler ItemsChanged
        {
            add { this.AddHandler(StorageSmartPanel.ItemsChangedEvent, value); }
            remove { this.RemoveHandler(StorageSmartPanel.ItemsChangedEvent, value); }
        }
        #endregion

        #region Properties
        public Device_Capability_Desp DeviceCapability
        {
            get { return (Device_Capability_Desp)this.GetValue(DeviceCapabilityProperty); }
            set { this.SetValue(DeviceCapabilityProperty, value); }
        }
        /// <summary>
        /// Assigning a new collection here does not rebind ContentListView until RefreshListView
        /// next rebuilds the rows.
        /// </summary>
        public ObservableCollection<ICStorageSmartAttribute> Items
        {
            get;
            set;
        }
        public string IDColumnHeader
        {
            get { return (string)this.GetValue(IDColumnHeaderProperty); }
            set { this.SetValue(IDColumnHeaderProperty, value); }
        }
        public string DescriptionColumnHeader
        {
            get { return (string)this.GetValue(DescriptionColumnHeaderProperty); }
            set { this.SetValue(DescriptionColumnHeaderProperty, value); }
        }
        public string NormalizedColumnHeader
        {
            get { return (string)this.GetValue(NormalizedColumnHeaderProperty); }
            set { this.SetValue(NormalizedColumnHeaderProperty, value); }
        }
        public string SaveButtonContent
        {
            get { return (string)this.GetValue(SaveButtonContentProperty); }
            set { this.SetValue(SaveButtonContentProperty, value); }
        }
        public int PhysicalAddress
        {
            get { return (int)this.GetValue(PhysicalAddressProperty); }
            set { this.SetValue(PhysicalAddressProperty, value); }
        }
        #endregion
        /// <summary>
        /// Wraps newDecodeLogs in the routed event args and raises ItemsChanged from this control,
        /// so it bubbles up through its ancestors.
        /// </summary>
        internal void OnItemsChanged(List<ICStorageSmartLog> newDecodeLogs)
        {
            StorageSmartLogItemsChangedRoutedEventArgs routedEventArgs = null;

            routedEventArgs = new StorageSmartLogItemsChangedRoutedEventArgs(StorageSmartPanel.ItemsChangedEvent, newDecodeLogs);

            this.RaiseEvent(routedEventArgs);
        }
        #region Private Functions
        /// <summary>
        /// Reloads the rows from the SMART entry in sourceDictionary. Any exception is swallowed,
        /// and the save button state is recomputed on every exit path.
        /// </summary>
        private void RefreshListView(Dictionary<string, string> sourceDictionary)
        {
            ICStorageSmartAttributeReport smartReport = null;
            int itemCount = 0;
            bool isSaveButtonEnabled = false;

            try
            {
                if (this.Items == null)
                {
                    return;
                }

                smartReport = new ICStorageSmartAttributeReport();

                this.RetrieveDateBySMART(sourceDictionary, out smartReport);

                // An empty report leaves the current rows and the event untouched; the finally
                // block still runs.
                if (smartReport.Logs.Count == 0)
                {
                    return;
                }

                // The list is rebuilt when it is empty or the attribute count changed. For
                // example, 30 rows on screen and 30 new logs take the in-place path, while 28 new
                // logs clear the list and add 28 rows.
                if (this.Items.Count == 0 || this.Items.Count != smartReport.Logs.Count)
                {
                    // Detaching the source first means the view does not react to each Clear and
                    // Add separately; it is reattached once when the rebuild is done.
                    this.ContentListView.ItemsSource = null;

                    if (this.Items.Count > 0)
                    {
                        this.Items.Clear();
                    }

                    foreach (ICStorageSmartAttribute item in smartReport.Logs)
                    {
                        // Clones are stored so the rows do not share objects with the report;
                        // later in-place updates copy values onto these clones.
                        this.Items.Add((ICStorageSmartAttribute)item.Clone());
                    }

                    this.ContentListView.ItemsSource = this.Items;
                }
                else
                {
                    // Rows are matched to logs by index only, so this path relies on the report
                    // keeping attributes in the same order. Updating fields keeps the existing row
                    // objects in place.
                    itemCount = smartReport.Logs.Count;

                    for (int index = 0; index < itemCount; index++)
                    {
                        this.Items[index].DecodeValue = smartReport.Logs[index].DecodeValue;
                        this.Items[index].OriginalValue.CurrentValue = smartReport.Logs[index].OriginalValue.CurrentValue;
                        this.Items[index].OriginalValue.WorstValue = smartReport.Logs[index].OriginalValue.WorstValue;
                        this.Items[index].OriginalValue.RawData = smartReport.Logs[index].OriginalValue.RawData;
                    }
                }

                // Raised after either path, but only when the report had at least one log.
                this.OnItemsChanged(smartReport.DecodeLogs);
            }
            catch (Exception)
            {
                // do nothing
            }
            finally
            {
                // Runs after early returns and swallowed exceptions too, so the button is enabled
                // exactly when there are rows to save.
                if (this.Items == null || this.Items.Count == 0)
                {
                    isSaveButtonEnabled = false;
                }
                else if (this.Items.Count > 0)
                {
                    isSaveButtonEnabled = true;
                }

                if (this.SaveButton.IsEnabled != isSaveButtonEnabled)
                {
                    this.SaveButton.IsEnabled = isSaveButtonEnabled;
                }
            }
        }
        /// <summary>
        /// Returns false only when parsing or refreshing throws. A null capability, or an Ext_Desp
        /// whose converted args are missing or carry an error, disables the control and still
        /// returns true.
        /// </summary>
        private bool HandleOnDeviceCapabilityPropertyChanged(Device_Capability_Desp newArgs)
        {
            bool isCompleted = true;
            ICAsyncCompletedEventArgs actualReadArgs = null;
            ICStorageTargetTypes outputTarget = ICStorageTargetTypes.None;

            if (newArgs == null)
            {
                this.IsEnabled = false;

                return isCompleted;
            }

            // When Ext_Desp is null this check is skipped and the method goes straight to parsing.
            if (newArgs.Ext_Desp != null)
            {
                EventArgsConverter.To(newArgs.Ext_Desp, out actualReadArgs);

                if (actualReadArgs == null || actualReadArgs.Error != null)
                {
                    this.IsEnabled = false;

                    return isCompleted;
                }
            }

            try
            {
                isCompleted = true;

                //确认SSD_SMART输出标示符，并匹配
                outputTarget = ICStorageStringValue.ParseOutputParameter(newArgs.Ext_Desp);
                // SsdSmart enables the control and reloads the rows. Other defined target types
                // leave IsEnabled and the rows as they are. A value outside the enum disables the
                // control.
                if (outputTarget == ICStorageTargetTypes.SsdSmart)
                {
                    if (this.IsEnabled == false)
                    {
                        this.IsEnabled = true;
                    }

                    this.RefreshListView(newArgs.Ext_Desp);
                }
                else if (!Enum.IsDefined(typeof(ICStorageTargetTypes), outputTarget))
                {
                    this.IsEnabled = false;
                }
            }
            catch (Exception)
            {
                isCompleted = false;
            }

            return isCompleted;
        }
        #endregion

        #region UI Events
        private void StorageSmartPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // do nothing
        }
        private void StorageSmartPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            // do nothing
        }
        /// <summary>
        /// Builds a timestamped default name. For example, PhysicalAddress 2 gives SSD2- followed
        /// by the local time as yyyyMMddTHHmmss and .csv, and -1 gives SSD- followed by the time.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            string defaultFileName = string.Empty;

            if (this.Items.Count == 0)
            {
                return;
            }

            if (this.PhysicalAddress >= 0)
            {
                defaultFileName = string.Format("SSD{0}-{1}.csv", this.PhysicalAddress, DateTime.Now.ToString("yyyyMMddTHHmmss"));
            }
            else
            {
                defaultFileName = string.Format("SSD-{0}.csv", DateTime.Now.ToString("yyyyMMddTHHmmss"));
            }

            SaveFileDialog savePanel = new SaveFileDialog();

            savePanel.FileName = defaultFileName;
            savePanel.DefaultExt = ".csv";
            savePanel.Filter = "CSV files (.csv)|*.csv";

            // ShowDialog returns a nullable bool, so cancelling or closing the dialog (false or
            // null) skips the write.
            if (savePanel.ShowDialog() == true)
            {
                // The list is copied so the write works on a snapshot of the rows. A failed write
                // names the file that was not saved.
                if (!this.WriteToCsvFile(savePanel.FileName, this.Items.ToList<ICStorageSmartAttribute>()))
                {
                    // The error box shows the file path as its text and uses the save button's
                    // caption as its title.
                    MessageBox.Show(savePanel.FileName, this.SaveButtonContent, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Builds the whole file in memory: two header lines, then each attribute's ToString
        /// appended as-is, so ToString must supply its own separators and line endings.
        /// WriteAllText overwrites any existing file. Any exception is logged to the console and
        /// reported as false.
        /// </summary>
        private bool WriteToCsvFile(string saveCsvFileName, List<ICStorageSmartAttribute> newRawDatas)
        {
            bool isCompleted = false;
            string fileText = string.Empty;

            // A null, empty or whitespace-only name returns false without touching the disk.
            if (string.IsNullOrEmpty(saveCsvFileName) || string.IsNullOrWhiteSpace(saveCsvFileName) == true)
            {
                return isCompleted;
            }

            try
            {
                fileText = string.Format("SMART Info{0}", Environment.NewLine);
                fileText += string.Format("ID,Attribute Name,Raw Values{0}", Environment.NewLine);

                foreach (ICStorageSmartAttribute item in newRawDatas)
                {
                    fileText += item.ToString();
                }

                System.IO.File.WriteAllText(saveCsvFileName, fileText);
                isCompleted = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                isCompleted = false;
            }

            return isCompleted;
        }
        
        /// <summary>
        /// Pulls the SsdSmart JSON text out of the capability dictionary and deserializes it into a
        /// report. The out value stays null when no such text is found.
        /// </summary>
        private void RetrieveDateBySMART(Dictionary<string, string> sourceDictionary, out ICStorageSmartAttributeReport destinationInfos)
        {
            string smartJsonString = string.Empty;

            destinationInfos = null;

            //从Json中提取Ssd_Smart对象
            smartJsonString = ICStorageStringValue.ExtractOutputParameterToString(ICStorageTargetTypes.SsdSmart, sourceDictionary);
            if (string.IsNullOrEmpty(smartJsonString) || string.IsNullOrWhiteSpace(smartJsonString) == true)
            {
                return;
            }

            destinationInfos = (ICStorageSmartAttributeReport)Json_Fun.From_Json_String(smartJsonString, typeof(ICStorageSmartAttributeReport));
        }

        /// <summary>
        /// Produces the same text that WriteToCsvFile writes, without touching the disk; an empty
        /// list yields only the two header lines.
        /// </summary>
        private string ToCsvString(List<ICStorageSmartAttribute> sourceLog)
        {
            string fileText = string.Empty;

            fileText = string.Format("SMART Info{0}", Environment.NewLine);
            fileText += string.Format("ID,Attribute Name,Raw Values{0}", Environment.NewLine);

            if (sourceLog.Count == 0)
            {
                return fileText;
            }

            foreach (ICStorageSmartAttribute item in sourceLog)
            {
                fileText += item.ToString();
            }

            return fileText;
        }
        #endregion

        #region DependencyProperty Events
        /// <summary>
        /// Static callback shared by all instances; it ignores objects that are not this panel and
        /// hands the new value to that instance.
        /// </summary>
        private static void OnDeviceCapabilityPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StorageSmartPanel instance = null;
            Device_Capability_Desp newArgs = null;

            instance = obj as StorageSmartPanel;

            if (instance == null)
            {
                return;
            }

            newArgs = (Device_Capability_Desp)args.NewValue;

            instance.HandleOnDeviceCapabilityPropertyChanged(newArgs);
        }
        #endregion
    }
}
