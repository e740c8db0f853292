/*
 * Stores TBS driver settings as XML, moves files between the host and a LonWorks device, and reads
 * a host's status and version. TBSDriver keeps an enable flag and a list of client records, and
 * converts them to and from an XML document held either in a named file or in the stream inherited
 * from its base class; DefaultConfig fills that stream during construction. LonWorksFTP drives
 * transfers through one message monitor point. Public calls send a request, and the server's
 * update event delivers each device reply; a shared command state and one retry timer then pick
 * the next message until a completion event fires. HostHandler reads a status byte and a
 * three-part version from one network variable and writes a reset request to another, using the
 * variables that Initialize stored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Ionic.Zip;
using System.Threading;


namespace GarlaTia
{
  namespace DevicePlugIn
  {
    /// <summary>
    /// class that represents a TBS device
    /// It inherit of XMLBaseConfig which provide base implemntation for support of XML files
    /// </summary>
    public class TBSDriver : XMLBaseConfig
    {

      /// <summary>
      /// Enable TBS driver
      /// </summary>
      public bool DriverEnabled;

      /// <summary>
      /// List of TBS clients allow to be managed
      /// </summary>
      public List<TBSClient> Clients;

      /// <summary>
      /// Property wrapper over the DriverEnabled field; reading and writing it use the same
      /// storage.
      /// </summary>
      public bool _DriverEnabled
      {
        get
        {
          return DriverEnabled;
        }
        set
        {
          DriverEnabled = value;
        }
      }

      /// <summary>
      /// Property wrapper over the Clients field; setting it replaces the list that WriteXML
      /// iterates and that ReadXML clears and refills.
      /// </summary>
      public List<TBSClient> _Clients
      {
        get { return Clients; }
        set { Clients = value; }
      }


      /// <summary>
      /// Structure that represents a TBS client
      /// </summary>
      public class TBSClient
      {
        /// <summary>
        /// Client name
        /// </summary>
        public String Name;
        /// <summary>
        /// Client address (IP address)
        /// </summary>
        public String Address;
        /// <summary>
        /// Parent gate associated to TBS device
        /// </summary>
        public int ParentGate;
        /// <summary>
        /// Login user name
        /// </summary>
        public String RemoteUserName;
        /// <summary>
        /// Login password
        /// </summary>
        public String RemotePassword;
        /// <summary>
        /// Do we block or not if TBS devic is unreachable ?
        /// </summary>
        public bool RemoteBlock;

        /// <summary>
        /// Gate and reader numbers for the Coming, Leaving and Unknown contexts. WriteXML stores
        /// each pair under the matching Context child, and ReadXML overwrites only the ones whose
        /// Gate or Reader element is present.
        /// </summary>
        public int ContextComingGate;
        public int ContextComingReader;
        public int ContextLeavingGate;
        public int ContextLeavingReader;
        public int ContextUnknowGate;
        public int ContextUnknowReader;

        /// <summary>
        /// These defaults also apply when ReadXML meets a Client element that lacks some children:
        /// -1 for the parent gate and for every context number, blocking on, and the fixed name and
        /// credentials below.
        /// </summary>
        public TBSClient()
        {
          Name = "TBS Device";
          Address = "";
          ParentGate = -1;
          RemoteUserName = "admin";
          RemotePassword = "<default-password>";
          RemoteBlock = true;
          ContextComingGate = -1;
          ContextComingReader = -1;
          ContextLeavingGate = -1;
          ContextLeavingReader = -1;
          ContextUnknowGate = -1;
          ContextUnknowReader = -1;
        }
      }


      /// <summary>
      /// Default class constructor
      /// </summary>
      public TBSDriver(int ftp_file_index)
        : base()
      {
        // ftpFileIndex and EXT_KEY are inherited from XMLBaseConfig; the key is the two constant
        // parts joined with a semicolon.
        ftpFileIndex = ftp_file_index;
        EXT_KEY = String.Format("{0};{1}", "9FFFB13232840400", "TBSDriver");
        // Runs last, so the inherited stream already holds an XML image of the default settings
        // when construction ends.
        DefaultConfig();
      }

      /// <summary>
      /// Init all attributes whith there default value
      /// </summary>
      override public void DefaultConfig()
      {
        DriverEnabled = false;
        Clients = new List<TBSClient>();
        // A null name makes WriteXML serialize into the inherited dataStream instead of a file.
        WriteXML(null);
      }

      /// <summary>
      /// Allow to save all atttributes to the file
      /// </summary>
      /// <param name="file_name">file where the data have to be written</param>
      /// <returns>true if succed</returns>
      override public bool WriteXML(String file_name)
      {
        try
        {
          // Builds the whole tree in memory. It has a TBSDriver root with Enable as 1 or 0, then a
          // Clients element with one Client per list entry. Each Client carries its address as the
          // Addr attribute and has Name, ParentGate, RemoteControl and Context as children.
          XmlDocument xmlDoc = new XmlDocument();
          xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", null, null));

          XmlNode drvCfgNode = xmlDoc.CreateElement("TBSDriver");
          {
            XmlNode node = xmlDoc.CreateElement("Enable");
            node.InnerText = (DriverEnabled ? "1" : "0");
            drvCfgNode.AppendChild(node);
          }
          XmlNode clients = xmlDoc.CreateElement("Clients");
          // An empty list still writes an empty Clients element, which ReadXML accepts and turns
          // back into an empty list.
          foreach (TBSClient client in Clients)
          {
            XmlNode clientNode = xmlDoc.CreateElement("Client");
            XmlAttribute addressAttr = xmlDoc.CreateAttribute("Addr");
            addressAttr.Value = client.Address;
            clientNode.Attributes.Append(addressAttr);
            {
              XmlNode node = xmlDoc.CreateElement("Name");
              node.InnerText = client.Name;
              clientNode.AppendChild(node);
            }
            {
              XmlNode node = xmlDoc.CreateElement("ParentGate");
              node.InnerText = client.ParentGate.ToString();
              clientNode.AppendChild(node);
            }
            {
              XmlNode node, subnode;
              node = xmlDoc.CreateElement("RemoteControl");
              subnode = xmlDoc.CreateElement("Username");
              subnode.InnerText = client.RemoteUserName;
              node.AppendChild(subnode);
              subnode = xmlDoc.CreateElement("Password");
              subnode.InnerText = client.RemotePassword;
              node.AppendChild(subnode);
              subnode = xmlDoc.CreateElement("Blocking");
              // Booleans are written as 1 or 0; ReadXML reads back anything other than 0 as true.
              subnode.InnerText = (client.RemoteBlock ? "1" : "0");
              node.AppendChild(subnode);
              clientNode.AppendChild(node);
            }
            {
              // Each of the three contexts becomes its own element with Gate and Reader children;
              // for a new client, Coming holds Gate -1 and Reader -1.
              XmlNode node, subnode, subnode2;
              node = xmlDoc.CreateElement("Context");

              subnode = xmlDoc.CreateElement("Coming");
              subnode2 = xmlDoc.CreateElement("Gate");
              subnode2.InnerText = client.ContextComingGate.ToString();
              subnode.AppendChild(subnode2);
              subnode2 = xmlDoc.CreateElement("Reader");
              subnode2.InnerText = client.ContextComingReader.ToString();
              subnode.AppendChild(subnode2);
              node.AppendChild(subnode);

              subnode = xmlDoc.CreateElement("Leaving");
              subnode2 = xmlDoc.CreateElement("Gate");
              subnode2.InnerText = client.ContextLeavingGate.ToString();
              subnode.AppendChild(subnode2);
              subnode2 = xmlDoc.CreateElement("Reader");
              subnode2.InnerText = client.ContextLeavingReader.ToString();
              subnode.AppendChild(subnode2);
              node.AppendChild(subnode);

              subnode = xmlDoc.CreateElement("Unknown");
              subnode2 = xmlDoc.CreateElement("Gate");
              subnode2.InnerText = client.ContextUnknowGate.ToString();
              subnode.AppendChild(subnode2);
              subnode2 = xmlDoc.CreateElement("Reader");
              subnode2.InnerText = client.ContextUnknowReader.ToString();
              subnode.AppendChild(subnode2);
              node.AppendChild(subnode);

              clientNode.AppendChild(node);
            }
            clients.AppendChild(clientNode);
          }
          drvCfgNode.AppendChild(clients);
          xmlDoc.AppendChild(drvCfgNode);

          // A null or empty name selects the in-memory stream.
          if (file_name != null && file_name != "")
          {
            xmlDoc.Save(file_name);
          }
          else
          {
            // Truncates first so that a shorter document does not leave bytes of a longer earlier
            // one behind. The save leaves the position at the end of the stream, which is why
            // ReadXML seeks back to 0.
            dataStream.SetLength(0);
            xmlDoc.Save(dataStream);
          }

          return true;
        }
        catch
        {
          // Any failure while building or saving is reported only as false; the exception itself
          // is discarded.
          return false;
        }
      }

      /// <summary>
      /// Allow to initialize all atttributes from the file
      /// </summary>
      /// <param name="file_name">file from where the data have to be read</param>
      /// <returns>true if succed</returns>
      override public bool ReadXML(String file_name)
      {
        try
        {
          XmlNode drvCfg;
          XmlDocument xmlDoc = new XmlDocument();

          if (file_name != null && file_name != "")
          {
            xmlDoc.Load(file_name);
          }
          else
          {
            // Rewinds because WriteXML leaves the position after the last written byte.
            dataStream.Seek(0, SeekOrigin.Begin);
            xmlDoc.Load(dataStream);
          }

          // The root must be named TBSDriver; otherwise nothing is changed and false is returned.
          if ((drvCfg = xmlDoc.SelectSingleNode("TBSDriver")) == null)
            return false;
          // Children are matched by name, so their order does not matter and unknown elements are
          // skipped. Absent elements leave the current values in place.
          foreach (XmlNode node in drvCfg.ChildNodes)
          {
            if (node.Name == "Enable")
            {
              DriverEnabled = (node.InnerText == "0" ? false : true);
            }
            else if (node.Name == "Clients")
            {
              // The list is emptied as soon as a Clients element is found. A failure later in the
              // loop therefore leaves only the clients parsed before it, and the method returns
              // false.
              Clients.Clear();
              foreach (XmlNode node2 in node.ChildNodes)
              {
                if (node2.Name != "Client")
                  continue;
                TBSClient client = new TBSClient();
                // For a Client without an Addr attribute this indexer yields null, and the
                // exception that follows ends the read with false.
                client.Address = node2.Attributes["Addr"].Value;
                foreach (XmlNode paramNode in node2.ChildNodes)
                {
                  if (paramNode.Name == "Name")
                  {
                    client.Name = paramNode.InnerText;
                  }
                  else if (paramNode.Name == "ParentGate")
                  {
                    // Convert.ToInt32 throws on empty or non-numeric text, which also ends the
                    // read with false.
                    client.ParentGate = Convert.ToInt32(paramNode.InnerText);
                  }
                  else if (paramNode.Name == "RemoteControl")
                  {
                    foreach (XmlNode properties in paramNode.ChildNodes)
                    {
                      if (properties.Name == "Username")
                      {
                        client.RemoteUserName = properties.InnerText;
                      }
                      else if (properties.Name == "Password")
                      {
                        client.RemotePassword = properties.InnerText;
                      }
                      else if (properties.Name == "Blocking")
                      {
                        client.RemoteBlock = (properties.InnerText == "0" ? false : true);
                      }
                    }
                  }
                  else if (paramNode.Name == "Context")
                  {
                    foreach (XmlNode properties in paramNode.ChildNodes)
                    {
                      XmlNode subnode;
                      if (properties.Name == "Coming")
                      {
                        // SelectSingleNode lets a missing Gate or Reader keep the -1 default from
                        // the constructor.
                        if ((subnode = properties.SelectSingleNode("Gate")) != null)
                          client.ContextComingGate = Convert.ToInt32(subnode.InnerText);
                        if ((subnode = properties.SelectSingleNode("Reader")) != null)
                          client.ContextComingReader = Convert.ToInt32(subnode.InnerText);
                      }
                      else if (properties.Name == "Leaving")
                      {
                        if ((subnode = properties.SelectSingleNode("Gate")) != null)
                          client.ContextLeavingGate = Convert.ToInt32(subnode.InnerText);
                        if ((subnode = properties.SelectSingleNode("Reader")) != null)
                          client.ContextLeavingReader = Convert.ToInt32(subnode.InnerText);
                      }
                      else if (properties.Name == "Unknown")
                      {
                        if ((subnode = properties.SelectSingleNode("Gate")) != null)
                          client.ContextUnknowGate = Convert.ToInt32(subnode.InnerText);
                        if ((subnode = properties.SelectSingleNode("Reader")) != null)
                          client.ContextUnknowReader = Convert.ToInt32(subnode.InnerText);
                      }
                    }
                  }
                }
                // Added only after all its children are read, so a client that fails to parse
                // never enters the list.
                Clients.Add(client);
              }
            }
          }
          return true;
        }
        catch (Exception)
        {
          return false;
        }
      }
    }

    public class LonWorksFTP
    {
      /// <summary>
      /// Protocol constants. Every message goes out with message code 31, and a data packet carries
      /// at most 80 file bytes after a 3-byte header. Each step is repeated at most 3 times, with
      /// 2000 ms to wait for each answer. Byte 2 of a packet holds a 4-bit sequence number in its
      /// low bits and the end-of-file flag in its top bit.
      /// </summary>
      private const byte LWFTP_MSG_CODE = 31;
      private const byte LWFTP_PACKET_SIZE = 80;
      private const UInt32 MAX_RETRY = 3;
      private const int RETRY_TIMEOUT = 2000;
      private const byte MASK_SEQUENCE = 0x0F;
      private const byte MASK_EOF = 0x80;

      private Echelon.LNS.Interop.LcaObjectServer mServer;
      private Echelon.LNS.Interop.LcaSystem mSystem;
      private Echelon.LNS.Interop.LcaNetwork mNetwork;
      private Echelon.LNS.Interop.LcaAppDevice mDevice;
      private Echelon.LNS.Interop.LcaMonitorSet mMonitorSet;
      private Echelon.LNS.Interop.LcaMsgMonitorPoint mMsgMonitorPoint;

      /// <summary>
      /// Files collected during a directory lookup, handed to OnDirLookup when the device ends the
      /// lookup.
      /// </summary>
      private List<FtpFile> mFtpFiles;
      private FtpData mFtpData;
      /// <summary>
      /// Command in progress. Both the update handler and TimeoutExpired branch on it, and it
      /// returns to Nop when an operation ends, so only one operation is tracked at a time.
      /// </summary>
      private FtpCommand mActiveCmd;
      private System.Windows.Forms.Timer mTimeout;

      /// <summary>
      /// Command codes. Every message in either direction starts with one of these bytes, followed
      /// by a byte giving the total message length.
      /// </summary>
      private enum FtpCommand
      {
        FtpResult   = 0,
        FtpFileInfo = 1,
        FtpPut      = 2,
        FtpGet      = 3,
        FtpPacket   = 4,
        Nop         = 255   // No operation
      }

      public enum FtpStatus
      {
        InProgress = 0,
        Terminated = 1,
      }

      /// <summary>
      /// Result codes carried in byte 2 of a result message. UserAbort, Timeout and Unexpected are
      /// produced by this class and passed to the events.
      /// </summary>
      public enum FtpResult
      {
        Ok            = 0,
        BadMsgFormat  = 1,
        BadFileIndex  = 2,
        BadFileMode   = 3,
        Busy          = 4,
        FileOpenError = 5,
        UserAbort     = 253,
        Timeout       = 254,    // Unexpected timeout
        Unexpected    = 255     // Exception, should never happends
      }

      public enum FileMode
      {
        ReadWrite = 0, // file can be read and write
        ReadOnly  = 1, // file is READ-ONLY
        WriteOnly = 2, // file is WRITE-ONLY
      }

      /// <summary>
      /// Ftp call-back event prototypes
      /// </summary>
      public delegate void FtpDirLookupHandler(List<LonWorksFTP.FtpFile> Files);
      /// <summary>
      /// done is true once the transfer has ended, whether it succeeded or not. progress is a
      /// percentage from 0 to 100, and res is Ok unless the transfer failed.
      /// </summary>
      public delegate void FtpFileReadHandler(int file_index, bool done, int progress, LonWorksFTP.FtpResult res);
      public delegate void FtpFileWriteHandler(int file_index, bool done, int progress, LonWorksFTP.FtpResult res);

      /// <summary>
      /// This structure contains a file description of the device
      /// </summary>
      public struct FtpFile
      {
        public int      Index;        // File index
        public int      Size;         // File size
        public FileMode Mode;         // File open mode (read-only, read-write, ..)
        public String   Description;  // File name

        public FtpFile(int index, int size, FileMode mode, String desc)
        {
          Index = index;
          Size = size;
          Mode = mode;
          Description = desc; 
        }
      }

      /// <summary>
      /// State of the current read or write. fileSize is -1 until the device reports it on a read.
      /// filePosition is the stream offset where the last sent packet began, so a retry can resend
      /// it, and retryCnt counts repeats of the current step.
      /// </summary>
      private struct FtpData
      {
        public System.IO.MemoryStream fileStream;
        public int                    fileIndex;
        public int                    fileSize;
        public int                    progress;
        public int                    filePosition;
        public int                    sentBytes;
        public int                    retryCnt;
        public bool                   eof;
        public byte                   pktSequence;
      }

      /// <summary>
      /// FTP events declarations
      /// </summary>
      public event FtpDirLookupHandler OnDirLookup;
      public event FtpFileReadHandler OnFileRead;
      public event FtpFileWriteHandler OnFileWrite;

      /// <summary>
      /// Opens the message monitor point through which the transfer messages (code LWFTP_MSG_CODE)
      /// go to the device; the device's answers come back through the server's update event.
      /// </summary>
      public LonWorksFTP(ref Echelon.LNS.Interop.LcaObjectServer server, ref Echelon.LNS.Interop.LcaSystem system, ref Echelon.LNS.Interop.LcaAppDevice device)
      {
        mServer = server;
        mSystem = system;
        mDevice = device;
        mNetwork = (Echelon.LNS.Interop.LcaNetwork)mSystem.Parent;

        // The monitor set and the point are both created under the name LWFTP. The update handler
        // is attached to the server and does not check which point raised an update.
        mMonitorSet = mNetwork.MonitorSets.Add("LWFTP");
        mMsgMonitorPoint = mMonitorSet.MsgMonitorPoints.Add("LWFTP", mDevice, LWFTP_MSG_CODE);
        mServer.OnMsgMonitorPointUpdateEvent += OnMsgMonitorPointUpdateEvent;

        mFtpFiles = new List<FtpFile>();
        mActiveCmd = FtpCommand.Nop;
        // A Windows Forms timer, so Tick runs through the thread's message loop. It is restarted
        // after every message sent, giving the device 2000 ms to answer each one.
        mTimeout = new System.Windows.Forms.Timer();
        mTimeout.Interval = RETRY_TIMEOUT;
        mTimeout.Tick += TimeoutExpired;
      }

      /// <summary>
      /// This function launches the directory lookup. Files contained within
      /// device can be indentified with there file index
      /// </summary>
      public void DirLookup()
      {
        // Clears earlier results, then asks for file 0. Each file-info reply adds an entry and
        // asks for the next index, and the lookup ends when the device answers with a result
        // message instead.
        mFtpFiles.Clear();

        mActiveCmd = FtpCommand.FtpFileInfo;
        QueryFileInfo(0);
      }

      /// <summary>
      /// This function launch a file transfer (device to host)
      /// </summary>
      /// <param name="index">File index</param>
      /// <param name="file">Memory stream where to save the file</param>
      public void ReadFile(int index, ref System.IO.MemoryStream file)
      {
        mFtpData.fileStream = file;
        mFtpData.fileIndex = index;
        mFtpData.fileSize = -1;
        mFtpData.progress = 0;
        mFtpData.retryCnt = 0;
        // Sequence 0 is the last accepted number, so a first device packet numbered 0 would be
        // treated as a duplicate.
        mFtpData.pktSequence = 0;

        mActiveCmd = FtpCommand.FtpGet;

        // Raise an event to inform user that the transfer is starting
        if (OnFileRead != null)
          OnFileRead(index, false, 0, FtpResult.Ok);

        // A read starts with a file-info query for the same index; its reply supplies the size and
        // triggers GetFile.
        QueryFileInfo(index);
      }

      /// <summary>
      /// This function launch a file transfer (host to device)
      /// </summary>
      /// <param name="index">File index</param>
      /// <param name="file">Memory stream where the file is stored</param>
      public void WriteFile(int index, ref System.IO.MemoryStream file)
      {
        mFtpData.fileStream = file;
        // The size is taken from the stream length at the start and is used for progress
        // percentages. Packets are read from the stream's current position onward.
        mFtpData.fileSize = (int)file.Length;
        mFtpData.fileIndex = index;
        mFtpData.progress = 0;
        mFtpData.filePosition = 0;
        mFtpData.sentBytes = 0;
        mFtpData.retryCnt = 0;
        mFtpData.pktSequence = 0;
        mFtpData.eof = false;

        mActiveCmd = FtpCommand.FtpPut;

        // Raise an event to inform user that the transfer is starting
        if (OnFileWrite != null)
          OnFileWrite(index, false, 0, FtpResult.Ok);

        // Sends the put request; data packets follow only after the device answers it with Ok.
        SendFile(index);
      }

      public void Abort()
      {
        // Stops the timer and reports UserAbort through the event of the running read or write;
        // nothing is sent to the device.
        AbortOperation(FtpResult.UserAbort);
      }

      private void OnMsgMonitorPointUpdateEvent(Object MsgMonitorPoint, short UpdateType,
        Object InputDp, Object OutputDp, Object Src)
      {
        Array datas;
        byte[] packet;
        FtpCommand cmd;

        try
        {
          // Copies the raw value of the input data point into a byte array. Byte 0 is then treated
          // as the command and byte 1 as the total length.
          datas = (Array)((Echelon.LNS.Interop.LcaDataPoint)InputDp).RawValue;
          packet = new byte[datas.Length];
          datas.CopyTo(packet, 0);

          // The message length must match the sec au_length value
          if (packet.Length < 2 || packet[1] != (byte)packet.Length)
          {
            // For example, a 5-byte message whose second byte is 6 is answered with BadMsgFormat
            // and otherwise ignored.
            SendResult((byte)FtpResult.BadMsgFormat);
            return;
          }

          cmd = (FtpCommand)packet[0];

          switch (cmd)
          {
            case FtpCommand.FtpResult:
              // During a lookup, any result message ends it, whatever its code, and hands over the
              // list collected so far.
              if (mActiveCmd == FtpCommand.FtpFileInfo) // result of directory lookup
              {
                mActiveCmd = FtpCommand.Nop;
                mTimeout.Stop();

                if (OnDirLookup != null)
                  OnDirLookup(mFtpFiles);
              }
              else if (mActiveCmd == FtpCommand.FtpGet) // something unexpected happened.
              {
                // During a read, only a failing result matters; it ends the read with the device's
                // code.
                if (packet[2] != (byte)FtpResult.Ok)
                {
                  AbortOperation((FtpResult)packet[2]);
                }
              }
              else if (mActiveCmd == FtpCommand.FtpPut)
              {
                if (packet[2] == (byte)FtpResult.Ok) // Packet sent with succes
                {
                  // The Ok that follows the packet carrying EOF finishes the write. An empty file
                  // finishes on the answer to the put request, before any packet is sent.
                  if (mFtpData.eof || mFtpData.fileSize == 0)
                  {
                    mActiveCmd = FtpCommand.Nop;
                    mTimeout.Stop();

                    if (OnFileWrite != null)
                      OnFileWrite(mFtpData.fileIndex, true, 100, FtpResult.Ok);
                  }
                  else
                  {
                    // Sends the next packet, then reports progress from the stream position it has
                    // reached; 160 of 400 bytes gives 40. The event fires only when the percentage
                    // changes.
                    SendPacket(false);

                    if (OnFileWrite != null)
                    {
                      int progress = (int)(mFtpData.fileStream.Position * 100 / mFtpData.fileSize);

                      if (progress != mFtpData.progress)
                      {
                        OnFileWrite(mFtpData.fileIndex, false, progress, FtpResult.Ok);
                        mFtpData.progress = progress;
                      }
                    }
                  }
                }
                else // Packet sending error, try again
                {
                  // A failing result repeats the current step up to MAX_RETRY times, and the
                  // fourth failure in a row ends the write with the device's code. The counter is
                  // reset whenever a new packet is built.
                  if (++mFtpData.retryCnt <= MAX_RETRY)
                  {
                    // filePosition and pktSequence are both 0 until the first data packet is
                    // built, so a failure before then repeats the put request instead of a packet.
                    if (mFtpData.filePosition != 0 || mFtpData.pktSequence != 0)
                      SendPacket(true);
                    else
                      SendFile(mFtpData.fileIndex);
                  }
                  else
                  {
                    AbortOperation((FtpResult)packet[2]);
                  }
                }
              }
              break;
            
            case FtpCommand.FtpFileInfo:

              // A file-info reply is 41 bytes: the index in bytes 2-3 and the size in bytes 5-8,
              // both high byte first, and the mode in byte 4. A description of up to 32 characters
              // follows, ending at the first zero byte. Replies of other lengths are ignored.
              if (packet.Length == 41)
              {
                // For example, bytes 0x01 and 0x2C give 256 + 44 = 300.
                int index = 256 * packet[2] + packet[3];
                FileMode mode = (FileMode)packet[4];
                int size = packet[5] << 24 | packet[6] << 16 | packet[7] << 8 | packet[8];
                String desc = "";
                
                for (int i = 9; i < packet.Length; i++)
                {
                  if (packet[i] == 0)
                    break;
                  
                  desc += ((char)packet[i]).ToString();
                }

                if (mActiveCmd == FtpCommand.FtpFileInfo) // result of directory lookup
                {
                  mFtpFiles.Add(new FtpFile(index, size, mode, desc));
                  QueryFileInfo(index + 1);
                }
                else if (mActiveCmd == FtpCommand.FtpGet) // start getting file
                {
                  // The size is stored before the get request, which is how TimeoutExpired knows
                  // the info step is done.
                  mFtpData.fileSize = size;
                  GetFile(index);
                }
              }

              break;
            
            case FtpCommand.FtpPacket:
              if (mActiveCmd == FtpCommand.FtpGet && mFtpData.fileStream != null)
              {
                // Ignore duplicate packet
                if ((packet[2] & MASK_SEQUENCE) != mFtpData.pktSequence)
                {
                  mFtpData.fileStream.Write(packet, 3, packet.Length - 3);
                  mFtpData.pktSequence = (byte)(packet[2] & MASK_SEQUENCE);
                }

                // Every packet is acknowledged, duplicates included, and sending the
                // acknowledgment restarts the timer.
                SendResult((byte)FtpResult.Ok);

                mFtpData.retryCnt = 0;

                // The EOF bit in byte 2 ends the read, after the acknowledgment above has gone
                // out.
                if ((packet[2] & MASK_EOF) > 0)
                {
                  mActiveCmd = FtpCommand.Nop;
                  mTimeout.Stop();

                  if (OnFileRead != null)
                    OnFileRead(mFtpData.fileIndex, true, 100, FtpResult.Ok);
                }
                else if (OnFileRead != null)
                {
                  // Progress uses the size from the file-info reply; 240 bytes written out of 600
                  // gives 40.
                  int progress = (int)(mFtpData.fileStream.Position * 100 / mFtpData.fileSize);

                  if (progress != mFtpData.progress)
                  {
                    OnFileRead(mFtpData.fileIndex, false, progress, FtpResult.Ok);
                    mFtpData.progress = progress;
                  }
                }
              }
              break;

            default:
              break;
          }

        }
        catch
        {
          // Any exception during handling ends the running operation for the listener with
          // Unexpected, or with a null list for a lookup. mActiveCmd and the timer are left as
          // they are.
          if (mActiveCmd == FtpCommand.FtpGet)
          {
            if (OnFileRead != null)
              OnFileRead(mFtpData.fileIndex, true, 0, FtpResult.Unexpected);
          }
          else if (mActiveCmd == FtpCommand.FtpPut)
          {
            if (OnFileWrite != null)
              OnFileWrite(mFtpData.fileIndex, true, 0, FtpResult.Unexpected);
          }
          else if (mActiveCmd == FtpCommand.FtpFileInfo)
          {
            if (OnDirLookup != null)
              OnDirLookup(null);
          }
        }
      }

      private void TimeoutExpired(object sender, EventArgs e)
      {
        // Each expiry counts as one retry of the current step, and past MAX_RETRY the operation is
        // aborted with Timeout. The counter is shared with failing results, and it is reset when a
        // packet is accepted or built.
        if (++mFtpData.retryCnt > MAX_RETRY)
        {
          AbortOperation(FtpResult.Timeout);
        }
        else
        {
          if (mActiveCmd == FtpCommand.FtpGet)
          {
            // Picks the step to repeat from the progress so far. Without a size it repeats the
            // info query; with no data yet it repeats the get request; otherwise it sends a result
            // byte of 0xFE.
            if (mFtpData.fileSize == -1)
              QueryFileInfo(mFtpData.fileIndex);
            else if (mFtpData.fileStream.Position == 0)
              GetFile(mFtpData.fileIndex);
            else
              SendResult(0xFE); // invalid value for Result
          }
          else if (mActiveCmd == FtpCommand.FtpPut)
          {
            // A zero position and sequence mean no packet has been built yet, so the put request
            // is repeated; otherwise the last packet is resent from filePosition.
            if (mFtpData.filePosition != 0 || mFtpData.pktSequence != 0)
              SendPacket(true);
            else
              SendFile(mFtpData.fileIndex);
          }
          else
          {
            // A directory lookup is not retried. AbortOperation stops the timer but raises no
            // event for it and leaves mActiveCmd unchanged.
            AbortOperation(FtpResult.Timeout);
          }
        }
      }

      private void AbortOperation(FtpResult err)
      {
        // Only a read or a write is reported; in any other state, only the timer stops.
        mTimeout.Stop();

        if (mActiveCmd == FtpCommand.FtpGet)
        {
          mActiveCmd = FtpCommand.Nop;

          if (OnFileRead != null)
            OnFileRead(mFtpData.fileIndex, true, 0, err);
        }
        else if (mActiveCmd == FtpCommand.FtpPut)
        {
          mActiveCmd = FtpCommand.Nop;

          if (OnFileWrite != null)
            OnFileWrite(mFtpData.fileIndex, true, 0, err);
        }
      }

      /// <summary>
      /// A four-byte request: the command, length 4, then the file index high byte first, so 300
      /// becomes 0x01, 0x2C. GetFile and SendFile build the same layout with their own command.
      /// </summary>
      private void QueryFileInfo(int index)
      {
        byte[] data = new byte[4];

        data[0] = (byte)FtpCommand.FtpFileInfo;
        data[1] = 4;
        data[2] = (byte)(index / 256);
        data[3] = (byte)(index % 256);

        // The message goes out through the monitor point's output data point, and the timer is
        // restarted to wait for the answer.
        mMsgMonitorPoint.OutputDataPoint.RawValue = data;

        mTimeout.Stop();
        mTimeout.Start();
      }

      private void SendResult(byte result)
      {
        // A three-byte message: the command, length 3, and the result code.
        byte[] data = new byte[3];

        data[0] = (byte)FtpCommand.FtpResult;
        data[1] = 3;
        data[2] = result;

        mMsgMonitorPoint.OutputDataPoint.RawValue = data;

        mTimeout.Stop();
        mTimeout.Start();
      }

      private void GetFile(int index)
      {
        byte[] data = new byte[4];

        data[0] = (byte)FtpCommand.FtpGet;
        data[1] = 4;
        data[2] = (byte)(index / 256);
        data[3] = (byte)(index % 256);

        mMsgMonitorPoint.OutputDataPoint.RawValue = data;

        mTimeout.Stop();
        mTimeout.Start();
      }

      private void SendFile(int index)
      {
        byte[] data = new byte[4];

        data[0] = (byte)FtpCommand.FtpPut;
        data[1] = 4;
        data[2] = (byte)(index / 256);
        data[3] = (byte)(index % 256);

        mMsgMonitorPoint.OutputDataPoint.RawValue = data;

        mTimeout.Stop();
        mTimeout.Start();
      }

      private void SendPacket(bool retry)
      {
        byte dataLength;
        byte[] data;

        if (retry)
        {
          // A retry rewinds to the start of the last packet, so the same bytes and sequence number
          // go out again.
          mFtpData.fileStream.Seek(mFtpData.filePosition, System.IO.SeekOrigin.Begin);
        }
        else
        {
          // A new packet records where it starts, clears the retry count and takes the next
          // sequence number. Numbers count from 1 to 15 and then 0, so the first packet of a file
          // is numbered 1.
          mFtpData.filePosition = (int)mFtpData.fileStream.Position;
          mFtpData.retryCnt = 0;

          if (++mFtpData.pktSequence > MASK_SEQUENCE)
          {
            mFtpData.pktSequence = 0;
          }
        }

        // Each packet carries at most 80 bytes, fewer for the last one. A 200-byte file goes out
        // as 80, 80 and 40 bytes, and only the last carries the EOF bit.
        dataLength = (byte)Math.Min(LWFTP_PACKET_SIZE, mFtpData.fileStream.Length - mFtpData.fileStream.Position);
        data = new byte[dataLength + 3];  // Add header

        data[0] = (byte)FtpCommand.FtpPacket;
        // The length byte counts the 3-byte header, so it is at most 83.
        data[1] = (byte)(dataLength + 3);
        data[2] = mFtpData.pktSequence;

        mFtpData.fileStream.Read(data, 3, dataLength);

        // EOF is set when this read reached the end of the stream. The flag tells the result
        // handler that the next Ok finishes the write.
        if (mFtpData.fileStream.Position == mFtpData.fileStream.Length)
        {
          mFtpData.eof = true;
          data[2] |= MASK_EOF;  // Set EOF
        }
        else
        {
          mFtpData.eof = false;
          data[2] &= 0x7F;      // Clear EOF
        }

        mMsgMonitorPoint.OutputDataPoint.RawValue = data;

        mTimeout.Stop();
        mTimeout.Start();
      }
    }

    public static class HostHandler
    {
      /// <summary>
      /// Status values read from byte 0 of the host info variable.
      /// </summary>
      public enum HostStatus
      {
        Undefined    = 0,   //!< Undefined
        Running_OK   = 1,   //!< Running OK
        Init_Error   = 2,   //!< Init Error
        Config_Error = 3,   //!< Config Error
        Offline      = 255  //!< Offline
      }

      public struct HostVersion
      {
        public int Major;      //!< version major
        public int Minor;      //!< version minor
        public int Revision;   //!< version revision
      }

      /// <summary>
      /// Set by Initialize. Until then, each method below fails inside its try block and returns
      /// its fallback.
      /// </summary>
      private static Echelon.LNS.Interop.LcaNetworkVariable nvoHostInfo;
      private static Echelon.LNS.Interop.LcaNetworkVariable nviRequest;
      private static Echelon.LNS.Interop.LcaAppDevice mDevice;

      /// <summary>
      /// Takes the device's host info and request NVs; the firmware lists the host info NV as
      /// nvoAccessInfo.
      /// </summary>
      public static void Initialize(ref Echelon.LNS.Interop.LcaAppDevice device)
      {
        Echelon.LNS.Interop.LcaNetworkVariables nvs = device.Interface.NetworkVariables;

        mDevice = device;
        // Both variables are looked up by programmatic name on the device interface.
        nvoHostInfo = nvs.ItemByProgrammaticName("nvoAccessInfo");
        nviRequest = nvs.ItemByProgrammaticName("nviRequest");
      }

      /// <summary>
      /// Function call when host is decommissioned
      /// </summary>
      public static void HostReset()
      {
        try
        {
          // An uncommissioned device is left alone.
          if (!mDevice.HasBeenCommissioned)
            return;

          Echelon.LNS.Interop.LcaDataPoint dataPoint = (Echelon.LNS.Interop.LcaDataPoint)nviRequest.GetDataPoint(0);

          // AutoWrite is set before the raw value is assigned, and any failure is swallowed, so a
          // reset never throws.
          dataPoint.AutoWrite = true;
          byte[] data = { 0x00, 0x00, 0x11 };    //0x11 = Break Binding
          dataPoint.RawValue = data;
        }
        catch { }
      }

      public static HostStatus GetHostStatus()
      {
        try
        {
          // An uncommissioned device, or any exception, including a call before Initialize, yields
          // Offline.
          if (!mDevice.HasBeenCommissioned)
            return HostStatus.Offline;

          Echelon.LNS.Interop.LcaDataPoint dataPoint = (Echelon.LNS.Interop.LcaDataPoint)nvoHostInfo.GetDataPoint(0);

          // AutoRead is set before RawValue is read. Byte 0 is cast to HostStatus without a range
          // check, so a byte not listed in the enum gives an unnamed value.
          dataPoint.AutoRead = true;
          Array recData = (Array)dataPoint.RawValue;
          byte[] buff = new byte[recData.Length];
          recData.CopyTo(buff, 0);

          return (HostStatus)(buff[0]);
        }
        catch { }

        return HostStatus.Offline;
      }

      public static HostVersion GetHostVersion()
      {
        HostVersion version = new HostVersion();

        try
        {
          // An uncommissioned device returns the all-zero version.
          if (!mDevice.HasBeenCommissioned)
            return version;

          Echelon.LNS.Interop.LcaDataPoint dataPoint = (Echelon.LNS.Interop.LcaDataPoint)nvoHostInfo.GetDataPoint(0);

          dataPoint.AutoRead = true;
          Array recData = (Array)dataPoint.RawValue;
          byte[] buff = new byte[recData.Length];
          recData.CopyTo(buff, 0);

          // Bytes 1 to 3 give major, minor and revision, so 2, 5, 1 means version 2.5.1. A value
          // shorter than 4 bytes throws and ends with all zeros.
          version.Major = buff[1];
          version.Minor = buff[2];
          version.Revision = buff[3];
        }
        catch
        {
          version.Major = version.Minor = version.Revision = 0;
        }

        return version;
      }
    }

  }
}
