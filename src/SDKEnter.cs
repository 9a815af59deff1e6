/*
 * Calls methods on the current Android activity through the UnityPlayer class, either directly or
 * queued. pushCallStack stores a method name and up to two arguments under a lock, and onUpdate
 * replays and clears them in order through call. Each Java call catches every exception and logs
 * it as a warning, so off Android or with an unknown method the call is dropped.
 */
using UnityEngine;
using System.Collections.Generic;


public class SDKEnter {
	private static SDKEnter g_instance;

	private struct CallStackMsg
	{
		public string func;
		public object arg0;
		public object arg1;
	}

	private List<CallStackMsg> lst_callStack = new List<CallStackMsg>();
	public static SDKEnter getInstance()
	{
		if (g_instance == null)
		{
			g_instance = new SDKEnter();
		}
		return g_instance;
	}
    public void Log(string str)
    {
        DebugConsole.Log("Java: " + str + "\n");
    }

    /// <summary>
    /// Returns false instead of throwing when the activity or method can't be reached, so the
    /// result tells whether the call went through.
    /// </summary>
    public bool tryCall(string funName)
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

            jo.Call(funName);

            jo.Dispose();
            jc.Dispose();
            return true;

        }
        catch (System.Exception ee)
        {
            DebugConsole.LogWarn("None Java Object:" + ee.Message);
            return false;
        }
    }
    /// <summary>
    /// The argument count is chosen by nulls: both null gives a no-argument call, only arg1 null
    /// passes arg0 alone, otherwise both go, so a null arg0 with a non-null arg1 still sends two.
    /// </summary>
    public void call(string funName, object arg0=null, object arg1=null)
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            if (arg1 == null && arg0 == null) { 
                jo.Call(funName);
            }
            else if (arg1 == null) {
                jo.Call(funName, arg0);
            }
            else {
                jo.Call(funName, arg0, arg1);
            }


			jo.Dispose();
			jc.Dispose();
        }
        catch (System.Exception ee)
        {
            DebugConsole.LogWarn("None Java Object:" + ee.Message);
        }
    }

	/// <summary>
	/// Static one-argument form that logs the method name before calling.
	/// </summary>
	public static void staticCall(string methodName, string param){
		try
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			DebugConsole.Log("call Android:" + methodName);
			jo.Call(methodName, param);
			
			jo.Dispose();
			jc.Dispose();
		}
		catch (System.Exception ee)
		{
			DebugConsole.LogWarn("None Java Object:" + ee.Message);
		}
	}

	public void pushCallStack(string funName, object arg0=null, object arg1=null)
	{
		CallStackMsg csm;
		csm = new CallStackMsg();
		csm.func = funName;
		csm.arg0 = arg0;
		csm.arg1 = arg1;
		lock(lst_callStack)
		{
			lst_callStack.Add(csm);
		}
	}
	public void onUpdate()
	{
		if (lst_callStack.Count > 0)
		{
			lock(lst_callStack)
			{
				foreach(CallStackMsg csm in lst_callStack)
				{
					call(csm.func, csm.arg0, csm.arg1);
				}
				lst_callStack.Clear();
			}
		}
	}

	public void release()
	{
		lock(lst_callStack)
		{
			lst_callStack.Clear();
		}
		g_instance = null;
	}
}
