/// <summary>
/// FIFO byte buffer: write appends, read and popBytes take from the front. An array, once made, is
/// never changed, so a copy shares the unread bytes and keeps its own read position.
/// </summary>
public class CBytesBuffer
{
    private byte[] m_data = new byte[0];
    private int m_pos;

    public CBytesBuffer()
    {
    }

    public CBytesBuffer(CBytesBuffer other)
    {
        m_data = other.m_data;
        m_pos = other.m_pos;
    }

    /// <summary>
    /// The unread bytes, the first at index 0.
    /// </summary>
    public byte[] Buffer
    {
        get
        {
            if (m_pos > 0)
            {
                m_data = unread(0);
                m_pos = 0;
            }
            return m_data;
        }
    }

    public int Length
    {
        get { return m_data.Length - m_pos; }
    }

    public int getSize()
    {
        return Length;
    }

    public void write(byte[] data, int len)
    {
        byte[] buf = unread(len);
        System.Array.Copy(data, 0, buf, Length, len);
        m_data = buf;
        m_pos = 0;
    }

    public void read(out byte[] data, int len)
    {
        data = new byte[len];
        System.Array.Copy(m_data, m_pos, data, 0, len);
        m_pos += len;
    }

    public void popBytes(int len)
    {
        m_pos += len;
    }

    public void clear()
    {
        m_data = new byte[0];
        m_pos = 0;
    }

    private byte[] unread(int extra)
    {
        byte[] buf = new byte[Length + extra];
        System.Array.Copy(m_data, m_pos, buf, 0, Length);
        return buf;
    }
}
