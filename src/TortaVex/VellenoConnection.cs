/*
 * Wraps one remote peer, reached over a TCP socket, a UDP socket or both, and turns its incoming
 * packets into high-level messages. Callers queue raw packets with AddIncomingPacket and later
 * call ProcessMessages. That call parses each header, reassembles fragments per message id, raises
 * HighLevelMessage when a message completes, and then empties the queue. SendMessage numbers
 * outgoing messages and writes them to whichever sockets exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using log4net;

namespace TortaVex
{
	public class VellenoConnection
	{
		private AsyncSocket _TcpSocket = null;
        private Socket _UdpSocket = null;
		private IpEndpoint _IpEp;
		private string _IpAddress;
		private int _interfaceType;
		private int _appInterfaceType;
		private int _nextOutgoingSequence;
		private string _computerName;
		private string _vellenoServerKey;
		private DateTime _createDate;
		private DateTime _lastIncomingTime;
        private readonly IPEndPoint _EndPoint;
        private int _BytesSent = 0;

        internal static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
		public event ProcessHighLevelMessageHandler HighLevelMessage;

		/// <summary>
		/// Holds partially received messages keyed by message id; an entry is removed once its
		/// message is delivered.
		/// </summary>
		private Dictionary<int, FragmentedMessage> _incomingMessages = new Dictionary<int, FragmentedMessage>();
		private Dictionary<int, FragmentedMessage> _outgoingMessages = new Dictionary<int, FragmentedMessage>();

		private List<Data> _incomingPackets = new List<Data>();
		private List<Data> _outgoingPackets = new List<Data>();
        private MutableData _tcpInputData = new MutableData();

		public string VellenoServerKey
		{
			get { return _vellenoServerKey; }
			set { _vellenoServerKey = value; }
		}
		public DateTime CreateDate
		{
			get { return _createDate; }
			set { _createDate = value; }
		}
		public DateTime LastIncomingTime
		{
			get { return _lastIncomingTime; }
			set { _lastIncomingTime = value; }
		}

		public VellenoConnection(string ipAddr, int port, AsyncSocket socket, Socket udpSocket, VellenoInterfaceType ifType)
		{
			_IpAddress = ipAddr;
			_IpEp = new IpEndpoint(ipAddr, port);
            // IPAddress.Parse accepts only a literal address, so passing a host name makes the
            // constructor throw.
            _EndPoint = new IPEndPoint(IPAddress.Parse(ipAddr), port);
            _TcpSocket = socket;
            _UdpSocket = udpSocket;
    		_appInterfaceType = (int)ifType;
            // The peer's type starts as None and is set by the first packet that carries a sender
            // type other than None.
            _interfaceType = (int)VellenoInterfaceType.None;
            _createDate = DateTime.Now;
            _lastIncomingTime = DateTime.Now;
		}
		public AsyncSocket TcpSocket
		{
			get
			{
				return _TcpSocket;
			}
		}
		public IpEndpoint IpEp
		{
			get
			{
				return _IpEp;
			}
		}
		public string ComputerName
		{
			get { return _computerName; }
		}

        public IPEndPoint IpEndPoint
        {
            get { return _EndPoint; }
        }
		public void AddIncomingPacket(Data packet)
		{
			_incomingPackets.Add(packet);
		}
        public MutableData TcpInputData
        {
            get { return _tcpInputData; }
            set { _tcpInputData = value; }
        }
        public int BytesSent
        {
            get { return _BytesSent; }
            set { _BytesSent = value; }
        }
		public void ProcessMessages(TortaVexManager mgr)
		{
			foreach (Data d in _incomingPackets)
			{
				try
				{
					_lastIncomingTime = DateTime.Now;
					FragmentedMessage fragmentedMessage = null;
					// The header is eight 32-bit integers in network byte order (32 bytes),
					// followed by a payload of size bytes.
					MemoryStream vellenoHeader = new MemoryStream(d.ByteArray);
					BinaryReader reader = new BinaryReader(vellenoHeader);
					int version = IPAddress.NetworkToHostOrder(reader.ReadInt32());
					int messageId = IPAddress.NetworkToHostOrder(reader.ReadInt32());
					int messageType = IPAddress.NetworkToHostOrder(reader.ReadInt32());
					int seq = IPAddress.NetworkToHostOrder(reader.ReadInt32());
					int numFragments = IPAddress.NetworkToHostOrder(reader.ReadInt32());
					int size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
					int senderInterfaceType = IPAddress.NetworkToHostOrder(reader.ReadInt32());
                    int ackSequence = IPAddress.NetworkToHostOrder(reader.ReadInt32());

                    if (_interfaceType == (int)VellenoInterfaceType.None && senderInterfaceType != (int)VellenoInterfaceType.None)
                    {
                        _interfaceType = senderInterfaceType;
                    }
					// Packets whose sender type equals this application's own type are skipped; of
					// the rest, only LowLevelFragment packets are handled.
					if (_appInterfaceType != senderInterfaceType)
					{
						switch (messageType)
						{
							case (int)MessageType.LowLevelFragment:
								{
									byte[] data = reader.ReadBytes(size);
                                    reader.Close();
                                    vellenoHeader.Close();
									if (_incomingMessages.ContainsKey(messageId))
									{
										fragmentedMessage = _incomingMessages[messageId];
									}
									if (fragmentedMessage == null)
									{
										fragmentedMessage = new FragmentedMessage(numFragments, messageId);
										_incomingMessages.Add(messageId, fragmentedMessage);
									}
									// When a sequence number repeats, the first copy is kept, so
									// duplicated fragments do not change the result.
									if (!fragmentedMessage.Fragments.ContainsKey(seq))
									{

										fragmentedMessage.Fragments.Add(seq, new Data(data));
									}

									// The message is delivered only once GetMessage returns one;
									// until then the partial entry stays in _incomingMessages
									// across calls.
									VellenoMessage message = fragmentedMessage.GetMessage(_IpEp);
									if (message != null)
									{
										_computerName = message.FromComputer;
										if (HighLevelMessage != null)
										{
											HighLevelMessage(message, this);
										}
                                        _incomingMessages.Remove(messageId);
									}
								}
								break;
						}
					}
				}
				catch (Exception ex)
				{
					// A packet that throws, such as one shorter than the header, is logged and
					// skipped, and the loop continues with the next packet.
					log.ErrorFormat("Connection.ProcessMessages - Exception: {0}", ex.Message);			
				}

			}

			// The queue is cleared after the loop, so each queued packet is processed once whether
			// or not it failed.
			_incomingPackets.Clear();

		}

		public void SendMessage(VellenoMessage msg)
		{
			try
			{
                // The counter is incremented before use, so the first message sent carries
                // sequence number 1.
                _nextOutgoingSequence++;
    			msg.SequenceNumber = _nextOutgoingSequence;
				FragmentedMessage fragmentedMessage = new FragmentedMessage(msg);
				Data p = fragmentedMessage.GetFragment(0, _appInterfaceType);
                if (_TcpSocket != null)
                {
                    _TcpSocket.Write(p.ByteArray, -1, 0);
                }
                if (_UdpSocket != null)
                {
                    // When both sockets exist, the same bytes go over TCP and UDP; each UDP send
                    // then blocks the caller for 25 ms.
                    _UdpSocket.SendTo(p.ByteArray, p.ByteArray.Length, SocketFlags.None, _EndPoint);
                    System.Threading.Thread.Sleep(25);
                }
			}
			catch (Exception ex)
			{
				// Send errors are logged and not rethrown, so the caller gets no sign of failure.
				log.ErrorFormat("Connection.SendMessage - Exception: {0}", ex.Message);			
			}

		}

        public void SendBytes(byte[] data)
        {
            try
            {
                // Unlike SendMessage, this writes only to TCP and adds no header or sequence
                // number.
                _TcpSocket.Write(data, -1, 0);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Connection.SendBytes - Exception: {0}", ex.Message);			
            }
        }


        public void Close()
        {
            try
            {
                // Buffered TCP input is discarded before the socket closes; exceptions from either
                // step are logged, not thrown.
                _tcpInputData.SetLength(0);
                _TcpSocket.Close();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Connection.Close - Exception: {0}", ex.Message);			
            }
        }
    }
}
