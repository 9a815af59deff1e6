/*
 * Declares the shared interfaces, delegate types, constants and small structs used across the UI,
 * network and update code. EVENT_ELEMENT is the callback type that the version and update classes
 * in this code pass between them.
 */
using UnityEngine;

public interface IUIEvent {
    void setViewName(string value);
}

public interface IEffect {
    void play();

    void stop();
}

public interface IRefresh
{
    void refreshView(object[] arrData);
}

public interface IUpdateControl
{
    string refreshEvent { get; set; }

    string className { get; set; }
}

public interface IRefreshEvent
{
    System.Collections.Generic.List<string> lstEvent { get; set; }

    System.Collections.Generic.List<string> lstProperty { get; set; }
}



public delegate int INVOKE_VOID();
public delegate int INVOKE_PARAM(object e);
public delegate void EVENT_VOID();
/// <summary>
/// In the update flow, callers pass a boxed bool as e and handlers cast it back with (bool)e.
/// </summary>
public delegate void EVENT_ELEMENT(object e);
public delegate void EVENT_PROGRESS_FUNC(int p1,int p2,string e);


public interface ICViewBase
{
    void updateUIInputByUser(IUpdateControl updateTarget, object objValue);
    /// <summary>
    /// When not given, pos defaults to 0 and sendType to "NET".
    /// </summary>
    void sendEvent(string strEventID, Transform transformTar, object param, int pos = 0, string sendType = "NET");

    GameObject createChild(string strAssetName, string strRootName);
}

public interface IUIEventTranslator
{
    void sendEvent(string strViewName, string strEvent, Transform transformTar, object param, int pos = 0, string sendType = "NET");
    void updateUIInputByUser(string strViewName, IUpdateControl updateTarget, object objValue);
}



/*
 * Server returned data translate
 */
public interface IMsgTranslator
{
    void passToMain(string strID, object param);
    void passToNet(string strID, object param);
    void passToMainDirect(string strID, object param);
}


/*
 * Client send message to server
 */
public delegate void HttpCallback(object param);





/// <summary>
/// Values after OK follow declaration order, so CONNECT_RESET is 4.
/// </summary>
public enum SOCKET_ERRORCODE
{ //LuaWrap::socket_errCode
    OK = 0, //没有错误
    UNKNOW_ERROR, //未知错误
    CONNECT_TIMEOUT,//连接超时
    CONNECT_FAILED,//连接失败
    CONNECT_RESET,//连接重置
};

public struct SOCKET_STATE
{
    /// <summary>
    /// CLOSED is the only negative state; INVALID, WAITING and OPENED count up from 0.
    /// </summary>
    public const int INVALID = 0;
    public const int WAITING = 1;
    public const int OPENED = 2;
    public const int CLOSED = -1;

};

internal struct SERVER_TYPE
{
    /// <summary>
    /// Constants rather than an enum, so values are used as plain ints.
    /// </summary>
    public const int DATA_SERVER = 1;
    public const int HTTP_SERVER = 2;
};








/// <summary>
/// Pairs an event id with its parameter object.
/// </summary>
internal struct LuaCall
{
    public string strEventID;
    public object oParams;
};
