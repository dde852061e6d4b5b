/*
 * Drives the RGB lighting of memory modules through a peripheral device manager and keeps LED
 * settings (effect mode, color, brightness, speed) per profile group in a preference store. On
 * construction it opens the device, loads or creates the selected profile, reads hardware details
 * into DeviceInfo and fills the profile combo box. Setting DeviceInfo rebuilds the effect-button
 * list for the detected support mode and vendor, while assigning Configuration refreshes the
 * controls and writes the settings to the device. User edits change the current Configuration in
 * place, then write to the device and save to the selected group. The host calls the interface
 * methods to sync colors, switch language and forward window messages, which turn LEDs off on
 * suspend and reload the profile after resume or close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.LED;
using Gigabyte.IC.Data.LED.Memory;
using Gigabyte.IC.Profile;
using MB.CPNT.Internal.Languages;
using MB.CPNT.Internal.Utilities;
using NLog;
using Gigabyte.ULightingEffects.Devices;
using System.Collections.ObjectModel;
using Pattern_But_Usercontrol;

namespace MB.CPNT.Internal.LED
{
    public partial class DramGenericPanel : UserControl, IGBT_Usercontrol_Interface
    {
        #region Variables
        /// <summary>
        /// Registered with a change callback, so assigning DeviceInfo, which GetDramInfo does once,
        /// rebuilds the effect-button list through HandleOnDeviceInfoPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty DeviceInfoProperty = DependencyProperty.Register("DeviceInfo", typeof(ICLedOverallDetail), typeof(DramGenericPanel),
        new PropertyMetadata(new ICLedOverallDetail(), new PropertyChangedCallback(OnDeviceInfoPropertyChanged)));

        /// <summary>
        /// Assigning a new ICLedConfig runs HandleOnConfigurationPropertyChanged, which resets the
        /// controls and writes the settings to the device. Changing fields of the current object in
        /// place does not run it, which is why the edit handlers write and save explicitly.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(ICLedConfig), typeof(DramGenericPanel),
        new PropertyMetadata(new ICLedConfig(), new PropertyChangedCallback(OnConfigurationPropertyChanged)));

        /// <summary>
        /// Holds the language file name last applied by UICulture; a request whose resolved file
        /// name equals the current value, initially "en-US", is skipped.
        /// </summary>
        public static readonly DependencyProperty LocaleNameProperty = DependencyProperty.Register("LocaleName", typeof(string), typeof(DramGenericPanel),
        new PropertyMetadata("en-US"));

        public static readonly DependencyProperty lstEventArgsProperty = DependencyProperty.Register("lstEventArgs", typeof(List<Device_Capability_Desp>), typeof(DramGenericPanel),
        new PropertyMetadata(new List<Device_Capability_Desp>()));
        /// <summary>
        /// Reused collection behind the effect buttons; each Create_Sync_Pattern_But_* method
        /// clears and refills it and hands the same instance to Pattern_Obj.
        /// </summary>
        private ObservableCollection<Pattern_Info> Sync_But;
        #endregion

        public DramGenericPanel()
        {
            this.InitializeComponent();
            // When design mode is true, the following code would never be executed.
            if (DesignerProperties.GetIsInDesignMode(this) == true)
            {
                return;
            }

            this.m_devMgmnt = null;
            this.m_profileManager = null;
            this.Sync_But = null;
            this.csHelper = null;
            this.HardwareInfo = new DramInfo();
            this.Start_point = default(Point);
            this.IsDisposed = false;
            this.DevSyncCount = 0;
            this.m_bReScClosedFlag = false;
            this.m_bSyncAllFlag = false;
            // The logger must exist before InitObjects, because assigning Configuration there runs
            // the change callback, which logs, and whose catch block logs through this same field.
            this.m_loger = InternalLogManager.Instance.GetCurrentClassLogger();
            this.m_loger.Info("DramGenericPanel is creating.");

            // Create objects.
            var blnRetVal = this.InitObjects();
            // On failure the constructor returns before lstEventArgs gets its own list and before
            // the Loaded handler is attached, so DramGenericPanel_Loaded never runs for this
            // instance.
            if (blnRetVal == false)
            {
                this.m_loger.Info("Init DramGenericPanel Objects is failed, it cause by spddump.exe or ycc dll not exist.");
                return;
            }

            // Keep event flags, in a list of this panel's own rather than the shared default.
            var dinfoes = this.lstEventArgs = new List<Device_Capability_Desp>();
            UserControlConverter.GenerateRgbMemory(ref dinfoes);

            // Register the events.
            this.Loaded += DramGenericPanel_Loaded;
            return;
        }

        #region MB Color Area Sync

        public event GBT_Capability_Event_delegate device_Plug_Event;

        public event GBT_Capability_Event_delegate UI_Event;

        public List<Device_Capability_Desp> lstEventArgs
        {
            get { return (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty); }
            set { SetValue(lstEventArgsProperty, value); }
        }
        #endregion
        #region Custom interface properties
        public ICLedOverallDetail DeviceInfo
        {
            get { return (ICLedOverallDetail)GetValue(DeviceInfoProperty); }
            set { SetValue(DeviceInfoProperty, value); }
        }

        /// <summary>
        /// The wrapper is private, but the dependency property is public, so every assignment, from
        /// here or through the property system, goes through OnConfigurationPropertyChanged.
        /// </summary>
        private ICLedConfig Configuration
        {
            get { return (ICLedConfig)GetValue(ConfigurationProperty); }
            set { SetValue(ConfigurationProperty, value); }
        }

        /// <summary>
        /// Maps the combo box selection to its profile index entry; returns null when nothing is
        /// selected (SelectedIndex is -1), and RetrieveProfileConfig and
        /// UpdateDescription4ProfileIndexTable then return false without touching the store.
        /// </summary>
        public ICFileInfoIndex ProfileGroupSelection
        {
            get
            {
                var selectedIndex = 0;

                selectedIndex = this.UcProfileComboBox.SelectedIndex;
                if (selectedIndex < 0)
                {
                    return null;
                }

                return this.UcProfileComboBox.Configurations[selectedIndex];
            }
        }

        public string LocaleName
        {
            get { return (string)GetValue(LocaleNameProperty); }
            set { SetValue(LocaleNameProperty, value); }
        }
        /// <summary>
        /// Filled by RetrieveHwInfos with LED and DIMM counts and, for one vendor, the product
        /// type; the private setter keeps changes inside this class.
        /// </summary>
        public DramInfo HardwareInfo { get; private set; }
        #endregion

        #region Private variables

        /// <summary>
        /// Win32 WM_POWERBROADCAST and its suspend and resume-from-suspend event codes, matched by
        /// Message_handler against the forwarded message and its wParam.
        /// </summary>
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_APMSUSPEND = 0x0004;
        private const int PBT_APMRESUMESUSPEND = 0x0007;
        /// <summary>
        /// System-command close code; Message_handler compares it with the message number itself,
        /// so the host has to forward it in that slot for the close branch to run.
        /// </summary>
        private const int SC_CLOSE = 0xF060;

        /// <summary>
        /// Created in InitRamObjects; its IsSupported flag gates the hardware calls, and
        /// Win32UpdateRgbControl throws when it is null or unsupported.
        /// </summary>
        private PeripheralDeviceManagement m_devMgmnt;
        /// <summary>
        /// Created lazily by InitProfileIndexTable for the RGB memory app type; holds the profile
        /// groups and their saved LED configs.
        /// </summary>
        private ICFunctionSimplePreference<ICLedConfig> m_profileManager;
        /// <summary>
        /// Created on the first UICulture call and reused to turn a culture name into a language
        /// file name and path.
        /// </summary>
        private CulturesHelper csHelper;
        private Logger m_loger;
        #endregion

        #region Private fields
        private Point Start_point { get; set; }
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Device count from the most recent SyncDevice call; SyncRGB delays a write for one vendor
        /// when it equals 1.
        /// </summary>
        private int DevSyncCount { get; set; }

        /// <summary>
        /// Set once a close message reaches Message_handler; afterwards suspend no longer switches
        /// the LEDs off. Nothing in this class clears it.
        /// </summary>
        private bool m_bReScClosedFlag { get; set; }

        /// <summary>
        /// True when the last SyncDevice list held an on-board LED device; while set, resume does
        /// not start the profile reload timer.
        /// </summary>
        private bool m_bSyncAllFlag { get; set; }
        #endregion

        #region Private & protected methods
        /// <summary>
        /// Replaces the first merged dictionary with the one loaded from the given path, so the
        /// XAML must declare at least one merged dictionary; with an empty collection the indexer
        /// throws.
        /// </summary>
        private void LoadLanguageFile(string languagefileName)
        {
            ResourceDictionary oRd = null;

            oRd = new ResourceDictionary();
            oRd.Source = new Uri(languagefileName, UriKind.RelativeOrAbsolute);

            this.Resources.MergedDictionaries[0] = oRd;

            return;
        }
        /// <summary>
        /// Looks up a localized string under the key with an "LED_" prefix, so key "Title" reads
        /// resource "LED_Title"; returns null when the resource is missing or is not a string.
        /// </summary>
        private string GetMultiLanguage(string key)
        {
            string sLocaleName = string.Empty;

            string sKey = string.Empty;

            sKey = "LED_" + key;

            return this.TryFindResource(sKey) as string;
        }

        /// <summary>
        /// Runs the startup chain in order: open the device, load or create the selected profile,
        /// store it in Configuration, read hardware details into DeviceInfo and fill the profile
        /// combo box. A false step stops the chain and later steps are skipped.
        /// </summary>
        private bool InitObjects()
        {
            var blnRetVal = false;
            List<ICFileInfoIndex> fileInfoTbl = null;
            ICLedConfig pCurrentConfig = null;

            blnRetVal = this.InitRamObjects();
            if (blnRetVal == false)
            {
                return blnRetVal;
            }

            blnRetVal = this.GetMemoryProfile(ref fileInfoTbl, ref pCurrentConfig);
            // Saved groups exist but none yielded a config (no entry marked selected, or reading
            // it failed): every group is removed, so the second GetMemoryProfile finds an empty
            // table and generates a fresh default profile. On the first pass the chain goes on
            // whenever a config was produced, whatever flag came back.
            if (pCurrentConfig == null && fileInfoTbl.Count != 0)
            {
                foreach (var fileInfo in fileInfoTbl)
                {
                    this.m_profileManager.RemoveGroup(fileInfo);
                }
                fileInfoTbl = null;
                pCurrentConfig = null;
                blnRetVal = this.GetMemoryProfile(ref fileInfoTbl, ref pCurrentConfig);
                if (blnRetVal == false || pCurrentConfig == null)
                {
                    return blnRetVal;
                }
            }

            // Assigning Configuration runs the change callback, which updates the controls and
            // writes the settings to the device. DeviceInfo still holds its default value here,
            // since GetDramInfo runs after, so the callback maps the effect mode by that default's
            // support mode.
            this.Configuration = pCurrentConfig;

            blnRetVal = this.GetDramInfo();
            if (blnRetVal == false)
            {
                return blnRetVal;
            }

            // Fills the combo box; setting its SelectedIndex there raises the selection handler,
            // which on this first load only syncs the index and loads nothing.
            this.RefreshProfileInfos(fileInfoTbl);

            blnRetVal = true;

            return blnRetVal;
        }

        /// <summary>
        /// Fills fileInfoTbl from the store and returns the selected group's config through devCfg.
        /// An empty store gets a generated default profile and is re-read so the table includes the
        /// new entry. If no entry is marked selected, devCfg keeps the value the caller passed and
        /// false is returned.
        /// </summary>
        private bool GetMemoryProfile(ref List<ICFileInfoIndex> fileInfoTbl, ref ICLedConfig devCfg)
        {
            bool blnRetVal = false;
            ICFileInfoIndex defaultItem = null;
            int posOfRet = 0;

            this.InitProfileIndexTable();

            fileInfoTbl = new List<ICFileInfoIndex>();

            this.RetrieveProfileIndexTable(ref fileInfoTbl);
            if (fileInfoTbl.Count == 0)
            {
                // Generates the profile for the first time.
                blnRetVal = this.GenerateProfile(out devCfg);

                // Retrieves the profile index table again.
                this.RetrieveProfileIndexTable(ref fileInfoTbl);
            }
            else
            {
                // Retrieves selected config
                posOfRet = ICFileInfoIndex.IndexOfSelection(fileInfoTbl);
                if (posOfRet >= 0)
                {
                    defaultItem = fileInfoTbl[posOfRet];
                    blnRetVal = this.RetrieveProfileConfig(defaultItem, out devCfg);
                }
            }

            return blnRetVal;
        }
        /// <summary>
        /// Opens the device manager with an empty drive letter and reports whether the hardware is
        /// supported; m_devMgmnt is kept even when it is not, so later checks read its IsSupported
        /// flag.
        /// </summary>
        private bool InitRamObjects()
        {
            var blnRetVal = false;
            List<UleRamModuleInformation> ulRmodinfo = new List<UleRamModuleInformation>();
            string sLocaleName = string.Empty;
            string sFileName = string.Empty;

            var strDriveLetter = "";
            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(strDriveLetter);

            blnRetVal = m_devMgmnt.IsSupported;

            return blnRetVal;
        }

        /// <summary>
        /// Reads vendor, type, support mode and LED counts; a clone goes into DeviceInfo, and that
        /// assignment rebuilds the effect buttons. Returns false on an unsupported device, since
        /// Win32RetrieveInformation then yields null.
        /// </summary>
        private bool GetDramInfo()
        {
            var blnRetVal = false;

            ICLedOverallDetail devInfo = null;

            this.Win32RetrieveInformation(null, out devInfo);
            if (devInfo == null)
            {
                return blnRetVal;
            }
            this.DeviceInfo = (ICLedOverallDetail)devInfo.Clone();

            blnRetVal = true;

            return blnRetVal;
        }

        /// <summary>
        /// Builds the first-run profile: static mode, brightness and speed level 2, and LedColor0
        /// of 255 &lt;&lt; 16, which is 0xFF0000 (16711680). It is stored as group key 0, marked
        /// selected, with a localized default description. pCurrentConfigs always receives the new
        /// config; the return value only reports whether the store accepted it.
        /// </summary>
        private bool GenerateProfile(out ICLedConfig pCurrentConfigs)
        {
            ICLedConfig currentConfigs = null;
            List<ICLedConfig> configArray = null;
            ICFileInfoIndex fileInfoIndex = null;
            string keyDescription = null;

            pCurrentConfigs = new ICLedConfig();

            currentConfigs = new ICLedConfig()
            {
                BrightnessLv = 2,
                SpeedLv = 2,
                EffectMode = ICLightingEffectModes.Static,
                LedColor0 = 255 << 16,
            };
            pCurrentConfigs = currentConfigs;

            fileInfoIndex = new ICFileInfoIndex();
            fileInfoIndex.KeyIndex = 0;
            fileInfoIndex.APPIndex = ICAPPTypes.RGB_Memory;
            CulturesHelper.GetProfileDefaultDescription(fileInfoIndex.KeyIndex, out keyDescription);
            fileInfoIndex.Description = keyDescription;
            fileInfoIndex.IsSelected = true;

            return this.UpdateProfileIndexTable(fileInfoIndex, pCurrentConfigs);
        }

        /// <summary>
        /// Standard dispose pattern; it only records IsDisposed and releases nothing, so repeated
        /// calls have no further effect.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                this.IsDisposed = true;
            }
        }
        #region UI界面
        /// <summary>
        /// Builds the six-button list used for the common support mode and when no usable device
        /// exists: static, pulse, flash, cycle, wave and off. Each PatternType is the int of a
        /// UiPatterns value, which Pattern_Obj reports back and PatternConverter.ToLibLedMode turns
        /// into an effect mode.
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

            Pattern_But_Usercontrol.Pattern_Info Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Static);
            Info.PatternName = "STATIC";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Breathing);
            Info.PatternName = "PULSE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Flashing);
            Info.PatternName = "FLASH";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Cycling);
            Info.PatternName = "CYCLE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.RainBow);
            Info.PatternName = "WAVE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Off);
            Info.PatternName = "OFF";
            Sync_But.Add(Info);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }
        /// <summary>
        /// Thirteen-button list for the ITE support mode, all taken from the Type_Logo_Ring_Ite
        /// values; PatternName holds each button's name.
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

            Pattern_But_Usercontrol.Pattern_Info Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Static);
            Info.PatternName = "STATIC";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Breathing);
            Info.PatternName = "PULSE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Flashing);
            Info.PatternName = "FLASH";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_DoubleFlash);
            Info.PatternName = "DOUBLE FLASH";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Cycling);
            Info.PatternName = "CYCLE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Wave1);
            Info.PatternName = "WAVE1";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Wave2);
            Info.PatternName = "WAVE2";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Color_Strobe);
            Info.PatternName = "COLOR STROBE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Droplet);
            Info.PatternName = "DROPLET";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Color_Droplet);
            Info.PatternName = "COLOR DROPLET";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Cascade);
            Info.PatternName = "CASCADE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_Color_Cascade);
            Info.PatternName = "COLOR CASCADE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_OFF);
            Info.PatternName = "OFF";
            Sync_But.Add(Info);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }
        /// <summary>
        /// Six-button list for the first two vendor values checked in
        /// HandleOnDeviceInfoPropertyChanged: the common list with double flash in place of wave.
        /// The double-flash entry takes its int from the Type_Logo_Ring_Ite enum, so the converter
        /// has to map that value as well.
        /// </summary>
        private void Create_Sync_Pattern_But_Common_Effect_Corsair()
        {
            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Pattern_But_Usercontrol.Pattern_Info Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Static);
            Info.PatternName = "STATIC";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Breathing);
            Info.PatternName = "PULSE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Flashing);
            Info.PatternName = "FLASH";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_DoubleFlash);
            Info.PatternName = "DOUBLE FLASH";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Cycling);
            Info.PatternName = "CYCLE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Off);
            Info.PatternName = "OFF";
            Sync_But.Add(Info);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }

        /// <summary>
        /// Seven-button list for the third checked vendor value: the common effects plus double
        /// flash, with the rainbow entry named RAINBOW.
        /// </summary>
        private void Create_Sync_Pattern_But_Common_Effect_Nuvoton()
        {
            if (Sync_But == null)
            {
                Sync_But = new ObservableCollection<Pattern_But_Usercontrol.Pattern_Info>();
            }
            else
            {
                Sync_But.Clear();
            }

            Pattern_But_Usercontrol.Pattern_Info Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Static);
            Info.PatternName = "STATIC";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Breathing);
            Info.PatternName = "PULSE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Flashing);
            Info.PatternName = "FLASH";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_Logo_Ring_Ite.Type_DoubleFlash);
            Info.PatternName = "DOUBLE FLASH";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Cycling);
            Info.PatternName = "CYCLE";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.RainBow);
            Info.PatternName = "RAINBOW";
            Sync_But.Add(Info);

            Info = new Pattern_But_Usercontrol.Pattern_Info();
            Info.PatternType = ((int)UiPatterns.Type_CommonEffectLeds.Off);
            Info.PatternName = "OFF";
            Sync_But.Add(Info);

            Pattern_Obj.Pattern_List_Property = Sync_But;
        }

        #endregion
        #endregion

        #region Partial event handlers
        /// <summary>
        /// Paints the color swatch: six multi-color effect modes get the shared rainbow gradient,
        /// all others a solid brush from LedColor0. FindResource throws if the key is missing; the
        /// null check only guards against a resource of another type, which leaves the old fill.
        /// </summary>
        private void ChangeColorAreaRectangle(ICLedConfig newConfig)
        {
            LinearGradientBrush rb = null;

            switch (newConfig.EffectMode)
            {
                case ICLightingEffectModes.FadeInOut:
                case ICLightingEffectModes.RGBWave:
                case ICLightingEffectModes.ColorCycling:
                case ICLightingEffectModes.RainbowWave:
                case ICLightingEffectModes.DoubleFlash:
                case ICLightingEffectModes.Flickering:
                    rb = FindResource("Gbt.CPNT.Brushes.Rainbow") as LinearGradientBrush;
                    if (rb != null)
                    {
                        this.ColorAreaRectangle.Fill = rb;
                    }
                    break;

                default:
                    var mediaColor = LedConverter.ToMediaColor(newConfig.LedColor0);
                    this.ColorAreaRectangle.Fill = new SolidColorBrush(mediaColor);
                    break;
            }
        }

        /// <summary>
        /// Paints the swatch with a given color directly, without looking at the effect mode.
        /// </summary>
        private void ChangeColorAreaRectangle(Color newMediaColor)
        {
            this.ColorAreaRectangle.Fill = new SolidColorBrush(newMediaColor);
        }

        /// <summary>
        /// Chooses the effect-button list from support mode and vendor; UICulture repeats the same
        /// choice. The ENE support mode matches neither branch, so the existing list is kept.
        /// </summary>
        private void HandleOnDeviceInfoPropertyChanged(ICLedOverallDetail args)
        {
            if (args.SupportMode == ICLightingSupportMode.Common)
            {
                if (args.Vendor == ICLedDeviceVendors.CORSAIR || args.Vendor == ICLedDeviceVendors.CORSAIR_GEN2)
                {
                    Create_Sync_Pattern_But_Common_Effect_Corsair();
                }
                else if (args.Vendor == ICLedDeviceVendors.Nuvoton)
                {
                    Create_Sync_Pattern_But_Common_Effect_Nuvoton();
                }
                else
                {
                    Create_Sync_Pattern_But_Common_Effect();
                }
            }
            else if (args.SupportMode == ICLightingSupportMode.ITE)
            {
                Create_Sync_Pattern_But_Ite_Effect();
            }
        }

        /// <summary>
        /// Pushes a new Configuration into the controls and then to the device. Handlers are
        /// detached first so that selecting a button and setting the slider values and picker color
        /// cannot run the edit handlers, each of which would write the hardware and save the
        /// profile again.
        /// </summary>
        private void HandleOnConfigurationPropertyChanged(ICLedConfig args)
        {
            bool blnFlag = false;
            UiPatterns patternType = UiPatterns.Type_Default;

            if (args == null)
            {
                return;
            }

            m_loger.Info("HandleOnConfigurationPropertyChanged is enter");

            this.EnableEventHandler4ucColorPicker(blnFlag);
            this.EnableEventHandler4Pattern_ButUserControl(blnFlag);
            this.EnableEventHandler4BrightnessAndSpeed(blnFlag);

            // Effect modes map to different UiPatterns values per support mode, matching the
            // button lists built for ITE and for the other modes.
            if (this.DeviceInfo.SupportMode == ICLightingSupportMode.ITE)
            {
                patternType = PatternConverter.ToIteUiPattern(args.EffectMode);
            }
            else
            {
                patternType = PatternConverter.ToGenUiPattern(args.EffectMode);
            }
            this.Pattern_Obj.Set_But_Selected((int)patternType);

            this.B_Args.Value = (int)args.BrightnessLv;
            this.S_Args.Value = (int)args.SpeedLv;

            this.ChangeColorAreaRectangle(args);
            Color mediaColor = LedConverter.ToMediaColor(args.LedColor0);
            this.Color_Area_Control.SetColor(mediaColor);

            blnFlag = true;
            this.EnableEventHandler4ucColorPicker(blnFlag);
            this.EnableEventHandler4Pattern_ButUserControl(blnFlag);
            this.EnableEventHandler4BrightnessAndSpeed(blnFlag);

            var msg = string.Format("Brightness={0}, Speed={1}, Mode={2}", args.BrightnessLv, args.SpeedLv, args.EffectMode);
            // Inside the change callback the property already returns args, so this writes the new
            // settings to the device.
            this.Win32UpdateRgbControl(this.Configuration);
            return;
        }


        #endregion
        #region Private event handlers
        /// <summary>
        /// Interface member; returns at once without reading its argument.
        /// </summary>
        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
            return;

        }

        /// <summary>
        /// Receives the devices taking part in a sync. If any belongs to the on-board LED category,
        /// the flag is set and the panel leaves the LEDs alone; otherwise the selected profile is
        /// reloaded, and assigning it to Configuration writes it to the device.
        /// </summary>
        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
            bool SyncAll = false;
            ICLedConfig pConfigs = null;


            string Desp = string.Format("SyncDevice count={0} ", lsDevInfo.Count);
            m_loger.Info(Desp);
            DevSyncCount = lsDevInfo.Count;

            // Stops at the first on-board match; an empty list leaves SyncAll false. Example:
            // categories [other, OnBoard_LED, other] stop at the second item with SyncAll true.
            foreach (var item in lsDevInfo)
            {
                SyncAll = (item.Device_Category_ID == Category_ID_Enum.OnBoard_LED);
                if (SyncAll)
                {
                    break;
                }
            }
            m_bSyncAllFlag = SyncAll;
            if (SyncAll)
            {
                return;
            }

            RetrieveProfileConfig(this.ProfileGroupSelection, out pConfigs);
            if (this.Configuration != null && pConfigs != null)
            {
                this.Configuration = (ICLedConfig)pConfigs.Clone();
            }
            this.ChangeColorAreaRectangle(this.Configuration);
            this.UpdateDescription4ProfileIndexTable(this.ProfileGroupSelection);
        }
        /// <summary>
        /// Applies one synced color. A top byte of 0x45 (uiColor &gt;&gt; 24, so 0x45123456 gives
        /// 0x45) selects a fixed RGB wave at brightness 9 and speed 5 sent straight to the device,
        /// leaving Configuration and the profile untouched. Otherwise the whole value, top byte
        /// included, becomes LedColor0 in static mode in place, so neither the change callback nor
        /// a profile save runs.
        /// </summary>
        public void SyncRGB(uint uiColor)
        {
            if (this.m_devMgmnt.IsSupported == false)
            {
                return;
            }

            byte AlphaCode = (byte)((uiColor >> 24) & 0xff);
            if (AlphaCode == 0x45)
            {
                ICLedConfig SyncConfig = new ICLedConfig();
                SyncConfig.BrightnessLv = 9;
                SyncConfig.SpeedLv = 5;
                SyncConfig.EffectMode = ICLightingEffectModes.RGBWave;
                this.Win32UpdateRgbControl(SyncConfig);
                return;
            }

            if (this.m_devMgmnt.IsSupported == true)
            {
                this.Configuration.LedColor0 = uiColor;
                this.Configuration.EffectMode = ICLightingEffectModes.Static;
                // For one vendor value, when the last sync involved exactly one device, the
                // calling thread sleeps 50 ms before the write.
                if (this.DeviceInfo.Vendor == ICLedDeviceVendors.ADATA && this.DevSyncCount == 1)
                {
                    Thread.Sleep(50);
                }
                this.Win32UpdateRgbControl(this.Configuration);
            }
        }

        /// <summary>
        /// Always reports not-owner and hands back a new empty descriptor; devpath is not read.
        /// </summary>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            var bIsOwner = false;
            
            devInfo = null;
            devInfo = new Device_Capability_Desp();
            return bIsOwner;
        }

        /// <summary>
        /// Resolves the culture to a language file; if its name matches LocaleName nothing changes.
        /// Otherwise it loads that file, passes the culture to the pattern control, rebuilds the
        /// button list by the same rules as HandleOnDeviceInfoPropertyChanged and passes the
        /// culture to both sliders.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            CultureInfo cultureInfo = new CultureInfo("en-US");
            var sFileName = string.Empty;
            var sFilePath = string.Empty;

            if (this.csHelper == null)
            {
                this.csHelper = new CulturesHelper();
            }

            this.csHelper.ToFileName(CurrentUICulture, out sFileName, out sFilePath);
            // Case-sensitive comparison under en-US rules, so "en-us" and "en-US" count as
            // different names.
            if (string.Compare(sFileName, this.LocaleName, false, cultureInfo) == 0)
            {
                // Ignore duplicate languages.
                return;
            }
            this.LocaleName = sFileName;
            this.LoadLanguageFile(sFilePath);
            //从新装载模式

            this.Pattern_Obj.Set_Lang(CurrentUICulture);
            if (DeviceInfo.SupportMode == ICLightingSupportMode.Common)
            {
                if (DeviceInfo.Vendor == ICLedDeviceVendors.CORSAIR || DeviceInfo.Vendor == ICLedDeviceVendors.CORSAIR_GEN2)
                {
                    Create_Sync_Pattern_But_Common_Effect_Corsair();
                }
                else if (DeviceInfo.Vendor == ICLedDeviceVendors.Nuvoton)
                {
                    Create_Sync_Pattern_But_Common_Effect_Nuvoton();
                }
                else
                {
                    Create_Sync_Pattern_But_Common_Effect();
                }

            }
            else if (DeviceInfo.SupportMode == ICLightingSupportMode.ITE)
            {
                Create_Sync_Pattern_But_Ite_Effect();
            }

            this.B_Args.LocaleName = CurrentUICulture;
            this.S_Args.LocaleName = CurrentUICulture;
        }

        /// <summary>
        /// Suspend turns the LEDs off with an all-zero Off config unless a close was seen; resume
        /// schedules a delayed profile reload unless sync-all is active; close reloads the profile
        /// without the black-out step and then sets the close flag.
        /// </summary>
        public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
        {
            m_loger.Info("DRAM Generic Message_handler is enter");
            if (message == WM_POWERBROADCAST)
            {
                m_loger.Info("DRAM Generic Message_handler WM_POWERBROADCAST is enter");
                int iMsgID = wParam.ToInt32();
                if (iMsgID == PBT_APMRESUMESUSPEND)
                {
                    m_loger.Info("DRAM Generic Message_handler PBT_APMRESUMESUSPEND is enter");
                    if (m_bSyncAllFlag == false)
                    {
                        // The reload runs after a timer interval rather than inside this message,
                        // and it is skipped while another device drives sync-all.
                        StartPowerResumeTimer(TimeSpan.FromMilliseconds(SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS));
                    }
                    return;
                }
                else if (iMsgID == PBT_APMSUSPEND)
                {
                    m_loger.Info("DRAM Generic Message_handler PBT_APMSUSPEND is enter");
                    if (m_bReScClosedFlag == false)
                    {
                        ICLedConfig currentConfigs = new ICLedConfig();
                        currentConfigs.EffectMode = ICLightingEffectModes.Off;
                        currentConfigs.LedColor0 = 0;
                        currentConfigs.LedColor1 = 0;
                        currentConfigs.LedColor2 = 0;
                        currentConfigs.SpeedLv = 0;
                        currentConfigs.BrightnessLv = 0;
                        this.Win32UpdateRgbControl(currentConfigs);
                    }
                    m_loger.Info("DRAM Generic Message_handler PBT_APMSUSPEND is END");
                    return;
                }
            }
            else if (message == SC_CLOSE)
            {
                m_loger.Info("DRAM Generic Message_handler SC_CLOSE is enter");
                SetupDramSettingsByPowerResume(false);
                m_loger.Info("DRAM Generic Message_handler SC_CLOSE is END");
                m_bReScClosedFlag = true;
            }
        }

        /// <summary>
        /// Alternative handler: close reloads the profile and, for all but one vendor value, writes
        /// static color 0, then returns since it is not a power message; resume always starts the
        /// timer; suspend always turns the LEDs off.
        /// </summary>
        public void Message_handler_ORG(int message, IntPtr wParam, IntPtr lParam)
        {
            m_loger.Info("Dram Generic Message_handler is enter");
            if (message == SC_CLOSE)
            {
                SetupDramSettingsByPowerResume(true);
            }

            if (message != WM_POWERBROADCAST)
            {
                return;
            }

            int iMsgID = wParam.ToInt32();
            if (iMsgID == PBT_APMRESUMESUSPEND)
            {
                //根据电源恢复状态来执行相应的处理
                StartPowerResumeTimer(TimeSpan.FromMilliseconds(SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS));
                return;
            }
            else if (iMsgID == PBT_APMSUSPEND)
            {
                m_loger.Info("Dram Generic PBT_APMSUSPEND is enter");
                ICLedConfig currentConfigs = new ICLedConfig();
                currentConfigs.EffectMode = ICLightingEffectModes.Off;
                currentConfigs.LedColor0 = 0;
                currentConfigs.LedColor1 = 0;
                currentConfigs.LedColor2 = 0;
                currentConfigs.SpeedLv = 0;
                currentConfigs.BrightnessLv = 0;
                this.Win32UpdateRgbControl(currentConfigs);
            }
        }

        /// <summary>
        /// Returns null; the panel supplies no settings page.
        /// </summary>
        public System.Windows.Controls.Page Get_Setting_Page()
        {
            return null;
        }
        /// <summary>
        /// Runs on every Loaded event, which WPF raises each time the control enters a visual tree.
        /// Without a usable device only the common button list is built. Otherwise the selected
        /// profile is reloaded into Configuration, which writes it to the device, and the picker
        /// and sliders are enabled for its effect mode.
        /// </summary>
        private void DramGenericPanel_Loaded(object sender, RoutedEventArgs e)
        {
            this.m_loger.Info("DramGenericPanel_Loaded is enter");
            if ((this.m_devMgmnt == null) || (!this.m_devMgmnt.IsSupported))
            {
                this.Create_Sync_Pattern_But_Common_Effect();
                return;
            }

            ICLedConfig pConfigs = null;
            RetrieveProfileConfig(this.ProfileGroupSelection, out pConfigs);
            // When the read fails, Configuration keeps its previous value, but the swatch and the
            // stored entry are still refreshed below.
            if (this.Configuration != null && pConfigs != null)
            {
                this.Configuration = (ICLedConfig)pConfigs.Clone();
            }
            this.ChangeColorAreaRectangle(this.Configuration);
            this.UpdateDescription4ProfileIndexTable(this.ProfileGroupSelection);

            this.EnableUI4ColorPicker(Configuration.EffectMode);
            this.EnableUI4BrightnessAndSpeed(Configuration.EffectMode);
        }

        private void DramGenericPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            this.m_loger.Info("DramGenericPanel_Unloaded is enter");
        }

        /// <summary>
        /// 重置按钮
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            this.m_loger.Info("ResetButton_Click is enter");
        }

        /// <summary>
        /// 默认按钮
        /// </summary>
        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            this.m_loger.Info("DefaultButton_Click is enter");
        }

        /// <summary>
        /// 应用按钮
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            this.m_loger.Info("ApplyButton_Click is enter");
        }

        /// <summary>
        /// Reloads the selected profile into Configuration, writing it through the change callback,
        /// repaints the swatch and rewrites the group entry. With the close flag set, all vendor
        /// values but one then get static mode with color, speed and brightness 0, overriding the
        /// profile just written. Returns false, touching nothing, when no profile is selected or
        /// the read fails.
        /// </summary>
        private bool SetupDramSettingsByPowerResume(bool bIsCloseWindowMsg = false)
        {
            var blnRetVal = false;
            ICLedConfig pConfigs = null;

            blnRetVal = RetrieveProfileConfig(this.ProfileGroupSelection, out pConfigs);
            if (blnRetVal == false)
            {
                return blnRetVal;
            }

            if (this.Configuration != null && pConfigs != null)
            {
                this.Configuration = (ICLedConfig)pConfigs.Clone();
            }
            this.ChangeColorAreaRectangle(this.Configuration);
            this.UpdateDescription4ProfileIndexTable(this.ProfileGroupSelection);

            if (DeviceInfo.Vendor != ICLedDeviceVendors.CORSAIR_GEN2)
            {
                if (bIsCloseWindowMsg)
                {
                    m_loger.Info("SetupDramSettingsByPowerResume - SetLEDEffect2 to black ");
                    this.m_devMgmnt.SetLEDEffect2((int)ICLightingEffectModes.Static, 0, 0, 0, true, true);
                }
            }

            return blnRetVal;
        }

        /// <summary>
        /// Each call creates its own timer on the current thread's dispatcher, and the tick handler
        /// stops it, so it fires once. Two resumes in quick succession therefore cause two reloads.
        /// </summary>
        private void StartPowerResumeTimer(TimeSpan newInterval)
        {
            var timerOnDemandResume = new DispatcherTimer();
            timerOnDemandResume.Tick += PowerModeResumeTimer_Tick;
            timerOnDemandResume.Interval = newInterval;
            timerOnDemandResume.Start();
        }

        /// <summary>
        /// Stops the timer first so it fires only once, then reloads the profile without the
        /// black-out step.
        /// </summary>
        private void PowerModeResumeTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer caller = null;

            caller = sender as DispatcherTimer;
            if (caller == null)
            {
                return;
            }

            caller.Stop();

            this.SetupDramSettingsByPowerResume(false);
        }

        /// <summary>
        /// Applies a new effect from the pattern buttons. The mode stays
        /// (ICLightingEffectModes)(-1) when no supported device exists. Configuration is changed in
        /// place, so the device write and profile save happen here rather than in the change
        /// callback.
        /// </summary>
        private void UserControl1_OnPatternChange(object sender, PatternEvent e)
        {
            int Pattern_Type = e.Pattern_Type;
            ICLightingEffectModes Eff_mod = (ICLightingEffectModes)(-1);

            if (Configuration == null)
            {
                return;
            }

            if (m_devMgmnt != null && m_devMgmnt.IsSupported == true)
            {
                Eff_mod = PatternConverter.ToLibLedMode(Pattern_Type);
            }



            EnableUI4ColorPicker(Eff_mod);
            EnableUI4BrightnessAndSpeed(Eff_mod);

            this.Configuration.EffectMode = Eff_mod;
            // Off parks the color in LedColor1 and zeroes LedColor0; leaving Off restores it when
            // LedColor0 is 0 or 0xFF000000. Example: static 0x00FF8800, then off, gives LedColor0
            // 0 and LedColor1 0x00FF8800; pulse then restores LedColor0 0x00FF8800 and clears
            // LedColor1. A second off in a row keeps the parked color, since LedColor0 is already
            // 0.
            if (Eff_mod == ICLightingEffectModes.Off)
            {
                if (Configuration.LedColor0 != 0)
                {
                    this.Configuration.LedColor1 = Configuration.LedColor0;
                }
                this.Configuration.LedColor0 = 0;
            }
            else
            {
                if (Configuration.LedColor0 == 0 || Configuration.LedColor0 == 0xff000000)
                {
                    if (Configuration.LedColor1 != 0)
                    {
                        this.Configuration.LedColor0 = Configuration.LedColor1;
                    }
                }
                this.Configuration.LedColor1 = 0;

            }
            ChangeColorAreaRectangle(Configuration);

            this.Win32UpdateRgbControl(this.Configuration);
            this.UpdateProfile(this.Configuration);

            return;
        }

        /// <summary>
        /// 根据当前的模式来启用或禁用颜色选择功能
        /// </summary>
        private void EnableUI4ColorPicker(ICLightingEffectModes mode)
        {
            // Seven single-color modes keep the picker enabled at 0.9 opacity; every other mode
            // dims it to 0.5 and disables it.
            if ((mode == ICLightingEffectModes.Static) || (mode == ICLightingEffectModes.Breathing) ||
                (mode == ICLightingEffectModes.Flashing) || (mode == ICLightingEffectModes.ColorBar) || (mode == ICLightingEffectModes.Droplet) ||
                (mode == ICLightingEffectModes.DoubleFlash) || (mode == ICLightingEffectModes.ColorDroplet))
            {
                this.Color_Area_Control.Opacity = 0.9f;
                this.Color_Area_Control.IsEnabled = true;
            }
            else
            {
                this.Color_Area_Control.Opacity = 0.5f;
                this.Color_Area_Control.IsEnabled = false;
            }

            return;
        }

        /// <summary>
        /// Adding the handler without a prior removal would call it twice per change, so callers
        /// use these in false/true pairs; removing a handler that is not attached does nothing.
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
        /// 颜色变化响应处理
        /// </summary>
        private void UserControl1_OnColorChange(object sender, Color_Setting_Usercontrol.ColorEvent e)
        {
            // Stores the picked color in LedColor0 in place, repaints the swatch for the listed
            // modes, then writes the device and saves the profile to the selected group.
            uint uiNewColor = e.Color_Value;
            Color MedColor;


            if (this.Configuration == null && this.m_devMgmnt.IsSupported == false)
            {
                return;
            }

            this.Configuration.LedColor0 = uiNewColor;

            MedColor = LedConverter.ToMediaColor(uiNewColor);

            // In the rainbow modes the swatch keeps its gradient while the new color is still
            // stored and sent.
            if (Configuration.EffectMode == ICLightingEffectModes.Static || Configuration.EffectMode == ICLightingEffectModes.Flashing || Configuration.EffectMode == ICLightingEffectModes.Breathing
                || Configuration.EffectMode == ICLightingEffectModes.ColorBar || Configuration.EffectMode == ICLightingEffectModes.Off || Configuration.EffectMode == ICLightingEffectModes.Droplet
                 || Configuration.EffectMode == ICLightingEffectModes.ColorDroplet)
            {
                this.ChangeColorAreaRectangle(Configuration);
            }

            this.Win32UpdateRgbControl(this.Configuration);
            this.UpdateProfile(this.Configuration);

            return;
        }

        /// <summary>
        /// 根据当前的模式来启用或禁用亮度和速度调节功能
        /// </summary>
        private void EnableUI4BrightnessAndSpeed(ICLightingEffectModes mode)
        {
            // For two vendor values brightness is always hidden and disabled; for the rest it is
            // hidden only in Off, Flashing and FadeInOut. Speed is hidden in Static and Off for
            // every vendor. Example: Breathing on another vendor shows both sliders at 0.9
            // opacity.
            if (DeviceInfo.Vendor == ICLedDeviceVendors.CORSAIR_GEN2 || DeviceInfo.Vendor == ICLedDeviceVendors.Nuvoton)
            {
                if (mode == ICLightingEffectModes.Static || mode == ICLightingEffectModes.Off)
                {
                    this.S_Args.IsEnabled = false;
                    this.S_Args.Visibility = Visibility.Collapsed;
                    this.S_Args.Opacity = 0.5f;
                }
                else
                {
                    this.S_Args.IsEnabled = true;
                    this.S_Args.Visibility = Visibility.Visible;
                    this.S_Args.Opacity = 0.9f;
                }
                this.B_Args.IsEnabled = false;
                if (B_Args.Visibility != Visibility.Collapsed)
                {
                    this.B_Args.Visibility = Visibility.Collapsed;
                }
                this.B_Args.Opacity = 0.5f;
            }
            else
            {
                if (mode == ICLightingEffectModes.Static || mode == ICLightingEffectModes.Off)
                {
                    this.S_Args.IsEnabled = false;
                    this.S_Args.Visibility = Visibility.Collapsed;
                    this.S_Args.Opacity = 0.5f;
                }
                else
                {
                    this.S_Args.IsEnabled = true;
                    this.S_Args.Visibility = Visibility.Visible;
                    this.S_Args.Opacity = 0.9f;
                }

                switch (mode)
                {
                    case ICLightingEffectModes.Off:
                    case ICLightingEffectModes.Flashing:
                    case ICLightingEffectModes.FadeInOut:
                        {
                            this.B_Args.IsEnabled = false;
                            this.B_Args.Visibility = Visibility.Collapsed;
                            this.B_Args.Opacity = 0.5f;
                        }
                        break;

                    default:
                        {
                            this.B_Args.IsEnabled = true;
                            this.B_Args.Visibility = Visibility.Visible;
                            this.B_Args.Opacity = 0.9f;
                        }
                        break;
                }
            }

            return;
        }

        /// <summary>
        /// Same add/remove pairing as the color picker, for the pattern-change event.
        /// </summary>
        private void EnableEventHandler4Pattern_ButUserControl(bool bEnableEventHandler)
        {
            if (bEnableEventHandler)
            {
                this.Pattern_Obj.OnRGBPatternChange += UserControl1_OnPatternChange;
            }
            else
            {
                this.Pattern_Obj.OnRGBPatternChange -= UserControl1_OnPatternChange;
            }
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
        /// Ignores events from other senders, truncates the slider value to an int (3.7 becomes 3),
        /// stores it as the brightness level in place, then writes the device and saves the
        /// profile.
        /// </summary>
        private void B_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double newValue = 0f;

            if (!(sender is Pattern_Args_Usercontrol.Pattern_Args))
            {
                return;
            }

            newValue = e.NewValue;

            if (this.Configuration == null && this.m_devMgmnt.IsSupported == false)
            {
                return;
            }

            this.Configuration.BrightnessLv = (int)newValue;


            this.Win32UpdateRgbControl(this.Configuration);
            this.UpdateProfile(this.Configuration);

            return;
        }

        /// <summary>
        /// Same flow as the brightness handler, for the speed level.
        /// </summary>
        private void S_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double newValue = 0f;

            if (!(sender is Pattern_Args_Usercontrol.Pattern_Args))
            {
                return;
            }

            newValue = e.NewValue;

            if (this.Configuration == null && this.m_devMgmnt.IsSupported == false)
            {
                return;
            }

            this.Configuration.SpeedLv = (int)newValue;

            this.Win32UpdateRgbControl(this.Configuration);
            this.UpdateProfile(this.Configuration);

            return;
        }

        /// <summary>
        /// 填充≈参数
        /// </summary>
        /// <param name="sourceArgs">新的更改参数</param>
        private void Win32UpdateRgbControl(ICLedConfig sourceArgs)
        {
            // Throws NotSupportedException without a supported device and ArgumentException for a
            // null config; inside OnConfigurationPropertyChanged these are logged, from the other
            // callers they propagate.
            if (this.m_devMgmnt == null || !this.m_devMgmnt.IsSupported)
            {
                throw new NotSupportedException();
            }

            if (sourceArgs == null)
            {
                throw new ArgumentException();
            }

            // Argument order is mode, color, speed, brightness, then two true flags. The uint
            // color is cast to int, which in the default unchecked context wraps: 0xFF000000
            // becomes -16777216.
            this.m_devMgmnt.SetLEDEffect2((int)sourceArgs.EffectMode, (int)sourceArgs.LedColor0, (int)sourceArgs.SpeedLv, (int)sourceArgs.BrightnessLv, true, true);
        }

        /// <summary>
        /// sourceArgs is not read. Returns null without a supported device; otherwise fills a new
        /// detail from RetrieveHwInfos, casting the manager's vendor enum to the panel's vendor
        /// enum by numeric value and copying each LED count entry.
        /// </summary>
        private void Win32RetrieveInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
        {
            var rmVendor = new UleMemDeviceVendor();
            var rmType = default(ICLedDeviceTypes);
            var supportMode = default(ICLightingSupportMode);
            var memoryInfo = new ICLedMemoryInfo();

            destinationInfo = null;
            if (this.m_devMgmnt == null || !this.m_devMgmnt.IsSupported)
            {
                return;
            }

            destinationInfo = new ICLedOverallDetail();
            this.RetrieveHwInfos(
                ref rmVendor,
                ref rmType,
                ref supportMode,
                ref memoryInfo);

            // Update output.
            destinationInfo.Vendor = (ICLedDeviceVendors)rmVendor;
            destinationInfo.DeviceType = rmType;
            destinationInfo.SupportMode = supportMode;

            foreach (var item in memoryInfo.LedCount)
            {
                destinationInfo.MemoryInfo.LedCount.Add(item);
            }
        }
        /// <summary>
        /// Reads vendor and type from the manager and derives the support mode: three vendor values
        /// map to the ITE mode, one to the ENE mode, the rest to Common. LedCount starts as one
        /// zero entry; for the two ENE-based vendor values it grows to DIMM count times LEDs per
        /// DIMM when the capability query returns 0.
        /// </summary>
        private void RetrieveHwInfos(
            ref UleMemDeviceVendor vendor,
            ref ICLedDeviceTypes type,
            ref ICLightingSupportMode supportmode,
            ref ICLedMemoryInfo memoryInfo)
        {
            int DimCount = 0;
            int NumPerDim = 0;

            if (this.m_devMgmnt == null || !this.m_devMgmnt.IsSupported)
            {
                return;
            }

            // 厂商和类型。
            vendor = m_devMgmnt.Manufacturer;
            type = m_devMgmnt.Type;
            if (vendor == UleMemDeviceVendor.NUVOTON || vendor == UleMemDeviceVendor.ITE || vendor == UleMemDeviceVendor.ITE_GEN2)
            {
                supportmode = ICLightingSupportMode.ITE;
            }
            else if (vendor == UleMemDeviceVendor.GSKILL_TRIDENT_Z_ROYAL)
            {
                supportmode = ICLightingSupportMode.ENE;
            }
            else
            {
                supportmode = ICLightingSupportMode.Common;
            }
            memoryInfo.LedCount = new List<int>() { 0 };
            if (vendor == UleMemDeviceVendor.ENE || vendor == UleMemDeviceVendor.GSKILL_TRIDENT_Z_ROYAL)
            {
                if (vendor == UleMemDeviceVendor.GSKILL_TRIDENT_Z_ROYAL)
                {
                    HardwareInfo.ProductType = DramProductTypes.AorusEne;
                }

                if (m_devMgmnt.MemENEGetLedCapability(ref DimCount, ref NumPerDim) == 0)
                {
                    HardwareInfo.LedCount = NumPerDim;
                    HardwareInfo.DimmCount = DimCount;
                    int totalcount = DimCount * NumPerDim;
                    // Adds total - 1 entries because the list already holds one. Example: 4 DIMMs
                    // with 8 LEDs each gives 32, so 31 are added for 32 entries; a total of 0
                    // leaves the single entry.
                    for (int i = 0; i < totalcount - 1; i++)
                    {
                        memoryInfo.LedCount.Add(0);
                    }
                }
            }
            else
            {
                // Every other vendor reports one LED, the length of the one-entry list.
                HardwareInfo.LedCount = memoryInfo.LedCount.Count;
            }
           
        }
        /// <summary>
        /// Saves the config under the selected group through the store's Add call, so each edit
        /// persists at once.
        /// </summary>
        private void UpdateProfile(ICLedConfig config)
        {
            ICFileInfoIndex outputItem = null;

            outputItem = this.ProfileGroupSelection;
            this.UpdateProfileIndexTable(outputItem, config);
        }

        #endregion

        #region Profile Index Table
        /// <summary>
        /// Merges stored entries into the combo box. With existing entries, matches by primary key
        /// are updated field by field and new ones are inserted before the last item; an empty box
        /// simply receives clones. Then the stored selection, or index 0, is selected. Empty input
        /// returns without changing anything.
        /// </summary>
        public void RefreshProfileInfos(List<ICFileInfoIndex> newUserConfiguration)
        {
            int inputItemIndex = 0;
            int deviceItemIndex = 0;
            int outputItemIndex = 0;

            if (newUserConfiguration.Count == 0)
            {
                return;
            }

            if (this.UcProfileComboBox.Configurations.Count > 0)
            {
                // 设备配置已存在，则修改原始配置。
                foreach (var inputItem in newUserConfiguration)
                {
                    deviceItemIndex = ICFileInfoIndex.IndexOfPrimaryKey(this.UcProfileComboBox.Configurations, inputItem);
                    if (deviceItemIndex >= 0)
                    {
                        this.UcProfileComboBox.Configurations[deviceItemIndex].KeyIndex = inputItem.KeyIndex;
                        this.UcProfileComboBox.Configurations[deviceItemIndex].APPIndex = inputItem.APPIndex;
                        this.UcProfileComboBox.Configurations[deviceItemIndex].Description = inputItem.Description;
                        this.UcProfileComboBox.Configurations[deviceItemIndex].CreatedTime = inputItem.CreatedTime;
                        this.UcProfileComboBox.Configurations[deviceItemIndex].IsSelected = inputItem.IsSelected;
                    }
                    else
                    {
                        // Example: with 3 entries, a new one goes to index 2 and the former last
                        // moves to 3, so the last item stays last.
                        outputItemIndex = this.UcProfileComboBox.Configurations.Count - 1;
                        this.UcProfileComboBox.Configurations.Insert(outputItemIndex, (ICFileInfoIndex)inputItem.Clone());
                    }
                }
            }
            else
            {
                // 设备配置不存在，则添加新配置。
                foreach (var inputItem in newUserConfiguration)
                {
                    this.UcProfileComboBox.Configurations.Add((ICFileInfoIndex)inputItem.Clone());
                }
            }

            // 获取快捷键列表中默认配置的序列。
            outputItemIndex = ICFileInfoIndex.IndexOfSelection(newUserConfiguration);
            if (outputItemIndex < 0)
            {
                outputItemIndex = 0;
            }

            // 设置默认的配置项。
            this.UcProfileComboBox.SelectedIndex = outputItemIndex;

            // Only ever enables the add button here, never disables it.
            if (!this.UcProfileComboBox.IsEnabledAddButton)
            {
                this.UcProfileComboBox.IsEnabledAddButton = this.UcProfileComboBox.Configurations.Count > 0;
            }
        }

        /// <summary>
        /// Reloads the newly selected profile into Configuration, which writes it to the device,
        /// then repaints and rewrites the entry. The first selection after filling (no removed
        /// items) only syncs SelectedIndex; an item not in the list gives IndexOf -1, which clears
        /// the selection.
        /// </summary>
        private void UcProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProfileComboBox caller = null;
            var outputText = string.Empty;
            int selectedIndex = 0;
            ICLedConfig pConfigs = null;

            caller = sender as ProfileComboBox;
            if (caller == null)
            {
                return;
            }
            m_loger.Info("UcProfileComboBox_SelectionChanged is enter.");
            if (this.Configuration == null)
            {
                return;
            }

            if (e.RemovedItems.Count == 0 && e.AddedItems.Count > 0)
            {
                // Reserved for the case first time loading.
                m_loger.Info("Loading for the first time, the e.RemovedItems.Count is empty");
                selectedIndex = caller.Configurations.IndexOf(e.AddedItems[0] as ICFileInfoIndex);
                if (this.UcProfileComboBox.SelectedIndex != selectedIndex)
                {
                    this.UcProfileComboBox.SelectedIndex = selectedIndex;
                }
                return;
            }

            this.RetrieveProfileConfig(this.ProfileGroupSelection, out pConfigs);
            if (this.Configuration != null && pConfigs != null)
            {
                this.Configuration = (ICLedConfig)pConfigs.Clone();
            }
            this.ChangeColorAreaRectangle(this.Configuration);
            this.UpdateDescription4ProfileIndexTable(this.ProfileGroupSelection);

            return;
        }

        private void UcProfileComboBox_ExportButtonClick(object sender, ProfileExportButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            // Writes the current Configuration as XML to the chosen path; any failure is only
            // logged.
            try
            {
                ICXmlGenerater.SerializeObjectToXML<ICLedConfig>(this.Configuration, e.NewFilePath);
            }
            catch (Exception ex)
            {
                this.m_loger.Error(ex);
            }
        }

        private void UcProfileComboBox_ImportButtonClick(object sender, ProfileImportButtonClickRoutedEventArgs e)
        {
            ICLedConfig ledConfig = null;

            if (!(sender is ProfileComboBox))
            {
                return;
            }

            // Assigning the imported config runs the change callback, updating controls and
            // device, and it is then saved to the selected group. A null result stops the callback
            // at its null check, and the save returns false.
            try
            {
                ledConfig = ICXmlGenerater.SerializeObjectFromXML<ICLedConfig>(e.NewFilePath);
                this.Configuration = ledConfig;
                this.UpdateProfile(this.Configuration);
            }
            catch (Exception ex)
            {
                this.m_loger.Error(ex);
            }
        }

        /// <summary>
        /// Writes the edited entry, such as a new description, to the store and marks the event
        /// handled.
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

            this.UpdateDescription4ProfileIndexTable(e.NewItem);
            e.Handled = true;
        }

        /// <summary>
        /// Copies the source group's profile into the destination entry through the store; the
        /// result is only logged.
        /// </summary>
        private void UcProfileComboBox_AddButtonClick(object sender, ProfileAddButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            if (e.SourceItem == null || e.DestinationItem == null)
            {
                return;
            }

            if (this.CopyProfileIndexTable(e.SourceItem, e.DestinationItem) == true)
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
        /// Needs a current item and at least one removed item before RemoveProfileIndexTable runs.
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
                return;
            }

            if (this.RemoveProfileIndexTable(e.CurrentItem, e.RemovedItems) == true)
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
        /// Creates the store once; later calls return at once, so GetMemoryProfile can call it on
        /// each pass.
        /// </summary>
        private void InitProfileIndexTable()
        {
            if (this.m_profileManager != null)
            {
                return;
            }

            this.m_profileManager = new ICFunctionSimplePreference<ICLedConfig>(ICAPPTypes.RGB_Memory);

            return;

        }

        /// <summary>
        /// Clears the list before reading so repeated calls do not pile up entries; with no store
        /// the list is left empty, and a null list is ignored.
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

            if (this.m_profileManager == null)
            {
                return;
            }

            this.m_profileManager.Read(ref pUserConfiguration);

            return;
        }

        /// <summary>
        /// Adds or stores a config for the given entry; used both for the first-run group and for
        /// saving edits to the selected group. Returns false for a null config or a missing store.
        /// </summary>
        private bool UpdateProfileIndexTable(ICFileInfoIndex newFileInfoIndex, ICLedConfig newConfig)
        {
            var blnRetVal = false;

            if (newConfig == null)
            {
                return blnRetVal;
            }

            if (this.m_profileManager == null)
            {
                return blnRetVal;
            }

            blnRetVal = this.m_profileManager.Add(newFileInfoIndex, newConfig);

            return blnRetVal;
        }

        /// <summary>
        /// Removes every listed group, then marks currentItem selected and writes it back, so the
        /// store keeps a selected entry for the next start.
        /// </summary>
        private bool RemoveProfileIndexTable(ICFileInfoIndex currentItem, IList<ICFileInfoIndex> removeItems)
        {
            var blnRetVal = false;

            if (currentItem == null || removeItems == null || removeItems.Count == 0)
            {
                return blnRetVal;
            }

            if (this.m_profileManager == null)
            {
                return blnRetVal;
            }

            foreach (var modifyItem in removeItems)
            {
                this.m_profileManager.RemoveGroup(modifyItem);
            }

            currentItem.IsSelected = true;
            blnRetVal = this.m_profileManager.UpdateGroup(currentItem);

            return blnRetVal;
        }

        /// <summary>
        /// Writes the entry's fields back to the store; m_profileManager must already exist, since
        /// only a null entry is checked here.
        /// </summary>
        private bool UpdateDescription4ProfileIndexTable(ICFileInfoIndex targetItem)
        {
            var blnRetVal = false;

            if (targetItem == null)
            {
                return blnRetVal;
            }

            blnRetVal = this.m_profileManager.UpdateGroup(targetItem);

            return blnRetVal;
        }

        /// <summary>
        /// Returns false on a missing item or store; otherwise the store's copy result.
        /// </summary>
        private bool CopyProfileIndexTable(ICFileInfoIndex sourceItem, ICFileInfoIndex destinationItem)
        {
            var blnRetVal = false;

            if (sourceItem == null || destinationItem == null)
            {
                return blnRetVal;
            }

            if (this.m_profileManager == null)
            {
                return blnRetVal;
            }

            blnRetVal = this.m_profileManager.CopyGroup(sourceItem, destinationItem);

            return blnRetVal;
        }

        /// <summary>
        /// pCurrentConfig is set to null first so every failure path hands back null along with
        /// false.
        /// </summary>
        private bool RetrieveProfileConfig(ICFileInfoIndex sourceItem, out ICLedConfig pCurrentConfig)
        {
            var blnRetVal = false;

            pCurrentConfig = null;

            if (sourceItem == null)
            {
                return blnRetVal;
            }

            if (this.m_profileManager == null)
            {
                return blnRetVal;
            }

            blnRetVal = this.m_profileManager.ReadProfile(sourceItem, out pCurrentConfig);

            return blnRetVal;
        }
        #endregion

        #region Dependency property callbacks
        /// <summary>
        /// Static as metadata callbacks require; obj is the panel whose DeviceInfo changed.
        /// </summary>
        private static void OnDeviceInfoPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DramGenericPanel owner = null;
            ICLedOverallDetail newValue = null;

            owner = obj as DramGenericPanel;
            if (owner == null)
            {
                return;
            }

            try
            {
                // New value.
                newValue = (ICLedOverallDetail)args.NewValue;
                // Exceptions while building the effect list are logged and swallowed, and the
                // previous list stays.
                owner.HandleOnDeviceInfoPropertyChanged(newValue);
            }
            catch (Exception ex) { owner.m_loger.Info(ex); }
        }

        /// <summary>
        /// Runs after each assignment of Configuration, including those in InitObjects, Loaded,
        /// SyncDevice, the selection handler and import.
        /// </summary>
        private static void OnConfigurationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DramGenericPanel owner = null;
            ICLedConfig newValue = null;

            owner = obj as DramGenericPanel;
            if (owner == null)
            {
                return;
            }

            try
            {
                newValue = (ICLedConfig)args.NewValue;
                // Any exception from the handler is logged and swallowed here, including
                // NotSupportedException or ArgumentException from Win32UpdateRgbControl. A failed
                // hardware write therefore leaves the controls showing the new values.
                owner.HandleOnConfigurationPropertyChanged(newValue);
            }
            catch (Exception ex) { owner.m_loger.Info(ex); }
        }
        #endregion

    }
}
