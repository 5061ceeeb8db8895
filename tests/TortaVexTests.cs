/*
 * Checks TortaVex messaging, the connection registry, port mapping events, the debug log and the
 * adapter list. A message is sent over a real loopback UDP or TCP socket. The received bytes are
 * then fed to a VellenoConnection with AddIncomingPacket, and ProcessMessages raises
 * HighLevelMessage with the rebuilt message, which is compared field by field with the one sent.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using TortaVex;
using Xunit;

public class TortaVexTests
{
    /// <summary>
    /// The text holds a '|' and a non-ASCII character, and binary bytes and a user int are set, so
    /// one round trip covers all these fields.
    /// </summary>
    static VellenoMessage NewMessage()
    {
        VellenoMessage msg = new VellenoMessage(MessageType.ServerInfo, 11, 22);
        msg.TextData = "a|b Café";
        msg.BinaryData = new Data(new byte[] { 1, 2, 3 });
        msg.UserInt = 7;
        return msg;
    }

    static void AssertArrived(VellenoMessage sent, VellenoMessage got)
    {
        Assert.NotNull(got);
        Assert.Equal(sent.Type, got.Type);
        Assert.Equal(sent.FromComputer, got.FromComputer);
        Assert.Equal(sent.TextData, got.TextData);
        Assert.Equal(sent.BinaryData.ByteArray, got.BinaryData.ByteArray);
        Assert.Equal(sent.UserInt, got.UserInt);
        Assert.Equal(sent.FromHashId, got.FromHashId);
        Assert.Equal(sent.ToHashId, got.ToHashId);
    }

    /// <summary>Hands a packet to the connection and returns what HighLevelMessage raises.</summary>
    static VellenoMessage Process(VellenoConnection conn, byte[] packet)
    {
        // The handler is attached before processing so it sees the message. Each call adds another
        // handler to that connection. If nothing is raised, the method returns null.
        VellenoMessage received = null;
        conn.HighLevelMessage += (m, c) => received = m;
        conn.AddIncomingPacket(new Data(packet));
        conn.ProcessMessages(new TortaVexManager());
        return received;
    }

    static Socket UdpSocket()
    {
        // Binding to port 0 lets the system pick a free loopback port. The 5000 ms timeout makes
        // ReceiveFrom throw instead of blocking forever.
        Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        sock.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        sock.ReceiveTimeout = 5000;
        return sock;
    }

    static VellenoMessage SendOverUdp(VellenoInterfaceType from, VellenoInterfaceType to, VellenoMessage msg)
    {
        // Each side gets its own socket. The receiver looks up its connection by the sender's
        // actual address and port, and the finally block closes both sockets even when an
        // assertion or timeout throws.
        TortaVexworkInterface sender = new TortaVexworkInterface(UdpSocket(), 0, from);
        TortaVexworkInterface receiver = new TortaVexworkInterface(UdpSocket(), 0, to);
        try
        {
            sender.GetConnection("127.0.0.1", receiver.LocalEndPoint.Port).SendMessage(msg);
            EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            // The shared receive buffer can be larger than the datagram, so only the first n bytes
            // are passed on.
            int n = receiver.ConnSocket.ReceiveFrom(receiver.ReceiveBuffer, ref remote);
            IPEndPoint peer = (IPEndPoint)remote;
            return Process(receiver.GetConnection(peer.Address.ToString(), peer.Port),
                receiver.ReceiveBuffer.Take(n).ToArray());
        }
        finally
        {
            sender.ConnSocket.Close();
            receiver.ConnSocket.Close();
        }
    }

    [Fact]
    public void MessageArrivesOverUdpFromAnotherInterfaceTypeOnly()
    {
        VellenoMessage msg = NewMessage();
        AssertArrived(msg, SendOverUdp(VellenoInterfaceType.PCClient, VellenoInterfaceType.PCService, msg));
        // With both ends PCService, no HighLevelMessage is expected, so the message only gets
        // through between different interface types.
        Assert.Null(SendOverUdp(VellenoInterfaceType.PCService, VellenoInterfaceType.PCService, NewMessage()));
    }

    [Fact]
    public void MessageSentToAllOverTcpRebuildsAtTheOtherEnd()
    {
        // Port 0 gives a free port. Connecting and then accepting gives a connected client and
        // server socket pair on loopback.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        client.Connect(IPAddress.Loopback, port);
        Socket server = listener.AcceptSocket();
        server.ReceiveTimeout = 5000;

        // No UDP socket is needed here; the only connection is the TCP one registered next, so
        // SendMessage reaches just that one.
        TortaVexworkInterface iface = new TortaVexworkInterface(null, 0, VellenoInterfaceType.PCClient);
        iface.AddTcpConnection("127.0.0.1", port, new AsyncSocket(client));
        VellenoMessage msg = NewMessage();
        iface.SendMessage(msg);

        MemoryStream bytes = new MemoryStream();
        byte[] buffer = new byte[4096];
        // The fragment header is eight ints; the sixth is the length of the data after it.
        while (bytes.Length < 32 || bytes.Length < 32 + IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bytes.ToArray(), 20)))
        {
            // Reads until the 32-byte header and the data length it gives have both arrived. For
            // example, if the sixth int reads 100, reading stops at 132 bytes or more.
            bytes.Write(buffer, 0, server.Receive(buffer));
        }
        iface.Close();
        server.Close();
        listener.Stop();

        // A fresh PCService interface takes in the whole byte stream as one packet, because the
        // sender was a PCClient.
        TortaVexworkInterface receiver = new TortaVexworkInterface(null, 0, VellenoInterfaceType.PCService);
        AssertArrived(msg, Process(receiver.GetConnection("127.0.0.1", port), bytes.ToArray()));
    }

    [Fact]
    public void RegistryAddsFindsAndRemovesConnections()
    {
        // GetConnection is expected to return a connection without registering it, so Connections
        // stays empty.
        TortaVexworkInterface iface = new TortaVexworkInterface(null, 0, VellenoInterfaceType.PCService);
        Assert.NotNull(iface.GetConnection("127.0.0.1", 5000));
        Assert.Empty(iface.Connections);

        Func<int, VellenoConnection> add = port => iface.AddTcpConnection("127.0.0.1", port,
            new AsyncSocket(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)));
        VellenoConnection conn = add(5000);
        Assert.Same(conn, add(5000));
        Assert.Single(iface.Connections);
        Assert.Same(conn, iface.FindConnection("127.0.0.1:5000"));
        Assert.Same(conn, iface.GetConnection("127.0.0.1", 5000));
        Assert.Same(conn, iface.ConnectionForAsyncSocket(conn.TcpSocket));

        // Removal works by key, by connection, by host and port, and by IPEndPoint, and each form
        // leaves the registry empty.
        iface.RemoveConnection("127.0.0.1:5000");
        Assert.Empty(iface.Connections);
        iface.RemoveConnection(add(5001));
        Assert.Empty(iface.Connections);
        add(5002);
        iface.RemoveConnection("127.0.0.1", 5002);
        Assert.Empty(iface.Connections);
        add(5003);
        iface.RemoveConnection(new IPEndPoint(IPAddress.Loopback, 5003));
        Assert.Empty(iface.Connections);

        add(5004);
        add(5005);
        // Close is expected to drop all remaining connections.
        iface.Close();
        Assert.Empty(iface.Connections);
    }

    [Fact]
    public void PortMappingReportsEachRealStatusChange()
    {
        PortMapping mapping = new PortMapping(5000, 6000, PortMappingTransportProtocol.UDP);
        int changes = 0;
        Action<PortMapping> heard = m => { if (m == mapping) changes++; };
        // PortMapper is one shared instance, so the handler counts only this mapping and is
        // removed in finally, keeping other subscribers unaffected.
        PortMapper.SharedInstance.DidChangeMappingStatus += heard;
        try
        {
            mapping.SetExternalPort(6000);
            mapping.SetMappingStatus(PortMappingStatus.Mapped);
            // Setting the same status a second time is not a change, so the count stays at 1.
            mapping.SetMappingStatus(PortMappingStatus.Mapped);
            Assert.Equal(1, changes);
            Assert.Equal(6000, mapping.ExternalPort);

            // Going to Unmapped counts as a change and resets the external port to 0.
            mapping.SetMappingStatus(PortMappingStatus.Unmapped);
            Assert.Equal(2, changes);
            Assert.Equal(0, mapping.ExternalPort);
        }
        finally
        {
            PortMapper.SharedInstance.DidChangeMappingStatus -= heard;
        }
    }

    [Fact]
    public void DebugLogReachesDebugListeners()
    {
        StringWriter text = new StringWriter();
        TextWriterTraceListener listener = new TextWriterTraceListener(text);
        Debug.Listeners.Add(listener);
        try
        {
            // The false condition writes nothing. WriteLine is expected to write one line: a
            // timestamp with milliseconds after a third colon, then ":  " and the formatted text.
            DebugLog.WriteIf(false, "hidden {0}", 1);
            DebugLog.WriteLine("shown {0}", 2);
            listener.Flush();
        }
        finally
        {
            Debug.Listeners.Remove(listener);
        }
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d:\d{3}:  shown 2\r?\n$", text.ToString());
    }

    [Fact]
    public void AdapterListNamesEachIpv4InterfaceButLoopback()
    {
        // Each expected entry is an IPv4 address, ";", the interface's IPv4 index, ";", and the
        // physical address as six colon-joined hex bytes. A shorter or empty address is padded
        // with zero bytes, so one with no bytes gives 00:00:00:00:00:00.
        ArrayList list = AdapterInfo.GetAdaptersAddressList();

        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                continue;
            byte[] mac = ni.GetPhysicalAddress().GetAddressBytes().Concat(new byte[6]).Take(6).ToArray();
            string suffix = ";" + ni.GetIPProperties().GetIPv4Properties().Index + ";"
                + string.Join(":", mac.Select(b => b.ToString("X2")));
            foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
            {
                if (ua.Address.AddressFamily == AddressFamily.InterNetwork)
                    Assert.Contains(ua.Address + suffix, list.Cast<string>());
            }
        }
        // Loopback interfaces are skipped above, and no entry may start with the loopback address.
        Assert.DoesNotContain(list.Cast<string>(), s => s.StartsWith("127.0.0.1;"));
    }
}
