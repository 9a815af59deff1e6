/*
 * Runs one background thread that, every 100 ms, passes queued events to a Lua script, polls the
 * registered TCP sockets, splits received bytes into packets, hands each body to Lua, and flushes
 * the bytes that sendTo queued. Other threads use the singleton: addSocketConnect registers a
 * connection, sendTo frames a payload into that socket's write buffer, and callLuaFunc queues an
 * event. The socket list, the event queue and each socket's write buffer are shared with the
 * thread and are modified under a lock on that same object. start must run first, because it
 * creates both lists and the thread; stop ends the thread, and release also waits for it and frees
 * the Lua state and the singleton.
 */
using UnityEngine;
using System.Collections; 
using System.Net.Sockets;
	/// <summary>
	/// Status passed to a connect callback: "success", "fail" or the close message, with the
	/// address, the port and the error code as an int.
	/// </summary>
	class ConnectState
	{
		public string state;		
		public string ip;
        public int port;
        public int errcode;
		public ConnectState(string s,string i,int p,SOCKET_ERRORCODE ErrCode)
		{
			state = s;
			ip = i;
            port = p;
            errcode = (int)ErrCode;
		}	
	}
	/// <summary>
	/// One registered connection: the socket, the address and port that sendTo and
	/// closeSocketConnect look it up by, and the callback that is told of connect, failure and
	/// close.
	/// </summary>
	class _socket_struct
	{
		public CSocket socket;
		public string address;
		public int port;
		public int servertype;
		public EVENT_ELEMENT callback;
	}
	
	public class CNetworkMonitor
	{
		/// <summary>
		/// Every frame starts with this value as a big-endian uint32; next drops all of a socket's
		/// buffered bytes when it doesn't match.
		/// </summary>
		const uint MAGIC_NUM = 3221701446;
		System.Threading.Thread m_Thread;
		
		/// <summary>
		/// Events from callLuaFunc waiting for the thread, and the registered _socket_struct
		/// entries; start creates both.
		/// </summary>
		System.Collections.ArrayList m_lstLuaCall;
		System.Collections.ArrayList m_lstSockets;
		bool m_bRunflag;
        CLuaBase LuaNet;
		string m_strLuascript;
		static CNetworkMonitor g_instance = null;
	
        /// <summary>
        /// Counts the 100 ms polling cycles since start, which resets it; each cycle also spends
        /// time on its work, so it is not an exact clock.
        /// </summary>
        public static long timeclick = 0;

        private CNetworkMonitor()
		{

		}

        private string m_LuaScript = string.Empty;
		public static CNetworkMonitor getInstance()
		{
			if(g_instance == null)
			{
				g_instance = new CNetworkMonitor();
				g_instance.m_Thread =  null;
				g_instance.m_bRunflag = false;
			}
			return g_instance;
		}

        /// <summary>
        /// Names of the Lua functions the thread calls; Execute_init runs once at load, and the
        /// other three are registered with addFunction.
        /// </summary>
        const string Execute_init = "Execute_init";
        const string Execute_eventDispatch = "Execute_eventDispatch";
        const string Execute_protocol = "Execute_protocol";
        const string Execute_heartbeat = "Execute_heartbeat";

	    private static int heartbeat_lastexectime = 0;
        /// <summary>
        /// Milliseconds without a send after which Execute_heartbeat is called.
        /// </summary>
        public static int heartbeat_rate = 20000;

        private bool m_isInitLua = false;
        private EVENT_VOID initLua_callback;
		/// <summary>
		/// Runs on the network thread, at most once per instance: m_isInitLua is set even when
		/// loading throws, so a failing script is logged and not retried. The start callback runs
		/// first and is then dropped, and Execute_init runs before the other functions are
		/// registered.
		/// </summary>
		private void initLuaScript(string strScript)
		{
            if (m_isInitLua) return;
            try
            {
                if (initLua_callback != null)
                {
                    initLua_callback();
                    initLua_callback = null;
                }
				LuaNet = new CLuaBase();
				LuaNet.buildLua(strScript);
			
				LuaNet.callFunction(Execute_init, string.Empty, null,false);
				
				LuaNet.addFunction(Execute_protocol);
				LuaNet.addFunction(Execute_eventDispatch);
				LuaNet.addFunction(Execute_heartbeat);
                CHttpHelper.SendInformationPoint(17, "0", " ");
            }
            catch (System.Exception ex)
            {
                DebugConsole.LogError(ex.Message, 2, string.Empty, string.Empty);
            }
            m_isInitLua = true;
		}
		
		/// <summary>
		/// Creates the shared lists and the thread and starts it; the Lua script is loaded on that
		/// thread, so the callback runs there too. An empty script skips loading and leaves LuaNet
		/// null.
		/// </summary>
		public void start(string LuaScript, EVENT_VOID callback = null)
		{
            m_LuaScript = LuaScript;
			m_lstLuaCall = new System.Collections.ArrayList();
			m_lstSockets = new System.Collections.ArrayList();
            m_Thread = new System.Threading.Thread(_thread_run_receivedata);
			
			m_bRunflag = true;
            initLua_callback = callback;
            timeclick = 0;
            m_Thread.Start();

		}   

		/// <summary>
		/// Only clears the flag: the thread finishes its current cycle, closes every socket and
		/// ends; the Lua state and the singleton are kept.
		/// </summary>
		public void stop()
		{
			m_bRunflag = false;		
		}
		
		/// <summary>
		/// Tries to take one whole message from the front of buff. It reads from a copy that shares
		/// the bytes but keeps its own position, so when a header or body is still incomplete it
		/// returns false with buff untouched, and the next receive retries from the start. A frame
		/// with a nonzero flag and a size of 65534 or more is continued by the next frame, and
		/// their bodies are appended into one buffer. Only on success are the consumed bytes,
		/// counted in len, popped from buff.
		/// </summary>
		private bool next(CBytesBuffer buff,CDataPackage dPackage)
		{
			CBytesBuffer rbuff = new CBytesBuffer(buff);
			// Cleared on each call, so a retry after an incomplete read doesn't keep half a
			// message; the previous body is gone once execute has passed it on.
			dPackage.buffer.clear();
			bool isFinish = false;
			int len=0;
			while(!isFinish)
			{
                // 20 is the shortest header: magic 4, version 1, serial 4, servant 4, checksum 4,
                // flag 2 and a one-byte size.
                if (rbuff.getSize() < 20)
                {
                    return false;
                }
                dPackage.magic = CBufferFilter.readuint32(rbuff);
				if(dPackage.magic != MAGIC_NUM)
				{
					// A wrong magic number discards everything buffered for the socket, not just
					// this frame; the next bytes received are read as a new header.
					buff.popBytes(buff.Length);
					DebugConsole.Log("discard package", 1);
					return false;
				}
				
				dPackage.version = CBufferFilter.readuint8(rbuff);
				dPackage.serialno = CBufferFilter.readuint32(rbuff);
				dPackage.servantname = CBufferFilter.readuint32(rbuff);
				dPackage.checksum = CBufferFilter.readuint32(rbuff);
				dPackage.flag = CBufferFilter.readuint16(rbuff);
				dPackage.size = CBufferFilter.readuint8(rbuff);
				len+=20;
				// A size byte of 255 is followed by the real size as a uint16, which makes a
				// 22-byte header; e.g. bytes 255, 1, 44 give size 300, and len is 322 once the
				// body is counted.
				if(dPackage.size == 255)
				{
                    if (rbuff.Length < 2)
                    {
                        return false;
                    }
					dPackage.size = CBufferFilter.readuint16(rbuff);
					len+=2;
				}
				if(rbuff.getSize() < (long)dPackage.size)
				{
					return false;
				}
				// Buffer returns the copy's unread bytes from index 0, so the first size of them
				// are the body; only rbuff changes, and buff keeps its bytes and position.
				dPackage.buffer.write(rbuff.Buffer,(int)dPackage.size);
			
				rbuff.popBytes((int)dPackage.size);
				len+=(int)dPackage.size;	
				if(dPackage.flag == 0 || dPackage.size < 65534)
				{
					isFinish = true;
				}
			}
			buff.popBytes(len);
			return true;
		}
		
		/// <summary>
		/// Passes the servant name with its top bit cleared, plus the body, to Execute_protocol;
		/// e.g. 0x80000005 arrives as 5.
		/// </summary>
		private void execute(CDataPackage dPackage)
		{
			if(null == dPackage){
				return;
			}
            LuaNet.callFunction(Execute_protocol, (dPackage.servantname & 0x7FFFFFFF), dPackage.buffer,false);
		}

		/// <summary>
		/// Thread body. The outer loop restarts the polling loop after an exception while
		/// m_bRunflag is still set; a SocketException also closes the socket being read or written
		/// at that moment, which curSocket tracks.
		/// </summary>
		private void _thread_run_receivedata()
		{
            if (m_LuaScript != string.Empty)
            {
                initLuaScript(m_LuaScript);
            }
			
			byte[] rBuf = new byte[1024];


			System.Collections.ArrayList _lstRSockets = new System.Collections.ArrayList();
			System.Collections.ArrayList _lstWSockets = new System.Collections.ArrayList();
			System.Collections.ArrayList _lstESockets = new System.Collections.ArrayList();
			System.Collections.ArrayList _lstErrorSockets = new System.Collections.ArrayList();
			
			System.Collections.ArrayList _lstLuaCall = null;
			CSocket curSocket = null;

            while (m_bRunflag)
           {
            try
            {
                while (m_bRunflag)
				{
                    System.Threading.Thread.Sleep(100);
					timeclick ++;
                	// The unlocked count check is only a fast path; it is checked again under the
                	// lock, where the events are copied out of the list callLuaFunc locks and it is emptied.
                	if (m_lstLuaCall.Count > 0) {
						lock(m_lstLuaCall)
						{
							if (m_lstLuaCall.Count > 0)
							{
								_lstLuaCall = (System.Collections.ArrayList)m_lstLuaCall.Clone();
								m_lstLuaCall.Clear();
							}
						}
                    	// Events are dispatched in the order they were queued, outside the lock,
                    	// so callLuaFunc can keep queuing meanwhile.
                    	for (int i = 0; _lstLuaCall != null && i < _lstLuaCall.Count; i++) {
                    		LuaCall tagLuaCall = (LuaCall)_lstLuaCall[i];
                    		LuaNet.callFunction(Execute_eventDispatch, tagLuaCall.strEventID, tagLuaCall.oParams);
                    	}
                    	if (_lstLuaCall != null) {
                    		_lstLuaCall.Clear();
                    		_lstLuaCall = null;
						}
                    }

					lock(m_lstSockets)
					{
		               	// With no sockets the cycle ends here, so no heartbeat is sent either.
		               	if(m_lstSockets.Count == 0){
                            continue;
						}
						_lstRSockets.Clear();
						_lstWSockets.Clear();
						_lstESockets.Clear();
						_lstErrorSockets.Clear();

						System.Collections.IEnumerator enumeratorSocket = m_lstSockets.GetEnumerator();
		                while(enumeratorSocket.MoveNext())
						{
		                    _socket_struct	_socket = (_socket_struct)enumeratorSocket.Current;
							// State 2 is polled for reading and, when output is queued, for
							// writing; state 1 is dropped after its timeout and otherwise polled
							// for writability and error; -1 is closed. Any other state is left
							// alone this cycle.
							switch (_socket.socket.state) {
							case 2:
								_lstRSockets.Add (_socket.socket);
								if(_socket.socket.writebuffer.getSize() > 0)
								{
									_lstWSockets.Add(_socket.socket);
								}
								break;
							case 1:
							    if(_socket.socket.isTimeOut())
								{
									_lstErrorSockets.Add (_socket.socket);
								}
								else
								{
									_lstWSockets.Add(_socket.socket);
									_lstESockets.Add (_socket.socket);
								}
							    break;
							case -1:
							    _lstErrorSockets.Add (_socket.socket);
							    break;
							}
		                }
					}
                    {
                        // Closing waits until the enumeration has ended, because CloseSocket
                        // removes entries from m_lstSockets, and changing that list would break an
                        // enumeration over it.
                        System.Collections.IEnumerator enumeratorFails = _lstErrorSockets.GetEnumerator();
                        while (enumeratorFails.MoveNext()) {
                            CSocket _socket = (CSocket)enumeratorFails.Current;
                            CloseSocket(_socket, _socket.ErrMessage);
                        }
                    }
					// When there is nothing to read or write, the poll is skipped; Select throws
					// if all its lists are empty.
					if(_lstRSockets.Count == 0 && _lstWSockets.Count == 0){
                        continue;
					}

                    // With a zero timeout Select doesn't wait; it removes from each list the
                    // sockets that aren't ready, so the loops below see only ready ones.
                    Socket.Select(_lstRSockets, _lstWSockets, _lstESockets, 0);

					{
                        // Sockets left in the error list after the poll are connecting sockets
                        // that reported an error; isConnected is called and its result ignored,
                        // then the socket is closed with its ErrMessage.
                        System.Collections.IEnumerator enumeratorESockets = _lstESockets.GetEnumerator();
                        while (enumeratorESockets.MoveNext()) {
                            CSocket _socket = (CSocket)enumeratorESockets.Current;
                            _socket.isConnected();
                            CloseSocket(_socket, _socket.ErrMessage);
                        }
					}
                    System.Collections.IEnumerator enumeratorSockets = _lstRSockets.GetEnumerator();
                    while (enumeratorSockets.MoveNext()) {
                        CSocket _socket = (CSocket)enumeratorSockets.Current;
                        // State is checked again because it can change after the lists were built.
                        if(_socket.state != 2) continue;
                        curSocket = _socket;
                        // At most 1024 bytes per socket per cycle; more stays queued in the socket
                        // for later cycles. A result of 0 or less closes the connection.
                        int recLen = _socket.Receive(rBuf);
                        if (recLen > 0) {
                            _socket.buffer.write(rBuf, recLen);

                            // Every whole message now buffered is run before the next socket; a
                            // partial one waits in this socket's own buffer for more bytes. The
                            // same dataPackage is reused, so its body lasts only until the next
                            // call to next.
                            while (next(_socket.buffer, _socket.dataPackage)) {
                                execute(_socket.dataPackage);
                            }
                        }
                        else
                        {
                            CloseSocket(_socket, "close connection");
                        }
                    }
					{
                        System.Collections.IEnumerator enumeratorWSockets = _lstWSockets.GetEnumerator();
                        while (enumeratorWSockets.MoveNext()) {
                            CSocket _Wsocket = (CSocket)enumeratorWSockets.Current;
                            curSocket = _Wsocket;
                            // A connecting socket that turned writable is checked with
                            // isConnected: 2 fires the success callback, and any other value skips
                            // the socket this cycle.
                            if (_Wsocket.state == 1) {
                                if (_Wsocket.isConnected() == 2) {
                                    _socket_struct socks = getStructBySocket(_Wsocket);
                                    if (socks != null && socks.callback != null) {
                                        socks.callback(new ConnectState("success",socks.address.ToString(),socks.port, SOCKET_ERRORCODE.OK));
                                    }
                                }
                                else continue;
                            }
                            if (_Wsocket.state != 2) {
                                continue;
                            }
                            if (_Wsocket.writebuffer.getSize() > 0) {
                                // Locked on the socket because sendTo appends to writebuffer under
                                // the same lock. Send may take fewer bytes than offered; only
                                // those are popped, and the rest goes out on a later cycle.
                                lock (_Wsocket) {
                                    int nSend = _Wsocket.Send(_Wsocket.writebuffer.Buffer, 0, _Wsocket.writebuffer.getSize(), SocketFlags.None);
                                    if (nSend > 0) {
                                        _Wsocket.writebuffer.popBytes(nSend);
                                    }
                                // Every send attempt resets the heartbeat timer, so
                                // Execute_heartbeat runs only after heartbeat_rate ms without one;
                                // e.g. a last send at tick 100000 allows it from 120000.
                                heartbeat_lastexectime = System.Environment.TickCount;
                                }
                            }
                        }
                        lock (m_lstSockets) {
                            // Needs at least one registered socket; Lua gets the time of the
                            // previous send or heartbeat.
                            if (m_lstSockets.Count > 0 && (System.Environment.TickCount - heartbeat_lastexectime >= heartbeat_rate)) {
                                LuaNet.callFunction(Execute_heartbeat, heartbeat_lastexectime);
                                heartbeat_lastexectime = System.Environment.TickCount;
                            }
                        }
						curSocket = null;
					}
                }
				// Reached once m_bRunflag is cleared: every socket is closed without callbacks.
				clearSocketConnect();
            }
            catch (System.Net.Sockets.SocketException ex)
            {
				DebugConsole.LogError("errcode : " + ex.SocketErrorCode + " : " + ex.Message, 2, string.Empty, string.Empty);
                if (null != curSocket) {
                    CloseSocket(curSocket,ex.Message);
                }
            }
            catch (System.Exception ex)
            {
                DebugConsole.LogError(ex.Message, 2, string.Empty, string.Empty);
            }
			}
			m_bRunflag = false;
		}
		
		public void clearLuaCall()
		{
			lock (m_lstLuaCall) {
				m_lstLuaCall.Clear ();
			}
		}
		
		
		/// <summary>
		/// Removes the entry first, then closes the socket and reports; a socket that is already
		/// removed returns silently, so its callback hears of the close only once. The callback
		/// runs on the calling thread, outside the lock.
		/// </summary>
		private void CloseSocket(CSocket socket,string Message)
		{
			_socket_struct _socketstruct = null;
			lock (m_lstSockets) {
				for (int i = 0; i < m_lstSockets.Count; i++) {
					_socketstruct = (_socket_struct)m_lstSockets [i];
					if (_socketstruct.socket == socket) {
					    m_lstSockets.RemoveAt(i);
						break;
					}
					// Reset on every miss, so a search with no match ends with null.
					_socketstruct = null;
				}
			}
			if (_socketstruct == null) return;
			_socketstruct.socket.CloseAll();
            if (_socketstruct != null && _socketstruct.callback != null)
            {
                _socketstruct.callback(new ConnectState(Message, _socketstruct.address, _socketstruct.port, _socketstruct.socket.errcode));

            }
		}

		private _socket_struct getStructBySocket(CSocket socket)
		{

			lock (m_lstSockets) {
				System.Collections.IEnumerator enumerator = m_lstSockets.GetEnumerator ();
				while (enumerator.MoveNext()) {
					_socket_struct _socketstruct = (_socket_struct)enumerator.Current;
					if (_socketstruct.socket == socket) {
						return _socketstruct;
					}
				}
			}
		
			return null;
		}

		/// <summary>
		/// Returns the first entry whose address string and port match exactly; the string is
		/// compared as given, not resolved.
		/// </summary>
		private CSocket getSocketByAddr(string strIP, int nPort)
		{
			lock (m_lstSockets) {
				System.Collections.IEnumerator enumerator = m_lstSockets.GetEnumerator();
                while (enumerator.MoveNext()) {
                    _socket_struct _socketstruct = (_socket_struct)enumerator.Current;
					if(_socketstruct.port == nPort && _socketstruct.address == strIP){
						return _socketstruct.socket;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Splits bData into frames of at most 65534 bytes and appends them to the socket's write
		/// buffer; the network thread sends them later. Every frame but the last has flag 1 and the
		/// last has flag 0, which is how next joins them; e.g. 70000 bytes become 65534 with flag 1
		/// and 4466 with flag 0. An unknown address or a null bData sends nothing, and an empty
		/// array sends one frame of size 0.
		/// </summary>
		public void sendTo(string strIP,int nPort,int Protocol,byte[] bData)
		{
			
			CSocket _socket = getSocketByAddr(strIP,nPort);
			if(_socket == null) return ;
			if(bData != null)
			{
				CBytesBuffer allbuff = new CBytesBuffer();
				allbuff.write(bData,bData.Length);
				CBytesBuffer sendbuff = new CBytesBuffer();
				bool isFinish = false;
				int total = bData.Length;
				while(!isFinish)
				{
					sendbuff.clear();
					int len = total;
					if(len <=65534){
						isFinish = true;
					}else{
						len = 65534;//0xFFFF-1
					}
					int SendLen;
					// Sizes from 255 up use the 255 marker and a uint16, a 22-byte header; smaller
					// sizes go in one byte through writesize.
					if(len >= 255)
					{
						CBufferFilter.writeuint32(sendbuff,MAGIC_NUM);
						CBufferFilter.writeuint8(sendbuff,0);		//version uint8
						CBufferFilter.writeuint32(sendbuff,0);		//serialno uint32
						CBufferFilter.writeuint32(sendbuff,(uint)Protocol);		//servantname uint32
						CBufferFilter.writeuint32(sendbuff,0);		//checksum uint32
						if(isFinish)
						{
							CBufferFilter.writeuint16(sendbuff,0);		//flag uint16
						}else
						{
							CBufferFilter.writeuint16(sendbuff,1);		//flag uint16
						}
						CBufferFilter.writeuint8(sendbuff,255);		//size uint8
						CBufferFilter.writeuint16(sendbuff,(ushort)len);		//size uint16
						SendLen=22;
					}else
					{
						CBufferFilter.writeuint32(sendbuff,MAGIC_NUM);
						CBufferFilter.writeuint8(sendbuff,0);		//version uint8
						CBufferFilter.writeuint32(sendbuff,0);		//serialno uint32
						CBufferFilter.writeuint32(sendbuff,(uint)Protocol);		//servantname uint32
						CBufferFilter.writeuint32(sendbuff,0);		//checksum uint32
						if(isFinish)
						{
							CBufferFilter.writeuint16(sendbuff,0);		//flag uint16
						}else
						{
							CBufferFilter.writeuint16(sendbuff,1);		//flag uint16
						}
						CBufferFilter.writesize(sendbuff,len);		//size uint8
						SendLen=20;
					}
					byte[] value;
					allbuff.read(out value,len);
					sendbuff.write(value,len);
					lock(_socket)
					{
					// Each frame goes in whole under the socket's lock, so the thread's Send can't
					// run between its header and its body.
					_socket.writebuffer.write(sendbuff.Buffer,sendbuff.getSize());
					}
						SendLen += len;
					total -= len;
				}
			}
			
		}
		
		//lua call
		public void callLuaFunc(string strEventID,System.Object oParams)
		{
			// Events are dropped with a warning unless the thread is running; queued ones reach
			// Execute_eventDispatch in order on the thread's next cycle.
			if(!m_bRunflag)
			{
				DebugConsole.LogWarn("Thread not run", 3);
				return;
			}
			lock(m_lstLuaCall)
			{
				LuaCall tagLuaCall = new LuaCall();
				tagLuaCall.strEventID = strEventID;
				tagLuaCall.oParams = oParams;
				m_lstLuaCall.Add(tagLuaCall);
			}
		}

		/// <summary>
		/// Only closes the socket; the entry stays in m_lstSockets until CloseSocket or
		/// clearSocketConnect removes it, so this call fires no callback itself.
		/// </summary>
		public void closeSocketConnect(string strIP,int nPort)
		{
			lock(m_lstSockets)
			{
				for(int i=0;i<m_lstSockets.Count;i++)
				{
					_socket_struct _socketstruct = (_socket_struct)m_lstSockets[i];
					if(_socketstruct.port == nPort && _socketstruct.address == strIP){
						_socketstruct.socket.CloseAll();
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Starts a non-blocking connect and registers the socket; the thread reports success
		/// through the callback once the socket is writable and isConnected gives 2. The entry is
		/// added and true is returned even when the connect call fails at once; in that case the
		/// callback hears "fail" and is cleared, so a later close is not reported.
		/// </summary>
		public bool addSocketConnect(string strIP,int nPort,EVENT_ELEMENT callback = null,int timeout = 5)
		{
            _socket_struct _socketstruct = new _socket_struct();
            _socketstruct.socket = new CSocket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            _socketstruct.address = strIP;
            _socketstruct.port = nPort;
            _socketstruct.servertype = 1;
            _socketstruct.socket.Blocking = false;
            _socketstruct.callback = callback;
            if (!_socketstruct.socket.ConnectOnNonBlock(strIP, nPort, timeout))
            {
                DebugConsole.LogError("socket error:" + _socketstruct.socket.ErrMessage, 2, string.Empty, string.Empty);
                if (callback != null)
                {
                    callback(new ConnectState("fail", strIP, nPort, SOCKET_ERRORCODE.CONNECT_FAILED));
                    _socketstruct.callback = null;
                }
            }
            DebugConsole.Log("connect to " + strIP + ":" + nPort + " waiting", 1);
			lock(m_lstSockets)
			{
				m_lstSockets.Add(_socketstruct);
			}
			return true;
		}

		/// <summary>
		/// Closes and forgets every socket without calling their callbacks; the thread calls it
		/// when it stops, and so does release.
		/// </summary>
		public void clearSocketConnect()
		{
			lock(m_lstSockets)
			{
				for(int i=0;i<m_lstSockets.Count;i++)
				{
					_socket_struct _socketstruct = (_socket_struct)m_lstSockets[i];
                    _socketstruct.socket.CloseAll();
				}
                m_lstSockets.Clear();
			}
		}
		
		/// <summary>
		/// Needs start to have run, since it uses the queue and the thread. It waits for the thread
		/// with Join, so calling it on the network thread, such as from a connect callback, would
		/// never return. Afterwards getInstance builds a new instance.
		/// </summary>
		public void release()
		{
            lock (m_lstLuaCall)
            {
                m_lstLuaCall.Clear();
            }
            m_bRunflag = false;
            // The thread is aborted only if it is suspended; otherwise it ends on its own after at
            // most one 100 ms cycle once m_bRunflag is false, and is waited for before its Lua goes.
            if (m_Thread.ThreadState == System.Threading.ThreadState.Suspended)
            {
                m_Thread.Resume();
                m_Thread.Abort();
            }
            m_Thread.Join();
			clearSocketConnect();
            if (LuaNet != null)
            {
                LuaNet.release();
                LuaNet = null;
            }
			g_instance = null;
		}
		
	}
