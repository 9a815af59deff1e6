/*
 * Builds empty containers chosen by a type name and returns them as object, so callers can create
 * typed collections from a plain string. Unknown names fall back to a string-keyed dictionary or
 * an object list, and the integer overloads make fixed-size object arrays.
 */
using System.Collections.Generic;
using UnityEngine;


//==============================================================================
/// <summary>
/// 容器创建
/// </summary> 
//==============================================================================
public class CMyDataTable
{
    private static Dictionary<string, int> g_dicDictionaryType;
    private static Dictionary<string, int> g_dicArrayType;

    //------------------------------------------------------------------------------------
    public CMyDataTable() { }

    //------------------------------------------------------------------------------------
    // 创建字典容器
    public static object CreateDictionary(string strKeyType)
    {
        // Matching is exact and case-sensitive, so "Int" or "String" fall to the default.
        switch (strKeyType)
        {
            case "string":
                return new Dictionary<string, object>();
            case "int":
                return new Dictionary<int, object>();
            case "float":
                return new Dictionary<float, object>();
            case "object":
                return new Dictionary<object, object>();
            case "char":
                return new Dictionary<char, object>();
        } // switch
        // Fallback for unrecognized key types: string keys with object values.
        return new Dictionary<string, object>();
    }

    //------------------------------------------------------------------------------------
    // 创建线性容器  list
    public static object CreateList(string strType)
    {
        switch (strType)
        {
            case "string":
                return new List<string>();
            case "int":
                return new List<int>();
            case "float":
                return new List<float>();
            case "object":
                return new List<object>();
            case "char":
                return new List<char>();
        } // switch
        // Unrecognized element types get List<object>.
        return new List<object>();
    }

    //------------------------------------------------------------------------------------
    // 创建线性容器  数组
    public static object[] CreateList(int nSize)
    {
        // Negative sizes clamp to zero, so -3 yields an empty array rather than an overflow
        // exception.
        if (nSize < 0)
            nSize = 0;
        return new object[nSize];
    }

    //------------------------------------------------------------------------------------
    // 创建线性容器  数组
    public static object[] CreateArray(int nSize)
    {
        // Same behaviour as CreateList(int): negative sizes give an empty array.
        if (nSize < 0)
            nSize = 0;
        return new object[nSize];
    }

}  //end of class CMyDataTable
