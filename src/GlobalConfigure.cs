/*
 * Holds user settings as an in-memory string map, loaded from a file under the persistent data
 * path by init_setting_data and rewritten whole by save_setting, one "key = value" line per entry,
 * whenever set_value changes a value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
public class GlobalConfigure 
{
	private static string p_path_setting = Application.persistentDataPath + "/user_setting";
	private static Dictionary<string, string> m_dicSettingDatas = new Dictionary<string, string>();
	public static float EscapeTimeDistance = 3.0f;
	public static string get_value(string key)
	{
		if (m_dicSettingDatas.ContainsKey(key))
		{
			return m_dicSettingDatas[key];
		}
		return string.Empty;
	}
	public static void set_value(string key, string value)
	{
		if (!m_dicSettingDatas.ContainsKey(key))
		{
			m_dicSettingDatas.Add(key, string.Empty);
		}
		// A new key is first stored as empty, so setting an absent key to the empty string adds it
		// but skips the write.
		if (m_dicSettingDatas[key] != value)
		{
			m_dicSettingDatas[key] = value;
			save_setting();
		}
	}
	/// <summary>
	/// 存储设置文件到disk
	/// </summary>
	public static void save_setting()
	{
		FileInfo fileInfo = new FileInfo(p_path_setting);
		StreamWriter streamWriter = fileInfo.CreateText();
		foreach (KeyValuePair<string, string> kvp in m_dicSettingDatas)
		{
			streamWriter.WriteLine(kvp.Key + " = " + kvp.Value);
		}
		streamWriter.Close();
		streamWriter.Dispose();
	}
	public static void init_setting_data()
	{
		m_dicSettingDatas = CFileTable.getFileTableAtPath(p_path_setting);
	}
}
