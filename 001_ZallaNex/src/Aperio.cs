/*
 * Drives a set of locks on one RS-485 serial line. MainTask owns the port. On each pass it either
 * sends one queued command or polls the next lock in turn, then collects the reply and hands a
 * checked frame to DecodeResponse. Outgoing frames are built by small builder methods, escaped by
 * AddEscapeChar and queued in cmdList under its SyncRoot, so other threads only enqueue while
 * MainTask does the writing. Replies update per-lock state in the shared configuration, log events
 * and pass credentials and PIN entries to the access-control side, while a 100 ms timer turns
 * expired communication and tamper counters into alarms.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ZallaNex.Lonworks;

namespace ZallaNex
{    
    /// <summary>
    /// Builds on UARTDriverBaseClass, from which comPort, driverName, isRunning, stopThread and
    /// mainThread are used; the overrides below map gate and reader numbers onto indexes in
    /// mConfig.Devices.
    /// </summary>
    class Aperio : UARTDriverBaseClass
    {
        /// <summary>
        /// Prefix for every debug and system-log line written by this driver.
        /// </summary>
        private const String MODULE_NAME = "Aperio Driver";
        /// <summary>
        /// Key under which the watchdog is created, refreshed and stopped; all four calls must use
        /// this same name.
        /// </summary>
        private const String WD_NAME = "Aperio Driver - Watchdog";

        #region Definitions
        
        /// <summary>
        /// Frame delimiters and escape byte; inside a frame, any byte equal to one of these three
        /// is sent as ESC followed by the byte plus 0x80.
        /// </summary>
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte ESC = 0x1B;

        /// <summary>
        /// Loaded into a lock's tm_tamper when it reports tamper state 0x02; the sabotage alarm is
        /// raised only if PeriodicTimer finds this counter expired before a different state clears
        /// it.
        /// </summary>
        private const int TEMPER_TIMEOUT = 20;
        /// <summary>
        /// Loaded into tm_comm when a frame goes to a lock whose counter is idle; any valid reply
        /// from that lock resets it to zero.
        /// </summary>
        private const int COMM_TIMEOUT = 300;

        /// <summary>
        /// Size of every frame buffer, both the receive buffer and each outgoing command.
        /// </summary>
        private const int FRAME_DATA_SIZE = 255;

        /// <summary>
        /// Command codes carried in byte 4 of a frame; the builder methods below write the same
        /// values as raw numbers (0x54 grant, 0x57 deny, 0x20 get version, 0x55 and 0x56 door mode,
        /// 0x60 get event, 0xAE tamper state).
        /// </summary>
        private enum AperioCmd
        {
            APERIO_NUL = 0x00,

            APERIO_GET_VERSION = 0x20,      // Get the version of the protocole
            APERIO_VERSION = 0x21,          // Response to APERIO_GET_VERSION

            APERIO_RESULT = 0x28,           // Result response

            APERIO_RESET = 0x30,            // Reset the Lock

            APERIO_MIFARE_CREDENTIAL = 0x41,    // INT->APERIO      Basic credential data that was received from the on-board reader
            APERIO_CREDENTIAL = 0x43,           // INT->APERIO      Credential data that was received from the on-board reader

            APERIO_GRANT_ACCESS = 0x54,     // Request from the Internal Controller for a temporary grant access
            APERIO_SET_DOOR_MODE = 0x55,    // Set the door ypass mode with unlimited time or disable it
            APERIO_RESET_DOOR_MODE = 0x56,  // Reset the door ypass mode
            APERIO_ACCESS_DENIED = 0x57,    // Request from the Internal Controller to reject an acces

            APERIO_GET_EVENT = 0x60,        // Read events on the Aperio Lock memory
            APERIO_EVENT = 0x61,            // Response to APERIO_GET_EVENT

            APERIO_KEYPAD = 0x73,           // APERIO->INT      pin from the AperioLock

            APERIO_GET_TAMPER_STATE = 0xAE, // INT->APERIO      Request the current status of the connected tamper sensor(s)
            APERIO_TAMPER_STATE = 0xAF      // Response APERIO_GET_TAMPER_STATE
        }
        
        /// <summary>
        /// One wire frame: data holds the bytes, length says how many are valid, and lock_idx is
        /// the index in mConfig.Devices whose tm_comm ExecuteCmd arms after sending. Being a
        /// struct, it is boxed when added to cmdList and copied when taken out, but the copies
        /// share one data array.
        /// </summary>
        private struct AperioFrame
        {
            public byte[] data;
            public int length;
            public int lock_idx;

            public AperioFrame(int size)
            {
                data = new byte[size];
                lock_idx = 0;
                length = 0;
            }
        }

        #endregion

        #region Public Class

        /// <summary>
        /// Runtime state and configuration of one lock; the status bytes start at 0xFF, which
        /// PrintInfo shows as unknown until the lock reports a value.
        /// </summary>
        public class AperioLock
        {
            /// <summary>
            /// A major version of 0 means no version reply has been decoded yet, which makes
            /// MainTask queue the version, tamper and event requests instead of a plain poll.
            /// </summary>
            public byte     major_version;
            public byte     minor_version;
            public byte     online;
            public byte     tamper;
            public byte     battery;
            public int      event_to_get;   // -1: Nothing to do,  0: Need to be updated,  >0: Event_id

            public bool     sabotage_alm;    // Tamper alarm
            public bool     comm_error;      // Communication is down
            public UInt32   tm_comm;         // Communication timeout
            public UInt32   tm_tamper;       // Lock tamper timeout

            public String   Name;
            /// <summary>
            /// Bus address matched against byte 2 of received frames; locks left at 0 are skipped
            /// by polling and by both alarm checks in PeriodicTimer.
            /// </summary>
            public byte     Addr;
            /// <summary>
            /// Gate and Reader start at -1, so a new lock matches no real gate until it is
            /// configured.
            /// </summary>
            public int      Gate;
            public int      Reader;
            public Boolean  TamperEnabled;

            #region Constructor
            public AperioLock()
            {
                major_version = 0;
                minor_version = 0;
                online        = 0xFF;
                tamper        = 0xFF;
                battery       = 0xFF;
                event_to_get  = 0;

                comm_error    = false;
                tm_tamper     = 0;
                tm_comm       = 0;

                Name    = "OSDP Device";
                Addr    = 0;
                Gate    = -1;
                Reader  = -1;
                TamperEnabled = true;
            }
            #endregion

            #region Public Function
            public Boolean GateLinked(int gate)
            {
                if (gate == Gate)
                    return true;

                return false;
            }

            public Boolean GateReaderLinked(int gate, int reader)
            {
                if(gate == Gate && reader == Reader)
                    return true;

                return false;
            }
            #endregion
        }

        /// <summary>
        /// Holds the serial port choice, the accepted credential format and the lock list; the
        /// driver reads this list live, so its order defines each lock's index used in queued
        /// frames.
        /// </summary>
        public class AperioConfig
        {
            public enum DataFormat
            {
                AllFormats = 0,
                iClass_26Bits,
                MifareCSN_32Bits
            }

            public const int MAX_APERIO_LOCK = 16;

            #region Private Members
            private HW.UartPort m_port;
            private HW.LedType  m_led;
            private DataFormat  m_format;
            private List<AperioLock> m_devices;
            #endregion

            #region Constructor/Destructor
            public AperioConfig()
            {
                m_port    = HW.UartPort.COM1;
                m_led     = HW.LedType.Led_COM1;
                m_format  = DataFormat.AllFormats;
                m_devices = new List<AperioLock>();
            }
            #endregion

            #region Properties
            /// <summary>
            /// Setting the port also picks the status LED: COM1 gets Led_COM1 and any other port
            /// gets Led_COM2; Led has no setter, so this is the only way to change it.
            /// </summary>
            public HW.UartPort UartPort
            {
                get { return m_port; }
                set 
                { 
                    m_port = value;
                    if(m_port == HW.UartPort.COM1)
                        m_led = HW.LedType.Led_COM1;
                    else
                        m_led = HW.LedType.Led_COM2;
                }
            }

            public HW.LedType Led
            {
                get { return m_led; }
            }

            public DataFormat Format
            {
                get { return m_format; }
                set { m_format = value; }
            }

            public List<AperioLock> Devices
            {
                get { return m_devices; }
                set { m_devices = value; }
            }
            #endregion
        }
        #endregion

        #region Private Members

        private AperioConfig mConfig;
        /// <summary>
        /// Outgoing command queue of boxed AperioFrame values; it is created in MainTask, so a
        /// command requested before MainTask starts throws inside its builder and is dropped by
        /// that builder's empty catch.
        /// </summary>
        private ArrayList cmdList;
        /// <summary>
        /// Calls PeriodicTimer every 100 ms on a thread-pool thread, at the same time as MainTask,
        /// and both read and write the same AperioLock fields.
        /// </summary>
        private System.Threading.Timer timerPeriodic;
        
        #endregion

        #region Constructor/Destructor
        
        /// <summary>
        /// Only stores the configuration; the port, queue and timer are created later in MainTask.
        /// </summary>
        public Aperio(AperioConfig config)
        {
            mConfig = config;
            driverName = "APERIO";
        }
        
        #endregion

        public AperioConfig Config
        {
            get { return mConfig; }
        }

        #region Public Function
      
        public override String Info()
        {
            return String.Format("APERIO - {0} device(s) configured", mConfig.Devices.Count); 
        }

        /// <summary>
        /// Reports a communication alarm for the gate if at least one lock linked to it is in
        /// comm_error.
        /// </summary>
        public override Boolean GetCommAlmState(int gate)
        {
            for (int i = 0; i < mConfig.Devices.Count; i++)
                if (mConfig.Devices[i].comm_error == true && mConfig.Devices[i].GateLinked(gate) == true)
                    return true;

            return false;
        }

        public override Boolean GetSabotageAlmState(int gate)
        {
            for (int i = 0; i < mConfig.Devices.Count; i++)
                if (mConfig.Devices[i].sabotage_alm == true && mConfig.Devices[i].GateLinked(gate) == true)
                    return true;

            return false;
        }

        /// <summary>
        /// Queues a grant or a deny for every lock on this gate and reader pair; unlock_time is cut
        /// to its low 16 bits, so 70000 becomes 4464, and GrantAccess then raises 0 to 1.
        /// </summary>
        public override void NotifyAccess(int gate, int reader, bool allowed, UInt32 unlock_time)
        {
            for (int i = 0; i < mConfig.Devices.Count; i++)
            {
                if (mConfig.Devices[i].Gate == gate && mConfig.Devices[i].Reader == reader)
                {
                    if (allowed == true)
                        GrantAccess(i, (ushort)unlock_time);
                    else
                        DenyAccess(i);
                }
            }
        }

        /// <summary>
        /// Puts each lock of the gate into timed unlock mode; an unlock_time of 0 is sent as
        /// 0xFFFFFFFF by SetDoorMode.
        /// </summary>
        public override void NotifyRemoteCmd(int gate, uint unlock_time)
        {
            for (int i = 0; i < mConfig.Devices.Count; i++)
            {
                if (mConfig.Devices[i].Gate == gate)
                {
                    SetDoorMode(i, true, unlock_time);
                }
            }
        }

        /// <summary>
        /// When free_access is true, each lock on the gate gets the set-door-mode command with time
        /// 0, sent as 0xFFFFFFFF; when false, each gets the reset-door-mode command.
        /// </summary>
        public override void NotifyDoorMode(int gate, bool locked, bool free_access)
        {
            for (int i = 0; i < mConfig.Devices.Count; i++)
            {
                if (mConfig.Devices[i].Gate == gate)
                {
                    SetDoorMode(i, free_access, 0);
                }
            }
        }

        /// <summary>
        /// Prints one lock's configuration and last known status; returns false only for an index
        /// outside the list, and true even when printing throws.
        /// </summary>
        public override Boolean PrintInfo(int idx)
        {
            try
            {
                if (idx < 0 || idx >= mConfig.Devices.Count)
                    return false;

                OEConsole.NewLine();
                OEConsole.WriteLine(string.Format("Aperio Lock [{0}]", idx));
                OEConsole.WriteLine(string.Format("--------------------")); 
                OEConsole.NewLine();

                OEConsole.WriteLine(string.Format("Name              : {0}", mConfig.Devices[idx].Name));
                OEConsole.WriteLine(string.Format("Address           : {0}", mConfig.Devices[idx].Addr));
       
                OEConsole.WriteLine(string.Format("Gate              : {0}", mConfig.Devices[idx].Gate));
                OEConsole.WriteLine(string.Format("Reader            : {0}", mConfig.Devices[idx].Reader));
                OEConsole.WriteLine(string.Format("Tamper Enabled    : {0}", (mConfig.Devices[idx].TamperEnabled ? "Yes" : "No")));
                
                OEConsole.NewLine();

                OEConsole.WriteLine(string.Format("Protocol version  : {0}.{1}", mConfig.Devices[idx].major_version, mConfig.Devices[idx].minor_version));    
                OEConsole.WriteLine(string.Format("Communication     : {0}", (mConfig.Devices[idx].comm_error ? "Error" : "OK")));

                String value;
                // While communication is down the cached status bytes may be stale, so all three
                // are shown as N/A.
                if (mConfig.Devices[idx].comm_error == true)
                {
                    value = "N/A";
                    OEConsole.WriteLine(string.Format("Lock Status       : {0}", value));
                    OEConsole.WriteLine(string.Format("Tamper Status     : {0}", value));
                    OEConsole.WriteLine(string.Format("Battery Status    : {0}", value));
                }
                else
                {
                    // The lock and battery values are the event ids stored by DecodeResponse
                    // (0x14/0x15 and 0x11 to 0x13); tamper is the raw byte from the tamper-state
                    // reply.
                    if (mConfig.Devices[idx].online == 0x14)
                        value = "Off-line";
                    else if (mConfig.Devices[idx].online == 0x15)
                        value = "On-line";
                    else
                        value = "Unknow";

                    OEConsole.WriteLine(string.Format("Lock Status       : {0}", value));

                    if (mConfig.Devices[idx].tamper == 0x01)
                        value = "Normal";
                    else if (mConfig.Devices[idx].tamper == 0x02)
                        value = "Alarm";
                    else
                        value = "Unknow";

                    OEConsole.WriteLine(string.Format("Tamper Status     : {0}", value));

                    if (mConfig.Devices[idx].battery == 0x11)
                        value = "Flat";
                    else if (mConfig.Devices[idx].battery == 0x12)
                        value = "Low";
                    else if (mConfig.Devices[idx].battery == 0x13)
                        value = "Good";
                    else
                        value = "Unknow";

                    OEConsole.WriteLine(string.Format("Battery Status    : {0}", value));
                }
                
                OEConsole.NewLine();
                
                return true;
            }
            catch
            {
                return true;
            }
        }

        #endregion
         
        /// <summary>
        /// Runs on the driver thread. It opens the port, starts the timer and watchdog, then loops
        /// until stopThread is set, doing at most one send and one receive per pass. The finally
        /// block releases the port, timer and watchdog however the loop ends.
        /// </summary>
        protected override void MainTask()
        {
            int i;
            int pollIdx = -1;

            // A single receive buffer reused for every pass; the first Read of each pass
            // overwrites its length.
            AperioFrame rxFrame = new AperioFrame(FRAME_DATA_SIZE);
            try
            {
                cmdList = new ArrayList();

                #region Init Port

                // 19200 baud, 8 data bits, no parity, one stop bit, no flow control; the 250 ms
                // ReadTimeout bounds how long each pass waits for the first reply byte.
                comPort                 = new System.IO.Ports.SerialPort(HW.GetCOMPortName(mConfig.UartPort));
                comPort.BaudRate        = 19200;
                comPort.Parity          = System.IO.Ports.Parity.None;
                comPort.DataBits        = 8;
                comPort.StopBits        = System.IO.Ports.StopBits.One;
                comPort.Handshake       = System.IO.Ports.Handshake.None;
                
                comPort.ReadTimeout     = 250;
                comPort.Open();

                // The transceiver is left in receive direction; ExecuteCmd and Query switch it to
                // transmit only while writing.
                HW.UART_SetMode(mConfig.UartPort, HW.UartMode.RS485);
                HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Read);
                #endregion

                #region Init Timer
                // First tick at once, then every 100 ms.
                timerPeriodic = new System.Threading.Timer(PeriodicTimer, null, 0, 100);
                #endregion

                #region Enable Watchdog
                // The loop refreshes this watchdog at the top of every pass, including the
                // one-second idle sleeps when no locks are configured.
                Watchdog.Create(WD_NAME, 5000, true);
                Watchdog.Start(WD_NAME);
                #endregion

                isRunning = true;

                HW.SetLed(mConfig.Led, HW.LedState.Led_Off);
                System.Threading.Thread.Sleep(1000);

                int nLedBlink = 0;

                while (stopThread == false)
                {
                    try
                    {
                        Watchdog.Refresh(WD_NAME);

                        if (mConfig.Devices.Count == 0)
                        {
                            System.Threading.Thread.Sleep(1000);
                            continue;
                        }

                        // Turns the status LED off on every fifth pass, so the green or red set
                        // after a reply stays visible for a few passes.
                        if (++nLedBlink >= 5)
                        {
                            HW.SetLed(mConfig.Led, HW.LedState.Led_Off);
                            nLedBlink = 0;
                        }

                        // A queued command takes priority, and the next lock is polled only when
                        // the queue is empty. So a pass transmits at most one frame, or none when
                        // it only queues the init requests below.
                        if(ExecuteCmd() == false)
                        { 
                            // Round-robin over all configured locks; pollIdx starts at -1 so the
                            // first poll hits index 0, and it wraps to 0 after the last lock.
                            if (++pollIdx >= mConfig.Devices.Count)
                                pollIdx = 0;

                            // An unassigned address skips the rest of this pass, including the
                            // receive step, because continue jumps back to the loop top.
                            if (mConfig.Devices[pollIdx].Addr == 0)
                                continue;

                            // Until a version reply arrives, each poll of this lock queues three
                            // requests, which ExecuteCmd then sends one per pass; nothing is
                            // transmitted in this pass, so the read below usually times out into
                            // the inner catch.
                            if (mConfig.Devices[pollIdx].major_version == 0)
                            {
                                // Get Version
                                GetVersion(pollIdx);

                                // Get Tamper state
                                GetTamperState(pollIdx);

                                // Get Event
                                mConfig.Devices[pollIdx].event_to_get = 0;
                                // Restarts the event read-out at id 0; each APERIO_EVENT reply
                                // then queues the next id until the lock answers with
                                // event-not-found.
                                GetEvent(pollIdx, mConfig.Devices[pollIdx].event_to_get);
                            }
                            else
                            {
                                // A lock with a known version just gets an empty poll frame,
                                // written at once rather than queued.
                                Query(pollIdx);
                            }
                        }
                        
                        // SerialPort.Read blocks until at least one byte arrives or throws
                        // TimeoutException after ReadTimeout; a timeout lands in the inner catch
                        // and shows the red LED.
                        rxFrame.length = comPort.Read(rxFrame.data, 0, rxFrame.data.Length);

                        // Keeps appending while bytes keep coming; the reply counts as complete
                        // after five 5 ms checks in a row find nothing, roughly 25 ms of silence.
                        i = 0;
                        while(i < 5)
                        {
                            System.Threading.Thread.Sleep(5);
                            if (comPort.BytesToRead > 0)
                            {
                                rxFrame.length += comPort.Read(rxFrame.data, rxFrame.length, comPort.BytesToRead);
                                i = 0;
                            }
                            else { i++; }
                        }
                        
                        if (rxFrame.length > 0)
                        {
                            // Validation also removes the escape bytes, so DecodeResponse sees the
                            // unescaped frame with its reduced length.
                            int err = CheckAndCleanFrame(ref rxFrame);
                            if (err == 0)
                            {
                                HW.SetLed(mConfig.Led, HW.LedState.Led_Green);
                                DecodeResponse(ref rxFrame);
                            }
                            else
                            {
                                HW.SetLed(mConfig.Led, HW.LedState.Led_Red);
                                OEConsole.DebugLine(String.Format("{0} - Invalid Response (Error code = {1})", MODULE_NAME, err));
                            }
                        }
                    }
                    catch
                    {
                        // Any failure in a pass, including a read timeout, sets the LED red and
                        // pauses 25 ms; the loop itself keeps running.
                        HW.SetLed(mConfig.Led, HW.LedState.Led_Red);
                        System.Threading.Thread.Sleep(25);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Only exceptions outside the inner loop reach this log, such as a failure while
                // opening the port; the thread then ends.
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}\r\n{1}", ex.Message, ex.StackTrace));
            }
            finally
            {
                HW.SetLed(mConfig.Led, HW.LedState.Led_Off);

                if (comPort != null)
                    comPort.Close();

                if (timerPeriodic != null)
                    timerPeriodic.Dispose();

                Watchdog.Stop(WD_NAME);

                isRunning = false;
                mainThread = null;
            }
        }
        
        #region Private Function

        /// <summary>
        /// Called every 100 ms. For each lock it checks the tamper and communication counters
        /// through Utility.IsTimerExpired, and on expiry sets the matching alarm flag and logs an
        /// event if the gate enables that alarm. The event sender is the gate number plus one.
        /// </summary>
        private void PeriodicTimer(object state)
        {
            for (int i = 0; i < mConfig.Devices.Count; i++)
            {
                // gate may be null; then only the event logging is skipped, and the alarm flags
                // are still set.
                GateConfig gate = FilesSQL.GateConfigSQL.Get(mConfig.Devices[i].Gate);

                //  Tamper alarm timeout expired
                if (Utility.IsTimerExpired(ref mConfig.Devices[i].tm_tamper) && mConfig.Devices[i].Addr != 0)
                {
                    // The flag stays set until a tamper-state reply other than 0x02 clears it in
                    // DecodeResponse.
                    mConfig.Devices[i].sabotage_alm = true;
                    if (gate != null && gate.AlarmEnabled(GateConfig.AlmMask.SabotageAlm))
                        FilesSQL.EventsSQL.Add(new Event((byte)(mConfig.Devices[i].Gate + 1), Event.EvtCode.SabotageAlarm, null));
                }

                //  Communication alarm reaches 30 seconds
                if (Utility.IsTimerExpired(ref mConfig.Devices[i].tm_comm) && mConfig.Devices[i].comm_error == false && mConfig.Devices[i].Addr != 0)
                {
                    // The comm_error test in the condition keeps the alarm from being raised and
                    // logged again while it is already active; only a valid reply in
                    // DecodeResponse clears it.
                    mConfig.Devices[i].comm_error = true;

                    if(gate != null && gate.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm))
                        FilesSQL.EventsSQL.Add(new Event((byte)(mConfig.Devices[i].Gate + 1), Event.EvtCode.APERIOCommStatus, 1));

                    OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] - Communication Alarm : ACTIVE", MODULE_NAME, i));
                }
            }
        }

        /// <summary>
        /// Handles one validated reply. It finds the lock by the address in byte 2, clears that
        /// lock's communication timeout and alarm, then dispatches on the command code in byte 4.
        /// Replies from unknown addresses, or from locks whose gate and reader fail
        /// AccessControlTask.ValidGateReader, are ignored before any state changes.
        /// </summary>
        private void DecodeResponse(ref AperioFrame frame)
        {
            int i, gate, reader;

            int idx = -1;
            byte addr = frame.data[2];

            #region Get device index
            for (i = 0; i < mConfig.Devices.Count; i++)
            {
                if (addr == mConfig.Devices[i].Addr)
                {
                    idx = i;
                    break;
                }
            }
            if (idx == -1 ) 
                return; // Don't found any connected device with this address
            #endregion

            gate = mConfig.Devices[idx].Gate;
            reader = mConfig.Devices[idx].Reader;
            
            if (AccessControlTask.ValidGateReader(gate, reader) == false)
                return;

            #region Comm error Resolution
            
            GateConfig gate_cfg = FilesSQL.GateConfigSQL.Get(gate);

            // Any valid reply from this lock stops its communication timeout.
            mConfig.Devices[idx].tm_comm = 0;

            if (mConfig.Devices[idx].comm_error == true)
            {
                mConfig.Devices[idx].comm_error = false;

                // The restore event is logged only when no other lock on the same gate is still in
                // comm_error, so a gate with two failed locks reports NOT ACTIVE once, after both
                // are back.
                Boolean bCommError = false;
                for (i = 0; i < mConfig.Devices.Count; i++)
                {
                    if (mConfig.Devices[i].GateLinked(gate) && mConfig.Devices[i].comm_error == true)
                    {
                        bCommError = true;
                        break;
                    }
                }
                
                if (bCommError == false)
                {
                    OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] - Communication Alarm : NOT ACTIVE", MODULE_NAME, idx));

                    if (gate_cfg != null && gate_cfg.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm))
                        FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.APERIOCommStatus, 0));
                }
            }
            #endregion

            // Six bytes is a frame whose length byte is 0 (STX, address, 0x00, 0x00, BCC, ETX), as
            // sent in reply to Query; it carries no command.
            if (frame.length == 6)  // Empty
                return;
            
            // The payload starts at byte 4 with the command code; the layout of the bytes after it
            // depends on that code.
            AperioCmd response = (AperioCmd)frame.data[4];

            switch (response)
            {
                case AperioCmd.APERIO_VERSION:
                    mConfig.Devices[idx].major_version = frame.data[5];
                    mConfig.Devices[idx].minor_version = frame.data[6];
                    OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] Resp : VERSION = {2}.{3}", MODULE_NAME, idx, mConfig.Devices[idx].major_version, mConfig.Devices[idx].minor_version));
                    break;

                case AperioCmd.APERIO_RESULT:
                    // Byte 5 is the id of the message being answered and byte 6 its result code;
                    // for a get-event request (0x60), code 0x12 stops the event read-out by
                    // setting event_to_get to -1.
                    if(frame.data[5] == 0x60)
                    {
                        if(frame.data[6] == 0x12)   // Event not found
                        {
                            mConfig.Devices[idx].event_to_get = -1;
                        }
                    }
                    else
                    {
                        if(frame.data[6] > 0x01)    // All errors except "OK"
                            OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] Resp : RESULT ERROR (Msg Id = {2:X2}, Result Code = {3})", MODULE_NAME, idx, frame.data[5], frame.data[6]));
                    }
                    break;

                case AperioCmd.APERIO_MIFARE_CREDENTIAL:
                case AperioCmd.APERIO_CREDENTIAL:
                    DecodeCredential(idx, ref frame);
                    break;

                case AperioCmd.APERIO_EVENT:
                    // The event id is taken from byte 11 of the event reply.
                    byte evtId = frame.data[11];
                    OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] Resp : EVENT = {2:X2}", MODULE_NAME, idx, evtId));

                    // Battery Status Changed
                    if (evtId == 0x11 || evtId == 0x12 || evtId == 0x13)
                    {
                        // Battery ids 0x11, 0x12 and 0x13 are logged as 0, 1 and 2 (flat, low,
                        // good, as PrintInfo names them), and only when the id differs from the
                        // stored one; the first report after start always differs from 0xFF.
                        if (mConfig.Devices[idx].battery != evtId && gate_cfg.EventEnabled(GateConfig.EvtMask.BatteryStatus))
                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(mConfig.Devices[idx].Gate, mConfig.Devices[idx].Reader), Event.EvtCode.BatteryStatus, (byte)(evtId - 0x11)));
                        mConfig.Devices[idx].battery = evtId;
                    }
                    // On/off line changed
                    else if (evtId == 0x14 || evtId == 0x15)
                    {
                        // Id 0x14 is logged as 0 (off-line) and 0x15 as 1 (on-line), again only on
                        // a change.
                        if (mConfig.Devices[idx].online != evtId && gate_cfg.EventEnabled(GateConfig.EvtMask.OnOffLine))
                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(mConfig.Devices[idx].Gate, mConfig.Devices[idx].Reader), Event.EvtCode.OnOffLine, (byte)(evtId - 0x14)));
                        mConfig.Devices[idx].online = evtId;
                    }

                    // Requests the next event id; once a get-event result of 0x12 has set -1, the
                    // read-out stops until the next init sequence resets it to 0.
                    if(mConfig.Devices[idx].event_to_get != -1)
                        GetEvent(idx, ++mConfig.Devices[idx].event_to_get);
                    break;

                case AperioCmd.APERIO_KEYPAD:
                    // Byte 18 holds the PIN length and the digits start at byte 19. Collection
                    // stops at the first byte outside ASCII '0' to '9', so length 4 with bytes 31
                    // 32 33 41 gives "123".
                    String pin = "";
                    for (i = 0; i < frame.data[18]; i++)
                    {
                        if (frame.data[19 + i] < 0x30 || frame.data[19 + i] > 0x39)
                            break;

                        pin += (char)frame.data[19 + i];
                    }

                    // The PIN goes into the keyboard variable for this gate and reader, which is
                    // sent and then passed to AccessControlTask.OnLonNVUpdate.
                    LON.nviKeyboard[gate, reader].Value = pin;
                    LON.nviKeyboard[gate, reader].Send();

                    AccessControlTask.OnLonNVUpdate(LON.nviKeyboard[gate, reader]);
                    
                    OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] Resp : KEYPAD (Pin = {2})", MODULE_NAME, idx, pin));
                    break;

                case AperioCmd.APERIO_TAMPER_STATE:
                    OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] Resp : TAMPER STATE = {2:X2}", MODULE_NAME, idx, frame.data[5]));

                    // Tamper state changed
                    if (mConfig.Devices[idx].TamperEnabled == true && frame.data[5] != mConfig.Devices[idx].tamper)
                    {
                        // With tamper monitoring on and a changed state, 0x02 starts the
                        // TEMPER_TIMEOUT countdown, and any other value clears both the alarm and
                        // the counter; the raw state is stored either way, even with monitoring
                        // off.
                        if (frame.data[5] == 0x02) 
                            mConfig.Devices[idx].tm_tamper = TEMPER_TIMEOUT;
                        else
                        { 
                            mConfig.Devices[idx].sabotage_alm = false;
                            mConfig.Devices[idx].tm_tamper = 0; 
                        }
                    }
                    mConfig.Devices[idx].tamper = frame.data[5];
                    break;
                 
                default:
                    OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] Resp : RESPONSE NOT MANAGED (Msg Id = {2:X2})", MODULE_NAME, idx, frame.data[4]));
                    break;
            }
        }

        /// <summary>
        /// Extracts a card number from a credential reply and passes it to the base-class decoders,
        /// choosing by command, card type and configured format. Header fields come from bytes 18
        /// to 22: card type and data format as big-endian 16-bit values, then the data length.
        /// </summary>
        private void DecodeCredential(int idx, ref AperioFrame frame)
        {
            int gate, reader;
            
            UInt32 csn = 0;
            byte facility_code = 0;

            if (idx >= mConfig.Devices.Count)
                return;

            gate = mConfig.Devices[idx].Gate;
            reader = mConfig.Devices[idx].Reader;

            // Only readers 0 and 1 of a gate below GateConfig.MAX_GATES go further.
            if (gate >= GateConfig.MAX_GATES || reader >= 2)
                return;

            // For example, bytes 0x03 0x00 give card type 0x0300.
            int card_type   = 256 * frame.data[18] + frame.data[19];
            int data_format = 256 * frame.data[20] + frame.data[21];
            int data_length = frame.data[22];

            // The basic credential command accepts only 32-bit data, read from bytes 6 to 9 in
            // reverse, so bytes 11 22 33 44 are decoded as 44 33 22 11.
            if (frame.data[4] != (byte)AperioCmd.APERIO_CREDENTIAL)
            {
                if(frame.data[4] == (byte)AperioCmd.APERIO_MIFARE_CREDENTIAL)
                {
                    if (mConfig.Format == AperioConfig.DataFormat.MifareCSN_32Bits || mConfig.Format == AperioConfig.DataFormat.AllFormats)
                    {
                        if (frame.data[5] == 0x20)  // Credential data = 32 bits
                        {
                            byte[] credData = new byte[4];
                            credData[0] = frame.data[9];
                            credData[1] = frame.data[8];
                            credData[2] = frame.data[7];
                            credData[3] = frame.data[6];

                            if (DecodeAndSendCSN32Bits(credData, gate, reader, ref csn) == true)
                            { 
                                OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] MIFARE CREDENTIAL (CSN 32 bits) : CSN = {2} ({2:X8})", MODULE_NAME, idx, csn));
                            }
                        }
                    }
                }
            }
            else
            {
                #region Card Type = iClass (High Sec. HiD) and Data Format = Fix format 26 bits

                // iClass types 0x0300 and 0x0700 are accepted only with data format 4 and length
                // 2; the four bytes from offset 23 go unchanged to the 26-bit Wiegand decoder.
                if (card_type == 0x0300 || card_type == 0x0700)                          // Card Type Supported  (iClass)
                {
                    if ((mConfig.Format == AperioConfig.DataFormat.iClass_26Bits || mConfig.Format == AperioConfig.DataFormat.AllFormats)  &&   // Format supported     (iClass 26 bits)    
                        (data_format == 0x04 && data_length == 0x02))                     // Data Format & Length
                    {
                        byte[] id = new byte[4];
                        Array.Copy(frame.data, 23, id, 0, 4);   // The last 26 bits only

                        if (DecodeAndSendWiegand26Bits(id, gate, reader, ref csn, ref facility_code) == true)
                        { 
                            OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] CREDENTIAL (iClass 26 Bits) : Facility code = {2}, Badge = {3})", MODULE_NAME, idx, facility_code, csn));
                        }
                    }
                }
                else if (card_type == 0x0200)                                       // Card Type Supported  (Mifare)    
                {
                    // Mifare type 0x0200 requires data format 4 and length 8, yet only the four
                    // bytes at offsets 23 to 26 are used, reversed as for the basic credential.
                    if ((mConfig.Format == AperioConfig.DataFormat.MifareCSN_32Bits || mConfig.Format == AperioConfig.DataFormat.AllFormats) &&    // Format supported     (Mifare CSN 32 bits)          
                        (data_format == 0x04 && data_length == 0x08))                     // Data Format & Length
                    {
                        byte[] csnData = new byte[4];

                        // Reverse the bytes order
                        csnData[0] = frame.data[26];
                        csnData[1] = frame.data[25];
                        csnData[2] = frame.data[24];
                        csnData[3] = frame.data[23];

                        if (DecodeAndSendCSN32Bits(csnData, gate, reader, ref csn) == true)
                        {
                            OEConsole.DebugLine(String.Format("{0} -> Lock[{1}] CREDENTIAL (Mifare CSN 32 bits) : CSN = {2} ({2:X8})", MODULE_NAME, idx, csn));
                        }
                    }
                }
                else
                {
                    OEConsole.DebugLine(String.Format("{0} -> Unsupported credential type ({1})", MODULE_NAME, card_type));
                }
                #endregion
            }        
        }

        /// <summary>
        /// Sends the oldest queued command, if any, and returns true so that MainTask skips polling
        /// in that pass. The queue lock is held through the whole write, so builders on other
        /// threads wait until the frame is out.
        /// </summary>
        private Boolean ExecuteCmd()
        {
            lock (cmdList.SyncRoot)
            {
                if (cmdList.Count > 0)
                {
                    AperioFrame frame = (AperioFrame)cmdList[0];
                    cmdList.RemoveAt(0);

                    HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Write);

                    // Discarding the input buffer keeps bytes received before this write out of
                    // the next reply.
                    comPort.DiscardInBuffer();
                    comPort.DiscardOutBuffer();

                    comPort.Write(frame.data, 0, frame.length);

                    // Waits at most five 1 ms sleeps for the output buffer to drain before
                    // switching back to receive.
                    int i = 0;
                    while (comPort.BytesToWrite > 0 && i < 5) { i++;  System.Threading.Thread.Sleep(1); }

                    HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Read);

                    // The counter is armed only when idle, so repeated sends do not push the
                    // deadline back; the timeout runs from the first send after the lock's last
                    // valid reply.
                    if (mConfig.Devices[frame.lock_idx].tm_comm == 0)
                        mConfig.Devices[frame.lock_idx].tm_comm = COMM_TIMEOUT;    // 30 seconds
 
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes an empty poll frame straight to the port from the polling thread, outside the
        /// queue, and arms the lock's communication timeout the same way ExecuteCmd does;
        /// exceptions are swallowed.
        /// </summary>
        private void Query(int idx)
        {
            if (idx < 0 || idx >= mConfig.Devices.Count)
                return;

            try
            {
                AperioFrame frame = new AperioFrame(FRAME_DATA_SIZE);

                frame.length = 6;
                frame.data[0] = STX;
                frame.data[1] = mConfig.Devices[idx].Addr;
                frame.data[2] = 0x00;
                frame.data[3] = 0x00;
                // The checksum here covers bytes 1 to 3, the address and the two zero bytes.
                frame.data[4] = BCC(ref frame);
                frame.data[5] = ETX;
                AddEscapeChar(ref frame);

                HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Write);
                
                comPort.DiscardInBuffer();
                comPort.DiscardOutBuffer();

                comPort.Write(frame.data, 0, frame.length);

                int i = 0;
                while (comPort.BytesToWrite > 0 && i < 5) { i++; System.Threading.Thread.Sleep(1); }
                
                HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Read);

                if (mConfig.Devices[idx].tm_comm == 0)
                    mConfig.Devices[idx].tm_comm = COMM_TIMEOUT; //  30 seconds
            }
            catch { }
        }

        /// <summary>
        /// Returns 0 for a good frame, or -1 for a wrong first or last byte, -2 for fewer than 6
        /// bytes, -3 for a length byte not equal to total length minus 6, -4 for a checksum
        /// mismatch. The delimiter test runs on the raw bytes; the length and checksum tests run
        /// after escapes are removed, which shortens frame.length.
        /// </summary>
        private int CheckAndCleanFrame(ref AperioFrame frame)
        {
            if (frame.data[0] != STX || frame.data[frame.length - 1] != ETX)
                return -1;

            if (frame.length < 6)
                return -2;

            RemoveEscapeChar(ref frame);

            // Total length is the payload plus 6 (STX, address, 0x00, length, BCC, ETX), so a
            // 12-byte frame must carry 6 here.
            if (frame.data[3] != frame.length - 6)
                return -3;

            if (BCC(ref frame) != frame.data[frame.length - 2])
                return -4;
            
            return 0;
        }

        /// <summary>
        /// Escapes in place. It copies the frame, then rewrites it so each STX, ETX or ESC strictly
        /// between the first and last byte becomes ESC followed by the byte plus 0x80 (0x02 becomes
        /// 1B 82). The length grows by one per escaped byte, and builders call this after BCC, so
        /// the checksum covers the unescaped bytes.
        /// </summary>
        private void AddEscapeChar(ref AperioFrame frame)
        {
            byte data_size = 0;
            byte[] tempFrame = new byte[frame.length];

            Array.Copy(frame.data, 0, tempFrame, 0, frame.length);

            for (int i = 0; i < frame.length; i++)
            {
                if (i > 0 && i < frame.length - 1 &&
                    (tempFrame[i] == STX || tempFrame[i] == ETX || tempFrame[i] == ESC))
                {
                    frame.data[data_size++] = ESC;
                    frame.data[data_size++] = (byte)(tempFrame[i] + 0x80);
                }
                else
                {
                    frame.data[data_size++] = tempFrame[i];
                }
            }

            frame.length = data_size;
        }

        /// <summary>
        /// Reverses AddEscapeChar: each ESC is dropped and the byte right after it has 0x80
        /// subtracted, so 1B 83 becomes 0x03; frame.length shrinks to the unescaped count.
        /// </summary>
        private void RemoveEscapeChar(ref AperioFrame frame)
        {
            byte data_size = 0;
            byte[] tempFrame = new byte[frame.length];

            Array.Copy(frame.data, 0, tempFrame, 0, frame.length);

            for (int i = 0; i < frame.length; i++)
            {
                if (tempFrame[i] != ESC)
                {
                    if (i == 0)
                        frame.data[data_size++] = tempFrame[i];
                    else
                    {
                        if (tempFrame[i - 1] == ESC)
                        {
                            frame.data[data_size++] = (byte)(tempFrame[i] - 0x80);
                        }
                        else
                        {
                            frame.data[data_size++] = tempFrame[i];
                        }
                    }
                }
            }

            frame.length = data_size;
        }

        /// <summary>
        /// XOR of every byte from index 1 up to length minus 3, the span between STX and the
        /// checksum slot. It depends only on frame.length, so builders set the length first; for a
        /// Query to address 05, bytes 05 00 00 give 05.
        /// </summary>
        private byte BCC(ref AperioFrame frame)
        {
            byte cksum = 0x00;

            for (int i = 1; i < (frame.length - 2); i++)
            {
                cksum ^= frame.data[i];
            }

            return cksum;
        }
     
        /// <summary>
        /// Queues a timed access grant; the unlock time goes big-endian into bytes 7 and 8, so 300
        /// is sent as 01 2C.
        /// </summary>
        private void GrantAccess(int idx, ushort unlock_time)
        {
            try
            {
                AperioFrame frame = new AperioFrame(FRAME_DATA_SIZE);

                if(unlock_time < 1)
                    unlock_time = 1;

                frame.length = 12;
                frame.lock_idx = idx;
                frame.data[0] = STX;
                frame.data[1] = mConfig.Devices[idx].Addr;
                frame.data[2] = 0x00;
                frame.data[3] = 0x06;
                frame.data[4] = 0x54;
                frame.data[5] = 0x01;
                frame.data[6] = 0x01;
                frame.data[7] = (byte)((unlock_time >> 8) & 0xFF);
                frame.data[8] = (byte)(unlock_time & 0xFF);
                frame.data[9] = 0x00;
                frame.data[10] = BCC(ref frame);
                frame.data[11] = ETX;
                AddEscapeChar(ref frame);

                lock (cmdList.SyncRoot)
                {
                    cmdList.Add(frame);
                }
            }
            catch { }
        }

        /// <summary>
        /// Queues the deny command 0x57 with the single data byte 0x10.
        /// </summary>
        private void DenyAccess(int idx)
        {
            try
            {
                AperioFrame frame = new AperioFrame(FRAME_DATA_SIZE);

                frame.length = 8;
                frame.lock_idx = idx;
                frame.data[0] = STX;
                frame.data[1] = mConfig.Devices[idx].Addr;
                frame.data[2] = 0x00;
                frame.data[3] = 0x02;
                frame.data[4] = 0x57;
                frame.data[5] = 0x10;
                frame.data[6] = BCC(ref frame);
                frame.data[7] = ETX;
                AddEscapeChar(ref frame);

                lock (cmdList.SyncRoot)
                {
                    cmdList.Add(frame);
                }
            }
            catch { }
        }

        /// <summary>
        /// Queues the version request; DecodeResponse stores the reply in major_version and
        /// minor_version, which ends the init sequence for that lock.
        /// </summary>
        private void GetVersion(int idx)
        {
            try
            {
                AperioFrame frame = new AperioFrame(FRAME_DATA_SIZE);

                frame.length = 8;
                frame.lock_idx = idx;
                frame.data[0] = STX;
                frame.data[1] = mConfig.Devices[idx].Addr;
                frame.data[2] = 0x00;
                frame.data[3] = 0x02;
                frame.data[4] = 0x20;
                frame.data[5] = 0x10;
                frame.data[6] = BCC(ref frame);
                frame.data[7] = ETX;
                AddEscapeChar(ref frame);

                lock (cmdList.SyncRoot)
                {
                    cmdList.Add(frame);
                }
            }
            catch { }
        }

        /// <summary>
        /// When unlock is false, queues reset-door-mode (0x56) with no data. When true, queues
        /// set-door-mode (0x55) with a 32-bit big-endian time in bytes 6 to 9, where 0 is sent as
        /// FF FF FF FF; for example, 70000 is sent as 00 01 11 70.
        /// </summary>
        private void SetDoorMode(int idx, bool unlock, uint unlock_time)
        {
            try
            {
                AperioFrame frame = new AperioFrame(FRAME_DATA_SIZE);

                frame.lock_idx = idx;
                if (unlock == false)
                {
                    frame.length = 7;
                    frame.data[0] = STX;
                    frame.data[1] = mConfig.Devices[idx].Addr;
                    frame.data[2] = 0x00;
                    frame.data[3] = 0x01;
                    frame.data[4] = 0x56;
                    frame.data[5] = BCC(ref frame);
                    frame.data[6] = ETX;
                }
                else
                {
                    frame.length = 13;
                    frame.data[0] = STX;
                    frame.data[1] = mConfig.Devices[idx].Addr;
                    frame.data[2] = 0x00;
                    frame.data[3] = 0x07;
                    frame.data[4] = 0x55;
                    frame.data[5] = 0x02;
                    if(unlock_time == 0)
                    {
                        frame.data[6] = 0xFF;
                        frame.data[7] = 0xFF;
                        frame.data[8] = 0xFF;
                        frame.data[9] = 0xFF;
                    }
                    else
                    { 
                        frame.data[6] = (byte)((unlock_time >> 24) & 0xFF);
                        frame.data[7] = (byte)((unlock_time >> 16) & 0xFF);
                        frame.data[8] = (byte)((unlock_time >> 8) & 0xFF);
                        frame.data[9] = (byte)((unlock_time) & 0xFF);
                    }
                    frame.data[10] = 0x00;
                    frame.data[11] = BCC(ref frame);
                    frame.data[12] = ETX;
                }
                AddEscapeChar(ref frame);

                lock (cmdList.SyncRoot)
                {
                    cmdList.Add(frame);
                }
            }
            catch { }
        }

        /// <summary>
        /// Queues a get-event request for one event id; the id is cast to a byte, so ids above 255
        /// wrap (256 becomes 0).
        /// </summary>
        private void GetEvent(int idx, int event_id)
        {
            try
            {
                AperioFrame frame = new AperioFrame(FRAME_DATA_SIZE);

                frame.length = 9;
                frame.lock_idx = idx;
                frame.data[0] = STX;
                frame.data[1] = mConfig.Devices[idx].Addr;
                frame.data[2] = 0x00;
                frame.data[3] = 0x03;
                frame.data[4] = 0x60;
                frame.data[5] = 0x00;
                frame.data[6] = (byte)event_id;
                frame.data[7] = BCC(ref frame);
                frame.data[8] = ETX;
                AddEscapeChar(ref frame);

                lock (cmdList.SyncRoot)
                {
                    cmdList.Add(frame);
                }
            }
            catch { }
        }

        /// <summary>
        /// Queues the tamper-state request; its reply is handled in the APERIO_TAMPER_STATE branch
        /// of DecodeResponse.
        /// </summary>
        private void GetTamperState(int idx)
        {
            try
            {
                AperioFrame frame = new AperioFrame(FRAME_DATA_SIZE);

                frame.length = 7;
                frame.lock_idx = idx;
                frame.data[0] = STX;
                frame.data[1] = mConfig.Devices[idx].Addr;
                frame.data[2] = 0x00;
                frame.data[3] = 0x01;
                frame.data[4] = 0xAE;
                frame.data[5] = BCC(ref frame);
                frame.data[6] = ETX;
                AddEscapeChar(ref frame);

                lock (cmdList.SyncRoot)
                {
                    cmdList.Add(frame);
                }
            }
            catch { }
        }
        #endregion
    }
}
