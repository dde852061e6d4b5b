/*
 * Runs the solid-state-drive control page. The host calls SyncUI, SyncWebUI and UICulture, and the
 * panel answers by scanning drives in the background, filling the menu bar, summary, status,
 * S.M.A.R.T. and secure-erase child controls, and raising UI_Event with firmware update lists and
 * progress. Selecting a drive reads its S.M.A.R.T. data at once and starts a 5-second
 * DispatcherTimer that keeps refreshing that drive; scans and erases stop the timer and later
 * restart it. Firmware updates are found by matching controller vendor and current revision
 * against a downloaded table, and a download-then-write chain walks UpdateItems through
 * UpdateItemIndex one item at a time. Service queries are answered as JSON built by
 * RetrieveDiskInfo or RetrieveDiskHealth, either returned from SyncWebUI or sent to a named pipe
 * by DispatchReceivedCommandAsync.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using GBT_Comm_Fun;
using Gigabyte.IC.Data.Storage;
using Gigabyte.IC.Storage;
using MB.CPNT;
using MB.CPNT.Internal.Languages;
using MB.CPNT.Internal.Storage.BackgroundWorkers;
using MB.CPNT.Internal.Utilities;

namespace MB.CPNT.Internal.Storage
{
	/// <summary>
	/// StorageGroupPanel.xaml 的互動邏輯
	/// </summary>
	public partial class StorageGroupPanel : UserControl, IGBT_Usercontrol_Interface, IDisposable
	{
        /// <summary>
        /// Identifies the <see cref="LocaleName"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LocaleNameProperty =
			DependencyProperty.Register(nameof(LocaleName),
										typeof(string),
										typeof(StorageGroupPanel),
										new PropertyMetadata("en-US"));

        /// <summary>
        /// The default list in this metadata is one object, shared by every StorageGroupPanel that
        /// never assigns its own value; the constructor gives each panel a list of its own.
        /// </summary>
        public static readonly DependencyProperty lstEventArgsProperty =
            DependencyProperty.Register(nameof(lstEventArgs),
                                        typeof(List<Device_Capability_Desp>),
                                        typeof(StorageGroupPanel),
                                        new PropertyMetadata(new List<Device_Capability_Desp>() { }));

		/// <summary>
		/// Created on the first SetUICulture call and reused afterwards to map a culture name to a
		/// UI name and a language file.
		/// </summary>
		private CulturesHelper m_culturesHelper = null;
		/// <summary>
		/// Stays null until StartHardwareMonitorTimer first runs, so every StopHardwareMonitorTimer
		/// call before that does nothing. Once created, it keeps its Tick handler and is only
		/// stopped and restarted.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer m_hardwareMonitorTimer = null;
		/// <summary>
		/// Created on the first firmware write and reused, so its completion and progress handlers
		/// are attached only once.
		/// </summary>
		private StorageWriteFirmwareBackgroundWorkerEx m_writeFirmwareBackgroundWorker = null;
		/// <summary>
		/// Non-null exactly while a busy window is open; ShowBusyIndicator and CloseBusyIndicator
		/// use it to avoid opening a second window or closing twice.
		/// </summary>
		private InternalBusyIndicator m_busyIndicator = null;
		/// <summary>
		/// Shared lock for SyncUI and SyncWebUI, so two host calls never run their parsing and
		/// dispatch steps at the same time.
		/// </summary>
		private object m_syncUILocker = null;
		private NLog.Logger m_loger = null;
		/// <summary>
		/// Position in UpdateItems of the item now downloading or being written; -1 means no chain
		/// is running. report_event and the download timer read it, and
		/// DelayStartDownLoadFileInBackground advances it.
		/// </summary>
		public int UpdateItemIndex { get; private set; }
		/// <summary>
		/// Queue of firmware items the download/write chain works through; it is cleared when the
		/// chain runs past its last item.
		/// </summary>
		public List<UpdateItemInfo> UpdateItems { get; private set; }
		public bool IsDisposed { get; protected set; }
		public InternalEvaluateRules CheckItem { get; protected set; }
		/// <summary>
		/// Counts SyncUI calls for Cap_SsdTool, so only the first such call can start the initial
		/// drive scan.
		/// </summary>
		public StorageIGBTTrackInfo TrackInfo { get; protected set; }
		/// <summary>
		/// Set once in the constructor. When true, no Loaded/Unloaded handlers are attached and
		/// SyncUI sends every Cap_SsdTool request straight to DispatchReceivedCommandAsync.
		/// </summary>
		public bool IsGiMATEServiceInstalled { get; protected set; }

		public event GBT_Capability_Event_delegate device_Plug_Event;

		/// <summary>
		/// Raised through OnUIEvent with update lists built by ConvertListPassthrough and with
		/// per-item progress built by report_event.
		/// </summary>
		public event GBT_Comm_Fun.GBT_Capability_Event_delegate UI_Event;
		
		/// <summary>
		/// Gets the sender.
		/// </summary>
		public List<Device_Capability_Desp> lstEventArgs
        {
            // Returns the dependency-property value: the panel's own list, set in the constructor.
            get { return (List<Device_Capability_Desp>)GetValue(lstEventArgsProperty); }
            set { SetValue(lstEventArgsProperty, value); }
        }

        /// <summary>
        /// SetUICulture reads and writes this auto-property directly, not through GetValue or
        /// SetValue of LocaleNameProperty. Its starting value decides whether the first culture
        /// change loads a file.
        /// </summary>
        public string LocaleName { get; set; } = "en-US";
		/// <summary>
		/// 初始化一個StorageGroupPanel類別的新執行個體。
		/// </summary>
		public StorageGroupPanel()
		{
			InitializeComponent();
            List <GBT_Comm_Fun.Device_Capability_Desp > lstSource = null;

            // In the designer the constructor stops right after InitializeComponent, so the lock,
            // the logger and the update lists stay null there.
            if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

            m_culturesHelper = null;
			m_hardwareMonitorTimer = null;
			m_writeFirmwareBackgroundWorker = null;
			m_busyIndicator = null;
			// Created before any host call can arrive, because SyncUI and SyncWebUI lock on it
			// without a null check.
			m_syncUILocker = new object();
			// -1 marks the firmware chain as idle; DelayStartDownLoadFileInBackground moves it to
			// 0 when a chain starts.
			UpdateItemIndex = -1;
			UpdateItems = new List<UpdateItemInfo>();
			IsDisposed = false;
			CheckItem = InternalEvaluateRules.None;
			TrackInfo = new StorageIGBTTrackInfo();
			this.IsEnabled = true;

			// Each panel gets a list of its own, so GenerateStorage fills none of another panel's.
			this.lstEventArgs = new List<Device_Capability_Desp>();
			if (this.lstEventArgs.Count > 0)
			{
				this.lstEventArgs.Clear();
			}

			IsGiMATEServiceInstalled = false;
			// The answer is read once here; the panel does not re-check it later, even if the
			// service is installed or removed while the panel is alive.
			IsGiMATEServiceInstalled = GbtNotebookAssistant.IsGiMATEServiceInstalled();

			m_loger = null;
			// SyncUI, the scan handlers and the monitor timer call this logger without a null
			// check, so it has to be set before the host can call in.
			m_loger = InternalLogManager.Instance.GetCurrentClassLogger();
			m_loger.Info("StorageGroupPanel is creating.");

			if (CheckItem.HasFlag(InternalEvaluateRules.HideIfLegacyAppExist))
			{
				// The legacy SSD Toolbox app has been installed, so don't run any business logic to retrieve disk drive info and status.
				if (AppInspect.Instance.IsInstall(AppFunctions.SSDToolBox))
				{
					return;
				}
			}

			// 檢查系統是否具有可進行SSD功能所需要的硬體設備
			if (ICDiskDriveDetector.IsDiskDriveExist(false))
			{
				m_loger.Debug("SSD device is found.");
                // Passes the dependency-property list by ref so GenerateStorage can fill it with
                // capability entries while the drive detector reports drives.
                lstSource = this.lstEventArgs;
                UserControlConverter.GenerateStorage(ref lstSource);

                // The monitor timer is still null when this constructor runs, so this call has no
                // effect yet.
                StopHardwareMonitorTimer();
			}

			if (IsGiMATEServiceInstalled == false)
			{
				//
				// 註冊Loaded與Unloaded事件，於頁面載入時再啟動硬體監控，當頁面載出時停止硬體監控。
				//
				m_loger.Info("GiMATE Service is not installed, so register Load/Unload event handlers.");
				// Loaded restarts polling only when a drive is already selected, and Unloaded
				// always stops it, so a page that is out of view does no S.M.A.R.T. reads.
				this.Loaded += StorageGroupPanel_Loaded;
				this.Unloaded += StorageGroupPanel_Unloaded;
			}
			else
			{
				m_loger.Info("GiMATE Service is installed, so ignore Load/Unload event handlers.");
			}
		}
		public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
		{

		}
		/// <summary>
		/// 同步UI
		/// </summary>
		/// <param name="DevInfo">裝置資訊. 
		/// </param>
		/// <example>
		/// 可參考Template_user_control。
		/// </example>
		public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
		{
			// Handles host notifications by FunctionPage. Cap_Update queries rebuild the firmware
			// list on the UI thread; the first Cap_SsdTool call may start the delayed drive scan,
			// and later ones become service commands; Get_All_Support always becomes a service
			// command. Every other page is only logged.
			CultureInfo usCulture = new CultureInfo("en-US");
			string capUpdateValue = string.Empty;
			bool isEqualQuery = false;
			bool isEqualQueryOffline = false;
			string dbgTxt = string.Empty;

			// Only the branch choice and the scheduling happen under the lock; the dispatched
			// actions and background tasks run after it is released.
			lock (m_syncUILocker)
			{
				dbgTxt = "Lock in IGBT_Usercontrol_Interface.SyncUI";
				m_loger.Debug(dbgTxt);

				switch (DevInfo.FunctionPage)
				{
					case Capability_Keys.Cap_Update:
					{
						// The caller must supply a Cap_Update key, because the dictionary indexer
						// throws when the key is absent, and the exception leaves SyncUI.
						capUpdateValue = DevInfo.Ext_Desp["Cap_Update"];
						// Case-sensitive comparison: "Query" and "Query_Offline" start a rebuild,
						// "Update_List" starts the update of the items it lists, and "query" or
						// any other value is ignored.
						isEqualQuery = String.Compare(capUpdateValue, "Query", false, usCulture) == 0;
						isEqualQueryOffline = String.Compare(capUpdateValue, "Query_Offline", false, usCulture) == 0;

						if (isEqualQuery || isEqualQueryOffline)
						{
							dbgTxt = string.Format("SyncUI > Cap_Update > Query.(FunctionPage = {0})", DevInfo.FunctionPage.ToString());
							m_loger.Debug(dbgTxt);

							// The drive query and the firmware-table download run on a pool thread
							// (AsyncSendUpdatesList), so the UI thread is not held while they run.
							Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => {
								_ = AsyncSendUpdatesList();
							}));
						}
						else if (String.Compare(capUpdateValue, "Update_List", false, usCulture) == 0)
						{
							// The host hands back the items it picked, in the JSON form the panel
							// sent them; they become the queue of the download-then-write chain,
							// which starts from the idle index -1 so that its first item is index 0.
							ToUpdateItemInfo(DevInfo.Ext_Desp["Update_List"], out List<UpdateItemInfo> pickedItems);

							Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => {
								UpdateItems = pickedItems ?? new List<UpdateItemInfo>();
								UpdateItemIndex = -1;
								DelayStartDownLoadFileInBackground(TimeSpan.FromSeconds(2));
							}));
						}
						else
						{
							// ignore
						}

						break;
					}
					case Capability_Keys.Cap_SsdTool:
					{
						m_loger.Info(string.Format(
							"SyncUI > Cap_SsdTool received. IsGiMATEServiceInstalled={0}, SyncUI4Cap_SsdTool={1}, Ext_Desp keys=[{2}]",
							IsGiMATEServiceInstalled, TrackInfo.SyncUI4Cap_SsdTool,
							string.Join(", ", DevInfo.Ext_Desp.Keys)));
						// When the flag is false, the first call may scan and later calls become
						// commands; when it is true, every call is a command.
						if (!IsGiMATEServiceInstalled)
						{
							// 允許SyncUI函式觸發兩次，這是因為MB.CPNT.Internal.Console元件裡面的IGBT_Pane_Interface.DevInfo_Changed()函式
							// 會以兩種不同的方式被呼叫。第一次觸發是為了讓UI知道有應用程式被擺進來了(device plug-in)，而第二次觸發是為了讓UI
							// 提供一個機制讓plug-in用戶端程式來進行UI控制，使得兩者彙整起來的UI具有進出平衡的互動效果。
							if (TrackInfo.SyncUI4Cap_SsdTool == 0)
							{
								// The counter is increased inside the dispatched action, not here,
								// so it changes only when the UI thread actually runs the action.
								Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => {
									TrackInfo.IncreaseSyncUI4Cap_SsdTool();

									// 放在Binding上的資料控制項都為NULL表示還沒有搜索到裝置，此方法只會執行一次
									if (this.UcStorageMenuBar.IsEnabled)
									{
										// An empty menu bar or an empty S.M.A.R.T. list means no
										// scan has filled the panel yet. In that case the panel is
										// disabled, and the scan starts 200 ms later.
										if (this.UcStorageMenuBar.Items.Count == 0 || this.UcStorageSmartPanel.Items.Count == 0)
										{
											dbgTxt = string.Format("Search SSD device in the StorageGroupPanel.SyncUI function.(FunctionPage = {0})",
																	DevInfo.FunctionPage.ToString());
											m_loger.Debug(dbgTxt);

											// Disabled until
											// StorageScanBackgroundWorker_RunWorkerCompleted
											// enables it again after a successful scan.
											this.IsEnabled = false;
											StartDelayInitObjsDispatcherTimer();
										}
										else
										{
											dbgTxt = string.Format("Ignore, because it has been initialized.(FunctionPage = {0})",
																	DevInfo.FunctionPage.ToString());
											m_loger.Debug(dbgTxt);
										}
									}
									else
									{
										dbgTxt = string.Format("Ignore, because StorageGroupPanel UserControl is disable.(FunctionPage = {0})",
																DevInfo.FunctionPage.ToString());
										m_loger.Debug(dbgTxt);
									}
								}));
							}
							else
							{
								// The command runs on the thread pool so SyncUI returns at once.
								// The continuation only logs a faulted task; nothing is reported
								// back to the caller.
								Task.Run(async () => await DispatchReceivedCommandAsync(DevInfo))
								    .ContinueWith(t => { if (t.IsFaulted) m_loger.Error(t.Exception, "Error in DispatchReceivedCommandAsync"); });
							}
						}
						else
						{
							// GiMATE is installed: only dispatch the data command to the background task.
							m_loger.Info("SyncUI > Cap_SsdTool: GiMATE is installed, dispatching data command only. Ext_Desp keys=[" + string.Join(", ", DevInfo.Ext_Desp.Keys) + "]");
							Task.Run(async () => await DispatchReceivedCommandAsync(DevInfo))
							    .ContinueWith(t => { if (t.IsFaulted) m_loger.Error(t.Exception, "Error in DispatchReceivedCommandAsync (GiMATE mode)"); });
						}
						break;
					}
					case Capability_Keys.Get_All_Support:
					{
						dbgTxt = string.Format("{0} is received in the StorageGroupPanel.SyncUI function. Ext_Desp keys=[{1}]",
												DevInfo.FunctionPage.ToString(), string.Join(", ", DevInfo.Ext_Desp.Keys));
						m_loger.Debug(dbgTxt);

						// Get_All_Support is always handed to the background command, without the
						// one-time scan check that Cap_SsdTool uses.
						Task.Run(async () => await DispatchReceivedCommandAsync(DevInfo))
						    .ContinueWith(t => { if (t.IsFaulted) m_loger.Error(t.Exception, "Error in DispatchReceivedCommandAsync"); });
						break;
					}
					default:
					{
						dbgTxt = string.Format("Ignore, because {0} is not supported in the StorageGroupPanel.SyncUI function.",
												DevInfo.FunctionPage.ToString());
						m_loger.Debug(dbgTxt);
						break;
					}
				}
			}
		}
		public void SyncRGB(uint uiColor)
		{

		}

		public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
		{
			bool result = false;

			devInfo = null;

			return result;
		}
		public void UICulture(String CurrentUICulture)
		{
			SetUICulture(CurrentUICulture);

			// Moving Endurance one step away and back assigns two new values in a row, so anything
			// that reacts to Endurance changes runs again after the language switch. Values of 100
			// or more step down first; lower values step up first.
			if (UcStorageStatusPanel.Endurance >= 100f)
			{
				UcStorageStatusPanel.Endurance -= 1f;
				UcStorageStatusPanel.Endurance += 1f;
			}
			else
			{
				UcStorageStatusPanel.Endurance += 1f;
				UcStorageStatusPanel.Endurance -= 1f;
			}
		}
		public void Message_handler(int message, IntPtr wParam, IntPtr lParam)
		{

		}
		public Page Get_Setting_Page()
		{
			return null;
		}
		/// <summary>
		/// Answers a JSON request string with a JSON list string, on every path. Bad input, an
		/// unsupported page and any exception each produce a one-entry list carrying Error_Message
		/// instead of a result.
		/// </summary>
		public string SyncWebUI(string UI_Ini_Device_Args_string)
		{
			UI_Ini_Device_Args_Class args = null;
			string newDeviceCapabilityDescriptionAsString = string.Empty;
			string wpfClassValue = null;
			List<Device_Capability_Desp> newDeviceCapabilityDescriptions = new List<Device_Capability_Desp>();
			string dbgTxt = string.Empty;

			// Uses the same lock as SyncUI, so a web request and a host notification never
			// interleave their processing.
			lock (m_syncUILocker)
			{
				dbgTxt = "Lock in SyncWebUI";
				if (m_loger != null)
				{
					m_loger.Debug(dbgTxt);
				}

				try
				{
					// Validate input parameter
					if (string.IsNullOrEmpty(UI_Ini_Device_Args_string) || string.IsNullOrWhiteSpace(UI_Ini_Device_Args_string))
					{
						// Both null and blank strings end here, because IsNullOrWhiteSpace is also
						// true for empty.
						dbgTxt = "UI_Ini_Device_Args_string is null or empty.";
						if (m_loger != null)
						{
							m_loger.Error(dbgTxt);
						}

						newDeviceCapabilityDescriptions = CreateErrorResponseList("Invalid input parameter");
						return ConvertToJsonString(ref newDeviceCapabilityDescriptions);
					}

					// Deserialize UI_Ini_Device_Args
					args = Json_Fun.From_Json_String(UI_Ini_Device_Args_string, typeof(UI_Ini_Device_Args_Class)) as UI_Ini_Device_Args_Class;

					// A string that parses to some other type also ends here, because the "as"
					// cast turns it into null.
					if (args == null)
					{
						dbgTxt = "Failed to deserialize UI_Ini_Device_Args_string.";
						if (m_loger != null)
						{
							m_loger.Error(dbgTxt);
						}

						newDeviceCapabilityDescriptions = CreateErrorResponseList("Failed to parse input JSON");
						return ConvertToJsonString(ref newDeviceCapabilityDescriptions);
					}

					// Validate FunctionPage
					if (args.FunctionPage != Capability_Keys.Cap_LED && args.FunctionPage != Capability_Keys.Get_All_Support && args.FunctionPage != Capability_Keys.Cap_SsdTool)
					{
						// Cap_LED passes this check, but the switch below has no case for it, so
						// it falls into the default branch and gets an "Unhandled FunctionPage"
						// error.
						dbgTxt = string.Format("Unsupported FunctionPage: {0}", args.FunctionPage);
						if (m_loger != null)
						{
							m_loger.Error(dbgTxt);
						}

						newDeviceCapabilityDescriptions = CreateErrorResponseList(string.Format("Unsupported FunctionPage: {0}", args.FunctionPage));
						return ConvertToJsonString(ref newDeviceCapabilityDescriptions);
					}

					// Validate Ext_Desp
					if (args.Ext_Desp == null)
					{
						dbgTxt = "Ext_Desp is null.";
						if (m_loger != null)
						{
							m_loger.Error(dbgTxt);
						}

						newDeviceCapabilityDescriptions = CreateErrorResponseList("Ext_Desp is required");
						return ConvertToJsonString(ref newDeviceCapabilityDescriptions);
					}

					// Validate Ext_Desp is not empty (except for Get_All_Support which can be called with empty Ext_Desp)
					if (args.FunctionPage != Capability_Keys.Get_All_Support && args.Ext_Desp.Count == 0)
					{
						// Get_All_Support may send an empty Ext_Desp; ProcessGetAllSupport then
						// uses GPILOT = "INITIAL". Cap_SsdTool with no keys stops here.
						dbgTxt = "Ext_Desp is empty.";
						if (m_loger != null)
						{
							m_loger.Error(dbgTxt);
						}

						newDeviceCapabilityDescriptions = CreateErrorResponseList("Ext_Desp is required");
						return ConvertToJsonString(ref newDeviceCapabilityDescriptions);
					}

					// Validate WPF_CLASS if present
					if (args.Ext_Desp.TryGetValue("WPF_CLASS", out wpfClassValue))
					{
						// A wrong WPF_CLASS here only logs a warning and processing goes on,
						// whereas DispatchReceivedCommandAsync rejects the same mismatch.
						if (wpfClassValue != "MB.CPNT.Internal.Storage.StorageGroupPanel")
						{
							dbgTxt = "Invalid WPF_CLASS: " + wpfClassValue;
							if (m_loger != null)
							{
								m_loger.Warn(dbgTxt);
							}
							// Continue processing but log warning
						}
					}

					// Route to appropriate handler based on FunctionPage
					switch (args.FunctionPage)
					{
						case Capability_Keys.Get_All_Support:
							ProcessGetAllSupport(args, ref newDeviceCapabilityDescriptions);
							break;

						case Capability_Keys.Cap_SsdTool:
						ProcessCapSsdTool(args, ref newDeviceCapabilityDescriptions);
							break;

						// Reached only by Cap_LED, because the validation above lets only Cap_LED,
						// Get_All_Support and Cap_SsdTool through.
						default:
							dbgTxt = string.Format("Unhandled FunctionPage: {0}", args.FunctionPage);
							if (m_loger != null)
							{
								m_loger.Warn(dbgTxt);
							}

							newDeviceCapabilityDescriptions = CreateErrorResponseList(string.Format("Unhandled FunctionPage: {0}", args.FunctionPage));
							break;
					}
				}
				catch (Exception ex)
				{
					// A failure in either handler replaces any partial results with a single error
					// entry holding the exception message.
					dbgTxt = "Exception in SyncWebUI: " + ex.Message;
					if (m_loger != null)
					{
						m_loger.Error(ex, dbgTxt);
					}

					newDeviceCapabilityDescriptions = CreateErrorResponseList(ex.Message);
				}

				// Convert to JSON string
				newDeviceCapabilityDescriptionAsString = ConvertToJsonString(ref newDeviceCapabilityDescriptions);
			}

			// Serialized inside the lock, so the list cannot change between being built and being
			// converted to JSON.
			return newDeviceCapabilityDescriptionAsString;
		}

        /// <summary>
        /// Fills resultList with one descriptor for drive 0, whose Ext_Desp is extended with the
        /// drive-info dictionary, or with one error entry. A null resultList is ignored, and any
        /// previous contents are cleared first.
        /// </summary>
        private void ProcessGetAllSupport(UI_Ini_Device_Args_Class devInfo,ref List<Device_Capability_Desp> resultList)
        {
           Dictionary<string, string> storInfo = null;
            string tmpGpilot = null;
            Device_Capability_Desp devCap = null;

            if (resultList == null)
            {
                return;
            }

            if (resultList.Count > 0)
            {
                resultList.Clear();
            }

            try
            {
                // Handle GPILOT parameter values
                if (!devInfo.Ext_Desp.TryGetValue("GPILOT", out tmpGpilot) || string.IsNullOrEmpty(tmpGpilot))
                {
                    // Default to INITIAL when GPILOT key not found
                    tmpGpilot = "INITIAL";

                    if (m_loger != null)
                    {
                        m_loger.Debug("ProcessGetAllSupport: GPILOT key not found, using default value 'INITIAL'.");
                    }
                }

                // Only "INITIAL" is handled. For example, GPILOT = "REFRESH" produces the error
                // "Unsupported GPILOT value: REFRESH".
                switch (tmpGpilot)
                {
                    case "INITIAL":
                        // Return storage disk information
                        storInfo = new Dictionary<string, string>();
                        // RetrieveDiskInfo always writes its three header keys before it tries to
                        // read the drives, so the dictionary holds at least those three entries
                        // after this call.
                        RetrieveDiskInfo(ref storInfo);

                        if (storInfo != null && storInfo.Count > 0)
                        {
                            // All drive data is attached to the descriptor for index 0, whatever
                            // the number of drives.
                            UserControlConverter.GenerateStorage(0, out devCap);

                            if (devCap != null)
                            {
                                foreach (KeyValuePair<string, string> kvp in storInfo)
                                {
                                    // Keys that GenerateStorage already put into Ext_Desp keep
                                    // their values; a drive key with the same name is dropped
                                    // instead of raising a duplicate-key exception.
                                    if (!devCap.Ext_Desp.ContainsKey(kvp.Key))
                                    {
                                        devCap.Ext_Desp.Add(kvp.Key, kvp.Value);
                                    }
                                }

                                resultList.Add(devCap);

                                if (m_loger != null)
                                {
                                    m_loger.Debug(string.Format("ProcessGetAllSupport: Retrieved disk info with {0} items.", storInfo.Count));
                                }
                            }
                        }
                        else
                        {
                            if (m_loger != null)
                            {
                                m_loger.Warn("ProcessGetAllSupport: RetrieveDiskInfo returned empty result.");
                            }

                            resultList.AddRange(CreateErrorResponseList("No disk information available"));
                        }
                        break;

                    default:
                        if (m_loger != null)
                        {
                            m_loger.Warn("ProcessGetAllSupport: Unsupported GPILOT value: " + tmpGpilot);
                        }

                        resultList.AddRange(CreateErrorResponseList("Unsupported GPILOT value: " + tmpGpilot));
                        break;
                }
            }
            catch (Exception ex)
            {
                if (m_loger != null)
                {
                    m_loger.Error(ex, "Exception in ProcessGetAllSupport");
                }

                resultList.AddRange(CreateErrorResponseList("ProcessGetAllSupport error: " + ex.Message));
            }
        }
        /// <summary>
        /// Answers Cap_SsdTool requests. Read = "0" returns a drive-0 descriptor extended with the
        /// health dictionary; other Read values, Erase and requests with neither key each return
        /// one error entry. Read is checked first, so when both keys are present Erase is never
        /// looked at.
        /// </summary>
        private void ProcessCapSsdTool(UI_Ini_Device_Args_Class devInfo, ref List<Device_Capability_Desp> resultList)
		{
			Dictionary<string, string> diskHealth = null;
			string readValue = null;
			Device_Capability_Desp devCap = null;

			if (resultList == null)
			{
				return;
			}

			if (resultList.Count > 0)
			{
				resultList.Clear();
			}

			try
			{
				// Check for Read or Erase operation
				if (devInfo.Ext_Desp.TryGetValue("Read", out readValue))
				{
					// "0" is the only Read value with a handler; "1", for example, becomes
					// "Unsupported Read value: 1".
					switch (readValue)
					{
						case "0":
							// Read disk health information
							diskHealth = new Dictionary<string, string>();
							// RetrieveDiskHealth writes four header keys before it reads the
							// drives, so the count checked next includes those headers.
							RetrieveDiskHealth(ref diskHealth);

							if (diskHealth != null && diskHealth.Count > 0)
							{
								UserControlConverter.GenerateStorage(0, out devCap);

								if (devCap != null)
								{
									foreach (KeyValuePair<string, string> kvp in diskHealth)
									{
										// Same merge rule as in ProcessGetAllSupport: existing
										// descriptor keys win over health keys with the same name.
										if (!devCap.Ext_Desp.ContainsKey(kvp.Key))
										{
											devCap.Ext_Desp.Add(kvp.Key, kvp.Value);
										}
									}

									resultList.Add(devCap);

									if (m_loger != null)
									{
										m_loger.Debug(string.Format("ProcessCapSsdTool: Retrieved disk health with {0} items.", diskHealth.Count));
									}
								}
							}
							else
							{
								if (m_loger != null)
								{
									m_loger.Warn("ProcessCapSsdTool: RetrieveDiskHealth returned empty result.");
								}

								resultList.AddRange(CreateErrorResponseList("No disk health information available"));
							}
							break;

						default:
							if (m_loger != null)
							{
								m_loger.Warn("ProcessCapSsdTool: Unsupported Read value: " + readValue);
							}

							resultList.AddRange(CreateErrorResponseList("Unsupported Read value: " + readValue));
							break;
					}
				}
				else
				{
					string eraseValue;
					if (devInfo.Ext_Desp.TryGetValue("Erase", out eraseValue))
					{
						// Erase operation is not supported via SyncWebUI.
						if (m_loger != null)
						{
							m_loger.Info("ProcessCapSsdTool: Erase operation requested but not yet implemented. Value: " + eraseValue);
						}

						// An Erase request only returns this error entry; no drive is touched.
						resultList.AddRange(CreateErrorResponseList("Erase operation not yet implemented in SyncWebUI"));
					}
					else
					{
						if (m_loger != null)
						{
							m_loger.Warn("ProcessCapSsdTool: Neither Read nor Erase key found in Ext_Desp.");
						}

						resultList.AddRange(CreateErrorResponseList("Read or Erase key is required for Cap_SsdTool"));
					}
				}
			}
			catch (Exception ex)
			{
				if (m_loger != null)
				{
					m_loger.Error(ex, "Exception in ProcessCapSsdTool");
				}

				resultList.AddRange(CreateErrorResponseList("ProcessCapSsdTool error: " + ex.Message));
			}
		}

		/// <summary>
		/// Builds the one-element list used for every error reply. The header numbers and name are
		/// fixed values, so callers can tell errors apart only by the Error_Message text.
		/// </summary>
		private List<Device_Capability_Desp> CreateErrorResponseList(string errorMessage)
		{
			List<Device_Capability_Desp> errorList = new List<Device_Capability_Desp>();
			Device_Capability_Desp devCap = new Device_Capability_Desp();
			devCap.Ext_Desp = new Dictionary<string, string>();
			devCap.Ext_Desp.Add("Error_Message", errorMessage);
			devCap.Support_Flag = 2112;
			devCap.Device_Category_ID = 12;
			devCap.Device_ID = 0;
			devCap.Device_Desp_Name = "SSD Toolbox";
			errorList.Add(devCap);

			return errorList;
		}

		/// <summary>
		/// Returns the JSON for the list; a null list gives an empty string, and a serializer
		/// exception gives a fixed one-element JSON array instead of throwing.
		/// </summary>
		private string ConvertToJsonString(ref List<Device_Capability_Desp> sourceList)
		{
			string jsonString = string.Empty;

			if (sourceList == null)
			{
				if (m_loger != null)
				{
					m_loger.Warn("ConvertToJsonString: sourceList is null");
				}

				return jsonString;
			}

			try
			{
				// The element type is passed explicitly, so the list is serialized as
				// List<Device_Capability_Desp>.
				jsonString = Json_Fun.Get_Json_String(sourceList, typeof(List<Device_Capability_Desp>));
			}
			catch (Exception ex)
			{
				if (m_loger != null)
				{
					m_loger.Error(ex, "Failed to serialize List<Device_Capability_Desp>");
				}

				// Return minimal error JSON
				jsonString = "[{\"Error_Message\":\"Failed to serialize response\"}]";
			}

			return jsonString;
		}

		/// <summary>
		/// 執行與 DISPOSE 相關的應用程式定義的工作。
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 釋放這個物件使用的任何 Unmanaged 資料。
		/// </summary>
		/// <param name="disposing">
		/// if set to <c>true</c> 為 managed Code。
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// IsDisposed makes repeated Dispose calls do nothing. Stopping the monitor timer is
			// the only cleanup, and it happens only on the managed path.
			if (IsDisposed == false)
			{
				if (disposing)
				{
					StopHardwareMonitorTimer();
				}

				IsDisposed = true;
			}
		}
	
		/// <summary>
		/// Raises the <see cref="E:UI_Event" /> event.
		/// </summary>
		/// <param name="newDeviceCapabilityDescriptions">The new device capability descriptions.</param>
		protected void OnUIEvent(List<Device_Capability_Desp> newDeviceCapabilityDescriptions)
		{
			//
			// 因為NIB-MODE-03規格的限制，只能透過Task Scheduler來重新啟動內部控制端元件
			// 以觸發裝置更新的功能，所以使用Module event UI_Event也可以。
			//
			UI_Event?.Invoke(newDeviceCapabilityDescriptions);
		}

		protected void OnUIEventEx(List<Device_Capability_Desp> newDeviceCapabilityDescriptions)
		{
			//
			// 因為IC-KERNEL-10規格的限制，只能透過Command Message來重新啟動內部控制端元件
			// 以觸發裝置更新的功能，所以使用Module event UI_Event是行不通的。
			//
		}

        /// <summary>
        /// Starts a one-shot delay: the tick handler stops the timer on its first tick. The running
        /// timer is kept alive by the dispatcher, so no field needs to hold it.
        /// </summary>
        private void StartDelayInitObjsDispatcherTimer()
		{
			DispatcherTimer delayTimer = new DispatcherTimer();

			delayTimer.Interval = TimeSpan.FromMilliseconds(200); // 0.2 seconds.
			delayTimer.Tick += DelayInitObjs_Tick;
			delayTimer.Start();
		}
		private void DelayInitObjs_Tick(object sender, EventArgs e)
		{
			DispatcherTimer eventTimer = null;

			eventTimer = sender as DispatcherTimer;

			if (eventTimer == null)
			{
				return;
			}

			// Stopped first, so the scan below starts only once even though the timer would
			// otherwise repeat every 200 ms.
			eventTimer.Stop();

			// 此SSD功能只需要在啟動時初始化一次就好，而不需要一值與外部裝置同步，藉以減少記憶體與CPU效能。
			this.ContentLayoutGrid.IsEnabled = false;
			// Polling would read the previously selected drive while the scan replaces the menu
			// bar items, so it stays off until a new selection restarts it.
			StopHardwareMonitorTimer();

			// 掃描系統上所有的硬碟裝置資訊
			ScanDiskAsync();
		}

		/// <summary>
		/// Loads a language file only when the UI name derived from the culture differs from
		/// LocaleName. Because LocaleName starts as "en-US", a first call that maps to en-US loads
		/// nothing, and slot 0 keeps the en-US dictionary declared in the XAML.
		/// </summary>
		private void SetUICulture(string CurrentUICulture)
        {
            CultureInfo cultureInfo = new CultureInfo ("en-US");
            string tmpDesiredUiName = string.Empty;
			string tmpDesiredLanguageFileName = string.Empty;

			if (m_culturesHelper == null)
			{
				m_culturesHelper = new CulturesHelper();
			}

			// Both the UI name and the language file name come from the helper; the raw culture
			// string is not used after this.
			m_culturesHelper.ToFileName(CurrentUICulture, out tmpDesiredUiName, out tmpDesiredLanguageFileName);

			// Case-sensitive comparison, so "en-us" and "en-US" count as different names and would
			// reload the file.
			if (string.Compare(tmpDesiredUiName, LocaleName, false, cultureInfo) == 0)
			{
				return;
			}

			LocaleName = tmpDesiredUiName;
			LoadLanguageFile(tmpDesiredLanguageFileName);
		}
		private void LoadLanguageFile(string languagefileName)
		{
			// Replaces slot 0 instead of adding a new dictionary, so language dictionaries never
			// pile up; the XAML must keep at least one merged dictionary, or this index throws.
			this.Resources.MergedDictionaries[0] = new ResourceDictionary() { Source = new Uri(languagefileName, UriKind.RelativeOrAbsolute) };
		}

        private void StorageGroupPanel_Loaded(object sender, RoutedEventArgs e)
		{
			// Restarts polling on reload only if a drive was selected before the page was
			// unloaded.
			if (UcStorageMenuBar.SelectedIndex >= 0 && UcStorageMenuBar.Items.Count > 0)
			{
				StartHardwareMonitorTimer();
			}
		}
		private void StorageGroupPanel_Unloaded(object sender, RoutedEventArgs e)
		{
			StopHardwareMonitorTimer();
		}
		/// <summary>
		/// Returns the selected menu-bar index, or -1 when the bar is empty, nothing is selected,
		/// or the index is not below the item count.
		/// </summary>
		private void RetrieveSelectedIndexFromStorageMenuBar(out int pUserSelectedIndex)
		{
			int itemIndex = 0;
			int itemCount = 0;

			pUserSelectedIndex = -1;

			if (UcStorageMenuBar.Items.Count == 0)
			{
				return;
			}

			itemCount = UcStorageMenuBar.Items.Count;
			itemIndex = UcStorageMenuBar.SelectedIndex; // 被選取的項目，StorageMenuBar.SelectedIndex==-1表示還沒有被選取

			if (itemIndex == -1)
			{
				return;
			}
			if (itemIndex >= itemCount)
			{
				return;
			}

			pUserSelectedIndex = itemIndex;
		}
		/// <summary>
		/// Rescan disables both the menu bar and the content area and stops polling;
		/// StorageScanBackgroundWorker_RunWorkerCompleted enables both again after a successful
		/// scan.
		/// </summary>
		private void UcStorageMenuBar_RescanButtonClick(object sender, RoutedEventArgs e)
		{
			StorageMenuBar sourceControl = null;

			sourceControl = sender as StorageMenuBar;

			if (sourceControl == null)
			{
				return;
			}

			sourceControl.IsEnabled = false;
			ContentLayoutGrid.IsEnabled = false;
			StopHardwareMonitorTimer();

			// 掃描系統上所有的硬碟裝置資訊
			ScanDiskAsync();
		}
		/// <summary>
		/// Shows the newly selected drive. It updates the summary, decides whether secure erase may
		/// run, reads S.M.A.R.T. data at once, sets whether temperature is shown, and restarts the
		/// 5-second polling for this drive.
		/// </summary>
		private void UcStorageMenuBar_SelectionChanged(object sender, RoutedEventArgs e)
		{
			StorageMenuBar sourceControl = null;
			StorageSelectionChangedRoutedEventArgs newData = null;
			bool canRetrieveFromHealthCache = true; // 優先從Health快取裡面找Smart資訊，找不到才自己解析S.M.A.R.T.原始資料
			ICStorageDiskDriveInfo diskDriveInfo = null;
			Device_Capability_Desp newDeviceCapability = null;

			sourceControl = sender as StorageMenuBar;

			if (sourceControl == null)
			{
				return;
			}

			newData = e as StorageSelectionChangedRoutedEventArgs;

			if (newData == null)
			{
				return;
			}
			if (newData.NewSelection >= sourceControl.Items.Count)
			{
				return;
			}

			// NewSelection is only checked against the upper bound, so a negative index is not
			// filtered here.
			diskDriveInfo = sourceControl.Items[newData.NewSelection];

			if (diskDriveInfo == null)
			{
				return;
			}

			// Binding到external device中，形成被選擇的update items。
			UcStorageSummaryPanel.Scheme = diskDriveInfo;

			// 只有支援SED的硬碟才能啟用Secure Erase功能
			UcStorageSecureErasePanel.IsEnabled = diskDriveInfo.IdentifyDeviceData.FeatureFlag.HasFlag(ICStorageControllerFeatureTypes.SEED);

			// 將硬碟裝置的Drive Letters部份資訊提供給Secure Erase功能
			UcStorageSecureErasePanel.DriveLetters = diskDriveInfo.DriveLetter.Drive;

			// 當硬碟啟用Secure Erase而且它不是作業系統硬碟時才能執行Erase Button Command。
			if (UcStorageSecureErasePanel.IsEnabled && !UcStorageSecureErasePanel.IsOperatingSystemDisk)
			{
				// The run button is enabled only when the drive supports the SEED feature and is
				// not the operating-system disk; otherwise it is turned off. Each value is written
				// only when it would change.
				if (UcStorageSecureErasePanel.IsEnableRunButton == false)
				{
					UcStorageSecureErasePanel.IsEnableRunButton = true;
				}
			}
			else
			{
				if (UcStorageSecureErasePanel.IsEnableRunButton)
				{
					UcStorageSecureErasePanel.IsEnableRunButton = false;
				}
			}

			if (diskDriveInfo != null)
			{
				// Polling stops before the immediate read, so a tick cannot overwrite the panel
				// with the old drive's data halfway through the switch.
				StopHardwareMonitorTimer();
				//
				// Attribute的部份先直接查詢硬體集的部份
				//
				newDeviceCapability = Win32RetrieveSmartInfo(diskDriveInfo);
				
				// When the read fails, the S.M.A.R.T. panel keeps the previous drive's items, and
				// only the temperature visibility is updated.
				if (newDeviceCapability != null)
				{
					canRetrieveFromHealthCache = false;

					if (UcStorageSmartPanel.Items.Count > 0)
					{
						UcStorageSmartPanel.Items.Clear();
					}

					// PhysicalAddress is set after DeviceCapability, so the panel receives the
					// address of the same drive whose data it now holds.
					UcStorageSmartPanel.DeviceCapability = newDeviceCapability;

					// 藉以辨識寫入SMART資訊到快取元件的隸屬hash表位置。
					UcStorageSmartPanel.PhysicalAddress = diskDriveInfo.IdentifyDeviceData.PhysicalAddress;
				}

				//
				// Temperature
				//
				if (diskDriveInfo.TemperatureSensorCount > 0)
				{
					UcStorageStatusPanel.TemperatureVisibility = Visibility.Visible;
				}
				else
				{
					UcStorageStatusPanel.TemperatureVisibility = Visibility.Collapsed;
				}

				// Polling always restarts here, even when the immediate read failed; the tick
				// handler then stops again on its first failed read.
				StartHardwareMonitorTimer();
			}
		}
		/// <summary>
		/// Returns the index of the first log with the given type, or -1 for an empty list, for
		/// type None, or when there is no match.
		/// </summary>
		private int IndexOfSmartLog(List<ICStorageSmartLog> sourceLogs, ICStorageSmartLogTypes targetLogType)
		{
			int targetIndex = -1;

			if (sourceLogs.Count == 0)
			{
				return targetIndex;
			}

			if (targetLogType == ICStorageSmartLogTypes.None)
			{
				return targetIndex;
			}

			for (int index = 0; index < sourceLogs.Count; index++)
			{
				if (sourceLogs[index].LogType == targetLogType)
				{
					targetIndex = index;
					break;
				}
			}

			return targetIndex;
		}
		/// <summary>
		/// Returns Yes only if the user confirms the localized warning dialog; closing it any other
		/// way counts as No.
		/// </summary>
		private MessageBoxResult ShowAskSecureEraseMessageBox()
		{
			string messageBoxText = string.Empty;
			string itemCaption = string.Empty;
			string yesButtonText = string.Empty;
			string noButtonText = string.Empty;

			StorageText.GetSecureEraseWarningText(this, out itemCaption, out messageBoxText);
			StorageText.GetSecureEraseWarningButtonText(this, out yesButtonText, out noButtonText);

			return ShowInternalMessageBox(itemCaption, messageBoxText, MessageBoxButton.YesNo, MessageBoxImage.Warning, yesButtonText, noButtonText);
		}
		/// <summary>
		/// Shows a single-button result dialog; passing empty button texts keeps the dialog's
		/// default captions.
		/// </summary>
		private MessageBoxResult ShowSecureEraseResultMessageBox(bool bSecureEraseSuccess)
		{
			string messageBoxText = string.Empty;
			string itemCaption = string.Empty;
			string yesButtonText = string.Empty;
			string noButtonText = string.Empty;

			StorageText.GetSecureEraseResultText(this, bSecureEraseSuccess, out itemCaption, out messageBoxText);

			return ShowInternalMessageBox(itemCaption, messageBoxText, MessageBoxButton.OK, MessageBoxImage.Asterisk, yesButtonText, noButtonText);
		}
		/// <summary>
		/// Shows the modal dialog, centered on the owning window when there is one and on the
		/// screen otherwise. A true dialog result maps to Yes and anything else to No, even for an
		/// OK-only dialog.
		/// </summary>
		private MessageBoxResult ShowInternalMessageBox(string caption, string messageBoxText, MessageBoxButton button, MessageBoxImage icon, string yesButtonText, string noButtonText)
		{
			List<Paragraph> paragraphs = new List<Paragraph>();
			Paragraph textInformation1 = new Paragraph();
			Window owner = null;
			InternalMessageBox msgDlg = null;

			textInformation1.Margin = new Thickness(0);
			textInformation1.FontSize = 32;
			textInformation1.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 173, 181, 184));
			textInformation1.Inlines.Add(messageBoxText);

			paragraphs.Add(textInformation1);

			msgDlg = new InternalMessageBox();
			msgDlg.DisplayButton = button;
			msgDlg.DisplayIcon = icon;

			owner = Window.GetWindow(this);

			if (owner != null)
			{
				msgDlg.Owner = owner;
			}

			msgDlg.WindowStartupLocation = (owner != null) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
			msgDlg.Header = caption;

			// Custom button captions apply only to two-button layouts, and only when the text is
			// not blank.
			switch (button)
			{
				case MessageBoxButton.OKCancel:
				case MessageBoxButton.YesNo:
				{
					if (!string.IsNullOrEmpty(yesButtonText) &&
						!string.IsNullOrWhiteSpace(yesButtonText))
					{
						msgDlg.YesContent = yesButtonText;
					}

					if (!string.IsNullOrEmpty(noButtonText) &&
						!string.IsNullOrWhiteSpace(noButtonText))
					{
						msgDlg.NoContent = noButtonText;
					}
				}
				break;
			}

			msgDlg.AddText(paragraphs);

			if (msgDlg.ShowDialog() != true)
			{
				return MessageBoxResult.No;
			}

			return MessageBoxResult.Yes;
		}
		/// <summary>
		/// Copies the decoded temperature, endurance, power-on time and average erase count from
		/// the S.M.A.R.T. panel's new logs into the status and summary panels; a missing type
		/// leaves the earlier value in place.
		/// </summary>
		private void UcStorageSmartPanel_ItemsChanged(object sender, RoutedEventArgs e)
		{
			int indexSmartLog = -1;
			StorageSmartLogItemsChangedRoutedEventArgs newData = null;

			newData = e as StorageSmartLogItemsChangedRoutedEventArgs;

			if (newData == null)
			{
				return;
			}

			if (newData.NewLogs.Count == 0)
			{
				return;
			}

			// 溫度
			indexSmartLog = IndexOfSmartLog(newData.NewLogs, ICStorageSmartLogTypes.Temperature);

			if (indexSmartLog >= 0)
			{
				UcStorageStatusPanel.Temperature = newData.NewLogs[indexSmartLog].DecodeValue;
			}


			// 已使用壽命
			indexSmartLog = IndexOfSmartLog(newData.NewLogs, ICStorageSmartLogTypes.Endurance);

			if (indexSmartLog >= 0)
			{
				UcStorageStatusPanel.Endurance = newData.NewLogs[indexSmartLog].DecodeValue;
			}

			// 通電累積時間
			indexSmartLog = IndexOfSmartLog(newData.NewLogs, ICStorageSmartLogTypes.PowerOn);

			if (indexSmartLog >= 0)
			{
				UcStorageSummaryPanel.PowerOnTime = newData.NewLogs[indexSmartLog].DecodeValue;
			}

			// 平均磨損
			indexSmartLog = IndexOfSmartLog(newData.NewLogs, ICStorageSmartLogTypes.AverageErase);

			if (indexSmartLog >= 0)
			{
				// The average-erase row is shown only while the drive reports that log type, and
				// hidden again for drives that do not. Each visibility value is written only when
				// it changes.
				if (UcStorageSummaryPanel.AverageEraseCountVisibility == Visibility.Collapsed)
				{
					UcStorageSummaryPanel.AverageEraseCountVisibility = Visibility.Visible;
				}

				UcStorageSummaryPanel.AverageEraseCount = (int)newData.NewLogs[indexSmartLog].DecodeValue;
			}
			else
			{
				if (UcStorageSummaryPanel.AverageEraseCountVisibility == Visibility.Visible)
				{
					UcStorageSummaryPanel.AverageEraseCountVisibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// Secure erase needs a selected drive and a Yes answer. After that, polling stops, the
		/// busy window disables the owner window, and a background worker erases the selected
		/// drive.
		/// </summary>
		private void StorageSecureErasePanel_Click(object sender, RoutedEventArgs e)
		{
			int itemIndex = 0;
			StorageSecureErasePanel pSecureErase = null;
			string tmpMsgTxt = string.Empty;
			string msgCaption = string.Empty;
			string msgTxt = string.Empty;

			pSecureErase = sender as StorageSecureErasePanel;

			if (pSecureErase == null)
			{
				return;
			}

			// A click with no valid selection is ignored without asking the user anything.
			RetrieveSelectedIndexFromStorageMenuBar(out itemIndex);

			if (itemIndex == -1)
			{
				return;
			}

			// 二次確認視窗
			if (ShowAskSecureEraseMessageBox() != MessageBoxResult.Yes)
			{
				return;
			}

			// Polling must stop before the erase begins, so no S.M.A.R.T. read runs against a
			// drive that is being erased.
			StopHardwareMonitorTimer();

			// 顯示忙碌中訊息
			ShowBusyIndicator();

			StorageSecureEraseBackgroundWorker tmpSecureErase = new StorageSecureEraseBackgroundWorker();

			tmpSecureErase.RunWorkerCompleted += StorageSecureEraseBackgroundWorker_RunWorkerCompleted;
			// The drive object is passed as the worker argument; the selection may change later
			// without affecting which drive is erased.
			tmpSecureErase.RunWorkerAsync(UcStorageMenuBar.Items[itemIndex]);
		}
		/// <summary>
		/// Runs when the erase worker finishes. It closes the busy window, restarts polling, shows
		/// success or failure, and hands the erase result, or null after an error or cancel, to the
		/// secure-erase panel.
		/// </summary>
		private void StorageSecureEraseBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Device_Capability_Desp newDeviceCapability = null;
			bool isSecureEraseSuccessful = false;

            if (sender is StorageSecureEraseBackgroundWorker == false)
			{
				return;
			}

			// Closing the busy window re-enables the owner window before the result dialog opens,
			// so that dialog can be used.
			CloseBusyIndicator();
			StartHardwareMonitorTimer();

			if (e.Error != null)
			{
				m_loger.Error(e.Error, "SecureErase is failed.");

				isSecureEraseSuccessful = false;
				ShowSecureEraseResultMessageBox(isSecureEraseSuccessful);
			}
			else if (e.Cancelled)
			{
				m_loger.Debug("CancelAsync was called.");

				isSecureEraseSuccessful = false;
				ShowSecureEraseResultMessageBox(isSecureEraseSuccessful);
			}
			else
			{
				// Result is read only on the success path, because
				// RunWorkerCompletedEventArgs.Result throws when Error is set or the work was
				// cancelled.
				newDeviceCapability = e.Result as Device_Capability_Desp;

				isSecureEraseSuccessful = true;
				ShowSecureEraseResultMessageBox(isSecureEraseSuccessful);
			}
			UcStorageSecureErasePanel.DeviceCapability = newDeviceCapability;
		}
		/// <summary>
		/// Starts or restarts polling at the given interval, 5000 ms by default. The timer is
		/// created on first use, stopped before the interval is changed, and the return value is
		/// its IsEnabled state right after Start.
		/// </summary>
		private bool StartHardwareMonitorTimer(double valueFromMilliseconds = 5000)
		{
			TimeSpan periodicInterval = TimeSpan.Zero;

            if (m_hardwareMonitorTimer == null)
			{
				m_hardwareMonitorTimer = new DispatcherTimer();
				m_hardwareMonitorTimer.Tick += HardwareMonitorTimer_Tick;
			}

			if (m_hardwareMonitorTimer.IsEnabled)
			{
				m_hardwareMonitorTimer.Stop();
			}

			periodicInterval = TimeSpan.FromMilliseconds(valueFromMilliseconds);

			if (m_hardwareMonitorTimer.Interval != periodicInterval)
			{
				m_hardwareMonitorTimer.Interval = periodicInterval;
			}

			m_hardwareMonitorTimer.Start();

			bool tmpResult = m_hardwareMonitorTimer.IsEnabled;

			m_loger.Debug("start hardware monitor.");

			return tmpResult; // true表示正常開啟，false表示失敗。
		}
		/// <summary>
		/// Safe to call at any time: with no timer, or a timer already stopped, it does nothing and
		/// logs nothing.
		/// </summary>
		private void StopHardwareMonitorTimer()
		{
			if (m_hardwareMonitorTimer != null && m_hardwareMonitorTimer.IsEnabled)
			{
				m_loger.Debug("stop hardware monitor.");

				m_hardwareMonitorTimer.Stop();
			}
		}
		/// <summary>
		/// Reads S.M.A.R.T. data for the selected drive each tick. The timer is stopped first and
		/// started again only after a successful read or an out-of-range index; with no selection,
		/// a failed read or an exception, polling stays off until something calls
		/// StartHardwareMonitorTimer.
		/// </summary>
		private void HardwareMonitorTimer_Tick(object sender, object e)
		{
			DispatcherTimer eventTimer = null;
			ICStorageDiskDriveInfo targetDiskInfo = null;
			int currentUiMenuBarIndex = 0;
			Device_Capability_Desp newDeviceCapability = null;
			string tmpMessageInfo = string.Empty;

			eventTimer = sender as DispatcherTimer;

			if (eventTimer == null)
			{
				return;
			}

			// Because of this stop, the next 5-second wait starts only after this read has
			// finished.
			eventTimer.Stop();

			try
			{
				currentUiMenuBarIndex = this.UcStorageMenuBar.SelectedIndex;

				if (currentUiMenuBarIndex < 0)
				{
					tmpMessageInfo = "The disk device is not selected on StorageMenuBar.";
					// This return skips eventTimer.Start, but finally still logs the message.
					return;
				}

				if (currentUiMenuBarIndex < UcStorageMenuBar.Items.Count)
				{
					targetDiskInfo = this.UcStorageMenuBar.Items[currentUiMenuBarIndex];

					newDeviceCapability = Win32RetrieveSmartInfo(targetDiskInfo);

					if (newDeviceCapability == null)
					{
						tmpMessageInfo = "Unable to read S.M.A.R.T. info from SSD devce.";
						return;
					}

					this.UcStorageSmartPanel.DeviceCapability = newDeviceCapability;
				}
				else
				{
					// An out-of-range index is logged, yet execution falls through to
					// eventTimer.Start, so polling continues.
					tmpMessageInfo = "StorageMenuBar.SelectedIndex out of range.";
				}

				eventTimer.Start();
			}
			catch (Exception ex)
			{
				m_loger?.Error(ex, "Exception has occurred in the HardwareMonitorTimer routine.");
			}
			finally
			{
				if (!string.IsNullOrEmpty(tmpMessageInfo) && !string.IsNullOrWhiteSpace(tmpMessageInfo))
				{
					m_loger?.Debug(tmpMessageInfo);
				}
			}
		}
		/// <summary>
		/// Reads S.M.A.R.T. data for one drive through the detector: it builds read arguments for
		/// PhysicalDriveSmartInfo, turns them into JSON and sends them to Get_SetCapability. It
		/// returns null when any step fails.
		/// </summary>
		private Device_Capability_Desp Win32RetrieveSmartInfo(ICStorageDiskDriveInfo targetDiskDrive)
		{
			UI_Args_Class newUIArgs = null;
			string jsonMessage4UI = string.Empty;
			Device_Capability_Desp newDeviceCapability = null;
			Device_Capability_Desp diskCapabilityDesp = null;

			StorageGenerater.Create4ReadUIArgs(ICStorageTargetTypes.PhysicalDriveSmartInfo, targetDiskDrive, out newUIArgs);

			if (newUIArgs == null)
			{
				return diskCapabilityDesp;
			}

			// The descriptor from CreateUIEventArgs only serves to check that the arguments are
			// valid; the value returned later comes from the detector.
			StorageGenerater.CreateUIEventArgs(newUIArgs, out newDeviceCapability);

			if (newDeviceCapability == null)
			{
				return diskCapabilityDesp;
			}

			jsonMessage4UI = StorageGenerater.ToJsonString(newUIArgs);

			if (string.IsNullOrEmpty(jsonMessage4UI))
			{
				return diskCapabilityDesp;
			}

			// When Get_SetCapability fails, whatever it wrote to its out parameter is returned,
			// which may be null.
			if (ICDiskDriveDetector.Instance.Get_SetCapability(jsonMessage4UI, out diskCapabilityDesp) == false)
			{
				return diskCapabilityDesp;
			}

			return diskCapabilityDesp;
		}
		private Device_Capability_Desp Win32SecureErase(ICStorageDiskDriveInfo targetDiskDrive)
		{
			UI_Args_Class newUIArgs = null;
			string jsonMessage4UI = string.Empty;
			Device_Capability_Desp newDeviceCapability = null;
			Device_Capability_Desp diskCapabilityDesp = null;

			StorageGenerater.Create4WriteUIArgs(ICStorageTargetTypes.PhysicalDriveSecureErase, targetDiskDrive, string.Empty, out newUIArgs);

			if (newUIArgs == null)
			{
				return diskCapabilityDesp;
			}

			StorageGenerater.CreateUIEventArgs(newUIArgs, out newDeviceCapability);

			if (newDeviceCapability == null)
			{
				return diskCapabilityDesp;
			}

			jsonMessage4UI = StorageGenerater.ToJsonString(newUIArgs);

			if (string.IsNullOrEmpty(jsonMessage4UI))
			{
				return diskCapabilityDesp;
			}

			if (ICDiskDriveDetector.Instance.Get_SetCapability(jsonMessage4UI, out diskCapabilityDesp) == false)
			{
				return diskCapabilityDesp;
			}

			return diskCapabilityDesp;
		}
		/// <summary>
		/// Fills the list with cloned drive records from a PhysicalDriveSetInfo query to the
		/// detector. The list is cleared first and stays empty on any failure; a null list is
		/// ignored.
		/// </summary>
		private void RetrieveDiskDriveInfo(ref List<ICStorageDiskDriveInfo> pCurrentInfos)
		{
			UI_Args_Class newUIArgs = null;
			string jsonMessage4UI = string.Empty;
			Device_Capability_Desp newDeviceCapability = null;

			if (pCurrentInfos == null)
			{
				return;
			}

			if (pCurrentInfos.Count > 0)
			{
				pCurrentInfos.Clear();
			}

			StorageGenerater.Create4ReadUIArgs(ICStorageTargetTypes.PhysicalDriveSetInfo, out newUIArgs);

			if (newUIArgs == null)
			{
				return;
			}

			jsonMessage4UI = StorageGenerater.ToJsonString(newUIArgs);

			if (string.IsNullOrEmpty(jsonMessage4UI))
			{
				return;
			}

			if (ICDiskDriveDetector.Instance.Get_SetCapability(jsonMessage4UI, out newDeviceCapability) == false)
			{
				return;
			}

			if (newDeviceCapability == null)
			{
				return;
			}

			// This conversion clears the list again and clones each record, so the caller's list
			// shares no objects with the converter's result.
			ToICStorageDiskDriveInfo(newDeviceCapability, ref pCurrentInfos);
		}
		/// <summary>
		/// Copies converted drive records into destinationItems as clones. A null destination is
		/// ignored, and an empty or null conversion leaves the destination empty.
		/// </summary>
		private void ToICStorageDiskDriveInfo(Device_Capability_Desp sourceItem, ref List<ICStorageDiskDriveInfo> destinationItems)
		{
			List<ICStorageDiskDriveInfo> diskDriveInfos = null;

			if (destinationItems == null)
			{
				return;
			}

			if (destinationItems.Count > 0)
			{
				destinationItems.Clear();
			}

			diskDriveInfos = StorageDataConverter.ToICStorageDiskDriveInfo(sourceItem);

			if (diskDriveInfos == null)
			{
				return;
			}
			if (diskDriveInfos.Count == 0)
			{
				return;
			}

			foreach (ICStorageDiskDriveInfo item in diskDriveInfos)
			{
				destinationItems.Add((ICStorageDiskDriveInfo)item.Clone());
			}
		}
        private async Task AsyncSendUpdatesList()
		{
			await ConvertList("FirmwareUpdateTable");
        }

        private Task<string> ConvertList(string str)
		{
			return Task.Factory.StartNew(() =>
			{
				return ConvertListPassthrough(str);
			});
		}
		/// <summary>
		/// Rebuilds the firmware update list and raises it through UI_Event. It queries the drives,
		/// downloads the firmware table, builds one descriptor, and returns tag unchanged on
		/// every path.
		/// </summary>
		private string ConvertListPassthrough(string tag)
		{
			List<Device_Capability_Desp> newDeviceCapabilityDescriptions = null;
			List<ICStorageDiskDriveInfo> currentDiskDrivesInfo = null;
			List<ICStorageFirmwareUpdateCombinationV2> currentFirmwareSizingInfo = null;

			// 當快閃記憶體韌體更新清單沒有前端UI控制項互動下，每次近來都要搜索一次所有的硬碟。
			currentDiskDrivesInfo = new List<ICStorageDiskDriveInfo>();
			// The drives are queried again on every call instead of reusing the menu bar, so this
			// works even before the page has scanned.
			RetrieveDiskDriveInfo(ref currentDiskDrivesInfo);

			if (currentDiskDrivesInfo.Count == 0)
			{
				m_loger.Debug("No device detected.");

				return tag;
			}

			currentFirmwareSizingInfo = new List<ICStorageFirmwareUpdateCombinationV2>();
			RetrieveDownloadFirmwareUpdateTable(ref currentFirmwareSizingInfo);

			// An empty table does not stop the call: every drive then appears in the up-to-date
			// list.
			if (currentFirmwareSizingInfo.Count == 0)
			{
				m_loger.Debug("firmware table is empty from Live-Update server.");
			}

			newDeviceCapabilityDescriptions = new List<Device_Capability_Desp>();
			// Always produces exactly one descriptor when at least one drive exists, so the "empty
			// list" branch below only runs when there are no drives.
			ToDeviceCapabilityDesp4OneDevices(currentDiskDrivesInfo, currentFirmwareSizingInfo, ref newDeviceCapabilityDescriptions);
			if (newDeviceCapabilityDescriptions.Count == 0)
			{
				m_loger.Debug("The list of the device update information is empty.");

				return tag;
			}

			// The event handlers run synchronously on whatever thread called this method.
			OnUIEvent(newDeviceCapabilityDescriptions);

			return tag;
		}

		[Obsolete("This method is obsolete. Use ToDeviceCapabilityDesp4OneDevices instead.")]
		private void ToDeviceCapabilityDesp4MultipleDevices(List<ICStorageDiskDriveInfo> sourceDiskDriveInfo, List<ICStorageFirmwareUpdateCombinationV2> sourceFirmwareUpdateInfos, ref List<Device_Capability_Desp> destinationDeviceCapability)
		{
			List<UpdateItemInfo> updateItems = null;
			List<UpdateItemInfo> notUpdateItems = null;

			string updateItemText = string.Empty;
			string notUpdateItemText = string.Empty;

			if (destinationDeviceCapability == null)
			{
				return;
			}

			if (destinationDeviceCapability.Count > 0)
			{
				destinationDeviceCapability.Clear();
			}

			if (sourceDiskDriveInfo == null ||
				sourceDiskDriveInfo.Count == 0)
			{
				return;
			}

			if (sourceFirmwareUpdateInfos == null ||
				sourceFirmwareUpdateInfos.Count == 0)
			{
				return;
			}

			updateItems = new List<UpdateItemInfo>();
			notUpdateItems = new List<UpdateItemInfo>();

			foreach (ICStorageDiskDriveInfo item1 in sourceDiskDriveInfo)
			{
				Device_Capability_Desp devCap = null;
				UpdateItemInfo newItem = null;

				UserControlConverter.GenerateStorage(item1.IdentifyDeviceData.PhysicalAddress, out devCap);

				if (item1.IdentifyDeviceData.FeatureFlag.HasFlag(ICStorageControllerFeatureTypes.FirmawreUpdate))
				{
					foreach (ICStorageFirmwareUpdateCombinationV2 item2 in sourceFirmwareUpdateInfos)
					{
						if (item1.ControllerVendor == item2.ControllerVendorID)
						{
							ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(item1, item2, out newItem);

							if (newItem != null)
							{
								break;
							}
						}
					}

					if (newItem != null)
					{
						updateItems.Add(newItem);
					}
					else
					{
						// 代表裝置的韌體版本為最新
						newItem = new UpdateItemInfo();
						newItem.ItemType = UpdateType.RecommendedUpdates;
						newItem.Product = Category_ID_Enum.Mid_Storage;
						newItem.Name = item1.IdentifyDeviceData.ModelNumber;
						newItem.Version = item1.IdentifyDeviceData.FirmwareRevision;
						newItem.NewVersion = string.Empty;
						newItem.RequireRestart = false;
						newItem.Link = string.Empty;
						newItem.ItemDescription = new DetailInformation();
						newItem.Status = new StatusInfo()
						{
							StatusMsg = SetupStatus.None,
							ProgressValue = 0
						};

						notUpdateItems.Add(newItem);
					}
				}

				UpdateItemInfoToText(updateItems, out updateItemText);

				devCap.Ext_Desp.Add("Cap_Update", "Update_List");
				devCap.Ext_Desp.Add("Update_List", updateItemText);

				UpdateItemInfoToText(notUpdateItems, out notUpdateItemText);

				devCap.Ext_Desp.Add("Update_List_UpToDate", notUpdateItemText);

				destinationDeviceCapability.Add(devCap);

				updateItems.Clear();
				notUpdateItems.Clear();

				updateItemText = string.Empty;
				notUpdateItemText = string.Empty;
			}
		}
		/// <summary>
		/// Builds one descriptor (drive 0) holding the whole update picture: Cap_Update =
		/// "Update_List", Update_List = JSON of updatable items, and Update_List_UpToDate = JSON of
		/// the other items. The destination is cleared first, and nothing is added when there are
		/// no drives.
		/// </summary>
		private void ToDeviceCapabilityDesp4OneDevices(List<ICStorageDiskDriveInfo> sourceDiskDriveInfo, List<ICStorageFirmwareUpdateCombinationV2> sourceFirmwareUpdateInfos, ref List<Device_Capability_Desp> destinationDeviceCapabilityDesp)
		{
			Device_Capability_Desp devCap = null;
			List<UpdateItemInfo> updateItems = null;
			List<UpdateItemInfo> notUpdateItems = null;
			string updateItemText = string.Empty;
			string notUpdateItemText = string.Empty;

			if (destinationDeviceCapabilityDesp == null)
			{
				return;
			}

			if (destinationDeviceCapabilityDesp.Count > 0)
			{
				destinationDeviceCapabilityDesp.Clear();
			}

			if (sourceDiskDriveInfo == null ||
				sourceDiskDriveInfo.Count == 0)
			{
				return;
			}

			updateItems = new List<UpdateItemInfo>();
			notUpdateItems = new List<UpdateItemInfo>();

			if (sourceFirmwareUpdateInfos != null || sourceFirmwareUpdateInfos.Count > 0)
			{
				//
				// 比較快閃記憶體硬體資訊，藉此找到可更新與不可更新的目標裝置
				//
				ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(sourceDiskDriveInfo, sourceFirmwareUpdateInfos, ref updateItems, ref notUpdateItems);
			}

			// For example, with 2 drives and 1 updatable, the up-to-date list holds the other one
			// and is kept. With an empty table no drive is placed, and every drive is added to the
			// up-to-date list.
			if (sourceDiskDriveInfo.Count != notUpdateItems.Count + updateItems.Count)
			{
				//
				// 然後，顯示快閃記憶體硬體資訊到前端
				//
				ToUpdateItemInfo4Summary(sourceDiskDriveInfo, ref notUpdateItems);
			}

			// GenerateStorage must return a descriptor here, because its Ext_Desp is used right
			// away.
			UserControlConverter.GenerateStorage(0, out devCap);//統一用 index為0 的硬碟。

			UpdateItemInfoToText(updateItems, out updateItemText);

			devCap.Ext_Desp.Add("Cap_Update", "Update_List");
			devCap.Ext_Desp.Add("Update_List", updateItemText);

			UpdateItemInfoToText(notUpdateItems, out notUpdateItemText);

			devCap.Ext_Desp.Add("Update_List_UpToDate", notUpdateItemText);

			destinationDeviceCapabilityDesp.Add(devCap);
        }
		/// <summary>
		/// Splits drives into updatable items and up-to-date items. For each drive, the first table
		/// entry with the same controller vendor that yields an item wins; drives with no such
		/// entry get an up-to-date item. Both lists are cleared first, and nothing is added when
		/// either input is empty.
		/// </summary>
		private void ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(List<ICStorageDiskDriveInfo> sourceDiskDriveInfo, List<ICStorageFirmwareUpdateCombinationV2> sourceFirmwareUpdateInfos, ref List<UpdateItemInfo> destinationUpdateItemInfo, ref List<UpdateItemInfo> destinationNotUpdateItemInfo)
		{
			bool isAdded = false;

			if (destinationUpdateItemInfo == null)
			{
				return;
			}

			if (destinationUpdateItemInfo.Count > 0)
			{
				destinationUpdateItemInfo.Clear();
			}
			if (destinationNotUpdateItemInfo != null)
			{
				if (destinationNotUpdateItemInfo.Count > 0)
				{
					destinationNotUpdateItemInfo.Clear();
				}
			}

			if (sourceDiskDriveInfo == null ||
				sourceDiskDriveInfo.Count == 0)
			{
				return;
			}

			if (sourceFirmwareUpdateInfos == null ||
				sourceFirmwareUpdateInfos.Count == 0)
			{
				return;
			}

			foreach (ICStorageDiskDriveInfo item1 in sourceDiskDriveInfo)
			{
				UpdateItemInfo newItem = null;

				// The vendor check here is repeated inside the single-item overload, which also
				// checks the feature flag and the revision, so a vendor match alone does not
				// produce an item.
				foreach (ICStorageFirmwareUpdateCombinationV2 item2 in sourceFirmwareUpdateInfos)
				{
					if (item1.ControllerVendor == item2.ControllerVendorID)
					{
						ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(item1, item2, out newItem);

						if (newItem != null)
						{
							destinationUpdateItemInfo.Add(newItem);
							isAdded = true;

							break;
						}
					}
				}

				// The up-to-date list may be null; then drives without an update are simply not
				// recorded.
				if (isAdded == false)
				{
					if (destinationNotUpdateItemInfo != null)
					{
						UpdateItemInfo tmpItem = null;

						ToNotUpdateItemInfo(item1, out tmpItem);

						if (tmpItem != null)
						{
							destinationNotUpdateItemInfo.Add(tmpItem);
						}
					}
				}
				else
				{
					// Reset for each drive, so one drive's match does not mark the next drive as
					// updatable.
					isAdded = false;
				}
			}
		}
		/// <summary>
		/// Replaces the destination with one up-to-date style item per drive, ignoring the firmware
		/// table. A null destination is ignored.
		/// </summary>
		private void ToUpdateItemInfo4Summary(List<ICStorageDiskDriveInfo> sourceDiskDriveInfo, ref List<UpdateItemInfo> destinationDiskDriveInfo)
		{
			if (destinationDiskDriveInfo == null)
			{
				return;
			}

			if (destinationDiskDriveInfo.Count > 0)
			{
				destinationDiskDriveInfo.Clear();
			}

			if (sourceDiskDriveInfo == null ||
				sourceDiskDriveInfo.Count == 0)
			{
				return;
			}

			foreach (ICStorageDiskDriveInfo item in sourceDiskDriveInfo)
			{
				UpdateItemInfo newItem = null;

				ToNotUpdateItemInfo(item, out newItem);

				if (newItem != null)
				{
					destinationDiskDriveInfo.Add(newItem);
				}
			}
		}
		/// <summary>
		/// Builds an update item when the drive supports firmware update, its controller vendor
		/// equals the table entry's vendor, and its current revision appears in OldVersionTable.
		/// Otherwise the out value stays null.
		/// </summary>
		private void ToUpdateItemInfo4CompareDiskInfoWithUpdateInfo(ICStorageDiskDriveInfo sourceDiskDriveInfo, ICStorageFirmwareUpdateCombinationV2 sourceFirmwareUpdateInfos, out UpdateItemInfo destinationInfo)
		{
			const StringComparison usIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
			string detailInfo = string.Empty;
			string linkPath = string.Empty;
			string strFileSize = string.Empty;
			destinationInfo = null;

			if (sourceDiskDriveInfo == null)
			{
				return;
			}

			if (sourceFirmwareUpdateInfos == null)
			{
				return;
			}

			if (sourceDiskDriveInfo.IdentifyDeviceData.FeatureFlag.HasFlag(ICStorageControllerFeatureTypes.FirmawreUpdate) == false)
			{
				return;
			}

			if (sourceDiskDriveInfo.ControllerVendor != sourceFirmwareUpdateInfos.ControllerVendorID)
			{
				return;
			}

			// Comparison ignores case with the invariant culture, so a drive revision "ab12"
			// matches a table entry "AB12". The first match ends the search.
			for (int oldVersionIndex = 0; oldVersionIndex < sourceFirmwareUpdateInfos.OldVersionTable.Count; oldVersionIndex++)
			{
				if (string.Compare(sourceDiskDriveInfo.IdentifyDeviceData.FirmwareRevision,
									sourceFirmwareUpdateInfos.OldVersionTable[oldVersionIndex],
									usIgnoreCase) == 0)
				{
					// The link joins the download site with the file's relative path; a blank site
					// address leaves the link null.
					RetrieveeDownloadFirmwareLinkPath(sourceFirmwareUpdateInfos.NewVersionFile.RelativePath, out linkPath);
					RetrieveeDownloadFirmwareSizeToString(sourceFirmwareUpdateInfos.NewVersionFile.Length, out strFileSize);

					destinationInfo = new UpdateItemInfo();
					destinationInfo.ItemType = UpdateType.RecommendedUpdates;
					destinationInfo.Product = Category_ID_Enum.Mid_Storage;
					destinationInfo.Name = sourceDiskDriveInfo.IdentifyDeviceData.ModelNumber;
					destinationInfo.Version = sourceDiskDriveInfo.IdentifyDeviceData.FirmwareRevision;
					destinationInfo.NewVersion = sourceFirmwareUpdateInfos.NewVersionFile.NewVersion;
					// Update items need a restart, and the up-to-date items built by
					// ToNotUpdateItemInfo do not.
					destinationInfo.RequireRestart = true;
					destinationInfo.Link = linkPath;
					destinationInfo.FileSize = strFileSize;

					detailInfo = StorageDataConverter.ToDetailInformationDescription(sourceDiskDriveInfo.IdentifyDeviceData.PhysicalAddress);

					destinationInfo.ItemDescription = new DetailInformation() { Category = UpdateType.RecommendedUpdates,
																				ProductType = Category_ID_Enum.Mid_Storage,
																				Version = sourceFirmwareUpdateInfos.NewVersionFile.NewVersion,
																				Descriptions = detailInfo,
																				ReleasedDate = sourceFirmwareUpdateInfos.NewVersionFile.ReleaseDate.ToString() };
					destinationInfo.Status = new StatusInfo() { StatusMsg = SetupStatus.None, ProgressValue = 0 };

					return;
				}
			}
		}
		/// <summary>
		/// Builds the item for a drive with no update: the new version and link are empty, and the
		/// file size is "0Byte". A null drive gives a null item.
		/// </summary>
		private void ToNotUpdateItemInfo(ICStorageDiskDriveInfo sourceDiskDriveInfo, out UpdateItemInfo destinationInfo)
		{
			string detailInformation = string.Empty;

			destinationInfo = null;

			if (sourceDiskDriveInfo == null)
			{
				return;
			}

			destinationInfo = new UpdateItemInfo();
			destinationInfo.ItemType = UpdateType.RecommendedUpdates;
			destinationInfo.Product = Category_ID_Enum.Mid_Storage;
			destinationInfo.Name = sourceDiskDriveInfo.IdentifyDeviceData.ModelNumber;
			destinationInfo.Version = sourceDiskDriveInfo.IdentifyDeviceData.FirmwareRevision;
			destinationInfo.NewVersion = string.Empty;
			destinationInfo.RequireRestart = false;
			destinationInfo.Link = string.Empty;
			destinationInfo.FileSize = "0Byte";

			detailInformation = StorageDataConverter.ToDetailInformationDescription4LatestVersion(sourceDiskDriveInfo.IdentifyDeviceData.PhysicalAddress);

			destinationInfo.ItemDescription = new DetailInformation() { Category = UpdateType.RecommendedUpdates,
																		ProductType = Category_ID_Enum.Mid_Storage,
																		Version = sourceDiskDriveInfo.IdentifyDeviceData.FirmwareRevision,
																		Descriptions = detailInformation,
																		ReleasedDate = string.Empty };
			destinationInfo.Status = new StatusInfo() { StatusMsg = SetupStatus.None, ProgressValue = 0 };
		}
		/// <summary>
		/// Serializes the items with Json.NET; a null list gives an empty string, and an empty list
		/// gives "[]".
		/// </summary>
		private void UpdateItemInfoToText(List<UpdateItemInfo> sourceInfos, out string destinationText)
		{
			destinationText = string.Empty;

			if (sourceInfos == null)
			{
				return;
			}

			destinationText = Newtonsoft.Json.JsonConvert.SerializeObject(sourceInfos);
		}
		private void ToUpdateItemInfo(string sourceText, out List<UpdateItemInfo> destinationInfos)
		{
			destinationInfos = null;

			if (string.IsNullOrEmpty(sourceText) || string.IsNullOrWhiteSpace(sourceText))
			{
				return;
			}

			destinationInfos = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UpdateItemInfo>>(sourceText);
		}
		private void TestDownloadFile(string newUriTxt)
		{
			string localFilePathName = string.Empty;
			StorageDownloadFirmwareEx tmpItem = new StorageDownloadFirmwareEx();

			tmpItem.DownloadFile(newUriTxt, out localFilePathName);
		}
		/// <summary>
		/// Reports progress for the current chain item. It sets that item's status and percentage,
		/// serializes just that item as Update_List with Cap_Update = "Update_Status", and raises
		/// UI_Event on the UI thread. An empty queue or an index outside it makes the call do
		/// nothing.
		/// </summary>
		private void report_event(SetupStatus updateStatus, int updateProgressPercentage)
		{
			Device_Capability_Desp newItem = null;
			int currentItemIndex = 0;
			string updateItemText = string.Empty;

			if (UpdateItems.Count == 0)
			{
				return;
			}

			currentItemIndex = UpdateItemIndex;

			if (currentItemIndex < 0 || currentItemIndex >= UpdateItems.Count)
			{
				return;
			}

			UpdateItems[currentItemIndex].Status.StatusMsg = updateStatus;
			UpdateItems[currentItemIndex].Status.ProgressValue = updateProgressPercentage;

			// Only the current item is sent, so each progress event describes one item and not the
			// whole queue.
			updateItemText = Gigabyte.IC.Profile.ICJsonGenerater.ToString(new List<UpdateItemInfo> { UpdateItems[currentItemIndex] }, typeof(List<UpdateItemInfo>));

			UserControlConverter.GenerateStorage(0, out newItem);

			if (newItem == null)
			{
				return;
			}

			newItem.Ext_Desp.Add("Cap_Update", "Update_Status");
			newItem.Ext_Desp.Add("Update_List", updateItemText);

			// Raised through the dispatcher because the WebClient and worker callbacks that call
			// this method are not guaranteed to run on the UI thread.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => {
				List<Device_Capability_Desp> newDeviceCapabilityDescriptions = new List<Device_Capability_Desp>();

				newDeviceCapabilityDescriptions.Add(newItem);
				OnUIEvent(newDeviceCapabilityDescriptions);
			}));
		}

		/// <summary>
		/// Replaces the list with the firmware table downloaded from the online server; a null list
		/// is ignored.
		/// </summary>
		private void RetrieveDownloadFirmwareUpdateTable(ref List<ICStorageFirmwareUpdateCombinationV2> pFirmwareAvailableInfos)
		{
			if (pFirmwareAvailableInfos == null)
			{
				return;
			}

			if (pFirmwareAvailableInfos.Count > 0)
			{
				pFirmwareAvailableInfos.Clear();
			}

			// 從Internet下載最新韌體清單
			StorageDownloadFirmwareEx source = new StorageDownloadFirmwareEx();

			source.DownloadTable(ref pFirmwareAvailableInfos);
		}
		/// <summary>
		/// Joins the site URI and the relative path with one "/" added by this code: base "site/"
		/// with "dir/f.bin" gives "site/dir/f.bin", and base "site" gives the same result. A blank
		/// or absent site address leaves the link null.
		/// </summary>
		private void RetrieveeDownloadFirmwareLinkPath(string newVersionFileRelativePath, out string pLinkPath)
		{
			pLinkPath = null;

			var ex = new StorageDownloadFirmwareEx();
			var tmpLinkWithoutSlash = ex.SiteAddress?.SiteUri;

			if (string.IsNullOrWhiteSpace(tmpLinkWithoutSlash))
			{
				return;
			}

			if (tmpLinkWithoutSlash.EndsWith("/", StringComparison.InvariantCulture))
			{
				pLinkPath = $"{tmpLinkWithoutSlash}{newVersionFileRelativePath}";
			}
			else
			{
				pLinkPath = $"{tmpLinkWithoutSlash}/{newVersionFileRelativePath}";
			}
		}
		private void RetrieveeDownloadFirmwareSizeToString(long newVersionFileLength, out string pFileSize)
		{
			pFileSize = StorageDownloadFirmwareBase.SizeToString(newVersionFileLength);
		}
		private bool ShouldSkipPhisonDisk(ICStorageDiskDriveInfo diskInfo)
		{
			bool tmpResult = false;
			int gigaByteProdId = 0x1987;
			string targetFileName = "ERFM";

			if (diskInfo == null || diskInfo.IdentifyDeviceData == null)
			{
				return tmpResult;
			}

			if (diskInfo.IdentifyDeviceData.VendorID == gigaByteProdId)
			{
				string strMidTxt = diskInfo.IdentifyDeviceData.FirmwareRevision;

				if (!string.IsNullOrEmpty(strMidTxt) && strMidTxt.StartsWith(targetFileName, StringComparison.InvariantCultureIgnoreCase))
				{
					tmpResult = true;
				}
			}

			return tmpResult;
		}
		/// <summary>
		/// Moves the chain to the next queued item and schedules its download after newInterval.
		/// Running past the last item ends the chain: the index goes back to -1 and the queue is
		/// cleared. For example, with 3 items, index 1 moves to 2, and index 2 ends the chain.
		/// </summary>
		private void DelayStartDownLoadFileInBackground(TimeSpan newInterval)
		{
			int newItemIndex = 0;

			if (UpdateItemIndex >= UpdateItems.Count)
			{
				UpdateItemIndex = -1;
				UpdateItems.Clear();
				return;
			}

			// Starting from the idle value -1, the first item scheduled is index 0.
			newItemIndex = UpdateItemIndex + 1;

			if (newItemIndex >= UpdateItems.Count)
			{
				UpdateItemIndex = -1;
				UpdateItems.Clear();
				return;
			}

			//
			// 目的為了讓前端應用程式的SendCommand函式能正確地接收到讀取更新資訊的這個狀態，避免pipe_persist_cleanup
			//返回timeout錯誤(因為收到的response不是完整的資訊，僅僅是DOWNLOAD而已)而產生非預期的狀況。
			UpdateItemIndex = newItemIndex;

			// A fresh one-shot timer each time; the tick handler stops it, and the running
			// dispatcher keeps it alive until then.
			DispatcherTimer DelayInvokeTimer = new DispatcherTimer();
			DelayInvokeTimer.Tick += DownLoadFileDelayTimer_Tick;
			DelayInvokeTimer.Interval = newInterval;
			DelayInvokeTimer.Start();
		}
		private void DownLoadFileDelayTimer_Tick(object sender, EventArgs e)
		{
			DispatcherTimer eventTimer = null;
			int currentItemIndex = 0;

			eventTimer = sender as DispatcherTimer;

			if (eventTimer == null)
			{
				return;
			}

			// Stopped on the first tick so each scheduled item is downloaded only once.
			eventTimer.Stop();

			currentItemIndex = UpdateItemIndex;
			// Relies on DelayStartDownLoadFileInBackground having checked the index, because no
			// bounds check is made here.
			DownLoadFileInBackground(UpdateItems[currentItemIndex].Link);
		}
		/// <summary>
		/// Starts an asynchronous download of the link to the local path derived from it. A blank
		/// link or a blank save path means nothing starts, and the chain stops at this item.
		/// </summary>
		private void DownLoadFileInBackground(string httpAddress)
		{
			Uri uri = null;
			string newPathName = string.Empty;

			if (string.IsNullOrEmpty(httpAddress) || string.IsNullOrWhiteSpace(httpAddress))
			{
				return;
			}

			newPathName = StorageDownloadFirmwareBase.LinkToSaveFilePath(httpAddress);

			if (string.IsNullOrEmpty(newPathName) || string.IsNullOrWhiteSpace(newPathName))
			{
				return;
			}

			// The Uri constructor throws for a link that is not an absolute URI, and that
			// exception leaves the timer tick.
			uri = new Uri(httpAddress);

			// Setup WebPage for downloading.
			System.Net.WebClient client = new System.Net.WebClient();

			// Handlers are attached before the download starts, so no progress or completion event
			// can be missed.
			client.DownloadFileCompleted += WebClient_DownloadFileCompleted;
			client.DownloadProgressChanged += WebClient_DownloadProgressChanged;
			client.DownloadFileAsync(uri, newPathName);
		}
		/// <summary>
		/// Logs each progress report and passes the percentage on as Downloading status for the
		/// current item.
		/// </summary>
		private void WebClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
		{
			string tmpMsgTxt = string.Empty;

			tmpMsgTxt = string.Format("WebClient.DownloadProgressChanged: {0} downloaded {1} of {2} bytes. {3} % complete...",
									(string)e.UserState, e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage);
			m_loger.Debug(tmpMsgTxt);

			report_event(SetupStatus.Downloading, e.ProgressPercentage);
		}
		/// <summary>
		/// A successful download starts the firmware write for the current item. An error or a
		/// cancel is only logged, so the chain stops there and UpdateItemIndex keeps its value.
		/// </summary>
		private void WebClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			int currentItemIndex = 0;

			if (e.Error != null)
			{
				m_loger.Error(e.Error, "WebClient.DownloadFile is exception occurred.");

				return;
			}
			else if (e.Cancelled)
			{
				m_loger.Debug("WebClient.DownloadFile is cancelled.");

				return;
			}

			m_loger.Debug("WebClient.DownloadFile is completed.");

			currentItemIndex = UpdateItemIndex;

			if (currentItemIndex < UpdateItems.Count)
			{
				WriteFirmareFileInBackground(UpdateItems[currentItemIndex]);
			}
		}
		/// <summary>
		/// Opens the modeless busy window at most once and disables the owner window while it is
		/// open. Every call must be paired with CloseBusyIndicator, which enables the owner again.
		/// </summary>
		private void ShowBusyIndicator()
		{
			Window owner = null;

			if (m_busyIndicator != null)
			{
				return;
			}

			m_busyIndicator = new InternalBusyIndicator();

			owner = Window.GetWindow(this);

			if (owner != null)
			{
				m_busyIndicator.Owner = owner;
				// The owner window is disabled because Show is not modal and would otherwise leave
				// the page clickable during a scan or erase.
				owner.IsEnabled = false;
			}

			m_busyIndicator.ShowInTaskbar = false;
			m_busyIndicator.WindowStartupLocation = (owner != null) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

			m_busyIndicator.Show();
		}

		/// <summary>
		/// Enables the owner window again and closes the busy window; calling it while no window is
		/// open does nothing.
		/// </summary>
		private void CloseBusyIndicator()
		{
			Window owner = null;

			if (m_busyIndicator == null)
			{
				return;
			}

			owner = Window.GetWindow(this);

			if (owner != null)
			{
				owner.IsEnabled = true;
			}

			m_busyIndicator.Close();
			m_busyIndicator = null;
		}

		private bool CheckShowBusyIndicator()
		{
			return (m_busyIndicator != null);
		}

		/// <summary>
		/// Starts the background drive scan and then shows the busy window; the completion handler
		/// closes it.
		/// </summary>
		private void ScanDiskAsync()
		{
			StorageScanBackgroundWorker scanDisk = new StorageScanBackgroundWorker();

			scanDisk.RunWorkerCompleted += StorageScanBackgroundWorker_RunWorkerCompleted;
			scanDisk.RunWorkerAsync();

			ShowBusyIndicator();
		}

		/// <summary>
		/// Handles the end of a drive scan. An error disables the whole panel; a cancel returns
		/// before the menu bar and content area are enabled again. On success, the scanned
		/// descriptor goes to the menu bar, and the panel, menu bar and content area are all
		/// enabled.
		/// </summary>
		private void StorageScanBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Device_Capability_Desp newDeviceCapability = null;
			string diskMessageInfo = string.Empty;

			if (sender is StorageScanBackgroundWorker == false)
			{
				return;
			}

			CloseBusyIndicator();
           
			if (e.Error != null)
			{
				// After a scan error the panel stays disabled until a later successful scan
				// enables it.
				m_loger.Error(e.Error, "Search SSD is failed.");

				// 沒有安裝任何裝置，表示UserControl要被disable
				this.IsEnabled = false;

				return;
			}
			else if (e.Cancelled)
			{
				m_loger.Debug("CancelAsync was called.");
                
				return;
			}

			newDeviceCapability = e.Result as Device_Capability_Desp;

			// Setting DeviceCapability is what fills the menu bar items; the item count logged
			// below is read after this assignment.
			UcStorageMenuBar.DeviceCapability = newDeviceCapability;

			if (UcStorageMenuBar.Items != null && UcStorageMenuBar.Items.Count > 0)
			{
				diskMessageInfo = string.Format("The number of SSD found is {0}.", UcStorageMenuBar.Items.Count);
			}
			else
			{
				diskMessageInfo = "SSD not detected.";
			}

			m_loger.Info(diskMessageInfo);

			// Enables the panel again after SyncUI disabled it to start the first scan.
			if (this.IsEnabled == false)
			{
				this.IsEnabled = true;
			}

			UcStorageMenuBar.IsEnabled = true;
			ContentLayoutGrid.IsEnabled = true;
		}

		/// <summary>
		/// Writes firmware for one item on the reused worker. The previous write must have
		/// finished, because BackgroundWorker.RunWorkerAsync throws while the worker is still busy.
		/// </summary>
		private void WriteFirmareFileInBackground(UpdateItemInfo targetUpdateItemInfo)
		{
			if (m_writeFirmwareBackgroundWorker == null)
			{
				m_writeFirmwareBackgroundWorker = new StorageWriteFirmwareBackgroundWorkerEx();
				m_writeFirmwareBackgroundWorker.RunWorkerCompleted += StorageWriteFirmwareBackgroundWorker_RunWorkerCompleted;
				m_writeFirmwareBackgroundWorker.ProgressChanged += StorageWriteFirmwareBackgroundWorker_ProgressChanged;
			}

			m_writeFirmwareBackgroundWorker.RunWorkerAsync(targetUpdateItemInfo);
        }

		/// <summary>
		/// Passes each write percentage on as Updating status for the current item.
		/// </summary>
		private void StorageWriteFirmwareBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			string tmpMsgTxt = string.Empty;

			tmpMsgTxt = string.Format("Write Firmware {0} % complete...", e.ProgressPercentage);
			m_loger.Debug(tmpMsgTxt);

			report_event(SetupStatus.Updating, e.ProgressPercentage);
		}

		/// <summary>
		/// A failed or cancelled write is only logged, which ends the chain at that item. A
		/// successful write reports 100 % Succeed and schedules the next item's download two
		/// seconds later.
		/// </summary>
		private void StorageWriteFirmwareBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				m_loger.Error(e.Error, "Write firmware is failed.");

				return;
			}
			else if (e.Cancelled)
			{
				m_loger.Debug("Write firmware is cancelled.");

				return;
			}

			report_event(SetupStatus.Succeed, 100);
			DelayStartDownLoadFileInBackground(TimeSpan.FromSeconds(2));
		}

		/***********************************************************************************/
		/************************************** TestStub ***********************************/
		/***********************************************************************************/
		private void TestReadDiskInfo()
		{
			Dictionary<string, string> tmpStorageInfos = new Dictionary<string, string>();

			RetrieveDiskInfo(ref tmpStorageInfos);
		}
		private void TestEraseDisk()
		{
			Dictionary<string, string> tmpStorageInfos = new Dictionary<string, string>();
			Device_Capability_Desp tmpCapabilityDesp = null;

			tmpStorageInfos.Add("Erase", "0");

			StorageScanBackgroundWorker.GetStorageInformation(out tmpCapabilityDesp);

			if (ICStorageStringValue.ParseOutputParameter(tmpCapabilityDesp.Ext_Desp) != ICStorageTargetTypes.PhysicalDriveSetInfo)
			{
				return;
			}

			List<ICStorageDiskDriveInfo> infos = new List<ICStorageDiskDriveInfo>();
			
			// 找出指定SSD裝置
			RetrieveDiskDriveInfoByInformation(tmpCapabilityDesp.Ext_Desp, ref infos);

			if (infos.Count == 0)
			{
				return;
			}

			tmpCapabilityDesp = Win32SecureErase(infos[0]);
		}
		private void TestReadHealth()
		{
			Dictionary<string, string> tmpStorageInfos = new Dictionary<string, string>();

			RetrieveDiskHealth(ref tmpStorageInfos);
		}

		/// <summary>
		/// Runs one service command on the thread pool and sends its JSON result to a named pipe
		/// server. The request must have page Get_All_Support or Cap_SsdTool, a non-empty Ext_Desp,
		/// and a WPF_CLASS equal to this class's full name. GPILOT is checked before Read, and Read
		/// before Erase.
		/// </summary>
		private async Task DispatchReceivedCommandAsync(UI_Ini_Device_Args_Class sourceInitDeviceArgs)
		{
			m_loger?.Info(string.Format("DispatchReceivedCommandAsync enter: FunctionPage={0}, Ext_Desp={1}, ThreadId={2}",
					 sourceInitDeviceArgs?.FunctionPage, sourceInitDeviceArgs?.Ext_Desp?.Count.ToString() ?? "null",
					 Thread.CurrentThread.ManagedThreadId));

			if (sourceInitDeviceArgs == null)
			{
				m_loger?.Warn("DispatchReceivedCommandAsync return: sourceInitDeviceArgs is null.");
				return;
			}
			if (sourceInitDeviceArgs.FunctionPage != Capability_Keys.Get_All_Support &&
				sourceInitDeviceArgs.FunctionPage != Capability_Keys.Cap_SsdTool)
			{
				m_loger?.Warn(string.Format("DispatchReceivedCommandAsync return: FunctionPage={0} is not in allowed range (Get_All_Support, Cap_SsdTool).",
					sourceInitDeviceArgs.FunctionPage));
				return;
			}
			// Unlike SyncWebUI, an empty Ext_Desp is rejected even for Get_All_Support, because
			// WPF_CLASS is required here.
			if (sourceInitDeviceArgs.Ext_Desp.Count == 0)
			{
				m_loger?.Warn("DispatchReceivedCommandAsync return: Ext_Desp.Count is 0.");
				return;
			}

			string wpfClassName = null;
			bool hasWpfClass = sourceInitDeviceArgs.Ext_Desp.TryGetValue("WPF_CLASS", out wpfClassName);
			if (!hasWpfClass)
			{
				m_loger?.Warn("DispatchReceivedCommandAsync return: WPF_CLASS key not found in Ext_Desp.");
				return;
			}
			// An exact, case-sensitive match is required; any other value rejects the command with
			// only a warning.
			if (wpfClassName != "MB.CPNT.Internal.Storage.StorageGroupPanel")
			{
				m_loger?.Warn("DispatchReceivedCommandAsync return: WPF_CLASS=" + wpfClassName + " does not match expected value.");
				return;
			}

			string gpilotValue;
			if (sourceInitDeviceArgs.Ext_Desp.TryGetValue("GPILOT", out gpilotValue))
			{
				m_loger?.Debug("DispatchReceivedCommandAsync branch: GPILOT hit, value=" + gpilotValue);

				// Only GPILOT = "INITIAL" builds a payload; for any other value jsonTxt stays
				// null, and nothing is sent.
				await Task.Run(() =>
				{
					try
					{
						var npSrvName = "GccV2Svc";
						string jsonTxt = null;
						if (gpilotValue == "INITIAL")
						{
							var tmpStorageInfos = new Dictionary<string, string>();
							RetrieveDiskInfo(ref tmpStorageInfos);
							if (tmpStorageInfos != null)
							{
								jsonTxt = GBT_Comm_Fun.Json_Fun.Get_Json_String(tmpStorageInfos, typeof(Dictionary<string, string>));

							}
						}
						// The pipe is written only when there is a payload, so an unsupported
						// value produces no reply at all.
						if (!string.IsNullOrEmpty(jsonTxt) && !string.IsNullOrWhiteSpace(jsonTxt))
						{

							GBT_Comm_Fun.RPC_Fun_Class.Send_To_Pipe_Server(npSrvName, jsonTxt);
						}
					}
					catch (Exception ex)
					{
						m_loger?.Error("DispatchReceivedCommandAsync exception in GPILOT block: " + ex.Message + ", StackTrace=" + ex.StackTrace + ", InnerException=" + ex.InnerException?.Message);
					}
				});
			}
			else
			{
				string readValue;
				if (sourceInitDeviceArgs.Ext_Desp.TryGetValue("Read", out readValue))
				{
					m_loger?.Debug("DispatchReceivedCommandAsync branch: Read hit, value=" + readValue);

					// Only Read = "0" builds a payload; other Read values are logged as skipped,
					// and nothing is sent.
					await Task.Run(() =>
					{
						try
						{
							var npSrvName = "GccV2Svc";
							string jsonTxt = null;

							m_loger?.Debug(string.Format("DispatchReceivedCommandAsync [Read]: ReadValue==\"0\" is {0}",
								readValue == "0"));

							if (readValue == "0")
							{
								var tmpStorageInfos = new Dictionary<string, string>();

								m_loger?.Debug("DispatchReceivedCommandAsync [Read]: before RetrieveDiskHealth.");
								RetrieveDiskHealth(ref tmpStorageInfos);
								m_loger?.Debug(string.Format(
									"DispatchReceivedCommandAsync [Read]: after RetrieveDiskHealth, storInfo={0}.",
									tmpStorageInfos != null ? tmpStorageInfos.Count.ToString() + " items" : "null"));

								if (tmpStorageInfos != null)
								{
									m_loger?.Debug(string.Format(
										"DispatchReceivedCommandAsync [Read]: before JSON convert, storInfo.Count={0}.",
										tmpStorageInfos.Count));

								jsonTxt = GBT_Comm_Fun.Json_Fun.Get_Json_String(tmpStorageInfos, typeof(Dictionary<string, string>));

									m_loger?.Debug(string.Format(
										"DispatchReceivedCommandAsync [Read]: after JSON convert, jsonTxt length={0}.",
										jsonTxt != null ? jsonTxt.Length.ToString() : "null"));
								}
							}

							if (!string.IsNullOrEmpty(jsonTxt) && !string.IsNullOrWhiteSpace(jsonTxt))
							{
								m_loger?.Debug(string.Format(
									"DispatchReceivedCommandAsync [Read]: before Send_To_Pipe_Server, pipe={0}, jsonTxt length={1}.",
									npSrvName, jsonTxt.Length));

								GBT_Comm_Fun.RPC_Fun_Class.Send_To_Pipe_Server(npSrvName, jsonTxt);

								m_loger?.Debug("DispatchReceivedCommandAsync [Read]: Send_To_Pipe_Server send done.");
							}
							else
							{
								m_loger?.Warn("DispatchReceivedCommandAsync [Read]: jsonTxt is null or empty, skipping Send_To_Pipe_Server.");
							}
						}
						catch (Exception ex)
						{
							m_loger?.Error("DispatchReceivedCommandAsync exception in Read block: " + ex.Message + ", StackTrace=" + ex.StackTrace + ", InnerException=" + ex.InnerException?.Message);
						}
					});
				}
				else
				{
					string eraseValue;
					// An Erase request is only logged; no erase runs and no reply is sent.
					if (sourceInitDeviceArgs.Ext_Desp.TryGetValue("Erase", out eraseValue))
					{
						m_loger?.Debug("DispatchReceivedCommandAsync branch: Erase hit, value=" + eraseValue);
					}
					else
					{
						// neither key found: log diagnostic
						string keys = string.Join(", ", sourceInitDeviceArgs.Ext_Desp.Keys);
						m_loger?.Debug("DispatchReceivedCommandAsync: no branch matched. Ext_Desp keys=[" + keys + "]");
					}
				}
			}
		}
		/// <summary>
		/// Fills the dictionary with the drive-info reply. The three header keys come first, then
		/// DiskCount and DiskN keys for each distinct physical drive. A failed query or any
		/// exception leaves only the keys written so far, with no error reported.
		/// </summary>
		private void RetrieveDiskInfo(ref Dictionary<string, string> pCurrentStorageInfos)
		{
			int tmpList = 0;

			if (pCurrentStorageInfos == null)
			{
				return;
			}

			if (pCurrentStorageInfos.Count > 0)
			{
				pCurrentStorageInfos.Clear();
			}

			pCurrentStorageInfos.Add("UserControl", "StorageGroupPanel");
			pCurrentStorageInfos.Add("RefreshValue", "StoragePage");
			pCurrentStorageInfos.Add("Function", "StorageInfo");

			try
			{
				Device_Capability_Desp tmpCapabilityDesp = null;

				// Drive data comes from a fresh query rather than from the menu bar, so this works
				// even when the page has never scanned.
				StorageScanBackgroundWorker.GetStorageInformation(out tmpCapabilityDesp);

				if (tmpCapabilityDesp == null)
				{
					return;
				}

				// The reply must carry PhysicalDriveSetInfo output; any other output type leaves
				// just the header keys.
				if (ICStorageStringValue.ParseOutputParameter(tmpCapabilityDesp.Ext_Desp) != ICStorageTargetTypes.PhysicalDriveSetInfo)
				{
					return;
				}

				List<ICStorageDiskDriveInfo> infos = new List<ICStorageDiskDriveInfo>();

				RetrieveDiskDriveInfoByInformation(tmpCapabilityDesp.Ext_Desp, ref infos);

				// Filter out duplicate physical drives
				 infos = infos
					.GroupBy(d => d.IdentifyDeviceData?.PhysicalAddress)
					.Select(g => g.First())
					.ToList();
				

				// Duplicates are removed by PhysicalAddress, keeping the first record; records
				// with a null identity all fall into one group. For example, three records with
				// addresses 0, 1 and 1 become two drives, and DiskCount is "2".
				if (infos.Count == 0)
				{
					return;
				}

				// DiskCount counts every distinct drive, but DiskDriveInfoToString skips drives
				// whose S.M.A.R.T. read fails, so the count can be larger than the number of DiskN
				// entries.
				tmpList = infos.Count;
				pCurrentStorageInfos.Add("DiskCount", tmpList.ToString(CultureInfo.InvariantCulture));
				DiskDriveInfoToString(infos, ref pCurrentStorageInfos);
			}
			catch (Exception ex)
			{
				// Only the header keys stay, as with no drive; the cause is logged.
				m_loger?.Error(ex, "Reading the disk information is failed.");
			}
		}
		/// <summary>
		/// Extracts the PhysicalDriveSetInfo JSON from the reply dictionary, parses it, and adds a
		/// clone of each drive record. The destination is cleared first and stays empty when there
		/// is no such output or parsing yields null.
		/// </summary>
		private void RetrieveDiskDriveInfoByInformation(Dictionary<string, string> sourceDictionary, ref List<ICStorageDiskDriveInfo> destinationInfos)
		{
			string jsonTxt = string.Empty;
			ICStorageOverallInfo diskDrives = null;

			if (destinationInfos == null)
			{
				return;
			}

			if (destinationInfos.Count > 0)
			{
				destinationInfos.Clear();
			}

			jsonTxt = ICStorageStringValue.ExtractOutputParameterToString(ICStorageTargetTypes.PhysicalDriveSetInfo, sourceDictionary);

			if (string.IsNullOrEmpty(jsonTxt) || string.IsNullOrWhiteSpace(jsonTxt))
			{
				return;
			}

			diskDrives = (ICStorageOverallInfo)Json_Fun.From_Json_String(jsonTxt, typeof(ICStorageOverallInfo));

			if (diskDrives == null)
			{
				return;
			}

			foreach (ICStorageDiskDriveInfo item in diskDrives.Infos)
			{
				destinationInfos.Add((ICStorageDiskDriveInfo)item.Clone());
			}
		}
		/// <summary>
		/// Adds DiskNSmart, DiskNInfo and DiskNDriveLetter entries for each drive, where N is the
		/// drive's position in ddInfos. A drive whose S.M.A.R.T. read or parse fails is skipped, so
		/// N can skip numbers; each entry is added only when its text is non-empty.
		/// </summary>
		public void DiskDriveInfoToString(List<ICStorageDiskDriveInfo> ddInfos, ref Dictionary<string, string> pCurrentStorageInfos)
		{
			Device_Capability_Desp newDeviceCapability = null;
			ICStorageSmartAttributeReport diskInfo = null;
			string logText = null;
			string diskInfoText = null;

			if (pCurrentStorageInfos == null)
			{
				return;
			}

			if (ddInfos == null || ddInfos.Count == 0)
			{
				return;
			}

			for (int index = 0; index < ddInfos.Count; index++)
			{
				ICStorageDiskDriveInfo item = ddInfos[index];

				// One detector read per drive, the same read that the monitor timer makes for the
				// selected drive.
				newDeviceCapability = Win32RetrieveSmartInfo(item);

				if (newDeviceCapability == null)
				{
					continue;
				}

				RetrieveDateBySMART(newDeviceCapability.Ext_Desp, out diskInfo);

				if (diskInfo == null)
				{
					continue;
				}

				string diskHealthStatus;
				string diskPowerOnTime;
				string diskTemperature;
				string diskEndurance;

				RetrieveHwMonitorInfo(diskInfo,
									  out diskHealthStatus, out diskEndurance, out diskPowerOnTime, out diskTemperature);
				LogsToText(diskInfo.Logs, out logText);

				// 指定的硬碟裝置
				// 輸出Key = Disk{0}Smart, {0}是指硬碟編號0~99，Value是詳細S.M.A.R.T.值，以":"分隔元素
				if (!string.IsNullOrEmpty(logText))
				{
					// Add throws on a duplicate key, so the dictionary must not already hold
					// entries for these indexes; RetrieveDiskInfo clears it before calling.
					pCurrentStorageInfos.Add(string.Format("Disk{0}Smart", index), logText);
				}

				// 輸出Key = Disk{0}Info, {0}是指硬碟編號0~99
				// value = 0:1:2:3:4:5:6:7:8
				DiskXInfoToInfoString(item, diskHealthStatus, diskPowerOnTime, diskTemperature, out diskInfoText);

				if (!string.IsNullOrEmpty(diskInfoText))
				{
					pCurrentStorageInfos.Add(string.Format("Disk{0}Info", index), diskInfoText);
				}

				// 輸出Key = Disk{0}DriveLetter, {0}是指硬碟編號0~99
				// 例如: Key = Disk0DriveLetter, Value = A:C:D:E
				DiskXInfoToDriveLetterString(item, out diskInfoText);

				if (!string.IsNullOrEmpty(diskInfoText))
				{
					pCurrentStorageInfos.Add(string.Format("Disk{0}DriveLetter", index), diskInfoText);
				}
			}
		}
		/// <summary>
		/// Builds the nine-field, colon-separated DiskNInfo value in this order: physical address,
		/// capacity, firmware revision, controller function text, health, model, power-on time,
		/// temperature, serial. Null fields become empty text; for example, a missing serial leaves
		/// the value ending in ":".
		/// </summary>
		private void DiskXInfoToInfoString(ICStorageDiskDriveInfo sourceDiskDriveInfo, string sourceDiskHealthStatus, string sourceDiskPowerOnTime, string sourceDiskTemperature, out string destinationData)
		{
			destinationData = null;

			if (sourceDiskDriveInfo == null || sourceDiskDriveInfo.IdentifyDeviceData == null)
			{
				return;
			}

			var info = sourceDiskDriveInfo.IdentifyDeviceData;

			string physicalAddress       = info.PhysicalAddress.ToString(CultureInfo.InvariantCulture);
			string capacity              = info.Capacity.ToString(CultureInfo.InvariantCulture);
			string firmwareRevision      = info.FirmwareRevision ?? string.Empty;
			string controllerFunction    = info.ControllerFunction?.Text ?? string.Empty;
			string diskHealthStatus      = sourceDiskHealthStatus ?? string.Empty;
			string modelNumber           = info.ModelNumber ?? string.Empty;
			string powerOnTime           = sourceDiskPowerOnTime ?? string.Empty;
			string temperature           = sourceDiskTemperature ?? string.Empty;
			string serialNumber          = info.SerialNumber ?? string.Empty;

			// Numbers use the invariant culture, so a decimal point never turns into a comma on
			// localized systems.
			destinationData = string.Format(CultureInfo.InvariantCulture,
				"{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}:{8}",
				physicalAddress, capacity, firmwareRevision, controllerFunction,
				diskHealthStatus, modelNumber, powerOnTime, temperature, serialNumber);
		}
		/// <summary>
		/// Joins the drive's letters with ":", so letters C and D give "C:D"; a drive without a
		/// letter list gets no value.
		/// </summary>
		private void DiskXInfoToDriveLetterString(ICStorageDiskDriveInfo sourceDiskDriveInfo, out string destinationData)
		{
			destinationData = null;

			if (sourceDiskDriveInfo == null ||
				sourceDiskDriveInfo.DriveLetter == null || sourceDiskDriveInfo.DriveLetter.Drive == null)
			{
				return;
			}

			destinationData = string.Join(":", sourceDiskDriveInfo.DriveLetter.Drive);
		}
		/// <summary>
		/// Turns attributes into "id:name:value" triples joined by ":" with no trailing separator.
		/// Null entries and identifier 0 are dropped. For example, (9, "PowerOn", 120) and (194,
		/// "Temp", 35) give "9:PowerOn:120:194:Temp:35"; an empty result leaves an empty string.
		/// </summary>
		private void LogsToText(List<ICStorageSmartAttribute> sourceData, out string destinationData)
		{
			List<ICStorageSmartAttribute> logs = null;
			StringBuilder newText = null;

			destinationData = string.Empty;

			if (sourceData == null || sourceData.Count == 0)
			{
				return;
			}

			logs = sourceData.Where(log => log != null && log.Identifier != 0).ToList();

			if (logs.Count == 0)
			{
				return;
			}

			newText = new StringBuilder();

			for (int index = 0; index < logs.Count; index++)
			{
				ICStorageSmartAttribute item = logs[index];
				var decodeValue = item.DecodeValue.ToString(CultureInfo.InvariantCulture);
				string name = item.Name ?? string.Empty;

				if (index == logs.Count - 1)
				{
					newText.AppendFormat("{0}:{1}:{2}", item.Identifier, name, decodeValue);
				}
				else
				{
					newText.AppendFormat("{0}:{1}:{2}:", item.Identifier, name, decodeValue);
				}
			}

			destinationData = newText.ToString();
		}
		/// <summary>
		/// Extracts the PhysicalDriveSmartInfo JSON from a read reply and parses it into a report;
		/// a reply without that output yields null.
		/// </summary>
		private void RetrieveDateBySMART(Dictionary<string, string> sourceDictionary, out ICStorageSmartAttributeReport destinationInfos)
		{
			string tmpJsonTxt = string.Empty;

			destinationInfos = null;

			tmpJsonTxt = ICStorageStringValue.ExtractOutputParameterToString(ICStorageTargetTypes.PhysicalDriveSmartInfo, sourceDictionary);

			if (string.IsNullOrEmpty(tmpJsonTxt) || string.IsNullOrWhiteSpace(tmpJsonTxt))
			{
				return;
			}

			destinationInfos = (ICStorageSmartAttributeReport)Json_Fun.From_Json_String(tmpJsonTxt, typeof(ICStorageSmartAttributeReport));
		}
		/// <summary>
		/// Derives display strings from decoded S.M.A.R.T. logs. The defaults are health "Good",
		/// endurance "100", power-on "0" and temperature "0", and each value is replaced only when
		/// its log type is present.
		/// </summary>
		private void RetrieveHwMonitorInfo(ICStorageSmartAttributeReport targetReport, out string diskHealthStatus, out string diskEndurance, out string diskPowerOnTime, out string diskTemperature)
		{
			int currentIndex = 0;
			ICStorageSmartLogTypes targetType = ICStorageSmartLogTypes.None;

			diskHealthStatus = "Good";
			diskEndurance = "100";
			diskPowerOnTime = "0";
			diskTemperature = "0";

			if (targetReport == null || targetReport.DecodeLogs == null || targetReport.DecodeLogs.Count == 0)
			{
				return;
			}

			targetType = ICStorageSmartLogTypes.Temperature;
			currentIndex = IndexOfSmartLog(targetReport.DecodeLogs, targetType);

			if (currentIndex >= 0)
			{
				// Temperature and endurance use two decimals with the invariant culture (35
				// becomes "35.00"); power-on time uses the general format (120 stays "120").
				diskTemperature = targetReport.DecodeLogs[currentIndex].DecodeValue.ToString("F2", CultureInfo.InvariantCulture);
			}

			targetType = ICStorageSmartLogTypes.PowerOn;
			currentIndex = IndexOfSmartLog(targetReport.DecodeLogs, targetType);

			if (currentIndex >= 0)
			{
				diskPowerOnTime = targetReport.DecodeLogs[currentIndex].DecodeValue.ToString(CultureInfo.InvariantCulture);
			}

			targetType = ICStorageSmartLogTypes.Endurance;
			currentIndex = IndexOfSmartLog(targetReport.DecodeLogs, targetType);

			if (currentIndex >= 0)
			{
				float rawValueForHealth = targetReport.DecodeLogs[currentIndex].DecodeValue;
				diskEndurance = rawValueForHealth.ToString("F2", CultureInfo.InvariantCulture);
				// The health level is derived from the decoded endurance value alone; a drive
				// without an endurance log keeps "Good".
				ICStorageHealthLevels level = ICStorageEnduranceRule.ToLevel(rawValueForHealth);
				try
				{
					switch (level)
					{
						case ICStorageHealthLevels.Good:
							// FindResource throws, rather than returning null, when the key is
							// missing, so the catch below supplies the fallback; the ?? only
							// covers a resource whose value is null.
							diskHealthStatus = (string)(this.FindResource("SSD_SUMMARY_GOOD") ?? "Good");
							break;
						case ICStorageHealthLevels.Caution:
							diskHealthStatus = (string)(this.FindResource("SSD_SUMMARY_CAUTION") ?? "Caution");
							break;
						case ICStorageHealthLevels.Bad:
							diskHealthStatus = (string)(this.FindResource("SSD_SUMMARY_BAD") ?? "Bad");
							break;
						default:
							diskHealthStatus = "Good";
							break;
					}
				}
				catch
				{
					// Falls back to the level's enum name when a resource is missing or is not a
					// string.
					diskHealthStatus = level.ToString();
				}
			}
		}
		/// <summary>
		/// Fills the dictionary with the health reply: four header keys, then DiskCount and one
		/// DiskNHealth entry per drive. Unlike RetrieveDiskInfo, drives are not de-duplicated.
		/// Failures and exceptions leave only the keys written so far.
		/// </summary>
		private void RetrieveDiskHealth(ref Dictionary<string, string> pCurrentDiskHealth)
		{
			int tmpList = 0;

			if (pCurrentDiskHealth == null)
			{
				return;
			}

			if (pCurrentDiskHealth.Count > 0)
			{
				pCurrentDiskHealth.Clear();
			}

			pCurrentDiskHealth.Add("UserControl", "StorageGroupPanel");
			pCurrentDiskHealth.Add("RefreshValue", "StoragePage");
			pCurrentDiskHealth.Add("Function", "Read");
			pCurrentDiskHealth.Add("Function Index", "0");

			try
			{
				Device_Capability_Desp tmpCapabilityDesp = null;

				StorageScanBackgroundWorker.GetStorageInformation(out tmpCapabilityDesp);

				if (tmpCapabilityDesp == null)
				{
					return;
				}

				if (ICStorageStringValue.ParseOutputParameter(tmpCapabilityDesp.Ext_Desp) != ICStorageTargetTypes.PhysicalDriveSetInfo)
				{
					return;
				}

				List<ICStorageDiskDriveInfo> infos = new List<ICStorageDiskDriveInfo>();

				RetrieveDiskDriveInfoByInformation(tmpCapabilityDesp.Ext_Desp, ref infos);

				if (infos.Count == 0)
				{
					return;
				}

				tmpList = infos.Count;
				pCurrentDiskHealth.Add("DiskCount", tmpList.ToString(CultureInfo.InvariantCulture));
				DiskHealthToString(infos, ref pCurrentDiskHealth);
			}
			catch
			{
				// Do nothing
			}
		}
		/// <summary>
		/// Adds one DiskNHealth entry per drive as "address:temperature:powerOn:endurance"; for
		/// example, drive 0 with 35 °C, 120 and 87.5 gives "0:35.00:120:87.50". Unlike
		/// DiskDriveInfoToString, it stops at the first drive whose read fails, so later drives get
		/// no entry.
		/// </summary>
		public void DiskHealthToString(List<ICStorageDiskDriveInfo> ddInfos, ref Dictionary<string, string> pCurrentStorageInfos)
		{
			Device_Capability_Desp newDeviceCapability = null;
			ICStorageSmartAttributeReport diskInfo = null;

			if (pCurrentStorageInfos == null)
			{
				return;
			}

			if (ddInfos == null || ddInfos.Count == 0)
			{
				return;
			}

			for (int index = 0; index < ddInfos.Count; index++)
			{
				ICStorageDiskDriveInfo item = ddInfos[index];

				newDeviceCapability = Win32RetrieveSmartInfo(item);

				if (newDeviceCapability == null)
				{
					return;
				}

				// A parse failure leaves diskInfo null, and RetrieveHwMonitorInfo then returns the
				// default strings, so the drive still gets an entry.
				RetrieveDateBySMART(newDeviceCapability.Ext_Desp, out diskInfo);

				string diskHealthStatus;
				string diskPowerOnTime;
				string diskTemperature;
				string diskEndurance;

				RetrieveHwMonitorInfo(diskInfo,
									  out diskHealthStatus, out diskEndurance, out diskPowerOnTime, out diskTemperature);

				// Assumes IdentifyDeviceData is set; a null value throws here and is caught by
				// RetrieveDiskHealth, which ends the loop.
				string physicalAddress = item.IdentifyDeviceData.PhysicalAddress.ToString(CultureInfo.InvariantCulture);
				string logText = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", physicalAddress, diskTemperature, diskPowerOnTime, diskEndurance);
				pCurrentStorageInfos.Add(string.Format("Disk{0}Health", index), logText);
			}
		}
		private void WriteInfo2LogFile(string newLogString)
		{
			if (string.IsNullOrEmpty(newLogString) ||
				string.IsNullOrWhiteSpace(newLogString))
			{
				return;
			}

			m_loger.Info(newLogString);
		}
		private void WriteDebug2LogFile(string newLogString)
		{
			if (string.IsNullOrEmpty(newLogString) ||
				string.IsNullOrWhiteSpace(newLogString))
			{
				return;
			}

			m_loger.Debug(newLogString);
		}
	}
}
