/*
 * Shows the memory modules' LEDs as a grid of buttons and lets the user pick an effect, colour and
 * speed, apply it to selected LEDs, send it to the modules and save it as a profile. The
 * constructor runs InitObjects, which checks device support, loads or creates a stored profile,
 * builds the button grid and then sets the Configurations and DeviceInfo dependency properties.
 * Their change callbacks rebuild Area_List and push its first parameter into Configuration, which
 * refreshes the controls and writes the hardware. Mouse, pattern, colour and slider handlers edit
 * Area_List and Configuration, then call Win32UpdateRgbControl4Ene, UpdateConfigurationsInfo and
 * UpdateProfile in that order. Buttons named "Area13_" plus an index, Area_List, But_Rect and
 * Max_but_num share one index space. Power and close messages turn the LEDs off on suspend and
 * reload the saved profile after resume.
 */
namespace MB.CPNT.Internal.LED
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.ServiceProcess;
    using System.Text;

    using System.Windows.Shapes;

    using GBT_Comm_Fun;
    using Gigabyte.IC.Data;
    using Gigabyte.IC.Data.LED;
    using Gigabyte.IC.Data.LED.Memory;
    using Gigabyte.IC.Profile;
    using Gigabyte.ULightingEffects.Devices;

    using MB.CPNT.Internal.Languages;
    using MB.CPNT.Internal.Utilities;

    using NLog;

    using Color_Setting_Usercontrol;
    using Pattern_Args_Usercontrol;
    using Pattern_But_Usercontrol;

    public partial class DramEnePanel : UserControl, IGBT_Usercontrol_Interface
    {
        /// <summary>
        /// An empty colour slot. UserControl1_OnPatternChange treats this value like 0 when it
        /// decides whether to restore a colour backed up in LedColor1 after leaving Off.
        /// </summary>
        private const uint defaultColor = 0xFF000000;

        /// <summary>
        /// Device access, set by InitRamObjects. Every hardware write first checks IsSupported on
        /// this object and throws NotSupportedException or returns early when it is false.
        /// </summary>
        private PeripheralDeviceManagement m_devMgmnt;
        /// <summary>
        /// Profile store, created on first use by InitProfileIndexTable. While it is null, the
        /// profile read, copy, update and remove helpers return false without touching storage.
        /// </summary>
        private ICFunctionSimplePreference<ICLedInputArgs> m_profileManager;

        /// <summary>
        /// Pattern list bound to Pattern_Obj. Both Create_Sync_Pattern_But_* methods clear and
        /// refill this same collection rather than replacing it.
        /// </summary>
        private ObservableCollection<Pattern_Info> Sync_But;

        private CulturesHelper m_culturesHelper;

        //EneDramUI
        List<VGA_Area_Class> Area_List = new List<VGA_Area_Class>();
        /// <summary>
        /// Area most recently marked selected by Set_select_but or Diselect_but; it is reset to
        /// null at the start of each Set_select_but pass.
        /// </summary>
        VGA_Area_Class Selected_Area = null;
        /// <summary>
        /// Rubber-band rectangle in VGA_Device_Area_13 coordinates. A zero width and height means
        /// the user clicked instead of dragging, and Set_select_but hit-tests the click point in
        /// that case.
        /// </summary>
        Rect Select_Area = new Rect();
        /// <summary>
        /// Bounds of each Area13_ button, filled by Get_But_Rect. The hit tests read But_Rect[i]
        /// for button i, so they expect one entry per index up to Max_but_num.
        /// </summary>
        List<Rect> But_Rect = new List<Rect>();
        /// <summary>
        /// Number of LED buttons, LedCount * DimmCount once InitObjects or RetrieveHwInfos has run;
        /// for example 4 modules with 5 LEDs give 20. The loops over buttons, areas and parameters
        /// use it as their bound.
        /// </summary>
        int Max_but_num = 26;
        /// <summary>
        /// Opacity of an unselected LED button. InitialEneDramUI changes it to 0.3 for the grid
        /// vendors.
        /// </summary>
        double No_Select_Op = 0.2;
        double Select_Op = 1;
        /// <summary>
        /// Number of selected areas, recomputed by Get_Select_Count; ChangeColorAreaRectangle
        /// compares it with Area_List.Count to see whether every LED is selected.
        /// </summary>
        int Select_Count = 0;
        /// <summary>
        /// True when at least one area is selected; also recomputed by Get_Select_Count.
        /// </summary>
        bool Have_Select = false;
        /// <summary>
        /// Canvas top offset of the first LED row for each module index. Entries 0-3 belong to the
        /// left column and 4-7 to the right one, so the grid lays out up to eight modules.
        /// </summary>
        int[] DDR_Pos_Top = new int[] { 40, 250, 460, 670, 40, 250, 460, 670 };
        /// <summary>
        /// Set when the window receives SC_CLOSE; once true, Message_handler no longer turns the
        /// LEDs off on suspend.
        /// </summary>
        private bool m_bReScClosedFlag { get; set; }
        /// <summary>
        /// Set by SyncDevice when the sync list contains a memory device; while true, power resume
        /// does not start the reload timer.
        /// </summary>
        private bool m_bSyncAllFlag { get; set; }
        private NLog.Logger m_loger;
        /// <summary>
        /// Set to true in DisplayDimmLocationText when a module's slot text has to come from
        /// DeviceLocator instead of GetDramSlotText.
        /// </summary>
        private bool m_bNewBiosVerFlag = false;
        /// <summary>
        /// Font size applied to each slot label that DisplayDimmLocationText fills from module
        /// data.
        /// </summary>
        private int DimmLabelFontSize = 22;

        /// <summary>
        /// The slot labels shown for the modules, in order; DramPanel reports them to the web UI.
        /// </summary>
        public List<string> DRAM_Locator { get; } = new List<string>();
        /// <summary>
        /// RGB values without alpha, cycled over the LEDs of each module by Set_Area_Info in the
        /// multi-colour modes. They are split with BitConverter like the other colours, so byte 2
        /// is red and byte 0 is blue.
        /// </summary>
        private uint[] GradientStops = new uint[] { 0xFF0000, 0xFF8000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF };

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="allInfo"></param>
        /// <param name="hardwareInfo"></param>
        public DramEnePanel(ICLedOverallDetail allInfo, DramInfo hardwareInfo)
        {
            // Loads the XAML, so the named elements used below exist before anything else runs.
            InitializeComponent();

            // In the designer the panel stops here and never touches the hardware or profile
            // store.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Both flags start false, so the first suspend turns the LEDs off and the first resume
            // schedules a reload.
            this.m_bReScClosedFlag = false;
            this.m_bSyncAllFlag = false;
            m_loger = InternalLogManager.Instance.GetCurrentClassLogger();

            m_loger.Info("DramEnePanel is creating.");

            #region More Initialization objects

            var tempDeviceInfo = new List<Device_Capability_Desp>();

            this.m_devMgmnt = null;
            this.m_profileManager = null;

            this.Sync_But = null;

            this.m_culturesHelper = null;

            #endregion More Initialization objects

            // Placeholder hardware info, so later reads of HardwareInfo do not hit null when
            // InitObjects fails early. InitObjects replaces it with a clone of the caller's data.
            this.HardwareInfo = new DramInfo();
            this.Start_point = new Point();
            this.IsDisposed = false;

            // On failure the panel keeps its empty state. Loaded is not hooked and lstEventArgs is
            // not filled, so the window event handlers never run for this instance.
            if (this.InitObjects(allInfo, hardwareInfo) == false)
            {
                m_loger.Debug("InitObjects is failed, it cause by spddump.exe or ycc dll not exist.");
                return;
            }

            // Each panel fills a list of its own, not the property's shared default.
            tempDeviceInfo = lstEventArgs = new List<Device_Capability_Desp>();
            // tempDeviceInfo and lstEventArgs refer to the same new list here, so entries
            // GenerateRgbMemory adds to it in place are what lstEventArgs exposes.
            UserControlConverter.GenerateRgbMemory(ref tempDeviceInfo);
            // Hooked last, so the load handler only runs for a panel whose objects were set up.
            this.Loaded += DramEnePanel_Loaded;
        }

        #region DependencyProperty

        /// <summary>
        /// Hareware information
        /// </summary>
        public static readonly DependencyProperty DeviceInfoProperty = DependencyProperty.Register("DeviceInfo",
            typeof(ICLedOverallDetail), typeof(DramEnePanel),
            new PropertyMetadata(new ICLedOverallDetail(), OnDeviceInfoPropertyChanged));

        /// <summary>
        /// WPF calls this after DeviceInfo changes to a different value. Any exception from the
        /// handler is swallowed, which can leave visibility or the pattern list partly updated with
        /// nothing logged.
        /// </summary>
        private static void OnDeviceInfoPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var theControl = obj as DramEnePanel;

            if (theControl == null)
                return;

            try
            {
                var newValue = (ICLedOverallDetail)args.NewValue;
                // Dispatches to the instance so the handler can use the panel's controls and
                // fields.
                theControl.HandleOnDeviceInfoPropertyChanged(newValue);
            }
            catch (Exception)
            {
                // Don't care.
            }
        }

        /// <summary>
        /// Hareware information
        /// </summary>
        public ICLedOverallDetail DeviceInfo
        {
            get { return (ICLedOverallDetail)GetValue(DeviceInfoProperty); }
            set { SetValue(DeviceInfoProperty, value); }
        }

        /// <summary>
        /// Hareware information
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration",
            typeof(ICLedConfig), typeof(DramEnePanel), new PropertyMetadata(new ICLedConfig(),
                OnConfigurationPropertyChanged));

        /// <summary>
        /// Runs when Configuration is given a different object. Changing fields on the current
        /// object does not trigger it, so the event handlers call the hardware and profile updates
        /// themselves. Exceptions, including the NotSupportedException from the hardware write, are
        /// swallowed here.
        /// </summary>
        private static void OnConfigurationPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var theControl = obj as DramEnePanel;

            if (theControl == null)
                return;

            try
            {
                var newValue = (ICLedConfig)args.NewValue;
                theControl.HandleOnConfigurationPropertyChanged(newValue);
            }
            catch (Exception)
            {
                // Don't care.
            }
        }

        /// <summary>
        /// The ICLedConfig being edited. HandleOnConfigurationPropertiesChanged sets it to the
        /// first entry of Configurations.Parameters, so writes through it also change that entry.
        /// </summary>
        private ICLedConfig Configuration
        {
            get { return (ICLedConfig)GetValue(ConfigurationProperty); }
            set { SetValue(ConfigurationProperty, value); }
        }

        /// <summary>
        /// Hareware information
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperties = DependencyProperty.Register("Configurations",
            typeof(ICLedInputArgs), typeof(DramEnePanel), new PropertyMetadata(new ICLedInputArgs(),
                OnConfigurationPropertiesChanged));

        /// <summary>
        /// Runs when Configurations gets a new object: the handler rebuilds Area_List and then sets
        /// Configuration. Exceptions such as the ArgumentException for an empty parameter list are
        /// swallowed.
        /// </summary>
        private static void OnConfigurationPropertiesChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var theControl = obj as DramEnePanel;

            if (theControl == null)
                return;

            try
            {
                var newValue = (ICLedInputArgs)args.NewValue;
                theControl.HandleOnConfigurationPropertiesChanged(newValue);
            }
            catch (Exception)
            {
                // Don't care.
            }
        }

        /// <summary>
        /// The whole stored lighting set, one ICLedConfig per LED once UpdateConfigurationsInfo has
        /// aligned it with Area_List.
        /// </summary>
        private ICLedInputArgs Configurations
        {
            get { return (ICLedInputArgs)GetValue(ConfigurationProperties); }
            set { SetValue(ConfigurationProperties, value); }
        }

        /// <summary>
        /// The profile entry selected in the combo box, or null when nothing is selected
        /// (SelectedIndex -1). The profile helpers treat a null here as failure and return false.
        /// </summary>
        public ICFileInfoIndex ProfileGroupSelection
        {
            get
            {
                // Index into the combo box's own Configurations list, which RefreshProfileInfos
                // fills.
                var pIndex = 0;

                pIndex = UcProfileComboBox.SelectedIndex;

                if (pIndex < 0)
                    return null;
                return UcProfileComboBox.Configurations[pIndex];
            }
        }

        /// <summary>
        ///     Select the current language
        /// </summary>
        public static readonly DependencyProperty LocaleNameProperty = DependencyProperty.Register("LocaleName",
            typeof(string), typeof(DramEnePanel), new PropertyMetadata("en-US"));

        /// <summary>
        /// Select the current language
        /// </summary>
        public string LocaleName
        {
            // Holds the locale file name that UICulture last loaded; UICulture compares against it
            // to skip reloading the same language.
            get { return (string)GetValue(LocaleNameProperty); }
            set { SetValue(LocaleNameProperty, value); }
        }

        /// <summary>
        /// Hareware information
        /// </summary>
        public DramInfo HardwareInfo { get; private set; }

        /// <summary>
        /// Psuh rgb device info to MB thread
        /// </summary>
        public static readonly DependencyProperty lstEventArgsProperty = DependencyProperty.Register("lstEventArgs",
            typeof(List<Device_Capability_Desp>), typeof(DramEnePanel),
            new PropertyMetadata(new List<Device_Capability_Desp>()));

        /// <summary>
        /// Psuh rgb device info to MB thread
        /// </summary>
        public List<Device_Capability_Desp> lstEventArgs
        {
            // The panel's own list, assigned in the constructor; the metadata default is only seen
            // if construction stops early.
            get { return (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty); }
            set { SetValue(lstEventArgsProperty, value); }
        }

        #endregion DependencyProperty

        /// <summary>
        /// Start point
        /// </summary>
        private Point Start_point { get; set; }

        /// <summary>
        /// Whether the panel has been disposed
        /// </summary>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Initial DramEnable UI object
        /// </summary>
        /// <param name="allInfo"></param>
        /// <param name="hwInfo"></param>
        private void InitialEneDramUI(ICLedOverallDetail allInfo, DramInfo hwInfo)
        {
            // Only the two grid vendor values get per-LED buttons; other vendors keep the single
            // colour rectangle that HandleOnDeviceInfoPropertyChanged shows.
            if (allInfo.Vendor == ICLedDeviceVendors.ENE
                || allInfo.Vendor == ICLedDeviceVendors.Aorus)
            {
                // Buttons must exist and be placed on the canvas before Get_But_Rect reads their
                // Canvas.Left and Canvas.Top.
                this.Ini_Ene_DDR_LED_Button(hwInfo.DimmCount, hwInfo.LedCount);
                this.Get_But_Rect("Area13_");
                this.Select_Op = 1;
                // Unselected LEDs are drawn at 30 percent opacity for these vendors instead of the
                // field's initial 0.2.
                this.No_Select_Op = 0.3;
            }
        }

        /// <summary>
        /// Initialize object.
        /// </summary>
        /// <returns></returns>
        private bool InitObjects(ICLedOverallDetail allInfo, DramInfo hardwareInfo)
        {
            // Order matters: device support first, then the profile, then the grid, then the
            // dependency properties whose callbacks read the grid.
            bool bRet = false;
            var tblUserConfiguration = new List<ICFileInfoIndex>();
            ICLedInputArgs pCurrConfig = null;
            // Without a supported device nothing else is set up and the constructor stops.
            bRet = this.InitRamObjects();
            if (bRet == false)
            {
                return bRet;
            }

            // Fills the profile index list and, when a profile is selected and readable, its
            // lighting set.
            bRet = this.GetMemoryEneProfile(ref tblUserConfiguration, ref pCurrConfig);
            // Profiles exist but none could be loaded, for example no entry is flagged selected.
            // Every group is removed so the retry finds an empty table and generates the default
            // profile.
            if (pCurrConfig == null && tblUserConfiguration.Count != 0)
            {
                foreach (var item in tblUserConfiguration)
                {
                    this.m_profileManager.RemoveGroup(item);
                }
                // GetMemoryEneProfile assigns a new list through its ref parameter, so clearing
                // the reference here is enough.
                tblUserConfiguration = null;
                pCurrConfig = null;
                bRet = this.GetMemoryEneProfile(ref tblUserConfiguration, ref pCurrConfig);
                // Still no usable configuration after regenerating, so the panel stays
                // uninitialised.
                if (bRet == false || pCurrConfig == null)
                {
                    return bRet;
                }
            }

            // Copies the caller's hardware data, and Max_but_num follows it; for example 2 modules
            // with 5 LEDs give 10 buttons.
            this.HardwareInfo = (DramInfo)hardwareInfo.Clone();
            this.Max_but_num = this.HardwareInfo.LedCount * this.HardwareInfo.DimmCount;

            // bRet can be true here without a configuration, for example when the first read
            // failed with an empty table. The grid is then not built, but the constructor still
            // hooks Loaded.
            if (pCurrConfig == null)
            {
                return bRet;
            }

            // The grid is built before Configurations is set because that assignment rebuilds
            // Area_List and writes the hardware from it.
            this.InitialEneDramUI(allInfo, hardwareInfo);

            // Triggers HandleOnConfigurationPropertiesChanged, then
            // HandleOnConfigurationPropertyChanged, which updates the controls and sends the
            // colours to the modules.
            this.Configurations = pCurrConfig;
            // Set after Configurations so its handler can select all areas and colour the buttons
            // from the just-built Area_List.
            this.DeviceInfo = (ICLedOverallDetail)allInfo.Clone();
            // Puts the stored profile entries into the combo box and selects the flagged one.
            RefreshProfileInfos(tblUserConfiguration);
            bRet = true;

            return bRet;
        }

        /// <summary>
        /// Returns true when it generated and stored a default profile or read the selected one. On
        /// success devCfg holds the lighting set; when no entry is flagged selected, devCfg keeps
        /// the caller's value and the result is false.
        /// </summary>
        private bool GetMemoryEneProfile(ref List<ICFileInfoIndex> fileInfoTbl,
            ref ICLedInputArgs devCfg)
        {
            bool bRet = false;
            ICFileInfoIndex pItemSelected = null;
            int iSelectedIndex = 0;

            // Creates the profile store on the first call only.
            this.InitProfileIndexTable();

            // Gives the caller a fresh list even when the store cannot be read.
            fileInfoTbl = new List<ICFileInfoIndex>();
            this.RetrieveProfileIndexTable(ref fileInfoTbl);

            // Empty store: create and save the default profile, then reread the index table so the
            // caller sees the new entry. devCfg is the generated set.
            if (fileInfoTbl.Count == 0)
            {
                bRet = this.GenerateProfile(out devCfg);
                this.RetrieveProfileIndexTable(ref fileInfoTbl);
            }
            else
            {
                // Negative when no entry in the table is flagged as selected; nothing is read in
                // that case.
                iSelectedIndex = ICFileInfoIndex.IndexOfSelection(fileInfoTbl);
                if (iSelectedIndex >= 0)
                {
                    pItemSelected = fileInfoTbl[iSelectedIndex];
                    bRet = this.RetrieveProfileConfig(pItemSelected, out devCfg);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Initialize RAM objects.
        /// </summary>
        private bool InitRamObjects()
        {
            // An empty directory string is passed to the device factory.
            var customizeDir = string.Empty;

            this.m_devMgmnt = PeripheralDeviceManagement.CreateInstance(customizeDir);

            // The whole panel depends on this value: a false here makes the constructor stop after
            // InitObjects.
            return this.m_devMgmnt.IsSupported;
        }

        /// <summary>
        /// Detect system hareware information and update
        /// device UI as a start-up manner.
        /// </summary>
        private bool GetDramInfo()
        {
            // Builds a fresh device summary from the hardware and stores a clone in DeviceInfo,
            // which triggers its change handler. Returns false when the device is not supported,
            // since Win32RetrieveInformation then yields null.
            bool bRet = false;
            ICLedOverallDetail sysInformation = null;

            this.Win32RetrieveInformation(null, out sysInformation);

            if (sysInformation == null)
            {
                return bRet;
            }

            this.DeviceInfo = (ICLedOverallDetail)sysInformation.Clone();
            bRet = true;

            return bRet;
        }

        /// <summary>
        /// Generate the default profile.
        /// </summary>
        /// <returns></returns>
        private bool GenerateProfile(out ICLedInputArgs pCurrentConfigs)
        {
            // Builds the default lighting set and saves it as profile key 0, flagged selected;
            // returns the result of the store's Add.
            var InitConfig = new ICLedConfig();
            var CurrItem = new ICFileInfoIndex();
            string pText = null;

            pCurrentConfigs = new ICLedInputArgs();
            // Marks the set as memory lighting.
            pCurrentConfigs.FunctionSelection = ICLedMemoryTargetTypes.Memory;
            var pConfignsArray = new List<ICLedConfig>();

            // Eight identical entries. UpdateAreaListInfo gives any LED past the eighth the last
            // entry's settings.
            for (int i = 0; i < 8; i++)
            {
                // Static mode at level 2 brightness and speed. UpdateAreaListInfo turns LedColor0
                // 0xFF0000 into the colour R=255, G=0, B=0.
                InitConfig = new ICLedConfig()
                {
                    BrightnessLv = 2,
                    SpeedLv = 2,
                    EffectMode = ICLightingEffectModes.Static,
                    LedColor0 = 0xFF0000,
                };

                pConfignsArray.Add(InitConfig);
            }

            pCurrentConfigs.Parameters = pConfignsArray;
            CurrItem = new ICFileInfoIndex();
            CurrItem.KeyIndex = 0;
            CurrItem.APPIndex = ICAPPTypes.LED;
            // The description comes from the localisation helper for key 0.
            CulturesHelper.GetProfileDefaultDescription(CurrItem.KeyIndex, out pText);
            CurrItem.Description = pText;
            CurrItem.IsSelected = true;
            // Persists the new profile. GetMemoryEneProfile rereads the index table afterwards so
            // the entry appears in the list.
            return this.UpdateProfileIndexTable(CurrItem, pCurrentConfigs);
        }

        /// <summary>
        /// Create synchronize pattern button common effect
        /// </summary>
        private void Create_Sync_Pattern_But_Common_Effect()
        {
            // Fills the pattern list for devices that report full support. PatternType holds the
            // UI code that PatternConverter.EneUiToLibLedMode turns into a library effect mode,
            // and the order of Add calls is the order shown.
            Pattern_Info pItem = null;
            m_loger.Info("Create_Sync_Pattern_But_Common_Effect is enter");
            // Reusing the collection keeps the binding on Pattern_Obj working through Clear and
            // Add; a new collection is only made on the first call.
            if (this.Sync_But == null)
            {
                this.Sync_But = new ObservableCollection<Pattern_Info>();
            }
            else
            {
                this.Sync_But.Clear();
            }

            pItem = new Pattern_Info();
            pItem.PatternType = 0;
            pItem.PatternName = "STATIC";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 1;
            pItem.PatternName = "PULSE";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 4;
            pItem.PatternName = "FLASH";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 9;
            pItem.PatternName = "CYCLE";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 6;
            pItem.PatternName = "WAVE";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 8;
            pItem.PatternName = "OFF";
            this.Sync_But.Add(pItem);

            // Reassigns the list so the pattern control picks up the rebuilt entries.
            this.Pattern_Obj.Pattern_List_Property = this.Sync_But;
        }

        /// <summary>
        /// Create synchronize pattern button ENE and Aorus effect
        /// </summary>
        private void Create_Sync_Pattern_But_ENE_AORUS()
        {
            // The list for the other support modes: same structure as the common list plus AORUS
            // and WAVE2. WAVE uses UI code 34 here instead of 6, so the same name maps to a
            // different effect.
            Pattern_Info pItem = null;

            if (this.Sync_But == null)
            {
                this.Sync_But = new ObservableCollection<Pattern_Info>();
            }
            else
            {
                this.Sync_But.Clear();
            }

            pItem = new Pattern_Info();
            pItem.PatternType = 0;
            pItem.PatternName = "STATIC";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 1;
            pItem.PatternName = "PULSE";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 4;
            pItem.PatternName = "FLASH";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 9;
            pItem.PatternName = "CYCLE";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 23;
            pItem.PatternName = "AORUS";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 34;
            pItem.PatternName = "WAVE";
            this.Sync_But.Add(pItem);

            // POP DRAM 的Wave2 沒有「順時針」和「逆時針」的功能
            pItem = new Pattern_Info();
            pItem.PatternType = 29;
            pItem.PatternName = "WAVE2";
            this.Sync_But.Add(pItem);

            pItem = new Pattern_Info();
            pItem.PatternType = 8;
            pItem.PatternName = "OFF";
            this.Sync_But.Add(pItem);

            // Hands the rebuilt list to the pattern control, as the common variant does.
            this.Pattern_Obj.Pattern_List_Property = this.Sync_But;
        }

        #region Handler

        #region Image Area

        /// <summary>
        /// Change color rectangle of galley area if condition is six image area.
        /// </summary>
        /// <param name="newConfig"></param>
        private void ChangeColorAreaRectangle(ICLedConfig newConfig)
        {
            // Repaints the LED buttons for a configuration. Multi-colour modes always select every
            // LED so the gradient covers the whole grid; other modes keep the current selection
            // and only repaint.
            var effectMode = newConfig.EffectMode;

            switch (effectMode)
            {
                case ICLightingEffectModes.Cycle:
                case ICLightingEffectModes.Qualization:
                case ICLightingEffectModes.Flashing:
                case ICLightingEffectModes.Flowing2:
                    // Set_info_selection.all falls to the default branch of Set_Area_Info, which
                    // picks gradient or solid colours by each area's pattern.
                    this.Set_Area_Info(Set_info_selection.all, "Area13_", true);
                    break;

                default:
                    // Refreshes Select_Count so the comparison below sees the current selection.
                    this.Get_Select_Count();

                    // With every LED selected, re-selecting all changes nothing; otherwise
                    // Reset_selected false keeps unselected LEDs dimmed.
                    if (this.Area_List.Count == this.Select_Count)
                    {
                        this.Set_Area_Info(Set_info_selection.all, "Area13_", true);
                    }
                    else
                    {
                        this.Set_Area_Info(Set_info_selection.all, "Area13_", false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Change input color into the same that galley area is.
        /// </summary>
        /// <param name="newMediaColor"></param>
        private void ChangeColorAreaRectangle(System.Windows.Media.Color newMediaColor)
        {
            // Fills the single-colour rectangle used when the vendor has no per-LED grid.
            this.ColorAreaRectangle.Fill = new SolidColorBrush(newMediaColor);
        }

        #endregion Image Area

        private void HandleOnDeviceInfoPropertyChanged(ICLedOverallDetail args)
        {
            // Grid vendors show the per-LED canvas and hide the single rectangle and its border;
            // every other vendor gets the reverse.
            if (args.Vendor == ICLedDeviceVendors.ENE
                || args.Vendor == ICLedDeviceVendors.Aorus)
            {
                this.ColorAreaRectangle.Visibility = Visibility.Hidden;
                this.DeviceBorder.Visibility = Visibility.Hidden;
                this.VGA_Device_Area.Visibility = Visibility.Visible;
                this.VGA_Device_Area_13.Visibility = Visibility.Visible;
            }
            else
            {
                this.ColorAreaRectangle.Visibility = Visibility.Visible;
                this.DeviceBorder.Visibility = Visibility.Visible;
                this.VGA_Device_Area.Visibility = Visibility.Hidden;
                this.VGA_Device_Area_13.Visibility = Visibility.Hidden;
            }

            // When nothing is selected, all LEDs are selected so the next colour change has a
            // target.
            if (this.Have_Select == false)
            {
                this.Set_Area_Info(Set_info_selection.all, "Area13_", true);
            }

            // SupportMode All gets the common pattern list; any other mode gets the extended list
            // with the extra patterns.
            if (args.SupportMode == ICLightingSupportMode.All)
            {
                Create_Sync_Pattern_But_Common_Effect();
            }
            else
            {
                Create_Sync_Pattern_But_ENE_AORUS();
            }
        }

        private void HandleOnConfigurationPropertyChanged(ICLedConfig args)
        {
            bool bEnableEventHandler = false;
            int iPatternType = 0;

            // A null configuration leaves the controls as they are.
            if (args == null)
            {
                return;
            }

            m_loger.Info("HandleOnConfigurationPropertyChanged is enter.");

            // Handlers are detached while the controls are set from code; otherwise setting the
            // pattern, sliders and colour would fire the change handlers and write the same values
            // back to the device and profile.
            this.EnableEventHandler4ucColorPicker(bEnableEventHandler);
            this.EnableEventHandler4Pattern_ButUserControl(bEnableEventHandler);
            this.EnableEventHandler4BrightnessAndSpeed(bEnableEventHandler);

            //停用Handler
            iPatternType = PatternConverter.ToEneUiPattern(args.EffectMode);
            // Highlights the pattern button whose UI code matches the configuration's effect mode.
            this.Pattern_Obj.Set_But_Selected(iPatternType);
            this.B_Args.Value = args.BrightnessLv;
            this.S_Args.Value = args.SpeedLv;
            this.ChangeColorAreaRectangle(args);
            // Converts the stored colour for the colour picker.
            var mediaColor = LedConverter.ToMediaColor(args.LedColor0);
            this.Color_Area_Control.SetColor(mediaColor);
            // Reattaches each handler exactly once, matching the detach above.
            bEnableEventHandler = true;
            this.EnableEventHandler4ucColorPicker(bEnableEventHandler);
            this.EnableEventHandler4Pattern_ButUserControl(bEnableEventHandler);
            this.EnableEventHandler4BrightnessAndSpeed(bEnableEventHandler);

            // Sends the colours now held in Area_List to the modules. It throws when the device is
            // not supported, and the property callback swallows that.
            this.Win32UpdateRgbControl4Ene(Configuration);
        }

        private void HandleOnConfigurationPropertiesChanged(ICLedInputArgs args)
        {
            // Null is ignored; the properties are left as they were.
            if (args == null)
            {
                return;
            }

            m_loger.Info("HandleOnConfigurationPropertiesChanged is enter.");

            // Area_List must be rebuilt before Configuration changes, because the next handler
            // writes the hardware from Area_List. It throws ArgumentException on an empty
            // parameter list, and the callback swallows that.
            this.UpdateAreaListInfo();

            // Only the first parameter becomes Configuration; the loop exits after one item.
            foreach (var item in args.Parameters)
            {
                // Fires HandleOnConfigurationPropertyChanged only when this object differs from
                // the current Configuration.
                this.Configuration = item;
                break;
            }
        }

        #endregion Handler

        #region Handler of window events

        private void DramEnePanel_Loaded(object sender, RoutedEventArgs e)
        {
            m_loger.Info("DramEnePanel_Loaded is enter");

            // Without a supported device only the pattern buttons are filled, so the control is
            // not left empty.
            if ((this.m_devMgmnt == null) ||
                this.m_devMgmnt.IsSupported == false)
            {
                this.Create_Sync_Pattern_But_Common_Effect();
                return;
            }

            var pCurrentConfigs = new ICLedInputArgs();
            // Reloads the selected profile from the store; pCurrentConfigs becomes null when there
            // is no selection or no profile manager.
            this.RetrieveProfileConfig(ProfileGroupSelection, out pCurrentConfigs);
            if (Configurations != null && pCurrentConfigs != null)
            {
                // Assigning a clone triggers the rebuild-and-write chain through the
                // Configurations callback.
                this.Configurations = (ICLedInputArgs)pCurrentConfigs.Clone();
            }

            // Repaints the grid for the loaded mode.
            this.ChangeColorAreaRectangle(Configuration);

            // Writes the selected entry back to the store; the store fills in IsSelected itself,
            // as the comment in UpdateDescription4ProfileIndexTable notes.
            this.UpdateDescription4ProfileIndexTable(ProfileGroupSelection);

            // Enables or disables the colour picker and speed slider to match the current mode.
            this.EnableUI4ColorPicker(this.Configuration.EffectMode);
            this.EnableUI4BrightnessAndSpeed(this.Configuration.EffectMode);

            // Labels each module slot from the hardware's slot data.
            this.DisplayDimmLocationText(this.HardwareInfo.dramDimmInfos);
        }

        private void DramEnePanel_Unloaded(object sender, RoutedEventArgs e)
        {
            m_loger.Info("DramEnePanel_Unloaded is enter");
        }

        #endregion Handler of window events

        #region Handler of buttons events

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

        #endregion Handler of buttons events

        private void Device_Area_MouseMove_13(object sender, MouseEventArgs e)
        {
            // Mouse selection only runs in the single-colour modes that SelectedPatternAbled
            // accepts; in other modes the grid ignores the mouse.
            if (SelectedPatternAbled(sender) == true)
            {
                Point Mouse_Point = e.GetPosition(this.VGA_Device_Area_13);
                // Dragging with the left button after moving off the press point updates the
                // rubber band and selects the buttons it covers.
                if (e.LeftButton == MouseButtonState.Pressed && Mouse_Point != Start_point)
                {
                    Select_Area_Mouse_Move(Mouse_Point, "Area13_", Mouse_area_13);
                }
                else
                {
                    // Without a drag, the cursor shows a hand over any visible LED button.
                    if (this.Check_Mouse_Area("Area13_", Mouse_Point) == true)
                    {
                        this.Cursor = System.Windows.Input.Cursors.Hand;
                    }
                    else
                    {
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                }
            }
        }

        private void Device_Area_MouseLeftButtonDown_13(object sender, MouseButtonEventArgs e)
        {
            // Mouse selection only starts in the modes that SelectedPatternAbled accepts.
            if (SelectedPatternAbled(sender) == true)
            {
                // Anchors the rubber band at the press point with zero size, so a release without
                // movement counts as a click.
                this.Start_point = e.GetPosition(this.VGA_Device_Area_13);
                Canvas.SetLeft(this.Mouse_area_13, this.Start_point.X);
                Canvas.SetTop(this.Mouse_area_13, this.Start_point.Y);
                Mouse_area_13.Width = 0;
                Mouse_area_13.Height = 0;
            }
        }

        private void Device_Area_MouseLeftButtonUp_13(object sender, MouseButtonEventArgs e)
        {
            // The release only acts in the same modes as the press and move handlers.
            if (SelectedPatternAbled(sender) == true)
            {
                // Copies the band's final bounds so Set_select_but can decide between click and
                // drag.
                Select_Area.X = Canvas.GetLeft(this.Mouse_area_13);
                Select_Area.Y = Canvas.GetTop(this.Mouse_area_13);
                Select_Area.Width = Mouse_area_13.Width;
                Select_Area.Height = Mouse_area_13.Height;

                // A click hit-tests the single point. If that leaves nothing selected, every LED
                // is reselected so no colour change is lost. A drag was already applied during the
                // moves.
                if (Select_Area.Width == 0 && Select_Area.Height == 0)
                {
                    this.Set_select_but("Area13_");
                    if (!Have_Select)
                    {
                        Set_Area_Info(Set_info_selection.all, "Area13_");
                    }
                }

                // Collapses the band so it is no longer drawn.
                Mouse_area_13.Width = 0;
                Mouse_area_13.Height = 0;
            }
        }

        private void Device_Area_MouseLeave_13(object sender, MouseEventArgs e)
        {
            // Leaving the canvas ends the drag: the band's bounds are kept in Select_Area and the
            // band is collapsed, while the selection from the last move stays.
            if (SelectedPatternAbled(sender) == true)
            {
                Select_Area.X = Canvas.GetLeft(this.Mouse_area_13);
                Select_Area.Y = Canvas.GetTop(this.Mouse_area_13);
                Select_Area.Width = Mouse_area_13.Width;
                Select_Area.Height = Mouse_area_13.Height;
                Mouse_area_13.Width = 0;
                Mouse_area_13.Height = 0;
            }
        }

        /// <summary>
        /// Reapplies the saved profile to the panel and, through the Configurations callback, to
        /// the modules. Returns false when there is no selection or the read fails, and nothing
        /// changes then.
        /// </summary>
        private bool SetupDramSettingsByPowerResume()
        {
            bool bRet = false;
            ICLedInputArgs pTempConfigs = null;

            bRet = this.RetrieveProfileConfig(ProfileGroupSelection, out pTempConfigs);
            if (bRet == false)
            {
                return bRet;
            }

            if (Configurations != null && pTempConfigs != null)
            {
                // Assigning a clone starts the Area_List rebuild and the hardware write.
                this.Configurations = (ICLedInputArgs)pTempConfigs.Clone();
            }

            // Repaints the grid for the restored mode.
            this.ChangeColorAreaRectangle(Configuration);

            this.UpdateDescription4ProfileIndexTable(ProfileGroupSelection);

            return bRet;
        }

        /// <summary>
        /// 建立一個 Timer 錢來做 Power resume 的特效設定
        /// SYSTEMHardware 在 timer開始前會完成特效設定，所以再由timer回來參更改RAM特效
        /// 但 ENE 目前並沒有依靠 SYSTEMHardware 來做特效設定，所以統一呼叫 SetupDramSettingsByPowerResume() 來更新RAM
        /// </summary>
        /// <param name="newInterval"></param>
        private void StartPowerResumeTimer(TimeSpan newInterval)
        {
            // A new timer is made for each call. It runs on the UI thread, so the tick can touch
            // controls directly.
            var timer = new DispatcherTimer();
            timer.Tick += PowerModeResumeTimer_Tick;
            timer.Interval = newInterval;
            timer.Start();
        }

        private void PowerModeResumeTimer_Tick(object sender, EventArgs e)
        {
            // Only DispatcherTimer senders are handled.
            var timer = sender as DispatcherTimer;
            if (timer == null)
            {
                return;
            }
            // Stopping first makes each timer fire once; the reload then runs a single time per
            // resume.
            timer.Stop();
            SetupDramSettingsByPowerResume();
        }

        #region Event Handler

        private void EnableUI4ColorPicker(ICLightingEffectModes mode)
        {
            // The colour picker only works in the four modes where one colour drives the LEDs.
            // Every other mode dims it to 0.5 and disables it.
            if ((mode == ICLightingEffectModes.Static) ||
                (mode == ICLightingEffectModes.Aorus) ||
                (mode == ICLightingEffectModes.PulsingLight) ||
                (mode == ICLightingEffectModes.Flowing))
            {
                //顏色拾取區
                this.Color_Area_Control.Opacity = 0.9;
                this.Color_Area_Control.IsEnabled = true;
            }
            else
            {
                //顏色拾取區
                this.Color_Area_Control.Opacity = 0.5;
                this.Color_Area_Control.IsEnabled = false;
            }
        }

        private void EnableEventHandler4ucColorPicker(bool bEnableEventHandler)
        {
            // Calls must alternate true and false; two true calls in a row would subscribe twice
            // and run each colour change twice.
            if (bEnableEventHandler == true)
            {
                this.Color_Area_Control.OnColorChange += new ColorChangeEventHandler(this.UserControl1_OnColorChange);
            }
            else
            {
                this.Color_Area_Control.OnColorChange -= this.UserControl1_OnColorChange;
            }
        }

        private void UserControl1_OnColorChange(object sender, ColorEvent e)
        {
            //update to configurations
            uint newColor = e.Color_Value;

            // The new colour is stored before any check, so Configuration keeps it even in the
            // modes below that do not paint the LEDs.
            this.Configuration.LedColor0 = newColor;

            if (this.Configuration != null || this.m_devMgmnt.IsSupported == true)
            {
                // In the single-colour modes and Off, the selected LEDs take the new colour and
                // the grid is repainted. Other modes keep their gradient colours in Area_List.
                if (this.Configuration.EffectMode == ICLightingEffectModes.Static ||
                    this.Configuration.EffectMode == ICLightingEffectModes.Aorus ||
                    this.Configuration.EffectMode == ICLightingEffectModes.Flowing ||
                    this.Configuration.EffectMode == ICLightingEffectModes.PulsingLight ||
                    this.Configuration.EffectMode == ICLightingEffectModes.Off)
                {
                    this.UpdateSelectedSoilderColor(newColor);
                    this.ChangeColorAreaRectangle(Configuration);
                }

                // The hardware and the parameter list are both built from Area_List, so the areas
                // must be updated before these two calls; the profile is saved last.
                this.Win32UpdateRgbControl4Ene(Configuration);
                // Parameters[0] is the same object as Configuration, so this also rewrites
                // Configuration from area 0.
                this.UpdateConfigurationsInfo();
                this.UpdateProfile(Configurations);
            }
        }

        private void EnableEventHandler4Pattern_ButUserControl(bool bEnableEventHandler)
        {
            if (bEnableEventHandler == true)
            {
                this.Pattern_Obj.OnRGBPatternChange += new PatternChangeEventHandler(this.UserControl1_OnPatternChange);
            }
            else
            {
                this.Pattern_Obj.OnRGBPatternChange -= this.UserControl1_OnPatternChange;
            }
        }

        private void UserControl1_OnPatternChange(object sender, PatternEvent e)
        {
            int newPattern = e.Pattern_Type;
            var enumColor = ICLightingEffectModes.None;

            // Ignored until a configuration has been loaded.
            if (this.Configuration == null)
            {
                return;
            }

            // Without a supported device the mode stays None, which disables the colour picker and
            // speed slider below.
            if ((this.m_devMgmnt != null) && this.m_devMgmnt.IsSupported == true)
            {
                // Converts the pattern button's UI code into the library effect mode.
                enumColor = (ICLightingEffectModes)PatternConverter.EneUiToLibLedMode(newPattern);

                // A pattern applies to every LED: each area gets the new mode and is selected.
                if (this.Area_List != null & this.Area_List.Count > 0)
                {
                    for (int i = 0; i < this.Area_List.Count; i++)
                    {
                        this.Area_List[i].Patterm = (int)enumColor;
                        this.Area_List[i].Selected = true;
                    }
                }
            }

            this.EnableUI4ColorPicker(enumColor);
            this.EnableUI4BrightnessAndSpeed(enumColor);

            this.Configuration.EffectMode = enumColor;

            // Turning Off backs up the current colour in LedColor1 and clears LedColor0. For
            // example LedColor0 0x00FF00 becomes LedColor1 0x00FF00 and LedColor0 0; switching
            // back to Static restores 0x00FF00.
            if (enumColor == ICLightingEffectModes.Off)
            {
                // keep color to backup index 1
                if (this.Configuration.LedColor0 != 0)
                {
                    this.Configuration.LedColor1 = this.Configuration.LedColor0;
                }
                this.Configuration.LedColor0 = 0;
            }
            else
            {
                // The backup is only restored when the current colour is empty, meaning 0 or
                // defaultColor, and a non-zero backup exists.
                if (this.Configuration.LedColor0 == 0
                    || this.Configuration.LedColor0 == defaultColor)
                {
                    if (this.Configuration.LedColor1 != 0)
                    {
                        this.Configuration.LedColor0 = this.Configuration.LedColor1;
                    }
                }

                // Outside Off the backup slot is always cleared, whether it was used or not.
                this.Configuration.LedColor1 = 0;
            }

            // Paints the areas selected above with the resulting colour before the usual hardware,
            // parameter and profile updates.
            this.UpdateSelectedSoilderColor(this.Configuration.LedColor0);
            this.ChangeColorAreaRectangle(this.Configuration);
            this.Win32UpdateRgbControl4Ene(Configuration);
            this.UpdateConfigurationsInfo();
            this.UpdateProfile(Configurations);
        }

        private void EnableUI4BrightnessAndSpeed(ICLightingEffectModes mode)
        {
            // Static and Off have no speed, so the speed slider is disabled, collapsed and dimmed;
            // every other mode shows it.
            if (mode == ICLightingEffectModes.Static ||
                mode == ICLightingEffectModes.Off)
            {
                //速度亮度調整 static,off pattern 關閉
                this.S_Args.IsEnabled = false;

                if (this.S_Args.Visibility != Visibility.Collapsed)
                {
                    this.S_Args.Visibility = Visibility.Collapsed;
                }

                this.S_Args.Opacity = 0.5;
            }
            else
            {
                //速度亮度調整
                this.S_Args.IsEnabled = true;

                if (this.S_Args.Visibility != Visibility.Visible)
                {
                    this.S_Args.Visibility = Visibility.Visible;
                }

                this.S_Args.Opacity = 0.9;
            }

            //速度亮度調整 目前都沒有，先關掉
            this.B_Args.IsEnabled = false;

            // Brightness stays disabled and collapsed whatever the mode.
            if (this.B_Args.Visibility != Visibility.Collapsed)
            {
                this.B_Args.Visibility = Visibility.Collapsed;
            }

            this.B_Args.Opacity = 0.5;
        }

        private void EnableEventHandler4BrightnessAndSpeed(bool bEnableEventHandler)
        {
            // Attaches or detaches both slider handlers together; calls must alternate like the
            // other EnableEventHandler4 methods.
            if (bEnableEventHandler == true)
            {
                this.B_Args.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.B_Args_ValueChanged);
                this.S_Args.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.S_Args_ValueChanged);
            }
            else
            {
                this.B_Args.ValueChanged -= this.B_Args_ValueChanged;
                this.S_Args.ValueChanged -= this.S_Args_ValueChanged;
            }
        }

        private void B_Args_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            double newValue = 0;

            // Only slider events from Pattern_Args controls are handled.
            if (!(sender is Pattern_Args))
            {
                return;
            }

            newValue = e.NewValue;
            // Brightness applies to every LED, not only the selected ones.
            if (this.Area_List != null & this.Area_List.Count > 0)
            {
                for (int i = 0; i < this.Area_List.Count; i++)
                {
                    this.Area_List[i].Brightness = (int)newValue;
                }
            }

            if (this.Configuration != null || this.m_devMgmnt.IsSupported == true)
            {
                // The slider value is truncated, so 2.7 becomes level 2.
                this.Configuration.BrightnessLv = (int)newValue;

                // Same order as the other handlers: hardware from Area_List, then parameters, then
                // profile.
                this.Win32UpdateRgbControl4Ene(this.Configuration);
                this.UpdateConfigurationsInfo();
                this.UpdateProfile(Configurations);
            }
        }

        private void S_Args_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            double newValue = 0;

            // Only slider events from Pattern_Args controls are handled.
            if (!(sender is Pattern_Args))
            {
                return;
            }

            newValue = e.NewValue;
            // Speed applies to every LED, selected or not.
            if (this.Area_List != null & this.Area_List.Count > 0)
            {
                for (int i = 0; i < this.Area_List.Count; i++)
                {
                    this.Area_List[i].Speed = (int)newValue;
                }
            }

            if (this.Configuration != null || this.m_devMgmnt.IsSupported == true)
            {
                // Truncated like the brightness level; the hardware, parameter and profile updates
                // follow in the same order.
                this.Configuration.SpeedLv = (int)newValue;

                this.Win32UpdateRgbControl4Ene(this.Configuration);
                this.UpdateConfigurationsInfo();
                this.UpdateProfile(Configurations);
            }
        }

        private void Win32UpdateRgbControl(ICLedConfig sourceArgs)
        {
            // Sends one effect and colour to the whole device instead of per LED. It is used for
            // web UI sync, third-party colours and suspend. Throws NotSupportedException without a
            // supported device and ArgumentException for null.
            if ((this.m_devMgmnt == null) ||
                this.m_devMgmnt.IsSupported == false)
            {
                throw new NotSupportedException();
            }

            if (sourceArgs == null)
            {
                throw new ArgumentException();
            }

            // Speed is passed before brightness here, the reverse of MemENESetLedEffect.
            this.m_devMgmnt.SetLEDEffect2((int)sourceArgs.EffectMode,
                (int)sourceArgs.LedColor0,
                sourceArgs.SpeedLv,
                sourceArgs.BrightnessLv,
                true,
                true);
        }

        /// <summary>
        /// Sends one call per module with that module's LED colours taken from Area_List. Area_List
        /// needs at least DimmCount * LedCount entries, which UpdateAreaListInfo provides when
        /// Max_but_num equals that product.
        /// </summary>
        private void Win32UpdateRgbControl4Ene(ICLedConfig sourceArgs)
        {
            List<System.Drawing.Color> colors = null;
            int iLedCount = 0;
            int iIndex = 0;
            int effectMode = 0;

            if ((this.m_devMgmnt == null) ||
                this.m_devMgmnt.IsSupported == false)
            {
                throw new NotSupportedException();
            }

            if (sourceArgs == null)
            {
                throw new ArgumentException();
            }

            // An empty Area_List would have no colours to send.
            if (this.Area_List == null || this.Area_List.Count == 0)
            {
                throw new ArgumentException();
            }

            colors = new List<System.Drawing.Color>();
            iLedCount = this.HardwareInfo.LedCount;

            // The same colours list object is passed for every module and cleared before the next
            // one.
            for (int i = 0; i < this.HardwareInfo.DimmCount; i++)
            {
                colors.Clear();
                for (int j = 0; j < iLedCount; j++)
                {
                    // Both branches give i * LedCount + j; for example with 5 LEDs, module 2, LED
                    // 3 reads area 13.
                    if (i != 0)
                    {
                        iIndex = ((i * iLedCount) + j);
                    }
                    else
                    {
                        iIndex = j;
                    }
                    var mediaColor = this.Area_List[iIndex].BG_Solid.Color;
                    // The WPF colour is converted to the System.Drawing colour the device call
                    // takes, alpha included.
                    var dColor = System.Drawing.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
                    colors.Add(dColor);
                }

                // Modes from Flashing upward are shifted by 67 before they are sent, Qualization
                // is sent as 4, and the rest keep their enum value.
                if (sourceArgs.EffectMode >= ICLightingEffectModes.Flashing)
                {
                    effectMode = (int)sourceArgs.EffectMode + 67; // 空白=80、OFF=81
                }
                else if (sourceArgs.EffectMode == ICLightingEffectModes.Qualization)
                {
                    effectMode = 4;
                }
                else
                {
                    effectMode = (int)sourceArgs.EffectMode;
                }

                // Brightness is passed before speed here, the reverse of Win32UpdateRgbControl.
                this.m_devMgmnt.MemENESetLedEffect(effectMode, i, colors, sourceArgs.BrightnessLv, sourceArgs.SpeedLv);
            }
        }

        private void Win32RetrieveInformation(ICLedInputArgs sourceArgs,
            out ICLedOverallDetail destinationInfo)
        {
            // Builds a device summary from the hardware. destinationInfo stays null when the
            // device is unsupported; sourceArgs is not read.
            var vendor = ICLedDeviceVendors.None;
            var type = ICLedDeviceTypes.None;
            var supportMode = ICLightingSupportMode.None;
            var memoryInfo = new ICLedMemoryInfo();

            destinationInfo = null;

            if ((this.m_devMgmnt == null) ||
                this.m_devMgmnt.IsSupported == false)
            {
                return;
            }

            destinationInfo = new ICLedOverallDetail();

            // Also updates HardwareInfo and Max_but_num as a side effect.
            this.RetrieveHwInfos(ref vendor, ref type, ref supportMode, ref memoryInfo);

            destinationInfo.Vendor = vendor;
            destinationInfo.DeviceType = type;
            destinationInfo.SupportMode = supportMode;

            // One entry per LED is copied; for example 20 for 4 modules with 5 LEDs.
            foreach (var item in memoryInfo.LedCount)
            {
                destinationInfo.MemoryInfo.LedCount.Add(item);
            }
        }

        /// <summary>
        /// Reads vendor, type and support mode from the device and sizes the LED list. For the grid
        /// vendors it also stores module and LED counts in HardwareInfo.
        /// </summary>
        private void RetrieveHwInfos(ref ICLedDeviceVendors vendor,
            ref ICLedDeviceTypes type,
            ref ICLightingSupportMode supportmode,
            ref ICLedMemoryInfo memoryInfo)
        {
            int ddrCount = 0;
            int ledCount = 0;

            if ((this.m_devMgmnt == null) ||
                this.m_devMgmnt.IsSupported == false)
            {
                // Without support the ref values stay as the caller passed them.
                return;
            }

            vendor = (ICLedDeviceVendors)this.m_devMgmnt.Manufacturer;

            type = this.m_devMgmnt.Type;

            // Three vendor values get no extra support, the Aorus value gets its own mode, and
            // every other vendor gets All.
            if (vendor == ICLedDeviceVendors.ADATA
                || vendor == ICLedDeviceVendors.Patriot
                || vendor == ICLedDeviceVendors.Satori
                )
            {
                supportmode = ICLightingSupportMode.None;
            }
            else if (vendor == ICLedDeviceVendors.Aorus)
            {
                supportmode = ICLightingSupportMode.Aorus;
            }
            else
            {
                supportmode = ICLightingSupportMode.All;
            }

            // The list starts with one entry; the grid branch adds the rest.
            memoryInfo.LedCount = new List<int>() { 0 };

            if (vendor == ICLedDeviceVendors.ENE
                || vendor == ICLedDeviceVendors.Aorus)
            {
                if (vendor == ICLedDeviceVendors.Aorus)
                {
                    this.HardwareInfo.ProductType = DramProductTypes.AorusEne;
                }
                // A return value of 0 means the capability query succeeded. On failure the counts
                // and Max_but_num keep their old values.
                if (this.m_devMgmnt.MemENEGetLedCapability(ref ddrCount, ref ledCount) == 0)
                {
                    this.HardwareInfo.LedCount = ledCount;
                    this.HardwareInfo.DimmCount = ddrCount;

                    // One entry already exists, so product minus one is added; 4 modules with 5
                    // LEDs give 1 + 19 = 20 entries.
                    var cnt = ((ddrCount * ledCount) - 1);

                    for (int i = 0; i < cnt; i++)
                    {
                        memoryInfo.LedCount.Add(0);
                    }

                    this.Max_but_num = this.HardwareInfo.LedCount * this.HardwareInfo.DimmCount;
                }

                // Grid vendors return here, so the single-LED sizing below only applies to other
                // vendors.
                return;
            }

            // The list still has its one entry, so other vendors end up with one LED and one
            // button.
            this.HardwareInfo.LedCount = memoryInfo.LedCount.Count;
            this.Max_but_num = 1;
        }

        private void Ini_Ene_DDR_LED_Button(int DDR_Count, int LED_Count)
        {
            // i numbers the buttons across all modules, so module 1's first LED follows module 0's
            // last one.
            int i = 0;
            int x = 40;
            int DDR_Pos_Index = 0;

            for (int d = 0; d < DDR_Count; d++)
            {
                // Shows the module outline named D plus the module index, when the XAML has one.
                Border btn_DDR = this.FindName("D" + d.ToString()) as Border;
                if (btn_DDR != null)
                {
                    if (btn_DDR.Visibility != Visibility.Visible)
                    {
                        btn_DDR.Visibility = Visibility.Visible;
                    }
                }

                DDR_Pos_Index = DDR_Pos_Top[d];

                // Modules 0-3 use the left column at x 40, modules 4-7 the right column at x 260.
                if (d < 4)
                {
                    x = 40;
                }
                else
                {
                    x = 260;
                }

                for (int l = 0; l < LED_Count; l++)
                {
                    // Every fifth LED starts a new row 50 units lower. For example module 1, LED
                    // 7: top 250 + 50 = 300, x 40 + 2 * 60 = 160.
                    if (l != 0 && l % 5 == 0)
                    {
                        if (d < 4)
                        {
                            x = 40;
                        }
                        else
                        {
                            x = 260;
                        }
                        DDR_Pos_Index = DDR_Pos_Index + 50;
                    }
                    Button btn = this.FindName("Area13_" + i.ToString()) as Button;
                    // A button already registered under this name is reused as is and is not
                    // moved.
                    if (btn == null)
                    {
                        btn = new Button();
                        btn.Name = "Area13_" + i.ToString();
                        // Copies style and size from the template button Area_Source.
                        btn.Style = this.Area_Source.Style;
                        btn.Width = this.Area_Source.Width;
                        btn.Height = this.Area_Source.Height;
                        // Disabled buttons are display only; selection comes from hit-testing
                        // But_Rect in the canvas mouse handlers.
                        btn.IsEnabled = false;
                        Canvas.SetTop(btn, DDR_Pos_Index);
                        Canvas.SetLeft(btn, x);
                        this.VGA_Device_Area_13.Children.Add(btn);
                        // Registering the name lets FindName return the button in every later
                        // lookup by index.
                        this.RegisterName(btn.Name, btn);
                    }
                    i++;

                    // Each LED moves 60 units right.
                    x = x + 60;
                }
            }
        }

        private void UpdateAreaListInfo()
        {
            int iParamCount = 0;
            int i = 0;
            VGA_Area_Class newArea = null;
            ICLedConfig item = null;
            byte[] bytes;
            // Builds one area per LED from Configurations.Parameters and throws ArgumentException
            // when there is none.
            if (this.Configurations == null ||
                this.Configurations.Parameters.Count == 0)
            {
                throw new ArgumentException();
            }

            // A new list replaces the old one, so the areas from before the rebuild are discarded.
            if (Area_List.Count != 0)
            {
                Area_List = new List<VGA_Area_Class>();
            }

            iParamCount = 0;

            while (i < Max_but_num)
            {
                // LEDs past the last parameter reuse it. With 8 parameters and 20 LEDs, the index
                // is reset to 7 for every i from 8 on, because it is reset before each use and
                // then incremented.
                if (i >= this.Configurations.Parameters.Count)
                {
                    iParamCount = this.Configurations.Parameters.Count - 1;
                }
                item = this.Configurations.Parameters[iParamCount];

                newArea = new VGA_Area_Class();

                newArea.Area_Index = i;
                newArea.Patterm = (Int32)item.EffectMode;
                newArea.Brightness = item.BrightnessLv;
                newArea.Speed = item.SpeedLv;

                // BitConverter splits the colour in little-endian order, so byte 2 is red, byte 1
                // green and byte 0 blue; 0xFF8000 gives R 255, G 128, B 0. Alpha is forced to 255
                // and the top byte is ignored.
                bytes = BitConverter.GetBytes(item.LedColor0);

                newArea.BG_Solid = new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(255, bytes[2], bytes[1], bytes[0]));

                // Every rebuilt area starts selected.
                newArea.Selected = true;

                Area_List.Add(newArea);

                i++;

                iParamCount++;
            }
        }

        private void UpdateConfigurationsInfo()
        {
            int i = 0;
            VGA_Area_Class newArea = null;
            ICLedConfig item = null;

            // Copies Area_List back into Configurations.Parameters, one entry per area. Throws
            // ArgumentException when either list is null or empty.
            if (this.Configurations == null ||
                this.Configurations.Parameters.Count == 0)
            {
                throw new ArgumentException();
            }

            if (this.Area_List == null || this.Area_List.Count == 0)
            {
                throw new ArgumentException();
            }

            // Resizes Parameters to Area_List's length: extra entries are removed from the end and
            // missing ones are added as default ICLedConfig objects.
            if (this.Configurations.Parameters.Count != this.Area_List.Count)
            {
                if (this.Configurations.Parameters.Count > this.Area_List.Count)
                {
                    for (int j = this.Configurations.Parameters.Count - 1; j >= this.Area_List.Count; j--)
                    {
                        this.Configurations.Parameters.RemoveAt(j);
                    }
                }
                else if (this.Area_List.Count > this.Configurations.Parameters.Count)
                {
                    for (int j = this.Configurations.Parameters.Count; j < this.Area_List.Count; j++)
                    {
                        item = new ICLedConfig();
                        this.Configurations.Parameters.Add(item);
                    }
                }
            }

            // Max_but_num bounds this loop, which matches Area_List.Count when UpdateAreaListInfo
            // built the list.
            if (this.Configurations.Parameters.Count == this.Area_List.Count)
            {
                for (i = 0; i < Max_but_num; i++)
                {
                    newArea = new VGA_Area_Class();

                    newArea = this.Area_List[i];

                    item = this.Configurations.Parameters[i];

                    item.EffectMode = (ICLightingEffectModes)newArea.Patterm;
                    item.BrightnessLv = newArea.Brightness;
                    item.SpeedLv = newArea.Speed;

                    var mediaColor = newArea.BG_Solid.Color;
                    var dColor = System.Drawing.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
                    // Only the colour goes back into LedColor0; the alpha of the brush is kept by
                    // the conversion.
                    item.LedColor0 = LedConverter.ToUint(dColor);
                    // Off keeps the colour backed up in LedColor1 by UserControl1_OnPatternChange;
                    // every other mode clears it. LedColor2 is always cleared.
                    if (item.EffectMode != ICLightingEffectModes.Off)
                    {
                        item.LedColor1 = 0;
                    }
                    item.LedColor2 = 0;
                }
            }
        }

        private bool SelectedPatternAbled(object sender)
        {
            bool bRet = false;

            // Mouse selection is allowed only in the four single-colour modes. Off, Cycle,
            // Qualization and any unlisted mode, such as Flashing or Flowing2, return false. The
            // sender is not read.
            switch (this.Configuration.EffectMode)
            {
                case ICLightingEffectModes.Off:
                case ICLightingEffectModes.Cycle:
                case ICLightingEffectModes.Qualization:
                    bRet = false;
                    break;

                case ICLightingEffectModes.Static:
                case ICLightingEffectModes.Aorus:
                case ICLightingEffectModes.Flowing:
                case ICLightingEffectModes.PulsingLight:
                    bRet = true;
                    break;
            }

            return bRet;
        }

        private bool Select_Area_Mouse_Move(Point Mouse_Point, string Area_name, Rectangle mMouse_Area)
        {
            bool iret = false;

            // The band spans from the press point to the mouse in either direction.
            mMouse_Area.Height = Math.Abs(Mouse_Point.Y - this.Start_point.Y);
            mMouse_Area.Width = Math.Abs(Mouse_Point.X - this.Start_point.X);
            // The band only acts when both sides are positive, so a purely horizontal or vertical
            // drag selects nothing.
            if (mMouse_Area.Height > 0 && mMouse_Area.Width > 0)
            {
                // When dragging left or up, the band's origin moves to the mouse so its top-left
                // corner stays the smallest coordinate.
                if (Mouse_Point.X < this.Start_point.X)
                {
                    Canvas.SetLeft(mMouse_Area, Mouse_Point.X);
                }
                if (Mouse_Point.Y < this.Start_point.Y)
                {
                    Canvas.SetTop(mMouse_Area, Mouse_Point.Y);
                }
                Select_Area.X = Canvas.GetLeft(mMouse_Area);
                Select_Area.Y = Canvas.GetTop(mMouse_Area);
                Select_Area.Width = mMouse_Area.Width;
                Select_Area.Height = mMouse_Area.Height;
                // Returns whether anything is selected after the band's hit test.
                iret = this.Set_select_but(Area_name);
            }
            return iret;
        }

        private bool Check_Mouse_Area(string Area_Name, Point mMouse_Point)
        {
            bool ischeck = false;

            // More rectangles than buttons is treated as an inconsistent state and reports no hit.
            if (But_Rect.Count > (Max_but_num))
            {
                return ischeck;
            }

            for (int i = 0; i < Max_but_num; i++)
            {
                Button But = this.FindName(Area_Name + i.ToString()) as Button;
                // Only visible buttons count; the first button containing the point ends the
                // search.
                if (But != null && But.Visibility == Visibility.Visible)
                {
                    if (mMouse_Point.X >= But_Rect[i].TopLeft.X &&
                        mMouse_Point.Y >= But_Rect[i].TopLeft.Y &&
                        mMouse_Point.X <= But_Rect[i].BottomRight.X &&
                        mMouse_Point.Y <= But_Rect[i].BottomRight.Y)
                    {
                        ischeck = true;
                        break;
                    }
                }
            }

            return ischeck;
        }

        private bool Set_select_but(string Area_Name)
        {
            m_loger.Info("Set_select_but");
            bool iret = false;
            // Cleared first so it ends up as the last area selected in this pass, or null.
            Selected_Area = null;

            if (But_Rect.Count > (Max_but_num))
            {
                return iret;
            }

            for (int i = 0; i < Max_but_num; i++)
            {
                Button But = this.FindName(Area_Name + i.ToString()) as Button;
                if (But != null)
                {
                    // A button whose bounds lie inside the band is selected. One whose top-left is
                    // inside but which extends past the band is deselected unless Ctrl is held.
                    if (Select_Area.TopLeft.X <= But_Rect[i].TopLeft.X &&
                        Select_Area.TopLeft.Y <= But_Rect[i].TopLeft.Y)
                    {
                        if (Select_Area.BottomRight.X >= But_Rect[i].BottomRight.X &&
                            Select_Area.BottomRight.Y >= But_Rect[i].BottomRight.Y)
                        {
                            But.Opacity = Select_Op;
                            Area_List[i].Selected = true;
                            Selected_Area = Area_List[i];
                        }
                        else if (Keyboard.Modifiers != ModifierKeys.Control)
                        {
                            But.Opacity = No_Select_Op;
                            Area_List[i].Selected = false;
                        }
                    }
                    else
                    {
                        // Zero size means a click. The button under the point is selected,
                        // Ctrl-click on an already selected button leaves it selected, and other
                        // buttons are deselected unless Ctrl is held.
                        if (Select_Area.Width == 0 && Select_Area.Height == 0)
                        {
                            if (Select_Area.TopLeft.X >= But_Rect[i].TopLeft.X &&
                                Select_Area.TopLeft.Y >= But_Rect[i].TopLeft.Y &&
                                Select_Area.BottomRight.X <= But_Rect[i].BottomRight.X &&
                                Select_Area.BottomRight.Y <= But_Rect[i].BottomRight.Y)
                            {
                                // A newly selected button also sets the colour picker; index i is
                                // clamped to the last parameter as in UpdateAreaListInfo.
                                if (Area_List[i].Selected == false)
                                {
                                    But.Opacity = Select_Op;
                                    Area_List[i].Selected = true;
                                    Selected_Area = Area_List[i];
                                    // 更新Color bar; a LED past the saved parameters shows the last one, as its area does.
                                    Color_Area_Control.SetColor(Configurations.Parameters[Math.Min(i, Configurations.Parameters.Count - 1)].LedColor0);
                                }
                                else
                                {
                                    if (Keyboard.Modifiers != ModifierKeys.Control)
                                    {
                                        But.Opacity = Select_Op;
                                        Area_List[i].Selected = true;
                                        Selected_Area = Area_List[i];
                                    }
                                }
                            }
                            else
                            {
                                if (Keyboard.Modifiers != ModifierKeys.Control)
                                {
                                    But.Opacity = No_Select_Op;
                                    Area_List[i].Selected = false;
                                }
                            }
                        }
                        else
                        {
                            // A drag that misses a button deselects it unless Ctrl keeps the
                            // earlier selection.
                            if (Keyboard.Modifiers != ModifierKeys.Control)
                            {
                                But.Opacity = No_Select_Op;
                                Area_List[i].Selected = false;
                            }
                        }
                    }
                }
            }
            // Recounts so the return value reflects the selection after this pass.
            this.Get_Select_Count();
            iret = this.Have_Select;
            return iret;
        }

        private void Select_But_by_Devision(string Area_Name)
        {
            m_loger.Info("Select_But_by_Devision");
            // For selected Qualization buttons, reads each button's Uid as a group number and
            // selects that group's buttons. A Uid that is not a number is skipped, and group
            // numbers other than 0, 1 and 2 do nothing.
            var indexlist = new List<int>();

            for (int i = 0; i < Area_List.Count; i++)
            {
                var index = 0;
                Button But = this.FindName(Area_Name + i.ToString()) as Button;
                if (Area_List[i].Selected && Area_List[i].Patterm == (int)ICLightingEffectModes.Qualization && But != null)
                {
                    if (Int32.TryParse(But.Uid, out index) == false)
                    {
                        continue;
                    }
                    // Each group is handled once even when several of its buttons are selected.
                    if (indexlist.IndexOf(index) == -1)
                    {
                        indexlist.Add(index);
                    }
                }
            }

            foreach (var item in indexlist)
            {
                switch (item)
                {
                    case 0:
                        //0,1,2,3
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 0);
                        // Group 0 covers buttons 0-3, group 1 buttons 4-6 and group 2 buttons
                        // 7-11.
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 1);
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 2);
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 3);
                        break;

                    case 1:
                        //5,4,6
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 4);
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 5);
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 6);
                        break;

                    case 2:
                        //7,8,9,10,11
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 7);
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 8);
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 9);
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 10);
                        this.Set_Area_Info_Selected(Set_info_selection.all, Area_Name, 11);
                        break;
                }
            }
        }

        private void Set_Area_Info_Selected(Set_info_selection Sel, string Area_Name, int index, bool Reset_selected = true)
        {
            m_loger.Info("Set_Area_Info_Selected");
            int i = 0;
            // Repaints one button, selecting it first unless Reset_selected is false. Solid and
            // linear requests use the area's own brushes; the default picks by pattern.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            Button But = this.FindName(Area_Name + index.ToString()) as Button;
            if (But != null)
            {
                if (Reset_selected == true)
                {
                    But.Opacity = Select_Op;
                    Area_List[index].Selected = true;
                }

                switch (Sel)
                {
                    case Set_info_selection.Pattern:
                    case Set_info_selection.Speed:
                    case Set_info_selection.Brightness:
                        break;

                    case Set_info_selection.Color_Solid:
                        But.Background = Area_List[index].BG_Solid;
                        break;

                    case Set_info_selection.Color_Liner:
                        But.Background = Area_List[index].BG_Liner;
                        break;

                    default:
                        int mode = Area_List[index].Patterm;
                        // In multi-colour modes the button takes a stop from area 0's linear
                        // brush. The index wraps by one module only: with 5 LEDs, button 7 uses
                        // stop 2. An index past the last stop falls back to stop 0.
                        if (mode == (int)ICLightingEffectModes.Qualization
                            || mode == (int)ICLightingEffectModes.Cycle
                            || mode == (int)ICLightingEffectModes.Flashing
                            || mode == (int)ICLightingEffectModes.Flowing2)
                        {
                            if (index >= this.HardwareInfo.LedCount)
                            {
                                i = index - this.HardwareInfo.LedCount;
                            }
                            else
                            {
                                i = index;
                            }

                            if (i >= Area_List[0].BG_Liner.GradientStops.Count)
                            {
                                i = 0;
                            }
                            But.Background = new SolidColorBrush(Area_List[0].BG_Liner.GradientStops[i].Color);
                        }
                        else
                        {
                            But.Background = Area_List[index].BG_Solid;
                        }

                        break;
                }
            }
        }

        private void Set_Area_Info(Set_info_selection Sel, string Area_Name, bool Reset_selected = true)
        {
            // ginx picks the gradient entry and cnt counts LEDs within the current module.
            int ginx = 0;
            int cnt = 0;
            byte[] bytes;

            // Repaints every button. With Reset_selected true every LED is selected first;
            // otherwise unselected LEDs are dimmed and keep their background.
            this.Cursor = System.Windows.Input.Cursors.Arrow;

            for (int i = 0; i < Area_List.Count; i++)
            {
                Button But = this.FindName(Area_Name + i.ToString()) as Button;
                if (But != null)
                {
                    if (Reset_selected == true)
                    {
                        But.Opacity = Select_Op;
                        Area_List[i].Selected = true;
                    }

                    if (Area_List[i].Selected == true)
                    {
                        But.Opacity = Select_Op;
                        switch (Sel)
                        {
                            case Set_info_selection.Pattern:
                            case Set_info_selection.Speed:
                            case Set_info_selection.Brightness:
                                break;

                            case Set_info_selection.Color_Solid:
                                But.Background = Area_List[i].BG_Solid;
                                break;

                            case Set_info_selection.Color_Liner:
                                But.Background = Area_List[i].BG_Liner;
                                break;

                            default:
                                int mode = Area_List[i].Patterm;
                                if (mode == (int)ICLightingEffectModes.Qualization
                                    || mode == (int)ICLightingEffectModes.Cycle
                                    || mode == (int)ICLightingEffectModes.Flashing
                                    || mode == (int)ICLightingEffectModes.Flowing2)
                                {
                                    // The gradient restarts when it runs out of entries. With 10
                                    // LEDs per module this gives entries 0-6, then 0, 1, 2.
                                    if (ginx >= GradientStops.Length ||
                                        ginx > HardwareInfo.LedCount)
                                    {
                                        ginx = 0;
                                    }

                                    // After LedCount coloured LEDs both counters restart, so each
                                    // module begins at the first entry; with 5 LEDs every module
                                    // gets entries 0-4.
                                    if (cnt == HardwareInfo.LedCount)
                                    {
                                        ginx = cnt = 0;
                                    }

                                    // Split like the other colours: byte 2 is red, byte 0 blue,
                                    // alpha 255.
                                    bytes = BitConverter.GetBytes(GradientStops[ginx]);
                                    But.Background = new SolidColorBrush(
                                        System.Windows.Media.Color.FromArgb(255, bytes[2], bytes[1], bytes[0]));
                                    // Only selected buttons advance the counters, so a skipped LED
                                    // does not consume a gradient entry.
                                    ginx++;
                                    cnt++;
                                }
                                else
                                {
                                    But.Background = Area_List[i].BG_Solid;
                                }
                                break;
                        }
                    }
                    else
                    {
                        But.Opacity = No_Select_Op;
                    }
                }
            }

            // Recounts the selection after the repaint.
            this.Get_Select_Count();
        }

        private void Get_Select_Count()
        {
            // Counts the selected areas; Have_Select is true when the count is above zero.
            this.Select_Count = 0;

            foreach (var area in Area_List)
            {
                if (area.Selected)
                {
                    this.Select_Count++;
                }
            }

            if (this.Select_Count == 0)
            {
                this.Have_Select = false;
            }
            else
            {
                this.Have_Select = true;
            }
        }

        private void Get_But_Rect(string Area_Name)
        {
            m_loger.Info("Get_But_Rect");
            // Rebuilt from scratch each time; the grid must already be on the canvas.
            this.But_Rect.Clear();

            for (int i = 0; i < Max_but_num; i++)
            {
                Rect newRect;
                newRect = new Rect();

                Button But = this.FindName(Area_Name + i.ToString()) as Button;
                // Missing buttons add no rectangle, so a gap in the names shifts every later index
                // in But_Rect.
                if (But != null)
                {
                    newRect.X = Canvas.GetLeft(But);
                    newRect.Y = Canvas.GetTop(But);
                    newRect.Width = But.Width;
                    newRect.Height = But.Height;
                    But_Rect.Add(newRect);
                }
            }
        }

        private void Diselect_but(string Area_Name, bool isselect = false)
        {
            // Selects every button when isselect is true, otherwise deselects every one, then
            // recounts. Skipped when But_Rect has more rectangles than buttons.
            if (But_Rect.Count <= (Max_but_num))
            {
                for (int i = 0; i < Max_but_num; i++)
                {
                    Button But = this.FindName(Area_Name + i.ToString()) as Button;
                    if (But != null)
                    {
                        if (isselect == true)
                        {
                            But.Opacity = Select_Op;
                            Area_List[i].Selected = true;
                            Selected_Area = Area_List[i];
                        }
                        else
                        {
                            But.Opacity = No_Select_Op;
                            Area_List[i].Selected = false;
                        }
                    }
                }
            }

            this.Get_Select_Count();
        }

        private bool UpdateSelectedSoilderColor(uint newColor)
        {
            bool bRet = false;

            byte[] bytes;

            // Paints each selected area with the colour, split into bytes like the other colours
            // with alpha forced to 255. Unselected areas keep their colour; the result is false in
            // every path.
            if (this.Area_List == null &
                this.Area_List.Count <= 0)
            {
                return bRet;
            }

            for (int i = 0; i < this.Area_List.Count; i++)
            {
                if (this.Area_List[i].Selected)
                {
                    bytes = BitConverter.GetBytes(newColor);
                    this.Area_List[i].BG_Solid = new SolidColorBrush(
                        System.Windows.Media.Color.FromArgb(255, bytes[2], bytes[1], bytes[0]));
                }
            }

            return bRet;
        }

        /// <summary>
        /// 依主機板不同，擷取出記憶體的插槽位置字串，包含不同 Bios 版本的計算。
        /// </summary>
        /// <param name="dramDimmInfos"></param>
        /// <returns></returns>
        private bool DisplayDimmLocationText(List<DramDimmInfo> dramDimmInfos)
        {
            bool bRet = false;
            bool bDoBiosOlderVerCalculate = false;
            int iDimmCount = 0;         // 記憶體個數
            int iDramIndex = 0;         // 第幾個插槽
            string strLocationText = string.Empty;

            // Without slot data, the labels read DDR0, DDR1 and so on for each module; the result
            // is false and DRAM_Locator is left unchanged.
            if (dramDimmInfos == null || dramDimmInfos.Count == 0)
            {
                // 針對沒有偵測到記憶體插槽位置資訊
                for (iDramIndex = 0; iDramIndex < this.HardwareInfo.DimmCount; iDramIndex++)
                {
                    strLocationText = string.Format("DDR{0}", iDramIndex);
                    ((Label)this.FindName("DRAM_" + iDramIndex.ToString() + "_Label")).Content = strLocationText;
                    strLocationText = string.Empty;
                }
                return bRet;
            }

            // The labels DRAM_0_Label onward are filled in the order of dramDimmInfos.
            iDimmCount = dramDimmInfos.Count;
            this.DRAM_Locator.Clear();

            foreach (var dramInfo in dramDimmInfos)
            {
                // The new slot format is tried until it first fails. From then on this and every
                // later module uses DeviceLocator.
                if (!bDoBiosOlderVerCalculate)
                {
                    //try new bios
                    strLocationText = GetDramSlotText(dramInfo.SMBIOSMemoryType, dramInfo.BankLabel, dramInfo.DeviceLocator);
                }

                // strLocationText is cleared after each module, so an empty value here means
                // GetDramSlotText produced nothing or the fallback is already active.
                if (string.IsNullOrEmpty(strLocationText))
                {
                    m_bNewBiosVerFlag = true;
                    bDoBiosOlderVerCalculate = true;
                }

                if (bDoBiosOlderVerCalculate)
                {
                    //use older bios calculate:     
                    strLocationText = dramInfo.DeviceLocator; // 與 spddump 產生文字一致(舊算法)
                }

                // With no text from either source the method stops; later labels keep their
                // content and the result is false.
                if (string.IsNullOrEmpty(strLocationText))
                {
                    return bRet;
                }

                var lbLocationText = ((Label)this.FindName("DRAM_" + iDramIndex.ToString() + "_Label"));
                lbLocationText.Content = strLocationText;
                // Records the same text for DramPanel's web UI report, in label order.
                this.DRAM_Locator.Add(strLocationText);
                // [Issue#/Jira#PG431-4050] UI補丁-DARM插槽字型大小

                lbLocationText.FontSize = DimmLabelFontSize;

                // Moves on to the next label and clears the text so the empty check works for the
                // next module.
                if (iDramIndex < iDimmCount)
                {
                    strLocationText = string.Empty;
                    iDramIndex++;
                }
            }

            bRet = true;
            return bRet;
        }

        /// <summary>
        /// 計算顯示字串
        /// </summary>
        /// <param name="memoryType"></param>
        /// <param name="bankLabel"></param>
        /// <param name="deviceLocator"></param>
        /// <returns></returns>
        private string GetDramSlotText(string memoryType, string bankLabel, string deviceLocator)
        {
            int iIndex = 0;
            string strDramSlotText = string.Empty;
            string strBankLabelDigit = string.Empty;
            string strDeviceLocatorDigit = string.Empty;
            string strMemoryType = string.Empty;

            // Builds "DDR" plus the memory generation, "__", the bank label's last character and
            // the device locator's last digit plus one. For example memoryType "26", bank label
            // ending "1" and locator ending "0" give "DDR4__11".
            if (string.IsNullOrEmpty(bankLabel) ||
                string.IsNullOrEmpty(deviceLocator))
            {
                return strDramSlotText;
            }

            // Only the last character of each string is used.
            strBankLabelDigit = bankLabel.Substring(bankLabel.Length - 1);
            strDeviceLocatorDigit = deviceLocator.Substring(deviceLocator.Length - 1);

            if (string.IsNullOrEmpty(strBankLabelDigit) ||
                string.IsNullOrEmpty(strDeviceLocatorDigit))
            {
                return strDramSlotText;
            }

            // A bank digit of "0" yields an empty string, which makes DisplayDimmLocationText
            // switch to DeviceLocator.
            if (strBankLabelDigit.Equals("0"))
            {
                return strDramSlotText;
            }

            // The locator must end in a digit; int.Parse throws otherwise. The slot number is
            // one-based.
            iIndex = int.Parse(strDeviceLocatorDigit);
            iIndex++;

            // SMBIOSMemoryType 值為 26 = 0x1A (DDR4)
            if (string.Equals(memoryType, "26"))
            {
                // Any type other than "26" is shown as generation 5.
                strMemoryType = "4";
            }
            else
            {
                strMemoryType = "5";
            }

            strDramSlotText = string.Format("DDR{0}__{1}{2}", strMemoryType, strBankLabelDigit, iIndex);
            return strDramSlotText;
        }

        /// <summary>
        /// Update color, speed and brightness inforamtion on profile index table.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private void UpdateProfile(ICLedInputArgs config)
        {
            // Saves the set under the profile selected in the combo box through the store's Add.
            ICFileInfoIndex newProfileGroup = null;
            newProfileGroup = this.ProfileGroupSelection;
            this.UpdateProfileIndexTable(newProfileGroup, config);
        }

        public void RefreshProfileInfos(List<ICFileInfoIndex> newUserConfiguration)
        {
            int pIndex = 0;
            int iSelectedIndex = 0;
            int iCount = 0;

            // An empty list leaves the combo box untouched.
            if (newUserConfiguration.Count == 0)
            {
                return;
            }

            if (UcProfileComboBox.Configurations.Count > 0)
            {
                // Entries with a matching primary key are updated in place; new ones are inserted
                // before the combo box's last entry.
                foreach (ICFileInfoIndex newItem in newUserConfiguration)
                {
                    pIndex = ICFileInfoIndex.IndexOfPrimaryKey(UcProfileComboBox.Configurations, newItem);
                    if (pIndex >= 0)
                    {
                        UcProfileComboBox.Configurations[pIndex].KeyIndex = newItem.KeyIndex;
                        UcProfileComboBox.Configurations[pIndex].APPIndex = newItem.APPIndex;
                        UcProfileComboBox.Configurations[pIndex].Description = newItem.Description;
                        UcProfileComboBox.Configurations[pIndex].CreatedTime = newItem.CreatedTime;
                        UcProfileComboBox.Configurations[pIndex].IsSelected = newItem.IsSelected;
                    }
                    else
                    {
                        iCount = UcProfileComboBox.Configurations.Count - 1;
                        UcProfileComboBox.Configurations.Insert(iCount, (ICFileInfoIndex)newItem.Clone());
                    }
                }
            }
            else
            {
                // An empty combo box just gets clones of every entry in order.
                foreach (ICFileInfoIndex newItem in newUserConfiguration)
                {
                    UcProfileComboBox.Configurations.Add(newItem.Clone() as ICFileInfoIndex);
                }
            }

            // The flagged entry's position in newUserConfiguration is used as the combo index, or
            // 0 when none is flagged.
            iSelectedIndex = ICFileInfoIndex.IndexOfSelection(newUserConfiguration);
            if (iSelectedIndex < 0)
            {
                iSelectedIndex = 0;
            }

            this.UcProfileComboBox.SelectedIndex = iSelectedIndex;

            if (this.UcProfileComboBox.IsEnabledAddButton == false)
            {
                // Turns the add button on once there is at least one entry; it is never turned off
                // here.
                this.UcProfileComboBox.IsEnabledAddButton = this.UcProfileComboBox.Configurations.Count > 0;
            }
        }

        private void UcProfileComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var pProfileComboBox = sender as ProfileComboBox;
            int index = 0;
            ICLedInputArgs pTempConfigs = null;

            if (pProfileComboBox == null)
            {
                return;
            }

            m_loger.Info("UcProfileComboBox_SelectionChanged is enter.");

            // Selection changes before a configuration exists are ignored.
            if (this.Configuration == null)
            {
                return;
            }

            // 第一次讀取profile後自動讀取時.RemovedItems為空
            if (e.RemovedItems.Count == 0 && e.AddedItems.Count > 0)
            {
                // On first load the combo box may report an item whose index differs from
                // SelectedIndex; setting the index raises a second change with a removed item,
                // which takes the reload branch.
                m_loger.Info($"Loading for the first time, the e.RemovedItems.Count is empty");
                index = pProfileComboBox.Configurations.IndexOf(e.AddedItems[0] as ICFileInfoIndex);

                if (UcProfileComboBox.SelectedIndex != index)
                {
                    this.UcProfileComboBox.SelectedIndex = index;
                    return;
                }
            }
            else
            {
                // A real change reloads the chosen profile; the Configurations assignment rebuilds
                // the grid and writes the modules.
                this.RetrieveProfileConfig(ProfileGroupSelection, out pTempConfigs);
                if (Configurations != null && pTempConfigs != null)
                {
                    this.Configurations = (ICLedInputArgs)pTempConfigs.Clone();
                }

                // Repaints the grid for the loaded mode.
                this.ChangeColorAreaRectangle(Configuration);

                // Writes the newly selected entry back to the store.
                this.UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
            }
        }

        private void UcProfileComboBox_ExportButtonClick(object sender, ProfileExportButtonClickRoutedEventArgs e)
        {
            // Only events from the profile combo box are handled.
            if (!(sender is ProfileComboBox))
            {
                return;
            }
            try
            {
                // Writes the current lighting set to the chosen XML file; failures are only
                // logged.
                ICXmlGenerater.SerializeObjectToXML(Configurations, e.NewFilePath);
            }
            catch (Exception ex)
            {
                m_loger.Info(ex);
            }
        }

        private void UcProfileComboBox_ImportButtonClick(object sender, ProfileImportButtonClickRoutedEventArgs e)
        {
            ICLedInputArgs objProfileConfig = null;

            if (!(sender is ProfileComboBox))
            {
                return;
            }

            try
            {
                // Reads a lighting set from XML. Assigning it rebuilds the grid and writes the
                // modules, and the save stores it under the selected profile. A null result stops
                // at the handler's null check and the save returns false.
                objProfileConfig = ICXmlGenerater.SerializeObjectFromXML<ICLedInputArgs>(e.NewFilePath);

                this.Configurations = objProfileConfig;
                this.UpdateProfile(Configurations);
            }
            catch (Exception ex)
            {
                // Read or parse errors are logged and leave the current set unchanged.
                m_loger.Info(ex);
            }
        }

        private void UcProfileComboBox_EditButtonClick(object sender, ProfileEditButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            // An edit without an item is ignored.
            if (e.NewItem == null)
            {
                return;
            }

            // Saves the edited entry, such as a new description, to the store.
            this.UpdateDescription4ProfileIndexTable(e.NewItem);

            e.Handled = true;
        }

        private void UcProfileComboBox_AddButtonClick(object sender, ProfileAddButtonClickRoutedEventArgs e)
        {
            if (!(sender is ProfileComboBox))
            {
                return;
            }

            // Both source and destination are needed for the copy.
            if ((e.SourceItem == null) ||
                (e.DestinationItem == null))
            {
                return;
            }

            // Copies the source profile's data into the destination entry in the store.
            if (this.CopyProfileIndexTable(e.SourceItem, e.DestinationItem) == true)
            {
                m_loger.Info("copy profile group is successful");
            }
            else
            {
                m_loger.Info("copy profile group is failed");
            }

            // Marked handled whether or not the copy succeeded.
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

            // Nothing is removed when the list of removed entries is empty.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            // Removes the groups, then flags the current item selected and saves it.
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
        /// Initialize profile table object.
        /// </summary>
        private void InitProfileIndexTable()
        {
            // The store is created once and reused by every later call.
            if (this.m_profileManager != null)
            {
                return;
            }
            this.m_profileManager = new ICFunctionSimplePreference<ICLedInputArgs>(ICAPPTypes.LED);
        }

        private void RetrieveProfileIndexTable(ref List<ICFileInfoIndex> pUserConfiguration)
        {
            // A null list cannot be filled, so nothing happens.
            if (pUserConfiguration == null)
            {
                return;
            }

            // The list is cleared first, so without a store the caller gets an empty list.
            if (pUserConfiguration.Count > 0)
            {
                pUserConfiguration.Clear();
            }

            if (this.m_profileManager == null)
            {
                return;
            }

            this.m_profileManager.Read(ref pUserConfiguration);
        }

        private bool UpdateProfileIndexTable(ICFileInfoIndex newFileInfoIndex, ICLedInputArgs newConfig)
        {
            bool bRet = false;

            // Returns the store's Add result, or false for a null set or missing store.
            if (newConfig == null)
            {
                return bRet;
            }

            if (this.m_profileManager == null)
            {
                return bRet;
            }

            bRet = this.m_profileManager.Add(newFileInfoIndex, newConfig);

            return bRet;
        }

        private bool RemoveProfileIndexTable(ICFileInfoIndex currentItem, IList<ICFileInfoIndex> removeItems)
        {
            bool bRet = false;

            if (currentItem == null ||
                removeItems == null || removeItems.Count == 0)
            {
                return bRet;
            }

            if (this.m_profileManager == null)
            {
                return bRet;
            }

            // Every removed group is deleted before the current one is marked selected, so the
            // store ends with that one flagged.
            foreach (var item in removeItems)
            {
                this.m_profileManager.RemoveGroup(item);
            }

            currentItem.IsSelected = true;
            bRet = this.m_profileManager.UpdateGroup(currentItem);
            return bRet;
        }

        private bool UpdateDescription4ProfileIndexTable(ICFileInfoIndex targetItem)
        {
            bool bRet = false;

            // Returns false for a null item; otherwise returns the store's UpdateGroup result.
            if (targetItem == null)
            {
                return bRet;
            }

            //IsSelected 會自行抓取填入
            bRet = this.m_profileManager.UpdateGroup(targetItem);
            return bRet;
        }

        private bool CopyProfileIndexTable(ICFileInfoIndex sourceItem, ICFileInfoIndex destinationItem)
        {
            bool bRet = false;

            // Returns the store's CopyGroup result, or false when an argument or the store is
            // missing.
            if ((sourceItem == null)
                || (destinationItem == null))
            {
                return bRet;
            }

            if (this.m_profileManager == null)
            {
                return bRet;
            }

            //Update database and file to current selected items
            bRet = this.m_profileManager.CopyGroup(sourceItem, destinationItem);

            return bRet;
        }

        private bool RetrieveProfileConfig(ICFileInfoIndex sourceItem, out ICLedInputArgs pCurrentConfig)
        {
            bool bRet = false;

            // The out value is null on every failure path before the read.
            pCurrentConfig = null;

            if (sourceItem == null)
            {
                return bRet;
            }

            if (this.m_profileManager == null)
            {
                return bRet;
            }

            bRet = this.m_profileManager.ReadProfile(sourceItem, out pCurrentConfig);

            return bRet;
        }

        #endregion #Handler for Profile control

        #region IGBT_Usercontrol_Interface

        /// <summary>
        /// Device plug and UI events required by IGBT_Usercontrol_Interface.
        /// </summary>
        public event GBT_Capability_Event_delegate device_Plug_Event;

        public event GBT_Capability_Event_delegate UI_Event;

        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
        }

        /// <summary>
        /// Applies the first lighting configuration of a web UI request (a JSON list of ICLedConfig)
        /// to every module.
        /// </summary>
        public void SyncWebUI(string UI_Ini_Device_Args_string)
        {
            // Only the first configuration in the JSON list is used, sent as one effect for the
            // whole device. An empty list throws, and Configuration and the profile stay
            // unchanged.
            var configs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ICLedConfig>>(UI_Ini_Device_Args_string);
            this.Win32UpdateRgbControl(configs[0]);
        }

        /// <summary>
        /// sync by global.device.allinfo form fxconfig when apps start with swithcing tabpanel
        /// </summary>
        /// <param name="lsDevInfo"></param>
        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
            bool isfind = false;
            ICLedInputArgs destinationItem = null;

            // The loop stops at the first memory entry, so isfind is true when any entry in the
            // list is memory.
            foreach (Device_Sync_Info t in lsDevInfo)
            {
                isfind = t.Device_Category_ID == Category_ID_Enum.Memory;
                if (isfind)
                {
                    break;
                }
            }

            //SE目前無Sync All的需求，但DramENE面板顯示Color、Pattern會受影響，所以需要多增加判斷。
            m_bSyncAllFlag = isfind;
            // When memory takes part in sync-all, the panel keeps its state and the resume reload
            // is suppressed.
            if (isfind)
            {
                return;
            }

            // Otherwise the saved profile is reloaded and applied like a selection change.
            this.RetrieveProfileConfig(ProfileGroupSelection, out destinationItem);
            if (Configurations != null && destinationItem != null)
            {
                this.Configurations = (ICLedInputArgs)destinationItem.Clone();
            }

            this.ChangeColorAreaRectangle(Configuration);

            this.UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
        }

        /// <summary>
        /// For third party sync RGB color.
        /// </summary>
        /// <param name="uiColor"></param>
        public void SyncRGB(uint uiColor)
        {
            // Nothing is sent without a supported device.
            if (this.m_devMgmnt.IsSupported == false)
            {
                return;
            }

            // Check out the system event is optimal defaults.
            var clrARGB = (byte)(uiColor >> 24 & 0xFF);
            // This top-byte value selects a fixed Cycle effect at brightness 9 and speed 5. It
            // goes through the per-LED path, which sends the colours already in Area_List.
            if (clrARGB == 0x45)
            {
                var configSetting = new ICLedConfig();
                configSetting.LedColor0 = 0;
                configSetting.BrightnessLv = 9;
                configSetting.SpeedLv = 5;
                configSetting.EffectMode = ICLightingEffectModes.Cycle;

                this.Win32UpdateRgbControl4Ene(configSetting);
                return;
            }
            else if (this.m_devMgmnt.IsSupported == true)
            {
                // Any other value becomes a static colour for the whole device. Configuration is
                // changed but Area_List and the profile are not updated.
                this.Configuration.LedColor0 = uiColor;
                this.Configuration.EffectMode = ICLightingEffectModes.Static;
                this.Win32UpdateRgbControl(Configuration);
                return;
            }
        }

        /// <summary>
        /// pEvent current not use
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="devpath"></param>
        /// <returns></returns>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            // Always reports that the path is not owned, with an empty capability record.
            bool bRet = false;
            devInfo = null;

            devInfo = new Device_Capability_Desp();

            return bRet;
        }

        /// <summary>
        /// for locale subscribe using. pEvent fomat will be name value
        /// </summary>
        /// <param name="CurrentUICulture"></param>
        public void UICulture(string CurrentUICulture)
        {
            // Converts the culture to a locale file and resource name. When the file matches
            // LocaleName (a case-sensitive compare) nothing reloads; otherwise resources, pattern
            // list and slider labels are refreshed.
            var enUSCulture = new System.Globalization.CultureInfo("en-US");
            var localeFileName = string.Empty;
            var localeResource = string.Empty;

            if (this.m_culturesHelper == null)
            {
                this.m_culturesHelper = new CulturesHelper();
            }

            this.m_culturesHelper.ToFileName(CurrentUICulture,
                out localeFileName,
                out localeResource);

            if (string.Compare(localeFileName, this.LocaleName, false, enUSCulture) == 0)
            {
                return;
            }

            // Stored before loading so the next call with the same culture returns early.
            this.LocaleName = localeFileName;
            this.LoadLanguageFile(localeResource);

            this.Pattern_Obj.Set_Lang(CurrentUICulture);
            // The pattern list is rebuilt from the current DeviceInfo support mode, as in
            // HandleOnDeviceInfoPropertyChanged.
            if (this.DeviceInfo.SupportMode == ICLightingSupportMode.All)
            {
                Create_Sync_Pattern_But_Common_Effect();
            }
            else
            {
                Create_Sync_Pattern_But_ENE_AORUS();
            }
            this.B_Args.LocaleName = CurrentUICulture;
            this.S_Args.LocaleName = CurrentUICulture;
        }

        public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
        {
            int wParamInt = 0;
            this.m_loger.Info("DRAM ENE Message_handler is enter");
            // Handles power broadcasts and window close. Resume schedules a delayed profile reload
            // unless sync-all is active, and suspend turns the LEDs off unless the window was
            // closed.
            if (message == (int)WindowMessage.WM_POWERBROADCAST)
            {
                m_loger.Info("DRAM ENE Message_handler WM_POWERBROADCAST is enter");
                wParamInt = wParam.ToInt32();
                if (wParamInt == (int)WindowMessage.PBT_APMRESUMESUSPEND)
                {
                    m_loger.Info("DRAM ENE Message_handler PBT_APMRESUMESUSPEND is enter");
                    if (this.m_bSyncAllFlag == false)
                    {
                        // The reload waits for the configured interval before
                        // SetupDramSettingsByPowerResume runs.
                        StartPowerResumeTimer(TimeSpan.FromMilliseconds(SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS));
                    }
                }
                else if (wParamInt == (int)WindowMessage.PBT_APMSUSPEND)
                {
                    m_loger.Info("DRAM ENE Message_handler PBT_APMSUSPEND is enter");
                    // After SC_CLOSE the restored profile colours are left on the modules through
                    // suspend.
                    if (this.m_bReScClosedFlag == false)
                    {
                        //Power suspend with RGB_EC_Controller
                        var configSetting = new ICLedConfig();
                        configSetting.EffectMode = ICLightingEffectModes.Off;
                        configSetting.LedColor0 = 0;
                        configSetting.LedColor1 = 0;
                        configSetting.LedColor2 = 0;
                        configSetting.SpeedLv = 0;
                        configSetting.BrightnessLv = 0;
                        // Sent as one effect for the whole device; this throws when the device is
                        // unsupported, and nothing here catches it.
                        this.Win32UpdateRgbControl(configSetting);
                    }
                    m_loger.Info("DRAM ENE Message_handler PBT_APMSUSPEND is END");
                }
            }
            else if (message == (int)WindowMessage.SC_CLOSE)
            {
                //手動按 x 關閉 APP 後又直接按下休眠鍵，會造成 DRAM 呈現休眠不該有的顏色。
                m_loger.Info("DRAM ENE Message_handler SC_CLOSE is enter");
                // Reapplies the saved profile to the modules, then sets the flag that stops later
                // suspends from turning them off.
                this.SetupDramSettingsByPowerResume();
                this.m_bReScClosedFlag = true;
                m_loger.Info("DRAM ENE Message_handler SC_CLOSE is END");
            }
        }

        public void Message_handler_ORG(int message, IntPtr wParam, IntPtr lParam)
        {
            int wParamInt = 0;

            // Variant of Message_handler that ignores both flags: close reapplies the profile,
            // resume always starts the timer and suspend always turns the LEDs off.
            if (message == (int)WindowMessage.SC_CLOSE)
            {
                //手動按 x 關閉 APP 後又直接按下休眠鍵，會造成 DRAM 呈現休眠不該有的顏色。
                m_loger.Info("DRAM ENE Message_handler SC_CLOSE is enter");
                this.SetupDramSettingsByPowerResume();
                m_loger.Info("DRAM ENE Message_handler SC_CLOSE is END");
            }

            // Any message other than a power broadcast returns here, after the close handling
            // above.
            if (message != (int)WindowMessage.WM_POWERBROADCAST)
            {
                m_loger.Info("DRAM ENE Message_handler WM_POWERBROADCAST is enter");
                return;
            }

            wParamInt = wParam.ToInt32();

            if (wParamInt == (int)WindowMessage.PBT_APMRESUMESUSPEND)
            {
                m_loger.Info("DRAM ENE Message_handler PBT_APMRESUMESUSPEND is enter");
                StartPowerResumeTimer(TimeSpan.FromMilliseconds(SystemEventParameter.VAL_POWER_RESUME_INTERVAL_MS));
            }
            else if (wParamInt == (int)WindowMessage.PBT_APMSUSPEND)
            {
                m_loger.Info("DRAM ENE Message_handler PBT_APMSUSPEND is enter");
                //Power suspend with RGB_EC_Controller
                var configSetting = new ICLedConfig();
                configSetting.EffectMode = ICLightingEffectModes.Off;
                configSetting.LedColor0 = 0;
                configSetting.LedColor1 = 0;
                configSetting.LedColor2 = 0;
                configSetting.SpeedLv = 0;
                configSetting.BrightnessLv = 0;
                // Whole-device Off, as in Message_handler.
                this.Win32UpdateRgbControl(configSetting);
                m_loger.Info("DRAM ENE Message_handler PBT_APMSUSPEND is END");
            }
        }

        /// <summary>
        /// Return main panel control(UI define).
        /// </summary>
        /// <returns></returns>
        public Page Get_Setting_Page()
        {
            // No settings page is provided; callers get null.
            return null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The finalizer is suppressed after the dispose pass.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only marks the panel disposed; later calls see IsDisposed true and do nothing.
            if (this.IsDisposed == false)
            {
                this.IsDisposed = true;
            }
        }

        #endregion IDisposable Members

        #endregion #IGBT_Usercontrol_Interface

        #region load multi languages resource

        private void LoadLanguageFile(string languagefileName)
        {
            // Replaces the first merged dictionary in place, so the XAML must declare at least
            // one; otherwise the index throws.
            this.Resources.MergedDictionaries[0] = new ResourceDictionary()
            {
                Source = new Uri(languagefileName, UriKind.RelativeOrAbsolute)
            };
        }

        private string GetMultiLanguage(string key)
        {
            string uiCultureName = string.Empty;
            // Keys are looked up with the "LED_" prefix; the result is null when the key is
            // missing or its value is not a string.
            uiCultureName = string.Format("LED_{0}", key);

            return this.TryFindResource(uiCultureName) as string;
        }

        #endregion
    }
}
