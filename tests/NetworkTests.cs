/*
 * Runs the networking layer against a real TCP peer: either a Python server process shared by the
 * whole class, or a TcpListener the test reads byte by byte. Each test boots scene 1 with settings
 * aimed at the peer and waits for the net Lua's CONNECT_STATE to reach the main Lua. It then
 * drives sends and receives through CMessageTranslator or CNetworkMonitor and checks the main
 * Lua's log and the server's output. release must come last, stopping the network thread before
 * the Lua states go. The final test drives CProtocolAnalysis and CLuaNet directly, with no socket.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The game server stand-in (stubs/GameServer/server.py) on a free port of 127.0.0.1 for the class.</summary>
public class GameServer : IDisposable
{
	public readonly int Port = Engine.freePort();
	readonly Process m_proc;
	readonly StringBuilder m_out = new StringBuilder();

	public GameServer()
	{
		// The -u flag keeps Python's output unbuffered, so each line reaches the reader as soon as
		// it is printed.
		m_proc = Process.Start(new ProcessStartInfo("python3", "-u " + Path.Combine(Engine.Repo, "stubs/GameServer/server.py") + " " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
		// Output arrives on a reader thread, so both the appends and the log reads lock m_out.
		m_proc.OutputDataReceived += (s, e) => { lock (m_out) m_out.AppendLine(e.Data); };
		m_proc.BeginOutputReadLine();
		// Waits at most 5000 ms for the ready line.
		SpinWait.SpinUntil(() => log.Contains("game server on"), 5000);
	}

	public string log { get { lock (m_out) return m_out.ToString(); } }

	public void Dispose() { m_proc.Kill(); }
}

/// <summary>
/// IClassFixture builds one GameServer for all tests in this class and disposes of it, killing the
/// process, after the last one.
/// </summary>
public class NetworkTests : IClassFixture<GameServer>
{
	readonly GameServer m_server;
	const string MAIN = "main Lua Execute_eventDispatch ";

	public NetworkTests(GameServer server) { m_server = server; }

	/// <summary>Boots scene 1 (CMainwork starts CNetworkMonitor with the net Lua) with the selected settings section
	/// pointed at ip:port, and waits for the net Lua's connect callback to reach the main Lua.</summary>
	static void boot(string ip, int port, int heartbeatRate = 5000)
	{
		Engine.reset();
		Engine.settings();
		GlobalPath.Settings.setString(GlobalPath.Network_Selection, "SERVER_IP", ip);
		GlobalPath.Settings.setString(GlobalPath.Network_Selection, "SERVER_PORT", port.ToString());
		GlobalPath.Settings.setString("connect_setttings", "HEART_BEAT_SEND_RATE", heartbeatRate.ToString());
		PlayerLoop.loadScene(1);
		// Success and failure alike end the wait.
		Assert.True(Engine.runUntil(() => Engine.log.Contains(MAIN + "CONNECT_STATE "), 1000));
	}

	/// <summary>Lets the network thread leave its loop before CMainwork releases the monitor and the Lua states.</summary>
	static void release()
	{
		CNetworkMonitor.getInstance().stop();
		Thread.Sleep(300);
		CMainwork.getInstance().release();
	}

	static int count(string text, string part)
	{
		// Each removed occurrence shortens the text by part.Length, so two 5-character matches
		// drop 10 characters, and 10 / 5 = 2.
		return (text.Length - text.Replace(part, "").Length) / part.Length;
	}

	static void wait(int ms)
	{
		var clock = Stopwatch.StartNew();
		// Frames keep running while the wall clock passes, so callbacks from the network thread
		// are still delivered. The limit of 100000 only bounds the loop.
		Engine.runUntil(() => clock.ElapsedMilliseconds >= ms, 100000);
	}

	[Fact]
	public void NetLuaConnectsAndCloseEndsWithOneCloseCallback()
	{
		boot("127.0.0.1", m_server.Port);
		Assert.Contains(MAIN + "CONNECT_STATE success", Engine.log);
		CNetworkMonitor.getInstance().closeSocketConnect("127.0.0.1", m_server.Port);
		Assert.True(Engine.runUntil(() => Engine.log.Contains(MAIN + "CONNECT_STATE Connection Closed")));
		wait(500);
		// Exactly two lines, success and Connection Closed, even after 500 ms more.
		Assert.Equal(2, count(Engine.log, MAIN + "CONNECT_STATE "));
		release();
	}

	[Fact]
	public void ConnectToAClosedPortOrAnUnresolvableHostFailsOnce()
	{
		// Nothing listens on a fresh free port, so the boot connect fails.
		boot("127.0.0.1", Engine.freePort());
		int fails = 0;
		// A 64-letter label is no valid DNS name: the resolver refuses it without asking any name server.
		CNetworkMonitor.getInstance().addSocketConnect(new string('a', 64) + ".invalid", 80, e => Interlocked.Increment(ref fails));
		wait(500);
		// Only the boot connect reports CONNECT_STATE. The invalid host reports only through its
		// own callback, which is counted with Interlocked.
		Assert.Equal(1, count(Engine.log, MAIN + "CONNECT_STATE "));
		Assert.Contains(MAIN + "CONNECT_STATE Connect Failed", Engine.log);
		Assert.Equal(1, fails);
		// Both failed sockets have left the monitor through the thread loop's error path.
		var sockets = (System.Collections.ArrayList)typeof(CNetworkMonitor).GetField("m_lstSockets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CNetworkMonitor.getInstance());
		Assert.Empty(sockets);
		release();
	}

	[Fact]
	public void A70000ByteEventCrossesInTwoFramesAndItsAnswerReachesMainLua()
	{
		boot("127.0.0.1", m_server.Port);
		string body = "BIG;" + new string('x', 70000);
		CMessageTranslator.getInstance().passToNet("BIG", new string('x', 70000));
		Assert.True(Engine.runUntil(() => Engine.log.Contains(MAIN + "NET_PROTOCOL_1 " + body + Environment.NewLine), 10000));
		// Servant 1 with 70004 bytes: "BIG;" is 4 bytes plus 70000, more than 65535, the largest
		// value a uint16 holds.
		Assert.Contains("got 1 70004", m_server.log);
		release();
	}

	[Fact]
	public void NativeMessageReachesNetLuaAsCommandWithParameters()
	{
		boot("127.0.0.1", m_server.Port);
		// The first field is the command and the rest are its parameters. The answer comes back to
		// the main Lua as NET_PROTOCOL_1.
		CMainwork.getInstance().Activity_Msg_Receiver("CMD;a;b");
		Assert.True(Engine.runUntil(() => Engine.log.Contains(MAIN + "NET_PROTOCOL_1 CMD;a;b" + Environment.NewLine)));
		release();
	}

	[Fact]
	public void HeartbeatGoesOutAfterTheRateWithoutWrites()
	{
		boot("127.0.0.1", m_server.Port, 400);
		Assert.True(Engine.runUntil(() => CNetworkMonitor.heartbeat_rate == 400));
		int from = m_server.log.Length;
		var clock = Stopwatch.StartNew();
		// PING with null parameters goes out as 4 bytes on servant 1. beat finds the first 9-byte
		// servant 0 packet logged after it, or returns -1, and that packet must arrive between 400
		// ms and 2 s after the write.
		CMessageTranslator.getInstance().passToNet("PING", null);
		Func<int> beat = () => { string s = m_server.log.Substring(from); int p = s.IndexOf("got 1 4\n"); return p < 0 ? -1 : s.IndexOf("got 0 9\n", p); };
		Assert.True(Engine.runUntil(() => beat() >= 0, 100000));
		Assert.InRange(clock.ElapsedMilliseconds, 400, 2000);
		release();
	}

	static byte[] packet(uint magic, uint servant, string body, int flag = 0)
	{
		// The fixed fields take 19 bytes, then writesize and the ASCII body follow, in the same
		// layout the client writes in the framing test.
		var b = new CBytesBuffer();
		CBufferFilter.writeuint32(b, magic);
		CBufferFilter.writeuint8(b, 0);
		CBufferFilter.writeuint32(b, 0);
		CBufferFilter.writeuint32(b, servant);
		CBufferFilter.writeuint32(b, 0);
		CBufferFilter.writeuint16(b, (ushort)flag);
		CBufferFilter.writesize(b, body.Length);
		b.write(Encoding.ASCII.GetBytes(body), body.Length);
		return b.Buffer;
	}

	[Fact]
	public void FramingUsesThe22ByteHeaderAndDiscardsABadMagic()
	{
		// Port 0 lets the system pick a free port, and the test then acts as the server itself.
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		boot("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
		Socket peer = server.AcceptSocket();
		peer.ReceiveTimeout = 5000;
		CMessageTranslator.getInstance().passToNet("LONG", new string('y', 300));
		// magic, version, serialno, servant 1, checksum, flag 0, then 255 and the uint16 size 305 (a heartbeat may come first)
		Encoding wire = Encoding.GetEncoding(28591);
		// The header totals 22 bytes, and 305 is the 5 bytes of "LONG;" plus 300.
		string want = wire.GetString(new byte[] { 0xC0, 7, 0x43, 0x46, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 255, 1, 49 }) + "LONG;" + new string('y', 300);
		// Reads are appended until the expected packet appears, whatever came before it.
		string got = "";
		var buf = new byte[4096];
		while (!got.Contains(want)) got += wire.GetString(buf, 0, peer.Receive(buf));

		// The bad-magic packet is discarded. The good packet then arrives in two pieces 300 ms
		// apart, the first 10 bytes cutting its header short, and must still reach the main Lua
		// whole as NET_PROTOCOL_5.
		peer.Send(packet(0x12345678, 0x80000005, "BAD"));
		wait(300);
		byte[] good = packet(0xC0074346, 0x80000005, new string('z', 300));
		peer.Send(good, 10, SocketFlags.None);
		wait(300);
		peer.Send(good, 10, good.Length - 10, SocketFlags.None);
		Assert.True(Engine.runUntil(() => Engine.log.Contains(MAIN + "NET_PROTOCOL_5 " + new string('z', 300))));
		Assert.DoesNotContain("NET_PROTOCOL_5 BAD", Engine.log);
		peer.Close();
		server.Stop();
		release();
	}

	[Fact]
	public void LegacyLuaNetHandsFramedPacketsToHandleDataBuffer()
	{
		Engine.reset();
		CLuaNet net = CLuaNet.getInstance();
		net.clearLuaFunctionBuffer();
		// Building the Lua runs its Init, and HandleDataBuffer logs each packet's servant id and
		// body.
		net.buildLua("local Debug = luanet.import_type('UnityEngine.Debug') local Encoding = luanet.import_type('System.Text.Encoding')\n" +
			"function Init() Debug.Log('legacy Init') end\n" +
			"function HandleDataBuffer(id, buf) Debug.Log('HandleDataBuffer ' .. tostring(id) .. ' ' .. Encoding.UTF8:GetString(buf.Buffer, 0, buf.Length)) end");
		Assert.Contains("legacy Init", Engine.log);

		// parseBuffer: a bad magic is dropped; a body that is not all there waits for the rest.
		var data = new CBytesBuffer();
		var package = new CDataPackage();
		byte[] bad = packet(0x12345678, 0x80000003, "BAD");
		data.write(bad, bad.Length);
		CProtocolAnalysis.parseBuffer(data, package);
		byte[] bytes = packet(0xC0074346, 0x80000007, "abc");
		data.write(bytes, bytes.Length - 1);
		CProtocolAnalysis.parseBuffer(data, package);
		Assert.True(package.waitingBuffer);
		// Its last byte, two more packets and 10 bytes of a fourth's header come in one read.
		data.write(new byte[] { bytes[bytes.Length - 1] }, 1);
		foreach (byte[] p in new[] { packet(0xC0074346, 0x8000000A, "one"), packet(0xC0074346, 0x8000000B, "two") }) data.write(p, p.Length);
		byte[] last = packet(0xC0074346, 0x8000000C, "abc");
		data.write(last, 10);
		// One parse hands out every whole packet in the buffer and keeps the 10-byte tail for the
		// next read. Servants 7, 10 and 11 come out now, and 12 once the rest arrives.
		CProtocolAnalysis.parseBuffer(data, package);
		Assert.Contains("HandleDataBuffer 7 abc", Engine.log);
		Assert.Contains("HandleDataBuffer 10 one", Engine.log);
		Assert.Contains("HandleDataBuffer 11 two", Engine.log);
		data.write(last.Skip(10).ToArray(), last.Length - 10);
		CProtocolAnalysis.parseBuffer(data, package);
		Assert.Contains("HandleDataBuffer 12 abc", Engine.log);
		// No id 3 appears, so the bad packet never reached Lua.
		Assert.DoesNotContain("HandleDataBuffer 3", Engine.log);

		// sendMessage: the worker thread of start() handles it; after stop, onUpdate does on this thread.
		net.start();
		package.servantname = 0x80000008;
		// The package still holds the last parsed body, abc, so only its servant changes between
		// sends.
		net.sendMessage(package);
		Assert.True(Engine.runUntil(() => Engine.log.Contains("HandleDataBuffer 8 abc")));
		Thread.Sleep(50);
		net.stop();
		Thread.Sleep(50);
		package.servantname = 0x80000009;
		net.sendMessage(package);
		// With the worker stopped, onUpdate handles the message on the test thread.
		net.onUpdate();
		Assert.Contains("HandleDataBuffer 9 abc", Engine.log);
		net.release();
	}
}
