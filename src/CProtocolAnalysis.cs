using UnityEngine;
/// <summary>
/// Parser that reads a header once all of it has arrived and no body is pending, or waits with
/// waitingBuffer until size bytes have arrived; bytes after a packet are parsed in turn.
/// </summary>
public class CProtocolAnalysis
{
	static CProtocolAnalysis _instance=null;
	
	const uint MAGIC_NUM = 3221701446;
	
	public CProtocolAnalysis()
	{

	}
	
	public static CProtocolAnalysis getInstance()
	{
		if(_instance == null){
			_instance = new CProtocolAnalysis();
		}
		return _instance;
	}
	
	protected static bool executeProtocol(CDataPackage dPackage)
	{
		if(null == dPackage){
			return false;
		}
		// Subtracting 0x80000000 expects the high bit of servantname to be set.
		Debug.Log("C# servantname:"+(dPackage.servantname-0x80000000));
		CLuaNet.getInstance().callFunction("HandleDataBuffer",new object[]{(dPackage.servantname-0x80000000),dPackage.buffer});
		return true;
	}
	public static void parseBuffer(CBytesBuffer buffer,CDataPackage dPackage)
	{
		if(!dPackage.waitingBuffer){
			// The header is 20 bytes, 22 when its size byte (the 20th) is 255; a part of it waits.
			if(buffer.getSize() < 20 || (buffer.getSize() < 22 && buffer.Buffer[19] == 255)){
				return;
			}
			dPackage.magic = CBufferFilter.readuint32(buffer);
			if(dPackage.magic != MAGIC_NUM){
				buffer.popBytes(buffer.Length);
				Debug.Log("discard package");
				return;
			}
			
			dPackage.version = CBufferFilter.readuint8(buffer);
			dPackage.serialno = CBufferFilter.readuint32(buffer);
			dPackage.servantname = CBufferFilter.readuint32(buffer);
			dPackage.checksum = CBufferFilter.readuint32(buffer);
			dPackage.flag = CBufferFilter.readuint16(buffer);
			dPackage.size = (uint)CBufferFilter.readsize(buffer);
			// The header fields stay in dPackage, and the next call only checks whether the body
			// is complete.
			if(dPackage.size > buffer.getSize()){
				Debug.Log("wait for package");
				dPackage.waitingBuffer = true;
				return ;
			}
			dPackage.createDataBuffer(buffer);
			// Only this packet's body is taken; the bytes after it are the next packet.
			buffer.popBytes((int)dPackage.size);
			dPackage.waitingBuffer = false;
			Debug.Log("I Get a datapackage");
			executeProtocol(dPackage);
			parseBuffer(buffer, dPackage);
		}
		else if(buffer.getSize() >= dPackage.size)
		{
			dPackage.createDataBuffer(buffer);
			buffer.popBytes((int)dPackage.size);
			dPackage.waitingBuffer = false;
		
			Debug.Log("I Get a datapackage");
			executeProtocol(dPackage);
			parseBuffer(buffer, dPackage);
			return ;
		}
	}
}
