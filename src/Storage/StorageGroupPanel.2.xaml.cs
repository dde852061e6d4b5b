/*
 * Code-behind for a WPF user control that lists SSDs, shows their S.M.A.R.T. readings, runs secure
 * erase and drives a firmware update queue. Disk scans, secure erase and firmware writes run on
 * BackgroundWorkers, and their completion handlers close the busy window and re-enable the UI. A
 * 5-second DispatcherTimer re-reads S.M.A.R.T. data for the drive selected in UcStorageMenuBar and
 * is stopped around long operations. Host calls arrive through SyncUI and UICulture: an update
 * query builds JSON update lists and raises UI_Event, while the first app-page sync starts a
 * delayed disk scan. Firmware items are processed one at a time: download, write, report, then a
 * 2-second pause before the next index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Gigabyte.IC.Data.Storage;
using Gigabyte.IC.Profile;
using Gigabyte.IC.Storage;
using GBT_Comm_Fun;
using MB.CPNT.Internal.Utilities;
using MB.CPNT.Internal.Storage.BackgroundWorkers;
using MB.CPNT.Internal.Languages;
using Newtonsoft.Json;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using NLog;

namespace MB.CPNT.Internal.Storage
{
    /// <summary>
    /// StorageGroupPanel.xaml 的互動邏輯
    /// </summary>
    public partial class StorageGroupPanel : UserControl, IGBT_Usercontrol_Interface, IDisposable
    {
        /// <summary>
        /// Holds the locale the loaded language dictionary belongs to. UICulture compares against
        /// it to skip reloading when the culture resolves to the same locale, so the "en-US"
        /// default means an en-US request on a fresh panel loads nothing.
        /// </summary>
        public static readonly DependencyProperty LocaleNameProperty =
            DependencyProperty.Register("LocaleName", typeof(string), typeof(StorageGroupPanel), new PropertyMetadata("en-US"));

        /// <summary>
        /// The default value is a single list created once at registration, so any instance that
        /// never assigns lstEventArgs would read that same shared list; the constructor assigns a
        /// fresh one for this reason.
        /// </summary>
        public static readonly DependencyProperty lstEventArgsProperty =
            DependencyProperty.Register("lstEventArgs", typeof(List<Device_Capability_Desp>), typeof(StorageGroupPanel), new PropertyMetadata(new List<Device_Capability_Desp>()));

        /// <summary>
        /// Created lazily on the first UICulture call and then reused to map a culture name to a
        /// locale name and language file.
        /// </summary>
        private CulturesHelper m_culturesHelper;

        /// <summary>
        /// Periodic S.M.A.R.T. poll for the selected drive; null until StartHardwareMonitorTimer
        /// first runs, which also hooks its Tick handler exactly once.
        /// </summary>
        private DispatcherTimer m_hardwareMonitorTimer;

        /// <summary>
        /// Created on the first firmware write and reused for every later item, so its handlers are
        /// attached only once.
        /// </summary>
        private StorageWriteFirmwareBackgroundWorkerEx m_writeFirmwareBackgroundWorker;

        /// <summary>
        /// Non-null exactly while a busy window is shown; ShowBusyIndicator and CloseBusyIndicator
        /// use it as the on/off flag.
        /// </summary>
        private InternalBusyIndicator m_busyIndicator;

        /// <summary>
        /// Position in UpdateItems of the firmware item currently downloading or writing; -1 means
        /// no item is active. DelayStartDownLoadFileInBackground advances it and resets it to -1
        /// when the queue is exhausted.
        /// </summary>
        public int UpdateItemIndex { get; private set; }

        /// <summary>
        /// Firmware update queue walked by UpdateItemIndex; report_event writes status and progress
        /// back into the current entry before reporting it.
        /// </summary>
        public List<UpdateItemInfo> UpdateItems { get; private set; }

        /// <summary>
        /// Lock object that serialises SyncUI calls so two host requests cannot interleave their
        /// checks on TrackInfo and the menu bar.
        /// </summary>
        private object m_syncUILocker;

        private NLog.Logger m_loger;

        public string LocaleName 
        { 
            get { return (string)GetValue(LocaleNameProperty); }
            // Private setter: only UICulture changes the locale, right before loading the matching
            // language file.
            private set { SetValue(LocaleNameProperty, value); }
        }

        public event GBT_Capability_Event_delegate device_Plug_Event;
        
        public event GBT_Capability_Event_delegate UI_Event;

        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Rule flags checked once in the constructor; only HideIfLegacyAppExist is examined here.
        /// </summary>
        public InternalEvaluateRules CheckItem { get; protected set; }

        public List<Device_Capability_Desp> lstEventArgs
        {
            get { return (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty); }
            set { SetValue(lstEventArgsProperty, value); }
        }

        /// <summary>
        /// Counts SyncUI calls per page; SyncUI uses the Cap_APP counter so the automatic scan
        /// happens only on the first app-page sync.
        /// </summary>
        public StorageIGBTTrackInfo TrackInfo { get; protected set; }

        public StorageGroupPanel()
        {
            // Local alias used to hand the panel's event list to GenerateStorage by reference.
            List<Device_Capability_Desp> eventArgs = null;

            InitializeComponent();

            // In the designer only the XAML is built; none of the runtime state, logging or disk
            // probing below runs.
            if (DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }
            
            this.m_culturesHelper = null;
            this.m_hardwareMonitorTimer = null;

            this.m_writeFirmwareBackgroundWorker = null;
            
            this.m_busyIndicator = null;

            this.m_syncUILocker = new object();
            // No firmware item is active until DelayStartDownLoadFileInBackground moves the index
            // to 0.
            this.UpdateItemIndex = -1;
            this.UpdateItems = new List<UpdateItemInfo>();

            this.IsDisposed = false;

            this.CheckItem = InternalEvaluateRules.None;
            this.TrackInfo = new StorageIGBTTrackInfo();

            // Starts enabled; SyncUI and the scan-completion handler later toggle this while a
            // scan is pending.
            this.IsEnabled = true;

            // 建構StorageGroupPanel的時後，會做過一次UI的繪製，先清空事件清單。 Each panel gets a list of its own.
            lstEventArgs = new List<Device_Capability_Desp>();
            if (lstEventArgs.Count > 0) {
                lstEventArgs.Clear();
            }
            
            this.m_loger = null;
            this.m_loger = InternalLogManager.Instance.GetCurrentClassLogger();
            this.m_loger.Info("StorageGroupPanel is creating.");

            // Only when CheckItem carries HideIfLegacyAppExist and the legacy tool is installed
            // does construction stop here, before the disk probe and before the Loaded/Unloaded
            // handlers are attached.
            if (this.CheckItem.HasFlag(InternalEvaluateRules.HideIfLegacyAppExist)) {
                if (AppInspect.Instance.IsInstall(AppFunctions.SSDToolBox)) {
                    return;
                }
            }

            // Only when a disk drive is present does the panel fill its event list in place and
            // make sure no monitor timer is running; with no drive the list stays empty.
            if (ICDiskDriveDetector.IsDiskDriveExist()) {
                this.m_loger.Debug("SSD device is found.");
                eventArgs = this.lstEventArgs;
                UserControlConverter.GenerateStorage(ref eventArgs);
            
                StopHardwareMonitorTimer();
            }

            // Loaded resumes polling and Unloaded pauses it, so the monitor runs only while the
            // control is in the visual tree.
            this.Loaded += this.StorageGroupPanel_Loaded;
            this.Unloaded += this.StorageGroupPanel_Unloaded;
        }

        /// <summary>
        /// One-shot 200 ms delay before the first scan; the timer is not kept in a field, and its
        /// Tick handler stops it through the sender.
        /// </summary>
        private void StartDelayInitObjsDispatcherTimer()
        {
            var timer = new DispatcherTimer();

            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += this.DelayInitObjs_Tick;

            timer.Start();
        }
                
        /// <summary>
        /// Runs once per timer: it stops the timer, locks the content area and any polling, then
        /// starts a scan whose completion handler re-enables everything.
        /// </summary>
        private void DelayInitObjs_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = null;

            timer = sender as DispatcherTimer;
            if (null == timer) {
                return;
            }

            timer.Stop();

            this.ContentLayoutGrid.IsEnabled = false;

            this.StopHardwareMonitorTimer();

            this.ScanDiskAsync();
        }

        private void LoadLanguageFile(string languagefileName)
        {
            // Replaces the first merged dictionary, so the XAML must declare at least one merged
            // dictionary or this assignment throws; resources referenced dynamically pick up the
            // new language.
            this.Resources.MergedDictionaries[0] = new ResourceDictionary() {
                Source = new Uri(languagefileName, UriKind.RelativeOrAbsolute)
            };

        }

        private void StorageGroupPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Polling resumes on load only if a drive is both listed and selected; otherwise the
            // tick would have nothing to read.
            if (this.UcStorageMenuBar.SelectedIndex >= 0 && this.UcStorageMenuBar.Items.Count > 0) {
                this.StartHardwareMonitorTimer(5000);
            }
        }

        private void StorageGroupPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            this.StopHardwareMonitorTimer();

        }

        /// <summary>
        /// Reports the menu bar selection, or -1 when the bar is empty, nothing is selected or the
        /// index is past the end. Example: 2 items with SelectedIndex 2 gives -1.
        /// </summary>
        private void RetrieveSelectedIndexFromStorageMenuBar(out int pUserSelectedIndex)
        {
            int userSelectedIndex = 0;
            int itemsCount = 0;

            pUserSelectedIndex = -1;

            if (0 == this.UcStorageMenuBar.Items.Count) {
                return;
            }
            
            itemsCount = this.UcStorageMenuBar.Items.Count;
            userSelectedIndex = this.UcStorageMenuBar.SelectedIndex;
            if (-1 == userSelectedIndex || userSelectedIndex >= itemsCount) {
                return;
            }

            pUserSelectedIndex = userSelectedIndex;
        }

        /// <summary>
        /// Disables the menu bar and content grid for the duration of the rescan;
        /// StorageScanBackgroundWorker_RunWorkerCompleted turns them back on after a successful or
        /// failed scan result.
        /// </summary>
        private void UcStorageMenuBar_RescanButtonClick(object sender, RoutedEventArgs e)
        {
            StorageMenuBar storageMenuBar = null;

            storageMenuBar = sender as StorageMenuBar;
            if (null == storageMenuBar) {
                return;
            }

            storageMenuBar.IsEnabled = false;
            this.ContentLayoutGrid.IsEnabled = false;

            this.StopHardwareMonitorTimer();
            this.ScanDiskAsync();
        }
        
        /// <summary>
        /// Rebinds every sub-panel to the newly selected drive: summary, secure-erase availability,
        /// a synchronous S.M.A.R.T. read for the S.M.A.R.T. and status panels, then restarts
        /// polling at 5 seconds.
        /// </summary>
        private void UcStorageMenuBar_SelectionChanged(object sender, RoutedEventArgs e)
        {
            StorageMenuBar senderStorageMenuBar = null;
            StorageSelectionChangedRoutedEventArgs storageSelectionChangedRoutedEventArgs = null;
            bool bIsDisableHardwareMonitor = true;
            ICStorageDiskDriveInfo targetItem = null;
            Device_Capability_Desp cap_DeviceCapabilityDescription = null;
            
            senderStorageMenuBar = sender as StorageMenuBar;
            if (null == senderStorageMenuBar) {
                return;
            }
            
            storageSelectionChangedRoutedEventArgs = e as StorageSelectionChangedRoutedEventArgs;
            if (null == storageSelectionChangedRoutedEventArgs) {
                return;
            }
            
            // Only the upper bound is checked here; the indexer below handles the lower end.
            if (storageSelectionChangedRoutedEventArgs.NewSelection >= senderStorageMenuBar.Items.Count) {
                return;
            }

            targetItem = senderStorageMenuBar.Items[storageSelectionChangedRoutedEventArgs.NewSelection];
            if (null == targetItem) {
                return;
            }

            this.UcStorageSummaryPanel.Scheme = targetItem;

            // Secure erase is offered only when the drive reports the SecureErase feature, and the
            // run button is enabled only if the drive is also not the OS disk.
            this.UcStorageSecureErasePanel.IsEnabled = targetItem.IdentifyDeviceData.FeatureFlag.HasFlag(ICStorageControllerFeatureTypes.SecureErase);
            this.UcStorageSecureErasePanel.DriveLetters = targetItem.DriveLetter.Drive;
            if (this.UcStorageSecureErasePanel.IsEnabled && !this.UcStorageSecureErasePanel.IsOperatingSystemDisk) {
                if (!this.UcStorageSecureErasePanel.IsEnableRunButton) {
                    this.UcStorageSecureErasePanel.IsEnableRunButton = true;
                }
            }
            else if (this.UcStorageSecureErasePanel.IsEnableRunButton) {
                this.UcStorageSecureErasePanel.IsEnableRunButton = false;
            }

            if (null != targetItem) {
                // Polling is paused while the new drive is read directly, so a tick cannot
                // overwrite the panel with data for the old drive.
                this.StopHardwareMonitorTimer();

                cap_DeviceCapabilityDescription = Win32RetrieveSmartInfo(targetItem);
                if (null != cap_DeviceCapabilityDescription) {
                    bIsDisableHardwareMonitor = false;

                    // Old rows are cleared before the new description is assigned so rows from the
                    // previous drive do not linger; when the read fails the panel keeps its
                    // previous content.
                    if (this.UcStorageSmartPanel.Items.Count > 0) {
                        this.UcStorageSmartPanel.Items.Clear();
                    }

                    this.UcStorageSmartPanel.DeviceCapability = cap_DeviceCapabilityDescription;
                    this.UcStorageSmartPanel.PhysicalAddress = targetItem.IdentifyDeviceData.PhysicalAddress;
                } 

                // The temperature field is shown only for drives that report at least one
                // temperature sensor.
                this.UcStorageStatusPanel.TemperatureVisibility = (targetItem.TemperatureSensorCount > 0) ? Visibility.Visible : Visibility.Collapsed;

                this.StartHardwareMonitorTimer(5000);
            }
        }

        /// <summary>
        /// Returns the index of the first log of the given type, or -1 for an empty list or when
        /// asked for All. Example: logs [PowerOnTime, Temperature] with Temperature gives 1.
        /// </summary>
        private int IndexOfSmartLog(List<ICStorageSmartLog> sourceLogs, ICStorageSmartLogTypes targetLogType)
        {
            int logIndex = -1;

            if (0 == sourceLogs.Count) {
                return logIndex;
            }

            if (ICStorageSmartLogTypes.All == targetLogType) {
                return logIndex;
            }
            
            for (int i = 0; i < sourceLogs.Count; i++) {
                if (sourceLogs[i].LogType == targetLogType) {
                    logIndex = i;
                    break;
                }
            }
            
            return logIndex;
        }

        /// <summary>
        /// Asks for confirmation before erasing; only a Yes from ShowInternalMessageBox lets
        /// StorageSecureErasePanel_Click continue.
        /// </summary>
        private MessageBoxResult ShowAskSecureEraseMessageBox()
        {
            string caption = string.Empty;
            string messageBoxText = string.Empty;
            string yesButtonText = string.Empty;
            string noButtonText = string.Empty;
            
            StorageText.GetSecureEraseWarningText(this, out caption, out messageBoxText);
            StorageText.GetSecureEraseWarningButtonText(this, out yesButtonText, out noButtonText);
            return ShowInternalMessageBox(caption, messageBoxText, MessageBoxButton.YesNo, MessageBoxImage.Warning, yesButtonText, noButtonText);
        }

        /// <summary>
        /// Shows the localized success or failure text with a single OK button; the returned result
        /// is not used by the caller.
        /// </summary>
        private MessageBoxResult ShowSecureEraseResultMessageBox(bool bSecureEraseSuccess)
        {
            string caption = string.Empty;
            string messageBoxText = string.Empty;
            string yesButtonText = string.Empty;
            string noButtonText = string.Empty;
            
            StorageText.GetSecureEraseResultText(this, bSecureEraseSuccess, out caption, out messageBoxText);
            return ShowInternalMessageBox(caption, messageBoxText, MessageBoxButton.OK, MessageBoxImage.Asterisk, yesButtonText, noButtonText);
        }

        /// <summary>
        /// Builds a modal message window with one styled paragraph. Custom button captions are
        /// applied only for OKCancel and YesNo, and blank captions keep the window's defaults. A
        /// true dialog result maps to Yes; false or null maps to No, so closing the window counts
        /// as No.
        /// </summary>
        private MessageBoxResult ShowInternalMessageBox(string caption, string messageBoxText, MessageBoxButton button, MessageBoxImage icon, string yesButtonText, string noButtonText)
        {
            var children = new List<Paragraph>();

            var paragraph = new Paragraph();
            paragraph.Margin = new Thickness(0);
            paragraph.FontSize = 32;
            paragraph.Foreground = new SolidColorBrush(Color.FromArgb(255, 173, 181, 184));
            paragraph.Inlines.Add(messageBoxText);
            children.Add(paragraph);

            Window owner = null;
            InternalMessageBox internalMessageBox = null;

            internalMessageBox = new InternalMessageBox();
            internalMessageBox.DisplayButton = button;
            internalMessageBox.DisplayIcon = icon;

            owner = Window.GetWindow(this);
            if (null != owner) {
                internalMessageBox.Owner = owner;
            }
            
            // Centres over the hosting window when the control is in one, otherwise on screen.
            internalMessageBox.WindowStartupLocation = (null != owner) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            internalMessageBox.Header = caption;
            switch (button) {
                case MessageBoxButton.OKCancel:
                    case MessageBoxButton.YesNo:
                    if (!string.IsNullOrEmpty(yesButtonText) && !string.IsNullOrWhiteSpace(yesButtonText)) {
                        internalMessageBox.YesContent = yesButtonText;
                    }
                    if (!string.IsNullOrEmpty(noButtonText) && !string.IsNullOrWhiteSpace(noButtonText)) {
                        internalMessageBox.NoContent = noButtonText;
                    }
                    break;
                    
                default:
                    break;
            }
            
            internalMessageBox.AddText(children);
            return (true == internalMessageBox.ShowDialog()) ? MessageBoxResult.Yes : MessageBoxResult.No;
        }

        /// <summary>
        /// Copies selected S.M.A.R.T. values from the new logs into the status and summary panels;
        /// a type missing from the logs leaves the previous value in place, except the average
        /// erase count, which is hidden.
        /// </summary>
        private void UcStorageSmartPanel_ItemsChanged(object sender, RoutedEventArgs e)
        {
            int logIndex = -1;
            StorageSmartLogItemsChangedRoutedEventArgs smartLogItemsChangedRoutedEventArgs = null;

            smartLogItemsChangedRoutedEventArgs = e as StorageSmartLogItemsChangedRoutedEventArgs;
            if (null == smartLogItemsChangedRoutedEventArgs) {
                return;
            }

            if (0 == smartLogItemsChangedRoutedEventArgs.NewLogs.Count) {
                return;
            }

            logIndex = IndexOfSmartLog(smartLogItemsChangedRoutedEventArgs.NewLogs, ICStorageSmartLogTypes.Temperature);
            if (logIndex >= 0) {
                this.UcStorageStatusPanel.Temperature = smartLogItemsChangedRoutedEventArgs.NewLogs[logIndex].DecodeValue;
            }

            logIndex = IndexOfSmartLog(smartLogItemsChangedRoutedEventArgs.NewLogs, ICStorageSmartLogTypes.LifeRemain);
            if (logIndex >= 0) {
                this.UcStorageStatusPanel.Endurance = smartLogItemsChangedRoutedEventArgs.NewLogs[logIndex].DecodeValue;
            }

            logIndex = IndexOfSmartLog(smartLogItemsChangedRoutedEventArgs.NewLogs, ICStorageSmartLogTypes.PowerOnTime);
            if (logIndex >= 0) {
                this.UcStorageSummaryPanel.PowerOnTime = smartLogItemsChangedRoutedEventArgs.NewLogs[logIndex].DecodeValue;
            }

            logIndex = IndexOfSmartLog(smartLogItemsChangedRoutedEventArgs.NewLogs, ICStorageSmartLogTypes.AverageEraseCount);
            if (logIndex >= 0) {
                if (this.UcStorageSummaryPanel.AverageEraseCountVisibility == Visibility.Collapsed) {
                    this.UcStorageSummaryPanel.AverageEraseCountVisibility = Visibility.Visible;
                }

                // DecodeValue is cast to int here, so any fractional part is dropped, e.g. 12.9
                // shows as 12.
                this.UcStorageSummaryPanel.AverageEraseCount = (int)smartLogItemsChangedRoutedEventArgs.NewLogs[logIndex].DecodeValue;
            }
            else {
                if (this.UcStorageSummaryPanel.AverageEraseCountVisibility == Visibility.Visible) {
                    this.UcStorageSummaryPanel.AverageEraseCountVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Needs a selected drive and an explicit Yes. Polling stops and a busy window blocks the
        /// owner until the erase worker completes; the worker receives the selected drive object.
        /// </summary>
        private void StorageSecureErasePanel_Click(object sender, RoutedEventArgs e)
        {
            int index = 0;
            string driveLetters = string.Empty;
            string caption = string.Empty;
            string messageBoxText = string.Empty;
            string yesButtonText = string.Empty;
            string noButtonText = string.Empty;

            if (!(sender is StorageSecureErasePanel)) {
                return;
            }

            this.RetrieveSelectedIndexFromStorageMenuBar(out index);
            if (-1 == index) {
                return;
            }

            if (this.ShowAskSecureEraseMessageBox() != MessageBoxResult.Yes) {
                return;
            }

            this.StopHardwareMonitorTimer();
            this.ShowBusyIndicator();

            StorageSecureEraseBackgroundWorker backgroundWorker = new StorageSecureEraseBackgroundWorker();
            backgroundWorker.RunWorkerCompleted += this.StorageSecureEraseBackgroundWorker_RunWorkerCompleted;
            backgroundWorker.RunWorkerAsync(this.UcStorageMenuBar.Items[index]);
        }

        /// <summary>
        /// Closes the busy window and resumes polling before showing the result, so the result box
        /// appears over a re-enabled window.
        /// </summary>
        private void StorageSecureEraseBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Device_Capability_Desp cap_DeviceCapabilityDescription = null;
            bool bIsSecureEraseSuccess = false;

            if (!(sender is StorageSecureEraseBackgroundWorker)) {
                return;
            }

            this.CloseBusyIndicator();
            this.StartHardwareMonitorTimer(5000);

            if (null != e.Error) {
                this.m_loger.Error(e.Error, "SecureErase is failed.");
                bIsSecureEraseSuccess = false;
                
                this.ShowSecureEraseResultMessageBox(bIsSecureEraseSuccess);
            }
            else if (e.Cancelled) {
                this.m_loger.Debug("CancelAsync was called.");
                bIsSecureEraseSuccess = false;

                this.ShowSecureEraseResultMessageBox(bIsSecureEraseSuccess);
            }
            else {
                // Only a successful run hands a result to the erase panel; after an error or
                // cancel the panel's DeviceCapability is set to null.
                cap_DeviceCapabilityDescription = e.Result as Device_Capability_Desp;
                bIsSecureEraseSuccess = true;

                this.ShowSecureEraseResultMessageBox(bIsSecureEraseSuccess);
            }

            this.UcStorageSecureErasePanel.DeviceCapability = cap_DeviceCapabilityDescription;
        }

        /// <summary>
        /// Creates the timer on first use and restarts it, so the countdown begins again from zero
        /// on every call. Returns whether the timer is running afterwards.
        /// </summary>
        private bool StartHardwareMonitorTimer(double valueFromMilliseconds = 5000)
        {
            TimeSpan newInterval = TimeSpan.Zero;

            if (null == this.m_hardwareMonitorTimer) {
                this.m_hardwareMonitorTimer = new DispatcherTimer();
                this.m_hardwareMonitorTimer.Tick += this.HardwareMonitorTimer_Tick;
            }

            if (this.m_hardwareMonitorTimer.IsEnabled) {
                this.m_hardwareMonitorTimer.Stop();
            }

            newInterval = TimeSpan.FromMilliseconds(valueFromMilliseconds);
            // The interval is written only when it differs from the current one.
            if (this.m_hardwareMonitorTimer.Interval != newInterval) {
                this.m_hardwareMonitorTimer.Interval = newInterval;
            }

            this.m_hardwareMonitorTimer.Start();

            bool bIsTimerStarted = this.m_hardwareMonitorTimer.IsEnabled;
            this.m_loger.Debug("start hardware monitor.");
            
            return bIsTimerStarted;
        }

        /// <summary>
        /// Safe to call before any timer exists or when it is already stopped; both cases do
        /// nothing.
        /// </summary>
        private void StopHardwareMonitorTimer()
        {
            if (null != this.m_hardwareMonitorTimer) {
                if (this.m_hardwareMonitorTimer.IsEnabled) {
                    this.m_loger.Debug("stop hardware monitor.");

                    this.m_hardwareMonitorTimer.Stop();
                }
            }
        }

        /// <summary>
        /// The timer is stopped while the drive is read and restarted only on the success or
        /// out-of-range path. A missing selection, a failed read or an exception leave it stopped
        /// until a selection change, a load or secure-erase completion starts it again.
        /// </summary>
        private void HardwareMonitorTimer_Tick(object sender, object e)
        {
            DispatcherTimer newHardwareMonitorTimer = null;
            ICStorageDiskDriveInfo targetDiskDrive = null;
            int selectedIndex = 0;
            Device_Capability_Desp responseDeviceCapabilityDescription = null;
            string warningText = string.Empty;

            newHardwareMonitorTimer = sender as DispatcherTimer;
            if (null == newHardwareMonitorTimer) {
                return;
            }

            newHardwareMonitorTimer.Stop();

            try {
                selectedIndex = this.UcStorageMenuBar.SelectedIndex;
                if (selectedIndex < 0) {
                    warningText = "The disk device is not selected on StorageMenuBar.";
                    return;
                }

                if (selectedIndex < this.UcStorageMenuBar.Items.Count) {
                    targetDiskDrive = this.UcStorageMenuBar.Items[selectedIndex];

                    responseDeviceCapabilityDescription = Win32RetrieveSmartInfo(targetDiskDrive);
                    if (null == responseDeviceCapabilityDescription) {
                        warningText = "Unable to read S.M.A.R.T. info from SSD devce.";
                        return;
                    }

                    this.UcStorageSmartPanel.DeviceCapability = responseDeviceCapabilityDescription;
                }
                else {
                    warningText = "StorageMenuBar.SelectedIndex out of range.";
                }

                newHardwareMonitorTimer.Start();
            }
            catch(Exception ex) {
                if (null != this.m_loger) {
                    this.m_loger.Error(ex, "Exception has occurred in the HardwareMonitorTimer routine.");
                }
            }
            finally {
                // Whatever path was taken, including the early returns inside try, the finally
                // block logs the collected warning text.
                if (!string.IsNullOrEmpty(warningText) && !string.IsNullOrWhiteSpace(warningText)) {
                    if (null != this.m_loger) {
                        this.m_loger.Debug(warningText);
                    }
                }
            }          
        }

        /// <summary>
        /// Builds read arguments for the drive's S.M.A.R.T. data, serializes them to JSON and sends
        /// them through the detector. Returns the response, or null when any step fails: no
        /// arguments, no event description, an empty JSON string or a failed call.
        /// </summary>
        private Device_Capability_Desp Win32RetrieveSmartInfo(ICStorageDiskDriveInfo targetDiskDrive)
        {
            UI_Args_Class uiArgsClass = null;
            string uiArgsJson = string.Empty;
            Device_Capability_Desp cap_DeviceCapabilityDescription = null;
            Device_Capability_Desp responseDeviceCapabilityDescription = null;
            
            string warningText = string.Empty;

            // 產生送出json
            StorageGenerater.Create4ReadUIArgs(ICStorageTargetTypes.SmartInfo, targetDiskDrive, out uiArgsClass);
            if (null == uiArgsClass) {
                return responseDeviceCapabilityDescription;
            }

            // The description built here only has to be non-null; the JSON sent below comes from
            // uiArgsClass alone.
            StorageGenerater.CreateUIEventArgs(uiArgsClass, out cap_DeviceCapabilityDescription);
            if (null == cap_DeviceCapabilityDescription) {
                return responseDeviceCapabilityDescription;
            }
            
            uiArgsJson = StorageGenerater.ToJsonString(uiArgsClass);
            if (string.IsNullOrEmpty(uiArgsJson)) {
                return responseDeviceCapabilityDescription;
            }

            // 送出json
            if (!ICDiskDriveDetector.Instance.Get_SetCapability(uiArgsJson, out responseDeviceCapabilityDescription)) {
                return responseDeviceCapabilityDescription;
            }

            if (null != responseDeviceCapabilityDescription) {
                warningText = "Retrieve S.M.A.R.T. info is succeeded.";
            }

            return responseDeviceCapabilityDescription;
        }

        /// <summary>
        /// Same request path as Win32RetrieveSmartInfo, but with write arguments for the
        /// SecureErase target and an empty string as the extra argument. It returns null when any
        /// step fails.
        /// </summary>
        private Device_Capability_Desp Win32SecureErase(ICStorageDiskDriveInfo targetDiskDrive)
        {
            UI_Args_Class uiArgsClass = null;
            string uiArgsJson = string.Empty;
            Device_Capability_Desp cap_DeviceCapabilityDescription = null;
            Device_Capability_Desp responseDeviceCapabilityDescription = null;

            string warningText = string.Empty;

            // 產生送出json
            StorageGenerater.Create4WriteUIArgs(ICStorageTargetTypes.SecureErase, targetDiskDrive, string.Empty, out uiArgsClass);
            if (null == uiArgsClass) {
                return responseDeviceCapabilityDescription;
            }

            StorageGenerater.CreateUIEventArgs(uiArgsClass, out cap_DeviceCapabilityDescription);
            if (null == cap_DeviceCapabilityDescription) {
                return responseDeviceCapabilityDescription;
            }

            uiArgsJson = StorageGenerater.ToJsonString(uiArgsClass);
            if (string.IsNullOrEmpty(uiArgsJson)) {
                return responseDeviceCapabilityDescription;
            }

            // 送出json
            if (!ICDiskDriveDetector.Instance.Get_SetCapability(uiArgsJson, out responseDeviceCapabilityDescription)) {
                return responseDeviceCapabilityDescription;
            }

            if (null != responseDeviceCapabilityDescription) {
                warningText = "Execute ATA secure erase is succeeded.";
            }

            return responseDeviceCapabilityDescription;
        }

        /// <summary>
        /// Clears the caller's list first, so every failure path leaves it empty.
        /// ConvertListPassthrough relies on a count of 0 meaning no device.
        /// </summary>
        private void RetrieveDiskDriveInfo(ref List<ICStorageDiskDriveInfo> pCurrentInfos)
        {
            UI_Args_Class uiArgsClass = null;
            string uiArgsJson = string.Empty;
            Device_Capability_Desp deviceCapabilityDescription = null;
            string warningText = string.Empty;

            if (null == pCurrentInfos) {
                return;
            }
            
            if (pCurrentInfos.Count > 0) {
                pCurrentInfos.Clear();
            }
            
            // 產生送出json
            StorageGenerater.Create4ReadUIArgs(ICStorageTargetTypes.PhysicalDevice, out uiArgsClass);
            if (null == uiArgsClass) {
                return;
            }

            uiArgsJson = StorageGenerater.ToJsonString(uiArgsClass);
            if (string.IsNullOrEmpty(uiArgsJson)) {
                return;
            }

            // 送出json
            if (!ICDiskDriveDetector.Instance.Get_SetCapability(uiArgsJson, out deviceCapabilityDescription)) {
                return;
            }

            if (null == deviceCapabilityDescription) {
                return;
            }

            // Expands the single physical-device response into one entry per drive.
            this.ToICStorageDiskDriveInfo(deviceCapabilityDescription, ref pCurrentInfos);
        }

        /// <summary>
        /// Fills the destination with clones of each converted drive, so the caller's list does not
        /// share instances with the converter's output; a null or empty conversion leaves it empty.
        /// </summary>
        private void ToICStorageDiskDriveInfo(Device_Capability_Desp sourceItem, ref List<ICStorageDiskDriveInfo> destinationItems)
        {
            List<ICStorageDiskDriveInfo> diskDriveInfo = null;
            
            if (null == destinationItems) {
                return;
            }
            
            if (destinationItems.Count > 0) {
                destinationItems.Clear();
            }

            diskDriveInfo = StorageDataConverter.ToICStorageDiskDriveInfo(sourceItem);
            if (null == diskDriveInfo) {
                return;
            }

            if (0 == diskDriveInfo.Count) {
                return;
            }
            
            foreach (ICStorageDiskDriveInfo item in diskDriveInfo) {
                destinationItems.Add((ICStorageDiskDriveInfo)item.Clone());
            }
        }

        /// <summary>
        /// Entry point for an update query from SyncUI. The awaited string is the tag passed in and
        /// is discarded.
        /// </summary>
        private async Task AsyncSendUpdatesList()
        {
            await this.ConvertList("FirmwareUpdateTable");
        }
        
        private Task<string> ConvertList(string str)
        {
            // Task.Factory.StartNew runs the disk query and firmware table download away from the
            // calling UI callback.
            return Task.Factory.StartNew(() => ConvertListPassthrough(str));
        }
        
        /// <summary>
        /// Lists drives, fetches the firmware table, builds one combined update description and
        /// raises UI_Event with it. No event is raised when no drive is found. An empty table still
        /// produces a description in which every drive is listed as up to date.
        /// </summary>
        private string ConvertListPassthrough(string tag)
        {
            List<Device_Capability_Desp> diskDriveInfo = null;
            List<ICStorageDiskDriveInfo> pCurrentInfos = null;
            List<ICStorageFirmwareUpdateCombinationV2> pFirmwareAvailableInfos = null;
            
            pCurrentInfos = new List<ICStorageDiskDriveInfo>();
            this.RetrieveDiskDriveInfo(ref pCurrentInfos);
            if (0 == pCurrentInfos.Count) {
                this.m_loger.Debug("No device detected.");
                return tag;
            }

            pFirmwareAvailableInfos = new List<ICStorageFirmwareUpdateCombinationV2>();
            RetrieveDownloadFirmwareUpdateTable(ref pFirmwareAvailableInfos);
            if (0 == pFirmwareAvailableInfos.Count) {
                this.m_loger.Debug("firmware table is empty from Live-Update server.");
            }
            
            diskDriveInfo = new List<Device_Capability_Desp>();

            // 一個裝置
            this.ToDeviceCapabilityDesp4OneDevices(pCurrentInfos, pFirmwareAvailableInfos, ref diskDriveInfo);

            if (0 == diskDriveInfo.Count) {
                this.m_loger.Debug("The list of the device update information is empty.");
                return tag;
            }

            OnUIEvent(diskDriveInfo);
            return tag;
        }

        /// <summary>
        /// Builds one description per drive, keyed by its physical address. Only drives with the
        /// FirmwareDownload feature are matched against the table; the rest get empty lists.
        /// Nothing is produced when either input list is empty.
        /// </summary>
        private void ToDeviceCapabilityDesp4MultipleDevices(List<ICStorageDiskDriveInfo> sourceDiskDriveInfo, List<ICStorageFirmwareUpdateCombinationV2> sourceFirmwareUpdateInfos, ref List<Device_Capability_Desp> destinationDeviceCapability)
        {
            List<UpdateItemInfo> deviceUpdateItemInfos = null;
            List<UpdateItemInfo> deviceNotUpdateItemInfos = null;

            string updateList = null;
            string updateList_UpToDate = null;

            if (null == destinationDeviceCapability) {
                return;
            }

            if (destinationDeviceCapability.Count > 0) {
                destinationDeviceCapability.Clear();
            }

            if (null == sourceDiskDriveInfo || 0 == sourceDiskDriveInfo.Count) {
                return;
            }

            if (null == sourceFirmwareUpdateInfos || 0 == sourceFirmwareUpdateInfos.Count) {
                return;
            }

            deviceUpdateItemInfos = new List<UpdateItemInfo>();
            deviceNotUpdateItemInfos = new List<UpdateItemInfo>();
            foreach (var sourceDiskDriveInfoItem in sourceDiskDriveInfo) {
                Device_Capability_Desp deviceCapabilityDesp = null;
                UpdateItemInfo updateItemInfo = null;
                
                UserControlConverter.GenerateStorage(sourceDiskDriveInfoItem.IdentifyDeviceData.PhysicalAddress, out deviceCapabilityDesp);

                if (sourceDiskDriveInfoItem.IdentifyDeviceData.FeatureFlag.HasFlag(ICStorageControllerFeatureTypes.FirmwareDownload)) {
                    foreach (var sourceFirmwareUpdateInfoItem in sourceFirmwareUpdateInfos) {
                        // Only table entries from the drive's controller vendor are compared, and
                        // the first entry that yields an update wins.
                        if (sourceDiskDriveInfoItem.ControllerVendor != sourceFirmwareUpdateInfoItem.ControllerVendorID) {
                            continue;
                        }

                        ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(sourceDiskDriveInfoItem, sourceFirmwareUpdateInfoItem, out updateItemInfo);
                        if (null != updateItemInfo) {
                            break;
                        }
                    }

                    if (null != updateItemInfo) {
                        deviceUpdateItemInfos.Add(updateItemInfo);
                    }
                    else {
                        // A drive with the feature but no matching entry is listed as up to date
                        // with its current firmware revision.
                        updateItemInfo = new UpdateItemInfo();
                        updateItemInfo.ItemType = UpdateType.Firmware;
                        updateItemInfo.Product = Category_ID_Enum.SSD;
                        updateItemInfo.Name = sourceDiskDriveInfoItem.IdentifyDeviceData.ModelNumber;
                        updateItemInfo.Version = sourceDiskDriveInfoItem.IdentifyDeviceData.FirmwareRevision;
                        updateItemInfo.NewVersion = string.Empty;
                        updateItemInfo.RequireRestart = false;
                        updateItemInfo.Link = string.Empty;
                        updateItemInfo.ItemDescription = new DetailInformation();
                        updateItemInfo.Status = new StatusInfo() { StatusMsg = SetupStatus.Default, ProgressValue = 0 };

                        deviceNotUpdateItemInfos.Add(updateItemInfo);
                    }
                }

                this.UpdateItemInfoToText(deviceUpdateItemInfos, out updateList);
                deviceCapabilityDesp.Ext_Desp.Add("Cap_Update", "Update_List");
                deviceCapabilityDesp.Ext_Desp.Add("Update_List", updateList);

                this.UpdateItemInfoToText(deviceNotUpdateItemInfos, out updateList_UpToDate);
                deviceCapabilityDesp.Ext_Desp.Add("Update_List_UpToDate", updateList_UpToDate);
                
                destinationDeviceCapability.Add(deviceCapabilityDesp);

                // The per-drive lists are cleared after each drive so each description carries
                // only its own drive's entries.
                if (deviceUpdateItemInfos.Count > 0) {
                    deviceUpdateItemInfos.Clear();
                }

                if (deviceNotUpdateItemInfos.Count > 0) {
                    deviceNotUpdateItemInfos.Clear();
                }

                updateList = null;
                updateList_UpToDate = null;
            }
        }

        /// <summary>
        /// Folds every drive into a single description at address 0, with Update_List holding
        /// drives that have newer firmware and Update_List_UpToDate holding the rest, each as JSON.
        /// </summary>
        private void ToDeviceCapabilityDesp4OneDevices(List<ICStorageDiskDriveInfo> sourceDiskDriveInfo, List<ICStorageFirmwareUpdateCombinationV2> sourceFirmwareUpdateInfos, ref List<Device_Capability_Desp> destinationDeviceCapabilityDesp)
        {
            Device_Capability_Desp deviceCapabilityDesp = null;
            List<UpdateItemInfo> deviceUpdateItemInfos = null;
            List<UpdateItemInfo> deviceNotUpdateItemInfos = null;

            string updateList = null;
            string updateList_UpToDate = null;

            if (null == destinationDeviceCapabilityDesp) {
                return;
            }

            if (destinationDeviceCapabilityDesp.Count > 0) {
                destinationDeviceCapabilityDesp.Clear();
            }

            if (null == sourceDiskDriveInfo || 0 == sourceDiskDriveInfo.Count) {
                return;
            }

            deviceUpdateItemInfos = new List<UpdateItemInfo>();
            deviceNotUpdateItemInfos = new List<UpdateItemInfo>();
            if (null != sourceFirmwareUpdateInfos && 0 != sourceFirmwareUpdateInfos.Count) {
                ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(sourceDiskDriveInfo, sourceFirmwareUpdateInfos, ref deviceUpdateItemInfos, ref deviceNotUpdateItemInfos);
            }

            // When the comparison did not account for every drive, all drives are listed as up to
            // date. Example: 3 drives and an empty table give 0 + 0 ≠ 3, so
            // ToUpdateItemInfo4Summary lists all three; the update list stays empty.
            if (sourceDiskDriveInfo.Count != deviceNotUpdateItemInfos.Count + deviceUpdateItemInfos.Count) {
                ToUpdateItemInfo4Summary(sourceDiskDriveInfo, ref deviceNotUpdateItemInfos);
            }

            UserControlConverter.GenerateStorage(0, out deviceCapabilityDesp);

            this.UpdateItemInfoToText(deviceUpdateItemInfos, out updateList);
            deviceCapabilityDesp.Ext_Desp.Add("Cap_Update", "Update_List");
            deviceCapabilityDesp.Ext_Desp.Add("Update_List", updateList);

            this.UpdateItemInfoToText(deviceNotUpdateItemInfos, out updateList_UpToDate);
            deviceCapabilityDesp.Ext_Desp.Add("Update_List_UpToDate", updateList_UpToDate);

            destinationDeviceCapabilityDesp.Add(deviceCapabilityDesp);
        }
        
        /// <summary>
        /// Sorts each drive into exactly one list: the first vendor-matching table entry that lists
        /// its revision as old puts it in the update list, otherwise it goes to the not-update
        /// list. The not-update list may be null, in which case those drives are simply dropped.
        /// </summary>
        private void ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(List<ICStorageDiskDriveInfo> sourceDiskDriveInfo, List<ICStorageFirmwareUpdateCombinationV2> sourceFirmwareUpdateInfos, ref List<UpdateItemInfo> destinationUpdateItemInfo, ref List<UpdateItemInfo> destinationNotUpdateItemInfo)
        {
            bool isUpdateItemInfo = false;

            UpdateItemInfo targetUpdateItemInfo = null;
            UpdateItemInfo targetNotUpdateItemInfo = null;

            if (null == destinationUpdateItemInfo) {
                return;
            }

            if (destinationUpdateItemInfo.Count > 0) {
                destinationUpdateItemInfo.Clear();
            }

            if (null != destinationNotUpdateItemInfo && destinationNotUpdateItemInfo.Count > 0) {
                destinationNotUpdateItemInfo.Clear();
            }

            if (null == sourceDiskDriveInfo || 0 == sourceDiskDriveInfo.Count) {
                return;
            }

            if (null == sourceFirmwareUpdateInfos || 0 == sourceFirmwareUpdateInfos.Count) {
                return;
            }

            foreach (var sourceDiskDriveInfoItem in sourceDiskDriveInfo) {
                targetUpdateItemInfo = null;
                foreach (var sourceFirmwareUpdateInfoItem in sourceFirmwareUpdateInfos) {
                    if (sourceDiskDriveInfoItem.ControllerVendor != sourceFirmwareUpdateInfoItem.ControllerVendorID) {
                        continue;
                    }

                    this.ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(sourceDiskDriveInfoItem, sourceFirmwareUpdateInfoItem, out targetUpdateItemInfo);
                    if (null != targetUpdateItemInfo) {
                        destinationUpdateItemInfo.Add(targetUpdateItemInfo);
                        isUpdateItemInfo = true;

                        break;
                    }
                }

                // The flag is reset here so the next drive starts unmatched.
                if (isUpdateItemInfo) {
                    isUpdateItemInfo = false;
                    continue;
                }

                if (null != destinationNotUpdateItemInfo) {
                    this.ToNotUpdateItemInfo(sourceDiskDriveInfoItem, out targetNotUpdateItemInfo);
                    if (null != targetNotUpdateItemInfo) {
                        destinationNotUpdateItemInfo.Add(targetNotUpdateItemInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the destination's contents with an up-to-date item for every drive; it is used
        /// when the comparison could not classify all of them.
        /// </summary>
        private void ToUpdateItemInfo4Summary(List<ICStorageDiskDriveInfo> sourceDiskDriveInfo, ref List<UpdateItemInfo> destinationDiskDriveInfo)
        {
            UpdateItemInfo targetNotUpdateItemInfo = null;

            if (null == destinationDiskDriveInfo) {
                return;
            }

            if (destinationDiskDriveInfo.Count > 0) {
                destinationDiskDriveInfo.Clear();
            }

            if (null == sourceDiskDriveInfo || 0 == sourceDiskDriveInfo.Count) {
                return;
            }

            foreach (var sourceDiskDriveInfoItem in sourceDiskDriveInfo) {
                this.ToNotUpdateItemInfo(sourceDiskDriveInfoItem, out targetNotUpdateItemInfo);
                if (null != targetNotUpdateItemInfo) {
                    destinationDiskDriveInfo.Add(targetNotUpdateItemInfo);
                }
            }
        } 

        /// <summary>
        /// Produces an update item only when the vendor matches and the drive's firmware revision
        /// equals, ignoring case, one of the entry's old versions. For example, a revision "abc1"
        /// matches a table value "ABC1". The item carries the new version, download link, file size
        /// and RequireRestart = true; otherwise the output stays null.
        /// </summary>
        private void ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(ICStorageDiskDriveInfo sourceDiskDriveInfo, ICStorageFirmwareUpdateCombinationV2 sourceFirmwareUpdateInfos, out UpdateItemInfo destinationInfo)
        {
            StringComparison ignoringCaseSensitiveComparisonRule = StringComparison.InvariantCultureIgnoreCase;
            
            string detailInformationDescription = string.Empty;
            string downloadFirmwareLink = string.Empty;
            string downloadFirmwareSize = string.Empty;

            destinationInfo = null;

            if (null == sourceDiskDriveInfo) {
                return;
            }

            if (null == sourceFirmwareUpdateInfos) {
                return;
            }

            if (sourceDiskDriveInfo.ControllerVendor != sourceFirmwareUpdateInfos.ControllerVendorID) {
                return;
            }

            for (int i = 0; i < sourceFirmwareUpdateInfos.OldVersionTable.Count; i++) {
                if (string.Compare(sourceDiskDriveInfo.IdentifyDeviceData.FirmwareRevision, sourceFirmwareUpdateInfos.OldVersionTable[i], ignoringCaseSensitiveComparisonRule) == 0) {
                    this.RetrieveeDownloadFirmwareLinkPath(sourceFirmwareUpdateInfos.NewVersionFile.RelativePath, out downloadFirmwareLink);
                    this.RetrieveeDownloadFirmwareSizeToString(sourceFirmwareUpdateInfos.NewVersionFile.Length, out downloadFirmwareSize);

                    destinationInfo = new UpdateItemInfo();
                    destinationInfo.ItemType = UpdateType.Firmware;
                    destinationInfo.Product = Category_ID_Enum.SSD;
                    destinationInfo.Name = sourceDiskDriveInfo.IdentifyDeviceData.ModelNumber;
                    destinationInfo.Version = sourceDiskDriveInfo.IdentifyDeviceData.FirmwareRevision;
                    destinationInfo.NewVersion = sourceFirmwareUpdateInfos.NewVersionFile.NewVersion;
                    destinationInfo.RequireRestart = true;
                    destinationInfo.Link = downloadFirmwareLink;
                    destinationInfo.FileSize = downloadFirmwareSize;
                    
                    detailInformationDescription = StorageDataConverter.ToDetailInformationDescription(sourceDiskDriveInfo.IdentifyDeviceData.PhysicalAddress);

                    destinationInfo.ItemDescription = new DetailInformation() {
                        Category = UpdateType.Firmware,
                        ProductType = Category_ID_Enum.SSD,
                        Version = sourceFirmwareUpdateInfos.NewVersionFile.NewVersion,
                        Descriptions = detailInformationDescription,
                        ReleasedDate = sourceFirmwareUpdateInfos.NewVersionFile.ReleaseDate.ToString()
                    };

                    destinationInfo.Status = new StatusInfo() { StatusMsg = SetupStatus.Default, ProgressValue = 0 };
                    break;
                }
            }
        }

        /// <summary>
        /// Describes a drive that stays on its current firmware: no new version, no link, no
        /// restart, a size of "0Byte" and the latest-version description text.
        /// </summary>
        private void ToNotUpdateItemInfo(ICStorageDiskDriveInfo sourceDiskDriveInfo, out UpdateItemInfo destinationInfo)
        {
            string detailInformationDescription = string.Empty;
            
            destinationInfo = null;
            if (null == sourceDiskDriveInfo) {
                return;
            }

            destinationInfo = new UpdateItemInfo() {
                ItemType = UpdateType.Firmware,
                Product = Category_ID_Enum.SSD,
                Name = sourceDiskDriveInfo.IdentifyDeviceData.ModelNumber,
                Version = sourceDiskDriveInfo.IdentifyDeviceData.FirmwareRevision,
                NewVersion = string.Empty,
                RequireRestart = false,
                Link = string.Empty,
                FileSize = "0Byte"
            };

            detailInformationDescription = StorageDataConverter.ToDetailInformationDescription4LatestVersion(sourceDiskDriveInfo.IdentifyDeviceData.PhysicalAddress);

            destinationInfo.ItemDescription = new DetailInformation() {
                Category = UpdateType.Firmware,
                ProductType = Category_ID_Enum.SSD,
                Version = sourceDiskDriveInfo.IdentifyDeviceData.FirmwareRevision,
                Descriptions = detailInformationDescription,
                ReleasedDate = string.Empty
            };

            destinationInfo.Status = new StatusInfo() { StatusMsg = SetupStatus.Default, ProgressValue = 0 };
        }

        /// <summary>
        /// A null list yields an empty string; any list, including an empty one, is serialized to
        /// JSON.
        /// </summary>
        private void UpdateItemInfoToText(List<UpdateItemInfo> sourceInfos, out string destinationText)
        {
            destinationText = string.Empty;
            if (null == sourceInfos) {
                return;
            }

            destinationText = JsonConvert.SerializeObject(sourceInfos);
        }

        /// <summary>
        /// Inverse of UpdateItemInfoToText: blank or whitespace text yields null instead of an
        /// empty list.
        /// </summary>
        private void ToUpdateItemInfo(string sourceText, out List<UpdateItemInfo> destinationInfos)
        {
            destinationInfos = null;
            if (string.IsNullOrEmpty(sourceText) || string.IsNullOrWhiteSpace(sourceText)) {
                return;
            }

            destinationInfos = JsonConvert.DeserializeObject<List<UpdateItemInfo>>(sourceText);
        }

        /// <summary>
        /// Downloads the given address through the firmware downloader; the resulting file path is
        /// discarded.
        /// </summary>
        private void TestDownloadFile(string newUriTxt)
        {
            string downloadFile = string.Empty;
            
            StorageDownloadFirmwareEx downloadFirmwareEx = new StorageDownloadFirmwareEx();
            downloadFirmwareEx.DownloadFile(newUriTxt, out downloadFile);
        }

        /// <summary>
        /// Writes the status and progress into the current queue item, then reports only that item
        /// as an Update_Status description at address 0. Out-of-range indexes, including the idle
        /// -1, report nothing. The event is posted through the application dispatcher so UI_Event
        /// is raised on the UI thread whichever thread reported the progress.
        /// </summary>
        private void report_event(SetupStatus updateStatus, int updateProgressPercentage)
        {
            Device_Capability_Desp deviceCapabilityDescription = null;
            int _updateItemIndex = 0;
            string updateItemInfoText = string.Empty;

            if (0 == this.UpdateItems.Count) {
                return;
            }

            _updateItemIndex = this.UpdateItemIndex;
            if (_updateItemIndex < 0 || _updateItemIndex >= this.UpdateItems.Count) {
                return;
            }

            this.UpdateItems[_updateItemIndex].Status.StatusMsg = updateStatus;
            this.UpdateItems[_updateItemIndex].Status.ProgressValue = updateProgressPercentage;
            
            updateItemInfoText = ICJsonGenerater.ToString(new List<UpdateItemInfo>() { this.UpdateItems[_updateItemIndex] }, typeof(List<UpdateItemInfo>));
            UserControlConverter.GenerateStorage(0, out deviceCapabilityDescription);
            if (null == deviceCapabilityDescription) {
                return;
            }

            deviceCapabilityDescription.Ext_Desp.Add("Cap_Update", "Update_Status");
            deviceCapabilityDescription.Ext_Desp.Add("Update_List", updateItemInfoText);

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                List<Device_Capability_Desp> lstEvents = new List<Device_Capability_Desp>();
                
                lstEvents.Add(deviceCapabilityDescription);
                this.OnUIEvent(lstEvents);
            }));
        }

        /// <summary>
        /// Clears the list, then fills it from the firmware table download; a new downloader is
        /// created on each call.
        /// </summary>
        private void RetrieveDownloadFirmwareUpdateTable(ref List<ICStorageFirmwareUpdateCombinationV2> pFirmwareAvailableInfos)
        {
            if (null == pFirmwareAvailableInfos) {
                return;
            }

            if (pFirmwareAvailableInfos.Count > 0) {
                pFirmwareAvailableInfos.Clear();
            }

            StorageDownloadFirmwareEx downloadFirmwareEx = new StorageDownloadFirmwareEx();
            downloadFirmwareEx.DownloadTable(ref pFirmwareAvailableInfos);
        }

        /// <summary>
        /// Joins the site URI and the relative file path with exactly one slash when the URI has
        /// none at its end. Example: base "host/fw/" or "host/fw" with "a.bin" both give
        /// "host/fw/a.bin". An empty or blank site URI leaves the link null.
        /// </summary>
        private void RetrieveeDownloadFirmwareLinkPath(string newVersionFileRelativePath, out string pLinkPath)
        {
            StorageDownloadFirmwareEx downloadFirmwareEx = null;
            string siteUri = null;
            int lastCharIndex = 0;

            pLinkPath = null;

            downloadFirmwareEx = new StorageDownloadFirmwareEx();
            if (string.IsNullOrEmpty(downloadFirmwareEx.SiteAddress.SiteUri) || string.IsNullOrWhiteSpace(downloadFirmwareEx.SiteAddress.SiteUri)) {
                return;
            }

            siteUri = downloadFirmwareEx.SiteAddress.SiteUri;

            lastCharIndex = siteUri.Length - 1;
            if (siteUri[lastCharIndex] == '/') {
                pLinkPath = $"{siteUri}{newVersionFileRelativePath}";
            }
            else {
                pLinkPath = $"{siteUri}/{newVersionFileRelativePath}";
            }
            
        }
        
        private void RetrieveeDownloadFirmwareSizeToString(long newVersionFileLength, out string pFileSize)
        {
            pFileSize = StorageDownloadFirmwareBase.SizeToString(newVersionFileLength);
        }

        /// <summary>
        /// Moves to the next queue item and starts a one-shot timer that begins its download after
        /// the given delay. Past the last item, the queue is cleared and the index reset to -1.
        /// Example: with 2 items, an index of -1 goes to 0, 0 goes to 1, and 1 ends the queue.
        /// </summary>
        private void DelayStartDownLoadFileInBackground(TimeSpan newInterval)
        {
            int newIndex = 0;

            if (this.UpdateItemIndex >= this.UpdateItems.Count) {
                this.UpdateItemIndex = -1;
                this.UpdateItems.Clear();
                return;
            }

            newIndex = this.UpdateItemIndex + 1;
            if (newIndex >= this.UpdateItems.Count) {
                this.UpdateItemIndex = -1;
                this.UpdateItems.Clear();
                return;
            }

            this.UpdateItemIndex = newIndex;

            var newTimer = new DispatcherTimer();
            newTimer.Tick += this.DownLoadFileDelayTimer_Tick;
            newTimer.Interval = newInterval;
            newTimer.Start();
        }

        /// <summary>
        /// Stops its own one-shot timer and downloads the current item's link; it relies on
        /// DelayStartDownLoadFileInBackground having just set a valid index.
        /// </summary>
        private void DownLoadFileDelayTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer newTimer = null;
            int _updateItemIndex = 0;

            newTimer = sender as DispatcherTimer;
            if (null == newTimer) {
                return;
            }
            
            newTimer.Stop();
            
            _updateItemIndex = this.UpdateItemIndex;
            this.DownLoadFileInBackground(this.UpdateItems[_updateItemIndex].Link);
        }

        /// <summary>
        /// A blank address or save path returns without starting a download; then no completion
        /// handler runs and the queue does not advance.
        /// </summary>
        private void DownLoadFileInBackground(string httpAddress)
        {
            Uri newUriObj = null;
            string saveFilePath = string.Empty;

            if (string.IsNullOrEmpty(httpAddress) || string.IsNullOrWhiteSpace(httpAddress)) {
                return;
            }

            saveFilePath = StorageDownloadFirmwareBase.LinkToSaveFilePath(httpAddress);
            if (string.IsNullOrEmpty(saveFilePath) || string.IsNullOrWhiteSpace(saveFilePath)) {
                return;
            }
            
            newUriObj = new Uri(httpAddress);
            // WebClient raises its progress and completion events on the context it was started
            // from, so these handlers run back on the UI thread.
            WebClient webClient = new WebClient();
            webClient.DownloadFileCompleted += this.WebClient_DownloadFileCompleted;
            webClient.DownloadProgressChanged += this.WebClient_DownloadProgressChanged;
            webClient.DownloadFileAsync(newUriObj, saveFilePath);
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            string warningMessage = string.Empty;

            warningMessage = string.Format("WebClient.DownloadProgressChanged: {0} downloaded {1} of {2} bytes. {3} % complete...", (string)e.UserState, e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage);
            this.m_loger.Debug(warningMessage);

            report_event(SetupStatus.Downloading, e.ProgressPercentage);
        }
        
        /// <summary>
        /// An error or cancel only logs and ends the queue here; a finished download moves the same
        /// item on to the firmware write.
        /// </summary>
        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            int _updateItemIndex = 0;

            if (null != e.Error) {
                this.m_loger.Error(e.Error, "WebClient.DownloadFile is exception occurred.");
                return;
            }

            if (e.Cancelled) {
                this.m_loger.Debug("WebClient.DownloadFile is cancelled.");
                return;
            }

            this.m_loger.Debug("WebClient.DownloadFile is completed.");

            _updateItemIndex = this.UpdateItemIndex;
            // Only the upper bound is checked, so an index of -1 would reach the indexer.
            if (_updateItemIndex < this.UpdateItems.Count) {
                this.WriteFirmareFileInBackground(this.UpdateItems[_updateItemIndex]);
            }
        }

        /// <summary>
        /// Shows at most one busy window at a time and disables the owning window while it is up;
        /// CloseBusyIndicator undoes both.
        /// </summary>
        private void ShowBusyIndicator()
        {
            Window owner = null;

            if (null != this.m_busyIndicator) {
                return;
            }

            this.m_busyIndicator = new InternalBusyIndicator();
            
            owner = Window.GetWindow(this);
            if (null != owner) { 
                this.m_busyIndicator.Owner = owner;
                owner.IsEnabled = false;
            }

            this.m_busyIndicator.ShowInTaskbar = false;
            this.m_busyIndicator.WindowStartupLocation = (null != owner) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            this.m_busyIndicator.Show();
        }

        /// <summary>
        /// Re-enables the owner window and drops the reference so the next ShowBusyIndicator can
        /// open a new window.
        /// </summary>
        private void CloseBusyIndicator()
        {
            Window owner = null;

            if (null == this.m_busyIndicator) {
                return;
            }

            owner = Window.GetWindow(this);
            if (null != owner) {
                owner.IsEnabled = true;
            }
            
            this.m_busyIndicator.Close();
            this.m_busyIndicator = null;
        }

        private bool CheckShowBusyIndicator()
        {
            return (null != this.m_busyIndicator);
        }

        /// <summary>
        /// The worker is started before the busy window is shown. Its completion is posted back to
        /// this UI thread, so it cannot close the window before it has been opened.
        /// </summary>
        private void ScanDiskAsync()
        {
            StorageScanBackgroundWorker backgroundWorker = new StorageScanBackgroundWorker();
            backgroundWorker.RunWorkerCompleted += this.StorageScanBackgroundWorker_RunWorkerCompleted;
            backgroundWorker.RunWorkerAsync();

            this.ShowBusyIndicator();
        }

        /// <summary>
        /// Closes the busy window. An error disables the whole panel; a cancel leaves the menu bar
        /// and content grid as they were; a result is handed to the menu bar, which rebuilds its
        /// drive list, before everything is re-enabled.
        /// </summary>
        private void StorageScanBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Device_Capability_Desp diskDriveInfo = null;
            string warningMessage = string.Empty;

            if (!(sender is StorageScanBackgroundWorker)) {
                return;
            }

            this.CloseBusyIndicator();

            if (null != e.Error) {
                this.m_loger.Error(e.Error, "Search SSD is failed.");
                
                this.IsEnabled = false;
                return;
            }
            
            if (e.Cancelled) {
                this.m_loger.Debug("CancelAsync was called.");
                return;
            }

            diskDriveInfo = e.Result as Device_Capability_Desp;
            this.UcStorageMenuBar.DeviceCapability = diskDriveInfo;
            
            if (null != this.UcStorageMenuBar.Items && 0 != this.UcStorageMenuBar.Items.Count) {
                warningMessage = string.Format("The number of SSD found is {0}.", this.UcStorageMenuBar.Items.Count);
            }
            else {
                warningMessage = "SSD not detected.";
            }

            this.m_loger.Info(warningMessage);

            if (!this.IsEnabled) {
                this.IsEnabled = true;
            }
            
            this.UcStorageMenuBar.IsEnabled = true;
            this.ContentLayoutGrid.IsEnabled = true;
        }

        /// <summary>
        /// RunWorkerAsync throws while the reused worker is still busy. The queue avoids this
        /// because the next download starts only from the write completion handler.
        /// </summary>
        private void WriteFirmareFileInBackground(UpdateItemInfo targetUpdateItemInfo)
        {
            if (null == this.m_writeFirmwareBackgroundWorker) {
                this.m_writeFirmwareBackgroundWorker = new StorageWriteFirmwareBackgroundWorkerEx();
                this.m_writeFirmwareBackgroundWorker.RunWorkerCompleted += this.StorageWriteFirmwareBackgroundWorker_RunWorkerCompleted;
                this.m_writeFirmwareBackgroundWorker.ProgressChanged += this.StorageWriteFirmwareBackgroundWorker_ProgressChanged;
            }

            this.m_writeFirmwareBackgroundWorker.RunWorkerAsync(targetUpdateItemInfo);
        }
               
        private void StorageWriteFirmwareBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string warningMessage = string.Empty;

            warningMessage = string.Format("Write Firmware {0} % complete...", e.ProgressPercentage);
            this.m_loger.Debug(warningMessage);

            report_event(SetupStatus.Updating, e.ProgressPercentage);
        }

        /// <summary>
        /// Only a successful write reports Complete at 100% and schedules the next item 2 seconds
        /// later; an error or cancel logs and ends the queue.
        /// </summary>
        private void StorageWriteFirmwareBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (null != e.Error) {
                this.m_loger.Error(e.Error, "Write firmware is failed.");
                return;
            }

            if (e.Cancelled) {
                this.m_loger.Debug("Write firmware is cancelled.");
                return;
            }

            report_event(SetupStatus.Complete, 100);

            this.DelayStartDownLoadFileInBackground(TimeSpan.FromSeconds(2));
        }
                
        #region GBT_Usercontrol_Interface member implements

        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
        }

        /// <summary>
        /// Handles host synchronisation requests under m_syncUILocker: an update query, or the
        /// first app-page sync, which starts a scan when nothing has been loaded yet. Other pages
        /// are only logged.
        /// </summary>
        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
            String ReadJson = String.Empty;

            var usCulture = new CultureInfo("en-US");

            string phAddress = String.Empty;
            string warningMessage = String.Empty;

            lock (this.m_syncUILocker) {
                warningMessage = "Lock in IGBT_Usercontrol_Interface.SyncUI";
                this.m_loger.Debug(warningMessage);

                switch (DevInfo.FunctionPage) { 
                    case Capability_Keys.Cap_Update:
                        // The comparison is case-sensitive, so only the exact text "Query" starts
                        // an update list.
                        if (0 == String.Compare(DevInfo.Ext_Desp["Cap_Update"], "Query", false, usCulture)) {
                            warningMessage = string.Format("SyncUI > Cap_Update > Query.(FunctionPage = {0})", DevInfo.FunctionPage.ToString());
                            this.m_loger.Debug(warningMessage);

                            // The update query is posted to the UI dispatcher and returns at once;
                            // the list building itself then runs as a task.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                                _ = this.AsyncSendUpdatesList();
                            }));
                        }
                        break;
                    case Capability_Keys.Cap_APP:
                        // Only the first Cap_APP sync is acted on; the counter is raised before
                        // any check, so later syncs do nothing even if this one was ignored.
                        if (this.TrackInfo.SyncUI4Cap_SsdTool == 0) {
                            this.TrackInfo.IncreaseSyncUI4Cap_SsdTool();
                            if (this.UcStorageMenuBar.IsEnabled) {
                                // A scan is needed when either the drive list or the S.M.A.R.T.
                                // rows are empty. The panel is disabled now, and after the 200 ms
                                // delay the scan runs; its completion handler re-enables the
                                // panel.
                                if (this.UcStorageMenuBar.Items.Count == 0 || this.UcStorageSmartPanel.Items.Count == 0) {
                                    warningMessage = string.Format("Search SSD device in the StorageGroupPanel.SyncUI function.(FunctionPage = {0})", DevInfo.FunctionPage.ToString());
                                    this.m_loger.Debug(warningMessage);

                                    this.IsEnabled = false;
                                    StartDelayInitObjsDispatcherTimer();
                                }
                                else {
                                    warningMessage = string.Format("Ignore, because it has been initialized.(FunctionPage = {0})", DevInfo.FunctionPage.ToString());
                                    this.m_loger.Debug(warningMessage);
                                }
                            }
                            else {
                                warningMessage = string.Format("Ignore, because StorageGroupPanel UserControl is disable.(FunctionPage = {0})", DevInfo.FunctionPage.ToString());
                                this.m_loger.Debug(warningMessage);
                            }
                        }
                        break;
                    default:
                        warningMessage = string.Format("Ignore, because {0} is not supported in the StorageGroupPanel.SyncUI function.", DevInfo.FunctionPage.ToString());
                        this.m_loger.Debug(warningMessage);
                        break;
                }

            }
        }

        public void SyncRGB(uint uiColor)
        {
        }
        
        /// <summary>
        /// Always reports that this control does not own the device, with a null description.
        /// </summary>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, String devpath)
        {
            bool rBool = false;

            devInfo = null;

            return rBool;
        }

        /// <summary>
        /// Resolves the culture to a locale and language file. When the locale matches the current
        /// one, with a case-sensitive comparison, nothing is reloaded. Otherwise the new dictionary
        /// is loaded and the status panel's endurance is refreshed.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            CultureInfo usCulture = new CultureInfo("en-US");

            string outLocaleName = string.Empty;
            string outFileName = string.Empty;

            if (this.m_culturesHelper == null) {
                this.m_culturesHelper = new CulturesHelper();
            }

            this.m_culturesHelper.ToFileName(CurrentUICulture, out outLocaleName, out outFileName);
            if (0 == string.Compare(outLocaleName, this.LocaleName, false, usCulture)) {
                return;
            }
            
            this.LocaleName = outLocaleName;
            this.LoadLanguageFile(outFileName);

            // The two writes leave Endurance unchanged but pass through a different value, so code
            // that reacts to a changed value runs again with the new language. At 100 or more it
            // steps down first, so the intermediate value never rises above the starting one.
            if (UcStorageStatusPanel.Endurance >= 100)
            {
                UcStorageStatusPanel.Endurance -= 1;
                UcStorageStatusPanel.Endurance += 1;
            }
            else
            {
                UcStorageStatusPanel.Endurance += 1;
                UcStorageStatusPanel.Endurance -= 1;
            }
        }

        public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
        {
        }

        public System.Windows.Controls.Page Get_Setting_Page()
        {
            return null;
        }

        #endregion

        #region IDisposable member implements

        /// <summary>
        /// Standard dispose pattern: managed cleanup runs once, then finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the monitor timer is stopped; the IsDisposed flag makes repeat calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed) {
                if (disposing) {
                    this.StopHardwareMonitorTimer();
                }

                this.IsDisposed = true;
            }
        }
        #endregion

        #region Local event handlers

        /// <summary>
        /// Raises UI_Event with the given descriptions when a handler is attached; without one, the
        /// call does nothing.
        /// </summary>
        protected void OnUIEvent(List<Device_Capability_Desp> newDeviceCapabilityDescriptions)
        {
            if (null != UI_Event) {
                UI_Event(newDeviceCapabilityDescriptions);
            }
        }

        protected void OnUIEventEx(List<Device_Capability_Desp> newDeviceCapabilityDescriptions)
        {
        }

        #endregion
    }
}
