/*
 * Declares P/Invoke bindings to the native fypatch library for decryption, patch application and
 * unzipping. The handle returned by fy_unzip_init is passed to fy_unzip_next and fy_unzip_find and
 * finally to fy_unzip_cleanup; failures are read as text through the two error-message wrappers.
 */
using System;
using System.Runtime.InteropServices;

public class FYPatchDLL
{
	private const string fyPathDLL = "fypatch";

	public delegate void EVENT_PROGRESS_FUNC(int p1, int p2, string FileName);
	
	/// <summary>
	/// In and Out are passed by reference to a first byte, so callers pass ref arr[0] with InLen
	/// giving the count; OutLen is passed by address so the native side can write back.
	/// </summary>
	[DllImport("fypatch", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl,
	   EntryPoint = "fy_decrypt")]
	public static extern int fy_decrypt(string UserKey, ref byte In, int InLen, ref byte Out, ref int OutLen);

	[DllImport("fypatch", EntryPoint = "applypatch")]
	public static extern int applypatch(string OldFileName, string NewFileName, string PatchFileName);
	
	[DllImport("fypatch", EntryPoint = "geterror_msg")]
	private static extern IntPtr geterror_msg();
	
	/// <summary>
	/// Copies the native ANSI text into a managed string; a zero pointer gives null.
	/// </summary>
	public static string geterror_msg_wrap()
	{
		IntPtr Str = geterror_msg();
		return Marshal.PtrToStringAnsi(Str);
	}
	
	[DllImport("fypatch", EntryPoint = "fy_unzip_init", CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr fy_unzip_init( [MarshalAs(UnmanagedType.LPStr)]string FileName, 
	                                          [MarshalAs(UnmanagedType.LPStr)]string DestDir, 
	                                          [MarshalAs(UnmanagedType.LPStr)]string PassWord, 
	                                          int BufferSize);
	
	[DllImport("fypatch", EntryPoint = "fy_unzip_get_errmsg", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr fy_unzip_get_errmsg();
	public static string fy_unzip_get_errmsg_wrap()
	{
		IntPtr Str = fy_unzip_get_errmsg();
		return Marshal.PtrToStringAnsi(Str);
	}
	
	[DllImport("fypatch", EntryPoint = "fy_unzip_next", CallingConvention = CallingConvention.Cdecl)]
	private static extern int fy_unzip_next(IntPtr P, IntPtr CallBack);
	
	/// <summary>
	/// The function pointer stays valid only while the delegate is reachable, so the caller's
	/// delegate must stay referenced for as long as native code may call it.
	/// </summary>
	public static int  fy_unzip_next_wrap(IntPtr P, EVENT_PROGRESS_FUNC function)
	{
		IntPtr P_Call = Marshal.GetFunctionPointerForDelegate(function);
		return fy_unzip_next(P, P_Call);
	}

	
	[DllImport("fypatch", EntryPoint = "fy_unzip_cleanup", CallingConvention = CallingConvention.Cdecl)]
	public static extern void fy_unzip_cleanup(IntPtr P);
	
	[DllImport("fypatch", EntryPoint = "fy_unzip_find", CallingConvention = CallingConvention.Cdecl)]
	public static extern int fy_unzip_find(IntPtr P, string FileName, int isCaseSensitivity);
}
