/*
 * Packs a VellenoMessage into a big-endian byte record stored as fragment 0, wraps a stored
 * fragment in a fragment header for sending, and rebuilds a message from fragment 0 once enough
 * fragments are held. On the sending side, the message constructor runs first and GetFragment is
 * called after it. On the receiving side, the fragment map is filled through Fragments and
 * GetMessage is called afterwards. Both sides share the sequence numbers and the map keyed by
 * fragment number.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using log4net;

namespace TortaVex
{
  class FragmentedMessage
  {
    //log4net for debugging   
    internal static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private static System.Text.Encoding DefaultEnc = new System.Text.UTF8Encoding();

    /// <summary>
    /// Expected fragment count, set only by the (numFrag, msgSeq) constructor, so after the message
    /// constructor it stays 0.
    /// </summary>
    int _numFragments;
    int _messageSequence;
    int _messageAckSequence;
    //map of frag seq to Data bytes
    Dictionary<int, Data> _fragments;

    public Dictionary<int, Data> Fragments
    {
      get { return _fragments; }
    }

    public FragmentedMessage(int numFrag, int msgSeq)
    {
      _numFragments = numFrag;
      _messageSequence = msgSeq;
      _fragments = new Dictionary<int, Data>();
    }

    /// <summary>
    /// Record layout is nine 4-byte big-endian ints (version, seq, ack, type, string length, binary
    /// length, user int, from id, to id), 36 bytes, then the string bytes, then the binary bytes.
    /// </summary>
    public FragmentedMessage(VellenoMessage msg)
    {
      _fragments = new Dictionary<int, Data>();

      _messageSequence = msg.SequenceNumber;
      _messageAckSequence = msg.AckSequenceNumber;


      MemoryStream stream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(stream);
      try
      {

        writer.Write(IPAddress.HostToNetworkOrder(VellenoMessage.MSG_LOWLEVEL_VERSION)); //Major version
        writer.Write(IPAddress.HostToNetworkOrder(msg.SequenceNumber));
        writer.Write(IPAddress.HostToNetworkOrder(msg.AckSequenceNumber));
        writer.Write(IPAddress.HostToNetworkOrder((int)msg.Type));
        
        // Sender and text are joined by '|', which VellenoMessage splits on when reading;
        // "HomePC" and "hi" give "HomePC|hi", so StrLen is 9 and the record is 45 bytes plus any
        // binary data.
        string tmpString = msg.FromComputer + "|" + msg.TextData;
        writer.Write(IPAddress.HostToNetworkOrder(DefaultEnc.GetByteCount(tmpString))); //StrLen
       
        // A null payload is written as length 0, so the reader's ReadBytes(0) yields an empty
        // block.
        if (msg.BinaryData != null)
        {
          writer.Write(IPAddress.HostToNetworkOrder(msg.BinaryData.Length)); //BinData
        }
        else
        {
          writer.Write(IPAddress.HostToNetworkOrder(0));
        }
        
        writer.Write(IPAddress.HostToNetworkOrder(msg.UserInt));
        writer.Write(IPAddress.HostToNetworkOrder(msg.FromHashId));
        writer.Write(IPAddress.HostToNetworkOrder(msg.ToHashId));
        
       

        writer.Write(DefaultEnc.GetBytes(tmpString), 0, DefaultEnc.GetByteCount(tmpString)); //Data
       

        if (msg.BinaryData != null && msg.BinaryData.Length > 0)
        {
          writer.Write(msg.BinaryData.ByteArray);
        }

        writer.Flush();
         
        Data newData = new Data(stream.ToArray(), true);

        _fragments.Add(0, newData); //only 1 frag for now

        writer.Close();

      }
      catch (Exception e)
      {
        // Any failure is only logged, so the map may be left empty and later GetFragment calls
        // return null.
        log.DebugFormat("EX: {0}", e.Message);

      }
      stream.Close();
    }

    //get data for this fragment
    public Data GetFragment(int fragSeq, int ifType)
    {
      Data data = null;

      try
      {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);

        writer.Write(IPAddress.HostToNetworkOrder(VellenoMessage.MSG_LOWLEVEL_VERSION)); //version
        writer.Write(IPAddress.HostToNetworkOrder(_messageSequence));
        writer.Write(IPAddress.HostToNetworkOrder((int)MessageType.LowLevelFragment)); //fragment data
        writer.Write(IPAddress.HostToNetworkOrder(fragSeq)); //fragment number
        // Total comes from the current map size, not from _numFragments.
        writer.Write(IPAddress.HostToNetworkOrder(_fragments.Count)); //num frags total
        writer.Write(IPAddress.HostToNetworkOrder(_fragments[fragSeq].Length)); //length of fragment
        writer.Write(IPAddress.HostToNetworkOrder(ifType)); //interface type
        writer.Write(IPAddress.HostToNetworkOrder(_messageAckSequence)); //ack seq for which message this fragment is for

        writer.Write(_fragments[fragSeq].ByteArray);

        writer.Flush();

        data = new Data(stream.ToArray(), true);

        writer.Close();
        stream.Close();

      }
      catch (Exception e)
      {
        log.DebugFormat("EX: {0}", e.Message);

      }
      return data;
    }

    /// <summary>
    /// Returns null while fewer than _numFragments fragments are held; otherwise it parses fragment
    /// 0 alone as a whole record and stamps it with the sender endpoint.
    /// </summary>
    public VellenoMessage GetMessage(IpEndpoint ep)
    {
      if (_fragments.Count < _numFragments)
      {
        return null;
      }

      VellenoMessage msg = new VellenoMessage(_fragments[0], ep);

      return msg;

    }


  }
}
