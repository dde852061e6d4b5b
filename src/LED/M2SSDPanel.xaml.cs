/*
 * Hosts the lighting controls for one LED device: a pattern button list, a color picker,
 * brightness and speed sliders, and a profile combo box. The constructor picks a back end once. It
 * uses m_md2Coll when that reports a device name (IsAorusDevice); otherwise it uses m_devMgmnt
 * when its probe reports support. With neither, or on a notebook chassis, it stops before any
 * profile is loaded. The Configuration dependency property is the shared state: assigning a
 * changed value runs OnConfigurationPropertyChanged, which redraws the controls with their
 * handlers detached and then sends the settings to the device. User edits change Configuration in
 * place, send it with Win32UpdateRgbControl and save it to the selected profile through
 * m_profileManager, while the host drives culture, window messages and sync through the
 * IGBT_Usercontrol_Interface members.
 */
using Gigabyte.IC.Data.LED;
using Gigabyte.IC.Data.LED.Memory;
using Gigabyte.IC.Profile;
using Gigabyte.ULightingEffects.Devices;
using MB.CPNT.Internal.Languages;
using MB.CPNT.Internal.Utilities;
using NLog;
using RgbCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using GBT_Comm_Fun;
using GRgbStorage;
using System.Reflection;

namespace MB.CPNT.Internal.LED
{
    /// <summary>
    /// M2SSDPanel.xaml 的互動邏輯
    /// </summary>
    public partial class M2SSDPanel : UserControl, IGBT_Usercontrol_Interface
    {
        /// <summary>
        /// Registered with one default ICLedOverallDetail instance that WPF shares among all panels
        /// until DeviceInfo is set. InitM2Objects assigns a clone, so the change callback builds
        /// the pattern list.
        /// </summary>
        public static readonly DependencyProperty DeviceInfoProperty = DependencyProperty.Register(
                                                name: "DeviceInfo",
                                                propertyType: typeof(ICLedOverallDetail),
                                                ownerType: typeof(M2SSDPanel),
                                                typeMetadata: new PropertyMetadata(new ICLedOverallDetail(),
                                                                                   OnDeviceInfoPropertyChanged)
        );
        /// <summary>
        /// A change to Configuration runs OnConfigurationPropertyChanged, which refreshes every
        /// control and writes the settings to the device. Callers assign a clone of a profile's
        /// config rather than the stored object. User edits mutate the current instance, which
        /// raises no callback.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register(
                                                name: "Configuration",
                                                propertyType: typeof(ICLedConfig),
                                                ownerType: typeof(M2SSDPanel),
                                                typeMetadata: new PropertyMetadata(new ICLedConfig(),
                                                                                   OnConfigurationPropertyChanged)
        );
        /// <summary>
        /// Holds the language file name last applied by UICulture, which compares against it to
        /// skip reloading; it starts as "en-US".
        /// </summary>
        public static readonly DependencyProperty LocaleNameProperty = DependencyProperty.Register(
                                                name: "LocaleName",
                                                propertyType: typeof(string),
                                                ownerType: typeof(M2SSDPanel),
                                                typeMetadata: new PropertyMetadata("en-US")
        );
        /// <summary>
        /// Exposed to the host through the interface. The constructor assigns it once, and
        /// GenerateRgbM2 fills it there; nothing else in this class assigns it.
        /// </summary>
        public static readonly DependencyProperty lstEventArgsProperty =
        DependencyProperty.Register(name: "lstEventArgs",
                                                propertyType: typeof(List<Device_Capability_Desp>),
                                                ownerType: typeof(M2SSDPanel),
                                                typeMetadata: new PropertyMetadata(new List<Device_Capability_Desp>())
            );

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
        /// Private, so only this class assigns it; every handler that edits or sends the current
        /// lighting settings reads it.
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
        private string CurrentPath { get; set; }

        /// <summary>
        /// Created in InitM2Objects. Its IsSupported flag decides whether the non-IsAorusDevice
        /// path may send commands, and EnableUI4BrightnessAndSpeed hides the brightness slider
        /// while it is set.
        /// </summary>
        private PeripheralDeviceManagement m_devMgmnt = null;
        /// <summary>
        /// Back end used when IsAorusDevice is true; InitM2Objects chooses it when its DeviceName
        /// is not empty.
        /// </summary>
        private RGB_MDot2Collection m_md2Coll = null;
        /// <summary>
        /// Profile store for ICAPPTypes.APP_DOT2, created by InitProfileIndexTable; most profile
        /// helpers below return false or do nothing while it is null.
        /// </summary>
        private ICFunctionSimplePreference<ICLedConfig> m_profileManager = null;
        private bool IsAorusDevice { get; set; }

        /// <summary>
        /// Pattern entries handed to Pattern_Obj. The collection is cleared and refilled on each
        /// rebuild, so after the first build the control keeps receiving the same instance.
        /// </summary>
        private ObservableCollection<Pattern_But_Usercontrol.Pattern_Info> Sync_But = null;
        private CulturesHelper m_culturesHelper = null;

        /// <summary>
        /// Maps the combo box selection to the entry at the same position in Configurations. A
        /// SelectedIndex of -1 yields null, which RetrieveProfileConfig and
        /// UpdateDescription4ProfileIndexTable treat as nothing to do.
        /// </summary>
        public ICFileInfoIndex ProfileGroupSelection
        {
            get
            {
                int currentIndex = 0;
                currentIndex = UcProfileComboBox.SelectedIndex;
                if (currentIndex < 0)
                {
                    return null;
                }
                return UcProfileComboBox.Configurations[currentIndex];
            }
        }

        private Logger m_loger;

        /// <summary>
        /// Builds the panel in a fixed order: XAML, logger, install folder, back end and profiles,
        /// capability list, then the Loaded hook. Any early return leaves the Loaded handler added
        /// here unhooked.
        /// </summary>
        public M2SSDPanel()
        {
            List<Device_Capability_Desp> eventArgs = null;
            string currentPath = string.Empty;
            int index = 0;

            InitializeComponent();
            // In the designer only the XAML is built; the logger, hardware and profiles are not
            // touched.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            m_devMgmnt = null;
            m_md2Coll = null;
            m_profileManager = null;
            Sync_But = null;
            m_culturesHelper = null;
            IsDisposed = false;
            CurrentPath = string.Empty;
            IsAorusDevice = false;

            m_loger = InternalLogManager.Instance.GetCurrentClassLogger();
            // On a notebook chassis the panel stays empty, and m_devMgmnt and m_md2Coll remain
            // null.
            if (GbtChassisAssistant.IsDevice(ChassisTypes.Notebook))
            {
                m_loger.Info("M2SSDPanel is NO created.");
                return;
            }
            m_loger.Info("M2SSDPanel is creating.");

            // Keeps the folder of the executing assembly including the trailing backslash, e.g.
            // "dir\sub\app.dll" gives "dir\sub\". With no backslash, LastIndexOf returns -1 and
            // the result is empty. InitM2Objects passes this folder to RGB_MDot2Collection.
            currentPath = Assembly.GetExecutingAssembly().Location;
            index = currentPath.LastIndexOf('\\');
            CurrentPath = currentPath.Substring(0, index + 1);

            // InitObjects fails only when InitM2Objects finds no usable device. In that case
            // lstEventArgs keeps its shared default.
            if (!InitObjects(CurrentPath))
            {
                return;
            }

            // Each panel fills a list of its own, not the property's shared default.
            eventArgs = lstEventArgs = new List<Device_Capability_Desp>();
            // eventArgs and lstEventArgs refer to the same list at this call.
            UserControlConverter.GenerateRgbM2(ref eventArgs);

            // Hooked only after successful initialization, so M2SSDPanel_Loaded runs with
            // m_devMgmnt and the profile store already created.
            Loaded += new RoutedEventHandler(M2SSDPanel_Loaded);
        }

        #region Implement GBT_Usercontrol_Interface:
        /// <summary>
        /// Set only from UICulture, and with the language file name rather than the culture name
        /// passed in.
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
        /// Dispose only sets this flag; no resources or event hooks are released.
        /// </summary>
        public bool IsDisposed { get; protected set; }
        public event GBT_Capability_Event_delegate device_Plug_Event;
        public event GBT_Capability_Event_delegate UI_Event;
        public List<Device_Capability_Desp> lstEventArgs
        {
            get
            {
                return (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty);
            }
            set
            {
                SetValue(lstEventArgsProperty, value);
            }
        }
        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {

        }
        /// <summary>
        /// Reloads the selected profile after the host syncs devices, unless some entry in
        /// lsDevInfo has the PATTEN_LIGHTING category.
        /// </summary>
        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
            //MB Sync rgb cmd to RGB Fusion need ignore ledcfg or dramcfg's gui controls
            bool bGFlag = false;
            // Stops at the first PATTEN_LIGHTING entry. An empty list leaves bGFlag false and
            // falls through to the reload.
            foreach (var item in lsDevInfo)
            {
                bGFlag = item.Device_Category_ID == Category_ID_Enum.PATTEN_LIGHTING;
                if (bGFlag)
                {
                    break;
                }
            }
            if (bGFlag)
            {
                return;
            }

            ICLedConfig newConfig = null;

            // If no profile is selected or it cannot be read, newConfig stays null, and the
            // current Configuration is kept and only redrawn.
            RetrieveProfileConfig(ProfileGroupSelection, out newConfig);
            if ((Configuration != null) && (newConfig != null))
            {
                Configuration = (ICLedConfig)newConfig.Clone();
            }
            ChangeColorAreaRectangle(Configuration);

            // Writes the selected entry back to the store through UpdateGroup.
            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
        }
        /// <summary>
        /// Applies a single color pushed by the host without touching Configuration or the saved
        /// profile.
        /// </summary>
        public void SyncRGB(uint uiColor)
        {
            // On the m_devMgmnt path nothing is sent unless its probe reported support; the
            // IsAorusDevice path skips this check.
            if (!IsAorusDevice)
            {
                if (!m_devMgmnt.IsSupported)
                {
                    return;
                }
            }

            // A top byte equal to 0x45 selects the rainbow branch; any other value is sent as a
            // plain color. E.g. 0x45000000 >> 24 is 0x45 and takes this branch, while 0x00FF0000
            // >> 24 is 0 and does not.
            if (((uiColor >> 24) & 0xFF) == 0x45)
            {
                // this command is rainbow
                m_loger.Info("SyncRGB is AllRainbow");
                ICLedConfig rainbow_Args = new ICLedConfig();

                rainbow_Args.BrightnessLv = 9;
                rainbow_Args.SpeedLv = 5;
                rainbow_Args.EffectMode = ICLightingEffectModes.Rainbow;

                // A fresh ICLedConfig with fixed levels goes to the device. Configuration is left
                // unchanged, so the controls still show the profile's pattern.
                Win32UpdateRgbControl(rainbow_Args);
                return;
            }

            // The raw-color overload passes fixed mode and level numbers to each back end.
            Win32UpdateRgbControl(uiColor);
        }
        /// <summary>
        /// Always returns false with a new, empty Device_Capability_Desp, so this panel claims no
        /// USB device.
        /// </summary>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            bool result = false;
            devInfo = null;
            devInfo = new Device_Capability_Desp();
            return result;
        }
        /// <summary>
        /// Maps the culture to a language file and a resource name, then reloads resources and
        /// relabels the pattern list and the sliders. It returns early when the file name equals
        /// LocaleName in a case-sensitive comparison, so a repeated call with the same culture does
        /// nothing.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            var cultureEN = new System.Globalization.CultureInfo("en-US");
            string newMultilingualSource = string.Empty;
            string newLocalName = string.Empty;

            if(m_culturesHelper == null)
            {
                m_culturesHelper = new CulturesHelper();
            }
            // m_culturesHelper is created on first use and reused afterwards.
            m_culturesHelper.ToFileName(CurrentUICulture, out newMultilingualSource, out newLocalName);
            if (string.Compare(newMultilingualSource, LocaleName, ignoreCase: false, culture: cultureEN) == 0)
            {
                return;
            }
            LocaleName = newMultilingualSource;
            // The second ToFileName output is the URI that gets loaded; the first is only stored
            // for the comparison above.
            LoadLanguageFile(newLocalName);

            Pattern_Obj.Set_Lang(CurrentUICulture);

            //Refresh Pattern List
            if (IsAorusDevice)
            {
                // The rebuild runs after Set_Lang. The variant matches the one chosen at startup:
                // the list with Type_Aorus in place of Type_Wave when IsAorusDevice is set.
                Create_Sync_Pattern_But_Ite_Effect();
            }
            else
            {
                Create_Sync_Pattern_But_Common_Effect();
            }

            //Refresh Brightness and Speed Args' Localize string
            B_Args.LocaleName = CurrentUICulture;
            // The sliders receive the culture name itself, while LocaleName holds the file name.
            S_Args.LocaleName = CurrentUICulture;
        }
        /// <summary>
        /// Reacts to two window messages forwarded by the host. SC_CLOSE reapplies the selected
        /// profile at once. A resume from suspend reapplies it after a delay through a one-shot
        /// timer. All other messages and power events are ignored.
        /// </summary>
        public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
        {
            m_loger.Info("M2 SSD Message_handler is enter");
            switch (message)
            {
                case (int)WindowMessage.SC_CLOSE:
                    {
                        SettingsByPowerResume();
                        break;
                    }
                case (int)WindowMessage.WM_POWERBROADCAST:
                    {
                        switch (wParam.ToInt32())
                        {
                            case (int)WindowMessage.PBT_APMRESUMESUSPEND:
                                {
                                    // Waits SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS
                                    // milliseconds; each resume creates its own timer.
                                    StartPowerResumeTimer(TimeSpan.FromMilliseconds(SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS));
                                    break;
                                }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// There is no separate settings page for this panel.
        /// </summary>
        public Page Get_Setting_Page()
        {
            return null;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Repeated calls leave IsDisposed true and do nothing else; the disposing argument is not
        /// read.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
            }
        }

        #endregion
        #region CustomizedFunctions:

        /// <summary>
        /// Replaces the first merged resource dictionary with the given language file. Resources
        /// must already hold at least one merged dictionary, or the indexer throws.
        /// </summary>
        private void LoadLanguageFile(string languagefileName)
        {
            Resources.MergedDictionaries[0] = new ResourceDictionary()
            {
                Source = new Uri(languagefileName, UriKind.RelativeOrAbsolute),
            };
        }
        /// <summary>
        /// Sets up the back end, opens the profile store and loads the config to show. An empty
        /// store gets a default profile, which is created and then reread; otherwise the flagged or
        /// first profile is read. It returns false only when InitM2Objects finds no device. If
        /// reading the profile fails, it returns true without setting Configuration or filling the
        /// combo box.
        /// </summary>
        private bool InitObjects(string currPath)
        {
            bool result = false;
            List<ICFileInfoIndex> refConfigs = null;
            ICLedConfig pCurrentConfig = null;
            ICFileInfoIndex pFileKeyIndex = null;
            int index = 0;
            //
            result = InitM2Objects(currPath);
            if (!result)
            {
                return result;
            }

            InitProfileIndexTable();
            refConfigs = new List<ICFileInfoIndex>();

            // Reads every stored index entry into refConfigs, clearing the list first.
            RetrieveProfileIndexTable(ref refConfigs);
            if (refConfigs.Count == 0)
            {
                // GenerateProfile always hands back a non-null config, so this branch always
                // reaches the Configuration assignment even when saving failed. The reread picks
                // up the new entry if it was stored.
                result = GenerateProfile(out pCurrentConfig);
                RetrieveProfileIndexTable(ref refConfigs);
            }
            else
            {
                // With none flagged as selected, the first profile is loaded, as the combo box
                // shows it.
                index = Math.Max(ICFileInfoIndex.IndexOfSelection(refConfigs), 0);
                if(index >= 0)
                {
                    pFileKeyIndex = refConfigs[index];
                    RetrieveProfileConfig(pFileKeyIndex, out pCurrentConfig);
                }
            }
            // The config is null here only when the selected profile could not be read; result is
            // then still true from InitM2Objects.
            if (pCurrentConfig == null)
            {
                return result;
            }
            // This assignment runs OnConfigurationPropertyChanged, so the controls are set and the
            // config is sent to the device during construction.
            Configuration = pCurrentConfig;

            // Fills the combo box from the same list and selects the flagged entry, or the first
            // one.
            RefreshProfileInfos(refConfigs);
            result = true;
            return result;
        }

        /// <summary>
        /// Chooses the back end. If RGB_MDot2Collection, built for this folder, platform and board
        /// id, reports a device name, that path is used and IsAorusDevice is set. Otherwise
        /// m_devMgmnt probes with Disk_LED_Object and is used when IsSupported is true. In both
        /// cases DeviceInfo receives a clone of a fixed detail record, which builds the pattern
        /// list. Returns false when neither back end reports a device.
        /// </summary>
        private bool InitM2Objects(string currPath)
        {
            bool result = false;
            string currentPath = currPath;
            PLATFORM platform = 0;
            MBIdentify mainboard = 0;
            ICLedOverallDetail destinationInfo = null;

            m_devMgmnt = new PeripheralDeviceManagement();
            //Update MB attribute( platform and mbid )
            _ = InvkSMBCtrl.uInitialed;
            // The uInitialed value read above is discarded; the read only happens before sPlatform
            // and GetMBId are taken.
            platform = InvkSMBCtrl.sPlatform;
            mainboard = (MBIdentify)InvkSMBCtrl.GetMBId();
            m_md2Coll = new RGB_MDot2Collection(currentPath, platform, mainboard);
            if (!string.IsNullOrEmpty(m_md2Coll.DeviceName))
            {
                RetrieveAorusInformation(null, out destinationInfo);
                DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
                result = true;
                IsAorusDevice = true;
            }
            else
            {
                // IsSupported is read right after this call to decide whether this path is usable.
                m_devMgmnt.Disk_LED_Object(UleMcuTypes.TypeMcu, 0, UleMBIdentifyNumber.ULe_AllPlatform, false);
                if (m_devMgmnt.IsSupported)
                {
                    RetrieveEneInformation(null, out destinationInfo);
                    // Guards against the null detail that RetrieveEneInformation returns for an
                    // unsupported or missing device.
                    if (destinationInfo == null)
                    {
                        return result;
                    }
                    DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Creates the default first profile. It uses the static effect, brightness and speed level
        /// 2 and color 0x00FF0000, and stores it under key 0 and APP_DOT2, marked selected, with
        /// the default description for key 0. The out config is set even when saving fails; the
        /// return value is only the store's Add result.
        /// </summary>
        private bool GenerateProfile(out ICLedConfig pCurrentConfigs)
        {
            bool result = false;
            ICLedConfig currentConfig = null;
            ICFileInfoIndex fileInfoIndex = null;
            string description = null;

            pCurrentConfigs = new ICLedConfig();
            currentConfig = new ICLedConfig()
            {
                BrightnessLv = 2,
                SpeedLv = 2,
                EffectMode = ICLightingEffectModes.Effect_Static,
                LedColor0 = 0x00FF0000
            };
            pCurrentConfigs = currentConfig;

            fileInfoIndex = new ICFileInfoIndex();
            fileInfoIndex.KeyIndex = 0;
            fileInfoIndex.APPIndex = ICAPPTypes.APP_DOT2;
            CulturesHelper.GetProfileDefaultDescription(fileInfoIndex.KeyIndex, out description);
            fileInfoIndex.Description = description;
            fileInfoIndex.IsSelected = true;

            result = UpdateProfileIndexTable(fileInfoIndex, pCurrentConfigs);

            return result;
        }

        /// <summary>
        /// Rebuilds the pattern list for the m_devMgmnt path with STATIC, PULSE, FLASH, CYCLE, WAVE
        /// and OFF in that order. It then hands the collection to Pattern_Obj.
        /// </summary>
        private void Create_Sync_Pattern_But_Common_Effect()
        {
            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();

            }
            else
            {
                Sync_But.Clear();
            }
            Pattern_But_Usercontrol.Pattern_Info _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Static;
            _TempInfo.PatternName = "STATIC";

            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Pulse;
            _TempInfo.PatternName = "PULSE";
            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Flashing;
            _TempInfo.PatternName = "FLASH";
            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Rainbow;
            _TempInfo.PatternName = "CYCLE";
            Sync_But.Add(_TempInfo);


            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Wave;
            _TempInfo.PatternName = "WAVE";
            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Off;
            _TempInfo.PatternName = "OFF";
            Sync_But.Add(_TempInfo);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }
        /// <summary>
        /// Same as Create_Sync_Pattern_But_Common_Effect, except that the fifth entry is Type_Aorus
        /// instead of Type_Wave; used when IsAorusDevice is set.
        /// </summary>
        private void Create_Sync_Pattern_But_Ite_Effect()
        {
            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();

            }
            else
            {
                Sync_But.Clear();
            }
            Pattern_But_Usercontrol.Pattern_Info _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Static;
            _TempInfo.PatternName = "STATIC";

            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Pulse;
            _TempInfo.PatternName = "PULSE";
            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Flashing;
            _TempInfo.PatternName = "FLASH";
            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Rainbow;
            _TempInfo.PatternName = "CYCLE";
            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Aorus;
            _TempInfo.PatternName = "AORUS";
            Sync_But.Add(_TempInfo);

            _TempInfo = new Pattern_But_Usercontrol.Pattern_Info();
            _TempInfo.PatternType = (int)UiPatterns.Type_Off;
            _TempInfo.PatternName = "OFF";
            Sync_But.Add(_TempInfo);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }
        /// <summary>
        /// Paints the color swatch from a config. Both rainbow modes use the shared rainbow brush
        /// resource; every other mode uses a solid brush of LedColor0. For Effect_Off the pattern
        /// handler has zeroed LedColor0, so the swatch shows LedConverter's color for 0.
        /// </summary>
        private void ChangeColorAreaRectangle(ICLedConfig newConfig)
        {
            LinearGradientBrush rainbowBrush = null;
            Color newMediaColor;

            switch (newConfig.EffectMode)
            {
                case ICLightingEffectModes.Rainbow:
                case ICLightingEffectModes.Rainbow_Wave:
                    // FindResource throws if the key is missing. The null check only covers a
                    // resource of some other type, in which case the previous fill stays.
                    rainbowBrush = FindResource("Gbt.CPNT.Brushes.Rainbow") as LinearGradientBrush;
                    if (rainbowBrush != null)
                    {
                        ColorAreaRectangle.Fill = rainbowBrush;
                    }
                    break;

                default:
                    newMediaColor = LedConverter.ToMediaColor(newConfig.LedColor0);
                    ColorAreaRectangle.Fill = new SolidColorBrush(newMediaColor);
                    break;
            }
        }
        /// <summary>
        /// Used by the color picker handler, which already holds the converted color.
        /// </summary>
        private void ChangeColorAreaRectangle(Color newMediaColor)
        {
            ColorAreaRectangle.Fill = new SolidColorBrush(newMediaColor);
        }
        /// <summary>
        /// Only the Logo support mode builds a list. Both fixed detail records in this class use
        /// it, and the vendor picks the variant.
        /// </summary>
        private void HandleOnDeviceInfoPropertyChanged(ICLedOverallDetail args)
        {
            if (args.SupportMode == ICLightingSupportMode.Logo)
            {
                if (args.Vendor == ICLedDeviceVendors.Aorus)
                {
                    Create_Sync_Pattern_But_Ite_Effect();
                }
                else
                {
                    Create_Sync_Pattern_But_Common_Effect();
                }
            }
        }
        /// <summary>
        /// Applies a new Configuration to the UI and the device. The color picker, pattern button
        /// and slider handlers are removed first, because setting those controls' values would
        /// otherwise fire the edit handlers, which rewrite Configuration, send to the device and
        /// save the profile. Removing and then re-adding the same delegates keeps at most one
        /// subscription from this method, so every enable call here must follow a disable.
        /// </summary>
        private void HandleOnConfigurationPropertyChanged(ICLedConfig args)
        {
            UiPatterns m_pattern = UiPatterns.Type_Default;
            bool bFlag = false;

            // A null assignment changes nothing on screen or on the device.
            if (args == null)
            {
                return;
            }
            m_loger.Info("HandleOnConfigurationPropertyChanged is enter");

            //Step 1 - Block evnet before update gui
            EnableEventHandler4ucColorPicker(bFlag);
            EnableEventHandler4Pattern_ButUserControl(bFlag);
            EnableEventHandler4BrightnessAndSpeed(bFlag);

            //Step 2 - Update new info
            m_pattern = PatternConverter.ToGenUiPattern((UleLightingEffectModes)args.EffectMode);
            // The library mode is converted to a UI pattern id so the matching button is
            // highlighted.
            Pattern_Obj.Set_But_Selected((int)m_pattern);

            //UI display sync from MB Device
            B_Args.Value = args.BrightnessLv;
            S_Args.Value = args.SpeedLv;
            ChangeColorAreaRectangle(args);

            // The picker always shows LedColor0, even in rainbow modes where the swatch shows the
            // gradient.
            Color _Color = LedConverter.ToMediaColor(args.LedColor0);
            Color_Area_Control.SetColor(_Color);

            //Enable Pattern User control  Event handler 
            bFlag = true;
            EnableEventHandler4ucColorPicker(bFlag);
            EnableEventHandler4Pattern_ButUserControl(bFlag);
            EnableEventHandler4BrightnessAndSpeed(bFlag);

            //This action should be at the last step
            Win32UpdateRgbControl(Configuration);
        }
        #endregion

        /// <summary>
        /// Rereads the selected profile each time the panel loads, then sets the swatch, saves the
        /// entry and sets which controls are enabled for the mode. EnableUI4ColorPicker and
        /// EnableUI4BrightnessAndSpeed run here because HandleOnConfigurationPropertyChanged does
        /// not set enablement.
        /// </summary>
        private void M2SSDPanel_Loaded(object sender, RoutedEventArgs e)
        {
            m_loger.Info("M2SSDPanel_Loaded is enter");
            ICLedConfig configurationByProfile;

            // With neither back end created, only the common pattern list is shown and nothing is
            // read.
            if ((m_devMgmnt == null) && (m_md2Coll == null))
            {
                Create_Sync_Pattern_But_Common_Effect();
                return;
            }

            RetrieveProfileConfig(ProfileGroupSelection, out configurationByProfile);
            // Configuration is replaced only when the profile was read; a failed read keeps the
            // current one.
            if ((Configuration != null) && (configurationByProfile != null))
            {
                Configuration = (ICLedConfig)configurationByProfile.Clone();
            }
            ChangeColorAreaRectangle(Configuration);
            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
            EnableUI4ColorPicker(Configuration.EffectMode);
            EnableUI4BrightnessAndSpeed(Configuration.EffectMode);
        }

        private void M2SSDPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            m_loger.Info("M2SSDPanel_Unloaded is enter");
        }

        /// <summary>
        /// Shared by SC_CLOSE and the resume timer. It rereads the selected profile and reassigns
        /// Configuration, which resends it to the device. Returns false and changes nothing when
        /// the read fails.
        /// </summary>
        private bool SettingsByPowerResume()
        {
            bool result = false;
            ICLedConfig newConfig;

            result = RetrieveProfileConfig(ProfileGroupSelection, out newConfig);
            if (!result)
            {
                return result;
            }

            if ((Configuration != null) && (newConfig != null))
            {
                Configuration = (ICLedConfig)newConfig.Clone();
            }
            ChangeColorAreaRectangle(Configuration);
            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
            
            return result;
        }

        private void StartPowerResumeTimer(TimeSpan newInterval)
        {
            // Each call creates a new timer, so two resumes in quick succession lead to two
            // reapplications.
            DispatcherTimer powerModeResumeTimer = new DispatcherTimer();
            powerModeResumeTimer.Tick += new EventHandler(PowerModeResumeTimer_Tick);
            powerModeResumeTimer.Interval = newInterval;
            powerModeResumeTimer.Start();
        }

        /// <summary>
        /// Runs on the dispatcher thread. Stopping the timer before the work makes each timer fire
        /// once.
        /// </summary>
        private void PowerModeResumeTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = null;

            timer = sender as DispatcherTimer;
            if (timer == null)
            {
                return;
            }
            timer.Stop();

            //Because stop before trigger action there is no deadlock.
            SettingsByPowerResume();
        }

        /// <summary>
        /// Customized LED effect UI
        /// </summary>
        private void EnableUI4ColorPicker(ICLightingEffectModes mode)
        {
            // Only the four single-color modes enable the picker, at 0.9 opacity. Every other
            // mode, including Effect_Off and both rainbow modes, dims it to 0.5 and disables it.
            switch (mode)
            {
                case ICLightingEffectModes.Effect_Static:
                case ICLightingEffectModes.Effect_Breathing:
                case ICLightingEffectModes.Effect_Flashing:
                case ICLightingEffectModes.Effect_Music:
                    Color_Area_Control.Opacity = 0.9;
                    Color_Area_Control.IsEnabled = true;
                    break;

                default:
                    Color_Area_Control.Opacity = 0.5;
                    Color_Area_Control.IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Adds or removes UserControl1_OnColorChange. Removing a delegate that was never added has
        /// no effect, so a disable before any enable changes nothing.
        /// </summary>
        private void EnableEventHandler4ucColorPicker(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                Color_Area_Control.OnColorChange += new Color_Setting_Usercontrol.ColorChangeEventHandler(UserControl1_OnColorChange);
            }
            else
            {
                Color_Area_Control.OnColorChange -= new Color_Setting_Usercontrol.ColorChangeEventHandler(UserControl1_OnColorChange);
            }
        }
        /// <summary>
        /// Handles a color pick. The color is written into LedColor0 of the current Configuration
        /// in place, so no property callback fires. The swatch is repainted for the single-color
        /// modes and Effect_Off, the config is sent to the device, and then it is saved to the
        /// selected profile.
        /// </summary>
        private void UserControl1_OnColorChange(object sender, Color_Setting_Usercontrol.ColorEvent e)
        {
            uint color = e.Color_Value;

            if (Configuration != null)
            {
                Configuration.LedColor0 = color;
                var newMediaColor = LedConverter.ToMediaColor(color);

                // Rainbow modes are not listed, so their gradient swatch is not overwritten by a
                // solid color.
                switch (Configuration.EffectMode)
                {
                    case ICLightingEffectModes.Effect_Static:
                    case ICLightingEffectModes.Effect_Flashing:
                    case ICLightingEffectModes.Effect_Music:
                    case ICLightingEffectModes.Effect_Breathing:
                    case ICLightingEffectModes.Effect_Off:
                        ChangeColorAreaRectangle(newMediaColor);
                        break;
                }

                //This action should be at the last step
                Win32UpdateRgbControl(Configuration);
                UpdateProfile(Configuration);
            }
        }

        /// <summary>
        /// Adds or removes UserControl1_OnPatternChange the same way as the picker handler.
        /// </summary>
        private void EnableEventHandler4Pattern_ButUserControl(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                Pattern_Obj.OnRGBPatternChange += new Pattern_But_Usercontrol.PatternChangeEventHandler(UserControl1_OnPatternChange);
            }
            else
            {
                Pattern_Obj.OnRGBPatternChange -= new Pattern_But_Usercontrol.PatternChangeEventHandler(UserControl1_OnPatternChange);
            }
        }
        /// <summary>
        /// Handles a pattern button click. It converts the UI pattern id to a library mode, updates
        /// control enablement and edits Configuration in place. It then repaints, sends to the
        /// device and saves the profile.
        /// </summary>
        private void UserControl1_OnPatternChange(object sender, Pattern_But_Usercontrol.PatternEvent e)
        {
            int pattern_type = e.Pattern_Type;
            ICLightingEffectModes currentMode;

            if (Configuration == null)
            {
                return;
            }

            //Convert from UI To lib pattern
            currentMode = (ICLightingEffectModes)PatternConverter.ToLibLedMode(pattern_type);

            EnableUI4ColorPicker(currentMode);
            EnableUI4BrightnessAndSpeed(currentMode);

            //MB Control
            Configuration.EffectMode = currentMode;

            // LedColor1 holds the last color while the LED is off. E.g. from static 0x00FF0000,
            // OFF sets LedColor1 to 0x00FF0000 and LedColor0 to 0; choosing PULSE then restores
            // LedColor0 to 0x00FF0000 and clears LedColor1. A color of 0 is never stored there, so
            // an earlier stored value survives.
            switch (currentMode)
            {
                case ICLightingEffectModes.Effect_Off:
                    if (Configuration.LedColor0 != 0)
                    {
                        Configuration.LedColor1 = Configuration.LedColor0;
                    }
                    Configuration.LedColor0 = 0;
                    break;

                default:
                    // A LedColor0 of 0 or 0xFF000000 counts as empty and is replaced by the stored
                    // color when one exists. LedColor1 is cleared in every mode other than off.
                    if ((Configuration.LedColor0 == 0) || (Configuration.LedColor0 == 0xFF000000))
                    {
                        if (Configuration.LedColor1 != 0)
                        {
                            Configuration.LedColor0 = Configuration.LedColor1;
                        }
                    }
                    Configuration.LedColor1 = 0;
                    break;
            }

            //UI Display
            ChangeColorAreaRectangle(Configuration);

            //This action should be at the last step
            Win32UpdateRgbControl(Configuration);
            UpdateProfile(Configuration);
        }

        /// <summary>
        /// Hides the speed slider for static and off. The brightness slider is hidden whenever
        /// m_devMgmnt reports support, matching Win32UpdateRgbControl, which sends no brightness on
        /// that path. Otherwise brightness is hidden for breathing, off and Rainbow_Wave.
        /// </summary>
        private void EnableUI4BrightnessAndSpeed(ICLightingEffectModes mode)
        {
            //UI Display
            //static is disable speed
            if ((mode == ICLightingEffectModes.Effect_Static) ||
                (mode == ICLightingEffectModes.Effect_Off))
            {
                S_Args.IsEnabled = false;
                S_Args.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                S_Args.IsEnabled = true;
                S_Args.Visibility = System.Windows.Visibility.Visible;
                S_Args.Opacity = 0.9;
            }

            if (m_devMgmnt.IsSupported)
            {
                B_Args.IsEnabled = false;
                B_Args.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                switch (mode)
                {
                    case ICLightingEffectModes.Effect_Breathing:
                    case ICLightingEffectModes.Effect_Off:
                    case ICLightingEffectModes.Rainbow_Wave:
                        B_Args.IsEnabled = false;
                        B_Args.Visibility = System.Windows.Visibility.Hidden;
                        break;

                    default:
                        B_Args.IsEnabled = true;
                        B_Args.Visibility = System.Windows.Visibility.Visible;
                        B_Args.Opacity = 0.9;
                        break;
                }
            }
        }
        /// <summary>
        /// Adds or removes both slider handlers together.
        /// </summary>
        private void EnableEventHandler4BrightnessAndSpeed(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                B_Args.ValueChanged += new RoutedPropertyChangedEventHandler<double>(B_Args_ValueChanged);
                S_Args.ValueChanged += new RoutedPropertyChangedEventHandler<double>(S_Args_ValueChanged);
            }
            else
            {
                B_Args.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(B_Args_ValueChanged);
                S_Args.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(S_Args_ValueChanged);
            }
        }
        /// <summary>
        /// Stores the brightness slider value in the current Configuration, truncated toward zero
        /// (3.7 becomes 3), sends it and saves the profile. Events from senders that are not
        /// Pattern_Args are ignored.
        /// </summary>
        private void B_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double iValue = 0;

            if (!(sender is Pattern_Args_Usercontrol.Pattern_Args))
            {
                return;
            }

            iValue = e.NewValue;

            if (Configuration != null)
            {
                Configuration.BrightnessLv = (int)iValue;
                //This action should be at the last step
                Win32UpdateRgbControl(Configuration);
                UpdateProfile(Configuration);
            }
        }
        /// <summary>
        /// Same as B_Args_ValueChanged, but for SpeedLv.
        /// </summary>
        private void S_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double iValue = 0;

            if (!(sender is Pattern_Args_Usercontrol.Pattern_Args))
            {
                return;
            }

            iValue = e.NewValue;

            if (Configuration != null)
            {
                Configuration.SpeedLv = (int)iValue;
                //This action should be at the last step
                Win32UpdateRgbControl(Configuration);
                UpdateProfile(Configuration);
            }
        }

        /// <summary>
        /// Sends a full config to the active back end. The m_devMgmnt path splits LedColor0 into
        /// blue, green and red and passes speed and the numeric effect mode, but no brightness. The
        /// m_md2Coll path maps the mode with ConvertToIT8232LedMode and passes the color as an int
        /// together with speed and brightness. A null config throws ArgumentException.
        /// </summary>
        private void Win32UpdateRgbControl(ICLedConfig sourceArgs)
        {
            int iB = 0;
            int iG = 0;
            int iR = 0;

            ICLightingEffectModes pattern;
            IT8232_LedMode it8232pattern = default(IT8232_LedMode);

            if (sourceArgs == null)
            {
                throw new ArgumentException();
            }

            if (!IsAorusDevice)
            {
                LedConverter.ToColorValue(sourceArgs.LedColor0, out iB, out iG, out iR);

                m_devMgmnt.SetLEDEffect(iB, iG, iR, sourceArgs.SpeedLv, (int)sourceArgs.EffectMode, true);
            }
            else
            {
                m_loger.Info("Win32UpdateRgbControl IsAorusDevice is enter.");
                pattern = sourceArgs.EffectMode;
                it8232pattern = default(IT8232_LedMode);
                it8232pattern = ConvertToIT8232LedMode(pattern);
                m_md2Coll.SetLedEffect((int)it8232pattern, (int)(sourceArgs.LedColor0), sourceArgs.SpeedLv, sourceArgs.BrightnessLv);
            }
        }
        /// <summary>
        /// Sends a raw color as a fixed effect: mode 1 with speed 0 on m_devMgmnt, and mode 1 with
        /// speed 0 and brightness 2 on m_md2Coll.
        /// </summary>
        private void Win32UpdateRgbControl(uint newColor)
        {
            int iB = 0;
            int iG = 0;
            int iR = 0;

            if (!IsAorusDevice)
            {
                LedConverter.ToColorValue(newColor, out iB, out iG, out iR);

                m_devMgmnt.SetLEDEffect(iB, iG, iR, 0, 1, true);
            }
            else
            {
                m_md2Coll.SetLedEffect(1, (int)(newColor), 0, 2);
            }

        }

        /// <summary>
        /// Builds the fixed detail record for the m_devMgmnt path, or leaves it null when
        /// m_devMgmnt is missing or reports no support; sourceArgs is not read.
        /// </summary>
        private void RetrieveEneInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
        {
            destinationInfo = null;
            if (m_devMgmnt == null)
            {
                return;
            }

            if (!m_devMgmnt.IsSupported)
            {
                return;
            }

            destinationInfo = new ICLedOverallDetail();
            destinationInfo.Vendor = ICLedDeviceVendors.ENE;
            destinationInfo.DeviceType = ICLedDeviceTypes.Dram;
            destinationInfo.SupportMode = ICLightingSupportMode.Logo;
            destinationInfo.MemoryInfo.LedCount = new List<int>() { 0 };
            return;
        }

        /// <summary>
        /// Builds the fixed detail record for the m_md2Coll path with no checks; sourceArgs is not
        /// read. Both records report DeviceType Dram, the Logo support mode and a single LED count
        /// entry of 0, and differ only in Vendor.
        /// </summary>
        private void RetrieveAorusInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
        {
            destinationInfo = null;
            destinationInfo = new ICLedOverallDetail();
            destinationInfo.Vendor = ICLedDeviceVendors.Aorus;
            destinationInfo.DeviceType = ICLedDeviceTypes.Dram;
            destinationInfo.SupportMode = ICLightingSupportMode.Logo;
            destinationInfo.MemoryInfo.LedCount = new List<int>() { 0 };
            return;
        }

        /// <summary>
        /// Maps library effect modes to the m_md2Coll mode set. Effect_Off maps to STATIC; because
        /// the pattern handler has zeroed LedColor0 for off, a static effect with that color is
        /// sent. Any mode not listed becomes OFF.
        /// </summary>
        private IT8232_LedMode ConvertToIT8232LedMode(ICLightingEffectModes iPattern)
        {
            IT8232_LedMode mode = default(IT8232_LedMode);

            switch (iPattern)
            {
                case ICLightingEffectModes.Effect_Off:
                case ICLightingEffectModes.Effect_Static:
                    mode = IT8232_LedMode.STATIC;
                    break;

                case ICLightingEffectModes.Effect_Breathing:
                    mode = IT8232_LedMode.BREATH;
                    break;

                case ICLightingEffectModes.Effect_Flashing:
                    mode = IT8232_LedMode.FLASHING;
                    break;

                case ICLightingEffectModes.Effect_Music:
                    mode = IT8232_LedMode.MUSIC;
                    break;

                case ICLightingEffectModes.Rainbow:
                    mode = IT8232_LedMode.RAINBOW;
                    break;

                case ICLightingEffectModes.Rainbow_Wave:
                    mode = IT8232_LedMode.WAVE;
                    break;

                default:
                    mode = IT8232_LedMode.OFF;
                    break;
            }

            return mode;
        }

        /// <summary>
        /// Saves config under the currently selected combo box entry through the store's Add, the
        /// same call GenerateProfile uses.
        /// </summary>
        private void UpdateProfile(ICLedConfig config)
        {
            ICFileInfoIndex fileInfoIndex = null;

            fileInfoIndex = ProfileGroupSelection;
            UpdateProfileIndexTable(fileInfoIndex, config);
        }
        /// <summary>
        /// Merges a list read from the store into the combo box. Entries already present, matched
        /// by primary key, get their fields copied in place. New entries are cloned and inserted
        /// before the last existing entry, e.g. with three entries a new one goes to index 2. An
        /// empty combo box instead takes clones of all entries in order. The flagged entry, or the
        /// first, is then selected, and the add button is enabled once any entry exists.
        /// </summary>
        public void RefreshProfileInfos(List<ICFileInfoIndex> newUserConfiguration)
        {
            int index = 0;
            int selection = 0;
            int refIndex = 0;
            // An empty list leaves the combo box and its selection untouched.
            if (newUserConfiguration.Count == 0)
            {
                return;
            }
            if (UcProfileComboBox.Configurations.Count > 0)
            {
                //Update Non-User define
                foreach (var item in newUserConfiguration)
                {
                    index = ICFileInfoIndex.IndexOfPrimaryKey(UcProfileComboBox.Configurations, item);
                    if (index >= 0)
                    {
                        UcProfileComboBox.Configurations[index].KeyIndex = item.KeyIndex;
                        UcProfileComboBox.Configurations[index].APPIndex = item.APPIndex;
                        UcProfileComboBox.Configurations[index].Description = item.Description;
                        UcProfileComboBox.Configurations[index].CreatedTime = item.CreatedTime;
                        UcProfileComboBox.Configurations[index].IsSelected = item.IsSelected;
                    }
                    else
                    {
                        refIndex = UcProfileComboBox.Configurations.Count - 1;
                        UcProfileComboBox.Configurations.Insert(refIndex, (ICFileInfoIndex)item.Clone());
                    }
                }
            }
            else
            {
                //Update all
                foreach (var item in newUserConfiguration)
                {
                    UcProfileComboBox.Configurations.Add((ICFileInfoIndex)(item.Clone()));
                }
            }
            selection = ICFileInfoIndex.IndexOfSelection(newUserConfiguration);

            // Without a flagged entry, the first is selected.
            if (selection < 0)
            {
                selection = 0;
            }
            //Reset combox list
            UcProfileComboBox.SelectedIndex = selection;
            if (!UcProfileComboBox.IsEnabledAddButton)
            {
                UcProfileComboBox.IsEnabledAddButton = UcProfileComboBox.Configurations.Count > 0;
            }
        }
        #region Event handling
        /// <summary>
        /// Keeps Configuration in step with the combo box. On the first selection, when nothing was
        /// removed, it only points SelectedIndex at the added item's position in Configurations. On
        /// later changes it reads that profile, assigns a clone to Configuration and saves the
        /// entry.
        /// </summary>
        private void UcProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProfileComboBox userProfileComboBox = null;
            string message = string.Empty;
            int currentIndex = 0;
            ICLedConfig cfgOfSelectionChanged = null;

            userProfileComboBox = sender as ProfileComboBox;
            if (userProfileComboBox == null)
            {
                return;
            }
            m_loger.Info("UcProfileComboBox_SelectionChanged is enter.");

            if (Configuration == null)
            {
                return;
            }

            //For the first time, the e.RemovedItems.Count is empty
            if ((e.RemovedItems.Count == 0) && (e.AddedItems.Count > 0))
            {
                m_loger.Info("Loading for the first time, the e.RemovedItems.Count is empty");
                // IndexOf gives -1 when the added item is not an ICFileInfoIndex held in
                // Configurations.
                currentIndex = userProfileComboBox.Configurations.IndexOf(e.AddedItems[0] as ICFileInfoIndex);
                if (UcProfileComboBox.SelectedIndex != currentIndex)
                {
                    UcProfileComboBox.SelectedIndex = currentIndex;
                    return;
                }
            }
            else
            {
                RetrieveProfileConfig(ProfileGroupSelection, out cfgOfSelectionChanged);
                if ((Configuration != null) && (cfgOfSelectionChanged != null))
                {
                    Configuration = (ICLedConfig)(cfgOfSelectionChanged.Clone());
                }
                ChangeColorAreaRectangle(Configuration);

                UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
            }
        }
        /// <summary>
        /// Writes the current Configuration to the chosen file as XML; a failure is only logged.
        /// </summary>
        private void UcProfileComboBox_ExportButtonClick(object sender, ProfileExportButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            try
            {
                ICXmlGenerater.SerializeObjectToXML<ICLedConfig>(Configuration, e.NewFilePath);
            }
            catch (Exception ex)
            {
                m_loger.Info(ex);
            }
        }
        /// <summary>
        /// Reads a config from the chosen XML file and makes it the current Configuration, which
        /// sends it to the device. It then saves it under the selected profile. A failed read is
        /// logged and changes nothing.
        /// </summary>
        private void UcProfileComboBox_ImportButtonClick(object sender, ProfileImportButtonClickRoutedEventArgs e)
        {
            ICLedConfig key = null;

            if (!(sender is ProfileComboBox))
            {
                return;
            }
            try
            {
                key = ICXmlGenerater.SerializeObjectFromXML<ICLedConfig>(e.NewFilePath);
                Configuration = key;
                UpdateProfile(Configuration);
            }
            catch (Exception ex)
            {
                m_loger.Info(ex);
            }
        }
        /// <summary>
        /// Saves the edited entry, such as a new description, through UpdateGroup and marks the
        /// event handled.
        /// </summary>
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

            UpdateDescription4ProfileIndexTable(e.NewItem);

            e.Handled = true;
        }
        /// <summary>
        /// Copies the source profile group into the destination entry through the store. The result
        /// is only logged, and the event is marked handled either way.
        /// </summary>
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
        /// Deletes every removed entry from the store, then marks CurrentItem as selected and saves
        /// it. An empty RemovedItems list returns before the event is marked handled.
        /// </summary>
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

            if (e.RemovedItems.Count == 0)
            {
                //For the first item of combox, remove button is forbidden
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
        #endregion
        #region Profile manager Apis
        /// <summary>
        /// Creates the store once; later calls keep the existing one.
        /// </summary>
        private void InitProfileIndexTable()
        {
            if (m_profileManager != null)
            {
                return;
            }
            m_profileManager = new ICFunctionSimplePreference<ICLedConfig>(ICAPPTypes.APP_DOT2);
        }
        /// <summary>
        /// Clears the caller's list before reading, so repeated reads do not pile up entries. A
        /// null list returns at once, and with no store the list is left empty.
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
            if (m_profileManager == null)
            {
                return;
            }
            m_profileManager.Read(ref pUserConfiguration);
        }
        /// <summary>
        /// Passes the entry and config to the store's Add; returns false for a null config or a
        /// missing store.
        /// </summary>
        private bool UpdateProfileIndexTable(ICFileInfoIndex newFileInfoIndex, ICLedConfig newConfig)
        {
            bool result = false;

            if (newConfig == null)
            {
                return result;
            }

            if (m_profileManager == null)
            {
                return result;
            }
            result = m_profileManager.Add(newFileInfoIndex, newConfig);
            return result;
        }
        /// <summary>
        /// Removes each group in removeItems, then flags currentItem as selected and saves it. The
        /// result is only that of the final UpdateGroup, so a failed RemoveGroup is not reported.
        /// </summary>
        private bool RemoveProfileIndexTable(ICFileInfoIndex currentItem, IList<ICFileInfoIndex> removeItems)
        {
            bool result = false;
            if (currentItem == null)
            {
                return result;
            }
            if (removeItems == null || removeItems.Count == 0)
            {
                return result;
            }
            if (m_profileManager == null)
            {
                return result;
            }
            foreach (var item in removeItems)
            {
                m_profileManager.RemoveGroup(item);
            }
            currentItem.IsSelected = true;
            result = m_profileManager.UpdateGroup(currentItem);
            return result;
        }
        /// <summary>
        /// Saves targetItem's fields through UpdateGroup; a null item returns false.
        /// </summary>
        private bool UpdateDescription4ProfileIndexTable(ICFileInfoIndex targetItem)
        {
            bool result = false;
            if (targetItem == null)
            {
                return result;
            }
            result = m_profileManager.UpdateGroup(targetItem);
            return result;
        }
        /// <summary>
        /// Returns the store's CopyGroup result, or false for a missing item or store.
        /// </summary>
        private bool CopyProfileIndexTable(ICFileInfoIndex sourceItem, ICFileInfoIndex destinationItem)
        {
            bool result = false;

            if (sourceItem == null || destinationItem == null)
            {
                return result;
            }
            if (m_profileManager == null)
            {
                return result;
            }
            result = m_profileManager.CopyGroup(sourceItem, destinationItem);
            return result;
        }
        /// <summary>
        /// Reads the config stored for sourceItem. With no item or store, pCurrentConfig stays null
        /// and false is returned; otherwise it holds whatever ReadProfile produced.
        /// </summary>
        private bool RetrieveProfileConfig(ICFileInfoIndex sourceItem, out ICLedConfig pCurrentConfig)
        {
            bool result = false;
            pCurrentConfig = null;
            if (sourceItem == null)
            {
                return result;
            }
            if (m_profileManager == null)
            {
                return result;
            }
            result = m_profileManager.ReadProfile(sourceItem, out pCurrentConfig);
            return result;
        }

        #endregion

        #region Dependency Property event handling.
        /// <summary>
        /// Routes DeviceInfo changes to the instance handler. Exceptions, including a failed cast,
        /// are caught and dropped, so a bad value leaves the property set and the pattern list
        /// unchanged.
        /// </summary>
        private static void OnDeviceInfoPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            M2SSDPanel sender = null;
            ICLedOverallDetail newValue = null;

            sender = obj as M2SSDPanel;
            if (sender == null)
            {
                return;
            }
            try
            {
                newValue = (ICLedOverallDetail)(args.NewValue);
                sender.HandleOnDeviceInfoPropertyChanged(newValue);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Routes Configuration changes to HandleOnConfigurationPropertyChanged. An exception
        /// thrown there, such as from the device call at its end, is dropped; if it is thrown after
        /// the handlers were removed and before they are re-added, they stay removed.
        /// </summary>
        private static void OnConfigurationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            M2SSDPanel sender = null;
            ICLedConfig newValue = null;

            sender = obj as M2SSDPanel;
            if (sender == null)
            {
                return;
            }
            try
            {
                newValue = (ICLedConfig)(args.NewValue);
                sender.HandleOnConfigurationPropertyChanged(newValue);
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
