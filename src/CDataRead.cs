/*
 * Converts loosely typed values, usually text read from a data source, into a requested Type.
 * getOneValue picks a converter by Type.Name, or by an Enum base type. Enums are parsed by name,
 * numeric and bool primitives go through Convert, and Vector2/3/4, Quaternion and Color are read
 * from comma-separated text. Converter failures are rethrown as Exception with the original as
 * inner exception. A null value gives 0 or false for the numeric and bool converters, and any type
 * not listed gives null.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

class CDataRead
{

    //------------------------------------------------------------------------------------
    static private Dictionary<string, int> g_dicBaseType;

    //------------------------------------------------------------------
    public CDataRead()
    {

    }


    //------------------------------------------------------------------
    // 分析当前类型的值
    static public object getOneValue(Type type, object objValue)
    {
        // With no target type the value passes through untouched.
        if (type == null)
            return objValue;

        object objTarget = null;
        // 判断枚举
        if (type.BaseType == typeof(System.Enum))
        {
            objTarget = castEnum(objValue, type);
            return objTarget;
        }

        // Matching is on the bare Type.Name, so namespace is ignored; an unlisted type such as
        // Int64 leaves objTarget null.
        switch (type.Name)
        {
            case "byte":
            // castByte returns int, so a Byte request yields a boxed int, not a boxed byte.
            case "Byte": objTarget = castByte(objValue); break;
            case "bool":
            case "Boolean": objTarget = castBool(objValue); break;
            case "int":
            case "Int32": objTarget = castInt32(objValue); break;
            case "float":
            case "Single": objTarget = castFloat(objValue); break;
            case "double":
            case "Double": objTarget = castDouble(objValue); break;
            // The value must already be a string; any other object makes this cast throw
            // InvalidCastException, which is not wrapped.
            case "Vector2": objTarget = readVector2((string)objValue); break;
            case "Vector3": objTarget = readVector3((string)objValue); break;
            case "Vector4": objTarget = readVector4((string)objValue); break;
            case "Quaternion": objTarget = readQuaternion((string)objValue); break;
            case "Color":
                // A value that is already a Color is kept as is; only text goes through readColor.
                if (objValue.GetType() == typeof(Color))
                    objTarget = objValue;
                else
                    objTarget = readColor((string)objValue);
                break;
            case "String":
            case "string":
            case "char": 
            case "Char":
                // A null value is logged and the result stays null instead of an empty string.
                if (objValue == null)
                {
                    Debug.Log(objValue);
                    break;
                }
                objTarget = (objValue.ToString());  break;
        } // switch
        return objTarget;
    }

    //------------------------------------------------------------------------------------
    // 将数据转换为float
    static private float castFloat(object objTarget)
    {
        if (objTarget == null)
            return 0.0f;

        try
        {
            // Strings in exponent form also parse, so "1e3" gives 1000.
            return Convert.ToSingle(objTarget, CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            throw new Exception("Cannot cast object to float. Expected float, got " + objTarget.GetType(), e);
        }

    }

    //------------------------------------------------------------------------------------
    // 将数据转换为double
    static private double castDouble(object objTarget)
    {
        if (objTarget == null)
            return 0.0;

        try
        {
            return Convert.ToDouble(objTarget, CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            throw new Exception("Cannot cast object to double. Expected double, got " + objTarget.GetType(), e);
        }
    }

    //------------------------------------------------------------------------------------
    // 将数据转换为Byte
    static private int castByte(object objTarget)
    {
        if (objTarget == null)
            return 0;

        try
        {
            // Values outside 0 to 255 overflow inside Convert.ToByte, for example "300", and
            // surface as the wrapped exception.
            return Convert.ToByte(objTarget);
        }
        catch (Exception e)
        {
            throw new Exception("Cannot cast object to int32. Expected int32, got " + objTarget.GetType(), e);
        }

    }

    //------------------------------------------------------------------------------------
    // 将数据转换为int32
    static private int castInt32(object objTarget)
    {
        if (objTarget == null)
            return 0;

        try
        {
            // Convert.ToInt32 rounds a double to the nearest even integer, so 2.5 gives 2 and 3.5
            // gives 4, while the string "2.5" fails with FormatException.
            return Convert.ToInt32(objTarget);
        }
        catch (Exception e)
        {
            throw new Exception("Cannot cast object to int32. Expected int32, got " + objTarget.GetType(), e);
        }
    }

    //------------------------------------------------------------------------------------
    // 将数据转换为BOOL
    static public bool castBool(object objTarget)
    {
        if (objTarget == null)
            return false;
        try
        {
            string str = Convert.ToString(objTarget);
            // Only the text "true" in any case counts as true; "1" and "yes" give false, and a
            // bool true passes because it converts to "True".
            return (str.ToLower() == "true") ? true : false;
        }
        catch (Exception e)
        {
            throw new Exception("Cannot cast object to bool. Expected bool, got " + objTarget.GetType(), e);
        }
    }

    //------------------------------------------------------------------------------------
    // 将数据转换为string
    static private string castString(object objTarget)
    {
        if (objTarget == null)
            return string.Empty;

        try
        {
            return Convert.ToString(objTarget);
        }
        catch (Exception e)
        {
            throw new Exception("Cannot cast object to string. Expected string, got " + objTarget.GetType(), e);
        }
    }

    static private T castEnum<T>(object objTarget)
    {
        try
        {
            return (T)Enum.Parse(typeof(T), objTarget.ToString(), true);
        }
        catch (Exception e)
        {
            throw new Exception("Cannot cast object to string. Expected string, got " + objTarget.GetType(), e);
        }


    }

    static private object castEnum(object objTarget, Type type)
    {
        try
        {
            // Enum.Parse is called with ignoreCase set, matching getOneValue's enum handling.
            return Enum.Parse(type, objTarget.ToString(), true);
        }
        catch (Exception e)
        {
            throw new Exception("Cannot cast object to string. Expected string, got " + objTarget.GetType(), e);
        }

    }

    //------------------------------------------------------------------------------------
    static private Vector2 readVector2(string strValue)
    {
        Vector2 vec = new Vector2();
        // Parts beyond the ones needed are ignored; fewer parts throw an index error. Each part
        // goes through Convert.ToSingle with the invariant culture, so "2.5" reads the same on
        // every device.
        string[] str = strValue.Split(',');
        vec.x = castFloat(str[0]);
        vec.y = castFloat(str[1]); ;
        return vec;
    }

    static private Vector3 readVector3(string strValue)
    {
        Vector3 vec = new Vector3();
        string[] str = strValue.Split(',');
        // Example: "1, 2.5, -3" gives (1, 2.5, -3); the leading spaces are accepted by the float
        // parse.
        vec.x = castFloat(str[0]);
        vec.y = castFloat(str[1]); ;
        vec.z = castFloat(str[2]); ;
        return vec;
    }

    static private Vector4 readVector4(string strValue)
    {
        Vector4 vec = new Vector4();
        string[] str = strValue.Split(',');
        vec.x = castFloat(str[0]);
        vec.y = castFloat(str[1]); ;
        vec.z = castFloat(str[2]); ;
        vec.w = castFloat(str[3]); ;
        return vec;
    }

    /// <summary>
    /// The four parts are stored directly as x, y, z, w with no normalization, so the text must
    /// already hold a unit quaternion for a valid rotation.
    /// </summary>
    static private Quaternion readQuaternion(string strValue)
    {
        Quaternion vec = new Quaternion();
        string[] str = strValue.Split(',');
        vec.x = castFloat(str[0]);
        vec.y = castFloat(str[1]); ;
        vec.z = castFloat(str[2]); ;
        vec.w = castFloat(str[3]); ;
        return vec;
    }

    static private Color readColor(string strValue)
    {
        Color c = new Color();
        string[] str = strValue.Split(',');
        // Alpha comes first in the text: "1,0.5,0,0" gives a=1, r=0.5, g=0, b=0.
        c.a = castFloat(str[0]);
        c.r = castFloat(str[1]);
        c.g = castFloat(str[2]);
        c.b = castFloat(str[3]);
        return c;
    }





}
