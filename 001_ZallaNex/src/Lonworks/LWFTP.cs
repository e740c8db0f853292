/*
 * Runs a small file-transfer protocol over LON messages, letting one remote node at a time read
 * (get) or write (put) files listed in a fixed table. Incoming messages and 100 ms timer ticks are
 * queued by OnLonMessage and OnTickExpired and handled one by one on a single worker thread. That
 * thread answers file-info requests and drives transfers through StartTransfer, SendPacket,
 * ProcessPacket and StopTransfer. All transfer state lives in one shared mFtpData record. Before a
 * put overwrites a file, a copy is saved to a backup file so the file can be restored if the
 * transfer fails or times out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ZallaNex.Lonworks
{
    static class LWFTP
    {
        #region "CONSTANTS"

        private const  string               MODULE_NAME = "LWFTP";
        private const  string               WD_NAME     = "LWFTP - Watchdog";

        /// <summary>
        /// Message code carried by every LWFTP message in both directions; OnLonMessage ignores any
        /// incoming message with a different code.
        /// </summary>
        private const  byte                 LWFTP_MSG_CODE   = 0x1F;
        /// <summary>
        /// Most file bytes sent in one outgoing packet; each packet adds a 3-byte header on top.
        /// </summary>
        private const  byte                 LWFTP_PACKET_SIZE= 80;
        /// <summary>
        /// Reload value for tmOperationTimeout, written each time a transfer starts or a packet or
        /// acknowledgement moves it forward.
        /// </summary>
        private const  UInt32               LWFTP_TIMEOUT    = 50;

        /// <summary>
        /// Data[2] of a packet holds a 4-bit sequence number in its low nibble (MASK_SEQUENCE) and
        /// the end-of-file flag in its top bit (MASK_EOF).
        /// </summary>
        private const  byte                 MASK_SEQUENCE = 0x0F;
        private const  byte                 MASK_EOF      = 0x80;
        #endregion

        #region "PRIVATE ATTRIBUTES"

        /// <summary>
        /// Becomes an absolute path once Initialize prefixes FileSystem.AppPath. There is only one
        /// backup file, which works because StartTransfer allows just one transfer at a time.
        /// </summary>
        private static string               LWFTP_BACKUP_FILE = "\\lwftp.backup";

        private static System.Threading.Thread mainThread;
        /// <summary>
        /// Set by Shutdown and polled by the worker loop after each wake-up; the 100 ms tick makes
        /// sure the loop wakes up to see it.
        /// </summary>
        private static bool                     stopThread   = false;
        /// <summary>
        /// Set only after the worker thread has built its queue, timer and watchdog, and cleared
        /// only at the end of its cleanup; Initialize and Shutdown poll this flag.
        /// </summary>
        private static bool                     isRunning    = false;
        private static System.Threading.Timer   tmPeriodic;
        /// <summary>
        /// FIFO queue filled by the timer and LON callbacks and drained by the worker; every Add
        /// and RemoveAt happens inside lock(eventList).
        /// </summary>
        private static List<TaskEvent>          eventList;
        private static AutoResetEvent           autoEvent;
        /// <summary>
        /// Transfer timeout counter. Each tick passes it to Utility.IsTimerExpired, and
        /// StopTransfer sets it to 0 when the transfer ends.
        /// </summary>
        private static UInt32                   tmOperationTimeout;

        /// <summary>
        /// State of the single active transfer. file_stream is null when idle, and a non-null
        /// stream means a transfer is in progress.
        /// </summary>
        private static LWFTPData                mFtpData;
        /// <summary>
        /// The array position of each entry is the file index that clients send as two big-endian
        /// bytes, so reordering entries changes the protocol numbering. Index 0 gets special
        /// treatment: FileOpen skips the backup for it and FileClose skips closing logic for it.
        /// </summary>
        private static LWFTPFileDirectory[]     LWFTPFileDir =
        {
            new LWFTPFileDirectory() { Info = "Firmware Update",
                                       FilePath = FileSystem.FW_UPDATE_FILE,
                                       Mode = FileMode.WriteOnly,
                                       RemoveAfterDownload = false,
                                       OnFileUpload = null,
                                       OnFileDownload = null  },
            new LWFTPFileDirectory() { Info = "Sys Config",
                                       FilePath = FileSystem.SYS_CONFIG_FILE,
                                       Mode = FileMode.ReadWrite,
                                       RemoveAfterDownload = true,
                                       OnFileUpload = new FileUploadHandler(SysConfig.OnFileUpload),
                                       OnFileDownload = new FileDonwloadHandler(SysConfig.OnFileDownload) },
            new LWFTPFileDirectory() { Info = "LON Config",
                                       FilePath = FileSystem.LON_CONFIG_FILE,
                                       Mode = FileMode.ReadWrite,
                                       RemoveAfterDownload = false,
                                       OnFileUpload = null,
                                       OnFileDownload = null },
            new LWFTPFileDirectory() { Info = "COM2 Driver Config",
                                       FilePath = FileSystem.COM1_CONFIG_FILE,
                                       Mode = FileMode.ReadWrite,
                                       RemoveAfterDownload = false,
                                       OnFileUpload = null,
                                       OnFileDownload = null },
            new LWFTPFileDirectory() { Info = "COM3 Driver Config",
                                       FilePath = FileSystem.COM2_CONFIG_FILE,
                                       Mode = FileMode.ReadWrite,
                                       RemoveAfterDownload = false,
                                       OnFileUpload = null,
                                       OnFileDownload = null },
            new LWFTPFileDirectory() { Info = "TBS Driver Config",
                                       FilePath = FileSystem.TBS_CONFIG_FILE,
                                       Mode = FileMode.ReadWrite,
                                       RemoveAfterDownload = false,
                                       OnFileUpload = null,
                                       OnFileDownload = null }
        };
        #endregion

        #region "NESTED TYPES/CLASSES"  

        /// <summary>
        /// Address of the node that owns the current transfer; later result and packet messages
        /// from any other address are ignored.
        /// </summary>
        private struct ClientAddr
        {
            public byte domain_id;
            public byte node_id;
            public byte subnet_id;

            public ClientAddr(byte domain, byte subnet, byte node)
            {
                domain_id = domain;
                subnet_id = subnet;
                node_id   = node;
            }

            /// <summary>
            /// Equal only when domain, subnet and node all match.
            /// </summary>
            public bool Compare(ClientAddr addr)
            {
                if (domain_id != addr.domain_id)
                    return false;

                if (subnet_id != addr.subnet_id)
                    return false;

                if (node_id != addr.node_id)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Values are the first payload byte, Data[0]. Nop is stored by StopTransfer to mark that
        /// no command is active.
        /// </summary>
        private enum FtpCommand
        {
            FtpResult    = 0x00,
            FtpFileInfo  = 0x01,
            FtpPut       = 0x02,
            FtpGet       = 0x03,
            FtpPacket    = 0x04,
            Nop          = 0xFF
        }

        /// <summary>
        /// Result codes sent back as the third byte of an FtpResult reply; a client also sends them
        /// to acknowledge packets during a get.
        /// </summary>
        private enum FtpResult
        {
            Ok            = 0x00,
            BadMsgFormat  = 0x01,
            BadFileIndex  = 0x02,
            BadFileMode   = 0x03,
            Busy          = 0x04,
            FileOpenError = 0x05,
            Unexpected    = 0xFF
        }

        /// <summary>
        /// Access allowed on a table entry, checked by StartTransfer: WriteOnly refuses get and
        /// ReadOnly refuses put. The value is also reported in file info.
        /// </summary>
        private enum FileMode
        {
            ReadWrite     = 0x00,
            ReadOnly      = 0x01,
            WriteOnly     = 0x02
        }

        /// <summary>
        /// file_pos is the stream offset where the last packet sent began, so a retry can re-read
        /// it. pkt_sequence is the last sequence sent (get) or the last one accepted (put).
        /// </summary>
        private struct LWFTPData
        {
            public FileStream   file_stream;
            public int          file_index;
            public FtpCommand   active_cmd;
            public UInt32       file_pos;
            public bool         end_of_file;
            public int          pkt_sequence;
            public ClientAddr   client_addr;
        }

        /// <summary>
        /// Queue item: either a timer tick or a received LWFTP message waiting to be processed on
        /// the worker thread.
        /// </summary>
        private class TaskEvent
        {
            public enum EventType
            {
                ET_TICK = 0,
                ET_MSG  = 1,
            }
            private TaskEvent.EventType m_type;
            private LonSerialDriver.LonMsgIn m_msg;

            #region "CONSTRUCTORS"
            public TaskEvent(TaskEvent.EventType event_type)
            {
                m_type = event_type;
            }

            public TaskEvent(TaskEvent.EventType event_type, LonSerialDriver.LonMsgIn msg)
            {
                m_type = event_type;
                m_msg  = msg;
            }

            #endregion

            #region "INTERNAL FUNCTIONS"
            public TaskEvent.EventType Type
            {
                get { return m_type; }
            }

            public LonSerialDriver.LonMsgIn Msg
            {
                get { return m_msg; }
            }
                
            #endregion
        }

        /// <summary>
        /// The upload handler receives the table index after a successful put. The download handler
        /// is called before file info is built.
        /// </summary>
        public delegate void FileUploadHandler(int file_index);
        public delegate void FileDonwloadHandler();

        /// <summary>
        /// One row of the file table. The two handlers are optional and are skipped when null.
        /// </summary>
        private struct LWFTPFileDirectory
        {
            public string              Info;
            public string              FilePath;
            public FileMode            Mode;
            public bool                RemoveAfterDownload;
            public FileUploadHandler   OnFileUpload;
            public FileDonwloadHandler OnFileDownload;
        }
        #endregion

        #region "SYSTEM FUNCTIONS"

        /// <summary>
        /// Starts the worker thread, then polls isRunning up to 50 times at 100 ms intervals (about
        /// 5 s). Returns 0 once running, -1 on timeout, and -255 if starting the thread throws.
        /// </summary>
        public static int Initialize()
        {
            try
            {                
                // Rewrites the static path in place, so the prefix is applied on each call of this
                // method.
                LWFTP_BACKUP_FILE = FileSystem.AppPath + LWFTP_BACKUP_FILE;

                mainThread = new System.Threading.Thread(new System.Threading.ThreadStart(LonFtpThread));
                stopThread = false;
                mainThread.Start();
                for (int n = 0; n < 50; n++)
                {
                    if (isRunning)
                    {
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Driver is running");
                        return 0;
                    }
                    System.Threading.Thread.Sleep(100);
                }
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Driver is not running - TIMEOUT");
                return -1;
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Driver initialization error : {0}\r\n{1}", e.Message, e.StackTrace));
                return -255;
            }
        }

        /// <summary>
        /// Asks the worker to stop and waits up to 50 × 100 ms for it to clear isRunning. After
        /// that wait it returns whether or not the thread has finished.
        /// </summary>
        public static void Shutdown()
        {
            stopThread = true;
            for (int n = 50; isRunning && n > 0; n--)
            {
                System.Threading.Thread.Sleep(100);
            }
            return; // just for debug purpose (allow to place a breakpoint before return)
        }

        public static bool IsRunning
        {
            get
            {
                return isRunning;
            }
        }

        #endregion

        #region "PUBLIC FUNCTIONS"

        /// <summary>
        /// Called with each received LON message. Only LWFTP messages are queued, and a malformed
        /// one is refused at once from the calling thread. Messages are dropped while the worker's
        /// queue or event does not exist.
        /// </summary>
        public static void OnLonMessage(LonSerialDriver.LonMsgIn msg)
        {            
            if (eventList == null || autoEvent == null)
                return;

            if (msg.Code == LWFTP_MSG_CODE)
            {
                // Data[1] must equal the whole payload length, counting the command and length
                // bytes. For example, a 4-byte file-info request must carry 4 in Data[1].
                if (msg.Data.Length < 2 || msg.Data[1] != msg.Data.Length)
                {
                    SendResult(msg, FtpResult.BadMsgFormat);
                    return;
                }
                // Parsing is done on the worker thread; this only queues the message and wakes the
                // worker.
                TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_MSG, msg);
                lock (eventList) { eventList.Add(ev); }
                autoEvent.Set();                
            }
        }

        #endregion

        #region "PRIVATE FUNCTIONS"

        /// <summary>
        /// This event should theoretically happens each 100ms 
        /// </summary>
        private static void OnTickExpired(Object state)
        {
            if (eventList == null || autoEvent == null)
                return;

            // The tick carries no data; its only job is to make the worker run the transfer
            // timeout check.
            TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_TICK);
            lock (eventList)
            {
                eventList.Add(ev);
            }
            autoEvent.Set();
        }

        /// <summary>
        /// Worker thread body. The outer loop restarts the wait after the inner catch logs an
        /// exception, so one bad message does not end the thread. The finally block tears
        /// everything down in an order that lets callers know the thread is gone.
        /// </summary>
        private static void LonFtpThread()
        {
            TaskEvent ev;
            try
            {
                autoEvent = new AutoResetEvent(false);
                eventList = new List<TaskEvent>();

                tmPeriodic = new System.Threading.Timer(new System.Threading.TimerCallback(OnTickExpired),
                                                        null,
                                                        System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                // The timer is created stopped and then started with a due time of 0 and a 100 ms
                // period, so the first tick is queued right away.
                tmPeriodic.Change(0, 100);

                Watchdog.Create(WD_NAME, 10000, true);
                Watchdog.Start(WD_NAME);

                // Set only after the queue and event exist, so OnLonMessage can no longer drop
                // messages once Initialize reports success.
                isRunning = true;

                // Starts idle: no open stream and no file index.
                mFtpData.file_stream = null;
                mFtpData.file_index  = -1;

                while (stopThread == false)
                {
                    try
                    {
                        // The AutoResetEvent can collapse several Set calls into one wake-up, so
                        // each wake-up drains the whole queue instead of taking one event.
                        while (autoEvent.WaitOne())
                        {
                            if (stopThread)
                                break;
                            while (eventList.Count > 0)
                            {
                                Watchdog.Refresh(WD_NAME);
                                lock (eventList)
                                {
                                    // Takes events in arrival order, so packets and
                                    // acknowledgements are handled in the order they were
                                    // received.
                                    ev = eventList[0]; // get earliest event                           
                                    eventList.RemoveAt(0);
                                }

                                if (ev.Type == TaskEvent.EventType.ET_TICK)
                                {
                                    // Runs on every tick whether or not a transfer is active. When
                                    // the counter has expired, the transfer is stopped with
                                    // rollback, restoring the backup of a file that was being put.
                                    if (Utility.IsTimerExpired(ref tmOperationTimeout))
                                    {
                                        OEConsole.DebugLine("LWFTP - Operation aborted by timeout");
                                        StopTransfer(true);
                                    }    
                                }

                                else if (ev.Type == TaskEvent.EventType.ET_MSG)
                                {
                                    // Data[0] selects the command, and OnLonMessage has already
                                    // checked that Data[1] matches the length. Handlers read
                                    // Data[2] onward directly; an exception from a message that is
                                    // too short is caught and logged by the catch below.
                                    switch ((FtpCommand)ev.Msg.Data[0])
                                    {
                                        case FtpCommand.FtpFileInfo:
                                        {
                                            // File index as a big-endian pair. For example,
                                            // Data[2]=0x00 and Data[3]=0x02 give 2, the "LON
                                            // Config" entry.
                                            int fileIndex = 256 * ev.Msg.Data[2] + ev.Msg.Data[3];
                                            SendFileInfo(ev.Msg, fileIndex);
                                        }
                                        break;

                                        case FtpCommand.FtpGet:
                                            // The reply to a get request is the first data packet
                                            // itself, not a result message.
                                            if (StartTransfer(ev.Msg, FtpCommand.FtpGet))
                                                SendPacket(ev.Msg, false);
                                        break;

                                        case FtpCommand.FtpPut:
                                            // A put is acknowledged with Ok; after that the client
                                            // sends FtpPacket messages.
                                            if (StartTransfer(ev.Msg, FtpCommand.FtpPut))
                                                SendResult(ev.Msg, FtpResult.Ok);
                                        break;

                                        case FtpCommand.FtpResult:
                                            // During a get, the client acknowledges each packet
                                            // with an FtpResult. These are accepted only while a
                                            // get is active, only from its owner, and only while a
                                            // stream is open.
                                            if (mFtpData.active_cmd != FtpCommand.FtpGet)
                                                break;

                                            if (mFtpData.client_addr.Compare(new ClientAddr(ev.Msg.Domain, ev.Msg.Subnet, ev.Msg.Node)) == false)
                                                break;

                                            if (mFtpData.file_stream == null)
                                                break;

                                            // Ok moves to the next packet, or finishes if the
                                            // packet just acknowledged carried EOF. Any other code
                                            // makes SendPacket resend the same bytes with the same
                                            // sequence.
                                            if (ev.Msg.Data[2] == 0x00)
                                            {
                                                if (mFtpData.end_of_file == true)
                                                {
                                                    StopTransfer(false);
                                                    break;
                                                }                                                
                                                SendPacket(ev.Msg, false);
                                            }
                                            else
                                                SendPacket(ev.Msg, true);
                                            break;

                                        case FtpCommand.FtpPacket:
                                            if (mFtpData.active_cmd != FtpCommand.FtpPut)
                                                break;

                                            if (mFtpData.client_addr.Compare(new ClientAddr(ev.Msg.Domain, ev.Msg.Subnet, ev.Msg.Node)) == false)
                                                break;

                                            // A packet for a put is written only while the file is
                                            // open; otherwise the client is told Unexpected.
                                            if (mFtpData.file_stream != null)
                                                ProcessPacket(ev.Msg);
                                            else
                                                SendResult(ev.Msg, FtpResult.Unexpected);
                                            break;

                                        default:
                                            break; 
                                    }
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
                    }
                }
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
            }
            finally
            {
                // The queue and event are set to null so the callbacks return early. isRunning is
                // cleared last, so Shutdown's wait covers the whole cleanup.
                if (tmPeriodic != null)
                    tmPeriodic.Dispose();
                eventList  = null;
                autoEvent  = null;
                Watchdog.Stop(WD_NAME);
                isRunning  = false;
            }
        }

        /// <summary>
        /// Builds the 3-byte reply: the FtpResult command, length 3 and the code. It goes
        /// unacknowledged to the sender's subnet/node with the sender's authentication flag.
        /// </summary>
        private static void SendResult(LonSerialDriver.LonMsgIn msg_in, FtpResult result)
        {
            LonSerialDriver.LonMsgOut  msgOut = new LonSerialDriver.LonMsgOut();
            msgOut.Code = LWFTP_MSG_CODE;
            msgOut.Authenticated = msg_in.Authenticated;
            msgOut.Service = LonSerialDriver.LonServiceType.UnAckd;
            msgOut.Tag = 0;
            msgOut.Format = LonSerialDriver.AddrFormat.SubnetNode;
            msgOut.Domain = msg_in.Domain;
            msgOut.Subnet = msg_in.Subnet;
            msgOut.Node = msg_in.Node;
            msgOut.Data = new byte[3];
            msgOut.Data[0] = (byte)FtpCommand.FtpResult;
            msgOut.Data[1] = 0x03;
            msgOut.Data[2] = (byte)result;
            LON.SendMSG(msgOut);
        }

        /// <summary>
        /// Replies with a 41-byte (0x29) info record for a table entry: index, mode, 4-byte
        /// big-endian size and a 32-byte zero-padded description. An out-of-range index or any
        /// exception is answered with a result code instead.
        /// </summary>
        private static void SendFileInfo(LonSerialDriver.LonMsgIn msg_in, int index)
        {
            try
            {
                LonSerialDriver.LonMsgOut msgOut = new LonSerialDriver.LonMsgOut();

                if (index >= LWFTPFileDir.Length)
                {
                    SendResult(msg_in, FtpResult.BadFileIndex);
                    return;
                }

                // The entry's download handler runs before the file is measured, so the reported
                // size is taken after the handler returns.
                if (LWFTPFileDir[index].OnFileDownload != null)
                    LWFTPFileDir[index].OnFileDownload.Invoke();

                msgOut.Code = LWFTP_MSG_CODE;
                msgOut.Authenticated = msg_in.Authenticated;
                msgOut.Service = LonSerialDriver.LonServiceType.UnAckd;
                msgOut.Tag = 0;
                msgOut.Format = LonSerialDriver.AddrFormat.SubnetNode;
                msgOut.Domain = msg_in.Domain;
                msgOut.Subnet = msg_in.Subnet;
                msgOut.Node = msg_in.Node;
                msgOut.Data = new byte[1 + 1 + 2 + 1 + 4 + 32];
                msgOut.Data[0] = (byte)FtpCommand.FtpFileInfo;
                msgOut.Data[1] = 0x29;
                msgOut.Data[2] = (byte)((index >> 8) & 0xFF);
                msgOut.Data[3] = (byte)(index & 0xFF);
                msgOut.Data[4] = (byte)LWFTPFileDir[index].Mode;
                FileInfo finfo = new FileInfo(LWFTPFileDir[index].FilePath);    
                // A missing file is reported with size 0. For example, a 1000-byte file gives
                // bytes 00 00 03 E8.
                if (finfo.Exists)
                {
                    UInt32 Len = (UInt32)finfo.Length;
                    msgOut.Data[5] = (byte)((Len >> 24) & 0xFF);
                    msgOut.Data[6] = (byte)((Len >> 16) & 0xFF);
                    msgOut.Data[7] = (byte)((Len >>  8) & 0xFF);
                    msgOut.Data[8] = (byte)((Len >>  0) & 0xFF);
                }
                else
                {
                    msgOut.Data[5] = 0x00;
                    msgOut.Data[6] = 0x00;
                    msgOut.Data[7] = 0x00;
                    msgOut.Data[8] = 0x00;
                }
                // Descriptions longer than 32 characters are cut off, and each character is
                // narrowed to a single byte.
                for (int n = 0; n < 32; n++)
                    msgOut.Data[9 + n] = (byte)((n < LWFTPFileDir[index].Info.Length) ? LWFTPFileDir[index].Info[n] : 0x00);
                LON.SendMSG(msgOut);
            }
            catch
            {
                SendResult(msg_in, FtpResult.Unexpected);
            }            
        }

        /// <summary>
        /// Sends the next packet of a get, or resends the previous one when retry is true. Any
        /// exception, including a null stream, is swallowed and nothing is sent.
        /// </summary>
        private static void SendPacket(LonSerialDriver.LonMsgIn msg_in, bool retry)
        {
            try
            {                
                LonSerialDriver.LonMsgOut msgOut = new LonSerialDriver.LonMsgOut();

                // A retry moves the stream back to where the last packet started and keeps the
                // same sequence number.
                if (retry)
                {
                    mFtpData.file_stream.Seek(mFtpData.file_pos, SeekOrigin.Begin);
                }
                else
                {
                    // A new packet records its starting offset for a later retry and advances the
                    // sequence from 1 to 15 and then back to 0. Because StartTransfer sets it to
                    // 0, the first packet is numbered 1.
                    mFtpData.file_pos = (UInt32)mFtpData.file_stream.Position;
                    if (++mFtpData.pkt_sequence > MASK_SEQUENCE)
                        mFtpData.pkt_sequence = 0;
                }

                // Size is at most 80 bytes. For example, a 200-byte file goes out as 80, 80 and 40
                // bytes, and the third packet carries the EOF flag.
                byte nbBytes = (byte)Math.Min(LWFTP_PACKET_SIZE, (mFtpData.file_stream.Length - mFtpData.file_stream.Position));

                msgOut.Code = LWFTP_MSG_CODE;
                msgOut.Authenticated = msg_in.Authenticated;
                msgOut.Service = LonSerialDriver.LonServiceType.UnAckd;
                msgOut.Tag = 0;
                msgOut.Format = LonSerialDriver.AddrFormat.SubnetNode;
                msgOut.Domain = msg_in.Domain;
                msgOut.Subnet = msg_in.Subnet;
                msgOut.Node = msg_in.Node;
                msgOut.Data = new byte[nbBytes + 3];
                msgOut.Data[0] = (byte)FtpCommand.FtpPacket;
                msgOut.Data[1] = (byte)(nbBytes + 3);
                msgOut.Data[2] = (byte)mFtpData.pkt_sequence;
                mFtpData.file_stream.Read(msgOut.Data, 3, nbBytes);

                // EOF is set when this read reaches the end of the stream. An empty file therefore
                // goes out as a single 3-byte packet with EOF set.
                if (mFtpData.file_stream.Position == mFtpData.file_stream.Length)
                {
                    mFtpData.end_of_file = true;
                    msgOut.Data[2] |= MASK_EOF;
                }
                else
                {
                    mFtpData.end_of_file = false;
                    msgOut.Data[2] &= (byte)(~MASK_EOF & 0xFF);
                }
                
                LON.SendMSG(msgOut);
                // Each sent packet reloads the timeout; the client's acknowledgement has to arrive
                // before it expires.
                tmOperationTimeout = LWFTP_TIMEOUT;                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks a get or put request and opens its file. It answers Busy, BadFileIndex,
        /// BadFileMode or FileOpenError and returns false on failure, and returns true without
        /// replying on success so the caller can send its own reply.
        /// </summary>
        private static bool StartTransfer(LonSerialDriver.LonMsgIn msg_in, FtpCommand cmd)
        {
            FileStream file;
            
            // Only one transfer exists at a time, across all clients.
            if (mFtpData.file_stream != null) // file is already use by another client...
            {
                SendResult(msg_in, FtpResult.Busy);
                return false;
            }
            
            int file_id = 256 * msg_in.Data[2] + msg_in.Data[3];
            if (file_id >= LWFTPFileDir.Length) // file index is out of range
            {
                SendResult(msg_in, FtpResult.BadFileIndex);
                return false;
            }

            // Mode check: a get needs read access and a put needs write access. ReadWrite allows
            // both.
            if ((cmd == FtpCommand.FtpGet && LWFTPFileDir[file_id].Mode == FileMode.WriteOnly) ||
                (cmd == FtpCommand.FtpPut && LWFTPFileDir[file_id].Mode == FileMode.ReadOnly))
            {
                SendResult(msg_in, FtpResult.BadFileMode);
                return false;
            }

            // An empty file is created when the target is missing, so a get still opens and
            // returns a single empty EOF packet. FileSystem.ConfigPath is created first if it does
            // not exist.
            if (System.IO.File.Exists(LWFTPFileDir[file_id].FilePath) == false) // create the file if not existing
            {
                if (System.IO.Directory.Exists(FileSystem.ConfigPath) == false)
                    System.IO.Directory.CreateDirectory(FileSystem.ConfigPath);
                file = System.IO.File.Create(LWFTPFileDir[file_id].FilePath);
                if (file != null) file.Close();
            }

            file = FileOpen(file_id, cmd);
            if (file == null)
            {
                SendResult(msg_in, FtpResult.FileOpenError);
                return false;
            }

            mFtpData.file_stream = file;
            mFtpData.file_index  = file_id;
            mFtpData.active_cmd  = cmd;
            mFtpData.file_pos    = (UInt32)mFtpData.file_stream.Position;
            mFtpData.end_of_file = false;
            mFtpData.pkt_sequence= 0;
            // The requester's address becomes the transfer owner; replies from other nodes are
            // ignored until StopTransfer.
            mFtpData.client_addr = new ClientAddr(msg_in.Domain, msg_in.Subnet, msg_in.Node);
            tmOperationTimeout   = LWFTP_TIMEOUT;

            OEConsole.DebugLine(string.Format("LWFTP - Start file [{0}]", LWFTPFileDir[file_id].FilePath));
            return true;
        }

        /// <summary>
        /// Ends the current transfer. The timeout is cleared first so a later tick cannot abort
        /// again.
        /// </summary>
        private static void StopTransfer(bool rollback)
        {
            tmOperationTimeout = 0;
            // FileClose reads file_index and active_cmd, so it has to run before they are reset
            // below.
            FileClose(rollback);
            mFtpData.file_stream = null;
            mFtpData.file_index  = -1;
            mFtpData.active_cmd  = FtpCommand.Nop;
        }

        /// <summary>
        /// Handles one put packet. The payload after the 3 header bytes is appended unless the
        /// sequence repeats the last accepted one, and every packet is acknowledged.
        /// </summary>
        private static void ProcessPacket(LonSerialDriver.LonMsgIn msg_in)
        {
            try
            {
                // A repeated sequence means the client resent a packet whose acknowledgement was
                // lost, so it is acknowledged but not written again. pkt_sequence is 0 after
                // StartTransfer, so a first packet numbered 0 would be skipped as a repeat.
                if ((msg_in.Data[2] & MASK_SEQUENCE) != mFtpData.pkt_sequence)
                {
                    mFtpData.file_stream.Write(msg_in.Data, 3, msg_in.Data.Length - 3);
                    mFtpData.pkt_sequence = (byte)(msg_in.Data[2] & MASK_SEQUENCE);
                }

                SendResult(msg_in, FtpResult.Ok);
                tmOperationTimeout = LWFTP_TIMEOUT;

                // The EOF flag closes the file only after Ok has been sent, which runs the upload
                // handler through FileClose.
                if ((msg_in.Data[2] & MASK_EOF) > 0)
                    StopTransfer(false);
            }
            catch
            {
                // A failed write gets Unexpected but keeps the transfer open and reloads the
                // timer, so the client can retry before the timeout rolls it back.
                SendResult(msg_in, FtpResult.Unexpected);
                tmOperationTimeout = LWFTP_TIMEOUT;
            }
        }

        /// <summary>
        /// Opens the file for reading (get) or truncates it for writing (put). Returns null and
        /// logs when the index is out of range or the open fails.
        /// </summary>
        private static FileStream FileOpen(int file_id, FtpCommand cmd)
        {
            string filename = "";
            try
            {
                if (file_id >= LWFTPFileDir.Length)
                    return null;

                filename = LWFTPFileDir[file_id].FilePath;
                if (cmd == FtpCommand.FtpPut)
                {
                    // Index 0 is never backed up. A failed backup is only logged and the put goes
                    // ahead.
                    if (file_id > 0)
                    {
                        if (FileBackup(filename) == false)
                            OEConsole.DebugLine(string.Format("LWFTP - Unable to backup file [{0}]", filename));
                    }
                    // FileMode.Create truncates the existing file, which is why the backup has to
                    // be taken before this line.
                    return System.IO.File.Open(filename, System.IO.FileMode.Create);
                }
                return System.IO.File.OpenRead(filename);
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Unable to open file [{0}] : {1}", filename, e.Message));
                OEConsole.WriteLine(string.Format("LWFTP - Unable to open file [{0}] : {1}", filename, e.Message));
                return null;
            }
        }

        /// <summary>
        /// Closes the active stream. With rollback it restores the backup; otherwise it reports
        /// success and runs the upload handler after a put. The backup is then deleted, and
        /// downloaded files marked RemoveAfterDownload are removed.
        /// </summary>
        private static void FileClose(bool rollback)
        {
            string filename = "";
            try
            {
                if (mFtpData.file_stream != null)
                    mFtpData.file_stream.Close();

                // Index 0 and the idle value -1 skip restore, upload handling and backup removal.
                // The finally block still runs, and for -1 its table lookup throws into the empty
                // catch.
                if (mFtpData.file_index <= 0 || mFtpData.file_index >= LWFTPFileDir.Length)
                    return;

                filename = LWFTPFileDir[mFtpData.file_index].FilePath;
                // Restore is also attempted on a rolled-back get. FileRestore returns false when
                // no backup exists.
                if (rollback == true)
                {
                    if (mFtpData.active_cmd == FtpCommand.FtpPut)
                        SysLog.Write(SysLog.LogType.Warning, MODULE_NAME, string.Format("File [{0}] not uploaded (action failed or aborted)", filename));
                    if (FileRestore(filename))
                    {
                        OEConsole.DebugLine(string.Format("LWFTP - File [{0}] restored", filename));
                    }
                    else
                    {
                        SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Unable to restore file [{0}]", filename));
                        OEConsole.DebugLine(string.Format("LWFTP - Unable to restore file [{0}]", filename));
                    }
                }
                else
                {
                    OEConsole.DebugLine(string.Format("LWFTP - Transfer terminated (File [{0}])", filename));
                    // The upload handler runs only after a complete, non-rolled-back put, once the
                    // stream has been closed.
                    if (mFtpData.active_cmd == FtpCommand.FtpPut)
                    {
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, string.Format("File [{0}] successfully uploaded", filename));
                        if (LWFTPFileDir[mFtpData.file_index].OnFileUpload != null)
                            LWFTPFileDir[mFtpData.file_index].OnFileUpload.Invoke(mFtpData.file_index);
                    }
                }
                // The backup is removed at the end of every transfer that reaches this line, so a
                // later rollback cannot restore an older copy.
                if (System.IO.File.Exists(LWFTP_BACKUP_FILE))
                    System.IO.File.Delete(LWFTP_BACKUP_FILE);
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Unable to close file [{0}] : {1}", filename, e.Message));
                OEConsole.WriteLine(string.Format("LWFTP - Unable to close file [{0}] : {1}", filename, e.Message));
            }
            finally
            {
                try
                {
                    // Only the Sys Config entry is marked for removal, and only after a get.
                    // filename is set here because index 1 passes the range check.
                    if (LWFTPFileDir[mFtpData.file_index].RemoveAfterDownload && mFtpData.active_cmd == FtpCommand.FtpGet)
                        System.IO.File.Delete(filename);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Copies the target over the single backup file. Returns false when the target does not
        /// exist or the copy throws.
        /// </summary>
        private static bool FileBackup(string file_name)
        {
            try
            {
                if (System.IO.File.Exists(file_name))
                {
                    System.IO.File.Copy(file_name, LWFTP_BACKUP_FILE, true);
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Copies the backup back over the target and deletes it. This needs both files to exist,
        /// and any failure returns false.
        /// </summary>
        private static bool FileRestore(string file_name)
        {
            try
            {
                if (System.IO.File.Exists(LWFTP_BACKUP_FILE) && System.IO.File.Exists(file_name))
                {
                    System.IO.File.Copy(LWFTP_BACKUP_FILE, file_name, true);
                    System.IO.File.Delete(LWFTP_BACKUP_FILE);
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }
        #endregion
    }
}
