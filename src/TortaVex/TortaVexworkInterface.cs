/*
 * Keeps the connections of one socket in a dictionary keyed by "address:port" text. Adding,
 * finding and removing connections all rebuild that same key. TCP connections are registered
 * through AddTcpConnection with their AsyncSocket. GetConnection can also hand out an unregistered
 * connection bound to this interface's socket. Messages go either to every registered connection
 * or to one looked up by address and port, and Close shuts every registered connection and empties
 * the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

using log4net;


namespace TortaVex
{
    /// <summary>
    /// Network interface class holding the connections of one socket.
    /// </summary>
    public class TortaVexworkInterface
    {
        private VellenoInterfaceType _appInterfaceType;

        private Dictionary<string, VellenoConnection> _connections = new Dictionary<string, VellenoConnection>();

        private Socket  _Socket;
        private byte[] _ReceiveBuffer;

        /// <summary>
        /// TunaBrokerInterface is true if this interface is used to connect to a 
        /// tuna broker.
        /// </summary>
        private bool _TunaBrokerInterface;

        public Dictionary<string, VellenoConnection> Connections
        {
            get { return _connections; }
            // Setting replaces the whole dictionary, so connections held only in the old one are
            // no longer sent to or closed by Close.
            set { _connections = value; }
        }

        #region Properties
        public Socket ConnSocket
        {
            get { return _Socket; }
        }

        public IPEndPoint LocalEndPoint
        {
            get { return (IPEndPoint)_Socket.LocalEndPoint; }
        }

        public byte[] ReceiveBuffer
        {
            get { return _ReceiveBuffer; }
        }

        public bool TunaBrokerInterface
        {
            get { return _TunaBrokerInterface; }
            set { _TunaBrokerInterface = value; }
        }
        #endregion

        public TortaVexworkInterface(Socket sock, int nextIntf, VellenoInterfaceType ifType)
        {
            //Create a receive buffer for this interface
            _ReceiveBuffer = new byte[(int)NetworkConstants.TEMP_BUFFER_SIZE];

            _appInterfaceType = ifType;
            _Socket = sock;
        }

        public VellenoConnection GetConnection(string ipAddress, int port)
        {
            // This will always return a connection object even if
            // the remote software is not running.
            VellenoConnection connectionR = null;
            string keyStr = ipAddress + ":" + port.ToString();
            // A registered connection is returned as is; otherwise the new one below is never
            // added to _connections, so later lookups, send-to-all and Close do not see it.
            connectionR = FindConnection(keyStr);
            if (connectionR == null)
            {
                // Make a temporary connection for sending data messages.
                connectionR = new VellenoConnection(ipAddress, port, null, _Socket, _appInterfaceType);
            }

            return connectionR;
        }

        public VellenoConnection ConnectionForAsyncSocket(AsyncSocket socket)
        {
            foreach (VellenoConnection connection in _connections.Values)
            {
                // Scans every registered connection, comparing with ==; the first match wins, and
                // null means the socket is not registered here.
                if (connection.TcpSocket == socket)
                {
                    return connection;
                }
            }
            return null;
        }

        public VellenoConnection FindConnection(string keyStr)
        {
            if (_connections.ContainsKey(keyStr))
            {
                return _connections[keyStr];
            }
            return null;
        }

        public VellenoConnection AddTcpConnection(String addressStr, int port, AsyncSocket socket)
        {
            // This is used by TCP socket interfaces

            VellenoConnection connectionR = null;

            // Find an existing connection or make a new one
            string endpointKey = addressStr + ":" + port.ToString();
            // When the key already exists, the existing connection is returned and the socket
            // passed in is not attached to it.
            connectionR = FindConnection(endpointKey);

            if (connectionR == null)
            {
                connectionR = new VellenoConnection(addressStr, port, socket, null, _appInterfaceType);
                _connections.Add(endpointKey, connectionR);
            }

            return connectionR;
        }

        public void RemoveConnection(string key)
        {
            _connections.Remove(key);
        }

        public void RemoveConnection(VellenoConnection conn)
        {
            // Removal only takes effect when this key matches the "address:port" text used when
            // adding; the connection is closed even if no entry was removed.
            string key = conn.IpEp.Key;
            RemoveConnection(key);
            conn.Close();
        }

        public void RemoveConnection(string address, int port)
        {
            string key = address + ":" + port.ToString();
            RemoveConnection(key);
        }

        public void RemoveConnection(IPEndPoint ipEp)
        {
            // The key uses the address's ToString form, so it matches only entries added with that
            // same address text.
            string key = ipEp.Address.ToString() + ":" + ipEp.Port.ToString();
            RemoveConnection(key);
        }

        //
        // Send data messages to one or all of the connections.
        //

        public void SendMessage(VellenoMessage msg)
        {
            // Send to everyone.
            foreach (VellenoConnection conn in _connections.Values)
            {
                // The dictionary must not change while this loop runs, since a Dictionary throws
                // when it is modified during enumeration.
                conn.SendMessage(msg);
            }
        }

        public void SendMessage(VellenoMessage msg, string ipAddress, int port, bool createConnection)
        {
            VellenoConnection connection = null;
            // With createConnection true, the message always reaches a connection, a temporary one
            // if the peer is unknown; with false, unknown peers are skipped without error.
            if (createConnection)
            {
                connection = GetConnection(ipAddress, port);
            }
            else
            {
                string key = ipAddress + ":" + port.ToString();
                connection = FindConnection(key);
            }

            if (connection != null)
            {
                connection.SendMessage(msg);
            }
        }

        public void Close()
        {
            // close all tcp connections.
            foreach (VellenoConnection conn in _connections.Values)
            {
                conn.Close();
            }

            // Leaves the interface empty; connections handed out by GetConnection were never
            // registered, so they are not closed here.
            _connections.Clear();
        }
    }
}
