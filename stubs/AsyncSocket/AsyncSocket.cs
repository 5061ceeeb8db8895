/*
 * Stand-in for the asynchronous socket class of the library that TortaVex uses: it wraps a
 * connected TCP socket and writes to it.
 */
using System.Net.Sockets;

public class AsyncSocket
{
    private Socket _socket;

    public AsyncSocket(Socket connectedSocket)
    {
        _socket = connectedSocket;
    }

    /// <param name="timeout">milliseconds; -1: no timeout</param>
    /// <param name="tag">the caller's mark for this write</param>
    public void Write(byte[] data, int timeout, long tag)
    {
        _socket.SendTimeout = timeout < 0 ? 0 : timeout;
        _socket.Send(data);
    }

    public void Close()
    {
        _socket.Close();
    }
}
