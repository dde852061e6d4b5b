/*
 * Drives the lighting of RGB memory modules from a WPF panel. A PeripheralDeviceManagement
 * instance, detected at construction, does the hardware writes, and an ICFunctionSimplePreference
 * store keeps named profile groups of ICLedConfig. The Configuration dependency property is the
 * hub: each new value runs HandleOnConfigurationPropertyChanged, which quietly updates the pattern
 * buttons, sliders, colour picker and swatch and then sends the settings to the modules. The
 * control event handlers instead edit Configuration in place, write it with Win32UpdateRgbControl
 * and save it with UpdateProfile, while profile selection, import, SyncDevice and
 * SetupDramSettingsByPowerResume reload Configuration from the selected group. Host sync colours
 * and suspend, resume and close messages go through SyncRGB and Message_handler, which share a few
 * flags to decide when to paint rainbow, ignore colours, blank the modules or restore the profile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Gigabyte.IC.Data.LED;
using Gigabyte.IC.Data.LED.Memory;
using Gigabyte.IC.Data.SMBIOS;
using Gigabyte.IC.Profile;
using Gigabyte.ULightingEffects.Devices;
using GBT_Comm_Fun;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using MB.CPNT.Internal.Languages;
using MB.CPNT.Internal.Utilities;
using Pattern_Args_Usercontrol;

using FIO = System.IO.File;
using MB.CPNT;
namespace MB.CPNT.Internal.LED
{
    /// <summary>
    /// Interaction logic for DramGenericPanel.xaml
    /// </summary>
    /// 
    public partial class DramGenericPanel : UserControl, IGBT_Usercontrol_Interface
    {
        //new add for DRAM Generic contorl
        public event GBT_Capability_Event_delegate device_Plug_Event;
        public event GBT_Capability_Event_delegate UI_Event;

        /// <summary>
        /// Windows message and power-broadcast codes tested by Message_handler; the two PBT_ values
        /// are compared with wParam of WM_POWERBROADCAST, while SC_CLOSE is compared with the
        /// message number itself.
        /// </summary>
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_APMSUSPEND = 0x0004;
        private const int PBT_APMRESUMESUSPEND = 0x0007;
        private const int SC_CLOSE = 0xF060;
        /// <summary>
        /// Top-byte value of a SyncRGB colour that asks for the rainbow effect instead of a static
        /// colour; for example uiColor 0x45000000 shifts down to 0x45, which is 69.
        /// </summary>
        private const byte System_LayoutChange = 69;


        /// <summary>
        /// The getter reads the dependency property through Dispatcher.InvokeAsync and waits on the
        /// operation, so a caller on another thread gets the value as read on the UI thread; the
        /// setter has no such marshalling, and SetValue from another thread throws.
        /// </summary>
        public List<Device_Capability_Desp> lstEventArgs
        {
            get 
            {
                List<Device_Capability_Desp> result = null;

                Dispatcher.InvokeAsync(() =>
                {
                    result = (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty);
                }).Wait(); 
                
                return result; 
            }
            set { SetValue(lstEventArgsProperty, value); }
        }
        #region Dependency Properties
        /// <summary>
        /// A new DeviceInfo value runs OnDeviceInfoPropertyChanged, which rebuilds the pattern
        /// buttons for the device's support mode and vendor; GetDramInfo sets it during
        /// construction. Until then reads return the default instance held by the metadata, which
        /// every panel shares.
        /// </summary>
        public static readonly DependencyProperty DeviceInfoProperty =
            DependencyProperty.Register("DeviceInfo", typeof(ICLedOverallDetail), typeof(DramGenericPanel),
                new PropertyMetadata(new ICLedOverallDetail(), OnDeviceInfoPropertyChanged));

        /// <summary>
        /// Each new value runs OnConfigurationPropertyChanged, which refreshes the controls and
        /// writes the settings to the modules; edits made through the controls change members of
        /// the current object instead and so do not trigger it.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty =
            DependencyProperty.Register("Configuration", typeof(ICLedConfig), typeof(DramGenericPanel),
                new PropertyMetadata(new ICLedConfig(), OnConfigurationPropertyChanged));

        /// <summary>
        /// Holds the locale name last applied by UICulture, which returns early when the new name
        /// equals this one, so the language dictionary and pattern buttons are rebuilt only on a
        /// real change.
        /// </summary>
        public static readonly DependencyProperty LocaleNameProperty =
            DependencyProperty.Register("LocaleName", typeof(string), typeof(DramGenericPanel),
                new PropertyMetadata("en-US"));

        /// <summary>
        /// Capability list passed by ref to UserControlConverter.GenerateRgbMemory in the
        /// constructor, which sets a list of the panel's own; until then, reads return the
        /// metadata's single default list, which every panel shares.
        /// </summary>
        public static readonly DependencyProperty lstEventArgsProperty =
            DependencyProperty.Register("lstEventArgs", typeof(List<Device_Capability_Desp>), typeof(DramGenericPanel),
                new PropertyMetadata(new List<Device_Capability_Desp>()));

        #endregion

        #region Instance Members
        /// <summary>
        /// Hardware access created by InitRamObjects; its IsSupported flag gates the writes, and
        /// Win32UpdateRgbControl throws when it is null or unsupported.
        /// </summary>
        private PeripheralDeviceManagement m_devMgmnt;
        /// <summary>
        /// One pattern-button collection reused by each Create_Sync_Pattern_But method: each clears
        /// and refills it, then hands the same instance to Pattern_Obj.
        /// </summary>
        private ObservableCollection<Pattern_But_Usercontrol.Pattern_Info> Sync_But;
        private CulturesHelper m_culturesHelper;
        /// <summary>
        /// Profile store for the memory colour setting, created lazily by InitProfileIndexTable on
        /// the first GetMemoryProfile call; most profile helpers return false while it is null.
        /// </summary>
        private ICFunctionSimplePreference<ICLedConfig> m_profileManager;
        /// <summary>
        /// Set once a close message has been handled; from then on a suspend leaves the modules lit
        /// instead of blanking them.
        /// </summary>
        private bool m_bReScClosedFlag { get; set; }
        /// <summary>
        /// True when the last SyncDevice list held a system device; SyncRGB then paints rainbow
        /// once before the first static colour, and a resume does not start the profile restore.
        /// </summary>
        private bool m_bSyncAllFlag { get; set; }
        /// <summary>
        /// True between suspend and resume; SyncRGB drops ordinary sync colours while it is set,
        /// though a layout-change request is still applied.
        /// </summary>
        private bool m_bSuspendFlag { get; set; }
        /// <summary>
        /// This flag and the next are chosen once, by CheckIntel800Flag and CheckAMD850Flag, from
        /// the board model name; SyncRGB uses them only to pick a delay for
        /// ICLedDeviceVendors.Kingston modules.
        /// </summary>
        private bool m_bLongTimeFlag { get; set; }
        private bool m_bSpecicalMb { get; set; }
        /// <summary>
        /// Records that the one-time rainbow of a sync-all session or a layout change has been
        /// sent; SyncDevice without a system device and a suspend clear it, so the next sync-all
        /// can paint rainbow again.
        /// </summary>
        private bool m_bExecutedRainbowFlag { get; set; }
        private NLog.Logger m_loger;
        #endregion

        #region Contryus
        /// <summary>
        /// Sets every flag before anything can read it, runs the two WMI model checks, creates the
        /// logger, and only then runs InitObjects, whose assignment of Configuration reaches
        /// HandleOnConfigurationPropertyChanged and logs through m_loger. When InitObjects fails,
        /// the capability list is left alone and the Loaded handler is never attached, so nothing
        /// is loaded or sent when the panel appears.
        /// </summary>
        public DramGenericPanel()
        {
            InitializeComponent();
            // In the designer the panel stops here, so no hardware, WMI or profile access happens
            // and every field keeps its default.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }
            List<Device_Capability_Desp> result = null;
            m_devMgmnt = null;
            m_profileManager = null;
            Sync_But = null;
            m_culturesHelper = null;
            HardwareInfo = new DramInfo();
            Start_point = new Point();
            IsDisposed = false;
            DevSyncCount = 0;
            m_bReScClosedFlag = false;
            m_bSyncAllFlag = false;
            m_bSuspendFlag = false;
            m_bExecutedRainbowFlag = false;
            m_bLongTimeFlag = CheckIntel800Flag();
            m_bSpecicalMb = CheckAMD850Flag();
            m_loger = InternalLogManager.Instance.GetCurrentClassLogger();
            
            m_loger.Info("DramGenericPanel is creating.");

            if (!InitObjects())
            {
                m_loger.Info("Init DramGenericPanel Objects is failed, it cause by spddump.exe or ycc dll not exist.");
                return;
            }
            // Each panel fills a list of its own, not the property's shared default. It is passed
            // by ref, and a replacement list assigned by GenerateRgbMemory would change only this
            // local, not the property.
            result = lstEventArgs = new List<Device_Capability_Desp>();
            UserControlConverter.GenerateRgbMemory(ref result);
            this.Loaded += DramGenericPanel_Loaded;
        }

        /// <summary>
        /// Runs on each Loaded event and restores the selected profile. Reading it into
        /// Configuration writes it to the modules through the property callback; the calls after
        /// that set the swatch, save the group entry, enable only the controls the effect uses and
        /// set the slider limits for the vendor. With no supported device it only shows the common
        /// pattern buttons.
        /// </summary>
        private void DramGenericPanel_Loaded(object sender, RoutedEventArgs e)
        {
            m_loger.Info("DramGenericPanel_Loaded is enter");
            ICLedConfig cfg = null;

            if ((m_devMgmnt == null) || (m_devMgmnt.IsSupported == false))
            {
                this.Create_Sync_Pattern_But_Common_Effect();
                return;
            }

            // With no selected group or a failed read, cfg stays null, and the Configuration built
            // by InitObjects is kept and used below.
            RetrieveProfileConfig(ProfileGroupSelection, out cfg);
            if ((Configuration != null) && (cfg != null))
            {
                Configuration = (ICLedConfig)cfg.Clone();
            }
            ChangeColorAreaRectangle(Configuration);

            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
            EnableUI4ColorPicker(Configuration.EffectMode);
            EnableUI4BrightnessAndSpeed(Configuration.EffectMode);
            // Slider maxima are set last, after any brightness and speed the property callback
            // pushed into B_Args and S_Args.
            ChangeBrightnessAndSpeedMax(DeviceInfo);
        }

        private void DramGenericPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            m_loger.Info("DramGenericPanel_Unloaded is enter");
        }
        #endregion

        #region DependencyProperty
        public ICLedOverallDetail DeviceInfo
        {
            get { return (ICLedOverallDetail)GetValue(DeviceInfoProperty); }
            set { SetValue(DeviceInfoProperty, value); }
        }

        private ICLedConfig Configuration
        {
            get { return (ICLedConfig)GetValue(ConfigurationProperty); }
            set { SetValue(ConfigurationProperty, value); }
        }

        /// <summary>
        /// Maps the combo box's SelectedIndex straight onto its Configurations list, so the two
        /// must stay in the same order; with nothing selected (index -1) it returns null, which the
        /// profile helpers treat as a failed read or update.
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
            get { return (string)GetValue(LocaleNameProperty); }
            set { SetValue(LocaleNameProperty, value); }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Filled by RetrieveHwInfos with the product type and the LED and DIMM counts.
        /// </summary>
        public DramInfo HardwareInfo { get; private set; }
        private Point Start_point { get; set; }

        public bool IsDisposed { get; protected set; }


        #endregion

        #region Moved from ULE.ECGeneric.cs
        /// <summary>
        /// lsDevInfo - save devices information which shows the information of sync ledcount which device have!!
        /// </summary>
        private int DevSyncCount { get; set; }


        /// <summary>
        /// SyncUI - NA now!
        /// </summary>
        /// <param name="DevInfo"></param>
        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
        }

        /// <summary>
        /// Takes a JSON array of ICLedConfig, logs each entry and sends only the first to the
        /// modules. Configuration and the saved profile are left as they were, so the next profile
        /// reload replaces this effect. An empty array fails at configs[0] with an index exception,
        /// and a JSON null makes configs null so the loop throws.
        /// </summary>
        public void SyncWebUI(String UI_Ini_Device_Args_string)
        {
            ICLedConfig config = new ICLedConfig();
            m_loger.Info("UI_Ini_Device_Args_string: " + UI_Ini_Device_Args_string);
            List<ICLedConfig> configs = JsonConvert.DeserializeObject<List<ICLedConfig>>(UI_Ini_Device_Args_string);
            foreach (ICLedConfig cfg in configs)
            {
                m_loger.Debug(String.Format(
                    "Dram Generic EffectMode:{0} ,briLv: {1}, SpeedLv: {2}, ledColor0: {3}",
                    cfg.EffectMode, cfg.BrightnessLv, cfg.SpeedLv,
                    cfg.LedColor0));
            }
            
            config = configs[0];
            Win32UpdateRgbControl(config);
        }

        /// <summary>
        /// SyncDevice
        /// </summary>
        /// <param name="lsDevInfo"></param>
        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
            // Scans the device list and stops at the first system device; if one is present the
            // panel enters sync-all mode and leaves the profile alone. Otherwise sync-all ends,
            // the rainbow marker is cleared and the selected profile is read back into
            // Configuration, which writes it to the modules. DevSyncCount keeps the list size for
            // SyncRGB's delay choice; an empty list gives 0 and clears sync-all.
            bool syncAllDevFlag = false;
            ICLedConfig currentConfig = null;
            String m_ReportInfoStr = String.Format("SyncDevice count={0} ", lsDevInfo.Count);

            m_loger.Info(m_ReportInfoStr);
            DevSyncCount = lsDevInfo.Count;
            foreach (Device_Sync_Info item in lsDevInfo)
            {
                syncAllDevFlag = (item.Device_Category_ID == Category_ID_Enum.System_Device_ID);
                if (syncAllDevFlag) { break; }
            }
            m_bSyncAllFlag = syncAllDevFlag;
            if (syncAllDevFlag) { return; }

            if (m_bExecutedRainbowFlag)
            {
                m_bExecutedRainbowFlag = false;
            }
            // With no selected group the read gives null, and Configuration keeps its current
            // value, which is still painted into the swatch below.
            RetrieveProfileConfig(ProfileGroupSelection, out currentConfig);
            if ((Configuration != null) && (currentConfig != null))
            {
                Configuration = (ICLedConfig)currentConfig.Clone();
            }
            ChangeColorAreaRectangle(Configuration);
            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
        }

        /// <summary>
        /// SyncRGB
        /// </summary>
        /// <param name="uiColor"></param>
        public void SyncRGB(uint uiColor)
        {
            // Applies a host sync colour: the top byte selects the mode, and the whole value, top
            // byte included, becomes LedColor0. For example 0x00FF8000 gives mode 0 and, outside
            // suspend, a static write at brightness 9 and speed 5, the maxima
            // ChangeBrightnessAndSpeedMax gives most vendors. Neither Configuration nor the
            // profile changes, so the controls keep showing the stored profile.
            byte syncMode = 0;
            

            // Without a supported device the colour is dropped before anything is logged.
            if (m_devMgmnt.IsSupported == false)
            {
                return;
            }

            // The mask keeps bits 24 to 31 and the shift brings them down to 0 to 255, e.g.
            // 0x45123456 becomes 0x45.
            syncMode = (byte)((uiColor & 0xff000000) >> 24);
            String m_ReportInfoStr = String.Format("SyncRGB uiColor={0:x}, syncMode={1} ", uiColor, syncMode);

            m_loger.Info(m_ReportInfoStr);
            // A layout change is applied even during suspend and in any sync mode, and it marks
            // the rainbow as sent, so sync-all does not repeat it.
            if (syncMode == System_LayoutChange)
            {
                var tempConfig = new ICLedConfig();

                tempConfig.BrightnessLv = 9;
                tempConfig.SpeedLv = 5;
                tempConfig.EffectMode = ICLightingEffectModes.Rainbow;
                Win32UpdateRgbControl(tempConfig);
                m_bExecutedRainbowFlag = true;
                return;
            }

            // While suspended, every other sync colour is ignored, so the blank state written at
            // suspend stays in place.
            if (!m_bSuspendFlag)
            {
                var tempConfig = new ICLedConfig();

                tempConfig.BrightnessLv = 9;
                tempConfig.SpeedLv = 5;
                // tempConfig is reused for the static write below, so the rainbow step and the
                // colour write share brightness 9 and speed 5.
                if ((m_bSyncAllFlag == true) && (m_bExecutedRainbowFlag == false))
                {
                    tempConfig.EffectMode = ICLightingEffectModes.Rainbow;
                    Win32UpdateRgbControl(tempConfig);
                    m_bExecutedRainbowFlag = true;
                    m_ReportInfoStr = "SyncRGB ExecutedRainbow";
                    m_loger.Info(m_ReportInfoStr);
                }

                tempConfig.LedColor0 = uiColor;
                tempConfig.EffectMode = ICLightingEffectModes.Static;
                // For ICLedDeviceVendors.Kingston modules, the calling thread sleeps before the
                // write: 50 ms when exactly one device is synced, otherwise 22 ms or 15 ms
                // according to the board flags, and no delay when neither flag is set.
                if (DeviceInfo.Vendor == ICLedDeviceVendors.Kingston)
                {
                    if (DevSyncCount == 1)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    else if (m_bLongTimeFlag)
                    {
                        System.Threading.Thread.Sleep(22);
                    }
                    else if (m_bSpecicalMb)
                    {
                        System.Threading.Thread.Sleep(15);
                    }
                }
                Win32UpdateRgbControl(tempConfig);
            }
        }
        /// <summary>
        /// Variant of SyncRGB that writes the colour into Configuration itself, clearing LedColor1
        /// and LedColor2, with no one-time rainbow step and a 2 ms fallback delay. Because members
        /// are changed in place the Configuration callback does not run, so the controls are not
        /// refreshed, and nothing is saved to the profile.
        /// </summary>
        public void SyncRGB_org(uint uiColor)
        {
            byte syncMode = 0;


            if (m_devMgmnt.IsSupported == false)
            {
                return;
            }

            syncMode = (byte)((uiColor & 0xff000000) >> 24);
            String m_ReportInfoStr = String.Format("SyncRGB uiColor={0:x}, syncMode={1} ", uiColor, syncMode);

            m_loger.Info(m_ReportInfoStr);
            if (syncMode == System_LayoutChange)
            {
                var tempConfig = new ICLedConfig();

                tempConfig.BrightnessLv = 9;
                tempConfig.SpeedLv = 5;
                tempConfig.EffectMode = ICLightingEffectModes.Rainbow;
                Win32UpdateRgbControl(tempConfig);
                return;
            }

            if (!m_bSuspendFlag)
            {
                Configuration.LedColor0 = uiColor;
                Configuration.LedColor1 = 0;
                Configuration.LedColor2 = 0;
                Configuration.BrightnessLv = 9;
                Configuration.SpeedLv = 5;
                Configuration.EffectMode = ICLightingEffectModes.Static;
                if (DeviceInfo.Vendor == ICLedDeviceVendors.Kingston)
                {
                    if (DevSyncCount == 1)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    else if (m_bLongTimeFlag)
                    {
                        System.Threading.Thread.Sleep(22);
                    }
                    else
                    {                        
                        System.Threading.Thread.Sleep(2);
                    }
                }
                Win32UpdateRgbControl(Configuration);
            }
        }

        /// <summary>
        /// Being async void, it returns to its caller at the await, so calling it does not delay
        /// the caller; the 30 ms wait only postpones the method's own empty end.
        /// </summary>
        private async void DelayTimer10m()
        {
            await Task.Delay(30);
        }

        /// <summary>
        /// Ignores devpath and always returns false with a fresh Device_Capability_Desp, so this
        /// panel claims no USB device.
        /// </summary>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            bool result = false;
            devInfo = null;

            devInfo = new Device_Capability_Desp();

            return result;
        }

        /// <summary>
        /// Maps the culture to a locale name and a resource file, and returns early when the locale
        /// is unchanged. Otherwise it swaps the language dictionary, rebuilds the pattern buttons
        /// with the same vendor rules as HandleOnDeviceInfoPropertyChanged, and passes the culture
        /// to both sliders. Devices in support mode All3 get no rebuilt list here.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            CultureInfo originalCultureInfo = new CultureInfo("en-US");

            string tempLocaleName = string.Empty;
            string exportFileName = string.Empty;
            if (m_culturesHelper == null) { m_culturesHelper = new CulturesHelper(); }
            m_culturesHelper.ToFileName(CurrentUICulture, out tempLocaleName, out exportFileName);
            // Compares case-sensitively under en-US rules; a culture that maps to the current
            // LocaleName returns here without touching resources, buttons or sliders.
            if (String.Compare(tempLocaleName, LocaleName, false, originalCultureInfo) == 0) { return; }
            LocaleName = tempLocaleName;
            LoadLanguageFile(exportFileName);
            #region Pattern layout with language temperaly
            Pattern_Obj.Set_Lang(CurrentUICulture);

            if (DeviceInfo.SupportMode == ICLightingSupportMode.All)
            {
                if ((DeviceInfo.Vendor == ICLedDeviceVendors.Corsair) || (DeviceInfo.Vendor == ICLedDeviceVendors.CorsairNuvoton))
                {
                    Create_Sync_Pattern_But_Common_Effect_Corsair();
                }
                else if (DeviceInfo.Vendor == ICLedDeviceVendors.Nuvoton)
                {
                    Create_Sync_Pattern_But_Common_Effect();
                }
                else if (DeviceInfo.Vendor == ICLedDeviceVendors.Kingston)
                {
                    Create_Sync_Pattern_But_Common_Effect_Kingston();
                }
                else if (DeviceInfo.Vendor == ICLedDeviceVendors.Sonix)
                {
                    Create_Sync_Pattern_But_Common_Effect_Sonix();
                }
                else
                {
                    Create_Sync_Pattern_But_Common_Effect();
                }
            }
            else if (DeviceInfo.SupportMode == ICLightingSupportMode.All2)
            {
                Create_Sync_Pattern_But_Ite_Effect();
            }
            #endregion
            B_Args.LocaleName = CurrentUICulture;
            S_Args.LocaleName = CurrentUICulture;
        }

        /// <summary>
        /// Looks up the resource whose key is the given key prefixed with LED_, e.g. STATIC becomes
        /// LED_STATIC; a missing key or a non-string resource yields null, since TryFindResource
        /// returns null and the as cast does too.
        /// </summary>
        private string GetMultiLanguage(string key)
        {
            string result = string.Empty;
            string resourceKey = string.Empty;

            resourceKey = string.Format("LED_{0}", key);

            return TryFindResource(resourceKey) as string;
        }

        #endregion

        #region Private Method
        /// <summary>
        /// Replaces slot 0 of the merged dictionaries, which the XAML fills with an empty
        /// dictionary, so switching language swaps one dictionary instead of stacking them; later
        /// resource lookups then see the new strings.
        /// </summary>
        private void LoadLanguageFile(string languagefileName)
        {
            this.Resources.MergedDictionaries[0] = new ResourceDictionary() { Source = new Uri((languagefileName), UriKind.RelativeOrAbsolute) };
        }
        #endregion


        /// <summary>
        /// Handles window messages forwarded by the host. On resume it clears the suspend flag and,
        /// outside sync-all, restores the selected profile after a one-second timer. On suspend it
        /// blanks the modules unless a close was already handled, then marks suspend and clears the
        /// rainbow marker. On close it reloads the profile without a black write and sets the flag
        /// that skips later blanking.
        /// </summary>
        public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
        {
            int wParamInt32 = 0;
            m_loger.Info("DRAM Generic Message_handler is enter");
            if (message == WM_POWERBROADCAST)
            {
                m_loger.Info("DRAM Generic Message_handler WM_POWERBROADCAST is enter");
                wParamInt32 = wParam.ToInt32();
                if (wParamInt32 == PBT_APMRESUMESUSPEND)
                {
                    m_bSuspendFlag = false;
                    m_loger.Info("DRAM Generic Message_handler PBT_APMRESUMESUSPEND is enter");
                    if (!m_bSyncAllFlag)
                    {
                        // The restore waits on a DispatcherTimer instead of running at once; in
                        // sync-all mode the next SyncRGB colour sets the modules instead.
                        StartPowerResumeTimer(TimeSpan.FromMilliseconds(SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS));
                    }
                    
                }
                if (wParamInt32 == PBT_APMSUSPEND)
                {
                    m_loger.Info("DRAM Generic Message_handler PBT_APMSUSPEND is enter");
                    if (!m_bReScClosedFlag)
                    {
                        var blackConf = new ICLedConfig();

                        // A disabled effect with zero colours, speed and brightness is the blank
                        // state sent before suspend.
                        blackConf.EffectMode = ICLightingEffectModes.Disable;
                        blackConf.LedColor0 = 0;
                        blackConf.LedColor1 = 0;
                        blackConf.LedColor2 = 0;
                        blackConf.SpeedLv = 0;
                        blackConf.BrightnessLv = 0;

                       Win32UpdateRgbControl(blackConf);
                    }
                    // The suspend flag is set even when blanking was skipped, so SyncRGB ignores
                    // colours until resume either way.
                    m_bSuspendFlag = true;
                    m_bExecutedRainbowFlag = false;
                    m_loger.Info("DRAM Generic Message_handler PBT_APMSUSPEND is END");
                    return;
                }
            }
            else if (message == SC_CLOSE)
            {
                m_loger.Info("DRAM Generic Message_handler SC_CLOSE is enter");
                // Passing false reloads the stored profile, which the Configuration callback
                // writes to the modules, and skips the black write, so the profile's effect is the
                // last thing sent on close.
                SetupDramSettingsByPowerResume(false);
                m_loger.Info("DRAM Generic Message_handler SC_CLOSE is END");
                m_bReScClosedFlag = true;
            }

        }

        /// <summary>
        /// Message_handler
        /// </summary>
        /// <param name="message"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        public void Message_handler_ORG(int message, IntPtr wParam, IntPtr lParam)
        {
            // Variant of Message_handler without the shared flags. A close reloads the profile and
            // then sends static black to every vendor except ICLedDeviceVendors.CorsairNuvoton, a
            // resume always starts the restore timer, and a suspend always blanks the modules.
            int wParamInt32 = 0;

            m_loger.Info("Dram Generic Message_handler is enter");
            if (message == SC_CLOSE)
            {
                SetupDramSettingsByPowerResume(true);
            }

            if (message != WM_POWERBROADCAST)
            {
                return;
            }

            wParamInt32 = wParam.ToInt32();
            if (wParamInt32 == PBT_APMRESUMESUSPEND)
            {
                StartPowerResumeTimer(TimeSpan.FromMilliseconds(SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS));
            }
            else if (wParamInt32 == PBT_APMSUSPEND)
            {
                m_loger.Info("Dram Generic PBT_APMSUSPEND is enter");
                var blackConf = new ICLedConfig();

                blackConf.EffectMode = ICLightingEffectModes.Disable;
                blackConf.LedColor0 = 0;
                blackConf.LedColor1 = 0;
                blackConf.LedColor2 = 0;
                blackConf.SpeedLv = 0;
                blackConf.BrightnessLv = 0;
                Win32UpdateRgbControl(blackConf);
            }
        }

        public System.Windows.Controls.Page Get_Setting_Page()
        {
            return null;
        }

        #region IDispose Members

        /// <summary>
        /// Dispose(bool) only sets IsDisposed; a second call finds it set and does nothing more.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                this.IsDisposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Parses the message as a JSON object, takes its Ext_Desp value, re-parses that text as an
        /// array and returns the Value of the first element whose Key is szParam, or null when none
        /// has it. For {"Ext_Desp":[{"Key":"szParam","Value":"7"}]} it returns "7"; a missing
        /// Ext_Desp makes the indexer return null, and ToString then throws a
        /// NullReferenceException.
        /// </summary>
        private static string GetSzParamValue(string szMsg1)
        {
            return JsonConvert.DeserializeObject<JArray>(
                    JsonConvert.DeserializeObject<JObject>(szMsg1)["Ext_Desp"]
                    .ToString()).FirstOrDefault(item => item["Key"]?.ToString() == "szParam")?["Value"]?.ToString();
        }

        #region private Methodos
        /// <summary>
        /// Builds the initial state in a fixed order: device detection, so no profile store is
        /// touched without supported hardware, then the current profile, Configuration, DeviceInfo
        /// and finally the combo box list. Returns false when the device is unsupported, when the
        /// regenerated profile cannot be read, or when device information cannot be read.
        /// </summary>
        private bool InitObjects()
        {
            bool bRetVal = false;
            List<ICFileInfoIndex> fileInfoTbl = null;
            ICLedConfig devCfg = null;

            bRetVal = InitRamObjects();
            if (!bRetVal) { return bRetVal; }

            bRetVal = GetMemoryProfile(out fileInfoTbl, out devCfg);
            // A non-empty store with no readable selected group is discarded: every group is
            // removed and GetMemoryProfile runs again, finds an empty table and generates the
            // default profile.
            if ((devCfg == null) && (fileInfoTbl.Count != 0))
            {
                //remove the old groups
                foreach(ICFileInfoIndex item in fileInfoTbl)
                {
                    m_profileManager.RemoveGroup(item);
                }
                fileInfoTbl = null;
                devCfg = null;
                bRetVal = GetMemoryProfile(out fileInfoTbl, out devCfg);
                if ((!bRetVal) || (devCfg == null))
                {
                    return bRetVal;
                }
            }

            // Configuration is assigned before DeviceInfo, so its callback maps the effect to a
            // pattern button using the metadata's default DeviceInfo; the hardware write goes
            // through the m_devMgmnt that is already detected.
            Configuration = devCfg;

            bRetVal = GetDramInfo();
            if (!bRetVal) { return bRetVal; }

            // The table read by GetMemoryProfile fills the combo box; selecting its flagged entry
            // there raises SelectionChanged.
            RefreshProfileInfos(fileInfoTbl);
            bRetVal = true;
            return bRetVal;
        }

        /// <summary>
        /// Creates the store if needed and reads the group table. An empty table gets a default
        /// group, which is then read back into fileInfoTbl; otherwise the selected group's config
        /// is loaded. When no group is flagged as selected, devCfg stays null and false is
        /// returned, which InitObjects answers by removing every group.
        /// </summary>
        private bool GetMemoryProfile(out List<ICFileInfoIndex> fileInfoTbl, out ICLedConfig devCfg)
        {
            bool bRetVal = false;
            ICFileInfoIndex pCurrentGroup = null;
            int selectionIndex = 0;

            InitProfileIndexTable();
            fileInfoTbl = new List<ICFileInfoIndex>();
            RetrieveProfileIndexTable(ref fileInfoTbl);
            devCfg = null;
            if (fileInfoTbl.Count == 0)
            {
                bRetVal = GenerateProfile(out devCfg);
                RetrieveProfileIndexTable(ref fileInfoTbl);
            }
            else
            {
                selectionIndex = ICFileInfoIndex.IndexOfSelection(fileInfoTbl);
                if (selectionIndex >= 0)
                {
                    pCurrentGroup = fileInfoTbl[selectionIndex];
                    bRetVal = RetrieveProfileConfig(pCurrentGroup, out devCfg);
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Creates the device manager with an empty argument and reports whether memory lighting is
        /// supported; the manager is kept even when unsupported, so later IsSupported checks see
        /// false rather than a null reference.
        /// </summary>
        private bool InitRamObjects()
        {

            m_devMgmnt = PeripheralDeviceManagement.CreateInstance("");
            return m_devMgmnt.IsSupported;
        }

        /// <summary>
        /// Reads vendor, type, support mode and LED counts; assigning the copy to DeviceInfo runs
        /// OnDeviceInfoPropertyChanged, which builds the pattern buttons. Returns false only when
        /// Win32RetrieveInformation returns null, which it does without a supported device.
        /// </summary>
        private bool GetDramInfo()
        {
            bool bRetVal = false;
            ICLedOverallDetail devInfo = null;

            Win32RetrieveInformation(null, out devInfo);
            if (devInfo == null) { return bRetVal; }
            DeviceInfo = (ICLedOverallDetail)devInfo.Clone();
            bRetVal = true;
            return bRetVal;
        }

        /// <summary>
        /// Builds the default profile, a rainbow at brightness 2 and speed 2 with stored colour
        /// 0x00ff0000, registers it as group key 0 with that key's default description, marks it
        /// selected, and returns whether the store accepted it. pCurrentConfigs is set even when
        /// the store rejects the group.
        /// </summary>
        private bool GenerateProfile(out ICLedConfig pCurrentConfigs)
        {
            ICLedConfig argsConfig = null;
            ICFileInfoIndex newInfoIndex = null;
            string szDescription = null;

            pCurrentConfigs = new ICLedConfig();
            argsConfig = new ICLedConfig()
            {
                BrightnessLv = 2,
                SpeedLv = 2,
                EffectMode = ICLightingEffectModes.Rainbow,
                LedColor0 = 0x00ff0000,
            };
            pCurrentConfigs = argsConfig;
            newInfoIndex = new ICFileInfoIndex();
            newInfoIndex.KeyIndex = 0;
            newInfoIndex.APPIndex = ICAPPTypes.MemoryColorSetting;
            CulturesHelper.GetProfileDefaultDescription(newInfoIndex.KeyIndex, out szDescription);
            newInfoIndex.Description = szDescription;
            newInfoIndex.IsSelected = true;
            return UpdateProfileIndexTable(newInfoIndex, pCurrentConfigs);
        }

        /// <summary>
        /// Fills the shared button list with the six common effects, static, pulse, flash, cycle,
        /// wave and off; used for ICLedDeviceVendors.Nuvoton, for vendors with no list of their
        /// own, and when Loaded finds no supported device.
        /// </summary>
        private void Create_Sync_Pattern_But_Common_Effect()
        {
            Pattern_But_Usercontrol.Pattern_Info Temp = null;

            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Static;
            Temp.PatternName = ("STATIC");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Pulse;
            Temp.PatternName = ("PULSE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Flash;
            Temp.PatternName = ("FLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Cycle;
            Temp.PatternName = ("CYCLE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Wave;
            Temp.PatternName = ("WAVE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Off;
            Temp.PatternName = ("OFF");
            Sync_But.Add(Temp);

            this.Pattern_Obj.Pattern_List_Property = Sync_But;



        }

        /// <summary>
        /// Button list for support mode All2: thirteen effects, adding double flash, two wave
        /// variants, colour strobe, droplet, colour droplet, cascade and colour cascade to static,
        /// pulse, flash, cycle and off.
        /// </summary>
        private void Create_Sync_Pattern_But_Ite_Effect()
        {
            Pattern_But_Usercontrol.Pattern_Info Temp = null;

            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Static;
            Temp.PatternName = ("STATIC");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Pulse;
            Temp.PatternName = ("PULSE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Flash;
            Temp.PatternName = ("FLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_DoubleFlash;
            Temp.PatternName = ("DFLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Cycle;
            Temp.PatternName = ("CYCLE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Wave1;
            Temp.PatternName = ("WAVE1");
            Sync_But.Add(Temp);
            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Wave2;
            Temp.PatternName = ("WAVE2");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_ColorStrob;
            Temp.PatternName = ("COLOR STROBE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Droplet;
            Temp.PatternName = ("DROPLET");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_ColorDroplet;
            Temp.PatternName = ("COLOR DROPLET");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Cascade;
            Temp.PatternName = ("CASCADE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_ColorCasade;
            Temp.PatternName = ("COLOR CASCADE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Off;
            Temp.PatternName = ("OFF");
            Sync_But.Add(Temp);

            this.Pattern_Obj.Pattern_List_Property = Sync_But;
        }

        /**
        * Support 6 effect corsair pattern.
        */
        private void Create_Sync_Pattern_But_Common_Effect_Corsair()
        {
            // Same as the common list but with double flash in place of wave; chosen for
            // ICLedDeviceVendors.Corsair and ICLedDeviceVendors.CorsairNuvoton in support mode
            // All.
            Pattern_But_Usercontrol.Pattern_Info Temp = null;

            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Static;
            Temp.PatternName = ("STATIC");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Pulse;
            Temp.PatternName = ("PULSE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Flash;
            Temp.PatternName = ("FLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_DoubleFlash;
            Temp.PatternName = ("DFLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Cycle;
            Temp.PatternName = ("CYCLE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Off;
            Temp.PatternName = ("OFF");
            Sync_But.Add(Temp);

            this.Pattern_Obj.Pattern_List_Property = Sync_But;
        }

        /**
        * Support 7 effect nuvoton pattern.
        * static,pulse,flash,dflash,cycle,rainbow,off.
        */
        private void Create_Sync_Pattern_But_Common_Effect_Nuvoton()
        {
            Pattern_But_Usercontrol.Pattern_Info Temp = null;

            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Static;
            Temp.PatternName = ("STATIC");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Pulse;
            Temp.PatternName = ("PULSE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Flash;
            Temp.PatternName = ("FLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_DoubleFlash;
            Temp.PatternName = ("DFLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Cycle;
            Temp.PatternName = ("CYCLE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Rainbow;
            Temp.PatternName = "RAINBOW";
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Off;
            Temp.PatternName = ("OFF");
            Sync_But.Add(Temp);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }

        /**
        * Support 7 effect kingston pattern.
        * static,pulse,flash,cycle,wave,wave2,off.
        */
        private void Create_Sync_Pattern_But_Common_Effect_Kingston()
        {
            Pattern_But_Usercontrol.Pattern_Info Temp = null;

            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Static;
            Temp.PatternName = ("STATIC");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Pulse;
            Temp.PatternName = ("PULSE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Flash;
            Temp.PatternName = ("FLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Cycle;
            Temp.PatternName = ("CYCLE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Wave;
            Temp.PatternName = ("WAVE");
            Sync_But.Add(Temp);

            // WAVE2 here is Type_KingstonWave2, a different UiPatterns value from the Type_Wave2
            // behind the All2 list's WAVE2 button.
            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_KingstonWave2;
            Temp.PatternName = ("WAVE2");
            Sync_But.Add(Temp);            

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Off;
            Temp.PatternName = ("OFF");
            Sync_But.Add(Temp);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }

        /// <summary>
        /// Same seven buttons as the ICLedDeviceVendors.Kingston list, including Type_KingstonWave2
        /// for WAVE2.
        /// </summary>
        private void Create_Sync_Pattern_But_Common_Effect_Sonix()
        {
            Pattern_But_Usercontrol.Pattern_Info Temp = null;

            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Static;
            Temp.PatternName = ("STATIC");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Pulse;
            Temp.PatternName = ("PULSE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Flash;
            Temp.PatternName = ("FLASH");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Cycle;
            Temp.PatternName = ("CYCLE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Wave;
            Temp.PatternName = ("WAVE");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_KingstonWave2;
            Temp.PatternName = ("WAVE2");
            Sync_But.Add(Temp);

            Temp = new Pattern_But_Usercontrol.Pattern_Info();
            Temp.PatternType = (int)UiPatterns.Type_Off;
            Temp.PatternName = ("OFF");
            Sync_But.Add(Temp);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }

        /// <summary>
        /// Paints the swatch: rainbow-type effects get the shared rainbow gradient resource and
        /// every other effect a solid brush of LedColor0. FindResource throws when the key is
        /// missing, so the null check only covers a resource that is not a LinearGradientBrush, in
        /// which case the swatch keeps its previous fill.
        /// </summary>
        private void ChangeColorAreaRectangle(ICLedConfig newConfig)
        {
            LinearGradientBrush checkedInfo = null;

            switch (newConfig.EffectMode)
            {
                case ICLightingEffectModes.Rainbow:
                case ICLightingEffectModes.CorsairND00:
                case ICLightingEffectModes.CorsairND01:
                case ICLightingEffectModes.CorsairND03:
                case ICLightingEffectModes.CorsairND05:
                case ICLightingEffectModes.IteRainbow:
                    checkedInfo = this.FindResource("Gbt.CPNT.Brushes.Rainbow") as LinearGradientBrush;
                    if (checkedInfo != null)
                    {
                        ColorAreaRectangle.Fill = checkedInfo;
                        return;
                    }
                    break;
                default:
                    System.Windows.Media.Color tempColor = LedConverter.ToMediaColor(newConfig.LedColor0);
                    ColorAreaRectangle.Fill = new SolidColorBrush(tempColor);
                    break;
            }
        }

        /// <summary>
        /// Solid-colour overload that skips the effect check and paints the given colour as is.
        /// </summary>
        private void ChangeColorAreaRectangle(System.Windows.Media.Color newMediaColor)
        {
            ColorAreaRectangle.Fill = new SolidColorBrush(newMediaColor);
        }

        /// <summary>
        /// Chooses the pattern list from support mode and vendor. In mode All, the two Corsair
        /// values get the six-button list with double flash, ICLedDeviceVendors.Kingston and
        /// ICLedDeviceVendors.Sonix get their seven-button lists, and other vendors get the common
        /// list. All2 gets the thirteen-button list, and any other mode, All3 included, leaves the
        /// buttons unchanged.
        /// </summary>
        private void HandleOnDeviceInfoPropertyChanged(ICLedOverallDetail args)
        {
            if (args.SupportMode == ICLightingSupportMode.All)
            {
                if ((args.Vendor == ICLedDeviceVendors.Corsair) || (args.Vendor == ICLedDeviceVendors.CorsairNuvoton))
                {
                    Create_Sync_Pattern_But_Common_Effect_Corsair();
                    return;
                }
                
                if (args.Vendor == ICLedDeviceVendors.Nuvoton)
                {
                    Create_Sync_Pattern_But_Common_Effect();
                    return;
                }
                if (args.Vendor == ICLedDeviceVendors.Kingston)
                {
                    Create_Sync_Pattern_But_Common_Effect_Kingston();
                    return;
                }
                if (args.Vendor == ICLedDeviceVendors.Sonix)
                {
                    Create_Sync_Pattern_But_Common_Effect_Sonix();
                    return;
                }
                Create_Sync_Pattern_But_Common_Effect();
            }
            else if (args.SupportMode == ICLightingSupportMode.All2)
            {
                Create_Sync_Pattern_But_Ite_Effect();
            }
        }

        /// <summary>
        /// Mirrors a newly assigned configuration into the controls, then writes Configuration to
        /// the modules. A null value is ignored, so the previous settings stay on the hardware.
        /// </summary>
        private void HandleOnConfigurationPropertyChanged(ICLedConfig args)
        {
            bool bFlag = false;
            UiPatterns checkedInfo = UiPatterns.Type_Default;

            if (args == null) { return; }
            m_loger.Info("HandleOnConfigurationPropertyChanged is enter");
            // Handlers are detached while the controls are set, so the pattern, colour and slider
            // updates below do not each write to the modules and save the profile; one detach and
            // one reattach per handler leave the XAML subscriptions as they were.
            EnableEventHandler4ucColorPicker(bFlag);
            EnableEventHandler4Pattern_ButUserControl(bFlag);
            EnableEventHandler4BrightnessAndSpeed(bFlag);


            // The effect maps to a button index through the converter for the support mode: All2
            // and All3 have their own tables, and every other mode uses the general one.
            if (DeviceInfo.SupportMode == ICLightingSupportMode.All2)
            {
                checkedInfo = PatternConverter.ToIteUiPattern(args.EffectMode);
            }
            else if (DeviceInfo.SupportMode == ICLightingSupportMode.All3)
            {
                checkedInfo = PatternConverter.ToIteW3SmallUiPattern(args.EffectMode);
            }
            else
            {
                checkedInfo = PatternConverter.ToGenUiPattern((UleLightingEffectModes)args.EffectMode);
            }
            Pattern_Obj.Set_But_Selected((int)checkedInfo);
            B_Args.Value = args.BrightnessLv;
            S_Args.Value = args.SpeedLv;
            ChangeColorAreaRectangle(args);
            System.Windows.Media.Color temp = LedConverter.ToMediaColor(args.LedColor0);
            Color_Area_Control.SetColor(temp);

            bFlag = true;
            EnableEventHandler4ucColorPicker(bFlag);
            EnableEventHandler4Pattern_ButUserControl(bFlag);
            EnableEventHandler4BrightnessAndSpeed(bFlag);


            string m_ReportInfoStr = String.Format("Brightness={0}, Speed={1}, Mode={2}",
                args.BrightnessLv, args.SpeedLv, args.EffectMode);
                                                   

            // Configuration, not args, is written; when this runs from the property callback both
            // refer to the value just assigned. A failed write, including the
            // NotSupportedException raised without a supported device, comes after the handlers
            // are reattached and is swallowed by OnConfigurationPropertyChanged.
            Win32UpdateRgbControl(Configuration);
        }

        /// <summary>
        /// This handler and the next two only log their entry.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            m_loger.Info("ResetButton_Click is enter");
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            m_loger.Info("DefaultButton_Click is enter");
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            m_loger.Info("ApplyButton_Click is enter");
        }

        /// <summary>
        /// Reloads the selected profile into Configuration, which through the property callback
        /// repaints the controls and rewrites the modules, and saves the group entry back. Returns
        /// false with nothing changed when no group is selected or the read fails. With
        /// bIsCloseWindowMsg true, every vendor except ICLedDeviceVendors.CorsairNuvoton then gets
        /// a static black write, which comes after the profile write and so is what the modules
        /// keep.
        /// </summary>
        private bool SetupDramSettingsByPowerResume(bool bIsCloseWindowMsg = false)
        {
            bool bRetVal = false;
            ICLedConfig newConfig = null;
            
            bRetVal = RetrieveProfileConfig(ProfileGroupSelection, out newConfig);

            if (bRetVal == false)
            {
                return bRetVal;
            }
            if ((Configuration != null) && (newConfig != null))
            {
                Configuration = (ICLedConfig)newConfig.Clone();
            }
            ChangeColorAreaRectangle(Configuration);

            UpdateDescription4ProfileIndexTable(ProfileGroupSelection);

            if (DeviceInfo.Vendor != ICLedDeviceVendors.CorsairNuvoton)
            {
                if (bIsCloseWindowMsg)
                {
                    m_loger.Info("SetupDramSettingsByPowerResume - SetLEDEffect2 to black ");
                    m_devMgmnt.SetLEDEffect2(
                        (int)ICLightingEffectModes.Static,
                        0x000000, 0, 0, true, true);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Each call creates its own DispatcherTimer that ticks on the UI thread, and the tick
        /// handler stops it, so it fires once; two resumes in a row give two timers and two profile
        /// restores.
        /// </summary>
        private void StartPowerResumeTimer(TimeSpan newInterval)
        {
            DispatcherTimer objTimer = new DispatcherTimer();

            objTimer.Tick += new EventHandler(PowerModeResumeTimer_Tick);
            objTimer.Interval = newInterval;
            objTimer.Start();
        }

        /// <summary>
        /// Stops the sender before restoring, so the one-shot timer never fires again; a sender
        /// that is not a DispatcherTimer is ignored.
        /// </summary>
        private void PowerModeResumeTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer objTimer = null;
            
            objTimer = sender as DispatcherTimer;
            if (objTimer == null)
            {
                return;
            }
            objTimer.Stop();
            SetupDramSettingsByPowerResume();
        }

        /// <summary>
        /// Enables the picker only for the seven single-colour effects listed; any other effect,
        /// rainbow and Disable included, dims it to half opacity and disables it.
        /// </summary>
        private void EnableUI4ColorPicker(ICLightingEffectModes mode)
        {
            switch (mode)
            {
                case ICLightingEffectModes.Static:
                case ICLightingEffectModes.Pulse:
                case ICLightingEffectModes.Flash:
                case ICLightingEffectModes.Cycle:
                case ICLightingEffectModes.WaveRight:
                case ICLightingEffectModes.IteDoubleFlash:
                case ICLightingEffectModes.IteDroplet:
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
        /// A new delegate for the same method compares equal to an existing one, so the -= removes
        /// a handler added either here or by the XAML.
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
        /// Stores the picked colour in LedColor0, writes the effect to the modules and saves it to
        /// the selected group. The swatch is redrawn only for the listed effects, so a rainbow-type
        /// effect keeps its gradient while the stored colour still changes; this list adds Disable
        /// and leaves out IteDroplet compared with EnableUI4ColorPicker.
        /// </summary>
        private void UserControl1_OnColorChange(object sender, Color_Setting_Usercontrol.ColorEvent e)
        {
            uint colorValue = e.Color_Value;

            if ((Configuration == null) || (m_devMgmnt.IsSupported == false))
            {
                return;
            }
            Configuration.LedColor0 = colorValue;
            
            if ((Configuration.EffectMode == ICLightingEffectModes.Static) ||
                (Configuration.EffectMode == ICLightingEffectModes.Pulse) ||
                (Configuration.EffectMode == ICLightingEffectModes.Flash) ||
                (Configuration.EffectMode == ICLightingEffectModes.Cycle) ||
                (Configuration.EffectMode == ICLightingEffectModes.Disable) ||
                (Configuration.EffectMode == ICLightingEffectModes.WaveRight) ||
                (Configuration.EffectMode == ICLightingEffectModes.IteDoubleFlash))

            {
                ChangeColorAreaRectangle(Configuration);
            }
            Win32UpdateRgbControl(Configuration);
            UpdateProfile(Configuration);
        }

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
        /// Turns a button's pattern type into an effect using the converter for the support mode,
        /// updates which controls are enabled and adjusts the colours, then shows, writes and saves
        /// the result. Without a supported device the effect stays Undefined.
        /// </summary>
        private void UserControl1_OnPatternChange(object sender, Pattern_But_Usercontrol.PatternEvent e)
        {
            int type = e.Pattern_Type;
            ICLightingEffectModes effectMode = ICLightingEffectModes.Undefined;

            if (Configuration == null) { return; }
            if ((m_devMgmnt != null) && m_devMgmnt.IsSupported)
            {
                if (DeviceInfo.SupportMode == ICLightingSupportMode.All2) { effectMode = PatternConverter.ToIteLedMode(type); }
                else if (DeviceInfo.SupportMode == ICLightingSupportMode.All3) { effectMode = PatternConverter.ToIteW3SmallLedMode(type); }
                else { effectMode = (ICLightingEffectModes)PatternConverter.ToLibLedMode(type); }
            }
            EnableUI4ColorPicker(effectMode);
            EnableUI4BrightnessAndSpeed(effectMode);
            Configuration.EffectMode = effectMode;
            // Disable parks the colour in LedColor1 and zeroes LedColor0: with LedColor0
            // 0x00FF0000, OFF gives LedColor0 0 and LedColor1 0x00FF0000, and a following STATIC
            // finds LedColor0 empty, restores 0x00FF0000 and clears LedColor1. Pressing OFF twice
            // keeps the parked colour because LedColor0 is already 0, and 0xff000000 also counts
            // as empty.
            if (effectMode == ICLightingEffectModes.Disable)
            {
                if (Configuration.LedColor0 != 0)
                {
                    Configuration.LedColor1 = Configuration.LedColor0;
                }
                Configuration.LedColor0 = 0;
            }
            else
            {
                if ((Configuration.LedColor0 == 0) || (Configuration.LedColor0 == 0xff000000))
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


        /// <summary>
        /// Shows or hides the sliders by vendor group and effect; in every group, speed is hidden
        /// for Static and Disable. Brightness is always hidden for
        /// ICLedDeviceVendors.CorsairNuvoton and ICLedDeviceVendors.Nuvoton, hidden only for
        /// Disable with ICLedDeviceVendors.Sonix, and hidden for Disable, Pulse and IteRainbow with
        /// other vendors. Hidden sliders are also disabled and set to half opacity.
        /// </summary>
        private void EnableUI4BrightnessAndSpeed(ICLightingEffectModes mode)
        {
            if ((DeviceInfo.Vendor == ICLedDeviceVendors.CorsairNuvoton) || (DeviceInfo.Vendor == ICLedDeviceVendors.Nuvoton))
            {
                switch (mode)
                {
                    case ICLightingEffectModes.Static:
                    case ICLightingEffectModes.Disable:
                        S_Args.IsEnabled = false;
                        S_Args.Visibility = Visibility.Collapsed;
                        S_Args.Opacity = 0.5;
                        break;
                    default:
                        S_Args.IsEnabled = true;
                        S_Args.Visibility = Visibility.Visible;
                        S_Args.Opacity = 0.9;
                        break;

                }

                B_Args.IsEnabled = false;
                if (B_Args.Visibility != Visibility.Collapsed)
                {
                    B_Args.Visibility = Visibility.Collapsed;
                }
                B_Args.Opacity = 0.5;
            }
            else if (DeviceInfo.Vendor == ICLedDeviceVendors.Sonix)
            {
                switch (mode)
                {
                    case ICLightingEffectModes.Static:
                    case ICLightingEffectModes.Disable:
                        S_Args.IsEnabled = false;
                        S_Args.Visibility = Visibility.Collapsed;
                        S_Args.Opacity = 0.5;
                        break;
                    default:
                        S_Args.IsEnabled = true;
                        S_Args.Visibility = Visibility.Visible;
                        S_Args.Opacity = 0.9;
                        break;
                }

                switch (mode)
                {
                    case ICLightingEffectModes.Disable:
                        B_Args.IsEnabled = false;
                        B_Args.Visibility = Visibility.Collapsed;
                        B_Args.Opacity = 0.5;
                        break;
                    default:
                        B_Args.IsEnabled = true;
                        B_Args.Visibility = Visibility.Visible;
                        B_Args.Opacity = 0.9;
                        break;
                }
            }
            else
            {
                switch (mode)
                {
                    case ICLightingEffectModes.Static:
                    case ICLightingEffectModes.Disable:
                        S_Args.IsEnabled = false;
                        S_Args.Visibility = Visibility.Collapsed;
                        S_Args.Opacity = 0.5;
                        break;
                    default:
                        S_Args.IsEnabled = true;
                        S_Args.Visibility = Visibility.Visible;
                        S_Args.Opacity = 0.9;
                        break;
                }

                switch (mode)
                {
                    case ICLightingEffectModes.Disable:
                    case ICLightingEffectModes.Pulse:
                    case ICLightingEffectModes.IteRainbow:
                        B_Args.IsEnabled = false;
                        B_Args.Visibility = Visibility.Collapsed;
                        B_Args.Opacity = 0.5;
                        break;
                    default:
                        B_Args.IsEnabled = true;
                        B_Args.Visibility = Visibility.Visible;
                        B_Args.Opacity = 0.9;
                        break;
                }
            }
        }

        /// <summary>
        /// ICLedDeviceVendors.Sonix gets a maximum of 4 on both sliders; other vendors get 9 for
        /// brightness and 5 for speed, the same values SyncRGB sends.
        /// </summary>
        private void ChangeBrightnessAndSpeedMax(ICLedOverallDetail deviceInfo)
        {
            if (deviceInfo.Vendor == ICLedDeviceVendors.Sonix)
            {
                B_Args.Maximum = 4;
                S_Args.Maximum = 4;
            }
            else
            {
                B_Args.Maximum = 9;
                S_Args.Maximum = 5;
            }
        }

        private void EnableEventHandler4BrightnessAndSpeed(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                B_Args.ValueChanged += B_Args_ValueChanged;
                S_Args.ValueChanged += S_Args_ValueChanged;
            }
            else
            {
                B_Args.ValueChanged -= B_Args_ValueChanged;
                S_Args.ValueChanged -= S_Args_ValueChanged;
            }
        }
        /// <summary>
        /// Slider values are truncated to whole levels, e.g. 3.7 becomes 3, then written to the
        /// modules and saved to the selected group. A change is ignored when the sender is not a
        /// Pattern_Args, when Configuration is null or when the device is unsupported.
        /// </summary>
        private void B_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Pattern_Args Temp = sender as Pattern_Args;
            double temp;

            if (Temp == null)
            {
                return;
            }
            temp = e.NewValue;
            if ((Configuration == null) || (m_devMgmnt.IsSupported == false))
            {
                return;
            }
            Configuration.BrightnessLv = (int)temp;
            Win32UpdateRgbControl(Configuration);
            UpdateProfile(Configuration);
        }
        /// <summary>
        /// Same path as the brightness handler, but for SpeedLv.
        /// </summary>
        private void S_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Pattern_Args Temp = sender as Pattern_Args;
            double temp;

            if (Temp == null)
            {
                return;
            }
            temp = e.NewValue;
            if ((Configuration == null) || (m_devMgmnt.IsSupported == false))
            {
                return;
            }
            Configuration.SpeedLv = (int)temp;
            Win32UpdateRgbControl(Configuration);
            UpdateProfile(Configuration);
        }

        /// <summary>
        /// Settings reach the modules only through SetLEDEffect2, which gets effect, LedColor0,
        /// speed and brightness in that order. It throws NotSupportedException without a supported
        /// device and ArgumentException for null, so callers outside the property callbacks see
        /// these exceptions. In the default unchecked context the uint colour wraps when cast to
        /// int: 0xFF000000 goes out as -16777216, while values below 0x80000000 pass unchanged.
        /// </summary>
        private void Win32UpdateRgbControl(ICLedConfig sourceArgs)
        {
            if ((m_devMgmnt == null) || (m_devMgmnt.IsSupported == false))
            {
                throw new NotSupportedException();
            }
            if (sourceArgs == null)
            {
                throw new ArgumentException();
            }
            m_devMgmnt.SetLEDEffect2(
                (int)sourceArgs.EffectMode,
                (int)sourceArgs.LedColor0,
                sourceArgs.SpeedLv,
                sourceArgs.BrightnessLv,
                true, true);
        }

        /// <summary>
        /// Returns null without a supported device; otherwise builds the detail from
        /// RetrieveHwInfos. The vendor is cast between two enums by number, so UleMemDeviceVendor
        /// and ICLedDeviceVendors must keep matching values, and the LED counts are appended to the
        /// new detail's MemoryInfo list.
        /// </summary>
        private void Win32RetrieveInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
        {
            UleMemDeviceVendor vendor = UleMemDeviceVendor.Unknown;
            ICLedDeviceTypes deviceType = ICLedDeviceTypes.ICLedUnknown;
            ICLightingSupportMode supportMode = ICLightingSupportMode.None;
            ICLedMemoryInfo memoryInfo = new ICLedMemoryInfo();

            destinationInfo = null;
            if ((m_devMgmnt == null) || (m_devMgmnt.IsSupported == false))
            {
                return;
            }
            destinationInfo = new ICLedOverallDetail();
            RetrieveHwInfos(
                 ref vendor, ref deviceType, ref supportMode, ref memoryInfo);
            destinationInfo.Vendor = (ICLedDeviceVendors)vendor;
            destinationInfo.DeviceType = deviceType;
            destinationInfo.SupportMode = supportMode;
            foreach (int item in memoryInfo.LedCount)
            {
                destinationInfo.MemoryInfo.LedCount.Add(item);
            }
        }

        /// <summary>
        /// Derives support mode and LED layout from the detected vendor: the three vendors in the
        /// first test use All2, UleMemDeviceVendor.IteW3Small uses All3 and the rest use All.
        /// HardwareInfo.ProductType is set only for those first three vendors.
        /// </summary>
        private void RetrieveHwInfos(
            ref UleMemDeviceVendor vendor,
            ref ICLedDeviceTypes type,
            ref ICLightingSupportMode supportmode,
            ref ICLedMemoryInfo memoryInfo)
        {
            int cnt_Dimm = 0;
            int cnt_Leds = 0;

            if ((m_devMgmnt == null) || (m_devMgmnt.IsSupported == false))
            {
                return;
            }
            vendor = m_devMgmnt.Manufacturer;
            type = m_devMgmnt.Type;
            if ((vendor == UleMemDeviceVendor.GSkill) ||
                (vendor == UleMemDeviceVendor.Kingston) || 
                (vendor == UleMemDeviceVendor.Sonix))
            {
                if (vendor == UleMemDeviceVendor.Sonix)
                {
                    HardwareInfo.ProductType = DramProductTypes.SelteviaIte;
                }
                if ((vendor == UleMemDeviceVendor.Kingston) || 
                    (vendor == UleMemDeviceVendor.GSkill))
                {
                    HardwareInfo.ProductType = DramProductTypes.SelteviaNuvoton;
                }

                supportmode = ICLightingSupportMode.All2;
            }
            else if (vendor == UleMemDeviceVendor.IteW3Small)
            {
                supportmode = ICLightingSupportMode.All3;
            }
            else
            {
                supportmode = ICLightingSupportMode.All;
            }
            // The LED list starts with one zero entry. For the two vendors tested next, a
            // successful capability query pads it to one entry per LED across all DIMMs: 4 DIMMs
            // of 5 LEDs give k = 19, so 20 entries in all, and a product of 0 leaves the single
            // entry. A failed query keeps one entry and leaves HardwareInfo's counts unset; other
            // vendors record a LedCount of 1.
            memoryInfo.LedCount = new List<int>() { 0 };
            if ((vendor == UleMemDeviceVendor.Gigabyte) || (vendor == UleMemDeviceVendor.Sonix))
            {
                if (vendor == UleMemDeviceVendor.Sonix)
                {
                    HardwareInfo.ProductType = DramProductTypes.SelteviaIte;
                }
                if (m_devMgmnt.MemENEGetLedCapability(ref cnt_Dimm, ref cnt_Leds) == 0)
                {
                    HardwareInfo.LedCount = cnt_Leds;
                    HardwareInfo.DimmCount = cnt_Dimm;
                    for (int i = 0, k = (cnt_Dimm * cnt_Leds)-1; i < k; i++)
                    {
                        memoryInfo.LedCount.Add(0);
                    }
                    return;
                }
            }
            else
            {
                HardwareInfo.LedCount = memoryInfo.LedCount.Count;
            }
        }

        /// <summary>
        /// Saves a config under the currently selected group through the store's Add and discards
        /// the result; a null selection is passed on as it is.
        /// </summary>
        private void UpdateProfile(ICLedConfig config)
        {
            ICFileInfoIndex newFileInfo = null;

            newFileInfo = ProfileGroupSelection;
            UpdateProfileIndexTable(newFileInfo, config);
        }

        /// <summary>
        /// Merges a table into the combo box: matching entries are updated in place, new ones are
        /// inserted, and an empty combo box gets a copy of every entry. It then selects the table's
        /// flagged entry, or the first when none is flagged, which raises SelectionChanged when the
        /// index changes. An empty table changes nothing.
        /// </summary>
        public void RefreshProfileInfos(List<ICFileInfoIndex> newUserConfiguration)
        {
            int index;
            int selectedIndex;
            int maxIndex;

            if (newUserConfiguration.Count == 0)
            {
                return;
            }
            if (UcProfileComboBox.Configurations.Count > 0)
            {
                foreach (var item in newUserConfiguration)
                {
                    // Entries match by primary key; a match has its key, app type, description,
                    // creation time and selection flag overwritten with the incoming values.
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
                        // maxIndex is Count - 1, so a new entry goes just before the current last
                        // entry, e.g. at index 2 when three entries exist.
                        maxIndex = UcProfileComboBox.Configurations.Count - 1;
                        UcProfileComboBox.Configurations.Insert(
                            maxIndex,
                            (ICFileInfoIndex)item.Clone());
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
            // The index comes from the incoming table but is applied to the combo box list, so the
            // two line up only when their orders match.
            selectedIndex = ICFileInfoIndex.IndexOfSelection(newUserConfiguration);
            if (selectedIndex < 0) { selectedIndex = 0; }
            UcProfileComboBox.SelectedIndex = selectedIndex;
            // The Add button is only switched on here, never off.
            if (UcProfileComboBox.IsEnabledAddButton == false)
            {
                UcProfileComboBox.IsEnabledAddButton = (UcProfileComboBox.Configurations.Count > 0);
            }
        }
        #endregion
        #region ProfileComboBox Event Methods
        /// <summary>
        /// A first selection (nothing removed) only makes SelectedIndex agree with the added item;
        /// if they differ it resets the index and returns, and that assignment raises
        /// SelectionChanged again. Any other change reloads the newly selected group into
        /// Configuration, which repaints the controls and writes the modules, and saves the group
        /// entry. Selections are ignored while Configuration is null.
        /// </summary>
        private void UcProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProfileComboBox comboBox = null;
            string m_ReportInfoStr = string.Empty;
            int selectedIndex = 0;
            ICLedConfig currentConfig = null;

            comboBox = sender as ProfileComboBox;
            if (comboBox == null) { return; }
            m_loger.Info("UcProfileComboBox_SelectionChanged is enter.");
            if (Configuration == null)
            {
                return;
            }
            if ((e.RemovedItems.Count == 0) && (e.AddedItems.Count > 0))
            {
                m_loger.Info("Loading for the first time, the e.RemovedItems.Count is empty");
                // IndexOf returns -1 when the added item is not in Configurations, and assigning
                // -1 clears the selection.
                selectedIndex = comboBox.Configurations.IndexOf(e.AddedItems[0] as ICFileInfoIndex);
                if (UcProfileComboBox.SelectedIndex != selectedIndex)
                {
                    UcProfileComboBox.SelectedIndex = selectedIndex;
                    return;
                }
            }
            else
            {
                RetrieveProfileConfig(ProfileGroupSelection, out currentConfig);
                if ((Configuration != null) && (currentConfig != null))
                {
                    Configuration = (ICLedConfig)currentConfig.Clone();
                }
                ChangeColorAreaRectangle(Configuration);
                UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
            }
        }
        /// <summary>
        /// Writes the current Configuration to the chosen path as XML; any failure is logged and
        /// the panel carries on.
        /// </summary>
        private void UcProfileComboBox_ExportButtonClick(object sender, ProfileExportButtonClickRoutedEventArgs e)
        {
            ProfileComboBox comboBox = null;

            comboBox = sender as ProfileComboBox;
            if (comboBox == null) { return; }
            try
            {
                ICXmlGenerater.SerializeObjectToXML<ICLedConfig>(Configuration, e.NewFilePath);
            }
            catch (Exception ex)
            {
                m_loger.Error(ex);
            }
        }

        /// <summary>
        /// Reads a config from XML, makes it the current Configuration, which writes it to the
        /// modules, and saves it under the selected group. A failed read logs the exception and
        /// leaves Configuration as it was. If the read returns null, the property callback ignores
        /// it and UpdateProfileIndexTable turns down the null config.
        /// </summary>
        private void UcProfileComboBox_ImportButtonClick(object sender, ProfileImportButtonClickRoutedEventArgs e)
        {
            ICLedConfig newConfig = null;
            ProfileComboBox comboBox = null;

            comboBox = sender as ProfileComboBox;
            if (comboBox == null) { return; }
            try
            {
                newConfig = ICXmlGenerater.SerializeObjectFromXML<ICLedConfig>(e.NewFilePath);
                Configuration = newConfig;
                UpdateProfile(Configuration);
            }
            catch (Exception ex)
            {
                m_loger.Error(ex);
            }
        }

        /// <summary>
        /// Saves the edited group entry, such as a new description, to the store and marks the
        /// routed event handled so it stops routing.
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
        /// Asks the store to copy the source group to the destination group; the outcome is only
        /// logged, and the event is marked handled either way.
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
        /// Removes every listed group from the store, then marks the current item selected and
        /// saves it; nothing happens when no group is listed.
        /// </summary>
        private void UcProfileComboBox_RemoveButtonClick(object sender, ProfileRemoveButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }
            if ((e.CurrentItem == null))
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
        #endregion
        #region "Profile methods"
        /// <summary>
        /// Creates the store only once; later calls keep the existing instance.
        /// </summary>
        private void InitProfileIndexTable()
        {
            if (m_profileManager != null)
            {
                return;
            }

            m_profileManager = new ICFunctionSimplePreference<ICLedConfig>(ICAPPTypes.MemoryColorSetting);
        }

        /// <summary>
        /// Clears the caller's list before reading, so repeated reads replace rather than append; a
        /// null list is left alone, and without a store the list comes back empty.
        /// </summary>
        private void RetrieveProfileIndexTable(
            ref List<ICFileInfoIndex> pUserConfiguration)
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
        /// Passes a group entry and its config to the store's Add; GenerateProfile uses it for the
        /// new default group and UpdateProfile for the selected one. Returns false when the config
        /// is null or the store does not exist.
        /// </summary>
        private bool UpdateProfileIndexTable(
            ICFileInfoIndex newFileInfoIndex,
            ICLedConfig newConfig)
        {
            bool bRetVal = false;

            if (newConfig == null)
            {
                return bRetVal;
            }
            if (m_profileManager == null)
            {
                return bRetVal;
            }
            bRetVal = m_profileManager.Add(newFileInfoIndex, newConfig);
            return bRetVal;
        }

        /// <summary>
        /// Removes the listed groups, then saves currentItem with IsSelected set, so the remaining
        /// entry is stored as the selected group; only the result of that last update is returned.
        /// </summary>
        private bool RemoveProfileIndexTable(
            ICFileInfoIndex currentItem,
            IList<ICFileInfoIndex> removeItems)
        {
            bool bRetVal = false;

            if ((currentItem == null) || (removeItems == null) || (removeItems.Count == 0))
            {
                return bRetVal;
            }
            if (m_profileManager == null)
            {
                return bRetVal;
            }
            foreach (var removeItem in removeItems)
            {
                m_profileManager.RemoveGroup(removeItem);
            }
            currentItem.IsSelected = true;
            bRetVal = m_profileManager.UpdateGroup(currentItem);
            return bRetVal;
        }

        /// <summary>
        /// Saves the entry's fields to the store and returns false for a null entry; it calls
        /// m_profileManager without a null check, so it relies on GetMemoryProfile having created
        /// the store.
        /// </summary>
        private bool UpdateDescription4ProfileIndexTable(
            ICFileInfoIndex targetItem)
        {
            bool bRetVal = false;

            if (targetItem == null)
            {
                return bRetVal;
            }
            bRetVal = m_profileManager.UpdateGroup(targetItem);
            return bRetVal;
        }

        /// <summary>
        /// Asks the store to copy one group to another; returns false for a null item or a missing
        /// store.
        /// </summary>
        private bool CopyProfileIndexTable(
            ICFileInfoIndex sourceItem,
            ICFileInfoIndex destinationItem)
        {
            bool bRetVal = false;

            if ((sourceItem == null) || (destinationItem == null))
            {
                return bRetVal;
            }
            if (m_profileManager == null)
            {
                return bRetVal;
            }
            bRetVal = m_profileManager.CopyGroup(sourceItem, destinationItem);
            return bRetVal;
        }

        /// <summary>
        /// Reads the config saved for a group; pCurrentConfig is null and the result false when the
        /// item is null or the store is missing, and a failed store read also returns false.
        /// </summary>
        private bool RetrieveProfileConfig(
            ICFileInfoIndex sourceItem,
            out ICLedConfig pCurrentConfig)
        {
            bool bRetVal = false;

            pCurrentConfig = null;
            if (sourceItem == null)
            {
                return bRetVal;
            }
            if (m_profileManager == null)
            {
                return bRetVal;
            }
            bRetVal = m_profileManager.ReadProfile(sourceItem, out pCurrentConfig);
            return bRetVal;
        }
        #endregion

        #region DependencyProperty Event Method
        /// <summary>
        /// Static callback for DeviceInfo changes; it forwards the new value to the instance and
        /// logs and swallows any exception, so a failure while building the pattern buttons is not
        /// raised to the caller.
        /// </summary>
        private static void OnDeviceInfoPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DramGenericPanel Temp = null;
            ICLedOverallDetail temp2 = null;

            Temp = obj as DramGenericPanel;
            if (Temp == null) { return; }
            try
            {
                temp2 = (ICLedOverallDetail)args.NewValue;
                Temp.HandleOnDeviceInfoPropertyChanged(temp2);
            }
            catch (Exception ex)
            {
                Temp.m_loger.Info(ex);
            }
        }

        /// <summary>
        /// Static callback for Configuration changes; any exception from the handler, including a
        /// failed hardware write, is logged and discarded, so assigning Configuration never throws
        /// from here.
        /// </summary>
        private static void OnConfigurationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DramGenericPanel Temp = null;
            ICLedConfig temp2 = null;

            Temp = obj as DramGenericPanel;
            if (Temp == null) { return; }
            try
            {
                temp2 = (ICLedConfig)args.NewValue;
                Temp.HandleOnConfigurationPropertyChanged(temp2);
            }
            catch (Exception ex)
            {
                Temp.m_loger.Info(ex);
            }
        }
        #endregion

        #region Util
        /// <summary>
        /// Reads the board model name from WMI and returns true when it contains either of the two
        /// model substrings tested; IndexOf(string) here is culture-sensitive and case-sensitive.
        /// </summary>
        private bool CheckIntel800Flag()
        {
            bool bflag = false;
            string cpuname = string.Empty;
            SMBIOSdata cpu = new SMBIOSdata();
            cpuname = cpu.GetModelNamefromWMI();
            if (cpuname.IndexOf("Z890") >= 0 || cpuname.IndexOf("B860") >= 0)
            {
                bflag = true;
            }

            return bflag;
        }

        /// <summary>
        /// Makes its own WMI query, separate from CheckIntel800Flag's, and tests a single model
        /// substring; the result becomes m_bSpecicalMb.
        /// </summary>
        private bool CheckAMD850Flag()
        {
            bool bflag = false;
            string cpuname = string.Empty;
            SMBIOSdata cpu = new SMBIOSdata();
            cpuname = cpu.GetModelNamefromWMI();
            if (cpuname.IndexOf("B850") >= 0)
            {
                bflag = true;
            }

            return bflag;
        }

        #endregion

    }
}
