/// <summary>
/// One packet: the header fields and its body. waitingBuffer is set while CProtocolAnalysis has
/// read a header and waits for the rest of the body.
/// </summary>
public class CDataPackage
{
    public uint magic;
    public uint version;
    public uint serialno;
    public uint servantname;
    public uint checksum;
    public uint flag;
    public uint size;
    public CBytesBuffer buffer = new CBytesBuffer();
    public bool waitingBuffer;

    /// <summary>
    /// Copies the body (size bytes from the front of source) into a new buffer, so a package handed
    /// to another thread keeps its own bytes.
    /// </summary>
    public void createDataBuffer(CBytesBuffer source)
    {
        buffer = new CBytesBuffer();
        buffer.write(source.Buffer, (int)size);
    }
}
