using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NLog;
using Gigabyte.ULightingEffects.Devices;
using GBT_Comm_Fun;
using Pattern_But_Usercontrol;
using Color_Setting_Usercontrol;
using Pattern_Args_Usercontrol;
using MB.CPNT.Internal.Utilities;
using MB.CPNT.Internal.Languages;
using RgbCommon;
using GRgbStorage;
using Gigabyte.IC.Data.LED;
using Gigabyte.IC.Data.LED.Memory;
using Gigabyte.IC.Profile;
using Profile = Gigabyte.IC.Profile;

namespace MB.CPNT.Internal.LED
{
  /// <summary>
  ///     Lighting theme of the add-in-card SSD
  ///     <para>Public enums/interface/events/properties/methods: </para>
  ///     <para>--- device_Plug_Event</para>
  ///     <para>--- UI_Event</para>
  ///     <para>--- lstEventArgs</para>
  ///     <para>--- SyncUI()</para>
  ///     <para>--- SyncDevice()</para>
  ///     <para>--- SyncRGB()</para>
  ///     <para>--- UICulture()</para>
  /// </summary>
  public partial class AicSSDPanel : System.Windows.Controls.UserControl, GBT_Comm_Fun.IGBT_Usercontrol_Interface, IDisposable
  {
    #region Dependency properties

    /// <summary>
    /// Reference-type defaults in PropertyMetadata are single instances shared by every panel that
    /// has not set its own value.
    /// </summary>
    public static readonly DependencyProperty DeviceInfoProperty = DependencyProperty.Register(
      "DeviceInfo",
      typeof(ICLedOverallDetail),
      typeof(AicSSDPanel),
      new PropertyMetadata(new ICLedOverallDetail(),
                           OnDeviceInfoPropertyChanged)
      );

    public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register(
      "Configuration",
      typeof(Gigabyte.IC.Data.LED.ICLedConfig),
      typeof(AicSSDPanel),
      new PropertyMetadata(new Gigabyte.IC.Data.LED.ICLedConfig(),
                           OnConfigurationPropertyChanged)
      );
    public static readonly DependencyProperty LocaleNameProperty = DependencyProperty.Register(
      "LocaleName",
      typeof(string),
      typeof(AicSSDPanel),
      new PropertyMetadata("en-US",
                           null)
      );
    public static readonly DependencyProperty lstEventArgsProperty = DependencyProperty.Register(
      "lstEventArgs",
      typeof(List<Device_Capability_Desp>),
      typeof(AicSSDPanel),
      new PropertyMetadata(new List<Device_Capability_Desp>(),
                           null)
      );
    #endregion

    #region Private members

    private PeripheralDeviceManagement m_devMgmnt;
    private RGB_PCIeSSDCard m_devSsd;
    private ICFunctionSimplePreference<ICLedConfig> m_profileManager;
    private ObservableCollection<Pattern_But_Usercontrol.Pattern_Info> Sync_But;
    private MB.CPNT.Internal.Languages.CulturesHelper m_culturesHelper;
    #endregion

    #region Constructors and destructor

    /// <summary>
    ///     Default constructor
    /// </summary>
    public AicSSDPanel()
    {
      List<Device_Capability_Desp> sSyncUIEvent = null;

      InitializeComponent();

      // This returns before any device or profile access, so the designer never touches hardware.
      if (DesignerProperties.GetIsInDesignMode(this))
      {
        // Just for VS Designer support
        return;
      }

      m_devMgmnt = null;
      m_profileManager = null;
      Sync_But = null;
      m_culturesHelper = null;
      IsDisposed = false;

      // When no device is found, Loaded is never hooked and the panel stays without profile data.
      if (!InitObjects())
      {
        return;
      }

      // Each panel fills a list of its own, not the property's shared default.
      sSyncUIEvent = lstEventArgs = new List<Device_Capability_Desp>();
      // The list goes through a local copy of the reference, so a new list assigned inside the
      // call is not written back to lstEventArgs. Only changes made to the list object itself
      // reach it.
      UserControlConverter.GenerateRgbAIC(ref sSyncUIEvent);
      Loaded += AicSSDPanel_Loaded;
    }

    #endregion

    #region Public methods

    /// <summary>
    ///  Get current led informations of the capable device.
    /// </summary>
    public ICLedOverallDetail DeviceInfo
    {
      get { return (ICLedOverallDetail)GetValue(DeviceInfoProperty); }
      set { SetValue(DeviceInfoProperty, value); }
    }
    #endregion

    #region Private properties
    private ICLedConfig Configuration
    {
      get { return (ICLedConfig)GetValue(ConfigurationProperty); }
      set { SetValue(ConfigurationProperty, value); }
    }
    #endregion


    #region Interface members
    /// <summary>
    ///   Gets the user choice of profile name.
    /// </summary>
    public ICFileInfoIndex ProfileGroupSelection
    {
      get
      {
        int nSelection = 0;

        nSelection = UcProfileComboBox.SelectedIndex;
        // Returns null when nothing is selected. The profile read and description update then
        // return false without touching the store.
        if (nSelection < 0)
        {
          return null;
        }

        return UcProfileComboBox.Configurations[nSelection];
      }
    }

    /// <summary>
    ///   Gets the current language.
    /// </summary>
    public string LocaleName
    {
      get { return (string)GetValue(LocaleNameProperty); }
      private set { SetValue(LocaleNameProperty, value); }
    }

    /// <summary>
    ///   Gets a value indicating whether control or device has been destroyed.
    /// </summary>
    public bool IsDisposed { get; protected set; }

    #endregion

    #region Event members
    public event GBT_Capability_Event_delegate device_Plug_Event;
    public event GBT_Capability_Event_delegate UI_Event;
    public List<Device_Capability_Desp> lstEventArgs
    {
      get { return (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty); }
      set { SetValue(lstEventArgsProperty, value); }
    }
    #endregion

    #region Public APIs

    /// <summary>
    ///   Syncs the UI.
    /// </summary>
    /// <param name="DevInfo">The device information.</param>
    public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
    {
    }

    /// <summary>
    ///   Syncs the device.
    /// </summary>
    /// <param name="lsDevInfo">The ls device information.</param>
    public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
    {
    }

    /// <summary>
    ///   Synchronize RGB effect according the specified color.
    /// </summary>
    /// <param name="uiColor">The user interface color.</param>
    public void SyncRGB(uint uiColor)
    {
      // The Aorus card is detected only when IsSupported is false, so only the ENE path is checked.
      if (!IsAorusDevice && !m_devMgmnt.IsSupported)
      {
        return;
      }

      if ((byte)((uiColor >> 24) & 0xFF) == 0x45) // 0x45 is 'E'
      { // Apply corona rainbow eefct
        // These values change the Configuration object in place. No UI refresh follows, and the
        // next user edit saves this mode and these levels into the profile through UpdateProfile.
        Configuration.SpeedLv = 5;
        Configuration.BrightnessLv = 9;
        Configuration.EffectMode = ICLightingEffectModes.RainbowWave;

        Win32UpdateRgbControl(Configuration);
        return;
      }

      // A plain color uses fixed effect arguments and does not touch Configuration or the profile.
      Win32UpdateRgbControl(uiColor);
    }

    /// <summary>
    ///   Checks the owner.
    /// </summary>
    /// <param name="devInfo">The device information.</param>
    /// <param name="devpath">The devpath.</param>
    /// <returns>
    ///   <c>true</c> if owner, <c>false</c> otherwise
    /// </returns>
    public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
    {
      bool bIsMatched = false;

      devInfo = null;
      devInfo = new Device_Capability_Desp();

      return bIsMatched;
    }

    /// <summary>
    ///   UIs the culture.
    /// </summary>
    /// <param name="CurrentUICulture">The current ui culture.</param>
    public void UICulture(string CurrentUICulture)
    {
      CultureInfo ciFirstUI = new CultureInfo("en-US");
      string sLanguageFile = string.Empty;
      string sUriLanguagefileName = string.Empty;

      if (m_culturesHelper == null)
      {
        m_culturesHelper = new CulturesHelper();
      }

      m_culturesHelper.ToFileName(
        CurrentUICulture,
        out sLanguageFile,
        out sUriLanguagefileName);
      // The comparison is case-sensitive, so names that differ only in case trigger a reload.
      if (string.Compare(sLanguageFile, LocaleName, false, ciFirstUI) == 0)
      {
        return;
      }

      LocaleName = sLanguageFile;
      LoadLanguageFile(sUriLanguagefileName);

      Pattern_Obj.Set_Lang(CurrentUICulture);
      // The button list is rebuilt after the pattern control's language has been set.
      Create_Sync_Pattern_But_Common_Effect();
      B_Args.LocaleName = CurrentUICulture;
      S_Args.LocaleName = CurrentUICulture;
    }

    /// <summary>
    ///   messages handler.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="wParam">The w parameter.</param>
    /// <param name="lParam">The l parameter.</param>
    public void Message_handler(int message, System.IntPtr wParam, System.IntPtr lParam)
    {
    }

    /// <summary>
    ///   Returns the current configuration page.
    /// </summary>
    /// <returns>Setting page if has; null if not</returns>
    public System.Windows.Controls.Page Get_Setting_Page()
    {
      return null;
    }
    #endregion
    #region Resource Clean
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!IsDisposed)
      {
        IsDisposed = true;
      }
    }

    #endregion

    #region Private methods region
    ///<summary>
    /// Load language resource
    ///</summary>
    private void LoadLanguageFile(string languagefileName)
    {
      // Index 0 is the empty placeholder dictionary declared in the XAML. Each language load
      // replaces that slot instead of stacking another dictionary.
      Resources.MergedDictionaries[0] = new ResourceDictionary()
      {
        Source = new Uri(languagefileName, UriKind.RelativeOrAbsolute)
      };
    }

    /// <summary>
    ///   Gets the multi language.
    ///   </summary>
    /// <param name="key">The key.</param>
    private string GetMultiLanguage(string key)
    {
      String sFeatureName = string.Empty;
      sFeatureName = string.Format("LED_{0}", key);
      return this.TryFindResource(sFeatureName) as string;
    }
    #endregion

    #region Internal methods

    /// <summary>
    /// Determines whether this instance is aorus device.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is aorus device; otherwise, <c>false</c>.
    /// </returns>
    private bool IsAorusDevice { get; set; }

    /// <summary>
    ///   Inits the objects.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if succeed; <c>false</c> otherwise
    /// </returns>
    private bool InitObjects()
    {
      bool bSucceed = false;

      List<ICFileInfoIndex> pUserConfiguration = null;
      ICLedConfig pCurrentConfigs = null;
      ICFileInfoIndex pTargetConfig = null;
      int nSelectedIndex = 0;

      // DeviceInfo is set inside this call, and its change callback builds the pattern buttons.
      // That happens before Configuration is assigned, so the list is in place when the
      // configuration selects a button.
      bSucceed = InitAicObjects();
      if (!bSucceed)
      {
        return bSucceed;
      }

      InitProfileIndexTable();

      pUserConfiguration = new List<ICFileInfoIndex>();
      RetrieveProfileIndexTable(ref pUserConfiguration);

      if (pUserConfiguration.Count == 0)
      {
        bSucceed = GenerateProfile(out pCurrentConfigs);
        RetrieveProfileIndexTable(ref pUserConfiguration);
      }
      else
      {
        // With none flagged as selected, the first profile is loaded, as the combo box shows it.
        nSelectedIndex = Math.Max(ICFileInfoIndex.IndexOfSelection(pUserConfiguration), 0);
        if (nSelectedIndex >= 0)
        {
          pTargetConfig = pUserConfiguration[nSelectedIndex];
          RetrieveProfileConfig(pTargetConfig, out pCurrentConfigs);
        }
      }

      // The selected profile may not be readable. This then returns true from the device step,
      // Configuration keeps its metadata default and the profile combo box is not filled.
      if (pCurrentConfigs == null)
      {
        return bSucceed;
      }

      Configuration = pCurrentConfigs;
      RefreshProfileInfos(pUserConfiguration);
      bSucceed = true;
      return bSucceed;
    }

    /// <summary>
    ///   Inits the aic objects.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if got device; otherwise, <c>false</c>.
    /// </returns>
    private bool InitAicObjects()
    {
      bool bSucceed = false;

      int BaseLocation = 0;
      PLATFORM sPlatform = 0;
      MBIdentify sBoardIndex = 0;
      string assemblyLoc = string.Empty;
      ICLedOverallDetail destinationInfo = null;

      m_devMgmnt = new PeripheralDeviceManagement();
      m_devMgmnt.Miscellaneous_LED_Object();
      if (m_devMgmnt.IsSupported)
      {
        RetrieveEneInformation(null, out destinationInfo);
        if (destinationInfo == null)
        {
          return bSucceed;
        }

        DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
        bSucceed = true;
        return bSucceed;
      }

      assemblyLoc = Assembly.GetExecutingAssembly().Location;
      // This keeps the folder with its trailing backslash. Example: "C:\App\x.dll" becomes
      // "C:\App\". With no backslash, the index is -1 and the result is an empty string.
      BaseLocation = assemblyLoc.LastIndexOf('\\');
      assemblyLoc = assemblyLoc.Substring(0, BaseLocation + 1); // fix index out range issue.

      bool isInvkSMBInitialed = InvkSMBCtrl.uInitialed;
      sPlatform = InvkSMBCtrl.sPlatform;
      sBoardIndex = (MBIdentify)InvkSMBCtrl.GetMBId();

      m_devSsd = new RGB_PCIeSSDCard(assemblyLoc, sPlatform, sBoardIndex);
      // A non-empty DeviceName is the only sign that the Aorus card is present.
      if (!string.IsNullOrEmpty(m_devSsd.DeviceName))
      {
        RetrieveAorusInformation(null, out destinationInfo);
        DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
        bSucceed = true;
        IsAorusDevice = true;
      }

      return bSucceed;
    }

    /// <summary>
    ///   Generates the profile.
    /// </summary>
    /// <param name="pCurrentConfigs">The current configuration.</param>
    /// <returns>
    ///   <c>true</c> if succeed; <c>false</c> otherwise
    /// </returns>
    private bool GenerateProfile(out ICLedConfig pCurrentConfigs)
    {
      ICLedConfig pUserConfiguration = null;
      ICFileInfoIndex pFileIndex = null;
      string strDescription = null;

      pCurrentConfigs = new ICLedConfig();
      // In ARGB order: alpha 0x00, red 0xFF, green 0, blue 0, which gives 0x00FF0000.
      pUserConfiguration = new ICLedConfig()
      {
        BrightnessLv = 2,
        SpeedLv = 2,
        EffectMode = ICLightingEffectModes.StaticColor,
        LedColor0 = ((uint)0x00 << 24) | ((uint)0xFF << 16) | ((uint)0x00 << 8) |
                    ((uint)0x00 << 0), // ARGB
      };

      pCurrentConfigs = pUserConfiguration;

      pFileIndex = new ICFileInfoIndex();
      pFileIndex.KeyIndex = 0;
      pFileIndex.APPIndex = ICAPPTypes.DIOServices;
      CulturesHelper.GetProfileDefaultDescription(pFileIndex.KeyIndex, out strDescription);
      pFileIndex.Description = strDescription;
      pFileIndex.IsSelected = true;

      // pCurrentConfigs is already set whether or not the store accepts the entry. InitObjects
      // therefore continues with these built-in defaults either way.
      return UpdateProfileIndexTable(pFileIndex, pCurrentConfigs);
    }

    /// <summary>
    ///   Builds the pattern buttons of the common effects.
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

      // PatternType is the id returned in PatternEvent and mapped by
      // PatternConverter.ToLibLedMode. The order of the adds is the order of the list.
      Pattern_Info tmp = new Pattern_Info();
      tmp.PatternType = 0;
      tmp.PatternName = "STATIC";
      Sync_But.Add(tmp);

      tmp = new Pattern_Info();
      tmp.PatternType = 1;
      tmp.PatternName = "PULSE";
      Sync_But.Add(tmp);

      tmp = new Pattern_Info();
      tmp.PatternType = 4;
      tmp.PatternName = "FLASH";
      Sync_But.Add(tmp);

      tmp = new Pattern_Info();
      tmp.PatternType = 9;
      tmp.PatternName = "CYCLE";
      Sync_But.Add(tmp);

      tmp = new Pattern_Info();
      tmp.PatternType = 23;
      tmp.PatternName = "DEFAULT";
      Sync_But.Add(tmp);

      tmp = new Pattern_Info();
      tmp.PatternType = 8;
      tmp.PatternName = "OFF";
      Sync_But.Add(tmp);

      Pattern_Obj.Pattern_List_Property = Sync_But;
    }

    /// <summary>
    ///   Change the color area rectangle.
    /// </summary>
    /// <param name="newConfig">The new configuration.</param>
    private void ChangeColorAreaRectangle(ICLedConfig newConfig)
    {
      LinearGradientBrush brush = null;
      System.Windows.Media.Color mediaColor;
      ICLightingEffectModes sEffect = newConfig.EffectMode;
      switch (sEffect)
      {
        case ICLightingEffectModes.RainbowWave:
        case ICLightingEffectModes.RainbowPhase:
          // FindResource throws when the key is missing. The null check only covers a resource of
          // another type, and in that case the previous Fill stays.
          brush = FindResource("Gbt.CPNT.Brushes.Rainbow") as LinearGradientBrush;
          if (brush != null)
          {
            ColorAreaRectangle.Fill = brush;
          }

          break;

        default:
          mediaColor = LedConverter.ToMediaColor(newConfig.LedColor0);
          ColorAreaRectangle.Fill = new SolidColorBrush(mediaColor);
          break;
      }
    }

    /// <summary>
    ///   Change the color area rectangle.
    /// </summary>
    /// <param name="newMediaColor">The new media color.</param>
    private void ChangeColorAreaRectangle(System.Windows.Media.Color newMediaColor)
    {
      ColorAreaRectangle.Fill = new SolidColorBrush(newMediaColor);
    }

    /// <summary>
    ///   Handles the on device information property changed.
    /// </summary>
    /// <param name="args">The <see cref="RoutedPropertyChangedEventArgs{TResult}" />
    ///   instance containing the event data.
    /// </param>
    private void HandleOnDeviceInfoPropertyChanged(ICLedOverallDetail args)
    {
      // The buttons are built only when SupportMode equals this set exactly, not when it merely
      // contains it. Both device-info builders below produce exactly this set.
      const ICLightingSupportMode usMask = ICLightingSupportMode.Disable |
                                            ICLightingSupportMode.StaticColor |
                                            ICLightingSupportMode.PulseMode |
                                            ICLightingSupportMode.StrobeMode |
                                            ICLightingSupportMode.SpectrumCycle;

      //
      // Generates UI with current device support modes.
      //

      if (args.SupportMode == usMask)
      {
        Create_Sync_Pattern_But_Common_Effect();
      }
    }

    /// <summary>
    ///   Handles the on configuration property changed.
    /// </summary>
    /// <param name="args">The <see cref="RoutedPropertyChangedEventArgs{TResult}" />
    ///   instance containing the event data.
    /// </param>
    private void HandleOnConfigurationPropertyChanged(ICLedConfig args)
    {
      UiPatterns newPattern = UiPatterns.Type_Default;
      bool enableEventHandler = false;

      // WPF stores the new value before it calls back, so Configuration already equals args here.
      // The device write at the end of this method sends that same object.
      if (args == null)
      {
        return;
      }

      //
      // Disable OnValueChanged event-handler
      //
      EnableEventHandler4ucColorPicker(enableEventHandler);
      EnableEventHandler4Pattern_ButUserControl(enableEventHandler);
      EnableEventHandler4BrightnessAndSpeed(enableEventHandler);

      //
      // Updates UI
      //
      newPattern = PatternConverter.ToGenUiPattern((UleLightingEffectModes)args.EffectMode);
      // The change handlers stay detached while the controls are set here. Otherwise the values
      // written back into the controls would come back as user edits, each of which resends to the
      // device and saves the profile again.
      Pattern_Obj.Set_But_Selected((int)newPattern);

      B_Args.Value = args.BrightnessLv;
      S_Args.Value = args.SpeedLv;

      ChangeColorAreaRectangle(args);

      System.Windows.Media.Color sColor = LedConverter.ToMediaColor(args.LedColor0);
      Color_Area_Control.SetColor(sColor);

      //
      // Enable OnValueChanged event-handler
      //
      enableEventHandler = true;
      EnableEventHandler4ucColorPicker(enableEventHandler);
      EnableEventHandler4Pattern_ButUserControl(enableEventHandler);
      EnableEventHandler4BrightnessAndSpeed(enableEventHandler);

      //
      // Sends command to device.
      //
      Win32UpdateRgbControl(Configuration);
    }
    #endregion

    #region Events handler
    /// <summary>
    ///   Handles the Loaded event of the AicSSDPanel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" />
    ///        instance containing the event data.
    /// </param>
    private void AicSSDPanel_Loaded(object sender, RoutedEventArgs e)
    {
      ICLedConfig sConfig = null;
      if (m_devMgmnt == null && m_devSsd == null)
      {
        Create_Sync_Pattern_But_Common_Effect();
        return;
      }
      RetrieveProfileConfig(ProfileGroupSelection, out sConfig);

      if (Configuration != null && sConfig != null)
      {
        // Assigning a new instance runs the change callback, which syncs the controls and writes
        // to the device.
        Configuration = (ICLedConfig)sConfig.Clone();
      }

      ChangeColorAreaRectangle(Configuration);
      UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
      EnableUI4ColorPicker(Configuration.EffectMode);
      EnableUI4BrightnessAndSpeed(Configuration.EffectMode);
    }

    /// <summary>
    ///   Enables the ui for Color Picker.
    /// </summary>
    private void EnableUI4ColorPicker(ICLightingEffectModes mode)
    {
      // The picker is usable only in the four solid-color modes.
      if (mode == ICLightingEffectModes.StaticColor ||
          mode == ICLightingEffectModes.StrobeColor ||
          mode == ICLightingEffectModes.PulseColor ||
          mode == ICLightingEffectModes.SbPulseColor)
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
    ///   Enables/disables the event-handler for Led Pattern Control Object.
    /// </summary>
    /// <param name="bEnableEventHandler">If true, enable the event-handler.</param>
    private void EnableEventHandler4ucColorPicker(bool bEnableEventHandler)
    {
      if (bEnableEventHandler)
      {
        // A delegate created again for the same target and method compares equal, so -= removes
        // the one subscription made in XAML and += restores it. The handler count stays at one.
        Color_Area_Control.OnColorChange += new ColorChangeEventHandler(UserControl1_OnColorChange);
      }
      else
      {
        Color_Area_Control.OnColorChange -= new ColorChangeEventHandler(UserControl1_OnColorChange);
      }
    }

    /// <summary>
    ///   Handles the OnColorChange event of the UserControl1 control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="ColorEvent" /> instance containing the event data.</param>
    private void UserControl1_OnColorChange(object sender, ColorEvent e)
    {
      uint uiColor = e.Color_Value;

      if (Configuration == null &&
          !m_devMgmnt.IsSupported)
      {
        return;
      }

      // This changes a property of the object held in Configuration and does not set the
      // dependency property. OnConfigurationPropertyChanged therefore does not run, so this
      // handler has to update the rectangle, the device and the profile itself.
      Configuration.LedColor0 = uiColor;
      System.Windows.Media.Color sColor = LedConverter.ToMediaColor(uiColor);
      if (Configuration.EffectMode == ICLightingEffectModes.StaticColor ||
          Configuration.EffectMode == ICLightingEffectModes.PulseColor ||
          Configuration.EffectMode == ICLightingEffectModes.SbPulseColor ||
          Configuration.EffectMode == ICLightingEffectModes.StrobeColor)
      {
        // Rainbow modes keep their gradient, and only the four solid-color modes show the picked
        // color. The color is stored whatever the mode is.
        ChangeColorAreaRectangle(sColor);
      }

      Win32UpdateRgbControl(Configuration);
      UpdateProfile(Configuration);
    }

    /// <summary>
    ///   Enables/disables the event-handler for Led Pattern Control Object.
    /// </summary>
    /// <param name="bEnableEventHandler">If true, enable the event-handler.</param>
    private void EnableEventHandler4Pattern_ButUserControl(bool bEnableEventHandler)
    {
      if (bEnableEventHandler)
      {
        Pattern_Obj.OnRGBPatternChange += new PatternChangeEventHandler(UserControl1_OnPatternChange);
      }
      else
      {
        Pattern_Obj.OnRGBPatternChange -= new PatternChangeEventHandler(UserControl1_OnPatternChange);
      }
    }

    /// <summary>
    ///   Handles the OnPatternChange event of the UserControl1 control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="PatternEvent" /> instance containing the event data.</param>
    private void UserControl1_OnPatternChange(object sender, PatternEvent e)
    {
      int PatternType = e.Pattern_Type;
      ICLightingEffectModes sMode = ICLightingEffectModes.Disable;
      if (Configuration == null)
      {
        return;
      }

      //
      // Convert 
      // 
      sMode = (ICLightingEffectModes)PatternConverter.ToLibLedMode(PatternType);
      EnableUI4ColorPicker(sMode);
      EnableUI4BrightnessAndSpeed(sMode);

      Configuration.EffectMode = sMode;
      // Turning the LEDs off keeps the last color in LedColor1 before LedColor0 is zeroed. If
      // LedColor0 is already zero, LedColor1 is left alone, so choosing OFF twice still keeps the
      // earlier color. Example: LedColor0 0x00FF0000 with OFF chosen gives LedColor1 0x00FF0000
      // and LedColor0 0.
      if (sMode == ICLightingEffectModes.Disable)
      {
        if(Configuration.LedColor0 != 0x000000)
        {
          Configuration.LedColor1 = Configuration.LedColor0;
        }
        Configuration.LedColor0 = 0x00000000;
      }
      else
      {
        // Leaving OFF brings the kept color back when the current one is black, with or without
        // full alpha (0 or 0xFF000000). LedColor1 is then cleared. Example: after the OFF step
        // above, picking STATIC gives LedColor0 0x00FF0000 and LedColor1 0. When nothing was kept,
        // the color stays black.
        if(Configuration.LedColor0 == 0x00000000 || Configuration.LedColor0 == 0xFF000000)
        {
          if(Configuration.LedColor1 != 0x000000)
          {
            Configuration.LedColor0 = Configuration.LedColor1;
          }
        }
        Configuration.LedColor1 = 0x00000000;
      }

      ChangeColorAreaRectangle(Configuration);
      Win32UpdateRgbControl(Configuration);
      UpdateProfile(Configuration);
    }

    /// <summary>
    ///   Enables the ui for Brightness and Speed.
    /// </summary>
    private void EnableUI4BrightnessAndSpeed(ICLightingEffectModes mode)
    {
      // Speed has no use when the LEDs are off or static. Brightness is disabled in every mode.
      if (mode == ICLightingEffectModes.Disable ||
          mode == ICLightingEffectModes.StaticColor)
      {
        S_Args.IsEnabled = false;
      }
      else
      {
        S_Args.IsEnabled = true;
      }

      B_Args.IsEnabled = false; // Forcing brightness is unadjustable.
    }
    /// <summary>
    ///   Enables/disables the event-handler for Brightness and Speed control.
    /// </summary>
    /// <param name="bEnableEventHandler">If true, enable the event-handler.</param>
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
    ///   Handles the ValueChanged event of the B_Args control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{double}" />
    ///   instance containing the event data.</param>
    private void B_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      double newValue = 0;

      if (!(sender is Pattern_Args))
      {
        return;
      }

      newValue = e.NewValue;

      if (Configuration != null)
      {
        // The cast truncates, so a value of 4.9 stores 4.
        Configuration.BrightnessLv = (int)newValue;
        Win32UpdateRgbControl(Configuration);
        UpdateProfile(Configuration);
      }
    }

    /// <summary>
    ///   Handles the ValueChanged event of the S_Args control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{double}" />
    ///   instance containing the event data.
    /// </param>
    private void S_Args_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      double newValue = 0;

      if (!(sender is Pattern_Args))
      {
        return;
      }

      newValue = e.NewValue;

      if (Configuration != null)
      {
        Configuration.SpeedLv = (int)newValue;
        Win32UpdateRgbControl(Configuration);
        UpdateProfile(Configuration);
      }
    }

    /// <summary>
    ///   Updates the RGB control.
    /// </summary>
    /// <param name="sourceArgs">The source arguments.</param>
    private void Win32UpdateRgbControl(ICLedConfig sourceArgs)
    {
      int nRed = 0;
      int nGreen = 0;
      int nBlue = 0;
      ICLightingEffectModes sPattern = ICLightingEffectModes.Disable;
      IT8232_LedMode sGPIO_Mode = IT8232_LedMode.GPIO_Output;

      if (sourceArgs == null)
      {
        throw new ArgumentException();
      }

      if (!IsAorusDevice)
      {
        LedConverter.ToColorValue(sourceArgs.LedColor0, out nRed, out nGreen, out nBlue);
        // The ENE path passes EffectMode as its raw enum value and sends no brightness. Only the
        // Aorus path maps the mode and sends BrightnessLv.
        m_devMgmnt.SetLEDEffect(nRed, nGreen, nBlue, sourceArgs.SpeedLv,
                                (int)sourceArgs.EffectMode,
                                true);
        return;
      }

      sPattern = sourceArgs.EffectMode;

      sGPIO_Mode = IT8232_LedMode.GPIO_Output; // Default mode

      sGPIO_Mode = ConvertToIT8232LedMode(sPattern);

      // Under the default unchecked context this cast keeps the bit pattern, so 0xFF000000 is
      // passed as -16777216.
      m_devSsd.SetLedEffect(
        (int)sGPIO_Mode,
        (int)sourceArgs.LedColor0,
        sourceArgs.SpeedLv,
        sourceArgs.BrightnessLv);
    }

    /// <summary>
    ///   Updates the RGB control.
    /// </summary>
    /// <param name="newColor">The new color.</param>
    private void Win32UpdateRgbControl(uint newColor)
    {
      int nRed = 0;
      int nGreen = 0;
      int nBlue = 0;

      if (!IsAorusDevice)
      {
        LedConverter.ToColorValue(newColor, out nRed, out nGreen, out nBlue);
        m_devMgmnt.SetLEDEffect(nRed, nGreen, nBlue, 0, 1, true);
        return;
      }

      m_devSsd.SetLedEffect(1, (int)newColor, 0, 2);
    }

    /// <summary>
    ///   Retrieves the information of the LED device.
    /// </summary>
    /// <param name="sourceArgs">The source arguments.</param>
    /// <param name="destinationInfo">The destination info.</param>
    private void RetrieveEneInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
    {
      destinationInfo = null;

      if (m_devMgmnt == null || !m_devMgmnt.IsSupported)
      {
        return;
      }

      destinationInfo = new ICLedOverallDetail();
      destinationInfo.Vendor = ICLedDeviceVendors.Ene;
      destinationInfo.DeviceType = ICLedDeviceTypes.Storage;
      destinationInfo.SupportMode = ICLightingSupportMode.Disable |  // On/Off
                                    ICLightingSupportMode.StaticColor |  // Static Color
                                    ICLightingSupportMode.PulseMode |    // Pulse Mode
                                    ICLightingSupportMode.StrobeMode |   // Strobe color
                                    ICLightingSupportMode.SpectrumCycle; // Dynamic color
      destinationInfo.MemoryInfo.LedCount = new List<int>(new int[] { 0 }); // Always be zero.
    }

    /// <summary>
    ///   Retrieves the information of the LED device.
    /// </summary>
    /// <param name="sourceArgs">The source arguments.</param>
    /// <param name="destinationInfo">The destination info.</param>
    private void RetrieveAorusInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
    {
      destinationInfo = new ICLedOverallDetail();
      destinationInfo.Vendor = ICLedDeviceVendors.Aorus;
      destinationInfo.DeviceType = ICLedDeviceTypes.Storage;
      destinationInfo.SupportMode = ICLightingSupportMode.Disable |  // On/Off
                                    ICLightingSupportMode.StaticColor |  // Static Color
                                    ICLightingSupportMode.PulseMode |    // Pulse Mode
                                    ICLightingSupportMode.StrobeMode |   // Strobe color
                                    ICLightingSupportMode.SpectrumCycle; // Dynamic color
      destinationInfo.MemoryInfo.LedCount = new List<int>(new int[] { 0 }); // Always be zero.
    }

    /// <summary>
    ///   Convert ToIT8232LedMode
    /// </summary>
    /// <param name="iPattern">The i pattern.</param>
    private IT8232_LedMode ConvertToIT8232LedMode(ICLightingEffectModes iPattern)
    {
      IT8232_LedMode pattern = IT8232_LedMode.GPIO_Output;

      switch (iPattern)
      {
        case ICLightingEffectModes.Disable:
          pattern = IT8232_LedMode.GPIO_Output;
          break;

        case ICLightingEffectModes.StaticColor:
          pattern = IT8232_LedMode.Normal;
          break;

        case ICLightingEffectModes.StrobeColor:
          pattern = IT8232_LedMode.Flash;
          break;

        case ICLightingEffectModes.PulseColor:
          pattern = IT8232_LedMode.Breath;
          break;

        case ICLightingEffectModes.RainbowWave:
          pattern = IT8232_LedMode.Color_FullCycle;
          break;

        case ICLightingEffectModes.SbPulseColor:
          pattern = IT8232_LedMode.Rithm_ColorPulse;
          break;

        case ICLightingEffectModes.RainbowPhase:
          pattern = IT8232_LedMode.CPU_Temperature;
          break;

        // Any mode without a case falls back to GPIO_Output, the same value Disable gets.
        default:
          pattern = IT8232_LedMode.GPIO_Output;
          break;
      }

      return pattern;
    }

    /// <summary>
    ///   Updates the profile.
    /// </summary>
    /// <param name="config">The configuration.</param>
    private void UpdateProfile(ICLedConfig config)
    {
      ICFileInfoIndex pTargetItem = null;

      // Every edit goes to the currently selected profile through the same Add call that creates
      // the default profile.
      pTargetItem = ProfileGroupSelection;
      UpdateProfileIndexTable(pTargetItem, config);
    }
    #endregion

    #region Profile helper methods

    private void RefreshProfileInfos(List<ICFileInfoIndex> newUserConfiguration)
    {
      int nCurrentIndex = 0;
      int nNewIndex = 0;
      int nUpdatedIndex = 0;
      if (newUserConfiguration.Count == 0)
      {
        return;
      }

      if (UcProfileComboBox.Configurations.Count > 0)
      {
        foreach (ICFileInfoIndex pItem in newUserConfiguration)
        {
          nCurrentIndex = ICFileInfoIndex.IndexOfPrimaryKey(UcProfileComboBox.Configurations, pItem);

          if (nCurrentIndex >= 0)
          { // Update description/IsSelected at UI
            UcProfileComboBox.Configurations[nCurrentIndex].KeyIndex = pItem.KeyIndex;
            UcProfileComboBox.Configurations[nCurrentIndex].APPIndex = pItem.APPIndex;
            UcProfileComboBox.Configurations[nCurrentIndex].Description = pItem.Description;
            UcProfileComboBox.Configurations[nCurrentIndex].CreatedTime = pItem.CreatedTime;
            UcProfileComboBox.Configurations[nCurrentIndex].IsSelected = pItem.IsSelected;
          }
          else
          {
            // New entries go in before the current last entry, so whatever is in the last slot
            // stays last. Example: with 3 entries, a new one lands at index 2. Count is at least 1
            // in this branch, so the index is never negative.
            nUpdatedIndex = UcProfileComboBox.Configurations.Count - 1;
            UcProfileComboBox.Configurations.Insert(nUpdatedIndex, (ICFileInfoIndex)pItem.Clone());
          }
        }
      }
      else
      {
        foreach (ICFileInfoIndex pItem in newUserConfiguration)
        {
          UcProfileComboBox.Configurations.Add((ICFileInfoIndex)pItem.Clone());
        }
      }

      // When no entry is flagged as selected, the first one is shown.
      nNewIndex = ICFileInfoIndex.IndexOfSelection(newUserConfiguration);
      if (nNewIndex < 0)
      {
        nNewIndex = 0;
      }

      UcProfileComboBox.SelectedIndex = nNewIndex;
      // This only ever turns the add button on. It is never turned back off here.
      if (!UcProfileComboBox.IsEnabledAddButton)
      {
        UcProfileComboBox.IsEnabledAddButton = UcProfileComboBox.Configurations.Count > 0;
      }
    }

    private void UcProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ProfileComboBox sComponent = null;
      int currentIndex = 0;

      sComponent = sender as ProfileComboBox;
      if (sComponent == null)
      {
        return;
      }

      if (Configuration == null)
      {
        return;
      }

      // A first selection, with nothing removed, forces SelectedIndex to the added item's index,
      // which is -1 if the item is not in Configurations. A switch between two profiles loads the
      // chosen profile into Configuration.
      if (e.RemovedItems.Count == 0 &&
          e.AddedItems.Count > 0)
      {
        currentIndex = sComponent.Configurations.IndexOf(e.AddedItems[0] as ICFileInfoIndex);
        if (UcProfileComboBox.SelectedIndex != currentIndex)
        {
          UcProfileComboBox.SelectedIndex = currentIndex;
        }
      }
      else
      {
        RetrieveProfileConfig(ProfileGroupSelection, out ICLedConfig sConfig);
        if (Configuration != null && sConfig != null)
        {
          Configuration = (ICLedConfig)sConfig.Clone();
        }
        ChangeColorAreaRectangle(Configuration);
        UpdateDescription4ProfileIndexTable(ProfileGroupSelection);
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
        // Failures are swallowed, so a failed export gives no feedback.
        ICXmlGenerater.SerializeObjectToXML<ICLedConfig>(Configuration, e.NewFilePath);
      }
      catch (Exception)
      {
      }
    }

    private void UcProfileComboBox_ImportButtonClick(object sender, ProfileImportButtonClickRoutedEventArgs e)
    {
      ICLedConfig pObject = null;

      if (!(sender is ProfileComboBox))
      {
        return;
      }

      try
      {
        pObject = ICXmlGenerater.SerializeObjectFromXML<ICLedConfig>(e.NewFilePath);
        // Assigning Configuration runs the change callback, which refreshes the controls and
        // writes to the device. The imported settings are not saved to the selected profile until
        // a later edit calls UpdateProfile.
        Configuration = pObject;
        Win32UpdateRgbControl(pObject);
      }
      catch (Exception)
      {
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

      UpdateDescription4ProfileIndexTable(e.NewItem);
      // Marked as handled once the store call has been made, whether or not it succeeded.
      e.Handled = true;
    }

    private void UcProfileComboBox_AddButtonClick(object sender, ProfileAddButtonClickRoutedEventArgs e)
    {
      if (!(sender is ProfileComboBox))
      {
        return;
      }

      if (e.SourceItem == null ||
          e.DestinationItem == null)
      {
        return;
      }

      CopyProfileIndexTable(e.SourceItem, e.DestinationItem);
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

      if (e.RemovedItems.Count == 0)
      {
        return;
      }

      RemoveProfileIndexTable(e.CurrentItem, e.RemovedItems);
      e.Handled = true;
    }

    private void InitProfileIndexTable()
    {
      // Created once only. The store is keyed by DIOServices, the same APPIndex that
      // GenerateProfile gives the default profile.
      if (m_profileManager != null)
      {
        return;
      }

      // Initialization profile links to device information. 
      m_profileManager = new ICFunctionSimplePreference<ICLedConfig>(ICAPPTypes.DIOServices);
    }

    private void RetrieveProfileIndexTable(ref List<ICFileInfoIndex> pUserConfiguration)
    {
      if (pUserConfiguration == null)
      {
        return;
      }

      // The caller's list is emptied first, so it comes back empty when there is no profile
      // manager.
      if (pUserConfiguration.Count > 0)
      {
        pUserConfiguration.Clear();
      }

      if (m_profileManager == null)
      {
        return;
      }

      // Retrieves user configuration from database
      m_profileManager.Read(ref pUserConfiguration);
    }

    private bool UpdateProfileIndexTable(ICFileInfoIndex newFileInfoIndex, ICLedConfig newConfig)
    {
      bool bSucceed = false;

      if (newConfig == null)
      {
        return bSucceed;
      }

      if (m_profileManager == null)
      {
        return bSucceed;
      }

      bSucceed = m_profileManager.Add(newFileInfoIndex, newConfig);
      return bSucceed;
    }

    private bool RemoveProfileIndexTable(ICFileInfoIndex currentItem,
                                         IList<ICFileInfoIndex> removeItems)
    {
      bool bSucceed = false;

      if (currentItem == null ||
          removeItems == null || removeItems.Count == 0)
      {
        return bSucceed;
      }

      if (m_profileManager == null)
      {
        return bSucceed;
      }

      foreach (var pItem in removeItems)
      {
        m_profileManager.RemoveGroup(pItem);
      }

      // After the removal, the remaining current item is marked as selected and written back, so
      // exactly that group carries the selection.
      currentItem.IsSelected = true;
      bSucceed = m_profileManager.UpdateGroup(currentItem);
      return bSucceed;
    }

    private bool UpdateDescription4ProfileIndexTable(ICFileInfoIndex targetItem)
    {
      bool bSucceed = false;

      if (targetItem == null)
      {
        return bSucceed;
      }

      bSucceed = m_profileManager.UpdateGroup(targetItem);
      return bSucceed;
    }

    private bool CopyProfileIndexTable(ICFileInfoIndex sourceItem,
                                       ICFileInfoIndex destinationItem)
    {
      bool bSucceed = false;

      if (sourceItem == null ||
          destinationItem == null)
      {
        return bSucceed;
      }

      if (m_profileManager == null)
      {
        return bSucceed;
      }

      bSucceed = m_profileManager.CopyGroup(sourceItem, destinationItem);
      return bSucceed;
    }

    private bool RetrieveProfileConfig(ICFileInfoIndex sourceItem,
                                       out ICLedConfig pCurrentConfig)
    {
      bool bSucceed = false;
      pCurrentConfig = null;

      if (sourceItem == null)
      {
        return bSucceed;
      }

      if (m_profileManager == null)
      {
        return bSucceed;
      }

      bSucceed = m_profileManager.ReadProfile(sourceItem, out pCurrentConfig);
      return bSucceed;
    }

    #endregion

    #region DP handler methods

    /// <summary>
    ///   Called when [DeviceInfo property changed].
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="args">The <see cref="DependencyPropertyChangedEventArgs" />
    ///        instance containing the event data.
    /// </param>
    private static void OnDeviceInfoPropertyChanged(DependencyObject obj,
                                                    DependencyPropertyChangedEventArgs args)
    {
      AicSSDPanel panel = null;
      ICLedOverallDetail value = null;

      panel = obj as AicSSDPanel;
      if (panel == null)
      {
        return;
      }

      try
      {
        value = (ICLedOverallDetail)args.NewValue;
        panel.HandleOnDeviceInfoPropertyChanged(value);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    ///   Called when [Configuration property changed].
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="args">The <see cref="DependencyPropertyChangedEventArgs" />
    ///        instance containing the event data.
    /// </param>
    private static void OnConfigurationPropertyChanged(DependencyObject obj,
                                                       DependencyPropertyChangedEventArgs args)
    {
      AicSSDPanel panel = null;
      ICLedConfig value = null;

      panel = obj as AicSSDPanel;
      if (panel == null)
      {
        return;
      }

      try
      {
        value = (ICLedConfig)args.NewValue;
        panel.HandleOnConfigurationPropertyChanged(value);
      }
      catch (Exception)
      {
      }
    }
    #endregion
  }
}
