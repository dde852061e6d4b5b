/*
 * Lets the user set the lighting of each USB add-on device, sends each setting to the hardware and
 * saves it into the selected profile group. Construction discovers the devices, loads or creates
 * the profile store and fills the profile combo box. The per-device config that matches
 * m_activeDevices.ActionIndex is then placed in Configuration, whose change callback refreshes the
 * controls and writes the effect to the device. User edits change that config in place, write it
 * to the device and rewrite the whole selected profile. Host sync calls, a resume timer and the
 * Loaded handler all reload the selected profile the same way, so ActionIndex and the combo-box
 * selection are the shared state that every path reads.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using NLog;
using NLog.Fluent;
using Gigabyte.IC.Data;
using Gigabyte.IC.Data.LED;
using Gigabyte.IC.Data.LED.Memory;
using Gigabyte.IC.Profile;
using Gigabyte.IC.Storage.LED;
using Gigabyte.ULightingEffects.Devices;
using Pattern_But_Usercontrol;
using Color_Setting_Usercontrol;
using GBT_Comm_Fun;
using MB.CPNT.Utilities;
using System.Linq;
using Pattern_Args_Usercontrol;
using MB.CPNT.Internal.Utilities;
using MB.CPNT.Internal.Languages;


namespace MB.CPNT.Internal.LED
{

    /// <summary>
    /// USB Miscellaneous panel.
    /// </summary>
    public partial class UsbMiscPanel : UserControl, IGBT_Usercontrol_Interface, IDisposable
    {
        /// <summary>
        /// Gets or sets a usb peripheral device set.
        /// </summary>
        private PeripheralDeviceManagement m_devMgmnt;

        /// <summary>
        /// Gets or sets a profile preference.
        /// </summary>
        private ICFunctionPreference<ICLedConfig4MutliDev> m_profileManager;

        /// <summary>
        /// Effect buttons handed to Pattern_Obj; Create_Sync_Pattern_But_Common_Effect creates it
        /// once and later clears and refills it.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Pattern_Info> Sync_But;

        /// <summary>
        /// Gets the resource file helper.
        /// </summary>
        private CulturesHelper m_culturesHelper;
        /// <summary>
        /// Holds one UsbDevice per discovered device, in the order the device manager reported
        /// them, plus ActionIndex. ActionIndex picks which device user edits, hardware writes and
        /// profile saves apply to.
        /// </summary>
        private UsbActiveTypes m_activeDevices;
        private NLog.Logger m_loger;

        public event GBT_Capability_Event_delegate device_Plug_Event;
        public event GBT_Capability_Event_delegate UI_Event;

        /// <summary>
        /// Initialize a new instance of the <see cref="UsbMiscPanel"/> class.
        /// </summary>
        public UsbMiscPanel()
        {
            List<GBT_Comm_Fun.Device_Capability_Desp> Caps = null;

            // InitializeComponent must run first so the named XAML elements exist before any
            // handler or property callback touches them.
            InitializeComponent();

            // In the designer, nothing touches devices or profile files, and Loaded is never
            // hooked.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            m_devMgmnt = null;
            m_profileManager = null;
            this.Sync_But = null;
            m_culturesHelper = null;
            IsDisposed = false;

            m_loger = InternalLogManager.Instance.GetCurrentClassLogger();
            m_loger.Info("UsbMiscPanel is creating.");

            // Created before InitObjects because InitUsbMisceObjects appends the discovered
            // devices to this list.
            m_activeDevices = new UsbActiveTypes();

            // On failure the capability list is not generated and Loaded is not hooked, so the
            // panel keeps its XAML defaults.
            if (!InitObjects())
            {
                m_loger.Info("Init UsbMiscPanel Objects is failed.");
                return;
            }

            // Each panel fills a list of its own, not the property's shared default. The list is
            // passed by reference, together with the number of discovered devices, to the
            // converter.
            Caps = this.lstEventArgs = new List<Device_Capability_Desp>();
            UserControlConverter.GenerateRgbUsbEnclosure(m_activeDevices.lstUsbDevices.Count, ref Caps);

            // Hooked only after a successful init, so UsbMiscPanel_Loaded can rely on the device
            // list and the profile manager being set up.
            Loaded += UsbMiscPanel_Loaded;
        }

        #region DependencyProperty

        /// <summary>
        /// When a new value is set, OnDeviceInfoPropertyChanged runs. InitUsbMisceObjects sets it
        /// with SupportMode Support_ALL, which builds the effect buttons.
        /// </summary>
        public static readonly DependencyProperty DeviceInfoProperty =
            DependencyProperty.Register("DeviceInfo"
                        , typeof(ICLedOverallDetail)
                        , typeof(UsbMiscPanel)
                        , new PropertyMetadata(new ICLedOverallDetail(), OnDeviceInfoPropertyChanged));

        /// <summary>
        /// Gets or sets the contents to display device information.
        /// </summary>
        public ICLedOverallDetail DeviceInfo
        {
            get
            {
                return (ICLedOverallDetail)GetValue(DeviceInfoProperty);
            }

            set
            {
                SetValue(DeviceInfoProperty, value);
            }
        }

        /// <summary>
        /// When WPF sees a new value, OnConfigurationPropertyChanged pushes it to the pattern,
        /// slider and colour controls and to the hardware. Handlers that change fields of the
        /// current object in place do not raise that callback, so they write to the device and save
        /// the profile themselves.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty =
            DependencyProperty.Register("Configuration"
                        , typeof(ICLedConfig)
                        , typeof(UsbMiscPanel)
                        , new PropertyMetadata(new ICLedConfig(), OnConfigurationPropertyChanged));

        /// <summary>
        /// Gets or sets the contents to display configuration.
        /// </summary>
        private ICLedConfig Configuration
        {
            get
            {
                return (ICLedConfig)GetValue(ConfigurationProperty);
            }

            set
            {
                SetValue(ConfigurationProperty, value);
            }
        }

        /// <summary>
        /// Gets the selected item from the current profile options.
        /// </summary>
        public ICFileInfoIndex ProfileGroupSelection
        {
            get
            {
                int iSelectedIndex = 0;

                // Returns null when the combo box has no selection (index -1).
                // RetrieveProfileConfig then returns false with a null list.
                iSelectedIndex = UcProfileComboBox.SelectedIndex;
                if (iSelectedIndex < 0)
                {
                    return null;
                }

                return UcProfileComboBox.Configurations[iSelectedIndex];
            }
        }

        #endregion

        #region language dependency property

        /// <summary>
        /// UICulture compares each newly mapped locale name against this value, case-sensitively,
        /// and skips reloading when they are equal.
        /// </summary>
        public static readonly DependencyProperty LocaleNameProperty =
            DependencyProperty.Register("LocaleName"
                        , typeof(string)
                        , typeof(UsbMiscPanel)
                        , new PropertyMetadata("en-US"));

        /// <summary>
        /// Gets or sets multi-language locale.
        /// </summary>
        public string LocaleName
        {
            get
            {
                return (string)GetValue(LocaleNameProperty);
            }

            private set
            {
                SetValue(LocaleNameProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether an object has been disposed.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        #endregion

        #region capability dependency property


        /// <summary>
        /// Gets or sets the capability objects.
        /// </summary>
        public List<Device_Capability_Desp> lstEventArgs
        {
            get
            {
                List<Device_Capability_Desp> result = null;
                // GetValue runs on the dispatcher thread and the getter blocks until it has
                // finished, so the value is read on the thread that owns the property.
                this.Dispatcher.InvokeAsync(() =>
                {
                    return result = (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty);
                }).Wait();
                return result;
            }
            set { SetValue(lstEventArgsProperty, value); }
        }
        /// <summary>
        /// The default list comes from the property metadata, so an instance that never sets
        /// lstEventArgs reads that default.
        /// </summary>
        public static readonly DependencyProperty lstEventArgsProperty =
            DependencyProperty.Register("lstEventArgs", typeof(List<Device_Capability_Desp>), typeof(UsbMiscPanel)
                        , new PropertyMetadata(new List<Device_Capability_Desp>()));
        #endregion

        #region public method


        #region IGBT_Usercontrol_Interface
        /// <summary>
        /// Makes the device given by the host the active one and loads its settings. Only calls for
        /// the RGB LED function page are handled; device IDs from the device count up are ignored.
        /// </summary>
        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
            ICLedConfig newConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfig = null;
            if (DevInfo.FunctionPage != Capability_Keys.FUNC_CAP_RGB_LED)
            {
                return;
            }

            if (DevInfo.Device_ID >= m_activeDevices.lstUsbDevices.Count)
            {
                return;
            }
            // Set before the profile is read, so the matching below and every later hardware write
            // and profile save use the new device.
            m_activeDevices.ActionIndex = DevInfo.Device_ID;

            // Entries are matched by converting each stored DeviceName back to a vendor. Prefixing
            // "" turns a null name into an empty string, which maps to UNKNOWN.
            this.RetrieveProfileConfig(ProfileGroupSelection, ref pCurrentConfig);
            foreach (ICLedConfig4MutliDev item in pCurrentConfig)
            {
                if (m_activeDevices.lstUsbDevices[DevInfo.Device_ID].uleMiscDeviceVendor == ConvertUsbDeviceNametoVendor("" +item.DeviceName))
                {
                    // A clone, so later in-place edits of Configuration do not change the list
                    // read from the store.
                    newConfig = (ICLedConfig)item.LedConfigs.Clone();
                    break;
                }
            }

            m_loger.Info("SyncUI is enter");

            if (Configuration != null && newConfig != null)
            {
                // Assigning a clone runs the configuration callback, which updates the controls
                // and writes the effect to the device.
                Configuration = (ICLedConfig)newConfig.Clone();
            }

            // Queued on the dispatcher, so the outline for the new device's vendor is shown after
            // the current work on the UI thread has finished.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                SetColorAreaRectangle(DevInfo.Device_ID);
            }));
        }
        /// <summary>
        /// Marks which discovered devices take part in synchronised lighting, then reloads the
        /// active device's settings unless every device is synced. Flags are cleared and then set
        /// for each Misc entry with an in-range ID. Worked cases with two devices: [Misc 0, Misc 1]
        /// sets both flags and returns early; [Misc 0] leaves device 1 unflagged and reloads; an
        /// empty list reloads. The early return also needs the last entry to be Misc, because
        /// IsClearLEDS holds the result for the last entry.
        /// </summary>
        public void SyncDevice(List<GBT_Comm_Fun.Device_Sync_Info> lsDevInfo)
        {
            int iIndex;
            bool IsClearLEDS = false;
            ICLedConfig newConfig = null;

            List<ICLedConfig4MutliDev> pCurrentConfigs = new List<ICLedConfig4MutliDev>();

            iIndex = 0;
            // Flags must be reset first because SyncRGB sends the synced colour only to devices
            // whose flag is still true.
            while (iIndex < m_activeDevices.lstUsbDevices.Count)
            {
                m_activeDevices.lstUsbDevices[iIndex].bSyncFlag = false;
                ++iIndex;
            }
            foreach (GBT_Comm_Fun.Device_Sync_Info Itemp in lsDevInfo)
            {
                IsClearLEDS = Itemp.Device_Category_ID == Category_ID_Enum.ID_Misc;
                if (IsClearLEDS && Itemp.Device_ID < m_activeDevices.lstUsbDevices.Count)
                {
                    m_activeDevices.lstUsbDevices[Itemp.Device_ID].bSyncFlag = true;
                }
            }
            iIndex = 0;
            // Any unflagged device forces the reload, whatever the result for the last entry was.
            while (iIndex < m_activeDevices.lstUsbDevices.Count)
            {
                if (m_activeDevices.lstUsbDevices[iIndex].bSyncFlag == false)
                {
                    IsClearLEDS = false;
                    break;
                }
                ++iIndex;
            }
            if (IsClearLEDS == true)
            {
                return;
            }

            this.RetrieveProfileConfig(ProfileGroupSelection, ref pCurrentConfigs);

            // The device currently being edited, not one from the sync list, picks the profile
            // entry.
            iIndex = m_activeDevices.ActionIndex;
            foreach (ICLedConfig4MutliDev item in pCurrentConfigs)
            {
                if (m_activeDevices.lstUsbDevices[iIndex].uleMiscDeviceVendor == ConvertUsbDeviceNametoVendor("" +item.DeviceName))
                {
                    newConfig = (ICLedConfig)item.LedConfigs.Clone();
                    break;
                }
            }

            m_loger.Info("SyncDevice is enter");

            if (Configuration != null && newConfig != null)
            {
                Configuration = (ICLedConfig)newConfig.Clone();
            }

            // Repaints the preview from Configuration even when no entry matched. The selected
            // group's index entry is then written back.
            ChangeColorAreaRectangle(Configuration);
            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
        }

        /// <summary>
        /// Applies a colour from synchronised lighting.
        /// </summary>
        public void SyncRGB(UInt32 uiColor)
        {
            if (m_devMgmnt.IsSupported == false)
            {
                return;
            }
            // When the top byte of the value is 0x45, a Breath config at brightness 9 and speed 5
            // goes to the active device only. Any other value goes out as a Static colour to every
            // flagged device. For example, 0x45000000 takes the first branch, while 0x00123456 is
            // sent unchanged to the flagged devices.
            if(((byte)((uiColor >>24) & 0xFF)) == 0x45)
            {
                ICLedConfig conf = new ICLedConfig(){ BrightnessLv = 9, SpeedLv = 5,  EffectMode = ICLightingEffectModes.Breath };
                Win32UpdateRgbControl(conf);
            }
            else
            {
                Win32UpdateRgbControl(uiColor);
            }
        }

        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            bool bResult = false;
            devInfo = null;
            devInfo = new Device_Capability_Desp();

            return bResult;
        }
        #endregion

        /// <summary>
        /// Updates UI culture.
        /// </summary>
        /// <param name="CurrentUICulture">
        /// The current UI culture.
        /// <example> For example: "en-US".
        /// </example>
        /// </param>
        public void UICulture(string CurrentUICulture)
        {
            // The comparison culture is fixed, so the result does not depend on the current thread
            // culture.
            CultureInfo ciRoot = new CultureInfo("en-US");

            string sLocaleName = string.Empty;
            string sLanguageFileName = string.Empty;

            if (m_culturesHelper == null)
            {
                m_culturesHelper = new CulturesHelper();
            }
            // Maps the requested culture to a locale name and the path of its resource dictionary.
            m_culturesHelper.ToFileName(CurrentUICulture, out sLocaleName, out sLanguageFileName);

            if (string.Compare(sLocaleName, LocaleName, false, ciRoot) == 0)
            {
                return;
            }

            // LocaleName is updated before the file loads, so a later call with the same culture
            // returns early. The effect buttons are rebuilt after Pattern_Obj.Set_Lang so the
            // pattern control receives a fresh list in the new language.
            LocaleName = sLocaleName;
            LoadLanguageFile(sLanguageFileName);

            Pattern_Obj.Set_Lang(CurrentUICulture);
            Create_Sync_Pattern_But_Common_Effect();
            B_Args.LocaleName = CurrentUICulture;
            S_Args.LocaleName = CurrentUICulture;
        }

        /// <summary>
        /// Reacts to window messages the host forwards. An SC_CLOSE message reapplies the
        /// stored settings at once. A resume notification reapplies them after a one-second delay.
        /// </summary>
        public void Message_handler(Int32 message, IntPtr wParam, IntPtr lParam)
        {
            const int WM_POWERBROADCAST = 0x0218;
            const int PBT_APMRESUMESUSPEND = 0x0007;

            m_loger.Info("Usb Misc Message_handler is enter");
            if (message == (int)WindowMessage.SC_CLOSE)
            {
                SetupMiscSettingsByPowerResume();
            }

            switch (message)
            {
                #region Power Broadcast
                case WM_POWERBROADCAST:

                    // Only the resume-from-suspend code of a power broadcast is acted on; other
                    // power events are ignored.
                    if (wParam.ToInt32() == PBT_APMRESUMESUSPEND)
                    {
                        StartPowerResumeTimer(TimeSpan.FromMilliseconds(SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS));
                    }
                    break;
                #endregion
            }
        }

        public System.Windows.Controls.Page Get_Setting_Page()
        {
            return null;
        }

        #region Disposable

        /// <summary>
        /// Releases all resources used by this class.
        /// </summary>
        public void Dispose()
        {
            // Only the IsDisposed flag is changed, and later calls find it already true.
            // GC.SuppressFinalize follows the standard dispose pattern.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this class and optionally
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// If set to true, than release both managed and unmanaged resources.
        /// If set to false, than release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
            }
        }

        #endregion

        #endregion

        #region private method
        private void LoadLanguageFile(string languagefileName)
        {
            // Replaces the empty dictionary declared first in the XAML resources. Only one
            // language dictionary is loaded at a time, and the panel's resource lookups find the
            // new strings. The path may be relative or absolute.
            this.Resources.MergedDictionaries[0] = new ResourceDictionary
            {
                Source = new Uri(languagefileName, UriKind.RelativeOrAbsolute)
            };
        }
        private string GetMultiLanguage(string key)
        {
            _ = string.Empty;
            string sResult = string.Empty;

            sResult = string.Format("LED_{0}", key);
            return TryFindResource(sResult) as string;
        }
        /// <summary>
        /// Order matters: devices are discovered first, so the profile can be completed for them,
        /// and then a config is chosen for the first device that has a matching entry. Returns
        /// false only when device discovery fails or the regenerated profile still cannot be read.
        /// </summary>
        private bool InitObjects()
        {
            bool bResult = false;
            List<ICFileInfoIndex> fileInfoTbl = null;
            ICLedConfig defaultProfileCfg = null;
            List<ICLedConfig4MutliDev> pProfileCfg = null;

            bResult = this.InitUsbMisceObjects();
            if (!bResult)
            {
                return bResult;
            }

            // Creates a default group when the store is empty; otherwise reads the selected group
            // and adds entries for newly discovered devices.
            bResult = this.GetUsbMiscProfile(ref fileInfoTbl, ref pProfileCfg);

            // Check ini file corrupted.
            if (pProfileCfg == null && fileInfoTbl.Count != 0)
            {
                // The store has groups but no usable profile, for example when no group is marked
                // selected. Every group is removed, and the second read then takes the empty-store
                // path and generates a new default group.
                foreach (var item in fileInfoTbl)
                {
                    m_profileManager.RemoveGroup(item);
                }
                fileInfoTbl = null;
                defaultProfileCfg = null;
                pProfileCfg = null;
                bResult = this.GetUsbMiscProfile(ref fileInfoTbl, ref pProfileCfg);
                if (!bResult || pProfileCfg == null)
                {
                    return bResult;
                }
            }
            m_loger.Info("InitObjects is enter");
            bResult = false;
            // Picks the first device, in discovery order, that has a matching profile entry. If no
            // device matches, Configuration is set to null and the configuration callback returns
            // without touching the controls.
            foreach (var item in m_activeDevices.lstUsbDevices)
            {
                foreach (var item2 in pProfileCfg)
                {
                    if (item.uleMiscDeviceVendor == ConvertUsbDeviceNametoVendor(""+item2.DeviceName))
                    {
                        defaultProfileCfg = item2.LedConfigs;
                        bResult = true;
                        break;
                    }
                }
                if (bResult == true)
                {
                    break;
                }
            }

            // The stored entry object itself is assigned here, without cloning, unlike the other
            // paths that set Configuration.
            Configuration = defaultProfileCfg;
            // Fills the combo box with the groups and selects the one flagged as selected, so
            // ProfileGroupSelection is valid from now on.
            this.RefreshProfileInfos(fileInfoTbl);

            bResult = true;
            return bResult;
        }
        /// <summary>
        /// Creates the device manager and fills m_activeDevices from its active device array.
        /// Returns false when the LED device type is not supported. Miscellaneous_LED_Object must
        /// run before IsSupported is read.
        /// </summary>
        private bool InitUsbMisceObjects()
        {
            bool bResult = false;
            ICLedOverallDetail destinationInfo = null;
            ArrayList lstDeviceList = null;

            m_devMgmnt = new PeripheralDeviceManagement();
            lstDeviceList = new ArrayList();
            m_devMgmnt.Miscellaneous_LED_Object();
            if (m_devMgmnt.IsSupported)
            {
                lstDeviceList = new ArrayList(m_devMgmnt.ActiveDeviceArray);

                for (int i = 0; i < lstDeviceList.Count; i++)
                {
                    // Each device keeps its position in the array as index. Win32UpdateRgbControl
                    // passes that position to the hardware call, so list order must not change.
                    UsbDevice Usbone = new UsbDevice();
                    Usbone.index = i;
                    Usbone.uleMiscDeviceVendor = (UleMiscDeviceVendor)lstDeviceList[i];
                    Usbone.bSyncFlag = false;
                    m_activeDevices.lstUsbDevices.Add(Usbone);
                }
                // Returns a fixed detail while the manager reports support; a null result means no
                // support.
                this.RetrieveEneInformation(null, out destinationInfo);
                if (destinationInfo == null)
                {
                    return bResult;
                }

                // Setting DeviceInfo raises its change callback, which builds the effect buttons.
                DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
                bResult = true;
            }

            return bResult;
        }
        /// <summary>
        /// Loads the group table and the per-device configs of the selected group. On an empty
        /// table a default group is generated and the table is read again. When no group is marked
        /// selected, the result is false and profileCfg keeps the caller's value (null from
        /// InitObjects), which InitObjects treats as a corrupted store. A failed read leaves an
        /// empty list rather than null.
        /// </summary>
        private bool GetUsbMiscProfile(ref List<ICFileInfoIndex> fileInfoTbl, ref List<ICLedConfig4MutliDev> profileCfg)
        {
            bool bResult = false;
            ICFileInfoIndex targetItem = null;
            int iSelectedIndex = 0;

            // The manager must exist before the table can be read.
            this.InitProfileIndexTable();
            fileInfoTbl = new List<ICFileInfoIndex>();
            this.RetrieveProfileIndexTable(ref fileInfoTbl);

            if (fileInfoTbl.Count == 0)
            {
                bResult = this.GenerateProfile(out profileCfg);
                this.RetrieveProfileIndexTable(ref fileInfoTbl);
                return bResult;
            }

            // Picks the group flagged as selected. The profile is saved only if CreateFakeProfile
            // added at least one entry, for example when a device appears that had no entry yet.
            iSelectedIndex = ICFileInfoIndex.IndexOfSelection(fileInfoTbl);
            if (iSelectedIndex >= 0)
            {
                targetItem = fileInfoTbl[iSelectedIndex];
                bResult = this.RetrieveProfileConfig(
                                  targetItem
                                , ref profileCfg);

                if (bResult && CreateFakeProfile(ref profileCfg))
                {
                    bResult = this.UpdateProfileIndexTable(
                                  targetItem
                                , profileCfg);
                }
            }

            return bResult;
        }
        /// <summary>
        /// Builds an entry for each named device and stores it as the first group: key 0, marked
        /// selected, with the default description for key 0. Returns the store's Add result, and
        /// pCurrentConfigs holds the new entries either way.
        /// </summary>
        private bool GenerateProfile(out List<ICLedConfig4MutliDev> pCurrentConfigs)
        {
            ICFileInfoIndex newFileInfoIndex = null;
            string szProfileDescription = null;

            pCurrentConfigs = new List<ICLedConfig4MutliDev>();
            this.CreateFakeProfile(ref pCurrentConfigs);

            newFileInfoIndex = new ICFileInfoIndex();
            newFileInfoIndex.KeyIndex = 0;
            // The same app type InitProfileIndexTable uses, so the store reads this group back.
            newFileInfoIndex.APPIndex = ICAPPTypes.FusionRGB;
            CulturesHelper.GetProfileDefaultDescription(newFileInfoIndex.KeyIndex, out szProfileDescription);
            newFileInfoIndex.Description = szProfileDescription;
            newFileInfoIndex.IsSelected = true;
            return this.UpdateProfileIndexTable(
                          newFileInfoIndex
                        , pCurrentConfigs);
        }
        /// <summary>
        /// Adds a default entry for each discovered device that has no entry with its name yet. A
        /// null list is replaced by a new one. Returns true if at least one entry was added; the OR
        /// keeps the loop going for every device. Devices whose vendor converts to an empty name
        /// are skipped. A second device of the same vendor finds the first one's entry and adds
        /// nothing.
        /// </summary>
        private bool CreateFakeProfile(ref List<ICLedConfig4MutliDev> pCurrentConfigs)
        {
            bool bResult = false;
            if (pCurrentConfigs == null)
            {
                pCurrentConfigs = new List<ICLedConfig4MutliDev>();
            }
            if (m_activeDevices == null || m_activeDevices.lstUsbDevices == null)
            {
                return bResult;
            }

            foreach (var device in m_activeDevices.lstUsbDevices)
            {
                var deviceNameStr = this.ConvertVendortoUsbDeviceName(device.uleMiscDeviceVendor);
                if (!string.IsNullOrEmpty(deviceNameStr))
                {
                    // 設定對應色
                    UInt32 colorVal = GetDefaultLedColorByVendor(device.uleMiscDeviceVendor);
                    bResult |= AddFakeProfileIfNotExists(pCurrentConfigs, deviceNameStr, colorVal);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Picks the start colour for a new default entry. Vendors without their own case get the
        /// same value as the first case.
        /// </summary>
        private UInt32 GetDefaultLedColorByVendor(UleMiscDeviceVendor vendor)
        {
            UInt32 outVal = 0x00FF00;
            switch (vendor)
            {
                case UleMiscDeviceVendor.DATABYTE: outVal = 0x00FF00; break;
                case UleMiscDeviceVendor.FLEXMIX:  outVal = 0x0000FF; break;
                case UleMiscDeviceVendor.JMICRON:  outVal = 0xFFFF00; break;
                case UleMiscDeviceVendor.SURE_FIRE_OC_TIMER: outVal = 0xFFFF00; break;
                case UleMiscDeviceVendor.WD_P40:   outVal = 0xFF0000; break;
                default: outVal = 0x00FF00; break; // WD_AN1500, WD_D50, Others
            }
            return outVal;
        }
        /// <summary>
        /// Device names are compared ignoring case, matching ConvertUsbDeviceNametoVendor. A new
        /// entry starts as a Static effect at brightness 2 and speed 2 with the given colour.
        /// Returns false for a null list or an existing entry.
        /// </summary>
        private bool AddFakeProfileIfNotExists(List<ICLedConfig4MutliDev> pCurrentConfigs, string deviceName, UInt32 ledColor0)
        {
            if(pCurrentConfigs == null) return false;

            var exist = pCurrentConfigs.FirstOrDefault(x => string.Equals(x.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase));
            if (exist != null) return false;

            var newProfile = new ICLedConfig4MutliDev()
            {
                DeviceName = deviceName,
                LedConfigs = new ICLedConfig
                {
                    BrightnessLv = 2,
                    SpeedLv = 2,
                    EffectMode = ICLightingEffectModes.Static,
                    LedColor0 = ledColor0
                }
            };
            pCurrentConfigs.Add(newProfile);
            return true;
        }

        private void Create_Sync_Pattern_But_Common_Effect()
        {
            Pattern_Info Effect_List;
            // The collection is reused by clearing it, and then assigned to the pattern control
            // again below.
            if (this.Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }
            // PatternType holds the UI pattern index that PatternConverter.ToLibLedMode later maps
            // to an effect mode. The indices are not contiguous: the buttons appear in the order
            // they are added (0, 1, 4, 9, 6, 8), not in index order.
            const int PATTERN_STATIC_INDEX = 0;
            const int PATTERN_PULSE_INDEX = 1;
            const int PATTERN_FLASH_INDEX = 4;
            const int PATTERN_CYCLE_INDEX = 9;
            const int PATTERN_WAVE_INDEX = 6;
            const int PATTERN_OFF_INDEX = 8;

            Effect_List = new Pattern_Info();
            Effect_List.PatternType = PATTERN_STATIC_INDEX;
            Effect_List.PatternName = "STATIC";
            Sync_But.Add(Effect_List);

            Effect_List = new Pattern_Info();
            Effect_List.PatternType = PATTERN_PULSE_INDEX;
            Effect_List.PatternName = "PULSE";
            Sync_But.Add(Effect_List);

            Effect_List = new Pattern_Info();
            Effect_List.PatternType = PATTERN_FLASH_INDEX;
            Effect_List.PatternName = "FLASH";
            Sync_But.Add(Effect_List);

            Effect_List = new Pattern_Info();
            Effect_List.PatternType = PATTERN_CYCLE_INDEX;
            Effect_List.PatternName = "CYCLE";
            Sync_But.Add(Effect_List);

            Effect_List = new Pattern_Info();
            Effect_List.PatternType = PATTERN_WAVE_INDEX;
            Effect_List.PatternName = "WAVE";
            Sync_But.Add(Effect_List);

            Effect_List = new Pattern_Info();
            Effect_List.PatternType = PATTERN_OFF_INDEX;
            Effect_List.PatternName = "OFF";
            Sync_But.Add(Effect_List);
            Pattern_Obj.Pattern_List_Property = Sync_But;
        }

        /// <summary>
        /// Paints the six preview rectangles for a whole config. ColorCycle and Breath show rainbow
        /// brushes from resources: the horizontal one on the bottom rectangle and the vertical one
        /// on the rest. Every other mode fills all six with LedColor0.
        /// </summary>
        private void ChangeColorAreaRectangle(ICLedConfig newConfig)
        {
            LinearGradientBrush rainbowBrush = null;
            LinearGradientBrush rainbowvBrush = null;
            System.Windows.Media.Color newMediaColor;

            switch (newConfig.EffectMode)
            {
                case ICLightingEffectModes.ColorCycle:
                case ICLightingEffectModes.Breath:
                {
                    rainbowBrush = this.FindResource("Gbt.CPNT.Brushes.Rainbow") as LinearGradientBrush;
                    rainbowvBrush = this.FindResource("Gbt.CPNT.Brushes.Rainbow_V") as LinearGradientBrush;
                    // If either resource is not a LinearGradientBrush, the fills keep their
                    // previous brushes.
                    if (rainbowBrush != null && rainbowvBrush != null)
                    {
                        this.ColorAreaRectangle_bottom.Fill = rainbowBrush;
                        this.ColorAreaRectangle_left.Fill = rainbowvBrush;
                        this.ColorAreaRectangle_right.Fill = rainbowvBrush;
                        this.ColorAreaRectangle_middle1.Fill = rainbowvBrush;
                        this.ColorAreaRectangle_middle_left.Fill = rainbowvBrush;
                        this.ColorAreaRectangle_middle_right.Fill = rainbowvBrush;
                    }
                    break;
                }

                default:
                {
                    // Each rectangle gets its own brush. In OnOff mode LedColor0 is 0 after a
                    // pattern change, so the preview shows whatever colour LedConverter makes of
                    // 0.
                    newMediaColor = LedConverter.ToMediaColor(newConfig.LedColor0);
                    this.ColorAreaRectangle_bottom.Fill = new SolidColorBrush(newMediaColor);
                    this.ColorAreaRectangle_left.Fill = new SolidColorBrush(newMediaColor);
                    this.ColorAreaRectangle_right.Fill = new SolidColorBrush(newMediaColor);
                    this.ColorAreaRectangle_middle1.Fill = new SolidColorBrush(newMediaColor);
                    this.ColorAreaRectangle_middle_left.Fill = new SolidColorBrush(newMediaColor);
                    this.ColorAreaRectangle_middle_right.Fill = new SolidColorBrush(newMediaColor);
                    break;
                }
            }
        }

        /// <summary>
        /// Fills the preview with a single colour whatever the mode. The colour handler calls it
        /// only for modes that show a solid colour.
        /// </summary>
        private void ChangeColorAreaRectangle(System.Windows.Media.Color newMediaColor)
        {
            this.ColorAreaRectangle_bottom.Fill = new SolidColorBrush(newMediaColor);
            this.ColorAreaRectangle_left.Fill = new SolidColorBrush(newMediaColor);
            this.ColorAreaRectangle_right.Fill = new SolidColorBrush(newMediaColor);
            this.ColorAreaRectangle_middle1.Fill = new SolidColorBrush(newMediaColor);
            this.ColorAreaRectangle_middle_left.Fill = new SolidColorBrush(newMediaColor);
            this.ColorAreaRectangle_middle_right.Fill = new SolidColorBrush(newMediaColor);
        }
        private void HandleOnDeviceInfoPropertyChanged(ICLedOverallDetail args)
        {
            // Effect buttons are built only for the Support_ALL mode.
            if (args.SupportMode == ICLightingSupportMode.Support_ALL)
            {
                Create_Sync_Pattern_But_Common_Effect();
            }
        }
        /// <summary>
        /// Pushes a newly assigned config into the controls and the hardware.
        /// </summary>
        private void HandleOnConfigurationPropertyChanged(ICLedConfig args)
        {
            UiPatterns UI_Pattern = UiPatterns.Type_Default;
            Color colorResult = default(Color);
            bool bEnabled = false;

            if (args == null)
            {
                return;
            }

            m_loger.Info("HandleOnConfigurationPropertyChanged is enter");

            // The handlers are detached first so that setting the pattern, sliders and colour
            // below does not fire the edit handlers, which would each write to the device and save
            // the profile. Each detach removes one of the XAML subscriptions and the matching
            // attach restores it, so these calls must stay paired or handlers pile up.
            EnableEventHandler4ucColorPicker(bEnabled);
            EnableEventHandler4Pattern_ButUserControl(bEnabled);
            EnableEventHandler4BrightnessAndSpeed(bEnabled);

            // Maps the effect mode to the UI pattern index of the button to select.
            UI_Pattern = PatternConverter.ToGenUiPattern((UleLightingEffectModes)args.EffectMode);
            this.Pattern_Obj.Set_But_Selected((int)UI_Pattern);
            this.B_Args.Value = args.BrightnessLv;
            this.S_Args.Value = args.SpeedLv;
            this.ChangeColorAreaRectangle(args);
            colorResult = LedConverter.ToMediaColor(args.LedColor0);
            this.Color_Area_Control.SetColor(colorResult);

            bEnabled = true;
            EnableEventHandler4ucColorPicker(bEnabled);
            EnableEventHandler4Pattern_ButUserControl(bEnabled);
            EnableEventHandler4BrightnessAndSpeed(bEnabled);

            // One hardware write after all controls are set, for the active device. A null config
            // cannot reach here because of the check above.
            Win32UpdateRgbControl(Configuration);
        }

        /// <summary>
        /// On first display, reloads the selected group and applies the entry for the active
        /// device. It also shows that device's outline, repaints the preview, writes the group
        /// entry back, and enables the colour picker and speed slider for the effect mode.
        /// </summary>
        private void UsbMiscPanel_Loaded(object sender, RoutedEventArgs e)
        {
            m_loger.Info("UsbMiscPanel_Loaded is enter");
            int iActionIndex = 0;
            ICLedConfig newConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = new List<ICLedConfig4MutliDev>();
            if (m_devMgmnt == null)
            {
                Create_Sync_Pattern_But_Common_Effect();
                return;
            }

            // No device had a profile entry (or none was found), so there are no settings to show.
            if (Configuration == null)
            {
                return;
            }

            // ActionIndex is still whatever was last set, for example by SyncUI, so this may not
            // be device 0.
            this.RetrieveProfileConfig(ProfileGroupSelection, ref pCurrentConfigs);

            iActionIndex = m_activeDevices.ActionIndex;
            foreach (ICLedConfig4MutliDev item in pCurrentConfigs)
            {
                if (m_activeDevices.lstUsbDevices[iActionIndex].uleMiscDeviceVendor == ConvertUsbDeviceNametoVendor("" + item.DeviceName))
                {
                    newConfig = item.LedConfigs;
                    break;
                }
            }

            if (Configuration != null && newConfig != null)
            {
                // Cloned here at assignment, so Configuration is never the object held in the list
                // just read.
                Configuration = (ICLedConfig)newConfig.Clone();
            }

            // Queued so the outline is switched after the current UI work has finished.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                SetColorAreaRectangle(iActionIndex);
            }));

            this.ChangeColorAreaRectangle(Configuration);
            this.UpdateDescription4ProfileIndexTable(ProfileGroupSelection);

            this.EnableUI4ColorPicker(Configuration.EffectMode);
            this.EnableUI4BrightnessAndSpeed(Configuration.EffectMode);
        }

        /// <summary>
        /// Reloads the selected group and reapplies the active device's entry, so the device gets
        /// its colours again after the system resumes. Returns false without changes when no group
        /// is selected or the read fails.
        /// </summary>
        private bool SetupMiscSettingsByPowerResume()
        {
            int iActionIndex = 0;
            bool bResult = false;
            ICLedConfig newConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = null;

            // No device had a profile entry, so there are no settings to reapply.
            if (Configuration == null)
            {
                return bResult;
            }

            bResult = this.RetrieveProfileConfig(ProfileGroupSelection, ref pCurrentConfigs);
            if (!bResult)
            {
                return bResult;
            }

            iActionIndex = m_activeDevices.ActionIndex;
            foreach (ICLedConfig4MutliDev item in pCurrentConfigs)
            {
                if (m_activeDevices.lstUsbDevices[iActionIndex].uleMiscDeviceVendor == ConvertUsbDeviceNametoVendor("" + item.DeviceName))
                {
                    newConfig = (ICLedConfig)item.LedConfigs.Clone();
                    break;
                }
            }

            if (Configuration != null && newConfig != null)
            {
                // Assigning a clone raises the configuration callback, which sends the effect to
                // the hardware again.
                Configuration = (ICLedConfig)newConfig.Clone();
            }

            this.ChangeColorAreaRectangle(Configuration);
            this.UpdateDescription4ProfileIndexTable(ProfileGroupSelection);

            return bResult;
        }

        /// <summary>
        /// Each call creates its own timer on the UI dispatcher, so the tick handler runs on the UI
        /// thread. Two resumes in quick succession lead to two reapplies.
        /// </summary>
        private void StartPowerResumeTimer(TimeSpan newInterval)
        {
            DispatcherTimer powerEventTimer = null;
            powerEventTimer = new DispatcherTimer();
            powerEventTimer.Tick += PowerModeResumeTimer_Tick;
            powerEventTimer.Interval = newInterval;
            powerEventTimer.Start();
        }

        private void PowerModeResumeTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer pSender = null;

            pSender = sender as DispatcherTimer;
            if (pSender == null)
            {
                return;
            }

            // Stopped before the settings are applied, so each timer fires only once.
            pSender.Stop();
            SetupMiscSettingsByPowerResume();
        }

        private void EnableUI4ColorPicker(ICLightingEffectModes mode)
        {
            // Static, Pulsing, Flash and DoubleFlash use the user's colour, so the picker is
            // enabled at 0.9 opacity. Every other mode dims it to 0.5 and disables it.
            if (mode == ICLightingEffectModes.Static || mode == ICLightingEffectModes.Pulsing || mode == ICLightingEffectModes.Flash || mode == ICLightingEffectModes.DoubleFlash)
            {
                this.Color_Area_Control.Opacity = 0.9;
                this.Color_Area_Control.IsEnabled = true;
            }
            else
            {
                this.Color_Area_Control.Opacity = 0.5;
                this.Color_Area_Control.IsEnabled = false;
            }
        }
        private void EnableEventHandler4ucColorPicker(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                // Removing a newly created delegate works because delegates with the same target
                // and method compare equal, so -= removes an earlier subscription of this handler.
                this.Color_Area_Control.OnColorChange += new ColorChangeEventHandler(this.UserControl1_OnColorChange);
            }
            else
            {
                this.Color_Area_Control.OnColorChange -= new ColorChangeEventHandler(this.UserControl1_OnColorChange);
            }
        }
        private void UserControl1_OnColorChange(object sender, ColorEvent e)
        {
            // Stores the picked colour and writes it to the device and the profile. It does
            // nothing when Configuration is null or the device type is unsupported.
            uint uiPickColor = e.Color_Value;
            System.Windows.Media.Color newMediaColor;

            if (Configuration == null || m_devMgmnt.IsSupported == false)
            {
                return;
            }

            // Changed in place, so the configuration callback does not run and the steps below
            // must do its work.
            Configuration.LedColor0 = uiPickColor;
            newMediaColor = LedConverter.ToMediaColor(uiPickColor);

            // Only modes that show a solid colour repaint the preview. In ColorCycle, for example,
            // the colour is stored and sent, but the rainbow stays.
            if (Configuration.EffectMode == ICLightingEffectModes.Static
                || Configuration.EffectMode == ICLightingEffectModes.Pulsing
                || Configuration.EffectMode == ICLightingEffectModes.DoubleFlash
                || Configuration.EffectMode == ICLightingEffectModes.Flash
                || Configuration.EffectMode == ICLightingEffectModes.OnOff)
            {
                ChangeColorAreaRectangle(newMediaColor);
            }

            Win32UpdateRgbControl(Configuration);
            UpdateProfile(Configuration);
        }
        private void EnableEventHandler4Pattern_ButUserControl(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                this.Pattern_Obj.OnRGBPatternChange += new PatternChangeEventHandler(this.UserControl1_OnPatternChange);
            }
            else
            {
                this.Pattern_Obj.OnRGBPatternChange -= new PatternChangeEventHandler(this.UserControl1_OnPatternChange);
            }
        }
        /// <summary>
        /// Turns the chosen button into an effect mode, updates the enabled controls, fixes up the
        /// colours, then repaints, writes to the device and saves.
        /// </summary>
        private void UserControl1_OnPatternChange(object sender, PatternEvent e)
        {
            int iUisPattern = e.Pattern_Type;
            ICLightingEffectModes patternMode = ICLightingEffectModes.Unknown;

            if (Configuration == null)
            {
                return;
            }

            patternMode = (ICLightingEffectModes)PatternConverter.ToLibLedMode(iUisPattern);
            EnableUI4ColorPicker(patternMode);
            EnableUI4BrightnessAndSpeed(patternMode);

            Configuration.EffectMode = patternMode;

            // OnOff keeps the colour in LedColor1 and sets LedColor0 to 0. Leaving OnOff brings
            // the colour back when LedColor0 is 0 or 0xff000000. Worked example: LedColor0
            // 0x00FF00 and OnOff chosen gives LedColor1 0x00FF00 and LedColor0 0. Choosing Static
            // next gives LedColor0 0x00FF00 and LedColor1 0.
            if (patternMode == ICLightingEffectModes.OnOff)
            {
                if (Configuration.LedColor0 != 0)
                {
                    Configuration.LedColor1 = Configuration.LedColor0;
                }
                Configuration.LedColor0 = 0;
            }
            else
            {
                if (Configuration.LedColor0 == 0 || Configuration.LedColor0 == 0xff000000)
                {
                    if (Configuration.LedColor1 != 0)
                    {
                        Configuration.LedColor0 = Configuration.LedColor1;
                    }
                }
                Configuration.LedColor1 = 0;
            }

            ChangeColorAreaRectangle(Configuration);
            Win32UpdateRgbControl(Configuration);
            UpdateProfile(Configuration);
        }
        private void EnableUI4BrightnessAndSpeed(ICLightingEffectModes mode)
        {
            // Static and OnOff hide the speed slider; every other mode shows it at 0.9 opacity.
            if (mode == ICLightingEffectModes.Static || mode == ICLightingEffectModes.OnOff)
            {
                this.S_Args.IsEnabled = false;
                this.S_Args.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.S_Args.IsEnabled = true;
                this.S_Args.Visibility = System.Windows.Visibility.Visible;
                this.S_Args.Opacity = 0.9;
            }

            // The brightness slider is hidden and disabled in every mode, so brightness only
            // changes through profiles, imports and sync.
            this.B_Args.IsEnabled = false;
            this.B_Args.Visibility = System.Windows.Visibility.Hidden;
        }
        private void EnableEventHandler4BrightnessAndSpeed(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                // Called in pairs by HandleOnConfigurationPropertyChanged, so each detach is
                // followed by one attach and the handler count stays the same.
                this.B_Args.ValueChanged += new RoutedPropertyChangedEventHandler<double>(B_Args_ValueChanged);
                this.S_Args.ValueChanged += new RoutedPropertyChangedEventHandler<double>(S_Args_ValueChanged);
            }
            else
            {
                this.B_Args.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(B_Args_ValueChanged);
                this.S_Args.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(S_Args_ValueChanged);
            }
        }
        private void B_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double pBrightnessData = 0;

            // Only events raised by a Pattern_Args slider are handled.
            if (!(sender is Pattern_Args))
            {
                return;
            }

            pBrightnessData = e.NewValue;

            if (this.Configuration != null)
            {
                // The slider value is truncated toward zero (3.7 becomes 3). The field is changed
                // in place, so the device write and the profile save follow here.
                Configuration.BrightnessLv = (int)pBrightnessData;
                Win32UpdateRgbControl(Configuration);
                UpdateProfile(Configuration);
            }
        }

        private void S_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double pSpeedData = 0;

            if (!(sender is Pattern_Args))
            {
                return;
            }

            pSpeedData = e.NewValue;

            if (this.Configuration != null)
            {
                // Same path as brightness: the value is truncated, changed in place, written to
                // the device and saved.
                Configuration.SpeedLv = (int)pSpeedData;
                Win32UpdateRgbControl(Configuration);
                UpdateProfile(Configuration);
            }
        }

        /// <summary>
        /// Sends one config to the active device. A null config throws, which the configuration
        /// callback catches. The unsigned colour is cast to int without a range check, so values
        /// above 0x7FFFFFFF pass as negative numbers with the same bits. Nothing is sent while the
        /// device type is unsupported.
        /// </summary>
        private void Win32UpdateRgbControl(ICLedConfig sourceArgs)
        {
            if (sourceArgs == null)
            {
                throw new ArgumentException();
            }

            if (m_devMgmnt.IsSupported)
            {
                m_devMgmnt.MiscENESingleDeviceLedEffect(m_activeDevices.ActionIndex
                                                          , (int)sourceArgs.EffectMode
                                                          , (int)sourceArgs.LedColor0
                                                          , sourceArgs.SpeedLv
                                                          , sourceArgs.BrightnessLv
                                                          , true
                                                          , true);
            }
        }
        /// <summary>
        /// Sends one colour as a Static effect, with speed and brightness 0, to each device flagged
        /// by SyncDevice, addressed by its discovery index.
        /// </summary>
        private void Win32UpdateRgbControl(uint newColor)
        {
            if (m_devMgmnt.IsSupported)
            {
                foreach (UsbDevice item in m_activeDevices.lstUsbDevices)
                {
                    if (item.bSyncFlag)
                    {
                        m_devMgmnt.MiscENESingleDeviceLedEffect(item.index
                                                                , (int)ICLightingEffectModes.Static
                                                                , (int)newColor
                                                                , 0
                                                                , 0
                                                                , true
                                                                , true);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a fixed device detail: a fixed vendor, USB type, Support_ALL mode and a LED count
        /// list holding a single 0. The result is null when there is no manager or the device type
        /// is unsupported.
        /// </summary>
        private void RetrieveEneInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
        {
            destinationInfo = null;
            if (m_devMgmnt == null || !m_devMgmnt.IsSupported)
            {
                return;
            }

            destinationInfo = new ICLedOverallDetail();
            destinationInfo.Vendor = ICLedDeviceVendors.ENE;
            destinationInfo.DeviceType = ICLedDeviceTypes.USB;
            destinationInfo.SupportMode = ICLightingSupportMode.Support_ALL;
            destinationInfo.MemoryInfo.LedCount = new List<int>() { 0 };
        }
        /// <summary>
        /// Shows only the outline rectangles that fit the device's vendor. All six are hidden
        /// first, and each vendor case then shows its own subset: one middle strip, the middle
        /// pair, bottom with both sides, or both sides. Vendors without a case, including UNKNOWN,
        /// leave every rectangle hidden. Hidden keeps the layout space.
        /// </summary>
        private void SetColorAreaRectangle(int iActionIndex)
        {
            UleMiscDeviceVendor MiscVendor = UleMiscDeviceVendor.UNKNOWN;
            // Indexes the device list directly, so iActionIndex must be within the list.
            MiscVendor = m_activeDevices.lstUsbDevices[iActionIndex].uleMiscDeviceVendor;
            this.ColorAreaRectangle_bottom.Visibility = System.Windows.Visibility.Hidden;
            this.ColorAreaRectangle_left.Visibility = System.Windows.Visibility.Hidden;
            this.ColorAreaRectangle_right.Visibility = System.Windows.Visibility.Hidden;
            this.ColorAreaRectangle_middle1.Visibility = System.Windows.Visibility.Hidden;
            this.ColorAreaRectangle_middle_left.Visibility = System.Windows.Visibility.Hidden;
            this.ColorAreaRectangle_middle_right.Visibility = System.Windows.Visibility.Hidden;

            switch (MiscVendor)
            {
                case UleMiscDeviceVendor.FLEXMIX:
                    this.ColorAreaRectangle_middle1.Visibility = System.Windows.Visibility.Visible;
                    break;
                case UleMiscDeviceVendor.JMICRON:
                    this.ColorAreaRectangle_middle_left.Visibility = System.Windows.Visibility.Visible;
                    this.ColorAreaRectangle_middle_right.Visibility = System.Windows.Visibility.Visible;
                    break;
                case UleMiscDeviceVendor.DATABYTE:
                    this.ColorAreaRectangle_bottom.Visibility = System.Windows.Visibility.Visible;
                    this.ColorAreaRectangle_left.Visibility = System.Windows.Visibility.Visible;
                    this.ColorAreaRectangle_right.Visibility = System.Windows.Visibility.Visible;
                    break;
                case UleMiscDeviceVendor.SURE_FIRE_OC_TIMER:
                    this.ColorAreaRectangle_middle1.Visibility = System.Windows.Visibility.Visible;
                    break;
                case UleMiscDeviceVendor.WD_P40:
                    this.ColorAreaRectangle_left.Visibility = System.Windows.Visibility.Visible;
                    this.ColorAreaRectangle_right.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
        private UleMiscDeviceVendor ConvertUsbDeviceNametoVendor(string szDevName)
        {
            UleMiscDeviceVendor UsbMiscVendor = UleMiscDeviceVendor.UNKNOWN;

            // Null, empty or blank names map to UNKNOWN.
            if (string.IsNullOrWhiteSpace(szDevName))
            {
                return UsbMiscVendor;
            }

            // Exact matches that ignore case, the reverse of ConvertVendortoUsbDeviceName, so
            // names that CreateFakeProfile writes map back to the same vendor. Unmatched names
            // give UNKNOWN.
            if (string.Equals(szDevName, "DATABYTE", StringComparison.OrdinalIgnoreCase))
            {
                UsbMiscVendor = UleMiscDeviceVendor.DATABYTE;
            }
            else if (string.Equals(szDevName, "FLEXMIX", StringComparison.OrdinalIgnoreCase))
            {
                UsbMiscVendor = UleMiscDeviceVendor.FLEXMIX;
            }
            else if (string.Equals(szDevName, "JMICRON", StringComparison.OrdinalIgnoreCase))
            {
                UsbMiscVendor = UleMiscDeviceVendor.JMICRON;
            }
            else if (string.Equals(szDevName, "WD_P40", StringComparison.OrdinalIgnoreCase))
            {
                UsbMiscVendor = UleMiscDeviceVendor.WD_P40;
            }
            else if (string.Equals(szDevName, "SureFire", StringComparison.OrdinalIgnoreCase))
            {
                UsbMiscVendor = UleMiscDeviceVendor.SURE_FIRE_OC_TIMER;
            }
            else if (string.Equals(szDevName, "WD_D50", StringComparison.OrdinalIgnoreCase))
            {
                UsbMiscVendor = UleMiscDeviceVendor.WD_D50;
            }
            else if (string.Equals(szDevName, "WD_AN1500", StringComparison.OrdinalIgnoreCase))
            {
                UsbMiscVendor = UleMiscDeviceVendor.WD_AN1500;
            }
            else if (string.Equals(szDevName, "EC_MousePad", StringComparison.OrdinalIgnoreCase))
            {
                UsbMiscVendor = UleMiscDeviceVendor.EC_MOUSEPAD;
            }

            return UsbMiscVendor;
        }

        private string ConvertVendortoUsbDeviceName(UleMiscDeviceVendor vendor)
        {
            string szDevName = string.Empty;

            // Vendors without a name give an empty string, which CreateFakeProfile skips.
            switch (vendor)
            {
                case UleMiscDeviceVendor.DATABYTE:
                    szDevName = "DATABYTE";
                    break;
                case UleMiscDeviceVendor.FLEXMIX:
                    szDevName = "FLEXMIX";
                    break;
                case UleMiscDeviceVendor.JMICRON:
                    szDevName = "JMICRON";
                    break;
                case UleMiscDeviceVendor.WD_P40:
                    szDevName = "WD_P40";
                    break;
                case UleMiscDeviceVendor.SURE_FIRE_OC_TIMER:
                    szDevName = "SureFire";
                    break;
                case UleMiscDeviceVendor.WD_D50:
                    szDevName = "WD_D50";
                    break;
                case UleMiscDeviceVendor.WD_AN1500:
                    szDevName = "WD_AN1500";
                    break;
                case UleMiscDeviceVendor.EC_MOUSEPAD:
                    szDevName = "EC_MousePad";
                    break;
                default:
                    break;
            }

            return szDevName;
        }
        /// <summary>
        /// Saves a config as the active device's entry in the selected group. The group is read
        /// again and the whole list written back with Add. If no entry matches, the list is written
        /// back unchanged.
        /// </summary>
        private void UpdateProfile(ICLedConfig config)
        {
            int iActionIndex;
            ICFileInfoIndex newFileInfoIndex = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = new List<ICLedConfig4MutliDev>();

            iActionIndex = m_activeDevices.ActionIndex;
            m_loger.Info("UpdateProfile is enter");
            this.RetrieveProfileConfig(ProfileGroupSelection, ref pCurrentConfigs);
            foreach (var item in pCurrentConfigs)
            {
                if(m_activeDevices.lstUsbDevices[iActionIndex].uleMiscDeviceVendor == ConvertUsbDeviceNametoVendor(""+item.DeviceName))
                {
                    // A clone is stored, so later in-place edits of Configuration don't change the
                    // saved list before the next save.
                    item.LedConfigs = (ICLedConfig)config.Clone();
                    break;
                }
            }
            newFileInfoIndex = ProfileGroupSelection;
            this.UpdateProfileIndexTable(newFileInfoIndex, pCurrentConfigs);
        }

        /// <summary>
        /// Merges group index entries into the combo box and selects one. An empty input changes
        /// nothing.
        /// </summary>
        public void RefreshProfileInfos(List<ICFileInfoIndex> newUserConfiguration)
        {
            int iSelectedIndex = 0;
            int iNewIndex = 0;
            int iDestIndex = 0;

            if (newUserConfiguration.Count == 0)
            {
                return;
            }

            if (this.UcProfileComboBox.Configurations.Count > 0)
            {
                foreach (ICFileInfoIndex item in newUserConfiguration)
                {
                    // Existing groups, found by primary key, get their fields updated in place so
                    // the combo-box items stay the same objects.
                    iNewIndex = ICFileInfoIndex.IndexOfPrimaryKey(
                                  this.UcProfileComboBox.Configurations
                                , item);

                    if (iNewIndex >= 0)
                    {
                        this.UcProfileComboBox.Configurations[iNewIndex].KeyIndex = item.KeyIndex;
                        this.UcProfileComboBox.Configurations[iNewIndex].APPIndex = item.APPIndex;
                        this.UcProfileComboBox.Configurations[iNewIndex].Description = item.Description;
                        this.UcProfileComboBox.Configurations[iNewIndex].CreatedTime = item.CreatedTime;
                        this.UcProfileComboBox.Configurations[iNewIndex].IsSelected = item.IsSelected;
                    }
                    else
                    {
                        // A new group goes in before the last item. With three items, it is
                        // inserted at index 2 and the former last item moves to index 3.
                        iDestIndex = this.UcProfileComboBox.Configurations.Count - 1;
                        this.UcProfileComboBox.Configurations.Insert(
                                      iDestIndex
                                    , (ICFileInfoIndex)item.Clone());
                    }
                }
            }
            else
            {
                // With an empty combo box, clones are appended in input order.
                foreach (ICFileInfoIndex item in newUserConfiguration)
                {
                    this.UcProfileComboBox.Configurations.Add(
                                      (ICFileInfoIndex)item.Clone());
                }
            }

            // Selects the group flagged as selected in the input, or index 0 when none is flagged.
            iSelectedIndex = ICFileInfoIndex.IndexOfSelection(newUserConfiguration);
            if (iSelectedIndex < 0)
            {
                iSelectedIndex = 0;
            }

            this.UcProfileComboBox.SelectedIndex = iSelectedIndex;
            // Once enabled, the add button stays enabled here; it is turned on only when the combo
            // box has at least one item.
            if (!this.UcProfileComboBox.IsEnabledAddButton)
            {
                this.UcProfileComboBox.IsEnabledAddButton
                              = this.UcProfileComboBox.Configurations.Count > 0;
            }
        }

        private void UcProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProfileComboBox pSender = null;
            int iSelectedIndex = 0;
            ICLedConfig newConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfig = null;

            pSender = sender as ProfileComboBox;
            if (pSender == null)
            {
                return;
            }

            m_loger.Info("UcProfileComboBox_SelectionChanged is enter.");

            if (Configuration == null)
            {
                return;
            }

            pCurrentConfig = new List<ICLedConfig4MutliDev>();
            // The first selection has no removed items. If the combo box index differs from the
            // added item's position, the index is corrected and the method returns; that
            // assignment raises this event again.
            if (e.RemovedItems.Count == 0 && e.AddedItems.Count > 0)
            {
                m_loger.Info("Loading for the first time, the e.RemovedItems.Count is empty");
                iSelectedIndex = pSender.Configurations.IndexOf(e.AddedItems[0] as ICFileInfoIndex);
                if (UcProfileComboBox.SelectedIndex != iSelectedIndex)
                {
                    UcProfileComboBox.SelectedIndex = iSelectedIndex;
                    return;
                }
            }
            else
            {
                // For later selections, the new group is read, the active device's entry becomes
                // Configuration, the preview is repainted and the group's entry written back.
                this.RetrieveProfileConfig(ProfileGroupSelection, ref pCurrentConfig);
                foreach (ICLedConfig4MutliDev item in pCurrentConfig ?? new List<ICLedConfig4MutliDev>())
                {
                    if (m_activeDevices.lstUsbDevices[m_activeDevices.ActionIndex].uleMiscDeviceVendor == ConvertUsbDeviceNametoVendor("" + item.DeviceName))
                    {
                        newConfig = item.LedConfigs;
                        break;
                    }
                }
                if (Configuration != null && newConfig != null && pCurrentConfig != null)
                {
                    Configuration = (ICLedConfig)newConfig.Clone();
                }
                this.ChangeColorAreaRectangle(Configuration);
                this.UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
            }
        }

        private void UcProfileComboBox_ExportButtonClick(object sender, ProfileExportButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            try
            {
                // Exports only the active device's config as XML at the chosen path. Errors are
                // logged and not rethrown.
                ICXmlGenerater.SerializeObjectToXML(
                              Configuration
                            , e.NewFilePath);
            }
            catch (Exception ex)
            {
                m_loger.Info(ex);
            }
        }
        private void UcProfileComboBox_ImportButtonClick(object sender, ProfileImportButtonClickRoutedEventArgs e)
        {
            ICLedConfig deserObj = null;

            if (!(sender is ProfileComboBox))
            {
                return;
            }

            try
            {
                // The assignment raises the configuration callback, which updates controls and
                // hardware; the imported config is then saved into the active device's entry. If
                // reading fails, Configuration keeps its value and the error is logged.
                deserObj = ICXmlGenerater.SerializeObjectFromXML<ICLedConfig>(e.NewFilePath);
                Configuration = deserObj;
                UpdateProfile(Configuration);
            }
            catch (Exception ex)
            {
                m_loger.Info(ex);
            }
        }
        private void UcProfileComboBox_EditButtonClick(object sender, ProfileEditButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            if (e.NewItem == null)
            {
                return;
            }

            // Writes the edited group entry, such as a new description, to the store and marks the
            // event handled.
            this.UpdateDescription4ProfileIndexTable(e.NewItem);
            e.Handled = true;
        }
        private void UcProfileComboBox_AddButtonClick(object sender, ProfileAddButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            if ((e.SourceItem == null) || (e.DestinationItem == null))
            {
                return;
            }

            // Copies the source group's stored data to the destination through the store. The
            // result is only logged; the event is marked handled either way.
            if (this.CopyProfileIndexTable(e.SourceItem, e.DestinationItem))
            {
                m_loger.Info("copy profile group is successful");
            }
            else
            {
                m_loger.Info("copy profile group is failed");
            }
            e.Handled = true;
        }
        private void UcProfileComboBox_RemoveButtonClick(object sender, ProfileRemoveButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            if (e.CurrentItem == null)
            {
                return;
            }

            // Needs at least one group to remove.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            // Removes each group, then marks the remaining current item as selected and writes it;
            // only that write's result is logged.
            if (this.RemoveProfileIndexTable(e.CurrentItem, e.RemovedItems))
            {
                m_loger.Info("remove profile group is successful");
            }
            else
            {
                m_loger.Info("remove profile group is failed");
            }
            e.Handled = true;
        }

        private void InitProfileIndexTable()
        {
            // The manager is created once; later calls keep the existing one.
            if (m_profileManager != null)
            {
                return;
            }

            m_profileManager = new ICFunctionPreference<ICLedConfig4MutliDev>(
                                       ICAPPTypes.FusionRGB);
        }
        private void RetrieveProfileIndexTable(ref List<ICFileInfoIndex> pUserConfiguration)
        {
            if (pUserConfiguration == null)
            {
                return;
            }

            // Cleared before reading, so calling this twice with the same list, as
            // GetUsbMiscProfile does after generating a group, does not duplicate entries.
            if (pUserConfiguration.Count > 0)
            {
                pUserConfiguration.Clear();
            }

            if (m_profileManager == null)
            {
                return;
            }

            m_profileManager.Read(ref pUserConfiguration);
        }
        private bool UpdateProfileIndexTable(ICFileInfoIndex newFileInfoIndex, List<ICLedConfig4MutliDev> newConfig)
        {
            bool bResult = false;

            if (newConfig == null)
            {
                return bResult;
            }

            if (m_profileManager == null)
            {
                return bResult;
            }

            // Add stores the group entry together with its full device list. It is used both for
            // new groups and for rewriting existing ones.
            bResult = m_profileManager.Add(
                                newFileInfoIndex
                              , newConfig);

            return bResult;
        }
        private bool RemoveProfileIndexTable(ICFileInfoIndex currentItem, IList<ICFileInfoIndex> removeItems)
        {
            bool bResult = false;

            if (currentItem == null || removeItems == null || removeItems.Count == 0)
            {
                return bResult;
            }

            if (m_profileManager == null)
            {
                return bResult;
            }

            // Each removal result is ignored; the return value reflects only the final
            // UpdateGroup.
            foreach (ICFileInfoIndex item in removeItems)
            {
                m_profileManager.RemoveGroup(item);
            }

            currentItem.IsSelected = true;
            bResult = m_profileManager.UpdateGroup(currentItem);

            return bResult;
        }
        private bool UpdateDescription4ProfileIndexTable(ICFileInfoIndex targetItem)
        {
            bool bResult = false;

            if (targetItem == null)
            {
                return bResult;
            }

            // Writes the group's index fields, such as description and selection flag, back to the
            // store.
            bResult = m_profileManager.UpdateGroup(targetItem);
            return bResult;
        }
        private bool CopyProfileIndexTable(ICFileInfoIndex sourceItem, ICFileInfoIndex destinationItem)
        {
            bool bResult = false;

            if (sourceItem == null || destinationItem == null)
            {
                return bResult;
            }

            if (m_profileManager == null)
            {
                return bResult;
            }

            // The store copies the group data; both items must be non-null and the manager must
            // exist.
            bResult = m_profileManager.CopyGroup(
                                sourceItem
                              , destinationItem);

            return bResult;
        }
        private bool RetrieveProfileConfig(ICFileInfoIndex sourceItem, ref List<ICLedConfig4MutliDev> pCurrentConfig)
        {
            bool bResult = false;
            // The caller's list is always replaced. Callers get null when the item or manager is
            // missing; otherwise they get a new list filled by the store, which may be empty after
            // a failed read.
            pCurrentConfig = null;

            if (sourceItem == null)
            {
                return bResult;
            }

            if (m_profileManager == null)
            {
                return bResult;
            }

            pCurrentConfig = new List<ICLedConfig4MutliDev>();
            bResult = m_profileManager.ReadProfile(
                                sourceItem
                                , ref pCurrentConfig);

            return bResult;
        }
        #endregion

        #region dependency  property changed

        private static void OnDeviceInfoPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UsbMiscPanel me = null;
            ICLedOverallDetail newInfo = null;

            me = obj as UsbMiscPanel;
            if (me == null)
            {
                return;
            }

            // Any exception from the handler is swallowed, so setting DeviceInfo never throws to
            // the caller.
            try
            {
                newInfo = (ICLedOverallDetail)args.NewValue;
                me.HandleOnDeviceInfoPropertyChanged(newInfo);
            }
            catch (Exception)
            {
            }
        }
        private static void OnConfigurationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UsbMiscPanel me = null;
            ICLedConfig newConfig = null;

            me = obj as UsbMiscPanel;
            if (me == null)
            {
                return;
            }

            // Exceptions are logged and swallowed here, including the ArgumentException from
            // Win32UpdateRgbControl, so assigning Configuration never throws to the caller.
            try
            {
                newConfig = (ICLedConfig)args.NewValue;
                me.HandleOnConfigurationPropertyChanged(newConfig);
            }
            catch (Exception ex)
            {
                me.m_loger.Info(ex);
            }
        }
        #endregion

    }
}
