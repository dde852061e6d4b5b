/*
 * Hosts one DRAM lighting child panel inside RootLayoutGrid and chooses which one from the memory
 * hardware it finds. The constructor returns early in the XAML designer and on notebook chassis;
 * otherwise it starts a two-second one-shot timer. When the timer fires, the control checks
 * whether the "CorsairService" service is installed. If it is, a background worker reports the
 * service status before the Corsair initializer runs; if not, InitUserControlForMisc runs
 * directly. Every initializer follows the same steps: create m_devMgmnt for a vendor, read
 * hardware data into DeviceInfo and HardwareInfo, put a DramEnePanel or DramGenericPanel into the
 * grid, and raise UI_Event. Afterwards the IGBT_Usercontrol_Interface methods forward sync,
 * culture and window messages to the panel that matches DeviceInfo.Vendor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics; 
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.LED;
using Gigabyte.IC.Data.LED.Memory;
using Gigabyte.ULightingEffects.Devices;
using Gigabyte.ULightingEffects.Devices.ENE.MemoryModule;
using Gigabyte.ULightingEffects.Metadata.SPD;
using MB.CPNT.Internal.LED.BackgroundWorkers;
using MB.CPNT.Internal.Utilities;
using NLog;
using Timer = System.Timers.Timer;

namespace MB.CPNT.Internal.LED
{   
    /// <summary>
    /// Interaction logic for DRamPanel.xaml
    /// </summary>
    public partial class DramPanel : UserControl, IGBT_Usercontrol_Interface, IDisposable
    {
        #region - Events -

        public event GBT_Capability_Event_delegate device_Plug_Event;
        /// <summary>
        /// Raised with the hosted panel's lstEventArgs once a panel has been placed in
        /// RootLayoutGrid. That happens at least two seconds after construction, so a subscriber
        /// that attaches before then still receives it.
        /// </summary>
        public event GBT_Capability_Event_delegate UI_Event;

        #endregion - Events -
        
        #region - Properties - 

        /// <summary>
        /// Forwards to whichever child panel exists, and the ENE panel wins if both are set. Before
        /// any panel is created the getter returns null and the setter discards the value.
        /// </summary>
        public List<Device_Capability_Desp> lstEventArgs
        {
            get
            {
                List<Device_Capability_Desp> lstTemp = null;


                if (m_eneDramPanel != null) {
                    lstTemp = m_eneDramPanel.lstEventArgs;
                } else if (m_genericDramPanel != null) {
                    lstTemp = m_genericDramPanel.lstEventArgs;
                }

                return lstTemp;
            }
            set
            {
                if (m_eneDramPanel != null) {
                    m_eneDramPanel.lstEventArgs = value;
                }
                else if (m_genericDramPanel != null)
                {
                    m_genericDramPanel.lstEventArgs = value;
                }
            }
        }

        /// <summary>
        /// Holds the Clone() of the detail built during initialization. Its Vendor decides whether
        /// the interface methods forward to m_eneDramPanel or m_genericDramPanel. It stays null
        /// until an initializer gets a non-null detail from Win32RetrieveInformation.
        /// </summary>
        public ICLedOverallDetail DeviceInfo { get; private set; }

        /// <summary>
        /// Falls back to "en-US" when neither child panel has been created yet, for example on a
        /// notebook chassis or before the delayed initialization runs.
        /// </summary>
        public string LocaleName {
            get {
                var currLocale = "en-US";

                if (this.m_eneDramPanel != null) {                    
                    currLocale = this.m_eneDramPanel.LocaleName;
                } else if (this.m_genericDramPanel != null) {
                    currLocale = this.m_genericDramPanel.LocaleName;
                }

                return currLocale;
            }
        }

        /// <summary>
        /// Filled in by RetrieveHwInfos with the product type, LED count, DIMM count and the WMI
        /// DIMM list, then handed to DramEnePanel. The ENE paths accept the hardware only when
        /// DimmCount equals dramDimmInfos.Count.
        /// </summary>
        public DramInfo HardwareInfo { get; private set; }

        #endregion - Properties -            

        #region - Fields -

        /// <summary>
        /// Replaced by each vendor initializer and by InitRamObjects. Win32RetrieveInformation and
        /// RetrieveHwInfos read whichever instance was created last, so a path must create it
        /// before retrieving information.
        /// </summary>
        private PeripheralDeviceManagement m_devMgmnt;
        /// <summary>
        /// Created lazily by the ENE paths and reused if initialization builds the UI again.
        /// </summary>
        private DramEnePanel m_eneDramPanel;
        /// <summary>
        /// Created lazily by the generic, Corsair, Kingstone and Nuvoton paths and reused on later
        /// calls.
        /// </summary>
        private DramGenericPanel m_genericDramPanel;
        private Logger m_loger;

        #endregion - Fields -
        
        #region - Constructors/Destructors - 

        public DramPanel()
        {
            InitializeComponent();

            // In the XAML designer no hardware queries or timers should run, so every field is
            // left at its default.
            if (DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            // Variable initialization
            m_devMgmnt = null;
            m_eneDramPanel = null;
            m_genericDramPanel = null;
            this.DeviceInfo = null;
            // Created up front so RetrieveHwInfos can write into HardwareInfo without a null
            // check.
            this.HardwareInfo = new DramInfo();
            this.IsDisposed = false;
            m_loger = null;
            
            // Initialize logger
            m_loger = InternalLogManager.Instance.GetCurrentClassLogger();

            // On a notebook the control stays empty: no timer starts, no panel is created and
            // DeviceInfo stays null. UICulture and Message_handler therefore return without doing
            // anything.
            if (GbtChassisAssistant.IsDevice(ChassisTypes.Notebook)) {
                m_loger.Info("DramPanel is No created.");
                return;
            }

            m_loger.Info("DramPanel is creating.");
            
            // Detection is deferred to a timer tick, so the constructor returns without waiting on
            // WMI or device queries.
            DelayInitProcedure();
        }

        public bool IsDisposed { get; protected set; }

        #region IDisposable Support
              
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only one child panel is disposed, and the generic panel is checked first. IsDisposed
        /// makes every call after the first do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed) {
                if (disposing) {

                    if (m_genericDramPanel != null) {
                        m_genericDramPanel.Dispose();
                        m_genericDramPanel = null;
                    }
                    else if (m_eneDramPanel != null)
                    {
                        m_eneDramPanel.Dispose();
                        m_eneDramPanel = null;
                    }
                }
                IsDisposed = true;
            }
        }

        #endregion IDisposable Support

        #endregion - Constructors/Destructors -

        #region - Timers -

        /// <summary>
        /// Arms a 200 ms one-shot DispatcherTimer whose tick runs InitUserControlObject(true,
        /// false) on the UI thread.
        /// </summary>
        private void StartDelayInitObjsDispatcherTimer()
        {
            var dispatcherTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(200)
            };
            dispatcherTimer.Tick += (sender, e) => DelayInitObjs_Tick(sender, e);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Stops the timer before doing any work, so the initialization runs only once even though
        /// DispatcherTimer keeps repeating until stopped.
        /// </summary>
        private void DelayInitObjs_Tick(object sender, EventArgs e)
        {
            DispatcherTimer delayTimer = null;

            delayTimer = sender as DispatcherTimer;
            if (delayTimer == null) {
                return;
            }

            // Turn-off the timer.
            delayTimer.Stop();

            try
            {
                InitUserControlObject(true, false);
            }
            catch (Exception ex)
            {
                if (m_loger != null) {
                    m_loger.Error(ex, "Error occurred in DelayInitObjs_Tick function.");
                }
            }
        }

        #endregion - Timers - 

        #region - Initial procedure - 

        /// <summary>
        /// Nothing inside is awaited, so InitUserControlObjectEx runs to completion on the calling
        /// thread before this method returns.
        /// </summary>
        private async void InitUserControlObject(bool bAsyncProcedure, bool bOnceProcedure)
        {
            var bRetVal = bAsyncProcedure;
            InitUserControlObjectEx(bAsyncProcedure, bOnceProcedure);
        }

        /// <summary>
        /// Runs InitRamObjects on a pool task, then a continuation reads the hardware detail,
        /// stores the clone in DeviceInfo and posts the panel construction to the UI dispatcher.
        /// The Wait() blocks the caller until the continuation ends, but not until the posted UI
        /// work has run.
        /// </summary>
        private void InitUserControlObjectEx(bool bAsyncProcedure, bool bOnceProcedure)
        {
            // The continuation below does not read this flag, because Win32RetrieveInformation
            // checks m_devMgmnt.IsSupported again on its own.
            var bSuccessFlag = false;
            ICLedOverallDetail newLedOverallDetail = null;
            var lstTasks = new List<Task>();

            // The primary Task which be used to retrieve the memory-modules information.
            Task taskRamObjs = Task.Factory.StartNew(() =>
            {
                // Get Dram model object(ENE, Corsair, Nuvoton and GENERIC...etc.)
                bSuccessFlag = this.InitRamObjects();
            });

            lstTasks.Add(taskRamObjs);

            // Wait for all the task completion.
            Task.Factory.ContinueWhenAll(lstTasks.ToArray(), (result) =>
            {
                //Retrieve memory information.
                Win32RetrieveInformation(null, out newLedOverallDetail);

                // A null detail means m_devMgmnt is missing or unsupported; in that case no panel
                // is built and DeviceInfo keeps its previous value.
                if (newLedOverallDetail == null) {
                    return;
                }

                DeviceInfo = (ICLedOverallDetail)newLedOverallDetail.Clone();

                // Synchronize the UI.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        InitUserControlObject(bAsyncProcedure, newLedOverallDetail);
                    })
                );
            }).Wait();
        }
        
        /// <summary>
        /// Runs on the UI thread. It clears the grid, then chooses a panel by vendor:
        /// ICLedDeviceVendors.ENE and AORUS get DramEnePanel, and every other vendor gets
        /// DramGenericPanel.
        /// </summary>
        private void InitUserControlObject(bool bAsyncProcedure, ICLedOverallDetail newLedOverallDetail)
        {
            if (RootLayoutGrid.Children.Count > 0) {
                RootLayoutGrid.Children.Clear();
            }
                        
            switch (newLedOverallDetail.Vendor)
            {
                case ICLedDeviceVendors.ENE:
                case ICLedDeviceVendors.AORUS: // AORUS DDR connected to ENE controller
                {
                    // If the controller reports 2 DIMMs but WMI lists 4, no ENE panel is added.
                    // The grid stays empty because it was cleared above, and only an Info log
                    // records the mismatch.
                    if (this.HardwareInfo.DimmCount == this.HardwareInfo.dramDimmInfos.Count)
                    {
                        if (m_eneDramPanel == null) {
                            m_eneDramPanel = new DramEnePanel(newLedOverallDetail, this.HardwareInfo);
                        }

                        RootLayoutGrid.Children.Add(m_eneDramPanel);

                        // Both callers pass true, so subscribers are notified whenever a panel is
                        // added.
                        if (bAsyncProcedure == true && UI_Event != null) {
                            UI_Event.Invoke(m_eneDramPanel.lstEventArgs);
                        }
                    }
                    else
                    {
                        if (m_loger != null) {
                            m_loger.Info("InitUserControlObject - dimmcount are different(ENE and WMI).");
                        }
                    }
                    break;
                }
                default: // Corsair, Kingston, OtherBrands
                {
                    if (m_genericDramPanel == null) {
                        this.m_genericDramPanel = new DramGenericPanel();
                    }
                    
                    RootLayoutGrid.Children.Add(this.m_genericDramPanel);

                    if (bAsyncProcedure == true && UI_Event != null) {
                        UI_Event.Invoke(this.m_genericDramPanel.lstEventArgs);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns false without touching the grid when the Corsair device object is unsupported or
        /// no detail is retrieved, which lets the completion handler try InitUserControlForMisc
        /// next. On success it always hosts the generic panel, whatever vendor the detail reports.
        /// </summary>
        private bool InitUserControlObjectforCorsair()
        {
            var bRetVal = false;
            ICLedOverallDetail newLedOverallDetail = null;

            // Initialize Ram objects
            bRetVal = InitCorsairRamObjects();
            if (!bRetVal) {
                if (m_loger != null) {
                    m_loger.Info("InitUserControlObjectforCorsair is failed, try another RAM object initializer.");
                }

                return bRetVal;
            }

            #region - approach 2 -
                        
            //Retrieve memory information.
            Win32RetrieveInformation(null, out newLedOverallDetail);
            if (newLedOverallDetail == null) {
                bRetVal = false;
                return bRetVal;
            }

            DeviceInfo = (ICLedOverallDetail) newLedOverallDetail.Clone();

            if (RootLayoutGrid.Children.Count > 0) {
                RootLayoutGrid.Children.Clear();
            }
            
            if (m_genericDramPanel == null)
            {
                m_genericDramPanel = new DramGenericPanel();
            }

            RootLayoutGrid.Children.Add(m_genericDramPanel);

            if (UI_Event != null) {
                UI_Event.Invoke(m_genericDramPanel.lstEventArgs);
            }
            #endregion - approach 2 -

            m_loger.Info("InitUserControlObjectforCorsair is true.");
            
            bRetVal = true;
            
            return bRetVal;
        }
        
        /// <summary>
        /// An exception from CreateInstance is logged at Info level and the method returns false.
        /// </summary>
        private bool InitCorsairRamObjects()
        {
            bool bRetVal = false;
            var vendor = UleMemDeviceVendor.Corsair;
            
            try
            {
                m_devMgmnt = PeripheralDeviceManagement.CreateInstance(vendor, "");
                bRetVal = m_devMgmnt.IsSupported;
            }
            catch (Exception ex)
            {
                m_loger.Info(ex);
            }

            m_loger.Info("InitCorsairRamObjects IsSupported= " + m_devMgmnt.IsSupported);
            m_loger.Info("InitCorsairRamObjects Manufacture= " + m_devMgmnt.szManufacturer);

            return bRetVal;
        }
        
        /// <summary>
        /// Same steps as the Corsair path, but for the Kingstone device object. On success the
        /// generic panel is hosted.
        /// </summary>
        private bool InitUserControlObjectforKingstone()
        {
            var bRetVal = false;
            ICLedOverallDetail newLedOverallDetail = null;

            // Initialize Ram objects
            bRetVal = this.InitKingstonSolutionObjects();
            if (!bRetVal) {
                if (m_loger != null) {
                    m_loger.Info("InitUserControlObjectforKingstone is failed, try another RAM object initializer.");
                }

                return bRetVal;
            }
            
            #region - approach 2 -
            
            //Retrieve memory information.
            Win32RetrieveInformation(null, out newLedOverallDetail);
            if (newLedOverallDetail == null) {
                bRetVal = false;
                return bRetVal;
            }

            DeviceInfo = (ICLedOverallDetail)newLedOverallDetail.Clone();
            
            if (RootLayoutGrid.Children.Count > 0) {
                RootLayoutGrid.Children.Clear();
            }
            
            if (m_genericDramPanel == null)
            {
                m_genericDramPanel = new DramGenericPanel();
            }

            RootLayoutGrid.Children.Add(m_genericDramPanel);

            if (UI_Event != null) {
                UI_Event.Invoke(m_genericDramPanel.lstEventArgs);
            }
            #endregion - approach 2 -

            bRetVal = true;
            
            return bRetVal;
        }

        /// <summary>
        /// Unlike InitCorsairRamObjects, this method has no try/catch, so an exception from
        /// CreateInstance propagates to the caller.
        /// </summary>
        private bool InitKingstonSolutionObjects()
        {
            var vendor = UleMemDeviceVendor.Kingstone;
            
            // Initial peripheral management object
            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(vendor, "");

            var bRetVal = m_devMgmnt.IsSupported;
            
            if (bRetVal) {
                m_loger.Info("InitKingstonSolutionObjects IsSupported= " + m_devMgmnt.IsSupported);
                m_loger.Info("InitKingstonSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }

            return bRetVal;
        }

        /// <summary>
        /// For DDR5, the ENE bus scan must find at least one address before any device object is
        /// created. Other memory types go straight to InitEneSolutionObjects. A false result tells
        /// InitUserControlForMisc to try the next initializer.
        /// </summary>
        private bool InitUserControlObjectforEne()
        {
            bool bRetVal = false;
            ICLedOverallDetail newLedOverallDetail = null;
            WmiPhysicalMemory memInstance = WmiPhysicalMemory.Instance;
            EneMemoryAssistant eneAssIns = EneMemoryAssistant.Instance;
            List<ushort> lstBusAddress = new List<ushort>();

            if (memInstance.MemoryType == SMBIOSMemoryTypes.DDR5)
            {
                eneAssIns.Init();
                eneAssIns.Find(ref lstBusAddress);

                // No ENE controller address was found on a DDR5 system; m_devMgmnt is left as it
                // was and the Nuvoton path is tried next.
                if (lstBusAddress.Count == 0)
                {
                    return bRetVal;
                }
            }

            // Initialize Ram objects
            bRetVal = InitEneSolutionObjects();
            if (!bRetVal) {
                
                if (m_loger != null) {
                    m_loger.Info("InitUserControlObjectforEne is failed, try another RAM object initializer.");
                }

                return bRetVal;
            }

            #region - approach 2 -

            //Retrieve memory information.
            Win32RetrieveInformation(null, out newLedOverallDetail);

            if (newLedOverallDetail == null) {
                bRetVal = false;
                return bRetVal;
            }

            // Same DIMM-count check as InitUserControlObject, but here a mismatch returns false so
            // the caller can fall back. HardwareInfo has already been overwritten by
            // RetrieveHwInfos at this point.
            if (newLedOverallDetail.Vendor == ICLedDeviceVendors.AORUS ||
                newLedOverallDetail.Vendor == ICLedDeviceVendors.ENE)
            {
                if (this.HardwareInfo.DimmCount != this.HardwareInfo.dramDimmInfos.Count)
                {
                    bRetVal = false;
                    return bRetVal;
                }
            }

            DeviceInfo = (ICLedOverallDetail)newLedOverallDetail.Clone();

            if (RootLayoutGrid.Children.Count > 0) {
                RootLayoutGrid.Children.Clear();
            }

            if (m_eneDramPanel == null)
            {
                m_eneDramPanel = new DramEnePanel(newLedOverallDetail, HardwareInfo);
            }

            RootLayoutGrid.Children.Add(m_eneDramPanel);
            
            if (UI_Event != null) {
                UI_Event.Invoke(m_eneDramPanel.lstEventArgs);
            }
            
            #endregion - approach 2 -
            
            bRetVal = true;
            return bRetVal;
        }

        private bool InitEneSolutionObjects()
        {
            var vendor = UleMemDeviceVendor.ENE;
            
            // Initial peripheral management object
            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(vendor, "");

            var bRetVal = m_devMgmnt.IsSupported;

            if (bRetVal) {
                m_loger.Info("InitEneSolutionObjects IsSupported= " + m_devMgmnt.IsSupported);
                m_loger.Info("InitEneSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }

            return bRetVal;
        }

        /// <summary>
        /// Same steps as the Kingstone path, but for the Nuvoton device object.
        /// InitUserControlForMisc calls it only for DDR5 memory.
        /// </summary>
        private bool InitUserControlObjectforNuvoton()
        {
            var bRetVal = false;
            ICLedOverallDetail newLedOverallDetail = null;


            // Initialize Ram objects
            bRetVal = InitNuvotonSolutionObjects();
            if (!bRetVal)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InitNuvotonSolutionObjects is failed, try another RAM object initializer.");
                }

                return bRetVal;
            }

            #region - approach 2 -

            //Retrieve memory information.
            Win32RetrieveInformation(null, out newLedOverallDetail);
            if (newLedOverallDetail == null)
            {
                bRetVal = false;
                return bRetVal;
            }

            DeviceInfo = (ICLedOverallDetail)newLedOverallDetail.Clone();

            if (RootLayoutGrid.Children.Count > 0)
            {
                RootLayoutGrid.Children.Clear();
            }

            if (m_genericDramPanel == null)
            {
                m_genericDramPanel = new DramGenericPanel();
            }

            RootLayoutGrid.Children.Add(m_genericDramPanel);

            if (UI_Event != null)
            {
                UI_Event.Invoke(m_genericDramPanel.lstEventArgs);
            }
            #endregion - approach 2 -

            bRetVal = true;

            return bRetVal;
        }

        /// <summary>
        /// As with the other vendor-specific helpers, the log lines are written only when the
        /// device is supported.
        /// </summary>
        private bool InitNuvotonSolutionObjects()
        {
            var vendor = UleMemDeviceVendor.NUVOTON;
            
            // Initial peripheral management object
            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(vendor, "");

            var bRetVal = m_devMgmnt.IsSupported;

            if (bRetVal) {
                m_loger.Info("InitNuvotonSolutionObjects IsSupported= " + m_devMgmnt.IsSupported);
                m_loger.Info("InitNuvotonSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }

            return bRetVal;
        }

        /// <summary>
        /// Creates the device object with the overload that takes no vendor, unlike the
        /// vendor-specific helpers. Runs on a pool thread from InitUserControlObjectEx.
        /// </summary>
        private bool InitRamObjects()
        {
            var lstRamModules= new List<UleRamModuleInformation>();

            Stopwatch stopWatchObj = Stopwatch.StartNew();
            m_devMgmnt = PeripheralDeviceManagement.CreateInstance("");
            bool bRetVal = m_devMgmnt.IsSupported;

            m_loger.Info("InitRamObjects IsSupported= " + m_devMgmnt.IsSupported);
            
            if (bRetVal)
            {
                m_loger.Info("InitRamObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }
            
            stopWatchObj.Stop();

            var msg = $"InitRamObjects is spent {stopWatchObj.ElapsedMilliseconds}ms";

            return bRetVal;
        }

        /// <summary>
        /// Sets the output to null when no supported device object exists. Otherwise it creates a
        /// new detail; if the vendor stays ICLedDeviceVendors.UNKNOWN, that detail is returned
        /// non-null but without its common properties set.
        /// </summary>
        private void Win32RetrieveInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
        {
            var vendor = ICLedDeviceVendors.UNKNOWN;
            var type = ICLedDeviceTypes.Unknwon;
            var supportmode = ICLightingSupportMode.NONE;
            var memInfo = new ICLedMemoryInfo();
            
            destinationInfo = null;

            if (m_devMgmnt == null || m_devMgmnt.IsSupported == false) {
                return;
            }

            // Created before RetrieveHwInfos runs, so from here on an UNKNOWN vendor no longer
            // produces a null output.
            destinationInfo = new ICLedOverallDetail();                              
                        
            RetrieveHwInfos(ref vendor, ref type, ref supportmode, ref memInfo);

            if (vendor == ICLedDeviceVendors.UNKNOWN) {
                return;
            }

            // Common properties.
            destinationInfo.Vendor = vendor;
            destinationInfo.DeviceType = type;
            destinationInfo.SupportMode = supportmode;
            // Copies the LED entries one at a time into the detail's own MemoryInfo.LedCount list
            // instead of assigning memInfo's list.
            foreach (var item in memInfo.LedCount) {
                destinationInfo.MemoryInfo.LedCount.Add(item);
            }
        }

        /// <summary>
        /// Casts the device object's Manufacturer to ICLedDeviceVendors, picks the support-mode
        /// flags, sizes the LED list, and writes the LED and DIMM data into HardwareInfo. The ref
        /// parameters keep the caller's values when the device object is missing or unsupported.
        /// </summary>
        private void RetrieveHwInfos(ref ICLedDeviceVendors vendor,
                                    ref ICLedDeviceTypes type,
                                    ref ICLightingSupportMode supportmode,
                                    ref ICLedMemoryInfo memoryInfo)
        {
            uint retVal = 0u;
            int DeviceCount = 0;
            int LedCountPerDevice = 0;

            if (m_devMgmnt == null || m_devMgmnt.IsSupported == false) {
                return;
            }

            vendor = (ICLedDeviceVendors)m_devMgmnt.Manufacturer;
            type = m_devMgmnt.Type;
           
            // ICLedDeviceVendors.ASUS, AURA and MSI get Onboard, WindARGB_Device and
            // Lighting_Service. AORUS gets those plus Ene and All_AdaptDevice. Every other vendor
            // gets Ene, Onboard, WindARGB_Device and All_AdaptDevice, without Lighting_Service.
            if (vendor == ICLedDeviceVendors.ASUS
                || vendor == ICLedDeviceVendors.AURA
                || vendor == ICLedDeviceVendors.MSI) {
                supportmode = (ICLightingSupportMode.Onboard | ICLightingSupportMode.WindARGB_Device | ICLightingSupportMode.Lighting_Service);
            } else if (vendor == ICLedDeviceVendors.AORUS){
                supportmode = (ICLightingSupportMode.Ene | ICLightingSupportMode.Onboard | ICLightingSupportMode.WindARGB_Device | ICLightingSupportMode.All_AdaptDevice |ICLightingSupportMode.Lighting_Service);
            } else {
                supportmode = (ICLightingSupportMode.Ene | ICLightingSupportMode.Onboard | ICLightingSupportMode.WindARGB_Device | ICLightingSupportMode.All_AdaptDevice);
            }

            // Starts with one zero entry, so even a device that reports no LEDs yields a
            // one-element list.
            memoryInfo.LedCount = new List<int>() {0};

            if (vendor == ICLedDeviceVendors.AORUS || vendor == ICLedDeviceVendors.ENE) {
                // ICLedDeviceVendors.AORUS maps to DramProductTypes.AorusEne, and
                // ICLedDeviceVendors.ENE maps to DramProductTypes.Generic.
                if (vendor == ICLedDeviceVendors.AORUS) {
                    this.HardwareInfo.ProductType = DramProductTypes.AorusEne;
                } else {
                    this.HardwareInfo.ProductType = DramProductTypes.Generic;
                }

                // A return value of 0 is taken as success. Any other value leaves the HardwareInfo
                // counts and the one-entry LED list as they were.
                retVal = m_devMgmnt.MemENEGetLedCapability(ref DeviceCount, ref LedCountPerDevice);
                if (retVal == 0) {
                    HardwareInfo.LedCount = LedCountPerDevice;
                    HardwareInfo.DimmCount = DeviceCount;

                    // Adds DeviceCount × LedCountPerDevice − 1 zeros, so together with the first
                    // entry the list holds exactly the product. For example, 2 DIMMs × 8 LEDs adds
                    // 15 entries for a total of 16. If the product is 0, the loop does not run and
                    // one entry remains.
                    for (var i = 0; i < ((DeviceCount * LedCountPerDevice) - 1); i++)
                    {
                        memoryInfo.LedCount.Add(0);
                    }
                }
            } else {
                // Non-ENE vendors get an LED count of 1, the size of the initial list. DimmCount
                // is not touched on this branch.
                HardwareInfo.LedCount = memoryInfo.LedCount.Count;
            }

            var lstDramDimmInfo = new List<DramDimmInfo>();
            // The DIMM list is replaced on every call. A failed WMI query still stores an empty
            // list, which then fails the DimmCount comparison unless the controller also reported
            // zero DIMMs.
            this.ExecuteWmiGetDimmInfo(ref lstDramDimmInfo);

            this.HardwareInfo.dramDimmInfos = lstDramDimmInfo;
        }

        /// <summary>
        /// Clears the caller's list and refills it with the manufacturer and part number of each
        /// Win32_PhysicalMemory row. A null list is ignored. A WMI exception is swallowed and
        /// leaves the rows read so far.
        /// </summary>
        public void ExecuteWmiGetSpdInfo(ref List<UleRamModuleInformation> pRamModuleInfos)
        {
            if (pRamModuleInfos == null) {
                return;
            }

            if (pRamModuleInfos.Count > 0) {
                pRamModuleInfos.Clear();
            }

            try {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PhysicalMemory");

                foreach (ManagementObject queryObj in searcher.Get()) {
                    var sourceInfo = new UleRamModuleInformation("", "");
                    // Convert.ToString turns a null WMI property into an empty string, so the
                    // check below sees only empty strings, never null.
                    sourceInfo.Manufacture = Convert.ToString(queryObj["Manufacturer"]);
                    sourceInfo.PartNumber = Convert.ToString(queryObj["PartNumber"]);

                    if (string.IsNullOrEmpty(sourceInfo.Manufacture) &&
                        string.IsNullOrEmpty(sourceInfo.PartNumber)) {
                        continue;
                    }

                    pRamModuleInfos.Add(sourceInfo);
                }
            } catch (Exception ex) {
                var errMsg = ex.Message;
            }
        }

        /// <summary>
        /// Fills the caller's list with one DramDimmInfo per Win32_PhysicalMemory row. It returns
        /// true only when at least one row was kept, and false on a null list, zero kept rows or a
        /// WMI exception.
        /// </summary>
        public bool ExecuteWmiGetDimmInfo(ref List<DramDimmInfo> pRamDimmsInfos)
        {
            var bRetVal = false;

            if (pRamDimmsInfos == null) {
                return bRetVal;
            }

            if (pRamDimmsInfos.Count > 0) {
                pRamDimmsInfos.Clear();
            }

            try {
                var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PhysicalMemory");

                foreach (ManagementObject queryObj in searcher.Get()) {
                    var sourceInfo = new DramDimmInfo();

                    sourceInfo.BankLabel = Convert.ToString(queryObj["BankLabel"]);
                    sourceInfo.DeviceLocator = Convert.ToString(queryObj["DeviceLocator"]);
                    sourceInfo.SMBIOSMemoryType = Convert.ToString(queryObj["SMBIOSMemoryType"]);
                    sourceInfo.Tag = Convert.ToString(queryObj["Tag"]);

                    // A row is skipped only when all four fields are empty. Skipped rows do not
                    // count toward dramDimmInfos.Count, which the ENE paths compare with the
                    // controller's DimmCount.
                    if(String.IsNullOrEmpty(sourceInfo.BankLabel) && 
                        String.IsNullOrEmpty(sourceInfo.DeviceLocator) && 
                        String.IsNullOrEmpty(sourceInfo.SMBIOSMemoryType) && 
                        String.IsNullOrEmpty(sourceInfo.Tag)) {
                        continue;
                    }

                    pRamDimmsInfos.Add(sourceInfo);
                }

                if (pRamDimmsInfos.Count > 0) {
                    bRetVal = true;
                }
            }
            catch (Exception ex) {
                var errMsg = ex.Message;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns true as soon as a module's manufacturer contains "corsair" in any letter case,
        /// or its part number starts with cmw, cmt or cmh. A "cmr" prefix sets false and moves on.
        /// For example, part numbers ["CMR16G", "CMW32G"] give false and then true.
        /// </summary>
        private bool CheckCorsairRamMoudle(List<UleRamModuleInformation> lstRamInfos)
        {
            bool bRetVal = false;

            if (lstRamInfos == null || lstRamInfos.Count == 0) {
                return bRetVal;
            }

            foreach (var item in lstRamInfos) {
                if (!String.IsNullOrEmpty(item.Manufacture) || !String.IsNullOrEmpty(item.PartNumber)) {
                    if (item.Manufacture.ToLower().Contains("corsair")) {
                        bRetVal = true;
                        break;
                    }

                    var prefix = item.PartNumber.ToLower().Trim().Substring(0, 3);
                    if (prefix == "cmr") {
                        bRetVal = false;
                        continue;
                    } else if (prefix == "cmw" || prefix == "cmt" || prefix == "cmh") {
                        bRetVal = true;
                        break;
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The DispatcherTimer ticks on the UI thread, so the tick handler and the initializers it
        /// calls synchronously can change RootLayoutGrid directly.
        /// </summary>
        private void DelayInitProcedure()
        {
            DispatcherTimer dispatcherTimer = new DispatcherTimer();

            dispatcherTimer.Tick += new EventHandler(DelayInitProcedure_Tick);
            dispatcherTimer.Interval = TimeSpan.FromSeconds(2);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Contains no await, so it runs synchronously on the caller's thread. It tries Kingstone
        /// first when WMI reports that manufacturer. Otherwise it tries ENE, then Nuvoton for DDR5,
        /// then the generic InitUserControlObject for DDR4. retVal reflects only the first three
        /// initializers.
        /// </summary>
        private async Task<bool> InitUserControlForMisc()
        {
            bool retVal = false;
            
            var memInstance = WmiPhysicalMemory.Instance;
            
            m_loger.Info("Executing InitUserControlForMisc.");

            // A Kingsten manufacturer goes only through the Kingstone path; if that path fails, no
            // other initializer is tried.
            if (memInstance.IsManufacture(WmiPhysicalMemoryVendors.Kingsten)) {
                
                retVal = this.InitUserControlObjectforKingstone();
            } else {
                retVal = this.InitUserControlObjectforEne();
                if (!retVal) {
                    // The Nuvoton path runs only for DDR5 and the generic pool-task path only for
                    // DDR4. Any other memory type whose ENE attempt fails ends with no panel.
                    if (memInstance.MemoryType == SMBIOSMemoryTypes.DDR5) {
                        retVal = this.InitUserControlObjectforNuvoton();
                    }

                    if (!retVal && memInstance.MemoryType == SMBIOSMemoryTypes.DDR4) {
                        // The panel from this path is built later through a posted dispatcher
                        // call, and its outcome does not change retVal.
                        InitUserControlObject(true, true);
                    }
                }
                else
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Stops the one-shot timer first, so the detection below runs only once per control.
        /// </summary>
        private void DelayInitProcedure_Tick(object sender, EventArgs e)
        {
            DispatcherTimer delayTimer = null;

            delayTimer = sender as DispatcherTimer;
            if (delayTimer == null) {
                return;
            }

            // Turn-off the timer.
            delayTimer.Stop();

            // When the service is only installed, this branch does not yet decide support; the
            // background worker's Result is what gates the Corsair initializer.
            if (EngineServiceController.CheckInstall("CorsairService"))
            {
                m_loger.Info("Executing AsyncInitCorsairProcedure.");
                this.AsyncInitCorsairProcedure();
            }
            else
            {
                // Not awaited, but because InitUserControlForMisc never awaits, it still completes
                // before this handler returns.
                this.InitUserControlForMisc();
            }
        }

        /// <summary>
        /// BackgroundWorker raises RunWorkerCompleted on the context of the RunWorkerAsync caller,
        /// here the UI thread, so the completion handler can build panels directly.
        /// </summary>
        private void AsyncInitCorsairProcedure()
        {
            var bgwrkCorsairServiceStatus = new CorsairServiceStatusBackgroundWorker();
            bgwrkCorsairServiceStatus.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CorsairServiceStatus_RunWorkerCompleted);
            bgwrkCorsairServiceStatus.RunWorkerAsync();
        }

        /// <summary>
        /// Does nothing when the worker was cancelled and only logs when it failed. A true Result
        /// tries the Corsair initializer and then falls back to InitUserControlForMisc. A false
        /// Result only logs a warning. The (bool) cast sits inside the try, so a non-bool Result is
        /// caught and logged.
        /// </summary>
        private async void CorsairServiceStatus_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var worker = sender as CorsairServiceStatusBackgroundWorker;
            if (worker == null) {
                return;
            }

            if (e.Cancelled == false) {
                if (e.Error != null) {
                    if(m_loger != null) {
                        m_loger.Error(e.Error, "Error occurred in CorsairServiceStatusBackgroundWorker function.");
                    }
                } else {
                    try {
                        if ((bool)e.Result) {
                            m_loger?.Info("Initial Corsair DDR UserControl");

                            if (!InitUserControlObjectforCorsair())
                            {
                                if (!await InitUserControlForMisc())
                                {
                                    
                                    m_loger?.Warn("DDR is not supported.");
                                }
                            }
                        } else {
                            m_loger?.Warn("Unknown error occurrred in iCue Service or APP.");
                        }
                    } catch (Exception ex) {
                        if(m_loger != null) {
                            m_loger.Error(ex, "Error occurred in CorsairServiceStatusBackgroundWorker function.");
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Returns false when the service is not installed. Otherwise it blocks the calling thread,
        /// polling Status every 100 ms, and returns true only after the service reports Running.
        /// </summary>
        private bool CheckCorsairService()
        {
            bool bRetVal = false;
            EngineServiceController service = null;

            service = new EngineServiceController("CorsairService");
            if (service.IsInstall() == false) {
                return bRetVal;
            }

            while (service.Status != ServiceControllerStatus.Running) {
                Thread.Sleep(100);
            }

            m_loger.Info("CorsairService Status is {0}", service.Status);

            bRetVal = true;
            return bRetVal;
        }

        #endregion - Initial procedure - 

        #region - Methods/Functions - 

        /// <summary>
        /// Uses the same logger source as the constructor.
        /// </summary>
        private void InitLogObjects(out Logger pCurrentClassLogger)
        {
            pCurrentClassLogger = InternalLogManager.Instance.GetCurrentClassLogger();
        }

        [Obsolete("Method is obsolete :( please use NLog.Loger")]
        private void WriteLog(NLog.LogLevel logLevelSelection, string logMessage)
        {
            // The exception argument is null, so the message is written without exception details.
            WriteLog(logLevelSelection, null, logMessage);
        }

        [Obsolete("Method is obsolete :( please use NLog.Loger")]
        private void WriteLog(System.Exception logException, string logMessage)
        {
            // An exception is always written at Error level, whatever level the caller might
            // intend.
            WriteLog(NLog.LogLevel.Error, logException, logMessage);
        }

        /// <summary>
        /// Does nothing when NLog's global threshold is Off. A missing m_loger is created through
        /// NLog.LogManager instead of InternalLogManager. Levels outside Trace through Fatal write
        /// nothing.
        /// </summary>
        [Obsolete("Method is obsolete :( please use NLog.Loger")]
        private void WriteLog(NLog.LogLevel logLevelSelection, System.Exception logException, string logMessage)
        {
            if (NLog.LogManager.GlobalThreshold == NLog.LogLevel.Off) {
                return;
            }

            ////initial variables                      
            if (m_loger == null) {
                m_loger = NLog.LogManager.GetCurrentClassLogger();
            }

            ////initial and run NLog
            if (logLevelSelection == NLog.LogLevel.Trace)
            {
                if (logException != null) {
                    m_loger.Trace(logException, logMessage);
                } else {
                    m_loger.Trace(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Debug)
            {
                if (logException != null) {
                    m_loger.Debug(logException, logMessage);
                } else {
                    m_loger.Debug(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Info)
            {
                if (logException != null) {
                    m_loger.Info(logException, logMessage);
                } else {
                    m_loger.Info(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Warn)
            {
                if (logException != null) {
                    m_loger.Warn(logException, logMessage);
                } else {
                    m_loger.Warn(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Error)
            {
                if (logException != null) {
                    m_loger.Error(logException, logMessage);
                } else {
                    m_loger.Error(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Fatal)
            {
                if (logException != null) {
                    m_loger.Fatal(logException, logMessage);
                } else {
                    m_loger.Fatal(logMessage);
                }
            }
        }
        #endregion - Methods/Functions - 

        #region - IGBT_Usercontrol_Interface Support -
        
        /// <summary>
        /// Function SyncUI - 
        /// </summary>
        /// <param name="DevInfo"></param>
        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
        }

        /// <summary>
        /// Function SyncDevice - 
        /// </summary>
        /// <param name="lsDevInfo"></param>
        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
            // Posted to the dispatcher, so the method returns before forwarding happens. The panel
            // is chosen by DeviceInfo.Vendor as it stands when the callback runs, not when
            // SyncDevice was called.
            Application.Current.Dispatcher.BeginInvoke((Action) (() =>
            {
                switch (DeviceInfo.Vendor)
                {
                    case ICLedDeviceVendors.ENE:
                    case ICLedDeviceVendors.AORUS:
                    {
                        if (m_eneDramPanel != null)
                        {
                            m_eneDramPanel.SyncDevice(lsDevInfo);
                        }
                        break;
                    }
                    default:
                    {
                        if (m_genericDramPanel != null)
                        {
                            m_genericDramPanel.SyncDevice(lsDevInfo);
                        }
                        break;
                    }
                }


            }));

          
        }

        /// <summary>
        /// Function SyncRGB - 
        /// </summary>
        /// <param name="uiColor"></param>
        public void SyncRGB(uint uiColor)
        {
            // Background priority places the forward below input and rendering work. Colors posted
            // one after another are still applied in the order they were sent.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                switch (DeviceInfo.Vendor)
                {
                    case ICLedDeviceVendors.ENE:
                    case ICLedDeviceVendors.AORUS:
                    {
                        if (m_eneDramPanel != null)
                        {
                            m_eneDramPanel.SyncRGB(uiColor);
                        }
                        break;
                    }
                    default:
                    {
                        if (m_genericDramPanel != null)
                        {
                            m_genericDramPanel.SyncRGB(uiColor);
                        }
                        break;
                    }
                }

            }));

        }

        /// <summary>
        /// Function CheckUSBDeviceOwner - 
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="devpath"></param>
        /// <returns></returns>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            // The DRAM control never claims a USB device path, so devInfo is always null and the
            // result always false.
            var bRetVal = false;
            devInfo = null;

            return bRetVal;
        }
        
        /// <summary>
        /// Function UICulture -
        /// </summary>
        /// <param name="CurrentUICulture"></param>
        public void UICulture(string CurrentUICulture)
        {
            // Null, empty or whitespace-only culture names are ignored.
            if (String.IsNullOrEmpty(CurrentUICulture) || String.IsNullOrWhiteSpace(CurrentUICulture)) {
                return;
            }

            // Before initialization sets DeviceInfo the culture is not forwarded, and nothing here
            // stores it for a panel created later.
            if (DeviceInfo != null) {
                switch (DeviceInfo.Vendor)
                {
                    case ICLedDeviceVendors.ENE:
                    case ICLedDeviceVendors.AORUS:
                    {
                        if (m_eneDramPanel != null)
                        {
                            m_eneDramPanel.UICulture(CurrentUICulture);
                        }
                        break;
                    }
                    default:
                    {
                        if (m_genericDramPanel != null)
                        {
                            m_genericDramPanel.UICulture(CurrentUICulture);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Function Message_handler - 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
        {
            // Every message is ignored until an initializer has set DeviceInfo.
            if (DeviceInfo == null) {
                return;
            }

            // Close and suspend messages are forwarded synchronously, so the panel handles them
            // before Message_handler returns; a posted call could run only after the window has
            // closed or the system has suspended. All other messages are posted to the dispatcher.
            if (message != (int)WindowMessage.SC_CLOSE && message != (int)WindowMessage.PBT_APMSUSPEND) {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    switch (DeviceInfo.Vendor)
                    {
                        case ICLedDeviceVendors.ENE:
                        case ICLedDeviceVendors.AORUS:
                        {
                            if (m_eneDramPanel != null)
                            {
                                m_eneDramPanel.Message_handler(message, wParam, lParam);
                            }
                            break;
                        }
                        default:
                        {
                            if (m_genericDramPanel != null)
                            {
                                m_genericDramPanel.Message_handler(message, wParam, lParam);
                            }
                            break;
                        }
                    }

                }));
            } else {
                switch (DeviceInfo.Vendor)
                {
                    case ICLedDeviceVendors.ENE:
                    case ICLedDeviceVendors.AORUS:
                    {
                        if (m_eneDramPanel != null)
                        {
                            m_eneDramPanel.Message_handler(message, wParam, lParam);
                        }
                        break;
                    }
                    default:
                    {
                        if (m_genericDramPanel != null)
                        {
                            m_genericDramPanel.Message_handler(message, wParam, lParam);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Function Get_Setting_Page -
        /// </summary>
        /// <returns>Return expected setting page</returns>
        public Page Get_Setting_Page()
        {
            // The DRAM control offers no settings page, so callers always receive null.
            return null;
        }
        
        #endregion - IGBT_Usercontrol_Interface Support -
    }
}
