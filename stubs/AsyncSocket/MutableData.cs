/*
 * Stand-in for the growable byte-buffer class of the asynchronous socket library that TortaVex
 * uses.
 */
public class MutableData : Data
{
    public MutableData()
        : base(new byte[0])
    {
    }

    public void SetLength(int length)
    {
        System.Array.Resize(ref _bytes, length);
    }
}
