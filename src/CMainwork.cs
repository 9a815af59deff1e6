/*
 * Unity component that boots the game's managers in stages over several frames, then drives their
 * per-frame updates and tears them down on quit or on a return to the first scene. onStart fetches
 * the singletons and wires the message translator to the Lua dispatcher and the UI manager. It
 * then starts the network monitor with the Lua net script and waits for its callback before
 * initialising the main Lua script. The static m_enableFlag gates Update. release clears that flag
 * and the init flag, so a new start runs the same sequence again.
 */
using UnityEngine;
using System.Collections;

public class CMainwork : MonoBehaviour
{
	public TextAsset LuaNetTxt;
	public TextAsset LuaMainTxt;

	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged, and
	/// callback_backToStart clears it before reloading.
	/// </summary>
	static CMainwork _instance;
	CNetworkMonitor m_networkMonitor;
    CMonUIManager m_uIManager;
    CAvatarManager m_avatarManager;
    CResourceManager m_resourceManager;
    CLuaMain m_luaMain;
    CBattleManager m_battleManager;
    CMessageTranslator m_messageTranslator;
    CLuaMessageDispatch m_luaMsgTranslator;
   
    CHttpHelper m_httpHelper;
    CPlayerStep m_playerStep;
    SDKEnter m_sdkEnter;
    CTimer m_mainTimer;
    static private string progress_info = string.Empty;

	void Awake()
	{
        Application.targetFrameRate = 45;
		if (_instance == null) {
			_instance = this;
		}
	}
	
	public static CMainwork getInstance()
	{
		return _instance;
	}
	
	void Start()
	{
		StartCoroutine(onStart());
	}

    /// <summary>
    /// Milliseconds since local midnight of today.
    /// </summary>
    public static double getSystemTimes
    {
        get
        {
           // Subtracts today's midnight, built from the date parts, from the current time; at
           // 00:01:30 local time the result is 90000.
           return (System.DateTime.Now - new System.DateTime(
               System.DateTime.Now.Year, 
               System.DateTime.Now.Month, 
               System.DateTime.Now.Day, 0, 0, 0, 0)).TotalMilliseconds;
        }
    }

    /// <summary>
    /// Set by init_main_lua when the network monitor calls back; onStart polls it once a frame.
    /// </summary>
    static bool m_finish_init_main_lua = false;
    /// <summary>
    /// Set before the managers exist, which is why Update checks each of them for null.
    /// </summary>
    static bool m_enableFlag = false;
	IEnumerator onStart()
	{
        GlobalConfigure.init_setting_data();
        m_enableFlag = true;
        CHttpHelper.SendInformationPoint(14, "0", " ");
        DebugConsole.getInstance().active_gc_log(true);
		
		// Each yield pushes the next stage into a later frame.
		yield return null;
        m_sdkEnter = SDKEnter.getInstance();
        m_uIManager = CMonUIManager.getInstance();
        m_battleManager = CBattleManager.getInstance();
        m_avatarManager = CAvatarManager.getInstance();
        m_luaMsgTranslator = CLuaMessageDispatch.getInstance();
        m_messageTranslator = CMessageTranslator.getInstance();
        // The wiring must follow the creation of the Lua dispatcher and the UI manager it
        // receives.
        m_messageTranslator.createLuaMsgDispatcher(m_luaMsgTranslator);
        m_messageTranslator.createUIEventDispatcher(m_uIManager);
        m_httpHelper = CHttpHelper.getInstance();
        m_playerStep = CPlayerStep.getInstance();
        m_mainTimer = CTimer.getInstance();

		yield return null;
        initModular();
		yield return null;
        CHttpHelper.SendInformationPoint(15, "0", " ");

        m_resourceManager = CResourceManager.getInstance();

		yield return null;
        CHttpHelper.SendInformationPoint(16, "0", " ");
		m_networkMonitor = CNetworkMonitor.getInstance();
        m_luaMain = CLuaMain.getInstance();
        // The main Lua script is set before the network monitor starts, since the monitor's
        // callback runs m_luaMain.start.
        m_luaMain.setLua(LuaMainTxt.text); 
		m_networkMonitor.start(LuaNetTxt.text, init_main_lua);

        // Loops one frame at a time until init_main_lua runs; if the monitor never calls back,
        // startup stops here.
        while(!m_finish_init_main_lua)
        {
            yield return null;
        }
		yield return null;
 		m_luaMain.lua_init();
        // MAIN_START is sent only after lua_init has run.
        m_messageTranslator.passToMain("MAIN_START", string.Empty);
        CMessageBox.getInstance().init_MessageBox();
        init_data_setting();
		yield return null;

        if (CGameUIStartView.getInstance())
        {
            CGameUIStartView.getInstance().Close();
        }
	}

    void init_data_setting()
    {
        // Reads the heartbeat rate from the settings, using 15000 when it is absent.
        CNetworkMonitor.heartbeat_rate = GlobalPath.Settings.getInt("connect_setttings", "HEART_BEAT_SEND_RATE", 15000);
    }
    void init_main_lua()
    {
        m_luaMain.start();
        CHttpHelper.SendInformationPoint(18, "0", " ");
        m_finish_init_main_lua = true;
    }

    void initModular()
	{
        CEfxManager.getInstance();
        CAssetBundleManager.getInstance();
        CResourcePool.getInstance();
        CBattleManager.getInstance();
        CNavigationPath.getInstance();
        CTimer.getInstance();
        CTimeScale.getInstance();
        CMotion.getInstance();
        CCameraMotion.getInstance();
        CRayCastManager.getInstance();
        CSoundsManager.getInstance();
        TCameraController.getInstance();
        CBattleGrid.getInstance();
	}


    void OnApplicationQuit()
    {
        release();
    }

    void OnApplicationPause()
    {
        System.GC.Collect();
        UnityEngine.Caching.CleanCache();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Fades the screen mask and waits for it, then releases the managers. It then clears the
    /// singleton, removes this component and reloads scene 0, so the start sequence runs anew.
    /// </summary>
    IEnumerator callback_backToStart()
    {
        CScreenMasker.getInstance().tweenMaskAlpha(0, 1, 1,null);
        
        yield return new WaitForSeconds(1.5f);
        release();
        yield return new WaitForSeconds(0.5f);
        _instance = null;
        DestroyImmediate(this);
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Releases the managers in a fixed order, drops the references and frees memory. It also
    /// resets both static flags, so a later onStart again waits for init_main_lua.
    /// </summary>
    public void release()
    {
        if (m_networkMonitor != null)
        {
            m_networkMonitor.release();
        }
        if (m_luaMain != null)
        {
            m_luaMain.release();
        }
        if (m_uIManager != null)
        {
            m_uIManager.release();
        }
        if (m_sdkEnter != null)
        {
            m_sdkEnter.release();
        }

        if (m_luaMsgTranslator != null)
        {
            m_luaMsgTranslator.release();
        }

        if (m_messageTranslator != null)
        {
            m_messageTranslator.release();
        }
        m_uIManager = null;
        m_avatarManager = null;
        m_resourceManager = null;
        m_luaMain = null;
        m_battleManager = null;
        m_messageTranslator = null;
        m_luaMsgTranslator = null;
       
        m_httpHelper = null;
        m_playerStep = null;

        CTimer.getInstance().release();
        CResourcePool.getInstance().release();
        CAssetBundleManager.getInstance().release();

        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        UnityEngine.Caching.CleanCache();
        m_finish_init_main_lua = false;
        m_enableFlag = false;
    }

    /// <summary>
    /// The first element of the array from StringToArray is the command and the rest are its
    /// parameters. Nothing happens before the translator exists or after release.
    /// </summary>
    public virtual void Activity_Msg_Receiver(string msg)
    {
        if (m_messageTranslator != null)
        {
            string[] param = CDataTranslator.StringToArray(msg, ';');
            System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>(param);
            string CMD = fields[0];
            fields.RemoveAt(0);
            string[] params_msg = fields.ToArray();
            m_messageTranslator.passToNet(CMD, params_msg);
        }
    }

    public void backToStartView()
    {
        // Cleared first so that Update stops calling the managers during the fade and the
        // teardown.
        m_enableFlag = false;
        StartCoroutine(callback_backToStart());
    }

	// Update is called once per frame
	void Update()
	{
        // Nothing runs until onStart enables updates, nor after release or backToStartView.
        if (!m_enableFlag) return;
        if (m_sdkEnter != null)
        {
            m_sdkEnter.onUpdate();
        }
        if (m_luaMsgTranslator != null)
        {
            m_luaMsgTranslator.onUpdate();
        }
        if (m_uIManager != null)
        {
            m_uIManager.onUpdate();
        }
        if (m_avatarManager != null)
        {
            m_avatarManager.onUpdate();
        }
        if (m_playerStep != null)
        {
            m_playerStep.onUpdate();
        }
        if (m_mainTimer != null)
        {
            m_mainTimer.onUpdate();
        }
        if (m_battleManager != null)
        {
            m_battleManager.onUpdate();
        }
        // Called on every enabled frame without a null check, unlike the fields above.
        CFreeObjectTranslator.getInstance().onUpdate();
	}
}
