using UnityEngine;

public class CDataTranslator 
{
	public static string[] StringToArray(string param,char split = ';')
	{
		if(param == null)
			return null;
		// Empty parts are dropped, so "a;;b;" gives ["a","b"]. Null input returns null.
		return param.Split(new char[] { split },System.StringSplitOptions.RemoveEmptyEntries);
	}
	
	/// <summary>
	/// 将 param 按照 split拆分,最终数组大小为 count
	/// </summary>
	/// <returns>The string to count array.</returns>
	/// <param name="param">Parameter.</param>
	/// <param name="count">Count.</param>
	/// <param name="split">Split.</param>
	public static string[] StringToCountArray(string param,int count,char split = ';')
	{
		// A non-positive count returns null, not an empty array.
		if (count <= 0)
			return null;
		string[] array = new string[count];
		for (int i = 0; i < array.Length; i++) 
		{
			array[i] = string.Empty;
		}
		if (param == null || param == string.Empty)
			return array;
		// Empty parts are kept so positions hold. With count 3, "a;b" gives ["a","b",""]. With
		// count 2, "a;b;c" gives ["a","b"].
		string[] temp_array = param.Split(split);
		if (temp_array.Length >= array.Length)
		{
			System.Array.Copy(temp_array, array, array.Length);
		}else
		{
			for (int i = 0; i < temp_array.Length; i++) 
			{
				array[i] = temp_array[i];
			}
		}
		return array;
	}
	
	
	
	/// <summary>
	/// 在char数组中间插入新的字符串, 比如说 AABBCC  -A-A-B-B-C-C
	/// </summary>
	/// <returns>The string with insert string array.</returns>
	/// <param name="t_str">T string.</param>
	/// <param name="t_char">T char.</param>
	public static string InsertCharInString(string t_str,string t_char)
	{
		// Only the first char of t_char is used, before each char, so "AB" with "-" gives "-A-B".
		// An empty t_char throws when t_str is non-empty.
		char[] array_str = t_str.ToCharArray();
		char[] array_out = new char[array_str.Length*2];
		for (int i = 0; i < array_str.Length; ++i) 
		{
			array_out[i*2] = t_char[0];
			array_out[i*2+1] = array_str[i];
		}
		return new string(array_out);
	}
}
