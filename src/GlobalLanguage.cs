/*
 * Collects the Chinese text shown to players during version check, download, unzip, install,
 * startup and error prompts. All of it is held as const strings, so code compiled against this
 * class gets the values copied in at compile time.
 */
using UnityEngine;

public class GlobalLanguage 
{
	/// <summary>
	/// 检查版本
	/// </summary>
	public const string	LAN_Check_Version       = "正在检查版本号";
	/// <summary>
	/// 下载中
	/// </summary>
	public const string	LAN_Start_Download      = "正在下载资源";
	/// <summary>
	/// 解压缩中
	/// </summary>
	public const string	LAN_Start_UnZip         = "正在解压，请稍等 (此过程不消耗流量)";
	/// <summary>
	/// 升级中
	/// </summary>
	public const string	LAN_Start_Ugrade        = "正在更新文件";
	/// <summary>
	/// 安装中
	/// </summary>
	public const string LAN_Install_Game        = "正在安装 (此过程不消耗流量)";

	/// <summary>
	/// Shown while assets are being initialized.
	/// </summary>
	public const string LAN_Init_Asset          = "正在初始化资源";
	/// <summary>
	/// 更新完成
	/// </summary>
	public const string	LAN_Ugrade_Finish       = "更新完成";
	/// <summary>
	/// 开始初始化
	/// </summary>
	public const string	LAN_Start_Init          = "正在初始化";
	/// <summary>
	/// 更新文件数量
	/// </summary>		
	public const string	LAN_Ugrade_File_Count   = "更新文件数量";
	/// <summary>
	/// 双击启动游戏
	/// </summary>
	public const string	LAN_Double_Click_Update = "双击屏幕开始游戏";	
	
	/// <summary>
	/// This group names the startup stages in order: UI manager, object pool, network thread, main
	/// thread, then done.
	/// </summary>
	public const string LAN_MainWork_UI			= "初始UI管理";
	public const string LAN_MainWork_Resource	= "初始对象池管理";
	public const string LAN_MainWork_NetThread  = "初始网络线程";
	public const string LAN_MainWork_MainThread = "初始主线程";
	public const string LAN_MainWork_Finish		= "初始化完成";
	
	/// <summary>
	/// 主提示
	/// </summary>
	public const string LAN_TAG_MainWork_Loading			= "正在玩命加载中。。。";
	/// <summary>
	/// 与服务器连接断线
	/// </summary>
	public const string	LAN_ERROR_Script_Exception      = "游戏出错啦!";
	/// <summary>
	/// Shown on disconnection, asking the player to log in again.
	/// </summary>
	public const string	LAN_ERROR_Socket_Exception      = "你掉线啦!请重新登陆吧";
	public const string LAN_ERROR_Error					= "出错了!请检查网络是否连接";
	
	public const string LAN_APK_OLD_ERROR				= "当前APK版本过旧,建议下载最新的APK";
	
	/// <summary>
	/// Format string: {0} takes the update package size in megabytes through string.Format, and the
	/// text advises updating over wifi.
	/// </summary>
	public const string LAN_UPDATE_TIPS					= "本次更新包大小为 {0}Mb ,建议在wifi环境下更新";
	
	/// <summary>
	/// Label for the confirm button.
	/// </summary>
	public const string LAN_Confirm						= "好滴";
	
	public const string LAN_Start_Update				= "开始更新";
}
