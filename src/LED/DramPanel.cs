/*
 * Detects which RGB memory controller family is installed and mounts the matching lighting page
 * inside RootLayoutGrid. Construction starts a one-shot timer. The timer checks installed
 * services, then the memory manufacturer and type reported by WMI, and tries controller families
 * in turn. Each probe replaces the shared m_devMgmnt, and a success fills DeviceInfo and
 * HardwareInfo, mounts either DramEnePanel or DramGenericPanel, and raises UI_Event with that
 * page's capability list. Later colour, device, culture, window-message and web commands are
 * routed by DeviceInfo.Vendor: ENE and AORUSAPPEreation go to the ENE page and all other vendors
 * go to the generic page. Until detection sets DeviceInfo, those forwarding methods return without
 * acting.
 */
using MB.CPNT.Internal.LED.BackgroundWorkers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Runtime.InteropServices;
using NLog;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Media.Converters;
using System.Windows.Media.Effects;
using System.Windows.Media.TextFormatting;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using GBT_Comm_Fun;
using System.IO;
using Newtonsoft.Json;
using Gigabyte.IC.Data.LED;
using Gigabyte.IC.Data.LED.Memory;
using Gigabyte.IC.Data.LED.RGB;
using Gigabyte.IC.Data.SMBIOS;
using Gigabyte.ULightingEffects.Devices;
using Gigabyte.ULightingEffects.Metadata.SPD;
using Gigabyte.ULightingEffects.Devices.ENE.MemoryModule;
using System.Management;
using System.Windows.Threading;
using GBT_Comm_Fun.Class;
using MB.CPNT.Internal.Utilities;
using System.ComponentModel.Design;
using Newtonsoft.Json.Linq;

namespace MB.CPNT.Internal.LED
{
    public partial class DramPanel : UserControl, IGBT_Usercontrol_Interface, IDisposable
    {
        #region private members

        /// <summary>
        /// Device-management instance from the most recent probe. Each Init...SolutionObjects call,
        /// InitRamObjects and InitCorsairRamObjects overwrite it, and Win32RetrieveInformation,
        /// RetrieveHwInfos and SyncWebUI read whatever it holds, so the last probe run decides the
        /// vendor that is reported.
        /// </summary>
        private PeripheralDeviceManagement m_devMgmnt = null;
        /// <summary>
        /// Page used for the ENE and AORUSAPPEreation vendor values. Every mount path constructs it
        /// only when the field is null, so it is built once and the same instance is re-added to
        /// the grid on later mounts.
        /// </summary>
        private DramEnePanel m_eneDramPanel = null;
        /// <summary>
        /// Page used for every other vendor. Like the ENE page it is created lazily and reused.
        /// LocaleName and lstEventArgs read it only when the ENE page is null.
        /// </summary>
        private DramGenericPanel m_genericDramPanel = null;
        private Logger m_loger = null;
        /// <summary>
        /// Public switch read once in the constructor to choose the immediate start over the
        /// two-second delayed start.
        /// </summary>
        public bool m_bIsWebUIFlag = false;

        #endregion

        #region public member methods

        /// <summary>
        /// Builds the XAML tree and resets state. Outside design mode and on a non-notebook chassis
        /// it then schedules hardware detection. On the delayed path detection does not run inside
        /// the constructor, so DeviceInfo is still null when the constructor returns.
        /// </summary>
        public DramPanel()
        {
            InitializeComponent();

            // Returning here keeps the designer from probing hardware or fetching a logger. Every
            // field keeps its default, including a null HardwareInfo.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            m_devMgmnt = null;
            m_eneDramPanel = null;
            m_genericDramPanel = null;

            DeviceInfo = null;
            // HardwareInfo gets a fresh DramInfo before any probe because RetrieveHwInfos and
            // ExecuteWmiGetDimmInfo write into this object rather than replacing it.
            HardwareInfo = new DramInfo();
            IsDisposed = false;

            m_loger = null;

            m_loger = InternalLogManager.Instance.GetCurrentClassLogger();
            // On a notebook chassis the control stays empty: no detection is scheduled, DeviceInfo
            // stays null, and every forwarding method below returns early.
            if (GbtChassisAssistant.IsDevice(ChassisTypes.Notebook))
            {
                m_loger.Info("DramPanel is No created.");
                return;
            }
            else
            {
                m_loger.Info("DramPanel is creating.");
				// Nothing in the constructor assigns the flag before this test, so it still holds
				// its initializer value false and construction takes the delayed start through
				// DelayInitProcedure.
				if(m_bIsWebUIFlag)
                    NoDelayInitProcedure();
                else
                    DelayInitProcedure();
            }

        }

        /// <summary>
        /// Copy of the detected overall detail, assigned by the init paths once a probe succeeds.
        /// Null means detection has not finished or found nothing, and the forwarding methods test
        /// it before routing.
        /// </summary>
        public ICLedOverallDetail DeviceInfo { get; private set; }
        /// <summary>
        /// Reports the active page's locale. It prefers the ENE page, then the generic page, and
        /// gives en-US while neither page exists.
        /// </summary>
        public string LocaleName
        {
            get
            {
                string localStr = "en-US";
                if (m_eneDramPanel != null)
                {
                    localStr = m_eneDramPanel.LocaleName;
                }
                else if (m_genericDramPanel != null)
                {
                    localStr = m_genericDramPanel.LocaleName;
                }

                return localStr;
            }
        }

        /// <summary>
        /// Module count, LED count, product type and WMI slot list. RetrieveHwInfos and
        /// ExecuteWmiGetDimmInfo fill it, and it is passed to DramEnePanel when that page is built.
        /// </summary>
        public DramInfo HardwareInfo { get; private set; }

        /// <summary>
        /// Set by Dispose(bool). Once it is true, later Dispose calls do nothing.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        #endregion

        #region event handlers

        public event GBT_Capability_Event_delegate device_Plug_Event;
        /// <summary>
        /// Raised with the mounted page's capability list when a vendor-specific helper mounts a
        /// page, or when InitUserControlObject mounts one with bAsyncProcedure true.
        /// </summary>
        public event GBT_Capability_Event_delegate UI_Event;

        #endregion


        #region interface

        /// <summary>
        /// Proxies the mounted page's capability list, checking the ENE page first and then the
        /// generic page. While neither page exists, reads return null and writes are dropped.
        /// </summary>
        public List<Device_Capability_Desp> lstEventArgs
        {
            get
            {
                List<Device_Capability_Desp> result = null;
                if (m_eneDramPanel != null)
                {
                    result = m_eneDramPanel.lstEventArgs;
                }
                else if (m_genericDramPanel != null)
                {
                    result = m_genericDramPanel.lstEventArgs;
                }


                return result;
            }
            set
            {
                if (m_eneDramPanel != null)
                {
                    m_eneDramPanel.lstEventArgs = value;
                }
                else if (m_genericDramPanel != null)
                {
                    m_genericDramPanel.lstEventArgs = value;
                }
            }
        }

        /// <summary>
        /// Has an empty body, so calls through the interface have no effect on this panel.
        /// </summary>
        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
        }

        /// <summary>
        /// Handles a web-page request. The JSON is read for an optional FunctionPage number and
        /// again as a Message. A main-page request returns the capability JSON from
        /// GenerateWebUIRgbMemory. Any other page forwards szParam to one of the child pages and
        /// returns an empty string. When no supported device management exists, it returns
        /// bool.FalseString, the text False.
        /// </summary>
        public string SyncWebUI(string UI_Ini_Device_Args_string)
        {
            //get JSON
            string result = string.Empty;
            // Lighting is the default, so input without a FunctionPage key is treated as a
            // lighting command.
            int icFunctionPage = (int)ICFunctionPage_Enum.ICFunctionPage_Lighting;
            try
            {
                Json_Fun.From_Json_String(UI_Ini_Device_Args_string, typeof(UI_Ini_Device_Args_Class));

                var obj = JsonConvert.DeserializeObject<JObject>(UI_Ini_Device_Args_string);
                // ContainsKey matches the exact property name. For example,
                // {"FunctionPage":2,"szCmd":"x","szParam":"y"} sets icFunctionPage to 2, and the
                // comparison below decides which branch handles it.
                if (obj.ContainsKey("FunctionPage"))
                {
                    icFunctionPage = (int)obj["FunctionPage"];
                    m_loger.Info($"FunctionPage value: {icFunctionPage}");
                }
            }
            catch (JsonException ex)
            {
                // Only JsonException is caught. When it occurs, the page stays at Lighting and the
                // request still goes on to the device check and the command path.
                m_loger.Info($"JSON 解析錯誤: {ex.Message}");
            }
            // This test comes after parsing, so a request that arrives before detection, or on
            // unsupported hardware, gets the text False rather than an empty string.
            if (m_devMgmnt == null || m_devMgmnt.IsSupported == false)
            {
                m_loger.Info("DramPanel SyncWebUI is NOT create.");
                return bool.FalseString;
            }


            // Main-page requests ask for the device description instead of carrying a lighting
            // command.
            if (icFunctionPage == (int)ICFunctionPage_Enum.ICFunctionPage_Main)
            {
                result = "";
                GenerateWebUIRgbMemory(ref result);
                m_loger.Info("DramPanel SyncWebUI GenerateWebUIRgbMemory szResult: " + result);
            }
            else
            {
                // The same JSON is read again as a Message. Its szCmd and szParam properties are
                // matched to JSON keys by name, and other keys such as FunctionPage are ignored.
                var command = JsonConvert.DeserializeObject<Message>(UI_Ini_Device_Args_string);

                // A missing or empty szParam ends the request with the empty result, so commands
                // without a parameter never reach a page.
                if (command == null || string.IsNullOrEmpty(command.szParam))
                {
                    m_loger.Info("DramPanel szParamValue is NULL.");
                    return result;
                }

                if (DeviceInfo != null)
                {
                    m_loger.Info($"DramPanel SyncWebUI Vendor: {DeviceInfo.Vendor}");
                }
                m_loger.Info($"DramPanel SyncWebUI szCmd:" + command.szCmd);
                m_loger.Info($"DramPanel SyncWebUI szParam: " + command.szParam);
                // Only an szCmd equal to set_generic, compared case-sensitively, goes to the
                // generic page. Every other command goes to the ENE page, including a null szCmd,
                // because null never compares equal.
                if (string.Compare(command.szCmd, "set_generic") == 0)
                {
                    //Sometimes, when we just reset the device and immediately send a command (e.g., browser page refresh or reconnection), but the initialization of m_genericDramPanel has not yet finished, the object is still null, causing a failure or no response. can cause a failure or no response.
                    if (m_genericDramPanel != null)
                        m_genericDramPanel.SyncWebUI(command.szParam);
                    else
                        m_loger.Info("DramPanel SyncWebUI set_generic: m_genericDramPanel is null (init may be in progress).");
                }
                else
                {
                    //Sometimes, when we just reset the device and immediately send a command (e.g., browser page refresh or reconnection), but the initialization of m_eneDramPanel has not yet finished, the object is still null, causing a failure or no response. can cause a failure or no response.
                    if (m_eneDramPanel != null)
                        m_eneDramPanel.SyncWebUI(command.szParam);
                    else
                        m_loger.Info("DramPanel SyncWebUI ENE: m_eneDramPanel is null (init may be in progress).");
                }
            }

            return result;
        }

        /// <summary>
        /// Queues the device list to the UI thread at Normal priority and routes it by vendor. The
        /// call returns before the page has handled the list.
        /// </summary>
        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
            if (DeviceInfo == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    () =>
                    {
                        // The lambda reads DeviceInfo again when the dispatcher runs it, so
                        // routing uses the value current then. A vendor whose page was never
                        // created, for example after a module-count mismatch, drops the list
                        // silently.
                        switch (this.DeviceInfo.Vendor)
                        {
                            case ICLedDeviceVendors.ENE:
                            case ICLedDeviceVendors.AORUSAPPEreation:
                                if (m_eneDramPanel != null)
                                {
                                    m_eneDramPanel.SyncDevice(lsDevInfo);
                                }
                                break;
                            default:
                                if (m_genericDramPanel != null)
                                {
                                    m_genericDramPanel.SyncDevice(lsDevInfo);
                                }
                                break;
                        }
                    }));

        }

        /// <summary>
        /// Uses the same routing as SyncDevice but queues at Background priority, so colour updates
        /// run after pending input and rendering work on the UI thread. uiColor is passed to the
        /// page unchanged.
        /// </summary>
        public void SyncRGB(uint uiColor)
        {
            if(DeviceInfo == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(
                    () =>
                    {
                        switch (this.DeviceInfo.Vendor)
                        {
                            case ICLedDeviceVendors.ENE:
                            case ICLedDeviceVendors.AORUSAPPEreation:
                                if (m_eneDramPanel != null)
                                {
                                    m_eneDramPanel.SyncRGB(uiColor);
                                }
                                break;
                            default:
                                if (m_genericDramPanel != null)
                                {
                                    m_genericDramPanel.SyncRGB(uiColor);
                                }
                                break;
                        }
                    }));
        }

        /// <summary>
        /// Always returns false with devInfo set to null, so this panel never claims a USB device
        /// path.
        /// </summary>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            bool result = false;
            devInfo = null;
            return result;
        }

        /// <summary>
        /// Forwards a culture name synchronously on the caller's thread to the page for the current
        /// vendor. Blank or whitespace-only names are ignored, and nothing happens before detection
        /// sets DeviceInfo.
        /// </summary>
        public void UICulture(string CurrentUICulture)
        {
            if (string.IsNullOrEmpty(CurrentUICulture) || string.IsNullOrWhiteSpace(CurrentUICulture))
            {
                return;
            }

            if (DeviceInfo != null)
            {
                switch (this.DeviceInfo.Vendor)
                {
                    case ICLedDeviceVendors.ENE:
                    case ICLedDeviceVendors.AORUSAPPEreation:
                        if (m_eneDramPanel != null)
                        {
                            m_eneDramPanel.UICulture(CurrentUICulture);
                        }
                        break;
                    default:
                        if (m_genericDramPanel != null)
                        {
                            m_genericDramPanel.UICulture(CurrentUICulture);
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Logs each message number in hex once DeviceInfo is set, then hands the message to the
        /// vendor's page. Before detection, messages are dropped without being logged.
        /// </summary>
        public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
        {
            if (this.DeviceInfo == null)
            {
                return;
            }

            // The x format gives lowercase hex without padding; for example message 255 is logged
            // as 0xff.
            string msg = $"Message_handler message = 0x{message:x}";
            m_loger.Info(msg);
            // These three values are passed to the page on the calling thread, so the page has
            // handled them before this method returns. All other values are queued to the
            // dispatcher.
            if (message == (int)WindowMessage.SC_CLOSE || message == (int)WindowMessage.PBT_APMSUSPEND || message == (int)WindowMessage.WM_POWERBROADCAST)
            {
                switch (this.DeviceInfo.Vendor)
                {
                    case ICLedDeviceVendors.ENE:
                    case ICLedDeviceVendors.AORUSAPPEreation:
                        if (m_eneDramPanel != null)
                        {
                            m_eneDramPanel.Message_handler(message, wParam, lParam);
                        }
                        break;
                    default:
                        if (m_genericDramPanel != null)
                        {
                            m_genericDramPanel.Message_handler(message, wParam, lParam);
                        }
                        break;
                }
            }
            else
            {
                m_loger.Info("DRAM Message_handler is enter (Oringanl)");

                // Queued at Normal priority, so the page handles these messages only after this
                // method has returned.
                Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new Action(
                        () =>
                        {
                            switch (this.DeviceInfo.Vendor)
                            {
                                case ICLedDeviceVendors.ENE:
                                case ICLedDeviceVendors.AORUSAPPEreation:
                                    if (m_eneDramPanel != null)
                                    {
                                        m_eneDramPanel.Message_handler(message, wParam, lParam);
                                    }
                                    break;
                                default:
                                    if (m_genericDramPanel != null)
                                    {
                                        m_genericDramPanel.Message_handler(message, wParam, lParam);
                                    }
                                    break;
                            }
                        }));
            }
        }

        /// <summary>
        /// Returns null; this panel offers no separate settings page.
        /// </summary>
        public System.Windows.Controls.Page Get_Setting_Page()
        {
            return null;
        }

        /// <summary>
        /// Runs the managed cleanup and then suppresses finalization for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Releases the generic page if it is set, otherwise the ENE page, and clears that field.
        /// IsDisposed is set whether or not disposing is true, so a second call skips all of this.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    if (this.m_genericDramPanel != null)
                    {
                        this.m_genericDramPanel.Dispose();
                        this.m_genericDramPanel = null;
                    }
                    else if (this.m_eneDramPanel != null)
                    {
                        this.m_eneDramPanel.Dispose();
                        this.m_eneDramPanel = null;
                    }
                }

                this.IsDisposed = true;
            }
        }

        #endregion
        /// <summary>
        /// Builds the main-page reply: an indented JSON array holding one capability record named
        /// GBT RAM, with the vendor name in Ext_Desp. For ENE and AORUSAPPEreation the record also
        /// carries module count, LED count and a JSON-encoded slot list. DeviceInfo must already be
        /// set when this runs, because its Vendor is read first.
        /// </summary>
        private void GenerateWebUIRgbMemory(ref string szDeviceCapabilityDesps)
        {
            Device_Capability_Desp gbtCapability = null;
            List<Device_Capability_Desp> gbtCapabilityList = null;


            int dimmCount = 0;
            int ledCount = 0;
            List<string> locator = new List<string>();

            gbtCapability = new Device_Capability_Desp();
            gbtCapabilityList = new List<Device_Capability_Desp>();

            // No device (refused at detection) or an Unknown vendor yields an empty string instead
            // of a record.
            if (this.DeviceInfo == null || this.DeviceInfo.Vendor == ICLedDeviceVendors.Unknown)
            {
                szDeviceCapabilityDesps = "";
                return;
            }
            else if (this.DeviceInfo.Vendor == ICLedDeviceVendors.AORUSAPPEreation || this.DeviceInfo.Vendor == ICLedDeviceVendors.ENE)
            {
                // These counts come from HardwareInfo. RetrieveHwInfos sets them only when the
                // LED-capability query returned 0, so a failed query leaves whatever values they
                // had before.
                dimmCount = this.HardwareInfo.DimmCount;
                ledCount = this.HardwareInfo.LedCount;
                // Slot names come from the ENE page. Without that page, or with an empty list, the
                // locator stays empty and serializes as [].
                if (m_eneDramPanel != null && m_eneDramPanel.DRAM_Locator != null && m_eneDramPanel.DRAM_Locator.Count > 0)
                    foreach (string str in m_eneDramPanel.DRAM_Locator)
                        locator.Add(str);
            }
            // Support_Flag, category and device ID are fixed for every vendor; only the Ext_Desp
            // entries differ.
            gbtCapability.Support_Flag = (int)ICApabilityFlags.set_3_LED;
            gbtCapability.Device_Category_ID = 2;
            gbtCapability.Device_ID = 0;
            gbtCapability.Device_Desp_Name = "GBT RAM";
            gbtCapability.Ext_Desp = new System.Collections.Generic.Dictionary<string, string>();
            gbtCapability.Ext_Desp.Add("DRAM_MCU_Vendor", this.DeviceInfo.Vendor.ToString());

            // Example: an ENE vendor with 2 modules of 8 LEDs gets DRAM_MCU_Vendor ENE,
            // DRAM_DimmCount 2, DRAM_LedCount 8, and DRAM_Locator as a JSON string such as
            // ["A","B"]. Other vendors get only DRAM_MCU_Vendor.
            if (this.DeviceInfo.Vendor == ICLedDeviceVendors.AORUSAPPEreation || this.DeviceInfo.Vendor == ICLedDeviceVendors.ENE)
            {
                gbtCapability.Ext_Desp.Add("DRAM_DimmCount", dimmCount.ToString());
                gbtCapability.Ext_Desp.Add("DRAM_LedCount", ledCount.ToString());
                gbtCapability.Ext_Desp.Add("DRAM_Locator", JsonConvert.SerializeObject(locator));
            }
            gbtCapabilityList.Add(gbtCapability);

            // The reply is always an array, with this one record as its only element, written
            // across several lines because of Formatting.Indented.
            szDeviceCapabilityDesps = Newtonsoft.Json.JsonConvert.SerializeObject(gbtCapabilityList, Formatting.Indented);
        }

        /// <summary>
        /// Shape of a web command. szCmd selects the target page and szParam is the payload passed
        /// unchanged to that page's SyncWebUI.
        /// </summary>
        public class Message
        {
            public string szCmd { get; set; }
            public string szParam { get; set; }
        }

        /// <summary>
        /// Finds the first entry in the root object's Ext_Desp array whose Key is szParam and
        /// returns its Value as text. For {"Ext_Desp":[{"Key":"szParam","Value":"7"}]} it returns
        /// 7; with no matching entry it returns null.
        /// </summary>
        private static string GetSzParamValue(string szMsg1)
        {
            JObject root = JsonConvert.DeserializeObject<JObject>(szMsg1);
            // Ext_Desp is converted to its string form and parsed again as an array, so it must be
            // a JSON array of objects with Key and Value properties.
            JArray extDesp = JsonConvert.DeserializeObject<JArray>(root["Ext_Desp"].ToString());

            var szParamItem = extDesp.FirstOrDefault(item => item["Key"]?.ToString() == "szParam");
            string szParamValue = szParamItem?["Value"]?.ToString();
            return szParamValue;
        }

        #region member methods

        /// <summary>
        /// Starts a 200 ms timer whose first tick stops it and runs InitUserControlObject(true,
        /// false). This makes it a one-shot delayed start on the UI thread.
        /// </summary>
        private void StartDelayInitObjsDispatcherTimer()
        {
            DispatcherTimer delayInitTimer = new DispatcherTimer();
            delayInitTimer.Interval = TimeSpan.FromMilliseconds(200);
            delayInitTimer.Tick += (sender, e) => DelayInitObjs_Tick(sender, e);
            delayInitTimer.Start();          // 啟動計時器
        }

        /// <summary>
        /// Stops the timer before initialising so the work runs only once. Any exception thrown
        /// synchronously by the init call is logged here instead of reaching the dispatcher.
        /// </summary>
        private void DelayInitObjs_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = null;

            dispatcherTimer = sender as DispatcherTimer;
            if (dispatcherTimer == null)
            {
                return;
            }

            dispatcherTimer.Stop();

            try
            {
                InitUserControlObject(true, false);
            }
            catch (Exception ex)
            {
                if (m_loger != null)
                {
                    m_loger.Error(ex, "Error occurred in DelayInitObjs_Tick function.");
                }
            }

        }
        /// <summary>
        /// Declared async but contains no await, so it runs InitUserControlObjectEx synchronously
        /// to the end on the caller's thread and returns only after that call finishes.
        /// </summary>
        private async void InitUserControlObject(bool bAsyncProcedure, bool bOnceProcedure)
        {
            _ = bAsyncProcedure;


            InitUserControlObjectEx(bAsyncProcedure, bOnceProcedure);
        }

        /// <summary>
        /// Runs the probe on a pool task. A continuation then reads the hardware details, stores
        /// DeviceInfo and queues the page mount to the UI thread. The caller blocks until the
        /// continuation ends, so DeviceInfo is set when this returns, but the mount runs only after
        /// the caller yields back to the dispatcher.
        /// </summary>
        private void InitUserControlObjectEx(bool bAsyncProcedure, bool bOnceProcedure)
        {
            bool bSuccessFlag = false;
            ICLedOverallDetail allInfo = null;
            m_loger.Info("InitUserControlObjectEx is enter.");
            var tasks = new List<Task>();
            // InitRamObjects runs off the UI thread and replaces m_devMgmnt with the instance it
            // creates.
            var initRamTask = Task.Factory.StartNew(() =>
            {
                m_loger.Info("Call InitRamObjects function");
                bSuccessFlag = InitRamObjects();
            });

            tasks.Add(initRamTask);
            // The continuation starts only after the probe task has finished, so its read of
            // m_devMgmnt sees the new instance.
            var finalTask = Task.Factory.ContinueWhenAll(tasks.ToArray(), (result) =>
            {
                m_loger.Info("InitRamObjects Task is completed.");
                Win32RetrieveInformation(null, out allInfo);
                // When device management is missing or unsupported, DeviceInfo keeps its previous
                // value and nothing is mounted.
                if (allInfo == null)
                {
                    return;
                }

                // DeviceInfo is stored before the page check below, so it can be non-null even
                // when the ENE page is then refused for a count mismatch.
                DeviceInfo = (ICLedOverallDetail)allInfo.Clone();

                // Grid children may only be changed on the UI thread, so the mount is queued with
                // BeginInvoke rather than run in this pool-thread continuation.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    () =>
                    {
                        // Clearing first keeps at most one page in the grid when the init paths
                        // run more than once.
                        if (RootLayoutGrid.Children.Count > 0)
                        {
                            RootLayoutGrid.Children.Clear();
                        }

                        switch (allInfo.Vendor)
                        {
                            case ICLedDeviceVendors.AORUSAPPEreation:
                            case ICLedDeviceVendors.ENE:
                                // The ENE page needs one WMI slot entry per reported module. For
                                // example, DimmCount 2 with two slot rows mounts the page, while
                                // DimmCount 2 with four rows mounts nothing and only logs.
                                if (HardwareInfo.DimmCount == HardwareInfo.dramDimmInfos.Count)
                                {
                                    if (m_eneDramPanel == null)
                                    {
                                        m_eneDramPanel = new DramEnePanel(allInfo, HardwareInfo);
                                    }
                                    RootLayoutGrid.Children.Add(m_eneDramPanel);
                                    // UI_Event fires only for the asynchronous procedure and
                                    // carries the capability list the new page exposes.
                                    if (bAsyncProcedure == true)
                                    {
                                        if (UI_Event != null)
                                        {
                                            UI_Event(m_eneDramPanel.lstEventArgs);
                                        }
                                    }
                                }
                                else
                                {
                                    if (m_loger != null)
                                    {
                                        m_loger.Info("InitUserControlObject - dimmcount are different(ENE and WMI).");
                                    }
                                }
                                break;
                            default:
                                if (m_genericDramPanel == null)
                                {
                                    m_genericDramPanel = new DramGenericPanel();
                                }
                                RootLayoutGrid.Children.Add(m_genericDramPanel);
                                if (bAsyncProcedure == true)
                                {
                                    if (UI_Event != null)
                                    {
                                        UI_Event(m_genericDramPanel.lstEventArgs);
                                    }
                                }
                                break;
                        }

                    }));

            });
            // Blocks the calling thread until the continuation ends; the queued mount is not part
            // of that wait. When this runs on the UI thread, the mount happens only after control
            // returns to the dispatcher.
            finalTask.Wait();
            m_loger.Info("InitUserControlObjectEx is leave.");
        }

        /// <summary>
        /// Synchronous version of the queued mount above, for a detail that was already retrieved.
        /// It edits RootLayoutGrid, so it must run on the UI thread, and it applies the same
        /// module-count rule to the ENE page.
        /// </summary>
        private void InitUserControlObject(bool bAsyncProcedure, ICLedOverallDetail newLedOverallDetail)
        {
            if (RootLayoutGrid.Children.Count > 0)
            {
                RootLayoutGrid.Children.Clear();
            }

            switch (newLedOverallDetail.Vendor)
            {
                case ICLedDeviceVendors.AORUSAPPEreation:
                case ICLedDeviceVendors.ENE:
                    if (HardwareInfo.DimmCount == HardwareInfo.dramDimmInfos.Count)
                    {
                        if (m_eneDramPanel == null)
                        {
                            m_eneDramPanel = new DramEnePanel(newLedOverallDetail, HardwareInfo);
                        }
                        RootLayoutGrid.Children.Add(m_eneDramPanel);
                        if (bAsyncProcedure == true)
                        {
                            if (UI_Event != null)
                            {
                                UI_Event(m_eneDramPanel.lstEventArgs);
                            }
                        }
                    }
                    else
                    {
                        if (m_loger != null)
                        {
                            m_loger.Info("InitUserControlObject - dimmcount are different(ENE and WMI).");
                        }
                    }
                    break;
                default:
                    if (m_genericDramPanel == null)
                    {
                        m_genericDramPanel = new DramGenericPanel();
                    }
                    RootLayoutGrid.Children.Add(m_genericDramPanel);
                    if (bAsyncProcedure == true)
                    {
                        if (UI_Event != null)
                        {
                            UI_Event(m_genericDramPanel.lstEventArgs);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Probes with UleMemDeviceVendor.Corsair. On success it stores DeviceInfo, mounts the
        /// generic page and raises UI_Event. A failed probe or a null detail returns false without
        /// touching the grid, so the caller can try another family, but m_devMgmnt keeps the new
        /// instance.
        /// </summary>
        private bool InitUserControlObjectforCorsair()
        {
            bool bResult = false;
            ICLedOverallDetail destinationInfo = null;

            bResult = InitCorsairRamObjects();
            if (bResult == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InitUserControlObjectforCorsair is failed, try another RAM object initializer.");
                }
                return bResult;
            }
            Win32RetrieveInformation(null, out destinationInfo);
            if (destinationInfo == null)
            {
                bResult = false;
                return bResult;
            }
            DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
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
                UI_Event(m_genericDramPanel.lstEventArgs);
            }

            if (m_loger != null)
            {
                m_loger.Info("InitUserControlObjectforCorsair is true.");
            }
            bResult = true;

            return bResult;
        }

        /// <summary>
        /// Creates device management for UleMemDeviceVendor.Corsair and reports IsSupported. An
        /// exception during creation is logged and leaves the result false.
        /// </summary>
        private bool InitCorsairRamObjects()
        {
            bool bResult = false;
            UleMemDeviceVendor deviceVendor = UleMemDeviceVendor.Corsair;
            try
            {
                m_devMgmnt = PeripheralDeviceManagement.CreateInstance(deviceVendor, "");
                bResult = m_devMgmnt.IsSupported;
            }
            catch (System.Exception ex)
            {
                if (m_loger != null)
                {
                    m_loger.Info(ex);
                }
            }
            m_loger.Info("InitCorsairRamObjects IsSupported= " + m_devMgmnt.IsSupported.ToString());
            m_loger.Info("InitCorsairRamObjects Manufacture= " + m_devMgmnt.szManufacturer);
            return bResult;
        }

        /// <summary>
        /// Follows the same sequence as the Corsair helper but probes UleMemDeviceVendor.Kingston.
        /// InitUserControlForMisc tries it first when WMI reports that manufacturer.
        /// </summary>
        private bool InitUserControlObjectforKingstone()
        {
            bool bResult = false;

            ICLedOverallDetail destinationInfo = null;

            bResult = this.InitKingstonSolutionObjects();
            if (bResult == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InitUserControlObjectforKingstone is failed, try another RAM object initializer.");
                }
                return bResult;
            }
            Win32RetrieveInformation(null, out destinationInfo);
            if(destinationInfo == null)
            {
                bResult = false;
                return bResult;
            }

            DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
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
                UI_Event(m_genericDramPanel.lstEventArgs);
            }
            bResult = true;

            return bResult;
        }

        /// <summary>
        /// Unlike the Corsair probe, an exception from CreateInstance here is not caught and passes
        /// to the caller.
        /// </summary>
        private bool InitKingstonSolutionObjects()
        {
            bool bResult = false;
            UleMemDeviceVendor deviceVendor = UleMemDeviceVendor.Kingston;

            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(deviceVendor, "");
            bResult = m_devMgmnt.IsSupported;
            if (bResult == true)
            {
                m_loger.Info("InitKingstonSolutionObjects IsSupported= " + m_devMgmnt.IsSupported.ToString());
                m_loger.Info("InitKingstonSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }
            return bResult;
        }

        /// <summary>
        /// For DDR5 memory it first scans for controller addresses, then OLED ones, and stops
        /// before creating device management if both scans find none; other memory types skip the
        /// scan. After a supported probe it refuses ENE vendor values whose module count differs
        /// from the WMI slot count. Otherwise it stores DeviceInfo and mounts the ENE page.
        /// </summary>
        private bool InitUserControlObjectforEne()
        {
            bool bResult = false;
            ICLedOverallDetail destinationInfo = null;

            var physicalMemory = WmiPhysicalMemory.Instance;
            EneMemoryAssistant eneMA = EneMemoryAssistant.Instance;
            List<UInt16> slaveAddr_List = new List<UInt16>();
            if (physicalMemory.MemoryType == SMBIOSMemoryTypes.DDR5)
            {
                // Init must run before Find. The list is filled by reference, so its count after
                // each call shows whether any address answered.
                eneMA.Init();
                eneMA.Find(ref slaveAddr_List);

                if (slaveAddr_List.Count == 0)
                {
                    // The OLED scan runs only when the first scan found no address.
                    eneMA.Find_OLED(ref slaveAddr_List);
                    if (slaveAddr_List.Count == 0)
                        return bResult;
                }

            }

            bResult = InitEneSolutionObjects();
            if (bResult == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InitUserControlObjectforEne is failed, try another RAM object initializer.");
                }
                return bResult;
            }
            Win32RetrieveInformation(null, out destinationInfo);
            if (destinationInfo == null)
            {
                bResult = false;
                if (m_loger != null)
                {
                    m_loger.Info("InitUserControlObjectforEne -- allInfo is NULL.");
                }
                return bResult;
            }

            // The count rule is applied before DeviceInfo is stored, so a mismatch leaves
            // DeviceInfo as it was and lets the DDR5 caller move on to the next family.
            if (destinationInfo.Vendor == ICLedDeviceVendors.AORUSAPPEreation || destinationInfo.Vendor == ICLedDeviceVendors.ENE)
            {
                if (HardwareInfo.DimmCount != HardwareInfo.dramDimmInfos.Count)
                {
                    bResult = false;
                    if (m_loger != null)
                    {
                        m_loger.Info("InitUserControlObjectforEne -- The count number are different.");
                    }
                    return bResult;
                }
            }
            DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();

            if (m_loger != null)
            {
                m_loger.Info("InitUserControlObjectforEne SupportMode = " + DeviceInfo.SupportMode.ToString());
            }

            if (RootLayoutGrid.Children.Count > 0)
            {
                RootLayoutGrid.Children.Clear();
            }
            if(m_eneDramPanel == null)
            {
                m_eneDramPanel = new DramEnePanel(destinationInfo, HardwareInfo);
            }
            RootLayoutGrid.Children.Add(m_eneDramPanel);
            if(UI_Event != null)
            {
                UI_Event(m_eneDramPanel.lstEventArgs);
            }
            bResult = true;

            return bResult;
        }

        /// <summary>
        /// Creates device management for UleMemDeviceVendor.ENE. The instance stays in m_devMgmnt
        /// even when unsupported, until the next probe replaces it.
        /// </summary>
        private bool InitEneSolutionObjects()
        {
            bool bResult = false;
            UleMemDeviceVendor deviceVendor = UleMemDeviceVendor.ENE;

            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(deviceVendor, "");
            bResult = m_devMgmnt.IsSupported;
            if (bResult == true)
            {
                m_loger.Info("InitEneSolutionObjects IsSupported= " + m_devMgmnt.IsSupported.ToString());
                m_loger.Info("InitEneSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }
            return bResult;
        }
        /// <summary>
        /// Follows the same flow as the Kingston helper with UleMemDeviceVendor.Nuvoton.
        /// InitUserControlForMisc calls it for DDR5 after the ENE helper returns false.
        /// </summary>
        private bool InitUserControlObjectforNuvoton()
        {
            bool bResult = false;

            ICLedOverallDetail destinationInfo = null;

            bResult = this.InitNuvotonSolutionObjects();
            if (bResult == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InitNuvotonSolutionObjects is failed, try another RAM object initializer.");
                }
                return bResult;
            }
            Win32RetrieveInformation(null, out destinationInfo);
            if (destinationInfo == null)
            {
                bResult = false;
                return bResult;
            }

            DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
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
                UI_Event(m_genericDramPanel.lstEventArgs);
            }
            bResult = true;

            return bResult;
        }

        /// <summary>
        /// Creates device management for UleMemDeviceVendor.Nuvoton. It logs the manufacturer only
        /// when the instance reports support.
        /// </summary>
        private bool InitNuvotonSolutionObjects()
        {
            bool bResult = false;
            UleMemDeviceVendor deviceVendor = UleMemDeviceVendor.Nuvoton;

            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(deviceVendor, "");
            bResult = m_devMgmnt.IsSupported;
            if (bResult == true)
            {
                m_loger.Info("InitNuvotonSolutionObjects IsSupported= " + m_devMgmnt.IsSupported.ToString());
                m_loger.Info("InitNuvotonSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }
            return bResult;
        }

        /// <summary>
        /// Last DDR5 fallback in InitUserControlForMisc. On success it mounts the generic page and
        /// raises UI_Event, like the other generic helpers.
        /// </summary>
        private bool InitUserControlObjectforSonix()
        {
            bool bResult = false;

            ICLedOverallDetail destinationInfo = null;

            bResult = this.InitSonixSolutionObjects();
            if (bResult == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InitUserControlObjectforSonix is failed, try another RAM object initializer.");
                }
                return bResult;
            }
            Win32RetrieveInformation(null, out destinationInfo);
            if (destinationInfo == null)
            {
                bResult = false;
                return bResult;
            }

            DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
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
                UI_Event(m_genericDramPanel.lstEventArgs);
            }
            bResult = true;

            return bResult;
        }

        private bool InitSonixSolutionObjects()
        {
            bool bResult = false;
            UleMemDeviceVendor deviceVendor = UleMemDeviceVendor.Sonix;

            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(deviceVendor, "");
            bResult = m_devMgmnt.IsSupported;
            if (bResult == true)
            {
                m_loger.Info("InitSonixSolutionObjects IsSupported= " + m_devMgmnt.IsSupported.ToString());
                m_loger.Info("InitSonixSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }
            return bResult;
        }

        /// <summary>
        /// Same flow with UleMemDeviceVendor.Patriot: on success it stores DeviceInfo, mounts the
        /// generic page and raises UI_Event.
        /// </summary>
        private bool InitUserControlObjectforPatriot()
        {
            bool bResult = false;

            ICLedOverallDetail destinationInfo = null;

            bResult = this.InitPatriotSolutionObjects();
            if (bResult == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InitPatriotSolutionObjects is failed, try another RAM object initializer.");
                }
                return bResult;
            }
            Win32RetrieveInformation(null, out destinationInfo);
            if (destinationInfo == null)
            {
                bResult = false;
                return bResult;
            }

            DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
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
                UI_Event(m_genericDramPanel.lstEventArgs);
            }
            bResult = true;

            return bResult;
        }

        private bool InitPatriotSolutionObjects()
        {
            bool bResult = false;
            UleMemDeviceVendor deviceVendor = UleMemDeviceVendor.Patriot;

            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(deviceVendor, "");
            bResult = m_devMgmnt.IsSupported;
            if (bResult == true)
            {
                m_loger.Info("InitPatriotSolutionObjects IsSupported= " + m_devMgmnt.IsSupported.ToString());
                m_loger.Info("InitPatriotSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }
            return bResult;
        }

        /// <summary>
        /// Same flow with UleMemDeviceVendor.PatriotUH, mounting the generic page on success.
        /// </summary>
        private bool InitUserControlObjectforPatriotUH()
        {
            bool bResult = false;

            ICLedOverallDetail destinationInfo = null;

            bResult = this.InitPatriotUHSolutionObjects();
            if (bResult == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InitUserControlObjectforPatriotUH is failed, try another RAM object initializer.");
                }
                return bResult;
            }
            Win32RetrieveInformation(null, out destinationInfo);
            if (destinationInfo == null)
            {
                bResult = false;
                return bResult;
            }

            DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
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
                UI_Event(m_genericDramPanel.lstEventArgs);
            }
            bResult = true;

            return bResult;
        }

        private bool InitPatriotUHSolutionObjects()
        {
            bool bResult = false;
            UleMemDeviceVendor deviceVendor = UleMemDeviceVendor.PatriotUH;

            m_devMgmnt = PeripheralDeviceManagement.CreateInstance(deviceVendor, "");
            bResult = m_devMgmnt.IsSupported;
            if (bResult == true)
            {
                m_loger.Info("InitPatriotUHSolutionObjects IsSupported= " + m_devMgmnt.IsSupported.ToString());
                m_loger.Info("InitPatriotUHSolutionObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }
            return bResult;
        }

        #region private members

        /// <summary>
        /// Creates device management through the CreateInstance overload that takes no vendor
        /// value, and returns IsSupported. The Stopwatch measures how long the probe takes.
        /// </summary>
        private bool InitRamObjects()
        {
            List<UleRamModuleInformation> lstRamInfos = new List<UleRamModuleInformation>();
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            m_devMgmnt = PeripheralDeviceManagement.CreateInstance("");
            bool bResult = m_devMgmnt.IsSupported;
            m_loger.Info("InitRamObjects IsSupported= " + m_devMgmnt.IsSupported.ToString());
            if (bResult == true)
            {
                m_loger.Info("InitRamObjects Manufacture= " + m_devMgmnt.szManufacturer);
            }
            sw.Stop();
            string msg = string.Format("InitRamObjects is spent {0}ms", sw.ElapsedMilliseconds);

            return bResult;
        }

        /// <summary>
        /// Turns the current m_devMgmnt into a new ICLedOverallDetail. It returns null when there
        /// is no instance or it is unsupported. Otherwise it returns an object filled with vendor,
        /// device type, support mode and the LED entry list. Through RetrieveHwInfos it also
        /// updates HardwareInfo.
        /// </summary>
        private void Win32RetrieveInformation(ICLedInputArgs sourceArgs, out ICLedOverallDetail destinationInfo)
        {
            ICLedDeviceVendors vendor = ICLedDeviceVendors.Unknown;
            ICLedDeviceTypes type = ICLedDeviceTypes.ICLedUnknown;
            ICLightingSupportMode supportmode = ICLightingSupportMode.None;
            ICLedMemoryInfo memoryInfo = new ICLedMemoryInfo();

            destinationInfo = null;

            if (m_devMgmnt == null)
            {
                return;
            }

            if (m_devMgmnt.IsSupported == false)
            {
                return;
            }

            // The object is created before the vendor check, so an Unknown vendor still yields a
            // non-null result with none of the fields below assigned.
            destinationInfo = new ICLedOverallDetail();

            this.RetrieveHwInfos(ref vendor, ref type, ref supportmode, ref memoryInfo);

            if (vendor == ICLedDeviceVendors.Unknown)
            {
                return;
            }

            destinationInfo.Vendor = vendor;
            destinationInfo.DeviceType = type;
            destinationInfo.SupportMode = supportmode;

            // Copies the LED entries one by one into the detail's own list; for 2 modules of 8
            // LEDs that is 16 zero entries.
            foreach (int num in memoryInfo.LedCount)
            {
                destinationInfo.MemoryInfo.LedCount.Add(num);
            }


        }

        /// <summary>
        /// Reads the vendor from m_devMgmnt, sets the lighting modes that vendor supports, sizes
        /// the LED list, and fills the HardwareInfo counts, product type and slot list. The ref
        /// values change only when device management is present and supported.
        /// </summary>
        private void RetrieveHwInfos(ref ICLedDeviceVendors vendor, ref ICLedDeviceTypes type,
            ref ICLightingSupportMode supportmode, ref ICLedMemoryInfo memoryInfo)
        {
            int dimmCount = 0;
            int ledCount = 0;

            if (m_devMgmnt == null)
            {
                return;
            }
            if (m_devMgmnt.IsSupported == false)
            {
                return;
            }

            // Manufacturer is converted by numeric cast, so the library's manufacturer numbers and
            // ICLedDeviceVendors must share values.
            vendor = (ICLedDeviceVendors)(m_devMgmnt.Manufacturer);
            type = ICLedDeviceTypes.ICLedRam;
            if (m_loger != null)
            {
                m_loger.Info("RetrieveHwInfos vendor = " + vendor.ToString() + ", type = " + type.ToString());
            }

            // Support modes are flag sets. SPECTRUM, KINGSTON and NUVOTON get the LED-count modes,
            // AORUSAPPEreation gets the effect modes plus Test, and every other vendor, ENE
            // included, gets the effect modes without Test.
            if (vendor == ICLedDeviceVendors.SPECTRUM || vendor == ICLedDeviceVendors.KINGSTON || vendor == ICLedDeviceVendors.NUVOTON)
            {
                supportmode = (ICLightingSupportMode.set_1_LED
                | ICLightingSupportMode.set_3_LED
                | ICLightingSupportMode.set_6_LED
                | ICLightingSupportMode.set_12_LED
                | ICLightingSupportMode.set_12mix_LED);
            }

            else if (vendor == ICLedDeviceVendors.AORUSAPPEreation)
            {
                supportmode = (ICLightingSupportMode.Test
                | ICLightingSupportMode.DARK
                | ICLightingSupportMode.Flashing
                | ICLightingSupportMode.SpectrumCycle
                | ICLightingSupportMode.Rainbow
                | ICLightingSupportMode.Music);
            }

            else
            {
                supportmode = (ICLightingSupportMode.DARK
                | ICLightingSupportMode.Flashing
                | ICLightingSupportMode.SpectrumCycle
                | ICLightingSupportMode.Rainbow
                | ICLightingSupportMode.Music);
            }

            // The list starts with one entry, so a vendor outside the ENE values, or a failed
            // capability query, reports exactly one LED entry.
            memoryInfo.LedCount = new List<int>() { 0 };
            if (vendor == ICLedDeviceVendors.ENE || vendor == ICLedDeviceVendors.AORUSAPPEreation)
            {
                if (vendor == ICLedDeviceVendors.AORUSAPPEreation)
                {
                    HardwareInfo.ProductType = DramProductTypes.AorusEne;
                }
                else
                {
                    HardwareInfo.ProductType = DramProductTypes.Generic;
                }

                // A return of 0 means the query succeeded; any other value leaves the HardwareInfo
                // counts unchanged and the list at one entry. Example: dimmCount 2 and ledCount 8
                // give count 16, the loop runs 15 times, and the list ends with 16 zeros. A count
                // of 0 runs the loop zero times.
                uint ret = m_devMgmnt.MemENEGetLedCapability(ref dimmCount, ref ledCount);
                if (ret == 0)
                {
                    HardwareInfo.LedCount = ledCount;
                    HardwareInfo.DimmCount = dimmCount;
                    var count = dimmCount * ledCount;
                    for (int iIndex = 0; iIndex < (count - 1); iIndex++)
                    {
                        memoryInfo.LedCount.Add(0);
                    }
                }
            }
            else
            {
                // For other vendors LedCount becomes 1, the size of the one-entry list, and
                // DimmCount is not set here.
                HardwareInfo.LedCount = memoryInfo.LedCount.Count;
            }

            List<DramDimmInfo> lstDramDimmInfos = new List<DramDimmInfo>();
            // The CORSAIR vendor skips the WMI query, so its slot list stays empty. For other
            // vendors the query runs after DimmCount was set above, because ExecuteWmiGetDimmInfo
            // reads DimmCount to decide whether to generate rows.
            if (vendor != ICLedDeviceVendors.CORSAIR)
                ExecuteWmiGetDimmInfo(ref lstDramDimmInfos);

            // The init paths compare DimmCount with the size of this list when they decide whether
            // the ENE page may be mounted.
            HardwareInfo.dramDimmInfos = lstDramDimmInfos;

            m_loger.Info("RetrieveHwInfos LedCount = " + HardwareInfo.LedCount.ToString() + ", DimmCount =" + HardwareInfo.DimmCount.ToString());
            m_loger.Info("RetrieveHwInfos dramDimmInfos = " + lstDramDimmInfos.Count().ToString());
        }

        /// <summary>
        /// Replaces the list's contents with one entry per Win32_PhysicalMemory row that has a
        /// manufacturer or part number; a null list is ignored. Convert.ToString turns a missing
        /// property into an empty string. Any WMI failure is swallowed, leaving the rows added
        /// before it.
        /// </summary>
        public void ExecuteWmiGetSpdInfo(ref List<UleRamModuleInformation> pRamModuleInfos)
        {
            if (pRamModuleInfos == null)
            {
                return;
            }

            if (pRamModuleInfos.Count > 0)
            {
                pRamModuleInfos.Clear();
            }

            try
            {
                ManagementScope ms = new ManagementScope("root\\CIMV2");
                ObjectQuery qry = new ObjectQuery("SELECT * FROM Win32_PhysicalMemory");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(ms, qry);
                ManagementObjectCollection.ManagementObjectEnumerator ramEnumerator = searcher.Get().GetEnumerator();
                while (ramEnumerator.MoveNext() == true)
                {
                    ManagementObject obj = null;
                    UleRamModuleInformation ramInfo = new UleRamModuleInformation("", "");
                    obj = ramEnumerator.Current as ManagementObject;

                    ramInfo.Manufacture = Convert.ToString(obj["Manufacturer"]);
                    ramInfo.PartNumber = Convert.ToString(obj["PartNumber"]);

                    if (!String.IsNullOrEmpty(ramInfo.Manufacture) || !String.IsNullOrEmpty(ramInfo.PartNumber))
                    {
                        pRamModuleInfos.Add(ramInfo);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the list with slot rows from Win32_PhysicalMemory and returns true when the final
        /// list has entries. A row is kept when any of bank label, device locator, memory type or
        /// tag is non-empty. Errors are logged and return false, possibly with a partial list.
        /// </summary>
        public bool ExecuteWmiGetDimmInfo(ref List<DramDimmInfo> pRamDimmsInfos)
        {
            bool bResult = false;
            if (pRamDimmsInfos == null)
            {
                return bResult;
            }

            if (pRamDimmsInfos.Count > 0)
            {
                pRamDimmsInfos.Clear();
            }

            try
            {
                ManagementScope ms = new ManagementScope("root\\CIMV2");
                ObjectQuery qry = new ObjectQuery("SELECT * FROM Win32_PhysicalMemory");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(ms, qry);
                ManagementObjectCollection.ManagementObjectEnumerator ramEnumerator = searcher.Get().GetEnumerator();

                while (ramEnumerator.MoveNext() == true)
                {
                    ManagementObject obj = null;
                    DramDimmInfo ramDimmInfo = new DramDimmInfo();
                    obj = ramEnumerator.Current as ManagementObject;

                    ramDimmInfo.BankLabel = Convert.ToString(obj["BankLabel"]);
                    ramDimmInfo.DeviceLocator = Convert.ToString(obj["DeviceLocator"]);
                    ramDimmInfo.SMBIOSMemoryType = Convert.ToString(obj["SMBIOSMemoryType"]);
                    ramDimmInfo.Tag = Convert.ToString(obj["Tag"]);
                    if ((!String.IsNullOrEmpty(ramDimmInfo.BankLabel))
                        || (!String.IsNullOrEmpty(ramDimmInfo.DeviceLocator))
                        || (!String.IsNullOrEmpty(ramDimmInfo.SMBIOSMemoryType))
                        || (!String.IsNullOrEmpty(ramDimmInfo.Tag)))
                    {
                        pRamDimmsInfos.Add(ramDimmInfo);
                    }
                }
                ramEnumerator.Dispose();
                searcher.Dispose();

                if (HardwareInfo != null)
                {
                    // When HardwareInfo reports more modules than WMI rows, the WMI rows are
                    // discarded and DimmCount generated rows take their place. Example with
                    // DimmCount 4: t=0 gives BANK 0 and ChannelA-DIMM0, t=1 BANK 0 and
                    // ChannelA-DIMM1, t=2 BANK 1 and ChannelB-DIMM0, t=3 BANK 1 and
                    // ChannelB-DIMM1. A t of 4 or more stays on channel B.
                    if ((HardwareInfo.DimmCount - pRamDimmsInfos.Count) > 0)
                    {
                        pRamDimmsInfos.Clear();
                        for (int t = 0; t < HardwareInfo.DimmCount; t++)
                        {
                            DramDimmInfo ramDimmInfo = new DramDimmInfo();
                            string BankLabel = string.Format("BANK {0}", t / 2);
                            string DeviceLocator = string.Empty;
                            if (t/2 <= 0)
                            {
                                DeviceLocator = string.Format("Controller0-ChannelA-DIMM{0}", t % 2);
                            }
                            else
                            {
                                DeviceLocator = string.Format("Controller0-ChannelB-DIMM{0}", t % 2);
                            }
                            string SMBIOSMemoryType = "34";
                            // Tags count from 0, one per generated row, so the list size then
                            // equals DimmCount and the count rule in the init paths passes.
                            string Tag = string.Format("Physical Memory {0}", t);
                            ramDimmInfo.BankLabel = BankLabel;
                            ramDimmInfo.DeviceLocator = DeviceLocator;
                            ramDimmInfo.SMBIOSMemoryType = SMBIOSMemoryType;
                            ramDimmInfo.Tag = Tag;
                            pRamDimmsInfos.Add(ramDimmInfo);
                        }
                    }
                }

                if (pRamDimmsInfos.Count > 0)
                {
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                m_loger.Info("ExecuteWmiGetDimmInfo get exception = " + ex.Message);
            }


            return bResult;
        }

        /// <summary>
        /// Decides from WMI manufacturer and part-number data whether a module belongs to the
        /// Corsair family. An empty or null list gives false, and rows with both fields empty are
        /// skipped. A manufacturer containing corsair in any letter case returns true at once.
        /// Otherwise the first three characters of the trimmed, lowercased part number decide.
        /// </summary>
        private bool CheckCorsairRamMoudle(List<UleRamModuleInformation> lstRamInfos)
        {
            bool bResult = false;

            if (lstRamInfos == null || lstRamInfos.Count == 0)
            {
                return bResult;
            }

            foreach (var info in lstRamInfos)
            {
                if (String.IsNullOrEmpty(info.Manufacture) && String.IsNullOrEmpty(info.PartNumber))
                {
                    continue;
                }

                if (info.Manufacture.ToLower().Contains("corsair"))
                {
                    bResult = true;
                    break;
                }

                // Example: a part number of " CMTabc " becomes "cmtabc" and gives the prefix cmt,
                // which returns true.
                string prefix = info.PartNumber.ToLower().Trim().Substring(0, 3);

                // cmr sets the result to false but the loop continues, so a later module with a
                // matching prefix or manufacturer can still return true. Any other prefix leaves
                // the result as it was.
                if (prefix == "cmr")
                {
                    bResult = false;
                }
                else if (prefix == "cmw" || prefix == "cmt" || prefix == "cmh")
                {
                    bResult = true;
                    break;
                }


            }

            return bResult;
        }

        /// <summary>
        /// Starts a two-second DispatcherTimer whose tick stops it, so detection runs once on the
        /// UI thread after the control has been created.
        /// </summary>
        private void DelayInitProcedure()
        {
            System.Windows.Threading.DispatcherTimer timer = null;

            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = System.TimeSpan.FromSeconds(2);
            timer.Tick += (DelayInitProcedure_Tick);
            timer.Start();
        }

        /// <summary>
        /// Acts only when the CorsairDeviceControlService service is installed. It runs the Corsair
        /// helper, which already stores DeviceInfo and mounts the generic page. It then retrieves
        /// the detail again, clears and re-adds the same generic page, and raises UI_Event a second
        /// time. It returns false when the service is absent or the helper fails, so the caller can
        /// fall back.
        /// </summary>
        private bool InitUserControlForCorsairDCS()
        {
            bool bResult = false;
            ICLedOverallDetail destinationInfo = null;

            if (m_loger != null)
            {
                m_loger.Info("Executing InitUserControlForCorsairDCS.");
            }

            if (EngineServiceController.CheckInstall("CorsairDeviceControlService") == true)
            {
                bResult = this.InitUserControlObjectforCorsair();
                if (bResult == false)
                {
                    if (m_loger != null)
                    {
                        m_loger.Info("InitUserControlObjectforCorsairDCS is failed.");
                    }
                    return bResult;
                }

                Win32RetrieveInformation(null, out destinationInfo);
                if (destinationInfo == null)
                {
                    bResult = false;
                    return bResult;
                }

                DeviceInfo = (ICLedOverallDetail)destinationInfo.Clone();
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
                    UI_Event(m_genericDramPanel.lstEventArgs);
                }
                bResult = true;
            }
            else
            {
                if (m_loger != null)
                {
                    m_loger.Info("No CorsairDeviceControlService found.");
                }
            }

            return bResult;
        }

        /// <summary>
        /// Runs ExtSoftware\InstallCDCS.exe from the executing assembly's folder with quiet,
        /// no-restart install arguments and no window. It waits for the process to exit and logs
        /// its output and error text. It returns false when the path cannot be built or the file is
        /// missing, and true otherwise, whatever the exit code.
        /// </summary>
        private bool ExecuteInstallCDCS()
        {
            bool bResult = false;
            string szAssemblyPath = string.Empty;
            string szDirectoryPath = string.Empty;


            if (m_loger != null)
            {
                m_loger.Info("Executing ExecuteInstallCDCS.");
            }

            szAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(szAssemblyPath) == true)
            {
                return bResult;
            }

            szDirectoryPath = System.IO.Path.GetDirectoryName(szAssemblyPath);
            if (string.IsNullOrEmpty(szDirectoryPath) == true)
            {
                return bResult;
            }

            string installPath = System.IO.Path.Combine(szDirectoryPath, "ExtSoftware", "InstallCDCS.exe");
            if (System.IO.File.Exists(installPath) == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("InstallCDCS.exe not found.");
                }

                return bResult;
            }

            try
            {
                using (Process process = Process.Start(new ProcessStartInfo
                {
                    FileName = installPath,
                    Arguments = "/install /quiet /norestart",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true, // 重新導向標準輸出
                    RedirectStandardError = true   // 重新導向標準錯誤
                }))
                {
                    if (process != null)
                    {
                        // Output and error text are read after the process has exited, so each log
                        // line holds the complete text.
                        process.WaitForExit();
                        int exitCode = process.ExitCode;
                        string result = process.StandardOutput.ReadToEnd();
                        string error = process.StandardError.ReadToEnd();
                        m_loger.Info("InstallCDCS.exe output:" + result);
                        m_loger.Info("InstallCDCS.exe error:" + error);
                    }
                }
            }
            catch
            {
                // Any exception from starting or waiting on the installer ends the whole
                // application with the current exit code.
                Environment.Exit(Environment.ExitCode);
            }

            bResult = true;
            return bResult;
        }

        /// <summary>
        /// Starts BlockSleep.exe from the assembly's folder without a window and without waiting
        /// for it; the Process object is not kept. A failure to start ends the whole application.
        /// </summary>
        private void RunBlockSleep()
        {
            string szAssemblyPath = string.Empty;
            string szDirectoryPath = string.Empty;


            szAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(szAssemblyPath) == true)
            {
                return;
            }

            szDirectoryPath = System.IO.Path.GetDirectoryName(szAssemblyPath);
            if (string.IsNullOrEmpty(szDirectoryPath) == true)
            {
                return;
            }

            string blockSleepPath = System.IO.Path.Combine(szDirectoryPath, "BlockSleep.exe");

            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo
                {
                    FileName = blockSleepPath,
                    Arguments = "",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true, // 重新導向標準輸出
                    RedirectStandardError = true   // 重新導向標準錯誤
                };
                Process.Start(processStartInfo);
            }
            catch
            {
                Environment.Exit(Environment.ExitCode);
            }
        }

        /// <summary>
        /// Fallback chain for memory the Corsair path did not take. If WMI reports the Kingston
        /// manufacturer, the Kingston helper runs. Otherwise DDR4 runs the generic probe through
        /// InitUserControlObject and counts as success when DeviceInfo got set. Any other memory
        /// type tries the ENE helper, and for DDR5 then the Nuvoton and Sonix helpers. It has no
        /// await, so the chain runs synchronously and returns an already completed task.
        /// </summary>
        private async Task<bool> InitUserControlForMisc()
        {
            bool bResult = false;
            var physicalMemory = WmiPhysicalMemory.Instance;

            if (m_loger != null)
            {
                m_loger.Info("Executing InitUserControlForMisc.");
            }

            if (physicalMemory.IsManufacture(WmiPhysicalMemoryVendors.Kingston) == true)
            {
                bResult = this.InitUserControlObjectforKingstone();
            }
            else
            {
                if (physicalMemory.MemoryType == SMBIOSMemoryTypes.DDR4)
                {
                    m_loger.Info("RGB DDR 4 check process.");

                    // When this returns, the continuation has already set DeviceInfo if the probe
                    // found a supported device, although the page mount is still waiting in the
                    // dispatcher queue.
                    this.InitUserControlObject(true, true);
                    if (DeviceInfo != null)
                    {
                        bResult = true;
                    }

                    return bResult;
                }



                m_loger.Info("RGB DDR 5 check process.");

                bResult = this.InitUserControlObjectforEne();
                // Nuvoton and Sonix are tried only for DDR5. Other memory types that are not DDR4
                // stop after the ENE attempt.
                if(bResult == false && physicalMemory.MemoryType == SMBIOSMemoryTypes.DDR5)
                {
                    bResult = this.InitUserControlObjectforNuvoton();
                    if (bResult == false)
                    {
                        bResult = this.InitUserControlObjectforSonix();
                    }
                }

            }

            if (bResult == false)
            {
                if (m_loger != null)
                {
                    m_loger.Info("No support RGB DRR.");
                } 
            }

            return bResult;
        }

        /// <summary>
        /// Stops its timer so detection runs once. If any of the three service names is installed,
        /// the CorsairDeviceControlService path is tried first and the misc chain runs only if it
        /// fails; otherwise the misc chain runs directly. For example, with only iCUE installed,
        /// InitUserControlForCorsairDCS finds no CorsairDeviceControlService, returns false, and
        /// the misc chain runs.
        /// </summary>
        private void DelayInitProcedure_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = null;

            dispatcherTimer = sender as DispatcherTimer;
            if (dispatcherTimer == null)
            {
                return;
            }

            dispatcherTimer.Stop();

            if (m_loger != null)
            {
                m_loger.Info("Executing DelayInitProcedure_Tick.");
            }

            // Check iCUE is installed but no handled
            if (EngineServiceController.CheckInstall("CorsairService")
                || EngineServiceController.CheckInstall("CorsairDeviceControlService")
                || EngineServiceController.CheckInstall("iCUE")) { 
                if (m_loger != null)
                {
                    m_loger.Info("Executing AsyncInitCorsairProcedure.");
                }

                if (InitUserControlForCorsairDCS() == false)
                {
                    InitUserControlForMisc();
                    return;
                }
                return;
            }

            InitUserControlForMisc();
        }

        /// <summary>
        /// Makes the same choice as DelayInitProcedure_Tick but runs it immediately on the caller's
        /// thread. The constructor selects it when m_bIsWebUIFlag is true.
        /// </summary>
        private void NoDelayInitProcedure()
        {
            if (m_loger != null)
            {
                m_loger.Info("Executing NoDelayInitProcedure.");
            }

            if (EngineServiceController.CheckInstall("CorsairService")
               || EngineServiceController.CheckInstall("CorsairDeviceControlService")
               || EngineServiceController.CheckInstall("iCUE"))
            {
                if (m_loger != null)
                {
                    m_loger.Info("Executing AsyncInitCorsairProcedure.");
                }

                if (InitUserControlForCorsairDCS() == false)
                {
                    InitUserControlForMisc();
                    return;
                }
                return;
            }

            InitUserControlForMisc();

        }


        /// <summary>
        /// Runs the Corsair service status check on a BackgroundWorker and continues in
        /// CorsairServiceStatus_RunWorkerCompleted, which expects the worker's result to be a bool.
        /// </summary>
        private void EX_AsyncInitCorsairProcedure()
        {
            CorsairServiceStatusBackgroundWorker worker = new CorsairServiceStatusBackgroundWorker();
            worker.RunWorkerCompleted += this.CorsairServiceStatus_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }


        /// <summary>
        /// Runs when the worker finishes. A cancelled run does nothing and an error is logged. A
        /// true result tries the Corsair helper and falls back to the misc chain; a false result
        /// only logs a warning. A non-bool result throws in the cast and is logged by the catch.
        /// When the worker was started on the UI thread, this handler runs there too, which the
        /// grid edits in the helpers need.
        /// </summary>
        private async void CorsairServiceStatus_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CorsairServiceStatusBackgroundWorker worker = null;

            worker = sender as CorsairServiceStatusBackgroundWorker;
            if (worker == null)
            {
                return;
            }

            if (e.Cancelled != true)
            {
                if (e.Error != null)
                {
                    if (m_loger != null)
                    {
                        m_loger.Error(e.Error, "Error occurred in CorsairServiceStatusBackgroundWorker function.");
                    }
                }
                else
                {
                    try
                    {
                        if ((bool)e.Result)
                        {
                            m_loger.Info("Initial Corsair DDR UserControl");
                            bool corsairSucc = InitUserControlObjectforCorsair();
                            if (corsairSucc == false)
                            {
                                var succ = await InitUserControlForMisc();
                                if (succ == false)
                                {
                                    if (m_loger != null)
                                    {
                                        m_loger.Warn("DDR is not supported.");
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (m_loger != null)
                            {
                                m_loger.Warn("Unknown error occurrred in iCue Service or APP.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (m_loger != null)
                        {
                            m_loger.Error(ex, "Error occurred in CorsairServiceStatusBackgroundWorker function.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when CorsairService is not installed. Otherwise it blocks the calling
        /// thread, re-reading the status every 100 ms until it reads Running, then returns true.
        /// </summary>
        private bool CheckCorsairService()
        {
            bool bResult = false;
            EngineServiceController sc = null;

            sc = new EngineServiceController("CorsairService");
            if (sc.IsInstall() == false)
            {
                return bResult;
            }
            while (sc.Status != ServiceControllerStatus.Running)
            {
                Thread.Sleep(100);
            }
            m_loger.Info("CorsairService Status is {0}", sc.Status);
            bResult = true;

            return bResult;
        }

        #endregion

        #region writelog methods

        /// <summary>
        /// Fetches a class logger through InternalLogManager into the out parameter.
        /// </summary>
        private void InitLogObjects(out Logger pCurrentClassLogger)
        {
            pCurrentClassLogger = InternalLogManager.Instance.GetCurrentClassLogger();
        }

        [Obsolete("Method is obsolete :( please use NLog.Loger")]
        private void WriteLog(NLog.LogLevel logLevelSelection, string logMessage)
        {
            this.WriteLog(logLevelSelection, null, logMessage);
        }

        [Obsolete("Method is obsolete :( please use NLog.Loger")]
        private void WriteLog(Exception logException, string logMessage)
        {
            // This overload always logs at Error level with the given exception.
            this.WriteLog(NLog.LogLevel.Error, logException, logMessage);
        }

        /// <summary>
        /// Sends a message to the logger method for the given level and passes the exception when
        /// one is given. Nothing is written when NLog's global threshold is Off, and levels outside
        /// the six named ones are ignored. A null m_loger is first replaced by NLog's own class
        /// logger.
        /// </summary>
        [Obsolete("Method is obsolete :( please use NLog.Loger")]
        private void WriteLog(NLog.LogLevel logLevelSelection, Exception logException, string logMessage)
        {
            if (NLog.LogManager.GlobalThreshold == NLog.LogLevel.Off)
            {
                return;
            }

            if (m_loger == null)
            {
                m_loger = NLog.LogManager.GetCurrentClassLogger();
            }

            if (logLevelSelection == NLog.LogLevel.Trace)
            {
                if (logException != null)
                {
                    m_loger.Trace(logException, logMessage);
                }
                else
                {
                    m_loger.Trace(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Debug)
            {
                if (logException != null)
                {
                    m_loger.Debug(logException, logMessage);
                }
                else
                {
                    m_loger.Debug(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Info)
            {
                if (logException != null)
                {
                    m_loger.Info(logException, logMessage);
                }
                else
                {
                    m_loger.Info(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Warn)
            {
                if (logException != null)
                {
                    m_loger.Warn(logException, logMessage);
                }
                else
                {
                    m_loger.Warn(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Error)
            {
                if (logException != null)
                {
                    m_loger.Error(logException, logMessage);
                }
                else
                {
                    m_loger.Error(logMessage);
                }
            }
            else if (logLevelSelection == NLog.LogLevel.Fatal)
            {
                if (logException != null)
                {
                    m_loger.Fatal(logException, logMessage);
                }
                else
                {
                    m_loger.Fatal(logMessage);
                }
            }
        }

        #endregion

        #endregion

    }
}
