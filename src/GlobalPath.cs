using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GlobalPath 
{
	/// <summary>
	/// Every loader reassigns this field from the network_selections section after its files are
	/// read.
	/// </summary>
	private static Dictionary<string, string> m_dicSelectionSection = new Dictionary<string, string>();
	/// <summary>
	/// The one IniFile shared by all loaders; init_global_path clears it, but readSettingFile opens
	/// into it without clearing first.
	/// </summary>
	private static IniFile ini_setting = new IniFile();
	
	#region resource_tag
	/// <summary>
	/// 指定特效后缀名
	/// </summary>
	public const string TAG_EFFECT			= "efx";
	
	/// <summary>
	/// 指定角色后缀名
	/// </summary>
	public const string	TAG_AVATAR			= "ava";
	
	/// <summary>
	/// 指定物体后缀名
	/// </summary>
	public const string TAG_OBJECT			= "obj";
	
	/// <summary>
	/// 指定场景后缀名
	/// </summary>
	public const string TAG_SCENE			= "sce";
	
	/// <summary>
	/// 指定配置文件后缀名
	/// </summary>
	public const string TAG_CONFIGURE		= "cfg";
	
	/// <summary>
	/// 指定贴图后缀名
	/// </summary>
	public const string TAG_TEX				= "tex";
	
	/// <summary>
	/// 指定背景后缀名
	/// </summary>
	public const string TAG_SKY				= "sky";

	/// <summary>
	/// 指定UI后缀名
	/// </summary>
	public const string TAG_UI				= "ui";
	
	/// <summary>
	/// 指定音频后缀名
	/// </summary>
	public const string TAG_WAV				= "wav";
	
	/// <summary>
	/// 指定res后缀名
	/// </summary>
	public const string TAG_RES				= "res";
	
	/// <summary>
	/// 指定anim后缀名
	/// </summary>
	public const string TAG_ANIM			= "anim";
	#endregion
	
	#region filepath_tag
	/// <summary>
	/// 设置本地文件保存路劲
	/// </summary>
	public static string	FILE_PATH = Application.persistentDataPath;
	/// <summary>
	/// 缓存文件路径
	/// </summary>
	public static string	FILE_CACHE_PATH = Application.persistentDataPath +  "/cache/";
	#endregion
	
	#region lua_path
	/// <summary>
	/// 指定lua脚本路径
	/// </summary>
	public static string PATH_LUA			= Application.persistentDataPath +  "/script/luaScript";

	/// <summary>
	/// 共享的scirpt路径
	/// </summary>
	public static string PATH_LUA_SHARE		= Application.persistentDataPath + "/script";

	/// <summary>
	/// 共享的scirpt路径
	/// </summary>
	public static string PATH_LUA_COMMON	= Application.persistentDataPath + "/script/common";

	/// <summary>
	/// 数据配置文件
	/// </summary>
	public static string PATH_LUA_DATA		= Application.persistentDataPath + "/script/data";
	/// <summary>
	/// AssetBundle读取路径
	/// </summary>
	public static string PATH_LUA_ASSETBUNDLE = Application.persistentDataPath + "/AssetBundles";
	#endregion
	
	#region asset_path
	/// <summary>
	/// 指定AssetBundle路径
	/// </summary>
	public static string PATH_ASSETBUNDLE	= Application.persistentDataPath +  "/AssetBundles";

	/// <summary>
	/// 指定角色路径
	/// </summary>
	public static string PATH_AVATAR		= Application.persistentDataPath + "/AssetBundles/ava";
	
	/// <summary>
	/// 指定物体路径
	/// </summary>
	public static string PATH_OBJECT		= Application.persistentDataPath + "/AssetBundles/obj";
	
	/// <summary>
	/// 指定特效路径
	/// </summary>
	public static string PATH_EFFECT		= Application.persistentDataPath + "/AssetBundles/efx";
	
	/// <summary>
	/// 指定场景路径
	/// </summary>
	public static string PATH_SCENE			= Application.persistentDataPath + "/AssetBundles/sce";
	
	/// <summary>
	/// 指定音频路径
	/// </summary>
	public static string PATH_WAV			= Application.persistentDataPath + "/AssetBundles/wav";
	
	/// <summary>
	/// 指定贴图路径
	/// </summary>
	public static string PATH_TEX			= Application.persistentDataPath + "/AssetBundles/tex";
	
	/// <summary>
	/// 指定res路径
	/// </summary>
	public static string PATH_RES			= Application.persistentDataPath + "/AssetBundles/res";

	/// <summary>
	/// 指定背景天空路径
	/// </summary>
	public static string PATH_SKY			= Application.persistentDataPath + "/AssetBundles/sky";

	/// <summary>
	/// 指定UI路径
	/// </summary>
	public static string PATH_UI			= Application.persistentDataPath + "/AssetBundles/ui";
	
	/// <summary>
	/// 指定配置路径
	/// </summary>
	public static string PATH_CONFIGURE		= Application.persistentDataPath + "/AssetBundles/cfg";
	
	/// <summary>
	/// 指定动作路径
	/// </summary>
	public static string PATH_ANIM			= Application.persistentDataPath + "/AssetBundles/anim";
	#endregion
	#region updaterpath
	/// <summary>
	/// Opened before the vendor file, and both go into the same IniFile.
	/// </summary>
	private static string PATH_SETTING_INI			= Application.persistentDataPath + "/settings.ini";
	private static string PATH_VENDOR_SETTING_INI	= Application.persistentDataPath + "/vendor_settings.ini";
	/// <summary>
	/// 当前package的拓展后缀名
	/// </summary>
	public static string	Extension				= ".asset";

	public static string PATH_PERSISTENTDATA		= Application.persistentDataPath;

	public static string PATH_STREAMINGASSETS		= Application.streamingAssetsPath;

	public static string PATH_DATA					= Application.dataPath;
	
	/// <summary>
	/// Name of the INI section that ASSET_UPGRADE_PATH reads; empty until a loader runs, then taken
	/// from the default_settings key of network_selections, with debug_network_settings as the
	/// fallback argument.
	/// </summary>
	public static string	Network_Selection		= string.Empty;

	public static Dictionary<string, string> getSelectionSection() {return m_dicSelectionSection;}
	/// <summary>
	/// 当前更新路径
	/// </summary>
	public static string ASSET_UPGRADE_PATH
	{
		// Looked up on every get in the current Network_Selection section, so reloading or
		// changing Network_Selection changes the result; the literal URL is passed as the fallback
		// argument.
		get { return (ini_setting.getString(Network_Selection, "ASSET_UPGRADE_PATH", "http://203.0.113.10/update/0.6.0/mowang/release/assets/android/updatepkg/"));}
	}
	public static string USER_SERVER_SESSION		= string.Empty;

	public static IniFile Settings	{ get { return ini_setting; } }
	#endregion 

	#region function
	/// <summary>
	/// 将setting置为默认值
	/// </summary>
	public static void reset_to_settings(MonoBehaviour mbr, EVENT_ELEMENT callback = null)
	{
		// Resetting just reruns the full load, which first clears the settings.
		init_global_path(mbr, callback);
	}
	/// <summary>
	/// 读取配置文件 
	/// </summary>
	public static void readSettingFile(string path)
	{
		// Nothing is cleared here, so the file is read on top of whatever the IniFile already
		// holds.
		ini_setting.open(path);
		Network_Selection = ini_setting.getString("network_selections", "default_settings", "debug_network_settings");
		m_dicSelectionSection = ini_setting.getSection("network_selections");		
	}
	public static void init_global_path(MonoBehaviour mbr = null, EVENT_ELEMENT callback = null)
	{
		// With a MonoBehaviour the load finishes later in a coroutine, and until then
		// Network_Selection keeps its previous value; without one the load is synchronous and
		// callback is never invoked.
		ini_setting.clean();
		if (mbr != null)
			mbr.StartCoroutine(init_global_at_StreamingAssets(callback));
		else
			init_global_at_BasePackage();
	}
	/// <summary>
	/// 从数据目录读取配置文件
	/// </summary>
	private static void init_global_at_BasePackage()
	{
		
		ini_setting.open(PATH_SETTING_INI);
		ini_setting.open(PATH_VENDOR_SETTING_INI);
		Network_Selection = ini_setting.getString("network_selections", "default_settings", "debug_network_settings");
		m_dicSelectionSection = ini_setting.getSection("network_selections");
	}
	/// <summary>
	/// 从Stream目录读取配置文件
	/// </summary>
	/// <returns>The global path at_ stream assests.</returns>
	private static IEnumerator init_global_at_StreamingAssets(EVENT_ELEMENT callback)
	{
		// Streaming assets can sit inside the application package on some platforms, so these
		// files are fetched with WWW rather than opened as files.
		string[] setting_subSet = new string[]
		{
			 PATH_STREAMINGASSETS + "/" + "settings.ini",
			 PATH_STREAMINGASSETS + "/" + "vendor_settings.ini",
		};
		for (int i = 0; i < setting_subSet.Length; ++i)
		{
			WWW	www_setting_stream = new WWW(setting_subSet[i]);
			// Suspends the coroutine until this download completes.
			yield return www_setting_stream;
			// A failed download is logged and skipped; the loop goes on to the next file.
			if (www_setting_stream.error != null)
			{
				DebugConsole.LogWarn(string.Format("www stream error({0})", www_setting_stream.error), (int)LogLevel.LOG_LEVEL_WARNING);
			}
			else
			{
				try
				{
					// The downloaded bytes are wrapped in a stream so IniFile can parse them, and
					// a parse failure is caught and logged so the other file still loads.
					System.IO.MemoryStream ms = new System.IO.MemoryStream(www_setting_stream.bytes);
					ini_setting.open(new System.IO.StreamReader(ms));
					ms.Close();	
				}
				catch (System.Exception e)
				{
					DebugConsole.LogWarn(string.Format("www stream ini file({0}) open failed:{1}", setting_subSet[i], e.Message), (int)LogLevel.LOG_LEVEL_WARNING);
				}
			}
		}
		// Runs after both files even if both failed, in which case the fallback section name is
		// used.
		Network_Selection = ini_setting.getString("network_selections", "default_settings", "debug_network_settings");
		m_dicSelectionSection = ini_setting.getSection("network_selections");	
		// Signals completion to the caller, always with a null argument.
		if (callback != null)
			callback(null);
		yield break;
	}
	#region stub_function
	/// <summary>
	/// 请手动调用init_setting_data初始化
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public static void set_value(string key, string value)
	{
		// Does nothing: the value is dropped, get_value always returns empty and save_setting
		// writes nothing.
		return;
	}
	/// <summary>
	/// 请手动调用init_setting_data初始化
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="key">Key.</param>
	public static string get_value(string key)
	{
		return string.Empty;
	}
	/// <summary>
	/// 请手动调用init_setting_data初始化
	/// </summary>
	public static void save_setting()
	{
		return;
	}
	#endregion
	#endregion
}
