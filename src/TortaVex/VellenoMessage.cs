/*
 * Holds one protocol message: type, sequence and ack numbers, sender name and hash ids, text,
 * binary payload and a user int. One constructor parses the record written by FragmentedMessage,
 * reading fields in the same order and converting from network byte order. The other constructors
 * build outgoing messages, which carry no endpoint. The computer name is a static field shared by
 * every message built with the short constructors.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Reflection;

using log4net;

namespace TortaVex
{
  public class VellenoMessage
  {
    //log4net for debugging   
    internal static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Mutable static, so changing it affects every later message from the two short constructors.
    /// </summary>
    public static string VellenoComputerName = "HomePC";

    public const int MSG_LOWLEVEL_VERSION = 1;
    public const int MSG_LOWLEVEL_HEADER_LEN = 32;

    public const int MSG_HIGHLEVEL_VERSION = 1;

    public const int MAX_MESSAGE_LENGTH = 256; //max packet size sent out (bytes)

    private string _fromComputer;
    private string _textData;
    private Data _binaryData;
    private int _userInt;

    private MessageType _messageType;

    private int _sequenceNumber;
    private int _ackSequenceNumber;

    /// <summary>
    /// Set only when a message is parsed from received data; outgoing constructors leave it null.
    /// </summary>
    private IpEndpoint _ipEndpoint;

    private int _fromHashId;
    private int _toHashId;

    #region Properties
    public string FromComputer
    {
      get { return _fromComputer; }
    }

    public string TextData
    {
      get { return _textData; }
      set { _textData = value; }
    }

    public Data BinaryData
    {
      get { return _binaryData; }
      set { _binaryData = value; }
    }

    public int UserInt
    {
      get { return _userInt; }
      set { _userInt = value; }
    }

    public MessageType Type
    {
      get { return _messageType; }
    }

    public int SequenceNumber
    {
      get { return _sequenceNumber; }
      set { _sequenceNumber = value; }
    }

    public int AckSequenceNumber
    {
      get { return _ackSequenceNumber; }
      set { _ackSequenceNumber = value; }
    }

    public IpEndpoint IpEP
    {
      get { return _ipEndpoint; }
    }

    public int FromHashId
    {
      get { return _fromHashId; }
    }

    public int ToHashId
    {
      get { return _toHashId; }
    }
    #endregion

    #region CTOR
    /// <summary>
    /// Reads must follow the writer's field order exactly; a failure part way through is logged and
    /// leaves the remaining fields at their defaults, so callers get a partly filled message rather
    /// than an exception.
    /// </summary>
    public VellenoMessage(Data data, IpEndpoint ep)
    {
      //from data
      try
      {
        _ipEndpoint = ep;

        //Get data out of Data block
        MemoryStream stream = new MemoryStream(data.ByteArray);
        stream.Seek(0, SeekOrigin.Begin);

        BinaryReader reader = new BinaryReader(stream);

        // Read only to move the stream past the 4-byte version field.
        reader.ReadInt32(); //not used (_version)
        _sequenceNumber = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        _ackSequenceNumber = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        int typeInt = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        _messageType = (MessageType)typeInt;
        int strLen = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        int binLen = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        _userInt = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        _fromHashId = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        _toHashId = IPAddress.NetworkToHostOrder(reader.ReadInt32());

        string tmpStr = Encoding.UTF8.GetString(reader.ReadBytes(strLen));

        // The sender ends at the first '|' and the text keeps any '|' of its own; a string without
        // '|' makes the index throw, which is caught below and leaves the text and binary data unset.
        string[] strSplit = tmpStr.Split(new char[] { '|' }, 2);
        _fromComputer = strSplit[0];
        _textData = strSplit[1];
        // A binLen of 0 gives an empty block, not null.
        _binaryData = new Data(reader.ReadBytes(binLen));

        reader.Close();
        stream.Close();
      }
      catch (Exception ex)
      {
        log.ErrorFormat("Exception creating message from data: {0}", ex.Message);
      }
    }

    public VellenoMessage(MessageType type, int hashId, int seq, int ackSeq, string fromComputer, string text, Data binary)
    {
      _messageType = type;
      _sequenceNumber = seq;
      _ackSequenceNumber = ackSeq;

      _fromComputer = fromComputer;
      _textData = text;
      _binaryData = binary;

      _ipEndpoint = null;
      _fromHashId = hashId;
    }

    /// <summary>
    /// Sequence, ack, text and binary data stay at 0 or null until set through the properties, so
    /// FragmentedMessage then writes binary length 0.
    /// </summary>
    public VellenoMessage(MessageType type, int hashId)
    {
      _messageType = type;
      _fromHashId = hashId;
      _fromComputer = VellenoMessage.VellenoComputerName;

      _ipEndpoint = null;
    }

    /// <summary>
    /// Same as the two-argument form but also sets the target hash id, which that form leaves at 0.
    /// </summary>
    public VellenoMessage(MessageType type, int fromHashId, int toHashId)
    {
      _messageType = type;
      _fromHashId = fromHashId;
      _toHashId = toHashId;
      _fromComputer = VellenoMessage.VellenoComputerName;

      _ipEndpoint = null;
    }
    #endregion CTOR

  }
}
