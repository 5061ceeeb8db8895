/*
 * Stand-in for the byte-buffer class of the asynchronous socket library that TortaVex uses: an
 * immutable block of bytes.
 */
public class Data
{
    protected byte[] _bytes;

    public Data(byte[] bytes)
        : this(bytes, false)
    {
    }

    /// <param name="copy">true: keep a copy of the array, not the array itself</param>
    public Data(byte[] bytes, bool copy)
    {
        _bytes = copy ? (byte[])bytes.Clone() : bytes;
    }

    public byte[] ByteArray
    {
        get { return _bytes; }
    }

    public int Length
    {
        get { return _bytes.Length; }
    }
}
