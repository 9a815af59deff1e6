/*
 * Fetches the body of an HTTP GET as UTF-8 text, either blocking in getRequest or through
 * BeginGetResponse in getAsyncRequest, whose completion is handled by http_call_back.
 * http_call_back gets the request and the callback from the AsyncCallStruct passed as state. Both
 * paths hand the text to the caller's callback on success, and null on any exception, which is
 * also logged. Two static helpers build check-point strings, and one of them forwards its string
 * to SDKEnter.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;
using System.Text;

public class CHttpHelper
{
    /// <summary>
    /// Shared instance returned by getInstance; the public constructor still allows separate
    /// instances.
    /// </summary>
    private static CHttpHelper g_instance = null;

    public CHttpHelper()
    { }

    public static CHttpHelper getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CHttpHelper();
        }
        return g_instance;
    }

    /// <summary>
    /// State object passed through BeginGetResponse, so the static callback can find both the
    /// request to finish and the delegate to call.
    /// </summary>
    internal class AsyncCallStruct
    {
        public HttpWebRequest request; 
        public EVENT_ELEMENT callback;
    }

    public static void http_call_back(IAsyncResult result)
    {
        EVENT_ELEMENT cb = ((AsyncCallStruct)result.AsyncState).callback;
        HttpWebRequest req =  ((AsyncCallStruct)result.AsyncState).request;

        try
        {
            // EndGetResponse throws for failed connections and for error status codes, which sends
            // control to the catch block and null to the callback.
            HttpWebResponse resp = (HttpWebResponse)req.EndGetResponse(result);
            string strResult = string.Empty;
            StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8);
            strResult = sr.ReadToEnd();
            sr.Close();
            resp.Close();
            if (cb != null)
            {
                // Cleared before the call, so the catch block cannot call it a second time if it throws.
                EVENT_ELEMENT call = cb;
                cb = null;
                call(strResult);
            }
        }
        catch (Exception ex)
        {
            DebugConsole.LogError("Http error:" + ex.Message, 2, string.Empty, string.Empty);
            if (cb != null)
            {
                // A null argument is the only failure signal, so every callback must accept null.
                cb(null);
                cb = null;
            }
        }
    }

    /// <summary>
    /// Returns string.Empty once the request has started, not the body. The body arrives later in
    /// the callback, which runs on whatever thread completes the response, not necessarily Unity's
    /// main thread.
    /// </summary>
    public string getAsyncRequest(string url, EVENT_ELEMENT callback = null)
    {
        try
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            AsyncCallStruct _async = new AsyncCallStruct();
            _async.callback = callback;
            _async.request = req;
            req.BeginGetResponse(new AsyncCallback(http_call_back), _async);

            return string.Empty;
        }
        catch (Exception ex)
        {
            DebugConsole.LogError("Http error:" + ex.Message, 2, string.Empty, string.Empty);
            if (callback != null)
            {
                callback(null);
            }
            // Unlike the string.Empty above, null tells the caller the request never started; the
            // callback has already been given null.
            return null;
        }
    }
    /// <summary>
    /// Blocks the calling thread until the response is read or the timeout passes.
    /// </summary>
    public string getRequest(string url, HttpCallback callback = null, int timeOut = 15)
    {
        try
        {
            string strResult = string.Empty;

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            // timeOut is in seconds, so the default 15 becomes 15000 milliseconds.
            req.Timeout = 1000 * timeOut;

            //响应处理\  
            using (var resp = (HttpWebResponse)req.GetResponse())
            {
                //类似于.net下的StreamReader,把响应内容转换为字符串。  
                using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                {
                    strResult = sr.ReadToEnd();
                    if (callback != null)
                    {
                        // Cleared before the call, so the catch block cannot call it a second time
                        // if it or a later step throws.
                        HttpCallback call = callback;
                        callback = null;
                        call(strResult);
                    }
                }
            }

            // On success the same text goes to both the callback and the return value.
            return strResult;
        }
        catch (Exception ex)
        {
            DebugConsole.LogError("Http请求错误:" + ex.Message, 2, string.Empty, string.Empty);
            if (callback != null)
            {
                callback(null);
                callback = null;
            }
            return null;
        }
    }

    public static void SendInformationPoint(int funcid, string playerid = "0", string funcvalue = " ")
    {
        // Joins the three values with colons, so funcid 14 with the defaults sends "14:0: " under
        // the name sendCheckPointByU3D.
        SDKEnter.getInstance().pushCallStack("sendCheckPointByU3D", funcid.ToString() + ":" + playerid + ":" + funcvalue, null);
    }

    public static string GetCheckPointParam(string fieldName, string value)
    {
        // For example, fieldName "a" and value "1" give "a:1" followed by a CR LF pair, ready to
        // be appended to other such lines.
        return fieldName + ":" + value + "\r\n";
    }

    public void posRequest()
    { }
}
