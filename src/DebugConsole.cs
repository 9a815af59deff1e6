using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class UDPMsgSender
{
    private IPEndPoint ipep;
    private Socket socket;

    public UDPMsgSender()
    {

    }
    public void setUDPClient(string ip, int port)
    {
        try
        {
            if (socket != null) { socket.Close(); }
            ipep = new IPEndPoint(IPAddress.Parse(ip), port);
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        }
        catch
        {
            ipep = null;
            socket = null;
        }
    }
    public void sendTo(string msg,int channel)
    {
        if (socket != null && msg != null && msg != string.Empty && ipep != null)
        {
            //实现把字符发送给服务端       
            byte[] data = System.Text.Encoding.UTF8.GetBytes(msg);
            byte[] lengthBytes = BitConverter.GetBytes(data.Length);
            byte[] send_bytes = new byte[data.Length + 5];
            send_bytes[0] = (byte)channel;
            Array.Copy(lengthBytes, 0, send_bytes, 1, 4);
            Array.Copy(data, 0, send_bytes, 5, data.Length);
            socket.SendTo(send_bytes, ipep);
        }
    }
    public void release()
    {
        if (socket != null)
        {
            socket.Close();
        }
    }
    ~UDPMsgSender() { release(); }
}
[ExecuteInEditMode]
public class DebugConsole : MonoBehaviour {

    private static DebugConsole g_instance;

    public static string msg_log = string.Empty;
    public static string msg_error = string.Empty;
    public static string msg_gcbag = string.Empty;
    public static string msg_luacall = string.Empty;
    public static string msg_warn = string.Empty;

    private static string tag_log_net = "set net log";
    public static bool IsActive = true;
    public static bool IsHide = false;
    public static bool IsLogNet = false;

    private static bool is_useLuaDebugPath = false;
    private static bool is_useGlobalBloom = false;

    public Rect rect_log_msg = new Rect(325, 0, 512, 512);
    public Rect rect_log_error = new Rect(324, 512, 512, 240);
    public Rect rect_log_lua_call = new Rect(840, 0, 400, 256);
    public Rect rect_log_gc_bag = new Rect(840, 265, 400, 230);
    public Rect rect_log_warn = new Rect(840, 500, 400, 256);

    private static List<string> m_lstMessage = new List<string>();
    private static UDPMsgSender udpSender = new UDPMsgSender();
    private static Dictionary<string, string> dic_ioLog = new Dictionary<string, string>();
    static public DebugConsole getInstance()
    {
        if (g_instance == null)
        {
            GameObject debugGO = new GameObject("DebugConsole");
            g_instance = debugGO.AddComponent<DebugConsole>();
        }

        return g_instance;
    }
    void Awake()
    {
        if (g_instance == null)
        {
            g_instance = this;
        }
        IsActive = false;
    }
    public void setActive(string state) {
        if (state == "0")
        {
            IsActive = true;
        }
        else
        {
            IsActive = false;
        }
    }
    void Start()
    {
        Application.RegisterLogCallback(HandleLog);
        StartCoroutine(show_debug_trigger());
    }

    public void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Log)
        {
            Log(logString);
        }
        else if (type == LogType.Exception)
        {
            LogError(logString, 2, "CMainwork", "backToStartView");
        }
        else if (type == LogType.Error)
        {
            LogError(logString);
        }
    }
    public static void LogOjbect(object obj)
    {
        if (!IsActive) { return; }
        Debug.Log(obj);
    }
    public static void LogOjbectError(object obj)
    {
        Debug.LogError(obj);
    }

    public static void Log(string msg,int channel = 1)
    {
        if (!IsActive) { return; }
        string format_txt = "Log: " + msg + "\n";

        if (msg_log.Length > 10000)
            msg_log = string.Empty;
        msg_log += format_txt;

        if (IsLogNet)
            udpSender.sendTo(format_txt, channel);
    }

    public static void LogWarn(string msg,int channel = 3)
    {
        if (!IsActive) { return; }
        if (msg_warn.Length > 10000)
            msg_warn = string.Empty;
        string format_txt = "Warn: " + msg + "\n";
        msg_warn += format_txt;

        if (IsLogNet)
            udpSender.sendTo(format_txt, channel);
    }

    public static void LogError(string msg,int channel = 2,string msg_go = "",string msg_func = "")
    {
        if (msg_func != string.Empty)
        {
            CMessageBox.show_error_box("OK", msg_go, msg_func);
        }
        string format_txt = "Error: " + msg + "\n";

        if (msg_error.Length > 10000)
            msg_error = string.Empty;
        msg_error += format_txt;

        if (IsLogNet)
            udpSender.sendTo(format_txt,channel);
    }
    public static void LogMsg(string msg,int channel = 4)
    {
        Log(msg,channel);
    }
    // 打印Java 层的日志打印内容
    public void LogJava(string msg)
    {
        if (!IsActive) { return; }
        string format_txt = "Jva_Log: " + msg + "\n";

        if (msg_log.Length > 10000)
            msg_log = string.Empty;
        msg_log += format_txt;
    }

    void updateGCBag()
    {
        if (!IsActive) { return; }
        if (IsLogNet)
            udpSender.sendTo(msg_gcbag, 5);

    }
    public static void logIO(string txt,string ioName = "debug_log")
    {
        if (!IsActive) { return; }
        if (dic_ioLog.ContainsKey(ioName))
        {
            dic_ioLog[ioName] += txt + "\n";
        }
        else
        {
            dic_ioLog.Add(ioName, txt + "\n");
        }
        
    }
    void saveIOLog()
    {
        foreach (KeyValuePair<string,string> kv in dic_ioLog)
        {
            if (kv.Value != null)
            {
                try
                {
                    string path = GlobalPath.PATH_PERSISTENTDATA + "/" + kv.Key + ".txt";
                    FileInfo fi = new FileInfo(path);
                    if (!fi.Exists)
                    {
                        fi.Create().Close();
                    }
                    StreamWriter sw = new StreamWriter(path);
                    StringReader sr = new StringReader(kv.Value);
                    string line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                        sw.WriteLine(line);
                    sw.Close();
                    sw.Dispose();

                }
                catch(Exception e)
                {
                    LogError("LogIO Error:" + e.Message);
                }
            }
        }  
    }
    void OnApplicationPause()
    {
        saveIOLog();
    }
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if(lastClickEscapeTime > 0 && Time.time - lastClickEscapeTime > 0.05f && Time.time - lastClickEscapeTime < GlobalConfigure.EscapeTimeDistance)
            {   
                string advise = "true";
                SDKEnter.staticCall("onU3DQuit", advise);	
            }
            else if(Time.time - lastClickEscapeTime > 0.001f)
            {
                lastClickEscapeTime = Time.time;

                string advise = "wait";
                SDKEnter.staticCall("onU3DQuit", advise);	
            }
        }

        if (!IsActive) { return; }
        if (Application.isPlaying && m_enable_gc_log)
        {
            if (Time.frameCount % 120 == 0)
            {
                updateGCBag();
            }
        }
    }
    private float lastClickEscapeTime = 0f;
    
    private bool m_enable_gc_log = false;
    public void active_gc_log(bool b)
    {
        m_enable_gc_log = b;
    }
    public static void LogNet(string msg,int channel = 1)
    {
        if (IsLogNet)
            udpSender.sendTo(msg + "\n", channel);
    }
    private void show_finger_point_efx()
    {
        Vector3 p = UICamera.currentCamera.ScreenPointToRay(InputMotion.DevicePosition).origin;
        GameObject go_finger = Resources.Load<GameObject>("deafult_finger_point");
        if (go_finger != null)
        {

            GameObject.Instantiate(go_finger, new Vector3(p.x, p.y, 0), Quaternion.identity);
        }
    }
    private void check_press(ref bool is_press, ref bool is_check, int corner, float interval = 0)
    {
        bool is_area = false;
        if (InputMotion.DeviceInputDown(0, true))
        {
            if (interval > 2000f)
            {
                state_reset();
                return;
            }

            if (corner == 0)
            {
                is_area = InputMotion.DevicePosition.x < Screen.width / 2 && InputMotion.DevicePosition.y > Screen.height / 2;
            }
            else if (corner == 1)
            {
                is_area = InputMotion.DevicePosition.x > Screen.width / 2 && InputMotion.DevicePosition.y < Screen.height / 2;
            }
            else if (corner == 2)
            {
                is_area = InputMotion.DevicePosition.x < Screen.width / 2 && InputMotion.DevicePosition.y < Screen.height / 2;
            }
            else if (corner == 3)
            {
                is_area = InputMotion.DevicePosition.x > Screen.width / 2 && InputMotion.DevicePosition.y > Screen.height / 2;
            }

            if (is_area)
            {
                is_press = true;
                t_time_start = System.Environment.TickCount;
            }
        }
        if (is_press)
        {
            if (InputMotion.DeviceInputUp(0, true))
            {
                is_press = false;
            }
            else
            {
                if (System.Environment.TickCount - t_time_start > 4000)
                {
                    t_time_start = System.Environment.TickCount;
                    is_check = true;
                    show_finger_point_efx();
                }
            }
        }
    }
    private void state_reset()
    {
        is_press_first = false;
        is_press_second = false;
        is_press_third = false;
        is_press_forth = false;
        is_check_first = false;
        is_check_second = false;
        is_check_third = false;
        is_check_forth = false;
    }
    private bool is_press_interval = false;
    private bool is_press_first = false;
    private bool is_press_second = false;
    private bool is_press_third = false;
    private bool is_press_forth = false;

    private bool is_check_first = false;
    private bool is_check_second = false;
    private bool is_check_third = false;
    private bool is_check_forth = false;

    private int press_state = 0;
    private float t_time_start = 0;
    IEnumerator show_debug_trigger()
    {
        while (true)
        {
            if (IsActive)
                break;
            if (!is_check_first)
            {
                check_press(ref is_press_first, ref is_check_first, 0);
            }
            if (is_check_first)
            {
                check_press(ref is_press_second, ref is_check_second, 1, System.Environment.TickCount - t_time_start);
            }
            if (is_check_second)
            {
                check_press(ref is_press_third, ref is_check_third, 2, System.Environment.TickCount - t_time_start);
            }
            if (is_check_third)
            {
                check_press(ref is_press_forth, ref is_check_forth, 3, System.Environment.TickCount - t_time_start);
            }

            if (is_check_forth && is_check_first && is_check_second && is_check_third)
            {
                IsActive = true;
            }
            yield return null;
        }
        yield break;
    }
    string net_log_ip = string.Empty;
    void OnGUI()
    {
        if (IsActive)
        {
            if (IsHide)
            {
                GUILayout.BeginArea(new Rect(0, 0, Screen.width * 0.25f, Screen.height));
                draw_network_setting_board();
                GUILayout.EndArea();

                GUILayout.BeginArea(new Rect(Screen.width * 0.26f, 0, Screen.width * 0.25f, Screen.height));
                draw_setting_board();
                GUILayout.EndArea();

                GUILayout.BeginArea(new Rect(Screen.width * 0.52f, 0, Screen.width * 0.48f, Screen.height));
                draw_log_board();
                GUILayout.EndArea();
            }
            else
            {
                if (GUILayout.Button("show log", GUILayout.Width(100), GUILayout.Height(40)))
                {
                    IsHide = !IsHide;
                }
            }
        }
    }
    private string in_or_out = "0";
    private string c_ip = string.Empty;
    private string c_port = string.Empty;
    private string c_quick_port = string.Empty;
    private string c_asset_update_path = string.Empty;
    void draw_setting_board()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Session");
        GlobalPath.USER_SERVER_SESSION = GUILayout.TextArea(GlobalPath.USER_SERVER_SESSION, GUILayout.MinWidth(200), GUILayout.MinHeight(25));
        
        GUILayout.EndHorizontal();
        GUILayout.Space(8);
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Quick Session");
        c_quick_port = GUILayout.TextArea(GlobalConfigure.get_value("QUICK_SESSION"), GUILayout.MinWidth(200), GUILayout.MinHeight(25));
        GUILayout.EndHorizontal();
        GUILayout.Space(8);
#if UNITY_EDITOR
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Print Base64", GUILayout.Width(100), GUILayout.Height(40)))
        {
            in_or_out = in_or_out == "0" ? "1" : "0";
        }
        GUILayout.EndHorizontal();
#endif
        GUILayout.Space(8);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(tag_log_net, GUILayout.Width(100), GUILayout.Height(40)))
        {
            IsLogNet = !IsLogNet;
            if (IsLogNet)
            {
                if (udpSender == null)
                {
                    udpSender = new UDPMsgSender();
                }
                udpSender.setUDPClient(net_log_ip, 8001);
                tag_log_net = "关闭NetLog";
            }
            else
            {
                tag_log_net = "设置NetLog";
            }
        }
        if (!IsLogNet)
        {
            net_log_ip = GUILayout.TextArea(GlobalConfigure.get_value("NET_LOG_IP"), GUILayout.MinWidth(80), GUILayout.MinHeight(25));
            if (GUI.changed)
            {
                
                GlobalConfigure.set_value("NET_LOG_IP", net_log_ip);
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(8);
        GUILayout.TextArea(msg_gcbag, GUILayout.Height(Screen.height * 0.45f));
        GUILayout.Space(8);
        GUILayout.BeginHorizontal();
#if UNITY_ANDROID || UNITY_IOS
        GUILayout.Space(8);
        if (GUILayout.Button("内部帐号登录", GUILayout.MinWidth(80), GUILayout.MinHeight(40)))
        {
            CMessageTranslator.getInstance().passToMainDirect("OPEN_LOGIN_VIEW", "0");
        }
#endif
        GUILayout.Space(8);
        if (GUILayout.Button("SDK帐号登录", GUILayout.MinWidth(80), GUILayout.MinHeight(40)))
        {
            CMessageTranslator.getInstance().passToMainDirect("OPEN_LOGIN_VIEW", "1");
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(12);
        if (GUILayout.Button("返回开始页面", GUILayout.Width(120), GUILayout.Height(40)))
        {
            CMainwork.getInstance().backToStartView();
        }
    }

    void draw_log_board()
    {
        GUI.color = Color.white;
        GUILayout.TextArea(msg_log, GUILayout.Height(Screen.height * 0.6f));
        GUI.color = Color.red;
        GUILayout.TextArea(msg_error, GUILayout.Height(Screen.height * 0.25f));
        GUI.color = Color.yellow;
        GUILayout.TextArea(msg_warn, GUILayout.Height(Screen.height * 0.15f));
        GUI.color = Color.white;
    }
    // 网络设置相关
    void draw_network_setting_board()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("关闭Console", GUILayout.Width(100), GUILayout.Height(40)))
        {
            IsHide = false;
        }
        GUILayout.Space(8);
        if (GUILayout.Button("清空Log", GUILayout.Width(100), GUILayout.Height(40)))
        {
            DebugConsole.msg_log = string.Empty;
            DebugConsole.msg_error = string.Empty;
            DebugConsole.msg_luacall = string.Empty;
            DebugConsole.msg_warn = string.Empty;

        }
        GUILayout.EndHorizontal();
        GUILayout.Space(8);
        GUILayout.Label("选择列表-------------------------------------------------------------------------------------", GUILayout.Width(1000));
        foreach (KeyValuePair<string, string> kv in GlobalPath.getSelectionSection())
        {
            if (kv.Key == "count" || kv.Key == "default_settings")
                continue;
            if (GUILayout.Button("设置为" + kv.Key, GUILayout.Width(180), GUILayout.Height(40)))
            {
                GlobalPath.Network_Selection = kv.Value;
            }
        }
        GUILayout.Label("---------------------------------------------------------------------------------------------", GUILayout.Width(1000));
        GUILayout.Space(8);

        GUILayout.BeginHorizontal();
        GUILayout.Label("IP & Port");
        c_ip = GUILayout.TextField(GlobalPath.Settings.getString(GlobalPath.Network_Selection, "SERVER_IP"), GUILayout.MinWidth(100), GUILayout.MinHeight(25));
        GUILayout.Space(4);
        c_port = GUILayout.TextField(GlobalPath.Settings.getString(GlobalPath.Network_Selection, "SERVER_PORT"), GUILayout.MinWidth(60), GUILayout.MinHeight(25));
        if(GUI.changed)
        {
            GlobalPath.Settings.setString(GlobalPath.Network_Selection,"SERVER_IP",c_ip);
            GlobalPath.Settings.setString(GlobalPath.Network_Selection,"SERVER_PORT",c_port);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(4);

        GUILayout.BeginHorizontal();
        GUILayout.Label("快速登录端口 ", GUILayout.Width(80));
        c_quick_port = GUILayout.TextField(GlobalPath.Settings.getString(GlobalPath.Network_Selection, "QUICK_PORT"), GUILayout.MinWidth(60), GUILayout.MinHeight(25));
        if(GUI.changed)
        {
            GlobalPath.Settings.setString(GlobalPath.Network_Selection,"QUICK_PORT",c_quick_port);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(4);

        GUILayout.Label("Http登录");
        string temp = string.Empty;
        temp = GUILayout.TextArea(GlobalPath.Settings.getString(GlobalPath.Network_Selection, "HTTP_LOGIN"), GUILayout.MinWidth(300), GUILayout.MinHeight(40));
        if (GUI.changed)
        {
            GlobalPath.Settings.setString(GlobalPath.Network_Selection, "HTTP_LOGIN", temp);
        }
        GUILayout.Label("Http注册");
        temp = GUILayout.TextArea(GlobalPath.Settings.getString(GlobalPath.Network_Selection, "HTTP_REGISTER"), GUILayout.MinWidth(300), GUILayout.MinHeight(40));
        if (GUI.changed)
        {
            GlobalPath.Settings.setString(GlobalPath.Network_Selection, "HTTP_REGISTER", temp);
        }

        GUILayout.Space(8);
        GUILayout.Label("热更资源路径 ");
        c_asset_update_path = GUILayout.TextArea(GlobalPath.Settings.getString(GlobalPath.Network_Selection,"ASSET_UPGRADE_PATH"), GUILayout.MinWidth(300), GUILayout.MinHeight(40));
        if (GUI.changed)
        {
            GlobalPath.Settings.setString(GlobalPath.Network_Selection, "ASSET_UPGRADE_PATH", c_asset_update_path);
        }

        GUILayout.Space(8);

        if (GUILayout.Button("重设Setting", GUILayout.MinWidth(80), GUILayout.MinHeight(40)))
        {
            GlobalPath.reset_to_settings(this, null);
        }
        if (GUILayout.Button("读取User Setting", GUILayout.MinWidth(80), GUILayout.MinHeight(40)))
        {
            GlobalPath.readSettingFile(GlobalPath.FILE_PATH + "/user_settings.ini");
        }
        if (GUILayout.Button("保存到User Setting", GUILayout.MinWidth(80), GUILayout.MinHeight(40)))
        {
            string tmp = GlobalPath.Settings.getString("network_selections", "default_settings");
            GlobalPath.Settings.setString("network_selections", "default_settings", GlobalPath.Network_Selection);
            GlobalPath.Settings.save(GlobalPath.FILE_PATH + "/user_settings.ini");
            GlobalPath.Settings.setString("network_selections", "default_settings", tmp);
        }
    }
}
