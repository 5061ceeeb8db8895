// Lists this machine's network adapters, then sends one message from a PCClient interface to a
// PCService interface over UDP on 127.0.0.1 and prints what arrives.
// Usage: TortaVexExample.exe [text] [sender]
using System;
using System.Net;
using System.Net.Sockets;
using TortaVex;

class Program
{
    static void Main(string[] args)
    {
        // Sets up log4net's basic console logging for the library's log output.
        log4net.Config.BasicConfigurator.Configure();

        foreach (string adapter in AdapterInfo.GetAdaptersAddressList())
            Console.WriteLine("Adapter: " + adapter);

        TortaVexworkInterface client = new TortaVexworkInterface(UdpSocket(), 0, VellenoInterfaceType.PCClient);
        TortaVexworkInterface service = new TortaVexworkInterface(UdpSocket(), 0, VellenoInterfaceType.PCService);

        string text = args.Length > 0 ? args[0] : "Hello from the client";
        string sender = args.Length > 1 ? args[1] : "HomePC";
        VellenoMessage msg = new VellenoMessage(MessageType.ServerInfo, 1, 0, 0, sender, text, null);
        // Sends to the port the service's socket was bound to.
        client.GetConnection("127.0.0.1", service.LocalEndPoint.Port).SendMessage(msg);

        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
        // Blocks until a datagram arrives or the 5000 ms receive timeout throws a SocketException;
        // from receives the client's endpoint.
        int length = service.ConnSocket.ReceiveFrom(service.ReceiveBuffer, ref from);
        // Copies only the bytes received, since the buffer may be longer.
        byte[] packet = new byte[length];
        Array.Copy(service.ReceiveBuffer, packet, length);

        IPEndPoint peer = (IPEndPoint)from;
        VellenoConnection conn = service.GetConnection(peer.Address.ToString(), peer.Port);
        // The handler is attached before the packet is queued and processed, so the message is
        // reported.
        conn.HighLevelMessage += (m, c) =>
            Console.WriteLine("Received {0} from {1} at {2}: {3}", m.Type, m.FromComputer, c.IpEp.Key, m.TextData);
        conn.AddIncomingPacket(new Data(packet));
        conn.ProcessMessages(new TortaVexManager());

        client.ConnSocket.Close();
        service.ConnSocket.Close();
    }

    static Socket UdpSocket()
    {
        Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        // Port 0 lets the system choose a free loopback port.
        sock.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        sock.ReceiveTimeout = 5000;
        return sock;
    }
}
