/// <summary>
/// Reads and writes the packet fields of a CBytesBuffer in network byte order (big-endian).
/// Reading consumes the bytes. A size is one byte, or 255 followed by a uint16.
/// </summary>
public class CBufferFilter
{
    public static byte readuint8(CBytesBuffer buffer)
    {
        return (byte)read(buffer, 1);
    }

    public static ushort readuint16(CBytesBuffer buffer)
    {
        return (ushort)read(buffer, 2);
    }

    public static uint readuint32(CBytesBuffer buffer)
    {
        return read(buffer, 4);
    }

    public static int readsize(CBytesBuffer buffer)
    {
        int size = readuint8(buffer);
        return (size == 255) ? readuint16(buffer) : size;
    }

    public static void writeuint8(CBytesBuffer buffer, byte value)
    {
        write(buffer, value, 1);
    }

    public static void writeuint16(CBytesBuffer buffer, ushort value)
    {
        write(buffer, value, 2);
    }

    public static void writeuint32(CBytesBuffer buffer, uint value)
    {
        write(buffer, value, 4);
    }

    /// <summary>
    /// Sizes of 255 or more take three bytes: 255 and the uint16.
    /// </summary>
    public static void writesize(CBytesBuffer buffer, int size)
    {
        if (size < 255)
        {
            writeuint8(buffer, (byte)size);
        }
        else
        {
            writeuint8(buffer, 255);
            writeuint16(buffer, (ushort)size);
        }
    }

    private static uint read(CBytesBuffer buffer, int len)
    {
        byte[] data;
        buffer.read(out data, len);
        uint value = 0;
        for (int i = 0; i < len; i++)
        {
            value = (value << 8) | data[i];
        }
        return value;
    }

    private static void write(CBytesBuffer buffer, uint value, int len)
    {
        byte[] data = new byte[len];
        for (int i = len - 1; i >= 0; i--, value >>= 8)
        {
            data[i] = (byte)value;
        }
        buffer.write(data, len);
    }
}
