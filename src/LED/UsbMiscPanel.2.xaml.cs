/*
 * A WPF panel that drives the lighting of detected USB peripheral devices and keeps their settings
 * in saved profile groups. On construction it asks the device manager for the active devices,
 * loads or creates the selected profile group, and takes the first device with a matching entry as
 * the shown Configuration. Assigning Configuration, through its property-changed callback,
 * refreshes the pattern buttons, sliders, colour picker and preview rectangles, then writes the
 * effect to the device at ActionIndex. User edits change Configuration in place, then write to the
 * device and save the selected group. Host calls such as SyncUI, SyncDevice, SyncRGB and
 * power-resume messages reload settings or push them from outside.
 */
using GBT_Comm_Fun;
using Gigabyte.IC.Data.LED.Memory;
using Gigabyte.ULightingEffects.Devices;
using Gigabyte.IC.Data.LED;
using Gigabyte.IC.Profile;
using MB.CPNT.Internal.Languages;
using MB.CPNT.Internal.Utilities;
using NLog;
using Pattern_But_Usercontrol;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MB.CPNT.Internal.LED
{
    /// <summary>
    /// Interaction logic for UsbMiscPanel.xaml
    /// </summary>
    public partial class UsbMiscPanel : UserControl,
                                            IGBT_Usercontrol_Interface,
                                            IDisposable
    {
        #region  Dependency property
        /// <summary>
        /// DeviceInfo changes go to OnDeviceInfoPropertyChanged, which may rebuild the pattern
        /// buttons. The default instance is created once at registration and is shared by every
        /// panel until DeviceInfo is set.
        /// </summary>
        public static readonly DependencyProperty DeviceInfoProperty =
            DependencyProperty.Register("DeviceInfo", typeof(ICLedOverallDetail), typeof(UsbMiscPanel),
                new PropertyMetadata(new ICLedOverallDetail(), OnDeviceInfoPropertyChanged));
        /// <summary>
        /// Each newly assigned Configuration object goes through OnConfigurationPropertyChanged,
        /// which repaints the controls and writes to the device. Changing a field of the current
        /// object never raises it, so the edit handlers call the device write and the profile save
        /// themselves.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty =
            DependencyProperty.Register("Configuration", typeof(ICLedConfig), typeof(UsbMiscPanel),
                new PropertyMetadata(new ICLedConfig(), OnConfigurationPropertyChanged));
        /// <summary>
        /// UICulture compares the mapped locale name with this value and loads a language file only
        /// when they differ, so a request that maps to the starting value loads nothing.
        /// </summary>
        public static readonly DependencyProperty LocaleNameProperty =
            DependencyProperty.Register("LocaleName", typeof(string), typeof(UsbMiscPanel),
                new PropertyMetadata("en-US"));
        /// <summary>
        /// Holds the capability descriptors that the constructor builds from the number of detected
        /// devices.
        /// </summary>
        public static readonly DependencyProperty lstEventArgsProperty =
            DependencyProperty.Register("lstEventArgs", typeof(List<Device_Capability_Desp>),
                typeof(UsbMiscPanel), new PropertyMetadata(new List<Device_Capability_Desp> { }));
        #endregion

        #region  Property
        /// <summary>
        /// Created in InitUsbMisceObjects. Its IsSupported flag gates the device writes, and its
        /// ActiveDeviceArray supplies the device list.
        /// </summary>
        private PeripheralDeviceManagement m_devMgmnt;
        /// <summary>
        /// Reads and writes profile groups for the LED application type and is created once by
        /// InitProfileIndexTable. RetrieveProfileConfig, UpdateProfileIndexTable,
        /// CopyProfileIndexTable and RemoveProfileIndexTable return false while it is null.
        /// </summary>
        private ICFunctionPreference<ICLedConfig4MutliDev> m_profileManager = null;
        /// <summary>
        /// Backing list for the pattern buttons. It is cleared and refilled on each rebuild, so the
        /// pattern control keeps the same collection object.
        /// </summary>
        private ObservableCollection<Pattern_Info> Sync_But = null;
        /// <summary>
        /// Created on the first UICulture call and reused afterwards.
        /// </summary>
        private CulturesHelper m_culturesHelper = null;
        private Logger m_loger = null;
        public ICLedOverallDetail DeviceInfo
        {
            get => (ICLedOverallDetail)GetValue(DeviceInfoProperty);
            set => SetValue(DeviceInfoProperty, value);
        }
        private ICLedConfig Configuration
        {
            get => (ICLedConfig)GetValue(ConfigurationProperty);
            set => SetValue(ConfigurationProperty, value);
        }
        /// <summary>
        /// Index entry of the group selected in the combo box, or null when SelectedIndex is
        /// negative, for example -1 with nothing selected. RetrieveProfileConfig returns false and
        /// a null list for a null entry.
        /// </summary>
        public ICFileInfoIndex ProfileGroupSelection
        {
            get
            {
                int selectedIndex = 0;
                selectedIndex = UcProfileComboBox.SelectedIndex;
                if (selectedIndex < 0)
                {
                    return null;
                }

                return UcProfileComboBox.Configurations[selectedIndex];
            }
        }
        public string LocaleName
        {
            get => (string)GetValue(LocaleNameProperty);

            private set => SetValue(LocaleNameProperty, value);
        }
        /// <summary>
        /// Set by Dispose(bool); a second Dispose call returns at once.
        /// </summary>
        public bool IsDisposed
        {
            get;
            protected set;
        }
        public event GBT_Capability_Event_delegate device_Plug_Event;
        public event GBT_Capability_Event_delegate UI_Event;
        /// <summary>
        /// Detected devices in ActiveDeviceArray order, each with its list position and a sync
        /// flag, plus ActionIndex. ActionIndex names the device that single-device writes,
        /// per-device profile lookups and profile saves use.
        /// </summary>
        private UsbActiveTypes m_activeDevices;
        public List<Device_Capability_Desp> lstEventArgs
        {
            get => (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty);
            set => SetValue(lstEventArgsProperty, value);
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Skips all device and profile work in the designer. If InitObjects fails, the constructor
        /// stops before building lstEventArgs and before hooking Loaded, so no load-time refresh
        /// takes place.
        /// </summary>
        public UsbMiscPanel()
        {
            List<Device_Capability_Desp> eventArgsList = null;

            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            m_devMgmnt = null;
            m_profileManager = null;
            Sync_But = null;
            m_culturesHelper = null;
            IsDisposed = false;

            m_loger = InternalLogManager.Instance.GetCurrentClassLogger();
            m_loger.Info("UsbMiscPanel is creating.");

            // Must exist before InitObjects, which adds each detected device to its list.
            m_activeDevices = new UsbActiveTypes();

            if (!InitObjects())
            {
                m_loger.Info("Init UsbMiscPanel Objects is failed.");
                return;
            }

            // Each panel fills a list of its own, not the property's shared default.
            eventArgsList = lstEventArgs = new List<Device_Capability_Desp>();
            // Runs after InitObjects, so the count passed in is the number of detected devices.
            UserControlConverter.GenerateRgbUsbEnclosure(m_activeDevices.lstUsbDevices.Count, ref eventArgsList);

            // Hooked only after a successful init. The handler rereads the selected group for the
            // device at ActionIndex.
            this.Loaded += UsbMiscPanel_Loaded;
        }
        #endregion
        #region IGBT_Usercontrol_Interface
        /// <summary>
        /// USB logic.
        /// </summary>
        /// <param name="DevInfo"></param>
        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
            ICLedConfig tmpConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = null;

            // Acts only for the LED control page and for a Device_ID below the detected-device
            // count. The chosen device becomes ActionIndex, so later device writes and profile
            // saves target it.
            if (DevInfo.FunctionPage != Capability_Keys.LedCtrl)
            {
                return;
            }

            if (DevInfo.Device_ID >= m_activeDevices.lstUsbDevices.Count)
            {
                return;
            }

            m_activeDevices.ActionIndex = DevInfo.Device_ID;

            // Loads the selected group's per-device configs. The first entry whose name maps to
            // this device's vendor is copied.
            RetrieveProfileConfig(ProfileGroupSelection, out pCurrentConfigs);

            foreach (var element in pCurrentConfigs)
            {
                if (m_activeDevices.lstUsbDevices[DevInfo.Device_ID].uleMiscDeviceVendor == ConvertUsbDeviceName(element.DeviceName))
                {
                    // Cloned so that the assigned Configuration is not the object held in the
                    // loaded list.
                    tmpConfig = (ICLedConfig)element.LedConfigs.Clone();
                    break;
                }
            }

            m_loger.Info("SyncUI is enter");

            // Assigning a new clone raises the Configuration callback, which repaints the controls
            // and writes the effect to the device. Nothing is assigned while Configuration is null
            // or when no entry matched, so the current settings stay.
            if ((Configuration != null) && (tmpConfig != null))
            {
                Configuration = (ICLedConfig)tmpConfig.Clone();
            }

            // Queued on the application dispatcher, so the rectangle layout for the new device is
            // set after this call returns rather than during it.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                SetColorAreaRectangle(DevInfo.Device_ID);
            }));
        }
        /// <summary>
        /// Marks which detected devices take part in a sync and then, unless it returns early,
        /// reloads the active device's settings from the selected group. Each flag is cleared and
        /// then set for every Misc_Dev entry whose Device_ID falls inside the list. These flags
        /// decide which devices a SyncRGB colour reaches.
        /// </summary>
        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
            int iCounter = 0;
            bool Is_Usb = false;
            ICLedConfig tmpConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = null;

            pCurrentConfigs = new List<ICLedConfig4MutliDev>();

            // Clears every flag first, so devices left out of this call stop receiving SyncRGB
            // colours.
            for (iCounter = 0; iCounter < m_activeDevices.lstUsbDevices.Count; iCounter++)
            {
                m_activeDevices.lstUsbDevices[iCounter].bSyncFlag = false;
            }
            foreach (Device_Sync_Info inf in lsDevInfo)
            {
                Is_Usb = (inf.Device_Category_ID == Category_ID_Enum.Misc_Dev);
                if (Is_Usb)
                {
                    if (inf.Device_ID < m_activeDevices.lstUsbDevices.Count)
                    {
                        m_activeDevices.lstUsbDevices[inf.Device_ID].bSyncFlag = true;
                    }
                }
            }
            // Is_Usb still holds the category test of the last lsDevInfo entry and is cleared if
            // any device is unflagged. The method returns early only when that last entry was a
            // Misc_Dev device and every device is flagged. For example, two devices with entries
            // [Misc 0, Misc 1] return here, while [Misc 0] alone leaves device 1 unflagged and
            // goes on to reload.
            for (iCounter = 0; iCounter < m_activeDevices.lstUsbDevices.Count; iCounter++)
            {
                if (!m_activeDevices.lstUsbDevices[iCounter].bSyncFlag)
                {
                    Is_Usb = false;
                    break;
                }
            }
            if (Is_Usb)
            {
                return;
            }
            // Same lookup as SyncUI, but for the device already at ActionIndex.
            RetrieveProfileConfig(ProfileGroupSelection, out pCurrentConfigs);
            iCounter = m_activeDevices.ActionIndex;
            foreach (var element in pCurrentConfigs )
            {
                if (m_activeDevices.lstUsbDevices[iCounter].uleMiscDeviceVendor == ConvertUsbDeviceName(element.DeviceName))
                {
                    tmpConfig = (ICLedConfig)element.LedConfigs.Clone();
                    break;
                }
            }

            m_loger.Info("SyncDevice is enter");

            if ((Configuration != null) && (tmpConfig != null))
            {
                Configuration = (ICLedConfig)tmpConfig.Clone();
            }

            // Repainted directly because the assignment above is skipped when nothing matched.
            // UpdateDescription4ProfileIndexTable then writes the selected index entry back
            // through the profile manager.
            ChangeColorAreaRectangle(Configuration);

            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
        }
        /// <summary>
        /// Does nothing when the device manager reports no support. The top byte of uiColor picks
        /// the path. When it is 0x45, a rainbow-cycle config with brightness 9 and speed 5 goes to
        /// the device at ActionIndex only. Any other value, such as 0x00123456 with top byte 0, is
        /// sent whole as a fixed colour to each device flagged by SyncDevice. Neither path changes
        /// Configuration or the profile.
        /// </summary>
        public void SyncRGB(uint uiColor)
        {
            if (false == m_devMgmnt.IsSupported)
            {
                return;
            }

            var newLedColor = uiColor;
            // Shifts the top byte down and masks it: 0x45A1B2C3 >> 24 gives 0x45.
            var actionByte = (byte)((newLedColor >> 24) & 0xff);
            if (0x45 == actionByte)
            {
                ICLedConfig newConfig = new ICLedConfig()
                {
                    BrightnessLv = 9,
                    SpeedLv = 5,
                    EffectMode = ICLightingEffectModes.CycleRainbow
                };
                Win32UpdateRgbControl(newConfig);
            }
            else
            {
                Win32UpdateRgbControl(newLedColor);
            }
        }
        /// <summary>
        /// Always returns false and hands back a new, empty descriptor. devpath is not read.
        /// </summary>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            bool result = false;
            devInfo = null;
            devInfo = new Device_Capability_Desp();
            return result;
        }
        /// <summary>
        /// Maps the culture to a locale name and a language file. It returns early when the locale
        /// name equals LocaleName exactly, with a case-sensitive compare, so the pattern buttons
        /// and sliders are relocalised only on a real change. Otherwise the language file replaces
        /// the first merged dictionary, the pattern list is rebuilt, and both sliders get the new
        /// culture name.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            CultureInfo eng = new CultureInfo("en-US");
            string localeName = string.Empty;
            string languageFileName = string.Empty;

            if (m_culturesHelper is null)
            {
                m_culturesHelper = new CulturesHelper();
            }

            m_culturesHelper.ToFileName(CurrentUICulture,
                                                out localeName,
                                                out languageFileName);

            if (string.Compare(localeName, LocaleName, false, eng) != 0)
            {
                LocaleName = localeName;

                LoadLanguageFile(languageFileName);
            }
            else
            {
                return;
            }

            // change patten language.
            Pattern_Obj.Set_Lang(CurrentUICulture);
            Create_Sync_Pattern_But_Common_Effect();

            B_Args.LocaleName = CurrentUICulture;
            S_Args.LocaleName = CurrentUICulture;
        }
        /// <summary>
        /// A message equal to WindowMessage.SC_CLOSE reapplies the saved settings at once. A
        /// WM_POWERBROADCAST carrying PBT_APMRESUMESUSPEND, the Win32 notice of resume from
        /// suspend, starts a one-second timer that reapplies them later. All other messages return
        /// after logging.
        /// </summary>
        public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
        {
            m_loger.Info("Usb Misc Message_handler is enter");
            int wmsg = message;

            const int WM_POWERBROADCAST = 0x0218;
            const int PBT_APMRESUMESUSPEND = 0x0007;

            if (wmsg == (int)WindowMessage.SC_CLOSE)
            {
                SetupMiscSettingsByPowerResume();
            }

            if (wmsg != WM_POWERBROADCAST)
            {
                return;
            }

            if (wParam.ToInt32() == PBT_APMRESUMESUSPEND)
            {
                // 1000 ms. The tick handler stops the timer and reapplies the settings once.
                var Interval = new TimeSpan(0, 0, 0, 0, 1000);
                StartPowerResumeTimer(Interval);
            }
        }
        /// <summary>
        /// Always returns null.
        /// </summary>
        public Page Get_Setting_Page()
        {
            return null;
        }
        #endregion
        #region IDisposable
        /// <summary>
        /// Runs the managed cleanup path and removes the object from the finalization queue.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets IsDisposed; repeated calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            else
            {
                IsDisposed = true;
            }
        }
        #endregion
        #region private process
        /// <summary>
        /// Replaces, rather than appends, the first merged dictionary. The panel's resources must
        /// already hold at least one merged dictionary, or the index is out of range.
        /// </summary>
        private void LoadLanguageFile(string languagefileName)
        {
            this.Resources.MergedDictionaries[0] = new ResourceDictionary
            {
                Source = new Uri(languagefileName, UriKind.RelativeOrAbsolute)
            };
        }
        /// <summary>
        /// Looks up a string resource under the key with the "LED_" prefix, so "Title" becomes
        /// "LED_Title". Returns null when the resource is missing or is not a string.
        /// </summary>
        private string GetMultiLanguage(string key)
        {
            string outputstring = string.Empty;
            string resourceKey = string.Empty;

            resourceKey = string.Format("LED_{0}", key);
            outputstring = TryFindResource(resourceKey) as string;
            return outputstring;
        }
        /// <summary>
        /// Detects devices, loads or creates the selected profile group, and sets the initial
        /// Configuration. Init fails when device setup fails, or when the repeated load below again
        /// yields no configs. Otherwise it returns true, even when no device matched, in which case
        /// Configuration stays null.
        /// </summary>
        private bool InitObjects()
        {
            bool bRtn = false;
            List<ICFileInfoIndex> pUserConfiguration = null;
            ICLedConfig pCurrentConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = null;

            bRtn = InitUsbMisceObjects();
            if (false == bRtn)
            {
                return bRtn;
            }
            bRtn = GetUsbMiscProfile(out pUserConfiguration, out pCurrentConfigs);
            // A null config list with existing groups happens when no index entry is marked
            // selected. Every group is then removed and the load is repeated.
            if ((pCurrentConfigs == null) && (pUserConfiguration.Count != 0))
            {
                foreach (var element in pUserConfiguration)
                {
                    m_profileManager.RemoveGroup(element);
                }
                pUserConfiguration = null;
                pCurrentConfig = null;
                pCurrentConfigs = null;
                bRtn = GetUsbMiscProfile(out pUserConfiguration, out pCurrentConfigs);
                if ((bRtn == false) || (pCurrentConfigs == null))
                {
                    return bRtn;
                }
            }

            m_loger.Info("InitObjects is enter");
            bRtn = false;
            // Walks the devices in detection order and takes the first one that has a matching
            // entry. Its config object is used as is, not cloned. For example, devices [A, B]
            // where only B has an entry yield B's config.
            foreach (var iter_1 in m_activeDevices.lstUsbDevices)
            {
                foreach (var element in pCurrentConfigs)
                {
                    if (iter_1.uleMiscDeviceVendor == ConvertUsbDeviceName(element.DeviceName))
                    {
                        pCurrentConfig = element.LedConfigs;
                        bRtn = true;
                        break;
                    }
                }
                if (bRtn)
                {
                    break;
                }
            }

            // Raises the Configuration callback, which writes this config to the device at
            // ActionIndex. A null value is ignored by the callback.
            Configuration = pCurrentConfig;
            // Fills the combo box after Configuration is set. The selection-change handler reads
            // Configuration and returns early while it is null.
            RefreshProfileInfos(pUserConfiguration);

            bRtn = true;

            return bRtn;
        }
        /// <summary>
        /// Reads the group index for the LED application. With no groups, a default group is
        /// created and saved, the index is re-read, and profileCfg holds the default configs.
        /// Otherwise the configs of the entry marked selected are loaded. If none is marked,
        /// profileCfg stays null and the result is false. fileInfoTbl is never null on return.
        /// </summary>
        private bool GetUsbMiscProfile(out List<ICFileInfoIndex> fileInfoTbl,
                                       out List<ICLedConfig4MutliDev> profileCfg)
        {
            bool bRtn = false;
            ICFileInfoIndex selectionItem = null;
            int iAfterTransferIndex = 0;

            InitProfileIndexTable();

            fileInfoTbl = new List<ICFileInfoIndex>();

            RetrieveProfileIndexTable(ref fileInfoTbl);

            profileCfg = null;

            if (fileInfoTbl.Count == 0)
            {
                bRtn = GenerateProfile(out profileCfg);

                RetrieveProfileIndexTable(ref fileInfoTbl);
            }
            else
            {
                iAfterTransferIndex = ICFileInfoIndex.IndexOfSelection(fileInfoTbl);

                if (iAfterTransferIndex >= 0)
                {
                    selectionItem = fileInfoTbl[iAfterTransferIndex];

                    bRtn = RetrieveProfileConfig(selectionItem, out profileCfg);
                }
            }

            return bRtn;
        }
        /// <summary>
        /// Builds the device manager. When it reports support, each active device becomes a
        /// UsbDevice whose index is its position in the array and whose vendor is the array value
        /// cast to UleMiscDeviceVendor. The support detail is then cloned into DeviceInfo, whose
        /// callback may build the pattern buttons. Returns false when the manager reports no
        /// support, which stops the constructor.
        /// </summary>
        private bool InitUsbMisceObjects()
        {
            bool bRtn = false;
            string HexInteger = string.Empty;

            ICLedOverallDetail pCurrentInfo = null;
            ArrayList temArrayOfDevicesName = null;

            m_devMgmnt = new PeripheralDeviceManagement();

            temArrayOfDevicesName = new ArrayList();

            m_devMgmnt.Miscellaneous_LED_Object();
            if (m_devMgmnt.IsSupported)
            {
                temArrayOfDevicesName = new ArrayList(m_devMgmnt.ActiveDeviceArray);
                
                for (int i = 0; i < temArrayOfDevicesName.Count; i++)
                {
                    var tempUsbDevice = new UsbDevice();

                    tempUsbDevice.index = i;
                    tempUsbDevice.uleMiscDeviceVendor = (UleMiscDeviceVendor)(temArrayOfDevicesName[i]);
                    tempUsbDevice.bSyncFlag = false;

                    m_activeDevices.lstUsbDevices.Add(tempUsbDevice);
                }

                // Returns null only when the manager is missing or unsupported.
                RetrieveEneInformation(null, out pCurrentInfo);

                if (pCurrentInfo == null)
                {
                    return bRtn;
                }

                DeviceInfo = (ICLedOverallDetail)(pCurrentInfo.Clone());

                bRtn = true;
            }

            return bRtn;
        }
        /// <summary>
        /// Creates the default per-device configs and saves them as group 0, marked selected, with
        /// the culture's default description for key 0. Returns the save result, and
        /// pCurrentConfigs holds the defaults either way.
        /// </summary>
        private bool GenerateProfile(out List<ICLedConfig4MutliDev> pCurrentConfigs)
        {
            ICFileInfoIndex newItem = null;
            string localeString = null;

            pCurrentConfigs = new List<ICLedConfig4MutliDev>();

            CreateFakeProfile(out pCurrentConfigs);

            newItem = new ICFileInfoIndex()
            {
                KeyIndex = 0,
                APPIndex = ICAPPTypes.LED_CTRL
            };

            CulturesHelper.GetProfileDefaultDescription(newItem.KeyIndex,
                                                              out localeString);
            newItem.Description = localeString;
            newItem.IsSelected = true;

            return UpdateProfileIndexTable(newItem, pCurrentConfigs);
        }
        /// <summary>
        /// Builds five default entries, each a fixed colour at brightness and speed level 2 with a
        /// fixed colour value. The first entry's name is not one ConvertUsbDeviceName maps, so it
        /// converts to UleMiscDeviceVendor.nothing. The other four map to their vendors.
        /// </summary>
        private void CreateFakeProfile(out List<ICLedConfig4MutliDev> pCurrentConfigs)
        {
            ICLedConfig4MutliDev element = null;

            pCurrentConfigs = new List<ICLedConfig4MutliDev>();

            element = new ICLedConfig4MutliDev()
            {
                DeviceName = "ENE",
                LedConfigs = new ICLedConfig()
                {
                    BrightnessLv = 2,
                    SpeedLv = 2,
                    EffectMode = ICLightingEffectModes.FixedColor,
                    LedColor0 = 0x00FF0000
                }
            };

            pCurrentConfigs.Add(element);

            element = new ICLedConfig4MutliDev()
            {
                DeviceName = "DATABYTE",
                LedConfigs = new ICLedConfig()
                {
                    BrightnessLv = 2,
                    SpeedLv = 2,
                    EffectMode = ICLightingEffectModes.FixedColor,
                    LedColor0 = 0x0000FF00
                }
            };

            pCurrentConfigs.Add(element);

            element = new ICLedConfig4MutliDev()
            {
                DeviceName = "FLEXMIX",
                LedConfigs = new ICLedConfig()
                {
                    BrightnessLv = 2,
                    SpeedLv = 2,
                    EffectMode = ICLightingEffectModes.FixedColor,
                    LedColor0 = 0x000000FF
                }

            };

            pCurrentConfigs.Add(element);

            element = new ICLedConfig4MutliDev()
            {
                DeviceName = "JMICRON",
                LedConfigs = new ICLedConfig()
                {
                    BrightnessLv = 2,
                    SpeedLv = 2,
                    EffectMode = ICLightingEffectModes.FixedColor,
                    LedColor0 = 0x00FFFF00
                }
            };

            pCurrentConfigs.Add(element);

            element = new ICLedConfig4MutliDev()
            {
                DeviceName = "SureFire",
                LedConfigs = new ICLedConfig()
                {
                    BrightnessLv = 2,
                    SpeedLv = 2,
                    EffectMode = ICLightingEffectModes.FixedColor,
                    LedColor0 = 0x00FFFF00
                }
            };

            pCurrentConfigs.Add(element);
        }

        /// <summary>
        /// Rebuilds the six pattern buttons in a fixed order (static, pulse, flash, cycle, wave,
        /// off) inside the same collection object, then hands it to the pattern control. Called on
        /// load without a device manager, on a qualifying DeviceInfo change and after a language
        /// change.
        /// </summary>
        private void Create_Sync_Pattern_But_Common_Effect()
        {
            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Pattern_Info elmt = null;

            elmt = new Pattern_Info();
            elmt.PatternType = (int)UiPatterns.Type_Static;
            elmt.PatternName = "STATIC";
            Sync_But.Add(elmt);

            elmt = new Pattern_Info();
            elmt.PatternType = (int)UiPatterns.Type_Pulse;
            elmt.PatternName = "PULSE";
            Sync_But.Add(elmt);

            elmt = new Pattern_Info();
            elmt.PatternType = (int)UiPatterns.Type_Flash;
            elmt.PatternName = "FLASH";
            Sync_But.Add(elmt);

            elmt = new Pattern_Info();
            elmt.PatternType = (int)UiPatterns.Type_Cycle;
            elmt.PatternName = "CYCLE";
            Sync_But.Add(elmt);

            elmt = new Pattern_Info();
            elmt.PatternType = (int)UiPatterns.Type_Wave;
            elmt.PatternName = "WAVE";
            Sync_But.Add(elmt);

            elmt = new Pattern_Info();
            elmt.PatternType = (int)UiPatterns.Type_Off;
            elmt.PatternName = "OFF";
            Sync_But.Add(elmt);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }
        /// <summary>
        /// Paints all six preview rectangles. The two rainbow modes use the horizontal gradient for
        /// the bottom bar and the vertical one for the rest, and leave the fills as they were if
        /// either resource is not a LinearGradientBrush. Every other mode, Off included, gets a
        /// solid brush of LedColor0.
        /// </summary>
        private void ChangeColorAreaRectangle(ICLedConfig newConfig)
        {
            LinearGradientBrush rainbowGradientHorizontal = null;
            LinearGradientBrush rainbowGradientVertical = null;

            var reqEffectModes = newConfig.EffectMode;
            switch (reqEffectModes)
            {
                case ICLightingEffectModes.Rainbow:
                case ICLightingEffectModes.CycleRainbow:
                    rainbowGradientHorizontal = FindResource("Gbt.CPNT.Brushes.Rainbow") as LinearGradientBrush;
                    rainbowGradientVertical = FindResource("Gbt.CPNT.Brushes.Rainbow_V") as LinearGradientBrush;
                    if ((rainbowGradientHorizontal != null) && (rainbowGradientVertical != null))
                    {
                        ColorAreaRectangle_bottom.Fill = rainbowGradientHorizontal;
                        ColorAreaRectangle_left.Fill = rainbowGradientVertical;
                        ColorAreaRectangle_right.Fill = rainbowGradientVertical;
                        ColorAreaRectangle_middle1.Fill = rainbowGradientVertical;
                        ColorAreaRectangle_middle_left.Fill = rainbowGradientVertical;
                        ColorAreaRectangle_middle_right.Fill = rainbowGradientVertical;
                    }
                    break;
                default:
                    System.Windows.Media.Color ulv = LedConverter.ToMediaColor(newConfig.LedColor0);
                    ColorAreaRectangle_bottom.Fill = new SolidColorBrush(ulv);
                    ColorAreaRectangle_left.Fill = new SolidColorBrush(ulv);
                    ColorAreaRectangle_right.Fill = new SolidColorBrush(ulv);
                    ColorAreaRectangle_middle1.Fill = new SolidColorBrush(ulv);
                    ColorAreaRectangle_middle_left.Fill = new SolidColorBrush(ulv);
                    ColorAreaRectangle_middle_right.Fill = new SolidColorBrush(ulv);
                    break;
            }
        }
        /// <summary>
        /// Solid-colour variant used when only the colour changes. Each rectangle gets its own
        /// brush.
        /// </summary>
        private void ChangeColorAreaRectangle(System.Windows.Media.Color newMediaColor)
        {
            ColorAreaRectangle_bottom.Fill = new SolidColorBrush(newMediaColor);
            ColorAreaRectangle_left.Fill = new SolidColorBrush(newMediaColor);
            ColorAreaRectangle_right.Fill = new SolidColorBrush(newMediaColor);
            ColorAreaRectangle_middle1.Fill = new SolidColorBrush(newMediaColor);
            ColorAreaRectangle_middle_left.Fill = new SolidColorBrush(newMediaColor);
            ColorAreaRectangle_middle_right.Fill = new SolidColorBrush(newMediaColor);
        }
        /// <summary>
        /// Rebuilds the pattern buttons only when SupportMode equals exactly this combination of
        /// six flags. Any other value, a superset or a subset alike, leaves them as they are.
        /// RetrieveEneInformation produces exactly this combination.
        /// </summary>
        private void HandleOnDeviceInfoPropertyChanged(ICLedOverallDetail args)
        {
            if (args.SupportMode == (ICLightingSupportMode.Breathing |
                                                     ICLightingSupportMode.ColorCycle |
                                                     ICLightingSupportMode.FreqFlash |
                                                     ICLightingSupportMode.HardwareWord |
                                                     ICLightingSupportMode.VarietyColor |
                                                     ICLightingSupportMode.FixedColor))
            {
                Create_Sync_Pattern_But_Common_Effect();
            }
        }
        /// <summary>
        /// Pushes a new Configuration into the controls and the device. The colour, pattern and
        /// slider handlers are detached first, so that setting the selected pattern, the slider
        /// values and the picker colour does not run them and write to the device and profile
        /// partway through. Removing a handler that is not attached does nothing, so the
        /// detach-then-attach pair leaves one subscription each. A null value returns before any
        /// change.
        /// </summary>
        private void HandleOnConfigurationPropertyChanged(ICLedConfig args)
        {
            UiPatterns tmpUiPattern = UiPatterns.Type_Pulse;

            bool bEnableEventHandler = false;

            if (args == null)
            {
                return;
            }

            m_loger.Info("HandleOnConfigurationPropertyChanged is enter");

            EnableEventHandler4ucColorPicker(bEnableEventHandler);
            EnableEventHandler4Pattern_ButUserControl(bEnableEventHandler);
            EnableEventHandler4BrightnessAndSpeed(bEnableEventHandler);

            // Maps the library effect mode to the button index that the pattern control uses.
            tmpUiPattern = PatternConverter.ToGenUiPattern(args.EffectMode);
            Pattern_Obj.Set_But_Selected((int)tmpUiPattern);

            B_Args.Value = args.BrightnessLv;
            S_Args.Value = args.SpeedLv;

            ChangeColorAreaRectangle(args);

            // color control
            var newColor = LedConverter.ToMediaColor(args.LedColor0);
            Color_Area_Control.SetColor(newColor);

            bEnableEventHandler = true;

            EnableEventHandler4ucColorPicker(bEnableEventHandler);
            EnableEventHandler4Pattern_ButUserControl(bEnableEventHandler);
            EnableEventHandler4BrightnessAndSpeed(bEnableEventHandler);

            // Uses the property, which already holds args by the time the callback runs.
            Win32UpdateRgbControl(Configuration);
        }
        /// <summary>
        /// Without a device manager, only the pattern buttons are built. Otherwise the selected
        /// group is reread, and the entry for the device at ActionIndex, if any, becomes a fresh
        /// clone in Configuration, which reruns the callback and writes to the device. Then the
        /// preview, the group description and which controls are usable are set from the effect
        /// mode.
        /// </summary>
        private void UsbMiscPanel_Loaded(object sender, RoutedEventArgs e)
        {
            m_loger.Info("UsbMiscPanel_Loaded is enter");
            int iAfterTransferIndex = 0;
            ICLedConfig tmpConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = null;

            pCurrentConfigs = new List<ICLedConfig4MutliDev>();

            if (m_devMgmnt is null)
            {
                Create_Sync_Pattern_But_Common_Effect();

                return;
            }

            // No device had a profile entry (or none was found), so there are no settings to show.
            if (Configuration is null)
            {
                return;
            }

            RetrieveProfileConfig(ProfileGroupSelection, out pCurrentConfigs);
            iAfterTransferIndex = m_activeDevices.ActionIndex;

            foreach (var element in pCurrentConfigs)
            {
                if (m_activeDevices.lstUsbDevices[iAfterTransferIndex].uleMiscDeviceVendor == ConvertUsbDeviceName(element.DeviceName))
                {
                    tmpConfig = element.LedConfigs;
                    break;
                }
            }

            if ((tmpConfig != null) && (Configuration != null))
            {
                Configuration = (ICLedConfig)tmpConfig.Clone();
            }

            ChangeColorAreaRectangle(Configuration);

            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);

            EnableUI4ColorPicker(Configuration.EffectMode);
            EnableUI4BrightnessAndSpeed(Configuration.EffectMode);
        }
        /// <summary>
        /// Reloads the active device's entry from the selected group and reapplies it like Loaded
        /// does, but leaves which controls are enabled unchanged. Returns false when Configuration
        /// is null or the group read fails, otherwise true. The device write comes from the
        /// Configuration callback, so it happens only when a matching entry exists.
        /// </summary>
        private bool SetupMiscSettingsByPowerResume()
        {
            int iAfterTransferIndex = 0;
            bool bRtn = false;
            ICLedConfig tmpConfig = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = null;

            // No device had a profile entry, so there are no settings to reapply.
            if (Configuration is null)
            {
                return bRtn;
            }

            bRtn = RetrieveProfileConfig(ProfileGroupSelection, out pCurrentConfigs);

            if (bRtn == false)
            {
                return bRtn;
            }

            iAfterTransferIndex = m_activeDevices.ActionIndex;

            foreach (var element in pCurrentConfigs)
            {
                if (m_activeDevices.lstUsbDevices[iAfterTransferIndex].uleMiscDeviceVendor == ConvertUsbDeviceName(element.DeviceName))
                {
                    tmpConfig = (ICLedConfig)element.LedConfigs.Clone();
                    break;
                }
            }

            if ((tmpConfig != null) && (Configuration != null))
            {
                Configuration = (ICLedConfig)tmpConfig.Clone();
            }

            ChangeColorAreaRectangle(Configuration);

            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);

            return bRtn;
        }
        /// <summary>
        /// A new timer is created on each resume. The tick handler stops it, so each timer fires
        /// once.
        /// </summary>
        private void StartPowerResumeTimer(TimeSpan newInterval)
        {
            var timer = new System.Windows.Threading.DispatcherTimer();

            timer.Tick += PowerModeResumeTimer_Tick;
            timer.Interval = newInterval;
            timer.Start();
        }
        /// <summary>
        /// The timer is taken from sender because no field keeps it.
        /// </summary>
        private void PowerModeResumeTimer_Tick(object sender, EventArgs e)
        {
            System.Windows.Threading.DispatcherTimer timer = null;

            timer = sender as System.Windows.Threading.DispatcherTimer;
            if (timer is null)
            {
                return;
            }

            timer.Stop();

            SetupMiscSettingsByPowerResume();
        }
        /// <summary>
        /// The colour picker is usable only in the fixed colour, breathing, frequency flash and
        /// colour wave modes. In other modes, including Off and the rainbow modes, it is dimmed to
        /// 0.5 opacity and disabled.
        /// </summary>
        private void EnableUI4ColorPicker(ICLightingEffectModes mode)
        {
            if ((ICLightingEffectModes.FixedColor == mode)
                || (ICLightingEffectModes.Breathing == mode)
                || (ICLightingEffectModes.FrequenceFlash == mode)
                || (ICLightingEffectModes.ColorWave == mode))
            {
                Color_Area_Control.Opacity = 0.9;
                Color_Area_Control.IsEnabled = true;
            }
            else
            {
                Color_Area_Control.Opacity = 0.5;
                Color_Area_Control.IsEnabled = false;
            }
        }
        /// <summary>
        /// Attaches or detaches the picker handler. It is paired with the other two
        /// EnableEventHandler helpers in HandleOnConfigurationPropertyChanged.
        /// </summary>
        private void EnableEventHandler4ucColorPicker(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                this.Color_Area_Control.OnColorChange += UserControl1_OnColorChange;
            }
            else
            {
                this.Color_Area_Control.OnColorChange -= UserControl1_OnColorChange;
            }
        }
        /// <summary>
        /// Stores the picked colour in LedColor0. The preview is repainted only for modes drawn in
        /// a solid colour (fixed, colour wave, flash, breathing, off), so a rainbow gradient stays
        /// visible. The config is then written to the device and saved to the group. Ignored when
        /// Configuration is null or the manager reports no support.
        /// </summary>
        private void UserControl1_OnColorChange(object sender, Color_Setting_Usercontrol.ColorEvent e)
        {
            uint ReqLedColor = e.Color_Value;

            // if MB without EC, configurationis null.
            if ((Configuration != null)
                && (m_devMgmnt.IsSupported))
            {
                Configuration.LedColor0 = ReqLedColor;

                System.Windows.Media.Color ulv = LedConverter.ToMediaColor(ReqLedColor);

                if ((Configuration.EffectMode == ICLightingEffectModes.FixedColor)
                     || (Configuration.EffectMode == ICLightingEffectModes.ColorWave)
                     || (Configuration.EffectMode == ICLightingEffectModes.FrequenceFlash)
                     || (Configuration.EffectMode == ICLightingEffectModes.Breathing)
                     || (Configuration.EffectMode == ICLightingEffectModes.Off))
                {
                    ChangeColorAreaRectangle(ulv);
                }

                Win32UpdateRgbControl(Configuration);

                UpdateProfile(Configuration);
            }
        }
        private void EnableEventHandler4Pattern_ButUserControl(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                Pattern_Obj.OnRGBPatternChange += UserControl1_OnPatternChange;
            }
            else
            {
                Pattern_Obj.OnRGBPatternChange -= UserControl1_OnPatternChange;
            }
        }
        /// <summary>
        /// Switches the effect mode, moving colours so the last solid colour survives a trip
        /// through a rainbow mode. For example, a static config with LedColor0 = C becomes
        /// LedColor1 = C and LedColor0 = 0 on a rainbow mode. Choosing a solid mode again finds
        /// LedColor0 at 0, restores C from LedColor1 and clears LedColor1. A LedColor0 of
        /// 0xFF000000 is treated like 0 here.
        /// </summary>
        private void UserControl1_OnPatternChange(object sender, Pattern_But_Usercontrol.PatternEvent e)
        {
            int patternIndex = e.Pattern_Type;
            // Overwritten by the conversion below before any use.
            ICLightingEffectModes ReqEffectModes = unchecked((ICLightingEffectModes)(-1));

            // if MB without EC, configurationis null.
            if (Configuration is null)
            {
                return;
            }

            ReqEffectModes = PatternConverter.ToLibLedMode(patternIndex);

            // Controls are enabled from the requested mode before the config changes.
            EnableUI4ColorPicker(ReqEffectModes);
            EnableUI4BrightnessAndSpeed(ReqEffectModes);

            Configuration.EffectMode = ReqEffectModes;

            switch (ReqEffectModes)
            {
                case ICLightingEffectModes.Rainbow:
                case ICLightingEffectModes.CycleRainbow:
                    if (Configuration.LedColor0 != 0)
                    {
                        Configuration.LedColor1 = Configuration.LedColor0;
                    }
                    Configuration.LedColor0 = 0;
                    break;
                default:
                    // EffectModeChecker
                    if ((Configuration.LedColor0 == 0)
                        || (Configuration.LedColor0 == 0xFF000000))
                    {
                        if (Configuration.LedColor1 != 0)
                        {
                            Configuration.LedColor0 = Configuration.LedColor1;
                        }
                    }

                    Configuration.LedColor1 = 0;
                    break;
            }

            ChangeColorAreaRectangle(Configuration);

            Win32UpdateRgbControl(Configuration);

            UpdateProfile(Configuration);
        }
        /// <summary>
        /// The speed slider is shown only for modes other than fixed colour and Off. The brightness
        /// slider is hidden and disabled in every mode.
        /// </summary>
        private void EnableUI4BrightnessAndSpeed(ICLightingEffectModes mode)
        {
            if ((ICLightingEffectModes.FixedColor == mode)
                || (ICLightingEffectModes.Off == mode))
            {
                S_Args.IsEnabled = false;
                S_Args.Visibility = Visibility.Collapsed;
            }
            else
            {
                S_Args.IsEnabled = true;
                S_Args.Visibility = Visibility.Visible;
                S_Args.Opacity = 0.9;
            }
            B_Args.IsEnabled = false;
            B_Args.Visibility = Visibility.Collapsed;
        }
        private void EnableEventHandler4BrightnessAndSpeed(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                this.B_Args.ValueChanged += B_Args_ValueChanged;
                this.S_Args.ValueChanged += S_Args_ValueChanged;
            }
            else
            {
                this.B_Args.ValueChanged -= B_Args_ValueChanged;
                this.S_Args.ValueChanged -= S_Args_ValueChanged;
            }
        }
        /// <summary>
        /// Slider values are truncated to whole levels, so 3.7 becomes 3, and then written to the
        /// device and saved. Events from a sender that is not a Pattern_Args control are ignored.
        /// </summary>
        private void B_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double sliderValue = 0;
            var argsControl = sender as Pattern_Args_Usercontrol.Pattern_Args;
            if (argsControl is null)
            {
                return;
            }

            // since pure value defined in library is int, we cast double to int directly.
            sliderValue = e.NewValue;

            // if MB without EC, configurationis null.
            if (Configuration != null)
            {
                Configuration.BrightnessLv = (int)sliderValue;
                Win32UpdateRgbControl(Configuration);

                UpdateProfile(Configuration);
            }
        }
        /// <summary>
        /// Same as the brightness handler, applied to SpeedLv.
        /// </summary>
        private void S_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double sliderValue = 0;
            var argsControl = sender as Pattern_Args_Usercontrol.Pattern_Args;
            if (argsControl is null)
            {
                return;
            }

            // since pure value defined in library is int, we cast double to int directly.
            sliderValue = e.NewValue;

            // if MB without EC, configurationis null.
            if (Configuration != null)
            {
                Configuration.SpeedLv = (int)sliderValue;

                Win32UpdateRgbControl(Configuration);

                UpdateProfile(Configuration);
            }
        }
        /// <summary>
        /// Sends one effect to the single device at ActionIndex, taking the mode, first colour,
        /// speed and brightness from the config. A null config throws ArgumentException. Nothing is
        /// sent when the manager reports no support.
        /// </summary>
        private void Win32UpdateRgbControl(ICLedConfig sourceArgs)
        {
            if (sourceArgs is null)
            {
                throw new ArgumentException();
            }

            if (m_devMgmnt.IsSupported)
            {
                m_devMgmnt.MiscENESingleDeviceLedEffect(m_activeDevices.ActionIndex,
                                                        (int)sourceArgs.EffectMode,
                                                        (int)sourceArgs.LedColor0,
                                                        sourceArgs.SpeedLv,
                                                        sourceArgs.BrightnessLv,
                                                        true,
                                                        true);
            }
        }
        /// <summary>
        /// Sends a fixed colour to every device whose sync flag SyncDevice set, using each device's
        /// own list index, with speed and brightness passed as 0. With no flagged device, nothing
        /// is sent.
        /// </summary>
        private void Win32UpdateRgbControl(uint newColor)
        {
            if (m_devMgmnt.IsSupported)
            {
                foreach (var iter_1 in m_activeDevices.lstUsbDevices)
                {
                    if (iter_1.bSyncFlag)
                    {
                        m_devMgmnt.MiscENESingleDeviceLedEffect(iter_1.index,
                                                                    (int)ICLightingEffectModes.FixedColor,
                                                                    (int)newColor,
                                                                    0,
                                                                    0,
                                                                    true,
                                                                    true);
                    }
                }
            }
        }
        /// <summary>
        /// Returns a fixed support description when the manager exists and reports support,
        /// otherwise null. The mode set is exactly the combination that
        /// HandleOnDeviceInfoPropertyChanged tests for, and LedCount holds one zero entry.
        /// </summary>
        private void RetrieveEneInformation(ICLedInputArgs sourceArgs,
                                                            out ICLedOverallDetail destinationInfo)
        {
            destinationInfo = null;

            if ((m_devMgmnt is null)
                || (!m_devMgmnt.IsSupported))
            {
                return;
            }

            destinationInfo = new ICLedOverallDetail();
            destinationInfo.Vendor = ICLedDeviceVendors.Transcend;
            destinationInfo.DeviceType = ICLedDeviceTypes.StandAlone;
            destinationInfo.SupportMode = (ICLightingSupportMode.Breathing |
                                                                ICLightingSupportMode.ColorCycle |
                                                                ICLightingSupportMode.FreqFlash |
                                                                ICLightingSupportMode.HardwareWord |
                                                                ICLightingSupportMode.VarietyColor |
                                                                ICLightingSupportMode.FixedColor);
            destinationInfo.MemoryInfo.LedCount = new List<int>() { 0 };
        }

        /// <summary>
        /// Hides all six preview rectangles, then shows those for the chosen device's vendor. One
        /// vendor shows the bottom, left and right bars, another shows the two middle side bars,
        /// two others share the single middle bar, and any other vendor leaves all hidden. The
        /// index must be in range; SyncUI checks this before queueing the call.
        /// </summary>
        private void SetColorAreaRectangle(int iActionIndex)
        {
            var nextVendor = UleMiscDeviceVendor.nothing;

            nextVendor = m_activeDevices.lstUsbDevices[iActionIndex].uleMiscDeviceVendor;

            ColorAreaRectangle_bottom.Visibility = Visibility.Collapsed;
            ColorAreaRectangle_left.Visibility = Visibility.Collapsed;
            ColorAreaRectangle_right.Visibility = Visibility.Collapsed;
            ColorAreaRectangle_middle1.Visibility = Visibility.Collapsed;
            ColorAreaRectangle_middle_left.Visibility = Visibility.Collapsed;
            ColorAreaRectangle_middle_right.Visibility = Visibility.Collapsed;

            switch (nextVendor)
            {
                case UleMiscDeviceVendor.flexmix:
                    ColorAreaRectangle_middle1.Visibility = Visibility.Visible;
                    break;
                case UleMiscDeviceVendor.jmicron:
                    ColorAreaRectangle_middle_left.Visibility = Visibility.Visible;
                    ColorAreaRectangle_middle_right.Visibility = Visibility.Visible;
                    break;
                case UleMiscDeviceVendor.databyte:
                    ColorAreaRectangle_bottom.Visibility = Visibility.Visible;
                    ColorAreaRectangle_left.Visibility = Visibility.Visible;
                    ColorAreaRectangle_right.Visibility = Visibility.Visible;
                    break;
                case UleMiscDeviceVendor.sureFire:
                    ColorAreaRectangle_middle1.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Maps a profile entry's device name to a vendor value by exact, case-sensitive match. Any
        /// unmapped name, null included, gives nothing. Every per-device profile lookup in the
        /// panel compares this result with a detected device's vendor.
        /// </summary>
        private UleMiscDeviceVendor ConvertUsbDeviceName(string szDevName)
        {
            var temp_vendor = UleMiscDeviceVendor.nothing;

            if (szDevName == "DATABYTE")
            {
                temp_vendor = UleMiscDeviceVendor.databyte;

            }
            else if (szDevName == "FLEXMIX")
            {
                temp_vendor = UleMiscDeviceVendor.flexmix;
            }
            else if (szDevName == "JMICRON")
            {
                temp_vendor = UleMiscDeviceVendor.jmicron;
            }

            if (szDevName == "WD_P40")
            {
                temp_vendor = UleMiscDeviceVendor.wdP40;
            }
            else if (szDevName == "SureFire")
            {
                temp_vendor = UleMiscDeviceVendor.sureFire;
            }

            return temp_vendor;
        }

        /// <summary>
        /// Saves config for the active device into the selected group. The group is reread, the
        /// entry whose name maps to the device at ActionIndex gets a clone, and the whole list is
        /// written back with the selected index entry. Cloning keeps later in-place edits of
        /// Configuration out of the saved list. With no matching entry, the group is rewritten
        /// unchanged.
        /// </summary>
        private void UpdateProfile(ICLedConfig config)
        {
            int iAfterTransferIndex = 0;
            ICFileInfoIndex newItem = null;
            List<ICLedConfig4MutliDev> pCurrentConfigs = new List<ICLedConfig4MutliDev>();

            iAfterTransferIndex = m_activeDevices.ActionIndex;

            m_loger.Info("UpdateProfile is enter");

            RetrieveProfileConfig(ProfileGroupSelection, out pCurrentConfigs);

            foreach (var iter_1 in pCurrentConfigs)
            {
                if (m_activeDevices.lstUsbDevices[iAfterTransferIndex].uleMiscDeviceVendor == ConvertUsbDeviceName(iter_1.DeviceName))
                {
                    iter_1.LedConfigs = (ICLedConfig)config.Clone();
                    break;
                }
            }

            newItem = ProfileGroupSelection;

            UpdateProfileIndexTable(newItem, pCurrentConfigs);
        }
        /// <summary>
        /// Merges index entries into the combo box. When it already has items, entries with the
        /// same primary key are updated in place, and new ones are cloned in before the last item.
        /// For example, [A, B, last] merged with [B2, C], where B2 shares B's key, updates B from
        /// B2 and gives [A, B, C, last]. An empty combo box takes clones of all entries, and an
        /// empty input returns at once.
        /// </summary>
        public void RefreshProfileInfos(List<ICFileInfoIndex> newUserConfiguration)
        {
            int existTableItemIndex = 0;
            int newSelectionIndex = 0;
            int insertPosition = 0;

            if (newUserConfiguration.Count == 0)
            {
                return;
            }

            if (UcProfileComboBox.Configurations.Count > 0)
            {
                foreach (var item in newUserConfiguration)
                {
                    // try to search equals item in original list
                    existTableItemIndex = ICFileInfoIndex.IndexOfPrimaryKey(UcProfileComboBox.Configurations, item);

                    if (existTableItemIndex >= 0)
                    {
                        // replace the desitination item by new config value.
                        UcProfileComboBox.Configurations[existTableItemIndex].KeyIndex = item.KeyIndex;
                        UcProfileComboBox.Configurations[existTableItemIndex].APPIndex = item.APPIndex;
                        UcProfileComboBox.Configurations[existTableItemIndex].Description = item.Description;
                        UcProfileComboBox.Configurations[existTableItemIndex].CreatedTime = item.CreatedTime;
                        UcProfileComboBox.Configurations[existTableItemIndex].IsSelected = item.IsSelected;
                    }
                    else
                    {
                        // Add item before sentinel
                        insertPosition = UcProfileComboBox.Configurations.Count - 1;
                        UcProfileComboBox.Configurations.Insert(insertPosition, (ICFileInfoIndex)item.Clone());
                    }
                }
            }
            else
            {
                foreach (var item in newUserConfiguration)
                {
                    UcProfileComboBox.Configurations.Add((ICFileInfoIndex)item.Clone());
                }
            }

            // The selection index is found in newUserConfiguration and applied to the combo box as
            // is, falling back to 0 when no entry is marked.
            newSelectionIndex = ICFileInfoIndex.IndexOfSelection(newUserConfiguration);

            if (newSelectionIndex < 0)
            {
                newSelectionIndex = 0;
            }

            UcProfileComboBox.SelectedIndex = newSelectionIndex;

            // Only ever switches the add button on, never off.
            if (!UcProfileComboBox.IsEnabledAddButton)
            {
                UcProfileComboBox.IsEnabledAddButton = (UcProfileComboBox.Configurations.Count > 0);
            }
        }
        /// <summary>
        /// Ignored while Configuration is null. On a first selection (nothing removed, something
        /// added), the added item's index is forced onto SelectedIndex when it differs; in either
        /// case no config is reloaded. Otherwise the new group's entry for the device at
        /// ActionIndex, if any, is cloned into Configuration, which writes it to the device, and
        /// the preview and description are refreshed.
        /// </summary>
        private void UcProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProfileComboBox ucProfileComboBoxControl = null;

            string szInapplicableReason = string.Empty;

            int iAfterTransferIndex = 0;

            ICLedConfig newConfig = null;

            List<ICLedConfig4MutliDev> pCurrentConfigs = null;


            ucProfileComboBoxControl = sender as ProfileComboBox;
            if (ucProfileComboBoxControl is null)
            {
                return;
            }

            m_loger.Info("UcProfileComboBox_SelectionChanged is enter.");

            // if MB without EC, configurationis null.
            if (Configuration is null)
            {
                return;
            }

            pCurrentConfigs = new List<ICLedConfig4MutliDev>();

            if ((e.RemovedItems.Count == 0)
                && (e.AddedItems.Count > 0))
            {
                m_loger.Info("Loading for the first time, the e.RemovedItems.Count is empty");

                iAfterTransferIndex = ucProfileComboBoxControl.Configurations.IndexOf(e.AddedItems[0] as ICFileInfoIndex);
                if (UcProfileComboBox.SelectedIndex != iAfterTransferIndex)
                {
                    UcProfileComboBox.SelectedIndex = iAfterTransferIndex;

                    return;
                }
            }
            else
            {
                RetrieveProfileConfig(ProfileGroupSelection, out pCurrentConfigs);

                if (pCurrentConfigs != null)
                {
                    foreach (var element in pCurrentConfigs)
                    {
                        if (m_activeDevices.lstUsbDevices[m_activeDevices.ActionIndex].uleMiscDeviceVendor == ConvertUsbDeviceName(element.DeviceName))
                        {
                            newConfig = element.LedConfigs;
                            break;
                        }
                    }
                }

                if ((Configuration != null) && (newConfig != null) && (pCurrentConfigs != null))
                {
                    Configuration = (ICLedConfig)(newConfig.Clone());
                }

                ChangeColorAreaRectangle(Configuration);
                UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
            }
        }
        /// <summary>
        /// Writes only the current Configuration as XML to the chosen path, not the whole group.
        /// Write errors are logged.
        /// </summary>
        private void UcProfileComboBox_ExportButtonClick(object sender,
                                                                                ProfileExportButtonClickRoutedEventArgs e)
        {
            ProfileComboBox ucProfileComboBoxControl = null;

            ucProfileComboBoxControl = sender as ProfileComboBox;
            if (ucProfileComboBoxControl is null)
            {
                return;
            }

            try
            {
                ICXmlGenerater.SerializeObjectToXML(Configuration, e.NewFilePath);
            }
            catch (Exception ex)
            {
                m_loger.Info(ex);
            }
        }
        /// <summary>
        /// Reads one config from the file and makes it Configuration, which writes it to the
        /// device. It is then saved as the active device's entry in the selected group.
        /// </summary>
        private void UcProfileComboBox_ImportButtonClick(object sender,
                                                                                ProfileImportButtonClickRoutedEventArgs e)
        {
            ICLedConfig addedConfig = null;

            ProfileComboBox ucProfileComboBoxControl = null;

            ucProfileComboBoxControl = sender as ProfileComboBox;
            if (ucProfileComboBoxControl is null)
            {
                return;
            }

            // Read and apply errors are logged and swallowed. The file holds one config, as the
            // export writes it.
            try
            {
                addedConfig = ICXmlGenerater.SerializeObjectFromXML<ICLedConfig>(e.NewFilePath);

                Configuration = addedConfig;

                UpdateProfile(Configuration);
            }
            catch (Exception ex)
            {
                m_loger.Info(ex);
            }
        }
        /// <summary>
        /// Saves the edited index entry, such as a new description, through the profile manager and
        /// marks the event handled.
        /// </summary>
        private void UcProfileComboBox_EditButtonClick(object sender,
                                                                                ProfileEditButtonClickRoutedEventArgs e)
        {
            ProfileComboBox ucProfileComboBoxControl = null;

            ucProfileComboBoxControl = sender as ProfileComboBox;
            if (ucProfileComboBoxControl is null)
            {
                return;
            }

            if (e.NewItem is null)
            {
                return;
            }

            UpdateDescription4ProfileIndexTable(e.NewItem);

            e.Handled = true;
        }
        /// <summary>
        /// Copies the source group to the destination entry through the profile manager. The result
        /// is only logged, and the event is marked handled after the attempt.
        /// </summary>
        private void UcProfileComboBox_AddButtonClick(object sender,
                                                                            ProfileAddButtonClickRoutedEventArgs e)
        {
            ProfileComboBox ucProfileComboBoxControl = null;

            ucProfileComboBoxControl = sender as ProfileComboBox;
            if (ucProfileComboBoxControl is null)
            {
                return;
            }

            if (e.SourceItem is null)
            {
                return;
            }

            if (e.DestinationItem is null)
            {
                return;
            }

            if (CopyProfileIndexTable(e.SourceItem, e.DestinationItem))
            {
                m_loger.Info("copy profile group is successful");
            }
            else
            {
                m_loger.Info("copy profile group is failed");
            }

            e.Handled = true;
        }
        /// <summary>
        /// Deletes each removed group, then marks the current item selected and saves its entry.
        /// The outcome is only logged.
        /// </summary>
        private void UcProfileComboBox_RemoveButtonClick(object sender,
                                                                                ProfileRemoveButtonClickRoutedEventArgs e)
        {
            ProfileComboBox ucProfileComboBoxControl = null;

            ucProfileComboBoxControl = sender as ProfileComboBox;
            if (ucProfileComboBoxControl is null)
            {
                return;
            }

            if (e.CurrentItem is null)
            {
                return;
            }

            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            if (RemoveProfileIndexTable(e.CurrentItem, e.RemovedItems))
            {
                m_loger.Info("remove profile group is successful");
            }
            else
            {
                m_loger.Info("remove profile group is failed");
            }

            e.Handled = true;
        }
        /// <summary>
        /// Creates the profile manager once; later calls keep the existing one.
        /// </summary>
        private void InitProfileIndexTable()
        {
            if (m_profileManager !=  null)
            {
                return;
            }

            m_profileManager = new ICFunctionPreference<ICLedConfig4MutliDev>(ICAPPTypes.LED_CTRL);
        }
        /// <summary>
        /// Clears the given list and refills it from the profile manager. A null list is left
        /// alone, and without a manager the list ends up empty.
        /// </summary>
        private void RetrieveProfileIndexTable(ref List<ICFileInfoIndex> pUserConfiguration)
        {
            if (pUserConfiguration == null)
            {
                return;
            }

            if (pUserConfiguration.Count > 0)
            {
                pUserConfiguration.Clear();
            }

            if (m_profileManager is null)
            {
                return;
            }

            m_profileManager.Read(ref pUserConfiguration);
        }
        /// <summary>
        /// Saves an index entry together with its per-device configs. Returns false for a null
        /// config list or a missing manager, otherwise the manager's result.
        /// </summary>
        private bool UpdateProfileIndexTable(ICFileInfoIndex newFileInfoIndex,
                                                                    List<ICLedConfig4MutliDev> newConfig)
        {
            bool bRtn = false;

            if (newConfig == null)
            {
                return bRtn;
            }

            if (m_profileManager is null)
            {
                return bRtn;
            }

            bRtn = m_profileManager.Add(newFileInfoIndex, newConfig);

            return bRtn;
        }
        /// <summary>
        /// Returns false on null or empty input or without a manager, otherwise the result of
        /// saving the current item's entry.
        /// </summary>
        private bool RemoveProfileIndexTable(ICFileInfoIndex currentItem,
                                                                    IList<ICFileInfoIndex> removeItems)
        {
            bool bRtn = false;

            if ((currentItem is null)
                || (removeItems is null)
                || (removeItems.Count == 0))
            {
                return bRtn;
            }

            // when operate of  remove item,
            // should tell lib remove which file.
            if (m_profileManager is null)
            {
                return bRtn;
            }

            // iterate (foeach) all profile items in selected index, except last item(members such as empty and new)
            foreach (var item in removeItems)
            {
                // delete File.
                m_profileManager.RemoveGroup(item);
            }

            // recover the flage due to current item is involved in for-loop codes.
            currentItem.IsSelected = true;

            // replace selected profile name.
            bRtn = m_profileManager.UpdateGroup(currentItem);

            return bRtn;
        }
        /// <summary>
        /// Saves the index entry, including its description, through the profile manager. A null
        /// item returns false.
        /// </summary>
        private bool UpdateDescription4ProfileIndexTable(ICFileInfoIndex targetItem)
        {
            bool bRtn = false;

            if (targetItem is null)
            {
                return bRtn;
            }

            // replace selected profile name.
            bRtn = m_profileManager.UpdateGroup(targetItem);

            return bRtn;
        }
        /// <summary>
        /// Copies one group to another entry through the manager. Returns false on a null item or a
        /// missing manager.
        /// </summary>
        private bool CopyProfileIndexTable(ICFileInfoIndex sourceItem,
                                                                ICFileInfoIndex destinationItem)
        {
            bool bRtn = false;

            if ((sourceItem is null)
                || (destinationItem is null))
            {
                return bRtn;
            }

            if (m_profileManager is null)
            {
                return bRtn;
            }

            bRtn = m_profileManager.CopyGroup(sourceItem, destinationItem);

            return bRtn;
        }
        /// <summary>
        /// Loads the per-device configs of one group. pCurrentConfig is null when the item is null
        /// or no manager exists; otherwise it is a new list that the manager fills. The result is
        /// the manager's read result.
        /// </summary>
        private bool RetrieveProfileConfig(ICFileInfoIndex sourceItem,
                                                                out List<ICLedConfig4MutliDev> pCurrentConfig)
        {
            bool bRtn = false;
            pCurrentConfig = null;

            if (sourceItem is null)
            {
                return bRtn;
            }

            if (m_profileManager is null)
            {
                return bRtn;
            }

            pCurrentConfig = new List<ICLedConfig4MutliDev>();

            bRtn = m_profileManager.ReadProfile(sourceItem,
                                                            ref pCurrentConfig);

            return bRtn;
        }
        /// <summary>
        /// Forwards DeviceInfo changes to the instance handler. Any exception is swallowed without
        /// logging.
        /// </summary>
        private static void OnDeviceInfoPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UsbMiscPanel myUserControl = null;

            myUserControl = obj as UsbMiscPanel;
            if (myUserControl is null)
            {
                return;
            }

            ICLedOverallDetail nextValue = null;
            try
            {
                nextValue = (ICLedOverallDetail)args.NewValue;

                myUserControl.HandleOnDeviceInfoPropertyChanged(nextValue);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Forwards to HandleOnConfigurationPropertyChanged. The callback runs after the property
        /// already holds the new value.
        /// </summary>
        private static void OnConfigurationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UsbMiscPanel myUserControl = null;

            myUserControl = obj as UsbMiscPanel;
            if (myUserControl is null)
            {
                return;
            }

            // the new value
            ICLedConfig nextValue = null;

            // Exceptions from the handler, including the hardware write, are logged and swallowed.
            try
            {
                nextValue = (ICLedConfig)args.NewValue;

                myUserControl.HandleOnConfigurationPropertyChanged(nextValue);
            }
            catch (Exception ex)
            {
                myUserControl.m_loger.Info(ex);
            }
        }
        #endregion
    }
}
