/*
 * Runs a single-client TCP server on its own thread that takes binary commands and answers with
 * fixed-length replies. Initialize starts GtwThread, which accepts one socket at a time, polls it
 * and passes each Receive to HandleIncomingMessage. That method can first run a challenge through
 * GTWAuthentication, then checks each command's length and the busy state, writes to the FilesSQL
 * stores or calls AccessControlTask, and replies through the Send helpers. A client counts as
 * connected only after a keep-alive. Two one-shot timers end a silent connection or abandon a
 * batched insert sequence. All state is static and shared by this thread, the timer callbacks and
 * Shutdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;

namespace ZallaNex
{
    /// <summary>
    /// Provides functions to send/receive commands to the Omnia Gateway using OmniServer proprietary protocol
    /// </summary>
    public static class GTWComm
    {
        #region PRIVATE_FIELDS

        /// <summary>
        /// MODULE_NAME tags every SysLog and console line written here, and WD_NAME is the key
        /// passed to every Watchdog call, so Create, Stop, Start and Refresh all act on the same
        /// entry.
        /// </summary>
        private const string MODULE_NAME = "GTWComm";
        private const string WD_NAME = "GTWComm - Watchdog";

        /// <summary>
        /// Each message type has a CODE, the value of byte 0, and a LEN, the total byte count
        /// including that code byte. Incoming commands must match their LEN exactly or they get
        /// E_INVALID_LEN. CMD_RESULT is the 3-byte reply built by SendResponse: code, echoed
        /// command, result.
        /// </summary>
        private const int CMD_RESULT_CODE = 0x00;
        private const int CMD_RESULT_LEN = 3;

        /// <summary>
        /// FS_STATE is the 29-byte record sent in reply to a valid keep-alive; SendFSState fixes
        /// the meaning of each byte.
        /// </summary>
        private const int FS_STATE_CODE = 0x01;
        private const int FS_STATE_LEN = 29;

        /// <summary>
        /// A keep-alive is the code byte plus six date-time bytes: years since 1900, month, day,
        /// hour, minute and second, which the handler writes to the system clock.
        /// </summary>
        private const int KEEP_ALIVE_CODE = 0x02;
        private const int KEEP_ALIVE_LEN = 7;

        /// <summary>
        /// CONFIG_GATE is the code, a gate index and 26 bytes of settings decoded field by field in
        /// the CONFIG_GATE case, with the last field ending at byte 27.
        /// </summary>
        private const int CONFIG_GATE_CODE = 0x03;
        private const int CONFIG_GATE_LEN = 28;

        /// <summary>
        /// INSERT_BADGE carries an 8-byte badge number at offset 1, then PIN, reader mask, two
        /// dates, options, access level and two arrays of 2-byte IDs at fixed offsets parsed in the
        /// INSERT_BADGE case.
        /// </summary>
        private const int INSERT_BADGE_CODE = 0x04;
        private const int INSERT_BADGE_LEN = 92;

        /// <summary>
        /// REMOVE_BADGE is the code plus the 8-byte badge number read with BitConverter.ToUInt64 at
        /// offset 1, so 1 + 8 = 9.
        /// </summary>
        private const int REMOVE_BADGE_CODE = 0x05;
        private const int REMOVE_BADGE_LEN = 9;

        /// <summary>
        /// START and END commands are the code byte alone. They open and close a batch that buffers
        /// inserts in memory until the END command writes them together.
        /// </summary>
        private const int START_UPDATE_BADGE_CODE = 0x06;
        private const int START_UPDATE_BADGE_LEN = 1;

        private const int END_UPDATE_BADGE_CODE = 0x07;
        private const int END_UPDATE_BADGE_LEN = 1;

        /// <summary>
        /// INSERT_TIMETABLE holds a 2-byte ID at offset 1, followed by 8 slots of 5 bytes each
        /// starting at offset 3.
        /// </summary>
        private const int INSERT_TIMETABLE_CODE = 0x08;
        private const int INSERT_TIMETABLE_LEN = 83;

        /// <summary>
        /// The timetable, exception and festivity removes are all the code plus a 2-byte ID at
        /// offset 1, so 1 + 2 = 3.
        /// </summary>
        private const int REMOVE_TIMETABLE_CODE = 0x09;
        private const int REMOVE_TIMETABLE_LEN = 3;

        private const int START_UPDATE_TIMETABLE_CODE = 0x0A;
        private const int START_UPDATE_TIMETABLE_LEN = 1;

        private const int END_UPDATE_TIMETABLE_CODE = 0x0B;
        private const int END_UPDATE_TIMETABLE_LEN = 1;

        /// <summary>
        /// INSERT_EXCEPTION holds a 2-byte ID, 10-byte from/to slots starting at offset 3, and a
        /// 2-byte enable bitmask at offsets 163 and 164.
        /// </summary>
        private const int INSERT_EXCEPTION_CODE = 0x0C;
        private const int INSERT_EXCEPTION_LEN = 165;

        private const int REMOVE_EXCEPTION_CODE = 0x0D;
        private const int REMOVE_EXCEPTION_LEN = 3;

        private const int START_UPDATE_EXCEPTION_CODE = 0x0E;
        private const int START_UPDATE_EXCEPTION_LEN = 1;

        private const int END_UPDATE_EXCEPTION_CODE = 0x0F;
        private const int END_UPDATE_EXCEPTION_LEN = 1;

        /// <summary>
        /// INSERT_FESTIVITY is the ID at 1-2, one date at 3-5, start time at 6-7, end time at 8-9
        /// and a periodic flag at 10, which gives 11 bytes.
        /// </summary>
        private const int INSERT_FESTIVITY_CODE = 0x10;
        private const int INSERT_FESTIVITY_LEN = 11;

        private const int REMOVE_FESTIVITY_CODE = 0x11;
        private const int REMOVE_FESTIVITY_LEN = 3;

        private const int START_UPDATE_FESTIVITY_CODE = 0x12;
        private const int START_UPDATE_FESTIVITY_LEN = 1;

        private const int END_UPDATE_FESTIVITY_CODE = 0x13;
        private const int END_UPDATE_FESTIVITY_LEN = 1;

        /// <summary>
        /// The gate commands (open door, reset APB, reset PIN error, reset first access) are each
        /// the code plus a one-byte gate index, checked against GateConfig.MAX_GATES.
        /// </summary>
        private const int CMD_OPEN_DOOR_CODE = 0x14;
        private const int CMD_OPEN_DOOR_LEN = 2;

        /// <summary>
        /// QUERY_EVENT is only the code byte. It is answered with an 18-byte FS_EVENT record that
        /// the client acknowledges with a 2-byte CONFIRM_EVENT.
        /// </summary>
        private const int QUERY_EVENT_CODE = 0x15;
        private const int QUERY_EVENT_LEN = 1;

        private const int FS_EVENT_CODE = 0x16;
        private const int FS_EVENT_LEN = 18;

        private const int CONFIRM_EVENT_CODE = 0x17;
        private const int CONFIRM_EVENT_LEN = 2;

        private const int CMD_REBOOT_CODE = 0x18;
        private const int CMD_REBOOT_LEN = 1;

        private const int CMD_RESET_APB_CODE = 0x19;
        private const int CMD_RESET_APB_LEN = 2;

        private const int CMD_RESET_PIN_ERROR_CODE = 0x1A;
        private const int CMD_RESET_PIN_ERROR_LEN = 2;

        /// <summary>
        /// CMD_REWIND_EVENT is the code plus the same six date-time bytes as a keep-alive. Events
        /// from that moment on are cleared of their notified mark.
        /// </summary>
        private const int CMD_REWIND_EVENT_CODE = 0x1B;
        private const int CMD_REWIND_EVENT_LEN = 7;

        private const int CMD_RESET_FIRST_ACCESS_CODE = 0x1C;
        private const int CMD_RESET_FIRST_ACCESS_LEN = 2;

        private const int AUTH_REQ_CODE = 0xF0;          // Auth Proc request
        private const int AUTH_REQ_LEN = 17;              // Auth Proc request length

        private const int AUTH_RESP_CODE = 0xF1;          // Auth Proc response
        private const int AUTH_RESP_LEN = 17;             // Auth Proc response length

        /// <summary>
        /// Both waits are in milliseconds and used as one-shot timer due times. INIT_WAIT_TIME
        /// bounds each wait for data before the first keep-alive; SEQUENCE_WAIT_TIME bounds the gap
        /// between messages of a batch.
        /// </summary>
        private static int INIT_WAIT_TIME = 3000;
        private static int SEQUENCE_WAIT_TIME = 3000;

        /// <summary>
        /// Size of the receive buffer and of the data and out_buf arrays. One Receive call reads at
        /// most this many bytes and is handled as exactly one command.
        /// </summary>
        private static int BUF_SIZE = 256;

        /// <summary>
        /// The listener is stopped after every session and restarted at the top of the loop, so
        /// only one client is served at a time.
        /// </summary>
        private static System.Net.Sockets.TcpListener gtwServer;
        private static System.Threading.Thread mainThread;
        /// <summary>
        /// Set by Shutdown and read by the polling loops in GtwThread. Initialize clears it before
        /// starting a new thread.
        /// </summary>
        private static bool stopThread = false;
        /// <summary>
        /// Set true by GtwThread once the listener and timers exist and false in its finally block.
        /// Initialize and Shutdown both poll it through IsRunning.
        /// </summary>
        private static bool isRunning;

        /// <summary>
        /// tmKeepAlive arms KeepAliveExpired and tmSequence arms SequenceExpired. Both are created
        /// disarmed and re-armed with Change(dueTime, -1), which makes each firing one-shot.
        /// </summary>
        private static System.Threading.Timer tmKeepAlive;
        private static System.Threading.Timer tmSequence;      // keep track of break in transmission

        /// <summary>
        /// Written by the timer callbacks on thread-pool threads and polled by GtwThread.
        /// abortConnection ends the current wait or session; abortSequence asks the main loop to
        /// discard an open batch.
        /// </summary>
        private static bool abortConnection;
        private static bool abortSequence;

        /// <summary>
        /// Active batch. SEQ_NONE means inserts go straight to FilesSQL and other commands are
        /// allowed. Any other value makes most commands reply E_BUSY, except inserts of the
        /// matching kind.
        /// </summary>
        private static Sequence sequenceFlag;
        /// <summary>
        /// Scratch holder for an event read from FilesSQL while SendEvent or SendFSState fills
        /// out_buf.
        /// </summary>
        private static Event tempEvent;
        /// <summary>
        /// Index of the event last sent by SendEvent, or -1 when none is awaiting confirmation.
        /// CONFIRM_EVENT marks it notified only when it is 0 or more.
        /// </summary>
        private static long sentEvent = -1;

        /// <summary>
        /// One buffer per batch kind. Each is cleared by its START command and by AbortSequence,
        /// and is handed whole to the store's Add(list, true) on its END command.
        /// </summary>
        private static System.Collections.Generic.List<Badge> badgeUpdateArray = new List<Badge>();
        private static System.Collections.Generic.List<TimeTable> timetableUpdateArray = new List<TimeTable>();
        private static System.Collections.Generic.List<ACException> exceptionUpdateArray = new List<ACException>();
        private static System.Collections.Generic.List<Festivity> festivityUpdateArray = new List<Festivity>();

        /// <summary>
        /// out_buf is reused by every send helper, each of which overwrites only the bytes it
        /// sends. This works because all sends happen on the GtwThread.
        /// </summary>
        private static byte[] out_buf = new byte[BUF_SIZE];
        /// <summary>
        /// data and data_len hold the command being executed. With authentication on, they also
        /// keep the command that arrived before the challenge until the AUTH_RESP that releases it.
        /// </summary>
        private static byte[] data = new byte[BUF_SIZE];
        private static int data_len;

        /// <summary>
        /// True after a challenge has been sent. An AUTH_RESP arriving while it is false is dropped
        /// without a reply.
        /// </summary>
        private static bool waitAuth;
        private static Version swVersion;

        /// <summary>
        /// Copied out by value through the Client property. Connected is set by the first valid
        /// keep-alive and cleared on every exit path of a session.
        /// </summary>
        private static ClientInfo clientInfo;
        #endregion

        #region Public_Subclasses

        /// <summary>
        /// Result code of a command executed by a client
        /// </summary>
        public enum CmdResult : int
        {
            /// <summary>
            /// Command executed
            /// </summary>
            E_OK = 0,         // Command executed
            /// <summary>
            /// ZallaNex is busy, command can't be executed
            /// </summary>
            E_BUSY = 1,       // ZallaNex is busy, command not executed
            /// <summary>
            /// Error updating date and time
            /// </summary>
            E_UPDATE_DATE_TIME = 2,   // Error updating date and time
            /// <summary>
            /// Error writing in internal memory
            /// </summary>
            E_WRITE_MEMORY = 3, // Error writing in internal memory
            /// <summary>
            /// Argument of the command is invalid
            /// </summary>
            E_INVALID_ARG = 4, // Argument of the command is invalid
            /// <summary>
            /// Invalid data length of the command
            /// </summary>
            E_INVALID_LEN = 5, // Invalid data length of the command
            /// <summary>
            /// Internal memory is full
            /// </summary>
            E_MEM_FULL = 6, // Internal memory is full
            /// <summary>
            /// Unexpected error
            /// </summary>
            E_UNEXPECTED = 7 // Unexpected error
        }
        
        /// <summary>
        /// Sequence that can be executed at the same time
        /// </summary>
        public enum Sequence : int
        {
            /// <summary>
            /// No active sequence
            /// </summary>
            SEQ_NONE = 0x00,
            /// <summary>
            /// Badge insert sequence
            /// </summary>
            SEQ_BADGE = 0x01,
            /// <summary>
            /// TimeTable insert sequence
            /// </summary>
            SEQ_TIMETABLE = 0x02,
            /// <summary>
            /// Exception insert sequence
            /// </summary>
            SEQ_EXCEPTION = 0x03,
            /// <summary>
            /// Festivity insert sequence
            /// </summary>
            SEQ_FESTIVITY = 0x04
        }
        
        /// <summary>
        /// Information about the current connected client
        /// </summary>
        public struct ClientInfo
        {
            /// <summary>
            /// IP address and port of the client
            /// </summary>
            public string Endpoint;
            /// <summary>
            /// Server local time at the time of conenction
            /// </summary>
            public DateTime ConnectionTime;
            /// <summary>
            /// Is client connected
            /// </summary>
            public bool Connected;
        }

        /// <summary>
        /// Omni Server version information
        /// </summary>
        private struct Version
        {
            /// <summary>
            /// Filled from the executing assembly's version in GtwThread and sent as bytes 2 to 4
            /// of FS_STATE. Each part is cast to byte, so a part of 300 would be sent as 44.
            /// </summary>
            public byte Major;
            public byte Minor;
            public byte Build;
        }
        #endregion

        #region INTERFACE_FUNCTIONS

        /// <summary>
        /// Initialize the OmniGTW Communication (OmniServer) Task
        /// </summary>
        /// <returns>
        /// 0 if is running, negative if error
        /// </returns>
        public static int Initialize()
        {
            // Starts GtwThread, then polls IsRunning every 100 ms up to 50 times, about 5 s. It
            // returns 0 once running, -1 on timeout and -255 if setup throws. On timeout the
            // started thread is left as it is.
            try
            {
                // Init Lib SSL authentication data
                GTWAuthentication.AuthenticationKey = SysConfig.AuthKey;

                // Cleared before the thread starts. After an earlier Shutdown, the new thread's
                // while (!stopThread) loop would otherwise end at once.
                stopThread = false;
                mainThread = new Thread(GtwThread);
                mainThread.Start();

                // IsRunning turns true only after GtwThread has built its timers and listener, so
                // a 0 return means the listener object exists.
                for (int i = 0; i < 50; i++)
                {
                    if (IsRunning)
                    {
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Task is running");
                        return 0; // task running
                    }
                    else
                        Thread.Sleep(100);
                }
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Task is not running - TIMEOUT.");
                return -1;  // time out, task not running
            }
            catch (Exception ex)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Task initialization error. {0}", ex.Message));
                return -255;
            }
        }

        /// <summary>
        /// Shutdown the task
        /// </summary>
        public static void Shutdown()
        {
            // The flag is only seen by GtwThread's polling loops and the top of its outer loop, so
            // a thread blocked in AcceptSocket does not notice it here.
            stopThread = true;

            // Waits up to 20 x 100 ms = 2 s for GtwThread's finally block to clear isRunning.
            for (int i = 20; (isRunning) && (i > 0); i--)
            {
                System.Threading.Thread.Sleep(100);
            }

            try
            {
                // Still running means the thread is most likely blocked in AcceptSocket. Stopping
                // the listener makes that call throw, the inner catch handles it quietly because
                // stopThread is set, and the outer loop then exits.
                if (isRunning) 
                    gtwServer.Stop();
            }
            catch { }
            finally
            {
                // Forced false even if the thread has not finished, so IsRunning reports stopped
                // once Shutdown returns.
                isRunning = false;
            }

            return;
        }

        /// <summary>
        /// Indicate if the task is running
        /// </summary>
        public static bool IsRunning { get { return isRunning; } }

        /// <summary>
        /// Get the connected client information
        /// </summary>
        public static ClientInfo Client { get { return clientInfo; } }
        #endregion

        #region TASK_MAIN

        /// <summary>
        /// called when keepalive timer expire
        /// </summary>
        /// <param name="state"></param>
        private static void KeepAliveExpired(Object state)
        {
            SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Keep Alive timer expired.");
            // Runs on a timer thread. It only raises the flag, which the polling loops in
            // GtwThread check every 10 ms or so to close the session.
            abortConnection = true;
        }

        /// <summary>
        /// called when a sequence timer expire
        /// </summary>
        /// <param name="state"></param>
        private static void SequenceExpired(Object state)
        {
            // Only raises the flag. The main loop calls AbortSequence when no data is pending and
            // a batch is open, so the list is never cleared while a command is being handled.
            abortSequence = true;
        }

        /// <summary>
        /// Thread TASK - omniserver
        /// </summary>
        private static void GtwThread()
        {
            // buf is local and reused for every Receive. HandleIncomingMessage copies what it
            // needs into the static data array.
            byte[] buf = new byte[BUF_SIZE];
            int readLen;
            Socket s = null;
            string txtMessage;

            try
            {
                // The version parts are read once per thread start and kept for every later
                // FS_STATE reply.
                swVersion.Major = (byte) Assembly.GetExecutingAssembly().GetName().Version.Major;
                swVersion.Minor = (byte) Assembly.GetExecutingAssembly().GetName().Version.Minor;
                swVersion.Build = (byte) Assembly.GetExecutingAssembly().GetName().Version.Build;

                // Both timers start disarmed (due time -1). Each connection arms them with Change
                // and disarms them on close.
                abortConnection = false;
                abortSequence = false;
                tmKeepAlive = new System.Threading.Timer(KeepAliveExpired, null, -1, -1);
                tmSequence = new System.Threading.Timer(SequenceExpired, null, -1, -1);

                HW.SetLed(HW.LedType.Led_USER, HW.LedState.Led_Off);
                // The listener binds to every local address on the configured port. Start is
                // called inside the loop, so a bind failure is caught and retried after the 1 s
                // sleep rather than ending the thread.
                gtwServer = new TcpListener(IPAddress.Any, SysConfig.OmniGTWPort);
                Watchdog.Create(WD_NAME, 5000, true);

                // Set only after the timers, listener and watchdog exist; Initialize waits for
                // this.
                isRunning = true;

                while (!stopThread)
                {
                    try
                    {
                        // Restarted on each pass because the listener is stopped after every
                        // session.
                        gtwServer.Start();
                        // A batch never survives a reconnect: the flag is reset here. The buffered
                        // lists are left as they are and are cleared by the next START command.
                        sequenceFlag = Sequence.SEQ_NONE;

                        Thread.Sleep(1000);
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Waiting for a connection ...");
                        // Stopped because AcceptSocket blocks with no Refresh calls until a client
                        // arrives. It is started again right after a connection is accepted.
                        Watchdog.Stop(WD_NAME);

                        // Blocks until a client connects, or throws when Shutdown stops the
                        // listener.
                        s = gtwServer.AcceptSocket();
                        s.Blocking = true;

                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Connection established ...");

                        Thread.Sleep(5);
                        Watchdog.Start(WD_NAME);

                        // ---------------------------------------------------------------------------
                        // Consider connection as terminated if we do not get a keep alive message in the predefined wait time
                        // ---------------------------------------------------------------------------
                        do
                        {
                            // Handshake phase: each wait for data is limited to INIT_WAIT_TIME.
                            // Messages other than keep-alive are dropped until one succeeds, and
                            // the loop repeats until clientInfo.Connected is true.
                            abortConnection = false;
                            tmKeepAlive.Change(INIT_WAIT_TIME, -1);

                            readLen = 0;
                            // Polling Available instead of a blocking Receive keeps the thread
                            // able to see abortConnection and stopThread and to refresh the
                            // watchdog every 10 ms.
                            while ((!abortConnection) && (!stopThread))
                            {
                                if (s.Available > 0)
                                {
                                    // A single Receive is treated as a whole message. Two commands
                                    // arriving in one read, or one command split over two reads,
                                    // reach the handler as one buffer with the combined or partial
                                    // length.
                                    readLen = s.Receive(buf, BUF_SIZE, SocketFlags.None);
                                    break;
                                }
                                else
                                {
                                    Thread.Sleep(10);
                                    Watchdog.Refresh(WD_NAME);
                                    continue;
                                }
                            }

                            // exit if break in communication or application reset
                            if (readLen <= 0)
                            {
                                // readLen stays 0 when the wait ends by timeout or shutdown, so
                                // the session is closed without entering the main loop.
                                break;
                            }

                            // Handle incoming message
                            HandleIncomingMessage(ref s, buf, readLen);

                            // --------------------------------------
                            // A client is connected !
                            // --------------------------------------
                        } while ( !clientInfo.Connected );

                        // skip the main loop if communication broke before the client connected
                        if (readLen > 0)
                        {
                            // update client info
                            clientInfo.ConnectionTime = DateTime.Now;
                            // Recorded only once the keep-alive has succeeded, so Client shows no
                            // endpoint for a socket that never completed the handshake.
                            clientInfo.Endpoint = s.RemoteEndPoint.ToString();

                            HW.SetLed(HW.LedType.Led_USER, HW.LedState.Led_Green);

                            // if client is connected => process message 
                            // ---------------------------------------------------------------------------
                            // Main Loop
                            // Consider connection as terminated if time without receiving is expired
                            // Wait Keep Alive messages 
                            // ---------------------------------------------------------------------------
                            txtMessage = string.Format("Connection accepted from client [{0}]", clientInfo.Endpoint);
                            OEConsole.WriteLine(string.Format("\n\r{0} - {1}", MODULE_NAME, txtMessage));
                            SysLog.Write(SysLog.LogType.Info, MODULE_NAME, txtMessage);
                            
                            // When connection is terminated or task shutdown 
                            abortConnection = false;
                            // From here on the silence limit is SysConfig.OmniGTWTimeout instead
                            // of INIT_WAIT_TIME.
                            tmKeepAlive.Change(SysConfig.OmniGTWTimeout, -1);

                            // Main loop of the communictation
                            while ((!abortConnection) && (!stopThread))
                            {
                                // polling
                                if (s.Available > 0)
                                {
                                    // Every received message, whatever its code or result,
                                    // restarts the keep-alive timer just below, so any traffic
                                    // keeps the session alive.
                                    readLen = s.Receive(buf, BUF_SIZE, SocketFlags.None);
                                    
                                    // Handle incoming message
                                    HandleIncomingMessage(ref s, buf, readLen);

                                    // Restart KeepAlive on every message received
                                    abortConnection = false;
                                    tmKeepAlive.Change(SysConfig.OmniGTWTimeout, -1);
                                }

                                // Check current sequence expired
                                else if ((sequenceFlag != Sequence.SEQ_NONE) && (abortSequence))
                                {
                                    // Reached only when no data is waiting. Afterwards the
                                    // keep-alive timer is restarted, so the abort does not also
                                    // close the session.
                                    AbortSequence();
                                    // Restart KeepAlive on every message received
                                    abortConnection = false;
                                    tmKeepAlive.Change(SysConfig.OmniGTWTimeout, -1);
                                }
                                else
                                {
                                    // Idle pause. It also sets how often the timer flags are seen:
                                    // about every 10 ms plus the time to refresh the watchdog.
                                    Thread.Sleep(10);
                                }

                                // Refreshed on every pass, including after a long
                                // HandleIncomingMessage call; the long FilesSQL calls inside it
                                // pause the watchdog themselves.
                                Watchdog.Refresh(WD_NAME);
                            }
                        }

                        // Closing communication with client
                        tmSequence.Change(-1, -1);
                        // Both timers are disarmed before the socket closes, so a late firing
                        // cannot set a flag that the next connection would read.
                        tmKeepAlive.Change(-1, -1);
                        s.Shutdown(SocketShutdown.Both);
                        s.Close();
                        // Cleared so the next client must send a keep-alive again before any other
                        // command is accepted.
                        clientInfo.Connected = false;
                        HW.SetLed(HW.LedType.Led_USER, HW.LedState.Led_Off);

                        // terminate connection
                        txtMessage = string.Format("Client [{0}] disconnected.", clientInfo.Endpoint);
                        OEConsole.WriteLine(string.Format("\n\r{0} - {1}", MODULE_NAME, txtMessage));
                        SysLog.Write(SysLog.LogType.Warning, MODULE_NAME, txtMessage);
                    }
                    catch (Exception ex)
                    {
                        // Any exception in a session, including a throw from a command handler,
                        // ends up here. It is treated as a dropped connection, and the outer loop
                        // goes back to listening.
                        tmSequence.Change(-1, -1);
                        tmKeepAlive.Change(-1, -1);
                        if (s != null)
                        {
                            s.Close();
                        }
                        clientInfo.Connected = false;
                        // While stopping, the throw comes from Shutdown stopping the listener
                        // under AcceptSocket and is not logged.
                        if (!stopThread)
                        {
                            txtMessage = string.Format("Socket Exception : {0}\n\r{1}", ex.Message, ex.StackTrace);
                            OEConsole.WriteLine(string.Format("{0} - {1}", MODULE_NAME, txtMessage));
                            SysLog.Write(SysLog.LogType.Error, MODULE_NAME, txtMessage);
                        }
                        HW.SetLed(HW.LedType.Led_USER, HW.LedState.Led_Off);
                    }

                    // Stopping the listener after each session drops any clients waiting to
                    // connect. The next pass starts listening again.
                    gtwServer.Stop();
                } // while
                
                if(s != null)
                {
                    s.Close();
                }
            }
            catch (Exception ex)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Exception. {0}\r\n{1}", ex.Message, ex.StackTrace));
                if (s != null)
                {
                    s.Close();
                }
            }
            finally
            {

                // Reached when the outer loop ends or setup throws. Disposing the timers ends
                // their callbacks for good, so a later Initialize creates new ones.
                if (tmKeepAlive != null)
                    tmKeepAlive.Dispose();

                if (tmSequence != null)
                    tmSequence.Dispose();

                Watchdog.Stop(WD_NAME);
                // Clearing isRunning here is what ends Shutdown's 2 s wait early.
                isRunning = false;
                gtwServer.Stop();
                
                HW.SetLed(HW.LedType.Led_USER, HW.LedState.Led_Off);
                clientInfo.Connected = false;
            }
        }

        /// <summary>
        /// Handle a message received from a client
        /// </summary>
        /// <param name="s">Socket to the client</param>
        /// <param name="msg_in">message read</param>
        /// <param name="len">length of message read</param>
        private static void HandleIncomingMessage( ref Socket s, byte[] msg_in, int len)
        {
            // use authentication wrapper
            if ((GTWAuthentication.Enabled) && (msg_in[0] != CONFIRM_EVENT_CODE))
            {
                // CONFIRM_EVENT skips the challenge, and so does every code when authentication is
                // off. Any other message is held in data and answered with a challenge, and it
                // runs only after a matching AUTH_RESP passes the check below.
                if (msg_in[0] == AUTH_RESP_CODE)
                {
                    // A response nobody asked for is ignored, which leaves any held command
                    // untouched.
                    if (!waitAuth)
                        return;

                    // The check reads the response from offset 1. On success the method falls
                    // through and runs the command held in data, not the AUTH_RESP bytes.
                    if (!GTWAuthentication.VerifyAuthenticationData(msg_in, 1))
                    {
                        // A failed check drops the held command with no reply. The client must
                        // send it again to get a new challenge.
                        waitAuth = false;
                        return;
                    }
                }
                else
                {
                    // Each new command replaces the held one. Only the most recent command before
                    // an AUTH_RESP runs.
                    msg_in.CopyTo(data, 0);
                    data_len = len;

                    // The challenge is sent before waitAuth is set. A reply cannot be handled
                    // between the two because both run on this thread.
                    SendAuthRequest(ref s);
                    waitAuth = true;
                    return;
                }
            }
            else
            {
                // Copy output buffer
                msg_in.CopyTo(data, 0);
                // Without a challenge, the incoming bytes become the current command at once.
                data_len = len;
            }

            // read command
            byte cmd = data[0];

            // ignore command if not connected
            if ((!clientInfo.Connected) && (cmd != KEEP_ALIVE_CODE))
            {
                // Before the handshake, every command other than keep-alive is dropped with no
                // reply. This includes CONFIRM_EVENT, even though it skips authentication.
                return;
            }

            // A code that matches no case gets no reply at all; the main loop still restarts the
            // keep-alive timer.
            switch (cmd)
            {
                // --------------------------------------
                // KEEPALIVE REQUEST
                // --------------------------------------
                case KEEP_ALIVE_CODE:

                    // check command
                    if (data_len != KEEP_ALIVE_LEN)
                    {
                        // The keep-alive is the only command checked before Connected is set, so a
                        // wrong length here keeps the handshake loop waiting.
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // set date time
                    if (SysConfig.SetSystemTime(new DateTime(data[1] + 1900, data[2], data[3], data[4], data[5], data[6])) != true)
                    {
                        // Reached when SetSystemTime reports failure. Bytes the DateTime
                        // constructor rejects, such as month 13, throw instead; that throw is not
                        // caught here and ends the session through the catch in GtwThread.
                        SendResponse(ref s, cmd, CmdResult.E_UPDATE_DATE_TIME);
                    }
                    else
                    {
                        // A valid keep-alive is answered with the full FS_STATE record instead of
                        // a 3-byte result.
                        SendFSState(ref s);
                    }

                    // Set even when the clock update failed, so the E_UPDATE_DATE_TIME reply still
                    // completes the handshake.
                    clientInfo.Connected = true;

                    return;

                // --------------------------------------
                // QUERY EVENT
                // --------------------------------------
                case QUERY_EVENT_CODE:
                    
                    // check command
                    if (data_len != QUERY_EVENT_LEN)
                    {
                        // Queries are refused with E_BUSY while a batch is open, so sentEvent
                        // cannot change in the middle of a batch.
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }
                    
                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // SendEvent records in sentEvent which event went out; a later CONFIRM_EVENT
                    // acts on that value.
                    SendEvent(ref s);
                    break;

                // --------------------------------------
                // CONFIRM EVENT
                // --------------------------------------
                case CONFIRM_EVENT_CODE:

                    // Check command
                    if (data_len != CONFIRM_EVENT_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // success
                    if (data[1] == 0)
                    {
                        // data[1] == 0 means the client accepted the event. Any other value clears
                        // sentEvent without marking, so the event stays un-notified in FilesSQL.
                        if (sentEvent >= 0)
                            FilesSQL.EventsSQL.MarkEventAsNotified(sentEvent);
                    }

                    // clear sentEvent
                    sentEvent = -1;

                    // E_OK is sent even when there was no event to mark or the client rejected it.
                    SendResponse(ref s, cmd, CmdResult.E_OK);
                    break;

                // --------------------------------------
                // CLEAR NOTIFY BEFORE DATE
                // --------------------------------------
                case CMD_REWIND_EVENT_CODE:

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // Here the busy check comes before the length check, so a rewind of any length
                    // during a batch gets E_BUSY.
                    if (data_len == CMD_REWIND_EVENT_LEN)
                    {
                        try
                        {
                            // Same layout as a keep-alive; a byte of 100 in data[1] means year
                            // 2000. Values the constructor rejects land in the catch below as
                            // E_INVALID_ARG.
                            DateTime date = new DateTime(data[1] + 1900, data[2], data[3], data[4], data[5], data[6]);

                            // Paused around ClearNotifyFromDate, which runs on this thread without
                            // Refresh calls.
                            Watchdog.Stop(WD_NAME);

                            if (FilesSQL.EventsSQL.ClearNotifyFromDate(date) == DataFile.FileResult.FILEOK)
                                SendResponse(ref s, cmd, CmdResult.E_OK);
                            else
                                SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);

                            Watchdog.Start(WD_NAME);
                        }
                        catch
                        {
                            // A throw from ClearNotifyFromDate also lands here, and Watchdog.Start
                            // is then skipped; the next Refresh in the main loop keeps running.
                            SendResponse(ref s, cmd, CmdResult.E_INVALID_ARG);
                        }
                    }
                    else
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);

                    break;

                // --------------------------------------
                // CONFIG GATE
                // --------------------------------------
                case CONFIG_GATE_CODE:

                    // Check command
                    if (data_len != CONFIG_GATE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // check params
                    if (data[1] >= GateConfig.MAX_GATES)
                    {
                        // The gate index is zero-based and must be below MAX_GATES. Settings are
                        // only read after this check.
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_ARG);
                        return;
                    }

                    // The remaining bytes are unpacked at fixed offsets. The 2-byte and 4-byte
                    // fields use BitConverter, which follows the host's byte order; for example
                    // bytes 7 and 8 give UnlockTime.
                    GateConfig cfg = new GateConfig();

                    cfg.Function = (GateConfig.GateFuntion)data[2];

                    cfg.ID_Mode[0] = (GateConfig.IDMode)data[3];
                    cfg.ID_Mode[1] = (GateConfig.IDMode)data[4];

                    cfg.AccessLevel[0] = data[5];
                    cfg.AccessLevel[1] = data[6];

                    cfg.UnlockTime = BitConverter.ToUInt16(data, 7);
                    cfg.MaxOpenTime = BitConverter.ToUInt16(data, 9);
                    cfg.MaxTransactionTime = BitConverter.ToUInt16(data, 11);
                    cfg.PreAlarmTime = BitConverter.ToUInt16(data, 13);

                    cfg.AlarmMask = BitConverter.ToUInt16(data, 15);
                    // EventMask is the only 4-byte field and covers offsets 17 to 20, so
                    // SilentAlarm follows at 21.
                    cfg.EventMask = BitConverter.ToUInt32(data, 17);

                    cfg.SilentAlarm = (GateConfig.SilentAlm)data[21];

                    cfg.LocalAPB = (GateConfig.LocalApb)data[22];
                    cfg.LocalAPBTime = BitConverter.ToUInt16(data, 23);

                    cfg.MaxPinError = data[25];
                    cfg.PinErrorLockTime = BitConverter.ToUInt16(data, 26);

                    // Enum fields are cast without range checks, so unknown byte values are stored
                    // as they are.
                    if (FilesSQL.GateConfigSQL.Save(data[1], cfg) != DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                        break;
                    }

                    // The gate is re-initialised only after a successful save. On a failed save
                    // the gate keeps its current state and the client gets E_WRITE_MEMORY.
                    AccessControlTask.InitGateState(data[1], true);
                    SendResponse(ref s, cmd, CmdResult.E_OK);

                    break;

                // --------------------------------------
                // INSERT BADGE
                // --------------------------------------
                case INSERT_BADGE_CODE:

                    // Check command
                    if (data_len != INSERT_BADGE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if ((sequenceFlag != Sequence.SEQ_NONE) && (sequenceFlag != Sequence.SEQ_BADGE))
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // parsing fields
                    Badge b = new Badge();

                    // Offsets: badge number 1-8, PIN 9-12, reader mask 13-14, then dates at 15-19
                    // and 20-24. Each date is years since 1900, month, day, hour, minute, and
                    // seconds are always 0.
                    b.BadgeNr = BitConverter.ToUInt64(data, 1);
                    b.PinNr = BitConverter.ToUInt32(data, 1 + 8);

                    b.ReaderMask = BitConverter.ToUInt16(data, 1 + 12);
                    try
                    {
                        // An invalid date replies E_INVALID_ARG and returns before the sequence
                        // timer is re-armed, so a bad record inside a batch does not extend its
                        // deadline.
                        b.ValidFrom = new DateTime(data[15] + 1900, data[16], data[17], data[18], data[19], 0);
                        b.ValidTo = new DateTime(data[20] + 1900, data[21], data[22], data[23], data[24], 0);
                    }
                    catch
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_ARG);
                        return;
                    }

                    // Options at 25-26 and access level at 27. The eight timetable IDs fill 28-43
                    // in steps of 2 and the eight exception IDs fill 60-75.
                    b.Options = BitConverter.ToUInt16(data, 25);
                    b.AccessLevel = data[27];
                    b.TimeTableID[0] = BitConverter.ToUInt16(data, 28);
                    b.TimeTableID[1] = BitConverter.ToUInt16(data, 30);
                    b.TimeTableID[2] = BitConverter.ToUInt16(data, 32);
                    b.TimeTableID[3] = BitConverter.ToUInt16(data, 34);
                    b.TimeTableID[4] = BitConverter.ToUInt16(data, 36);
                    b.TimeTableID[5] = BitConverter.ToUInt16(data, 38);
                    b.TimeTableID[6] = BitConverter.ToUInt16(data, 40);
                    b.TimeTableID[7] = BitConverter.ToUInt16(data, 42);

                    b.ExceptionID[0] = BitConverter.ToUInt16(data, 60);
                    b.ExceptionID[1] = BitConverter.ToUInt16(data, 62);
                    b.ExceptionID[2] = BitConverter.ToUInt16(data, 64);
                    b.ExceptionID[3] = BitConverter.ToUInt16(data, 66);
                    b.ExceptionID[4] = BitConverter.ToUInt16(data, 68);
                    b.ExceptionID[5] = BitConverter.ToUInt16(data, 70);
                    b.ExceptionID[6] = BitConverter.ToUInt16(data, 72);
                    b.ExceptionID[7] = BitConverter.ToUInt16(data, 74);

                    DataFile.FileResult addResult;

                    // Inside a batch the badge is only buffered and re-arms the 3000 ms gap timer,
                    // so the E_OK reply means it was queued, not stored.
                    if (sequenceFlag == Sequence.SEQ_BADGE)
                    {
                        badgeUpdateArray.Add(b);
                        tmSequence.Change(SEQUENCE_WAIT_TIME, -1);
                        addResult = DataFile.FileResult.FILEOK;
                    }
                    else
                    {
                        // Outside a batch each badge is written at once, and the store's result
                        // becomes the reply below.
                        addResult = FilesSQL.BadgesSQL.Add(b);
                    }

                    // The store results map to replies as follows: FILEOK gives E_OK,
                    // EFILEEXCEPTION gives E_UNEXPECTED, EFILEFULL gives E_MEM_FULL, and anything
                    // else gives E_WRITE_MEMORY.
                    if (addResult == DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                        break;
                    }

                    if (addResult == DataFile.FileResult.EFILEEXCEPTION)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);
                        break;
                    }

                    if (addResult == DataFile.FileResult.EFILEFULL)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_MEM_FULL);
                        break;
                    }

                    SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    break;

                // --------------------------------------
                // REMOVE BADGE
                // --------------------------------------
                case REMOVE_BADGE_CODE:

                    // Check command
                    if (data_len != REMOVE_BADGE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // Removes are refused during any batch, because they go straight to the store
                    // while the batch is still buffered.
                    var res = FilesSQL.BadgesSQL.Remove(BitConverter.ToUInt64(data, 1));
                    if (res == DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                        break;
                    }

                    if (res == DataFile.FileResult.EFILEEXCEPTION)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);
                        break;
                    }

                    // Any result other than FILEOK or EFILEEXCEPTION, for example a badge that was
                    // not found, is reported as E_WRITE_MEMORY.
                    SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    break;

                // --------------------------------------
                // START UPDATE BADGE
                // --------------------------------------
                case START_UPDATE_BADGE_CODE:

                    // Check command
                    if (data_len != START_UPDATE_BADGE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // The timer is armed before the flag is set. If no insert or END arrives
                    // within 3000 ms, SequenceExpired fires and the main loop discards the batch.
                    tmSequence.Change(SEQUENCE_WAIT_TIME, -1);
                    sequenceFlag = Sequence.SEQ_BADGE;
                    abortSequence  = false;
                    // Clearing here drops anything left in the list from an earlier batch that
                    // ended by reconnect.
                    badgeUpdateArray.Clear();

                    SendResponse(ref s, cmd, CmdResult.E_OK);
                    break;

                // --------------------------------------
                // END UPDATE BADGE
                // --------------------------------------
                case END_UPDATE_BADGE_CODE:

                    // Check command
                    if (data_len != END_UPDATE_BADGE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // An END that does not match the open batch, or arrives with no batch open,
                    // gets no reply.
                    if (sequenceFlag != Sequence.SEQ_BADGE)
                        break;

                    // The timer is disarmed first so it cannot abort the batch while the bulk
                    // write is running.
                    tmSequence.Change(-1, -1);
                    Watchdog.Stop(WD_NAME);

                    // The whole buffered list goes to the store in one call. On failure
                    // AbortSequence clears the list and flag, and the client must send the batch
                    // again.
                    if (FilesSQL.BadgesSQL.Add(badgeUpdateArray, true) != DataFile.FileResult.FILEOK)
                    {
                        AbortSequence();
                        SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    }
                    else
                    {
                        sequenceFlag = Sequence.SEQ_NONE;
                        abortSequence = false;
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                    }

                    Watchdog.Start(WD_NAME);
                    break;

                // --------------------------------------
                // INSERT TIMETABLE
                // --------------------------------------
                case INSERT_TIMETABLE_CODE:

                    // Check command
                    if (data_len != INSERT_TIMETABLE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if ((sequenceFlag != Sequence.SEQ_NONE) && (sequenceFlag != Sequence.SEQ_TIMETABLE))
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // parsing fields
                    TimeTable tt = new TimeTable();

                    // The ID is at 1-2. Slot i takes 5 bytes from 3 + 5*i: from hour, from minute,
                    // to hour, to minute, day mask. Slot 2, for example, uses bytes 13 to 17.
                    tt.ID = BitConverter.ToUInt16(data, 1);

                    for (int i = 0; i < 8; i++)
                    {
                        // TimeSpan accepts any hour and minute bytes without throwing, so this
                        // case has no E_INVALID_ARG path.
                        tt.From[i] = new TimeSpan(data[3 + 5 * i], data[4 + 5 * i], 0);
                        tt.To[i] = new TimeSpan(data[5 + 5 * i], data[6 + 5 * i], 0);
                        tt.DayMask[i] = data[7 + 5 * i];
                    }

                    DataFile.FileResult ttRes;

                    // Same batch rule as badges: buffer and re-arm the gap timer, or write
                    // straight to the store when no batch is open.
                    if (sequenceFlag == Sequence.SEQ_TIMETABLE)
                    {
                        timetableUpdateArray.Add(tt);
                        tmSequence.Change(SEQUENCE_WAIT_TIME, -1);
                        ttRes = DataFile.FileResult.FILEOK;
                    }
                    else
                    {
                        ttRes = FilesSQL.TimeTablesSQL.Add(tt);
                    }

                    if (ttRes == DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                        break;
                    }

                    if (ttRes == DataFile.FileResult.EFILEEXCEPTION)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);
                        break;
                    }

                    if (ttRes == DataFile.FileResult.EFILEFULL)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_MEM_FULL);
                        break;
                    }

                    SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    break;

                // --------------------------------------
                // REMOVE TIMETABLE
                // --------------------------------------
                case REMOVE_TIMETABLE_CODE:

                    // Check command
                    if (data_len != REMOVE_TIMETABLE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // The store result maps to a reply the same way as badge removal.
                    var ttRem = FilesSQL.TimeTablesSQL.Remove(BitConverter.ToUInt16(data, 1));
                    if (ttRem == DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                        break;
                    }

                    if (ttRem == DataFile.FileResult.EFILEEXCEPTION)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);
                        break;
                    }

                    SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    break;

                // --------------------------------------
                // START UPDATE TIMETABLE
                // --------------------------------------
                case START_UPDATE_TIMETABLE_CODE:

                    // Check command
                    if (data_len != START_UPDATE_TIMETABLE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // Opens a timetable batch with the same 3000 ms gap rule as badges.
                    tmSequence.Change(SEQUENCE_WAIT_TIME, -1);
                    sequenceFlag = Sequence.SEQ_TIMETABLE;
                    abortSequence = false;
                    timetableUpdateArray.Clear();

                    SendResponse(ref s, cmd, CmdResult.E_OK);
                    break;

                // --------------------------------------
                // END UPDATE TIMETABLE
                // --------------------------------------
                case END_UPDATE_TIMETABLE_CODE:

                    // Check command
                    if (data_len != END_UPDATE_TIMETABLE_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // A mismatched END is ignored without a reply, as for badges.
                    if (sequenceFlag != Sequence.SEQ_TIMETABLE)
                        break;

                    tmSequence.Change(-1, -1);
                    Watchdog.Stop(WD_NAME);

                    // Bulk write of the buffered timetables. A failure discards the batch through
                    // AbortSequence.
                    if (FilesSQL.TimeTablesSQL.Add(timetableUpdateArray, true) != DataFile.FileResult.FILEOK)
                    {
                        AbortSequence();
                        SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    }
                    else
                    {
                        sequenceFlag = Sequence.SEQ_NONE;
                        abortSequence = false;
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                    }

                    Watchdog.Start(WD_NAME);
                    break;

                // --------------------------------------
                // INSERT EXCEPTION
                // --------------------------------------
                case INSERT_EXCEPTION_CODE:

                    // Check command
                    if (data_len != INSERT_EXCEPTION_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if ((sequenceFlag != Sequence.SEQ_NONE) && (sequenceFlag != Sequence.SEQ_EXCEPTION))
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }
                    
                    DataFile.FileResult exRes;
                    // parsing fields
                    try
                    {
                        // The whole parse and store step sits in one try, so any throw, including
                        // from ExceptionsSQL.Add, becomes EDATAINVALID.
                        ACException ex = new ACException();

                        ex.ID = BitConverter.ToUInt16(data, 1);

                        // Slot i uses ten bytes at 3 + 10*i, five for From and five for To, in the
                        // form years since 1900, month, day, hour, minute. Slot 1, for example,
                        // takes From from 13-17 and To from 18-22.
                        for (int i = 0; i < ACException.NUM_EX_INTERVAL; i++)
                        {
                            // A year byte of 0 leaves that bound unset, so an empty slot needs no
                            // valid date bytes.
                            if (data[3 + 10 * i] != 0)
                                ex.From[i] = new DateTime(data[3 + 10 * i] + 1900, data[4 + 10 * i], data[5 + 10 * i], data[6 + 10 * i], data[7 + 10 * i], 0);
                            if (data[8 + 10 * i] != 0)
                                ex.To[i] = new DateTime(data[8 + 10 * i] + 1900, data[9 + 10 * i], data[10 + 10 * i], data[11 + 10 * i], data[12 + 10 * i], 0);
                            
                            // Enable bits: slots 0 to 7 use byte 163 and slots 8 and up use byte
                            // 164. With data[163] = 0x05, slots 0 and 2 are enabled; data[164] =
                            // 0x01 enables slot 8.
                            if (i < 8)
                                ex.Enabled[i] = ((data[163] & (1 << i)) > 0) ? true : false;
                            else
                                ex.Enabled[i] = ((data[164] & (1 << (i-8))) > 0) ? true : false;
                        }

                        // Same batch rule: buffer and re-arm the gap timer, or write straight to
                        // the store when no batch is open.
                        if (sequenceFlag == Sequence.SEQ_EXCEPTION)
                        {
                            exceptionUpdateArray.Add(ex);
                            tmSequence.Change(SEQUENCE_WAIT_TIME, -1);
                            exRes = DataFile.FileResult.FILEOK;
                        }
                        else
                        {
                            exRes = FilesSQL.ExceptionsSQL.Add(ex);
                        }
                    }
                    catch
                    {
                        // EDATAINVALID matches none of the checks below, so a bad date or a
                        // throwing store call is answered with E_WRITE_MEMORY.
                        exRes = DataFile.FileResult.EDATAINVALID;
                    }

                    if (exRes == DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                        break;
                    }

                    if (exRes == DataFile.FileResult.EFILEEXCEPTION)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);
                        break;
                    }

                    if (exRes == DataFile.FileResult.EFILEFULL)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_MEM_FULL);
                        break;
                    }

                    SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    break;

                // --------------------------------------
                // REMOVE EXCEPTION
                // --------------------------------------
                case REMOVE_EXCEPTION_CODE:

                    // Check command
                    if (data_len != REMOVE_EXCEPTION_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    var exRe = FilesSQL.ExceptionsSQL.Remove(BitConverter.ToUInt16(data, 1));
                    if (exRe == DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                        break;
                    }

                    if (exRe == DataFile.FileResult.EFILEEXCEPTION)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);
                        break;
                    }


                    SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    break;

                // --------------------------------------
                // START UPDATE EXCEPTION
                // --------------------------------------
                case START_UPDATE_EXCEPTION_CODE:

                    // Check command
                    if (data_len != START_UPDATE_EXCEPTION_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    tmSequence.Change(SEQUENCE_WAIT_TIME, -1);
                    sequenceFlag = Sequence.SEQ_EXCEPTION;
                    abortSequence = false;
                    exceptionUpdateArray.Clear();

                    SendResponse(ref s, cmd, CmdResult.E_OK);
                    break;

                // --------------------------------------
                // END UPDATE EXCEPTION
                // --------------------------------------
                case END_UPDATE_EXCEPTION_CODE:

                    // Check command
                    if (data_len != END_UPDATE_EXCEPTION_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    if (sequenceFlag != Sequence.SEQ_EXCEPTION)
                        break;

                    tmSequence.Change(-1, -1);
                    Watchdog.Stop(WD_NAME);

                    if (FilesSQL.ExceptionsSQL.Add(exceptionUpdateArray, true) != DataFile.FileResult.FILEOK)
                    {
                        AbortSequence();
                        SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    }
                    else
                    {
                        sequenceFlag = Sequence.SEQ_NONE;
                        abortSequence = false;
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                    }

                    Watchdog.Start(WD_NAME);
                    break;

                // --------------------------------------
                // INSERT FESTIVITY
                // --------------------------------------
                case INSERT_FESTIVITY_CODE:

                    // Check command
                    if (data_len != INSERT_FESTIVITY_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if ((sequenceFlag != Sequence.SEQ_NONE) && (sequenceFlag != Sequence.SEQ_FESTIVITY))
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    // parsing fields
                    Festivity fest = new Festivity();

                    // The ID is at 1-2. From and To share the date at bytes 3 to 5. With bytes 6
                    // to 9 = 8, 0, 12, 30 the period runs from 08:00 to 12:30 on that date.
                    fest.ID = BitConverter.ToUInt16(data, 1);
                    try
                    {
                        fest.From = new DateTime(data[3] + 1900, data[4], data[5], data[6], data[7], 0);
                        fest.To = new DateTime(data[3] + 1900, data[4], data[5], data[8], data[9], 0);
                    }
                    catch
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_ARG);
                        return;
                    }
                    // Any non-zero byte makes the festivity periodic.
                    fest.Periodic = Convert.ToBoolean(data[10]);

                    DataFile.FileResult fstRes;

                    if (sequenceFlag == Sequence.SEQ_FESTIVITY)
                    {
                        // Same batch rule as badges: buffer and re-arm the gap timer.
                        festivityUpdateArray.Add(fest);
                        tmSequence.Change(SEQUENCE_WAIT_TIME, -1);
                        fstRes = DataFile.FileResult.FILEOK;
                    }
                    else
                    {
                        fstRes = FilesSQL.FestivitiesSQL.Add(fest);
                    }

                    if (fstRes == DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                        break;
                    }

                    if (fstRes == DataFile.FileResult.EFILEEXCEPTION)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);
                        break;
                    }

                    if (fstRes == DataFile.FileResult.EFILEFULL)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_MEM_FULL);
                        break;
                    }

                    SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    break;

                // --------------------------------------
                // REMOVE FESTIVITY
                // --------------------------------------
                case REMOVE_FESTIVITY_CODE:

                    // Check command
                    if (data_len != REMOVE_FESTIVITY_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    var fstRe = FilesSQL.FestivitiesSQL.Remove(BitConverter.ToUInt16(data, 1));
                    if (fstRe == DataFile.FileResult.FILEOK)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                        break;
                    }
                    if (fstRe == DataFile.FileResult.EFILEEXCEPTION)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_UNEXPECTED);
                        break;
                    }

                    SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    break;

                // --------------------------------------
                // START UPDATE FESTIVITY
                // --------------------------------------
                case START_UPDATE_FESTIVITY_CODE:

                    // Check command
                    if (data_len != START_UPDATE_FESTIVITY_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check busy flag
                    if (sequenceFlag != Sequence.SEQ_NONE)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                        return;
                    }

                    tmSequence.Change(SEQUENCE_WAIT_TIME, -1);
                    sequenceFlag = Sequence.SEQ_FESTIVITY;
                    abortSequence = false;
                    festivityUpdateArray.Clear();

                    SendResponse(ref s, cmd, CmdResult.E_OK);
                    break;

                // --------------------------------------
                // END UPDATE FESTIVITY
                // --------------------------------------
                case END_UPDATE_FESTIVITY_CODE:

                    // Check command
                    if (data_len != END_UPDATE_FESTIVITY_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // A mismatched END is ignored without a reply, as for the other batches.
                    if (sequenceFlag != Sequence.SEQ_FESTIVITY)
                        break;

                    tmSequence.Change(-1, -1);
                    Watchdog.Stop(WD_NAME);

                    // Bulk write of the buffered festivities. A failure discards the batch through
                    // AbortSequence.
                    if (FilesSQL.FestivitiesSQL.Add(festivityUpdateArray, true) != DataFile.FileResult.FILEOK)
                    {
                        AbortSequence();
                        SendResponse(ref s, cmd, CmdResult.E_WRITE_MEMORY);
                    }
                    else
                    {
                        sequenceFlag = Sequence.SEQ_NONE;
                        abortSequence = false;
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                    }

                    Watchdog.Start(WD_NAME);
                    break;

                // --------------------------------------
                // OPEN DOOR
                // --------------------------------------
                case CMD_OPEN_DOOR_CODE:

                    // Check command
                    if (data_len != CMD_OPEN_DOOR_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check params
                    if (data[1] >= GateConfig.MAX_GATES)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_ARG);
                        return;
                    }

                    // There is no busy check here, so a door can be opened during a batch. A false
                    // result from RemoteOpenCmd is reported as E_BUSY.
                    if (AccessControlTask.RemoteOpenCmd(data[1]))
                    {
                        SendResponse(ref s, cmd, CmdResult.E_OK);
                    }
                    else
                    {
                        SendResponse(ref s, cmd, CmdResult.E_BUSY);
                    }

                    break;

                // --------------------------------------
                // REBOOT DEVICE
                // --------------------------------------
                case CMD_REBOOT_CODE:

                    // Check command
                    if (data_len != CMD_REBOOT_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // The reply goes out before the reboot. Reboot, APB reset, PIN error reset and
                    // first-access reset are all accepted during a batch.
                    SendResponse(ref s, cmd, CmdResult.E_OK);

                    // The 500 ms pause gives the reply time to leave the socket before
                    // SysBoot.Reboot runs.
                    Thread.Sleep(500);

                    SysBoot.Reboot(SysBoot.RebootRequest.OmniGTW);

                    break;

                // --------------------------------------
                // RESET APB LIST
                // --------------------------------------
                case CMD_RESET_APB_CODE:

                    // Check command
                    if (data_len != CMD_RESET_APB_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check params
                    if (data[1] >= GateConfig.MAX_GATES)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_ARG);
                        return;
                    }

                    // E_OK means only that the reset request was passed to AccessControlTask for
                    // that gate.
                    AccessControlTask.NotifyAPBListResetCmd(data[1]);
                    SendResponse(ref s, cmd, CmdResult.E_OK);

                    break;

                // --------------------------------------
                // RESET PIN ERROR LIST
                // --------------------------------------
                case CMD_RESET_PIN_ERROR_CODE:

                    // Check command
                    if (data_len != CMD_RESET_PIN_ERROR_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check params
                    if (data[1] >= GateConfig.MAX_GATES)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_ARG);
                        return;
                    }

                    AccessControlTask.NotifyPinErrorListResetCmd(data[1]);
                    SendResponse(ref s, cmd, CmdResult.E_OK);

                    break;

                // --------------------------------------
                // RESET FIRST ACCESS
                // --------------------------------------
                case CMD_RESET_FIRST_ACCESS_CODE:

                    // Check command
                    if (data_len != CMD_RESET_FIRST_ACCESS_LEN)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_LEN);
                        return;
                    }

                    // check params
                    if (data[1] >= GateConfig.MAX_GATES)
                    {
                        SendResponse(ref s, cmd, CmdResult.E_INVALID_ARG);
                        return;
                    }

                    AccessControlTask.NotifyResetFirstAccessCmd(data[1]);
                    SendResponse(ref s, cmd, CmdResult.E_OK);

                    break;
            }
        }

        /// <summary>
        /// Abort running sequence
        /// </summary>
        private static void AbortSequence()
        {
            // Clears only the buffer of the batch that is open. Inserts already sent in that batch
            // are lost, because nothing was written to the store.
            switch (sequenceFlag)
            {
                case Sequence.SEQ_BADGE:
                    OEConsole.WriteLine("\nBadges update - Sequence aborted !\n");
                    badgeUpdateArray.Clear();
                    break;

                case Sequence.SEQ_TIMETABLE:
                    OEConsole.WriteLine("\nTimetables update - Sequence aborted !\n");
                    timetableUpdateArray.Clear();
                    break;

                case Sequence.SEQ_FESTIVITY:
                    OEConsole.WriteLine("\nFestivities update - Sequence aborted !\n");
                    festivityUpdateArray.Clear();
                    break;

                case Sequence.SEQ_EXCEPTION:
                    OEConsole.WriteLine("\nExceptions update - Sequence aborted !\n");
                    exceptionUpdateArray.Clear();
                    break;
            }

            // The flag is always reset, so new commands are accepted and the main loop stops
            // calling this method. tmSequence is not touched, because both callers reach this
            // point after it has fired or been disarmed.
            sequenceFlag = Sequence.SEQ_NONE;
            abortSequence = false;
        }
        #endregion

        #region COMMUNICATION_FUNCTIONS

        /// <summary>
        /// Send event (request from client)
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static bool SendEvent(ref Socket s)
        {
            try
            {
                // init eventdata
                for (int i = 1; i < FS_EVENT_LEN; i++)
                {
                    // Bytes 1 to 17 are zeroed, so when no event is found the client receives the
                    // code byte followed by 17 zero bytes.
                    out_buf[i] = 0;
                }

                out_buf[0] = FS_EVENT_CODE;

                // sentEvent is replaced only when there are un-notified events. The true flag
                // passed to GetOldestEvent sets the index that CONFIRM_EVENT acts on.
                if (FilesSQL.EventsSQL.CountNotNotified > 0)
                {
                    //  Event retrievment
                    tempEvent = FilesSQL.EventsSQL.GetOldestEvent(out sentEvent, true);

                    if (tempEvent != null)
                    {
                        // Event record layout: bytes 1 to 6 hold the time (years since 1900,
                        // month, day, hour, minute, second), byte 7 the sender, byte 8 the code
                        // and bytes 9 and up the data. A time of 14:05:09 fills bytes 4 to 6 with
                        // 14, 5 and 9.
                        out_buf[1] = (byte)(tempEvent.Time.Year - 1900);
                        out_buf[2] = (byte)tempEvent.Time.Month;
                        out_buf[3] = (byte)tempEvent.Time.Day;
                        out_buf[4] = (byte)tempEvent.Time.Hour;
                        out_buf[5] = (byte)tempEvent.Time.Minute;
                        out_buf[6] = (byte)tempEvent.Time.Second;
                        out_buf[7] = tempEvent.Sender;
                        out_buf[8] = (byte)tempEvent.Code;
                        // Must stay within FS_EVENT_LEN, because only the first 18 bytes of
                        // out_buf are sent.
                        for (int i = 0; i < Event.MAX_EVENT_DATA; i++)
                        {
                            out_buf[9 + i] = tempEvent.Data[i];
                        }
                    }
                }

                // A partial send or a throw resets sentEvent to -1, so a later CONFIRM_EVENT
                // cannot mark an event the client never fully received.
                if (s.Send(out_buf, FS_EVENT_LEN, SocketFlags.None) == FS_EVENT_LEN)
                {
                    return true;
                }
                else
                {
                    // In case of error sentEvent must be considered -1 for notification
                    // purpose
                    sentEvent = -1;
                }
            }
            catch
            {
                sentEvent = -1;
            }

            return false;
        }

        /// <summary>
        /// Send command response
        /// </summary>
        /// <param name="s">socket to the client</param>
        /// <param name="cmd">command code</param>
        /// <param name="result">result of the command</param>
        /// <returns>true if operation successful, false otherwise</returns>
        private static bool SendResponse(ref Socket s, byte cmd, CmdResult result)
        {
            try
            {
                // The reply is 3 bytes: CMD_RESULT_CODE, the command being answered, and the
                // result. For example, a badge insert that failed for lack of space gives 0x00,
                // 0x04, 0x06.
                out_buf[0] = CMD_RESULT_CODE;
                out_buf[1] = cmd;
                out_buf[2] = (byte)result;

                // Every non-OK result is logged with the command in hex before the send is tried,
                // even when the send then fails.
                if(result != CmdResult.E_OK)
                {
                    SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Command Error (Cmd = 0x{0:x2},  Error = {1})", cmd, result.ToString()));
                }
           
                // Send errors are swallowed and reported only through the false return. Every
                // caller ignores that return, and the session goes on.
                if (s.Send(out_buf, CMD_RESULT_LEN, SocketFlags.None) == CMD_RESULT_LEN)
                    return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Send FS_State command
        /// </summary>
        /// <param name="s">socket to the client</param>
        /// <returns>true if succesful, false otherwise</returns>
        private static bool SendFSState(ref Socket s)
        {
            try
            {
                // All 29 bytes are zeroed first, so when there is no oldest or newest event its
                // time fields go out as zeros.
                for (int i = 0; i < FS_STATE_LEN; i++)
                {
                    out_buf[i] = 0;
                }

                long pNr;

                out_buf[0] = FS_STATE_CODE;

                // Pending events
                out_buf[1] = 0x00;

                // Byte 1 is always 0. Bytes 2 to 4 hold the software version, byte 5
                // FilesSQL.Status and byte 6 the interface state.
                out_buf[2] = swVersion.Major;
                out_buf[3] = swVersion.Minor;
                out_buf[4] = swVersion.Build;

                // Status
                out_buf[5] = FilesSQL.Status;


                //LONStatus
                out_buf[6] = (byte)ZallaNex.Lonworks.LON.InterfaceState;


                //  num badges
                out_buf[7] = (byte)(FilesSQL.BadgesSQL.Count % 256);
                // Each count is sent low byte first. A count of 300 gives 300 % 256 = 44 and 300 /
                // 256 = 1. Counts of 65536 or more lose their high part in the byte cast.
                out_buf[8] = (byte)(FilesSQL.BadgesSQL.Count / 256);

                //  num tt
                out_buf[9] = (byte)(FilesSQL.TimeTablesSQL.Count % 256);
                out_buf[10] = (byte)(FilesSQL.TimeTablesSQL.Count / 256);

                //  num eceptions
                out_buf[11] = (byte)(FilesSQL.ExceptionsSQL.Count % 256);
                out_buf[12] = (byte)(FilesSQL.ExceptionsSQL.Count / 256);

                //  num festivities
                out_buf[13] = (byte)(FilesSQL.FestivitiesSQL.Count % 256);
                out_buf[14] = (byte)(FilesSQL.FestivitiesSQL.Count / 256);

                //  num eventi
                out_buf[15] = (byte)(FilesSQL.EventsSQL.Count % 256);
                out_buf[16] = (byte)(FilesSQL.EventsSQL.Count / 256);


                // First event
                tempEvent = FilesSQL.EventsSQL.GetOldestEvent(out pNr, false);

                // Bytes 17 to 22 hold the oldest event's time and bytes 23 to 28 the newest, both
                // in the same years-since-1900 form as the event record.
                if (tempEvent != null)
                {
                    out_buf[17] = (byte)(tempEvent.Time.Year - 1900);
                    out_buf[18] = (byte)tempEvent.Time.Month;
                    out_buf[19] = (byte)tempEvent.Time.Day;
                    out_buf[20] = (byte)tempEvent.Time.Hour;
                    out_buf[21] = (byte)tempEvent.Time.Minute;
                    out_buf[22] = (byte)tempEvent.Time.Second;
                }

                // last event
                tempEvent = FilesSQL.EventsSQL.GetNewestEvent(out pNr, false);

                if (tempEvent != null)
                {
                    out_buf[23] = (byte)(tempEvent.Time.Year - 1900);
                    out_buf[24] = (byte)tempEvent.Time.Month;
                    out_buf[25] = (byte)tempEvent.Time.Day;
                    out_buf[26] = (byte)tempEvent.Time.Hour;
                    out_buf[27] = (byte)tempEvent.Time.Minute;
                    out_buf[28] = (byte)tempEvent.Time.Second;
                }

                if (s.Send(out_buf, FS_STATE_LEN, SocketFlags.None) == FS_STATE_LEN)
                {
                    // The initialized flags are cleared only after the full 29 bytes have gone
                    // out, so a failed send leaves them for the next keep-alive.
                    FilesSQL.ClearAllInitializedFlag();
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Send Authentication request
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static bool SendAuthRequest(ref Socket s)
        {
            try
            {
                // The challenge is the code byte followed by what GenerateRandomData writes from
                // offset 1. Only bytes 0 to 16 are sent.
                out_buf[0] = AUTH_REQ_CODE;

                // If GenerateRandomData fails, nothing is sent. HandleIncomingMessage still sets
                // waitAuth, and the command stays held in data.
                if(!GTWAuthentication.GenerateRandomData(ref out_buf, 1))
                    return false;

                // A short send or a throw returns false, and the caller does not check the return.
                if (s.Send(out_buf, AUTH_REQ_LEN, SocketFlags.None) == AUTH_REQ_LEN)
                    return true;
            }
            catch { }

            return false;
        }
        #endregion
    }
}
