// Stand-in for the host's GBT_Comm_Fun library (not to be had): the interface through which the
// host loads each panel, the device records it hands over, and the JSON and pipe helpers, with
// only the members the panels call.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace GBT_Comm_Fun
{
    public delegate void GBT_Capability_Event_delegate(List<Device_Capability_Desp> lstEventArgs);

    public interface IGBT_Usercontrol_Interface
    {
        event GBT_Capability_Event_delegate device_Plug_Event;
        event GBT_Capability_Event_delegate UI_Event;
        List<Device_Capability_Desp> lstEventArgs { get; set; }
        void SyncUI(UI_Ini_Device_Args_Class DevInfo);
        void SyncDevice(List<Device_Sync_Info> lsDevInfo);
        void SyncRGB(uint uiColor);
        bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath);
        void UICulture(string CurrentUICulture);
        void Message_handler(int message, IntPtr wParam, IntPtr lParam);
        Page Get_Setting_Page();
    }

    public enum Capability_Keys
    {
        Get_All_Support,
        Cap_APP,
        Cap_LED,
        Cap_SsdTool,
        Cap_Update,
        FUNC_CAP_RGB_LED,
        LedCtrl
    }

    public enum Category_ID_Enum
    {
        System_Device_ID = 0,
        OnBoard_LED = 1,
        Memory = 2,
        PATTEN_LIGHTING = 3,
        SSD = 4,
        Mid_Storage = 5,
        Misc_Dev = 6,
        ID_Misc = 7
    }

    /// <summary>What a panel reports to the host about one device.</summary>
    public class Device_Capability_Desp
    {
        public int Support_Flag { get; set; }
        public int Device_Category_ID { get; set; }
        public int Device_ID { get; set; }
        public string Device_Desp_Name { get; set; }
        public Dictionary<string, string> Ext_Desp { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>A device the host asks the panel to follow in sync mode.</summary>
    public class Device_Sync_Info
    {
        public Category_ID_Enum Device_Category_ID { get; set; }
        public int Device_ID { get; set; }
    }

    /// <summary>The host's request to a panel: which page and its arguments.</summary>
    public class UI_Ini_Device_Args_Class
    {
        public Capability_Keys FunctionPage { get; set; }
        public int Device_ID { get; set; }
        public Dictionary<string, string> Ext_Desp { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>A request from a panel to a device library: the page and its arguments.</summary>
    public class UI_Args_Class
    {
        public Capability_Keys FunctionPage { get; set; }
        public Dictionary<string, string> Ext_Desp { get; set; } = new Dictionary<string, string>();
    }

    public static class Json_Fun
    {
        public static string Get_Json_String(object value, Type type)
        {
            return JsonConvert.SerializeObject(value, type, Formatting.None, null);
        }

        public static object From_Json_String(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }

    public static class RPC_Fun_Class
    {
        /// <summary>Writes the text to the named pipe server of this machine.</summary>
        public static void Send_To_Pipe_Server(string pipeName, string text)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                client.Connect(1000);
                byte[] data = Encoding.UTF8.GetBytes(text);
                client.Write(data, 0, data.Length);
                client.Flush();
            }
        }
    }
}

namespace GBT_Comm_Fun
{
    /// <summary>The window messages the host forwards to Message_handler.</summary>
    public enum WindowMessage
    {
        PBT_APMSUSPEND = 0x0004,
        PBT_APMRESUMESUSPEND = 0x0007,
        WM_POWERBROADCAST = 0x0218,
        SC_CLOSE = 0xF060
    }
}

namespace GBT_Comm_Fun.Class
{
    /// <summary>The page a web UI request (FunctionPage) is meant for.</summary>
    public enum ICFunctionPage_Enum
    {
        ICFunctionPage_Main = 0,
        ICFunctionPage_Lighting = 1
    }
}
