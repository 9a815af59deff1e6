/*
 * Wraps a socket with a non-blocking connect and a state value: 0 unused, 1 connecting, 2
 * connected, -1 failed or closed. ConnectOnNonBlock resolves the host and starts the connect. The
 * caller then polls isConnected or isTimeOut until the state leaves 1 and reads ErrMessage and
 * errcode after a failure. Receive and send buffers and a data package object are created with the
 * socket and exposed through properties.
 */
using System;
using System.Net;
using System.Net.Sockets;

public class CSocket:Socket
{
    //数据包类型
    CDataPackage dataPack;

    //接收buffer
    CBytesBuffer buf;
    //发送Buffer
    CBytesBuffer sendbuf;

    //全局状态
    int _state;

    //最近操作时间  用于判断Connect超时
    DateTime _lastexectime;
    
    //connect等待时间
    int _connecttimeout;

    //错误信息，断网时有用
    string _errmsg;
    SOCKET_ERRORCODE _errcode;

    public CSocket(AddressFamily addressFamily,
		SocketType socketType,
		ProtocolType protocolType):base(addressFamily, socketType, protocolType)
    {
        buf = new CBytesBuffer();
        sendbuf = new CBytesBuffer();

        dataPack = new CDataPackage();

        _state = 0;
        _errcode = SOCKET_ERRORCODE.OK;
    }
    public CDataPackage dataPackage
    {
        get { return dataPack; }
    }

    public CBytesBuffer buffer
    {
        get { return buf; }
    }

    public CBytesBuffer writebuffer
    {
        get { return sendbuf; }
    }

    public int state
    {
        get { return _state; }
    }

    public string ErrMessage
    {
        get { return _errmsg; }
    }
    public SOCKET_ERRORCODE errcode
    {
        get { return _errcode; }
    }
    /// <summary>
    /// Acts only while connecting: once the timeout has passed it marks the socket as failed but
    /// leaves it open, whereas isConnected closes it.
    /// </summary>
    public bool isTimeOut()
    {
        if (_state != 1)
        {
            return false;
        }
        if ((DateTime.Now - _lastexectime).TotalMilliseconds > _connecttimeout)
        {
            _state = -1;

            _errmsg = "Connect TimeOut";
            _errcode = SOCKET_ERRORCODE.CONNECT_TIMEOUT;
            return true;
        }
        return false;
    }
    public int isConnected()
    {
        if (_state != 1)
        {
            return _state;
        }

        // A 1-microsecond poll for an error closes the socket; if the socket is writable instead,
        // the connect has finished and the state becomes 2.
        if (Poll(1, System.Net.Sockets.SelectMode.SelectError))
        {
            CloseAll();

            _errmsg = "Connect Failed";
            _errcode = SOCKET_ERRORCODE.CONNECT_FAILED;
        }
        else if (Poll(1, System.Net.Sockets.SelectMode.SelectWrite))
        {
            _state = 2;
        }
        else if (_state == 1)
        {
            // With the default 10-second timeout, a connect still pending after 10,001 ms is
            // closed with CONNECT_TIMEOUT.
            if ((DateTime.Now - _lastexectime).TotalMilliseconds > _connecttimeout)
            {
                CloseAll();

                _errmsg = "Connect TimeOut";
                _errcode = SOCKET_ERRORCODE.CONNECT_TIMEOUT;
            }
        }
        return _state;
    }
    public bool ConnectOnNonBlock(string strIP,int nPort , int TimeOutSecs = 10)
    {
        // Each CSocket connects only once; any state other than 0 is refused.
        if (_state != 0)
        {
            _errmsg = "the socket has used";
            _errcode = SOCKET_ERRORCODE.CONNECT_FAILED;
            return false;
        }

        //等待时间
        _connecttimeout = TimeOutSecs * 1000;
        //记录当前时间
        _lastexectime = System.DateTime.Now;
        // Failed until a connect below starts, so every early return reaches the error path.
        _state = -1;

        if (strIP == null || strIP == System.String.Empty)
        {
            return false;
        }
        bool onlyIP = false;
        IPAddress ipAddr = null;
        try
        {
            // A literal address is used as it is; otherwise the first DNS result is taken.
            ipAddr = IPAddress.Parse(strIP);
            onlyIP = true;
        }
        catch (System.Exception)
        {
        }

        if (!onlyIP)
        {
            try
            {
                IPAddress[] ipTable = System.Net.Dns.GetHostAddresses(strIP);
                ipAddr = ipTable[0];
            }
            catch (System.Exception e)
            {
                _errmsg = e.Message;
                _errcode = SOCKET_ERRORCODE.CONNECT_FAILED;
                return false;
            }
        }

        // In non-blocking mode Connect returns or throws at once instead of waiting for the
        // handshake.
        Blocking = false;
        try
        {
            base.Connect(new System.Net.IPEndPoint(ipAddr, nPort));
        }
        catch (SocketException e)
        {
            // Code 10035 is treated as a connect still in progress: the state becomes 1 and
            // success is reported to the caller.
            if (e.ErrorCode == 10035)
            {
                _state = 1;
                return true;
            }
            else
            {
                _state = -1;

                _errmsg = e.Message;
                _errcode = SOCKET_ERRORCODE.CONNECT_FAILED;
                return false; 
            }
        }
        // Connect returned without an exception, so the socket counts as connected at once.
        _state = 2;
        return true;
    }

    public void CloseAll()
    {
        base.Close();
        _state = -1;
        _errmsg = "Connection Closed";
        // An earlier error code such as a timeout is kept; only a close with no prior error is
        // recorded as CONNECT_RESET.
        if (_errcode == SOCKET_ERRORCODE.OK)
        {
            _errcode = SOCKET_ERRORCODE.CONNECT_RESET;
        }

    }

}
