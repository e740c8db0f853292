/*
 * Drives a chain of OSDP readers over one RS-485 serial port. It turns their replies into keypad
 * and badge input for the access-control logic, and shows door, access and alarm states on their
 * LEDs and buzzers. MainTask owns the bus: each pass it sends the oldest queued command frame, or
 * else polls the next device in turn, then collects and decodes the reply. The Notify methods and
 * DecodeResponse only build frames and append them to cmdList under its SyncRoot monitor, so
 * queued frames reach the wire only from MainTask. A thread timer running PeriodicTimer works
 * alongside and turns expired per-device timers into communication, sabotage and keypad-reset
 * state on the shared OsdpDevice objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;

namespace ZallaNex
{
    /// <summary>
    /// Driver for one configured port. The constructor only stores the configuration; the serial
    /// port, command queue and periodic timer are created at the start of MainTask.
    /// </summary>
    class Osdp : UARTDriverBaseClass
    {
        #region Constants and Enumerators
        private const string MODULE_NAME = "OSDP Driver";
        private const string WD_NAME = "OSDP Driver - Watchdog";
        /// <summary>
        /// Reload value for a device's tamper timer when a non-zero tamper state is reported, and
        /// the default KeybTimeout; both timers are tested through Utility.IsTimerExpired in
        /// PeriodicTimer.
        /// </summary>
        private const int TEMPER_TIMEOUT = 30;
        /// <summary>
        /// Used in two ways: as the period in milliseconds of the PeriodicTimer callback, and as
        /// the value loaded into a device's tm_comm when a frame is sent to it while that timer is
        /// 0.
        /// </summary>
        private const int COMM_TIMEOUT = 100;
        /// <summary>
        /// Lead byte placed in front of every outgoing frame; CalculateCheckSum leaves it out of
        /// the sum when it sits at index 0.
        /// </summary>
        private const byte MARK = 255;
        /// <summary>
        /// Start byte that DecodeResponse searches for, so any bytes before it in the receive
        /// buffer, such as a leading MARK, are dropped.
        /// </summary>
        private const byte SOM = 83;

        /// <summary>
        /// Command codes written at byte 6 of outgoing frames.
        /// </summary>
        private enum OsdpCmd
        {
            osdp_POLL = 0x60,
            osdp_ID = 0x61,
            osdp_LSTAT = 0x64,
            osdp_LED = 0x69,
            osdp_BUZ = 0x6A
        }

        /// <summary>
        /// Reply codes read at byte 5 of a response once it is shifted to start at SOM.
        /// DecodeResponse has branches for NAK, KPD, RAW, LSTATR and PDID only; an ACK ends in a
        /// plain 0 return.
        /// </summary>
        private enum OsdpResp
        {
            osdp_ACK = 0x40,
            osdp_NAK = 0x41,
            osdp_PDID = 0x45,
            osdp_LSTATR = 0x48,
            osdp_RAW = 0x50,
            osdp_KPD = 0x53
        }
        #endregion

        #region Structures
        /// <summary>
        /// One queued outgoing command: the full byte image including MARK and a trailing checksum
        /// slot, the index of the target device in the device list, and how many times it has been
        /// re-queued after a NAK.
        /// </summary>
        private struct OsdpFrame
        {
            public byte[] data;
            public int device_idx;
            public int repeat_cnt;

            /// <summary>
            /// Allocates a zeroed buffer of the whole frame length, so any byte a builder does not
            /// write stays 0.
            /// </summary>
            public OsdpFrame(int size)
            {
                this.data = new byte[size];
                this.device_idx = 0;
                this.repeat_cnt = 0;
            }
        }
        
        /// <summary>
        /// Per-port settings plus the device list. The driver reads Devices.Count and its entries
        /// on each pass rather than keeping a copy of the list.
        /// </summary>
        public class OsdpConfig
        {
            /// <summary>
            /// Filter for which card formats DecodeResponse forwards; AllFormats (0) accepts both
            /// 32-bit CSN reads and 26-bit reads.
            /// </summary>
            public enum DataFormat
            {
                AllFormats = 0x00,
                iClass_26Bits = 0x01,
                CSN_32Bits = 0x02
            }

            /// <summary>
            /// Values are written unchanged as single bytes into LED command frames.
            /// </summary>
            public enum Color
            {
                Black   = 0x00,
                Red     = 0x01,
                Green   = 0x02,
                Amber   = 0x03,
                Blue    = 0x04,
                Magenta = 0x05,
                Cyan    = 0x06,
                White   = 0x07
            }

            /// <summary>
            /// None makes OSDP_Led and OSDP_Buzzer return without queuing anything; each other
            /// value selects a fixed byte layout in those builders.
            /// </summary>
            public enum Action
            {
                None   = 0x00,
                Off    = 0x01,
                On     = 0x02,
                Impuls = 0x03,
                Blink  = 0x04
            }

            /// <summary>
            /// Output pattern for one event. OSDP_Led takes ledAction, ledColor, ledTime and
            /// ledBlink, OSDP_Buzzer takes the four buzzer fields, and the caller adds the device's
            /// default color.
            /// </summary>
            public struct EventBehavior
            {
                public Action ledAction;
                public Color ledColor;
                public byte ledBlink;
                public ushort ledTime;
                public Action buzzerAction;
                public byte buzzerTime;
                public byte buzzerBlink;
                public byte buzzerCount;
            }

            //********************************************************************************
            public const int MAX_OSDP_DEVICES = 16;
            private HW.UartPort m_port;
            private HW.LedType m_led;
            private int m_baudrate;
            private DataFormat m_format;
            private List<OsdpDevice> m_devices;

            /// <summary>
            /// Defaults are COM1 with its matching status LED, 9600 baud, all formats and an empty
            /// device list; with no devices MainTask only sleeps and refreshes its watchdog.
            /// </summary>
            public OsdpConfig()
            {
                m_port = HW.UartPort.COM1;
                m_led = HW.LedType.Led_COM1;
                m_baudrate = 9600;
                m_format = DataFormat.AllFormats;
                m_devices = new List<Osdp.OsdpDevice>();
            }

            /// <summary>
            /// Setting the port also selects the board status LED: COM1 gets Led_COM1 and any other
            /// port gets Led_COM2. For this reason Led has no setter of its own.
            /// </summary>
            public HW.UartPort UartPort
            {
                get { return m_port; }
                set {
                        m_port = value;
                        if (m_port == HW.UartPort.COM1) { m_led = HW.LedType.Led_COM1; }
                        else { m_led = HW.LedType.Led_COM2; } } }
            public HW.LedType Led { get { return m_led; } }
            public int BaudRate { get { return m_baudrate; } set { m_baudrate = value; } }
            public DataFormat Format { get { return m_format; } set { m_format = value; } }
            public List<OsdpDevice> Devices { get { return m_devices; } set { m_devices = value; } }
        }
        
        /// <summary>
        /// Settings and live state for one reader. Fields from Name to OnResetAlarm are
        /// configuration; seq_number onward are runtime values written by MainTask, DecodeResponse
        /// and PeriodicTimer.
        /// </summary>
        public class OsdpDevice
        {
            public string Name;
            public byte Addr;
            public int Gate;
            public int Reader;
            public int AltGate;
            public int AltReader;
            public uint KeybTimeout;
            public bool TamperEnabled;
            /// <summary>
            /// Steady color for the idle state, and the color shown after Impuls and timed Blink
            /// LED patterns end.
            /// </summary>
            public OsdpConfig.Color DefaultLedColor;
            public OsdpConfig.EventBehavior OnAllowed;
            public OsdpConfig.EventBehavior OnDenied;
            public OsdpConfig.EventBehavior OnLocked;
            public OsdpConfig.EventBehavior OnFreeAccess;
            public OsdpConfig.EventBehavior OnPreAlarm;
            public OsdpConfig.EventBehavior OnAlarm;
            public OsdpConfig.EventBehavior OnResetAlarm;
            /// <summary>
            /// Sequence value copied into the control byte of each outgoing frame. It advances 1,
            /// 2, 3, 1 with each accepted reply and is reset to 0 on communication loss or on a NAK
            /// with code 0x04.
            /// </summary>
            public byte seq_number;
            /// <summary>
            /// 0xFF until the first LSTATR reply; PrintInfo shows 0xFF as unknown, 0 as normal and
            /// anything else as alarm. power uses the same scheme, with failure in place of alarm.
            /// </summary>
            public byte tamper;
            public byte power;
            /// <summary>
            /// The value "???" makes MainTask queue identification and status frames for this
            /// device on its turn instead of polling it, until a PDID reply stores a real version.
            /// </summary>
            public string version;
            public bool sabotage_alm;
            public bool comm_error;
            /// <summary>
            /// Reply deadline. It is loaded with COMM_TIMEOUT when a frame goes out while it is 0,
            /// and cleared by any reply that passes the address check; PeriodicTimer raises
            /// comm_error when Utility.IsTimerExpired reports it expired.
            /// </summary>
            public uint tm_comm;
            /// <summary>
            /// Loaded when a new non-zero tamper state is reported. If it expires before a zero
            /// state clears it, PeriodicTimer sets sabotage_alm.
            /// </summary>
            public uint tm_tamper;
            /// <summary>
            /// Digits collected from keypad replies. Enter or a card read sends them; expiry of
            /// tm_keyb discards them.
            /// </summary>
            public string keyb;
            public uint tm_keyb;
            /// <summary>
            /// Set by pressing Enter on an empty buffer when an alternate gate and reader are
            /// configured. The next PIN or card is then routed to AltGate and AltReader, and the
            /// flag is cleared.
            /// </summary>
            public bool alt_fn;

            /// <summary>
            /// Gates and readers start at -1. AltGate or AltReader at -1 also disables the
            /// alternate-route Enter key in DecodeResponse.
            /// </summary>
            public OsdpDevice()
            {
                this.seq_number = 0;
                this.tamper = 0xFF;
                this.power = 0xFF;
                this.version = "???";
                this.comm_error = false;
                this.sabotage_alm = false;
                this.tm_comm = 0;
                this.tm_tamper = 0;
                this.keyb = "";
                this.tm_keyb = 0;
                this.Name = "OSDP Device";
                this.Addr = 0;
                this.Gate = -1;
                this.Reader = -1;
                this.AltGate = -1;
                this.AltReader = -1;
                this.KeybTimeout = TEMPER_TIMEOUT;
                this.TamperEnabled = true;
            }

            /// <summary>
            /// Compares the primary Gate only. Comm and sabotage alarm queries, door-mode and alarm
            /// notifications therefore follow Gate and ignore AltGate.
            /// </summary>
            public bool GateLinked(int gate)
            {
                return ((gate == this.Gate) ? true : false);
            }
            /// <summary>
            /// Matches either the primary or the alternate gate-reader pair, so access results for
            /// both routes show on this reader.
            /// </summary>
            public bool GateReaderLinked(int gate, int reader)
            {
                if (gate == this.Gate && reader == this.Reader) { return true; }
                if (gate == this.AltGate && reader == this.AltReader) { return true; }
                return false;
            }
        }
        #endregion

        #region Private Members
        private OsdpConfig mConfig;
        /// <summary>
        /// FIFO of OsdpFrame values shared by the frame builders, DecodeResponse and ExecuteCmd;
        /// every access in this class goes through its SyncRoot monitor.
        /// </summary>
        private ArrayList cmdList;
        /// <summary>
        /// Copy of the frame most recently sent by ExecuteCmd, kept so that a NAK can re-queue it.
        /// OSDP_Poll sets its device_idx to -1 so that a NAK to a poll matches no device.
        /// </summary>
        private OsdpFrame lastFrame;
        /// <summary>
        /// Calls PeriodicTimer every COMM_TIMEOUT ms on a thread-pool thread, at the same time as
        /// MainTask runs.
        /// </summary>
        private System.Threading.Timer timerPeriodic;
        #endregion

        public Osdp(OsdpConfig config)
        {
            this.mConfig = config;
            this.driverName = "OSDP";
        }
        public OsdpConfig Config { get { return this.mConfig; } }
        
        public override string Info()
        {
            return string.Format("OSDP - " + "{0} device(s) configured", mConfig.Devices.Count);
        }

        /// <summary>
        /// A gate is in communication alarm if any device whose primary Gate equals it has
        /// comm_error set; with no devices the result is false.
        /// </summary>
        public override Boolean GetCommAlmState(int gate)
        {
            for (int i = 0; i < mConfig.Devices.Count; i++)
            {
                if (mConfig.Devices[i].comm_error && mConfig.Devices[i].GateLinked(gate)) { return true; }
            }
            return false;
        }
        /// <summary>
        /// Same rule as the communication alarm, using sabotage_alm.
        /// </summary>
        public override Boolean GetSabotageAlmState(int gate)
        {
            for (int i = 0; i < mConfig.Devices.Count; i++)
            {
                if (mConfig.Devices[i].sabotage_alm && mConfig.Devices[i].GateLinked(gate)) { return true; }
            }
            return false;
        }
        /// <summary>
        /// For every device linked to the gate-reader pair, through either its primary or its
        /// alternate pair, queues the OnAllowed or OnDenied LED frame and then the buzzer frame.
        /// MainTask sends them later in that order. unlock_time is not used here.
        /// </summary>
        public override void NotifyAccess(int gate, int reader, bool allowed, UInt32 unlock_time)
        {
            try
            {
                for (int i = 0; i < mConfig.Devices.Count; i++)
                {
                    if (mConfig.Devices[i].GateReaderLinked(gate, reader))
                    {
                        if (allowed)
                        {
                            OSDP_Led(i, mConfig.Devices[i].OnAllowed.ledAction, mConfig.Devices[i].OnAllowed.ledColor,
                                        mConfig.Devices[i].DefaultLedColor,
                                        mConfig.Devices[i].OnAllowed.ledTime, mConfig.Devices[i].OnAllowed.ledBlink);
                            OSDP_Buzzer(i, mConfig.Devices[i].OnAllowed.buzzerAction, mConfig.Devices[i].OnAllowed.buzzerTime,
                                        mConfig.Devices[i].OnAllowed.buzzerBlink, mConfig.Devices[i].OnAllowed.buzzerCount);
                        }
                        else
                        {
                            OSDP_Led(i, mConfig.Devices[i].OnDenied.ledAction, mConfig.Devices[i].OnDenied.ledColor,
                                        mConfig.Devices[i].DefaultLedColor,
                                        mConfig.Devices[i].OnDenied.ledTime, mConfig.Devices[i].OnDenied.ledBlink);
                            OSDP_Buzzer(i, mConfig.Devices[i].OnDenied.buzzerAction, mConfig.Devices[i].OnDenied.buzzerTime,
                                        mConfig.Devices[i].OnDenied.buzzerBlink, mConfig.Devices[i].OnDenied.buzzerCount);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not passed on; it ends the loop, so devices after
                // the failing one get no frames for this call.
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
            }
        }
        //-----------------------------------------------------------------------------
        public override void NotifyDoorMode(int gate, bool locked, bool free_access)
        {
            // Queues LED and buzzer frames for every device whose primary Gate matches. locked
            // takes precedence over free_access; with neither set, the reader returns to a steady
            // DefaultLedColor and a silenced buzzer.
            try
            {
                for (int i = 0; i < mConfig.Devices.Count; i++)
                {
                    if (mConfig.Devices[i].GateLinked(gate))
                    {
                        if (locked)
                        {
                            OSDP_Led(i, mConfig.Devices[i].OnLocked.ledAction, mConfig.Devices[i].OnLocked.ledColor,
                                        mConfig.Devices[i].DefaultLedColor,
                                        mConfig.Devices[i].OnLocked.ledTime, mConfig.Devices[i].OnLocked.ledBlink);
                            OSDP_Buzzer(i, mConfig.Devices[i].OnLocked.buzzerAction, mConfig.Devices[i].OnLocked.buzzerTime,
                                        mConfig.Devices[i].OnLocked.buzzerBlink, mConfig.Devices[i].OnLocked.buzzerCount);
                        }
                        else if (free_access)
                        {
                            OSDP_Led(i, mConfig.Devices[i].OnFreeAccess.ledAction, mConfig.Devices[i].OnFreeAccess.ledColor,
                                        mConfig.Devices[i].DefaultLedColor,
                                        mConfig.Devices[i].OnFreeAccess.ledTime, mConfig.Devices[i].OnFreeAccess.ledBlink);
                            OSDP_Buzzer(i, mConfig.Devices[i].OnFreeAccess.buzzerAction, mConfig.Devices[i].OnFreeAccess.buzzerTime,
                                        mConfig.Devices[i].OnFreeAccess.buzzerBlink, mConfig.Devices[i].OnFreeAccess.buzzerCount);
                        }
                        else //normal door mode
                        {
                            OSDP_Led(i, OsdpConfig.Action.On, mConfig.Devices[i].DefaultLedColor, mConfig.Devices[i].DefaultLedColor, 0, 0);
                            OSDP_Buzzer(i, OsdpConfig.Action.Off, 0, 0, 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
            }
        }
        //-----------------------------------------------------------------------------
        public override void NotifyAlarm(int gate, bool alm_state, bool pre_alm)
        {
            // For devices on the gate, alm_state chooses between the alarm patterns and
            // OnResetAlarm; within an alarm, pre_alm selects OnPreAlarm instead of OnAlarm.
            try
            {
                for (int i = 0; i < mConfig.Devices.Count; i++)
                {
                    if (mConfig.Devices[i].GateLinked(gate))
                    {
                        if (alm_state)
                        {
                            if (pre_alm)
                            {
                                OSDP_Led(i, mConfig.Devices[i].OnPreAlarm.ledAction, mConfig.Devices[i].OnPreAlarm.ledColor,
                                            mConfig.Devices[i].DefaultLedColor,
                                            mConfig.Devices[i].OnPreAlarm.ledTime, mConfig.Devices[i].OnPreAlarm.ledBlink);
                                OSDP_Buzzer(i, mConfig.Devices[i].OnPreAlarm.buzzerAction, mConfig.Devices[i].OnPreAlarm.buzzerTime,
                                            mConfig.Devices[i].OnPreAlarm.buzzerBlink, mConfig.Devices[i].OnPreAlarm.buzzerCount);
                            }
                            else
                            {
                                OSDP_Led(i, mConfig.Devices[i].OnAlarm.ledAction, mConfig.Devices[i].OnAlarm.ledColor,
                                            mConfig.Devices[i].DefaultLedColor,
                                            mConfig.Devices[i].OnAlarm.ledTime, mConfig.Devices[i].OnAlarm.ledBlink);
                                OSDP_Buzzer(i, mConfig.Devices[i].OnAlarm.buzzerAction, mConfig.Devices[i].OnAlarm.buzzerTime,
                                            mConfig.Devices[i].OnAlarm.buzzerBlink, mConfig.Devices[i].OnAlarm.buzzerCount);
                            }
                        }
                        else
                        {
                            OSDP_Led(i, mConfig.Devices[i].OnResetAlarm.ledAction, mConfig.Devices[i].OnResetAlarm.ledColor,
                                        mConfig.Devices[i].DefaultLedColor,
                                        mConfig.Devices[i].OnResetAlarm.ledTime, mConfig.Devices[i].OnResetAlarm.ledBlink);
                            OSDP_Buzzer(i, mConfig.Devices[i].OnResetAlarm.buzzerAction, mConfig.Devices[i].OnResetAlarm.buzzerTime,
                                        mConfig.Devices[i].OnResetAlarm.buzzerBlink, mConfig.Devices[i].OnResetAlarm.buzzerCount);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
            }
        }
        //-----------------------------------------------------------------------------
        public override bool PrintInfo(int idx)
        {
            // Writes one device's configuration and live state to the console. It returns false
            // with no output for an index outside the device list, and also returns false if
            // printing throws.
            try
            {
                if (idx < 0 || idx >= mConfig.Devices.Count) { return false; }

                OEConsole.NewLine();
                OEConsole.WriteLine(string.Format("OSDP Device [{0}]", idx));
                OEConsole.WriteLine("--------------------");
                OEConsole.NewLine();
                OEConsole.WriteLine(string.Format("Name              : {0}", mConfig.Devices[idx].Name));
                OEConsole.WriteLine(string.Format("Address           : {0}", mConfig.Devices[idx].Addr));
                OEConsole.WriteLine(string.Format("Gate              : {0}", mConfig.Devices[idx].Gate));
                OEConsole.WriteLine(string.Format("Reader            : {0}", mConfig.Devices[idx].Reader));
                OEConsole.WriteLine(string.Format("Alternate Gate    : {0}", mConfig.Devices[idx].AltGate));
                OEConsole.WriteLine(string.Format("Alternate Reader  : {0}", mConfig.Devices[idx].AltReader));
                OEConsole.WriteLine(string.Format("Default Color     : {0}", mConfig.Devices[idx].DefaultLedColor));
                OEConsole.WriteLine(string.Format("Keyboard Timeout  : {0}", mConfig.Devices[idx].KeybTimeout));
                OEConsole.WriteLine(string.Format("Tamper Enabled    : {0}", (mConfig.Devices[idx].TamperEnabled ? "Yes" : "No")));
                OEConsole.NewLine();
                OEConsole.WriteLine(string.Format("Version           : {0}", mConfig.Devices[idx].version));
                OEConsole.WriteLine(string.Format("Communication     : {0}", (mConfig.Devices[idx].comm_error ? "Error" : "OK")));

                string status;

                // While comm_error is set, the stored tamper and power bytes are not shown; N/A is
                // printed for both.
                if (mConfig.Devices[idx].comm_error)
                {
                    status = "N/A";
                    OEConsole.WriteLine(string.Format("Tamper Status     : {0}", status));
                    OEConsole.WriteLine(string.Format("Power Status      : {0}", status));
                }
                else
                {
                    // 0xFF is the constructor default and is replaced only by an LSTATR reply, so
                    // "Unknow" means no status reply has arrived for this device object.
                    if (mConfig.Devices[idx].tamper == 0xFF) { status = "Unknow"; }
                    else if (mConfig.Devices[idx].tamper == 0) { status = "Normal"; }
                    else { status = "Alarm"; }
                    OEConsole.WriteLine(string.Format("Tamper Status     : {0}", status));

                    if (mConfig.Devices[idx].power == 0xFF) { status = "Unknow"; }
                    else if (mConfig.Devices[idx].power == 0) { status = "Normal"; }
                    else { status = "Failure"; }
                    OEConsole.WriteLine(string.Format("Power Status      : {0}", status));
                }
                OEConsole.NewLine();

                return true;
            }
            catch { return false; }
        }
        //-----------------------------------------------------------------------------
        protected override void MainTask()
        {
            // Runs on the driver thread until stopThread is set. Setup opens the port, puts it in
            // RS-485 mode facing Read, starts PeriodicTimer and a watchdog created with 5000.
            // After that, each loop pass sends one frame and reads one reply. The finally block
            // releases the port, timer and watchdog and clears isRunning and mainThread, whether
            // the loop ends normally or through an exception.
            int decode_err;
            int buf_len = 0;
            int dev_idx = -1;
            int wait_time;
            // Receive buffer reused on every pass; DecodeResponse shifts a frame to its start in
            // place.
            byte[] buf = new byte[255];

            try
            {
                // Created here rather than in the constructor, so each start of MainTask begins
                // with an empty command queue.
                cmdList = new ArrayList();
                comPort = new SerialPort(HW.GetCOMPortName(mConfig.UartPort));
                comPort.BaudRate = mConfig.BaudRate;
                comPort.Parity = System.IO.Ports.Parity.None;
                comPort.DataBits = 0x08;
                comPort.StopBits = StopBits.One;
                comPort.Handshake = Handshake.None;
                // A Read in the loop waits up to 50 ms and throws TimeoutException if nothing
                // arrives; the inner catch turns that into a red LED and a 25 ms pause.
                comPort.ReadTimeout = 50;
                comPort.Open();
                // The line stays in Read direction except while ExecuteCmd or OSDP_Poll are
                // transmitting.
                HW.UART_SetMode(mConfig.UartPort, HW.UartMode.RS485);
                HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Read);
                // Due time 0 starts the periodic checks immediately, repeating every COMM_TIMEOUT
                // ms.
                timerPeriodic = new System.Threading.Timer(new System.Threading.TimerCallback(this.PeriodicTimer), null, 0, COMM_TIMEOUT);

                Watchdog.Create(WD_NAME, 5000, true);
                Watchdog.Start(WD_NAME);

                isRunning = true;
                // A one-second pause after isRunning is set, before the status LED is turned off
                // and the bus loop begins.
                System.Threading.Thread.Sleep(1000);
                HW.SetLed(mConfig.Led, HW.LedState.Led_Off);
                int led_cnt = 0;
                while (!stopThread)
                {
                    try
                    {
                        // Refreshed at the top of each pass, including the one-second idle passes
                        // taken when no devices are configured.
                        Watchdog.Refresh(WD_NAME);

                        if (mConfig.Devices.Count == 0)
                        {
                            System.Threading.Thread.Sleep(1000);
                            continue;
                        }

                        // The status LED is turned off every fifth pass, so the red or green set
                        // after a reply shows only briefly.
                        if (++led_cnt >= 5) { HW.SetLed(mConfig.Led, HW.LedState.Led_Off); led_cnt = 0; }

                        // Queued commands come first: a poll is sent only when ExecuteCmd found
                        // the queue empty. A burst of LED and buzzer frames therefore delays
                        // polling of every device.
                        if (!ExecuteCmd())
                        {
                            // Round robin over the device list. dev_idx starts at -1 so the first
                            // poll goes to device 0, and it wraps to 0 when it reaches or passes
                            // the current count.
                            if (++dev_idx >= mConfig.Devices.Count) { dev_idx = 0; }
                        
                            // An unidentified device gets ID, status, steady default LED and
                            // buzzer-off frames queued, and this pass skips reading. The following
                            // passes send those four frames before any poll, and this repeats on
                            // the device's turn until a PDID reply replaces "???".
                            if (mConfig.Devices[dev_idx].version == "???")
                            {
                                OSDP_IDRequest(dev_idx);
                                OSDP_StatusRequest(dev_idx);
                                OSDP_Led(dev_idx, OsdpConfig.Action.On, mConfig.Devices[dev_idx].DefaultLedColor, mConfig.Devices[dev_idx].DefaultLedColor, 0, 0);
                                OSDP_Buzzer(dev_idx, OsdpConfig.Action.Off, 0, 0, 0);
                                continue;
                            }

                            // OSDP_Poll writes directly to the port without using cmdList. tm_comm
                            // is loaded only when it is 0, so a device that keeps failing to
                            // answer keeps its existing deadline.
                            OSDP_Poll(dev_idx);
                            if (mConfig.Devices[dev_idx].tm_comm == 0)
                            {
                                mConfig.Devices[dev_idx].tm_comm = COMM_TIMEOUT;
                            }
                        }
                        
                        // The first Read waits up to ReadTimeout. The loop below keeps appending
                        // until 20 consecutive 1 ms checks find no new bytes, and treats that gap
                        // as the end of the reply. Example: a reply arriving in two bursts 5 ms
                        // apart is joined, because wait_time goes back to 0 on the second burst.
                        buf_len = comPort.Read(buf, 0, buf.Length);
                        wait_time = 0;
                        while (wait_time < 20)
                        {
                            System.Threading.Thread.Sleep(1);
                            if (comPort.BytesToRead > 0)
                            {
                                buf_len += comPort.Read(buf, buf_len, comPort.BytesToRead);
                                wait_time = 0;
                            }
                            else { wait_time++; }
                        }

                        if (buf_len > 0)
                        {
                            // Negative codes from DecodeResponse give a red LED and a debug line
                            // naming the code; 0 gives green.
                            decode_err = DecodeResponse(ref buf, buf_len);
                            if (decode_err < 0) {
                                HW.SetLed(mConfig.Led, HW.LedState.Led_Red);
                                OEConsole.DebugLine(string.Format("{0} - Invalid Response (Error code = {1})", MODULE_NAME, decode_err));
                            }
                            else
                            {
                                HW.SetLed(mConfig.Led, HW.LedState.Led_Green);
                            }
                        }
                    }
                    catch
                    {
                        // Any failure in a pass, including a read timeout, is absorbed here so the
                        // loop continues; the 25 ms pause spaces out repeated failures.
                        HW.SetLed(mConfig.Led, HW.LedState.Led_Red);
                        System.Threading.Thread.Sleep(25);
                    }
                }
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
            }
            finally
            {
                // Runs on every exit path, closing the port, stopping the timer callbacks and the
                // watchdog, and marking the driver as not running.
                HW.SetLed(mConfig.Led, HW.LedState.Led_Off);
                if (comPort != null) { comPort.Close(); }
                if (timerPeriodic != null) { timerPeriodic.Dispose(); }
                Watchdog.Stop(WD_NAME);
                isRunning = false;
                mainThread = null;
            }
        }
        //-----------------------------------------------------------------------------
        private void PeriodicTimer(object state)
        {
            // For each device, checks three timers through Utility.IsTimerExpired. Tamper expiry
            // sets sabotage_alm; comm expiry raises comm_error once and resets the sequence;
            // keypad expiry discards partial PIN input and the alternate-route flag. Gate
            // configuration is looked up for each device on every call, and events are recorded
            // only when that gate exists and has the matching alarm enabled.
            for (int i = 0; i < mConfig.Devices.Count; i++)
            {
                GateConfig gate_tmp = FilesSQL.GateConfigSQL.Get(mConfig.Devices[i].Gate);

                if (Utility.IsTimerExpired(ref mConfig.Devices[i].tm_tamper))
                {
                    // sabotage_alm stays set until an LSTATR reply reports tamper 0; an event is
                    // added on each expiry that the helper reports.
                    mConfig.Devices[i].sabotage_alm = true;
                    if (gate_tmp != null && gate_tmp.AlarmEnabled(GateConfig.AlmMask.SabotageAlm))
                    {
                        FilesSQL.EventsSQL.Add(new Event((byte)(mConfig.Devices[i].Gate + 1), Event.EvtCode.SabotageAlarm, null));
                    }
                }
                if (Utility.IsTimerExpired(ref mConfig.Devices[i].tm_comm))
                {
                    // The comm_error guard means the debug line and alarm event happen once per
                    // outage; DecodeResponse clears the flag on the next reply that passes its
                    // address check.
                    if (!mConfig.Devices[i].comm_error)
                    {
                        mConfig.Devices[i].comm_error = true;
                        // With seq_number at 0, the next frames to this device carry 0 in their
                        // control byte.
                        mConfig.Devices[i].seq_number = 0;
                        OEConsole.DebugLine(string.Format("{0} -> Device[{1}] - Communication Alarm : ACTIVE", MODULE_NAME, i));
                        if (gate_tmp != null && gate_tmp.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm))
                        {
                            // Event gate numbers are Gate + 1 cast to a byte, so gate 0 is
                            // reported as 1. The last argument is 1 here, and DecodeResponse
                            // records 0 when the alarm clears.
                            FilesSQL.EventsSQL.Add(new Event((byte)(mConfig.Devices[i].Gate + 1), Event.EvtCode.OSDPCommStatus, 1));
                        }
                    }
                }
                if (Utility.IsTimerExpired(ref mConfig.Devices[i].tm_keyb))
                {
                    mConfig.Devices[i].keyb = "";
                    mConfig.Devices[i].alt_fn = false;
                }
            }
        }
        //-----------------------------------------------------------------------------
        private int DecodeResponse(ref byte[] resp, int len)
        {
            // Parses one reply held in resp[0..len). It returns -1 for no SOM or a bad length, -2
            // for a wrong start byte or checksum, -3 for an address not in the device list, and -4
            // when bit 0x08 of the control byte is set. It returns 0 otherwise, including for
            // unhandled reply codes and for input dropped by ValidGateReader. Any reply that
            // passes the address check clears the comm deadline and advances the sequence before
            // the reply code is looked at.
            int i;
            int dev_idx = -1;
            int gate;
            int reader;
            uint dt = 0;
            byte fc = 0;
            byte addr;
            byte[] tmp;

            int index = -1;
            // Finds the first SOM; a leading MARK or any noise before it is skipped.
            for (i = 0; i < len; i++)
            {
                if (resp[i] == SOM)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1) { return -1; }

            // Shifts the frame down in place so that fixed indexes apply. Example: with a MARK at
            // index 0 and SOM at index 1, every byte moves down by one and len drops by 1.
            for (i = 0; i < len - index; i++)
            {
                resp[i] = resp[i + index];
            }
            len -= index;
            // Seven bytes is the shortest frame read here: SOM, address, two length bytes,
            // control, reply code and checksum.
            if (len < 7) { return -1; }

            // The declared length is little-endian in bytes 2 and 3 and counts SOM through the
            // checksum. Example: 0x0F, 0x00 gives 15, accepted only if 7 <= 15 <= the bytes
            // received; any bytes beyond it are ignored from here on.
            i = resp[3] * 0x100 + resp[2];
            if (i > len || i < 7) {return -1; }
            len = i;
        
            // Since resp[0] is SOM rather than MARK, CalculateCheckSum sums from index 0 up to len
            // - 2.
            if (resp[0] != SOM || resp[len - 1] != CalculateCheckSum(resp, len))  // Read SOM and CheckSum. Verify SOM = 0x53, CheckSum error == -2
            {
                return -2;
            }
        
            // The high bit of the address byte is masked off before matching; if two devices share
            // an Addr, the first one in the list wins.
            addr = (byte) (resp[1] & 0x7F);                                         // Read Address

            for (i = 0; i < mConfig.Devices.Count; i++)
            {
                if (addr == mConfig.Devices[i].Addr)
                {
                    dev_idx = i;
                    break;
                }
            }
            if (dev_idx == -1) { return -3; } // Invalid Address
            
            gate = mConfig.Devices[dev_idx].Gate;
            reader = mConfig.Devices[dev_idx].Reader;
            GateConfig gate_tmp = FilesSQL.GateConfigSQL.Get(gate);

            // Clearing tm_comm removes the reply deadline until the next send loads it again.
            mConfig.Devices[dev_idx].tm_comm = 0;
            // Recovery from a communication alarm: identification and the idle LED and buzzer
            // state are queued again. The recovery event is recorded only once no device on the
            // same primary gate remains in error.
            if (mConfig.Devices[dev_idx].comm_error)
            {
                mConfig.Devices[dev_idx].comm_error = false;
                OSDP_IDRequest(dev_idx);
                OSDP_Led(dev_idx, OsdpConfig.Action.On, mConfig.Devices[dev_idx].DefaultLedColor, mConfig.Devices[dev_idx].DefaultLedColor, 0, 0);
                OSDP_Buzzer(dev_idx, OsdpConfig.Action.Off, 0, 0, 0);

                bool comm_alm = false;
                for (i = 0; i < mConfig.Devices.Count; i++)
                {
                    if (mConfig.Devices[i].GateLinked(gate) && mConfig.Devices[i].comm_error) { comm_alm = true; break; }
                }
                if (!comm_alm)
                {
                    OEConsole.DebugLine(string.Format("{0} -> Device[{1}] - Communication Alarm : NOT ACTIVE", MODULE_NAME, dev_idx));
                    if (gate_tmp != null && gate_tmp.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm))
                    {
                        FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.OSDPCommStatus, 0));
                    }
                }
            }

            // The sequence cycles 1, 2, 3, 1 and returns to 0 only through the comm-error or NAK
            // resets. Example: after a reset to 0, the next three good replies give 1, 2, 3 and
            // the fourth gives 1.
            if (++mConfig.Devices[dev_idx].seq_number > 3) { mConfig.Devices[dev_idx].seq_number = 1; }

            // Frames with this control bit set are rejected only after the bookkeeping above, so
            // they still count as contact from the device.
            if ((resp[4] & 0x08) > 0) { return -4; }

            switch ((OsdpResp)resp[5])
            {
                case OsdpResp.osdp_NAK:
                    // Only a NAK from the device that received lastFrame re-queues it, at the head
                    // of cmdList, so it is the next frame sent. A poll leaves device_idx at -1, so
                    // NAKs to polls are not retried.
                    if (dev_idx == lastFrame.device_idx)
                    {
                        // For error code 0x04 the device's sequence is reset to 0 and lastFrame's
                        // control byte and checksum are rewritten; ExecuteCmd writes both again
                        // from seq_number when it resends.
                        if (len > 7 && resp[6] == 0x04)
                        {
                            mConfig.Devices[dev_idx].seq_number = 0;
                            lastFrame.data[5] = mConfig.Devices[lastFrame.device_idx].seq_number;
                            lastFrame.data[lastFrame.data.Length - 1] = CalculateCheckSum(lastFrame.data, lastFrame.data.Length);
                        }
                        // repeat_cnt counts resends: the frame is re-queued on the first and
                        // second NAK and dropped on the third.
                        if (++lastFrame.repeat_cnt < 3)
                        {
                            lock (cmdList.SyncRoot)
                            {
                                cmdList.Insert(0, lastFrame);
                            }
                        }
                    }
                    break;
                case OsdpResp.osdp_KPD:
                    // Byte 7 is the digit count and the digits start at byte 8; the bound 8 + i <
                    // len - 1 stops before the checksum even if the count is larger. Bytes 0x30 to
                    // 0x39 append a digit, 0x7F clears the buffer, 0x0D submits, and any other
                    // byte is skipped.
                    for (i = 0; 8 + i < len - 1 && i < resp[7]; i++)
                    {
                        if (resp[8 + i] >= 0x30 && resp[8 + i] <= 0x39)
                        {
                            mConfig.Devices[dev_idx].keyb += Convert.ToChar(resp[8 + i]);
                        }
                        else if (resp[8 + i] == 0x7f)
                        {
                            mConfig.Devices[dev_idx].keyb = "";
                        }
                        else if (resp[8 + i] == 0x0d)
                        {
                            // Enter on an empty buffer arms the alternate route instead of
                            // submitting, but only when both AltGate and AltReader are set.
                            // Example: Enter, then 1, 2, 3, 4, Enter sends "1234" to the alternate
                            // gate-reader pair.
                            if (mConfig.Devices[dev_idx].keyb == "" && mConfig.Devices[dev_idx].AltGate != -1 && mConfig.Devices[dev_idx].AltReader != -1)
                            {
                                mConfig.Devices[dev_idx].alt_fn = true;
                            }
                            else
                            {
                                if (mConfig.Devices[dev_idx].alt_fn)
                                {
                                    gate = mConfig.Devices[dev_idx].AltGate;
                                    reader = mConfig.Devices[dev_idx].AltReader;
                                    mConfig.Devices[dev_idx].alt_fn = false;
                                }

                                // An invalid gate-reader pair returns 0 at once. The typed digits
                                // stay in keyb, and the tm_keyb reload below is skipped.
                                if (AccessControlTask.ValidGateReader(gate, reader) == false) { return 0; }
                                // The PIN is written to the keyboard network variable for that
                                // pair, sent, and handed to AccessControlTask.OnLonNVUpdate, then
                                // the buffer is cleared.
                                ZallaNex.Lonworks.LON.nviKeyboard[gate, reader].Value = mConfig.Devices[dev_idx].keyb;
                                ZallaNex.Lonworks.LON.nviKeyboard[gate, reader].Send(false);
                                AccessControlTask.OnLonNVUpdate(ZallaNex.Lonworks.LON.nviKeyboard[gate, reader]);
                                OEConsole.DebugLine(string.Format("{0} -> Device[{1}] Resp : KEYPAD (Pin = {2})", MODULE_NAME, dev_idx, mConfig.Devices[dev_idx].keyb));
                                mConfig.Devices[dev_idx].keyb = "";
                            }
                        }
                    }
                    // Any keypad reply restarts the keypad timer, so partial input survives as
                    // long as keys keep arriving within KeybTimeout.
                    mConfig.Devices[dev_idx].tm_keyb = mConfig.Devices[dev_idx].KeybTimeout;
                    break;
                case OsdpResp.osdp_RAW:
                    {
                        // Card data is read from bytes 10 to 13, so at least 15 bytes are needed
                        // including the checksum. Byte 7 is the format type and bytes 8 and 9 hold
                        // the bit count, little-endian.
                        if (len < 15) { return -1; }
                        byte fmt_type = resp[7];
                        int bits = resp[8] + resp[9] * 256;
                    
                        // A pending alternate-route request also applies to a card and is used up
                        // by it.
                        if (mConfig.Devices[dev_idx].alt_fn)
                        {
                            gate = mConfig.Devices[dev_idx].AltGate;
                            reader = mConfig.Devices[dev_idx].AltReader;
                            mConfig.Devices[dev_idx].alt_fn = false;
                        }

                        if (AccessControlTask.ValidGateReader(gate, reader) == false) { return 0; }
                        // 32-bit reads are accepted whatever the format byte, and their four data
                        // bytes are reversed before decoding: 0x11 0x22 0x33 0x44 in bytes 10 to
                        // 13 becomes 0x44 0x33 0x22 0x11. Other bit counts, or 26 bits with a
                        // format type other than 1, decode nothing and return 0.
                        if (bits == 32)                                     // iCLASS with 32 bits (CSN Format)
                        {
                            // mConfig.Format == 0 is AllFormats.
                            if (mConfig.Format == OsdpConfig.DataFormat.CSN_32Bits || mConfig.Format == 0)
                            {
                                tmp = new byte[4];
                                tmp[0] = resp[13];
                                tmp[1] = resp[12];
                                tmp[2] = resp[11];
                                tmp[3] = resp[10];
                                if (DecodeAndSendCSN32Bits(tmp, gate, reader, ref dt))
                                {
                                    OEConsole.DebugLine(string.Format("{0} -> Device[{1}] CREDENTIAL (CSN 32 bits) : CSN = {2} ({3:X8})", MODULE_NAME, dev_idx, dt, dt));
                                }
                            }
                            // A PIN typed before the card is sent right after it, to the same
                            // pair, and then cleared.
                            if (mConfig.Devices[dev_idx].keyb != "")
                            {
                                ZallaNex.Lonworks.LON.nviKeyboard[gate, reader].Value = mConfig.Devices[dev_idx].keyb;
                                ZallaNex.Lonworks.LON.nviKeyboard[gate, reader].Send(false);
                                AccessControlTask.OnLonNVUpdate(ZallaNex.Lonworks.LON.nviKeyboard[gate, reader]);    // Pin Code bleeding
                                OEConsole.DebugLine(string.Format("{0} -> Device[{1}] Resp : KEYPAD (Pin = {2})", MODULE_NAME, dev_idx, mConfig.Devices[dev_idx].keyb));
                                mConfig.Devices[dev_idx].keyb = "";
                            }
                        }
                        else if (fmt_type == 1 && bits == 26)               // iCLASS with 26 BITS (Wiegand H10304 Format)
                        {
                            // The 26-bit path keeps bytes 10 to 13 in wire order for the Wiegand
                            // decoder.
                            if (mConfig.Format == OsdpConfig.DataFormat.iClass_26Bits || mConfig.Format == 0)
                            {
                                tmp = new byte[4];
                                tmp[0] = resp[10];
                                tmp[1] = resp[11];
                                tmp[2] = resp[12];
                                tmp[3] = resp[13];
                                if (DecodeAndSendWiegand26Bits(tmp, gate, reader, ref dt, ref fc))
                                {
                                    OEConsole.DebugLine(string.Format("{0} -> Device[{1}] CREDENTIAL (iClass 26 Bits) : Facility code = {2}, Badge = {3})", MODULE_NAME, dev_idx, fc, dt));
                                }
                            }
                            if (mConfig.Devices[dev_idx].keyb != "")
                            {
                                ZallaNex.Lonworks.LON.nviKeyboard[gate, reader].Value = mConfig.Devices[dev_idx].keyb;
                                ZallaNex.Lonworks.LON.nviKeyboard[gate, reader].Send(false);
                                AccessControlTask.OnLonNVUpdate(ZallaNex.Lonworks.LON.nviKeyboard[gate, reader]);    // Pin Code bleeding
                                OEConsole.DebugLine(string.Format("{0} -> Device[{1}] Resp : KEYPAD (Pin = {2})", MODULE_NAME, dev_idx, mConfig.Devices[dev_idx].keyb));
                                mConfig.Devices[dev_idx].keyb = "";
                            }
                        }
                    }
                    break;
                case OsdpResp.osdp_LSTATR:
                    {
                        // Tamper is byte 6 and power is byte 7, so 9 bytes are needed including
                        // the checksum.
                        if (len < 9) { return -1; }
                        // The tamper timer reacts only to a change from the stored state: a new
                        // non-zero value loads TEMPER_TIMEOUT, and a return to 0 clears it and
                        // sabotage_alm. Example: the first reply after startup compares against
                        // 0xFF, so a value of 1 loads the timer. With TamperEnabled false, the
                        // state is still stored but no alarm logic runs.
                        if (mConfig.Devices[dev_idx].TamperEnabled)
                        {
                            if (resp[6] != mConfig.Devices[dev_idx].tamper)
                            {
                                if (resp[6] > 0) { mConfig.Devices[dev_idx].tm_tamper = TEMPER_TIMEOUT; }
                                else { mConfig.Devices[dev_idx].tm_tamper = 0; mConfig.Devices[dev_idx].sabotage_alm = false; }
                            }
                        }
                        mConfig.Devices[dev_idx].tamper = resp[6];
                        mConfig.Devices[dev_idx].power = resp[7];
                        OEConsole.DebugLine(string.Format("{0} -> Device[{1}] - Tamper = {2}, Power = {3}", MODULE_NAME, dev_idx,
                                                                                    (resp[6] == 0 ? "NORMAL" : "ALARM"),
                                                                                    (resp[7] == 0 ? "NORMAL" : "FAILURE")));
                    }
                    break;
                case OsdpResp.osdp_PDID:
                    // The version comes from bytes 15, 16 and 17, so 19 bytes are needed; values
                    // 1, 2, 0 give "1.2.0". Once it is set, the device leaves the identification
                    // branch of MainTask.
                    if (len < 19) { return -1; }
                    mConfig.Devices[dev_idx].version = string.Format("{0}.{1}.{2}", resp[15], resp[16], resp[17]);
                    OEConsole.DebugLine(string.Format("{0} -> Device[{1}] - Firmware version = {2}", MODULE_NAME, dev_idx, mConfig.Devices[dev_idx].version));
                    break;
            }
            return 0;
        }
        //-----------------------------------------------------------------------------
        private bool ExecuteCmd()
        {
            // Sends the head of cmdList and returns true, or returns false on an empty queue so
            // that MainTask polls instead. The monitor is held through the whole transmission, so
            // builders on other threads wait until the frame is written. The sequence byte and
            // checksum are filled in at send time, so a frame that waited in the queue still
            // carries the device's current sequence.
            object obj = null;
            OsdpFrame frame;

            bool taken = false;
            try
            {
                System.Threading.Monitor.Enter(obj = cmdList.SyncRoot, ref taken);
                if (cmdList.Count > 0)
                {
                    frame = (OsdpFrame)cmdList[0];
                    // lastFrame is copied before the edits below, but OsdpFrame keeps its bytes in
                    // an array, so lastFrame also holds the updated sequence and checksum.
                    lastFrame = frame;
                    frame.data[5] = mConfig.Devices[frame.device_idx].seq_number;
                    frame.data[frame.data.Length - 1] = CalculateCheckSum(frame.data, frame.data.Length);
                    cmdList.RemoveAt(0);

                    // Pending received bytes are discarded before sending, so the next read sees
                    // only what arrives after this frame; the 2 ms pause separates the direction
                    // switch from the first byte sent.
                    HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Write);
                    comPort.DiscardInBuffer();
                    comPort.DiscardOutBuffer();
                    System.Threading.Thread.Sleep(2);
                    comPort.Write(frame.data, 0, frame.data.Length);
                    // The line is turned back to Read only after BytesToWrite reaches 0.
                    while (comPort.BytesToWrite > 0)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                    HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Read);

                    // The reply deadline is loaded only if it is 0, so a device that has stopped
                    // answering keeps its first deadline instead of having it pushed back by each
                    // new frame.
                    if (mConfig.Devices[frame.device_idx].tm_comm == 0)
                    {
                        mConfig.Devices[frame.device_idx].tm_comm = COMM_TIMEOUT;
                    }
                    return true;
                }
                return false;
            }
            finally
            {
                if (taken) { System.Threading.Monitor.Exit(obj); }
            }
        }
        //-----------------------------------------------------------------------------
        private byte CalculateCheckSum(byte[] data, int length)
        {
            // Two's-complement checksum over data[0..length-2], skipping data[0] when it is MARK,
            // so the same routine serves outgoing frames (MARK first) and received ones (SOM
            // first). The last byte is the checksum slot and is never summed. Example for a poll
            // to address 1 with sequence 0: 0x53 + 0x01 + 0x07 + 0x00 + 0x00 + 0x60 = 0xBB, and
            // ~0xBB + 1 gives 0x45, so all bytes plus the checksum sum to 0 modulo 256.
            byte checksum = 0;
            int i = 0;
            if (data[0] == MARK) { i++; }
            for (; i < length - 1; i++) { checksum += data[i]; }
            return (byte)(~checksum + 1);
        }
        //-----------------------------------------------------------------------------
        // OSDP CommandS
        //-----------------------------------------------------------------------------
        private void OSDP_Poll(int idx)
        {
            // Builds and writes a poll at once instead of queuing it, using the device's current
            // sequence number. The layout shared by all builders is MARK, SOM, address, length
            // low, length high, control with sequence, command, payload, checksum. Exceptions are
            // swallowed, and MainTask still loads tm_comm afterwards, so a failed poll shows up as
            // a missing reply.
            try
            {
                // Cleared so that a NAK answering this poll does not re-queue the previous
                // command.
                lastFrame.device_idx = -1;
                OsdpFrame frame = new OsdpFrame(8);
                frame.device_idx = idx;
                frame.data[0] = MARK;
                frame.data[1] = SOM;
                frame.data[2] = mConfig.Devices[idx].Addr;
                // The length counts everything but MARK: an 8-byte poll frame declares 7.
                frame.data[3] = (byte)(frame.data.Length - 1);
                frame.data[4] = 0x00;
                frame.data[5] = mConfig.Devices[idx].seq_number;
                frame.data[6] = (byte)OsdpCmd.osdp_POLL;
                frame.data[7] = CalculateCheckSum(frame.data, frame.data.Length);

                HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Write);
                comPort.DiscardInBuffer();
                comPort.DiscardOutBuffer();
                comPort.Write(frame.data, 0, frame.data.Length);
                int wait_write = 0;
                // Spins without sleeping until BytesToWrite is 0, then turns the line back to
                // Read.
                while (comPort.BytesToWrite > 0) { wait_write++; }
                HW.RS485_SetDir(mConfig.UartPort, HW.RS485Dir.Read);
            }
            catch { }
        }
        //-----------------------------------------------------------------------------
        private void OSDP_IDRequest(int idx)
        {
            // Queues an ID request with a single zero payload byte. The sequence and checksum
            // bytes stay 0 here and are filled in by ExecuteCmd; the PDID reply sets version.
            try
            {
                OsdpFrame frame = new OsdpFrame(9);
                frame.device_idx = idx;
                frame.data[0] = MARK;
                frame.data[1] = SOM;
                frame.data[2] = mConfig.Devices[idx].Addr;
                frame.data[3] = (byte)(frame.data.Length - 1);
                frame.data[4] = 0x00;
                frame.data[5] = 0x00;
                frame.data[6] = (byte)OsdpCmd.osdp_ID;
                frame.data[7] = 0x00;
                frame.data[8] = 0x00;

                bool taken = false;
                object obj = null;
                try
                {
                    System.Threading.Monitor.Enter(obj = cmdList.SyncRoot, ref taken);
                    cmdList.Add(frame);
                }
                finally
                {
                    if (taken) { System.Threading.Monitor.Exit(obj); }
                }
            }
            catch { }
        }
        //-----------------------------------------------------------------------------
        private void OSDP_StatusRequest(int idx)
        {
            // Queues a local status request in the same 9-byte layout as the ID request; the
            // LSTATR reply fills tamper and power and drives the tamper timer.
            try
            {
                OsdpFrame frame = new OsdpFrame(9);
                frame.device_idx = idx;
                frame.data[0] = MARK;
                frame.data[1] = SOM;
                frame.data[2] = mConfig.Devices[idx].Addr;
                frame.data[3] = (byte)(frame.data.Length - 1);
                frame.data[4] = 0x00;
                frame.data[5] = 0x00;
                frame.data[6] = (byte)OsdpCmd.osdp_LSTAT;
                frame.data[7] = 0x00;
                frame.data[8] = 0x00;

                bool taken = false;
                object obj = null;
                try
                {
                    System.Threading.Monitor.Enter(obj = cmdList.SyncRoot, ref taken);
                    cmdList.Add(frame);
                }
                finally
                {
                    if (taken) { System.Threading.Monitor.Exit(obj); }
                }
            }
            catch { }
        }
        //-----------------------------------------------------------------------------
        private void OSDP_Buzzer(int idx, OsdpConfig.Action action, byte duration, byte blink, byte count)
        {
            // Queues a 13-byte buzzer command with byte 7 set to 0 and bytes 8 to 11 set by
            // action. Off writes 0x01 and zero times; On writes 0x02 with zero times; Impuls
            // writes 0x02, on time duration, off time 0 and count 1; Blink writes 0x02, blink as
            // both on and off time, and count. None queues nothing.
            try
            {
                if (action == OsdpConfig.Action.None) { return; }
            
                OsdpFrame frame = new OsdpFrame(13);
                frame.device_idx = idx;
                frame.data[0] = MARK;
                frame.data[1] = SOM;
                frame.data[2] = mConfig.Devices[idx].Addr;
                frame.data[3] = (byte)(frame.data.Length - 1);
                frame.data[4] = 0x00;
                frame.data[5] = 0x00;
                frame.data[6] = (byte)OsdpCmd.osdp_BUZ;
                frame.data[7] = 0x00;
                switch (action)
                {
                    case OsdpConfig.Action.Off:
                        frame.data[8] = 0x01;
                        frame.data[9] = 0x00;
                        frame.data[10] = 0x00;
                        frame.data[11] = 0x00;
                        break;
                    case OsdpConfig.Action.On:
                        frame.data[8] = 0x02;
                        frame.data[9] = 0x00;
                        frame.data[10] = 0x00;
                        frame.data[11] = 0x00;
                        break;
                    case OsdpConfig.Action.Impuls:
                        frame.data[8] = 0x02;
                        frame.data[9] = duration;
                        frame.data[10] = 0x00;
                        frame.data[11] = 0x01;
                        break;
                    case OsdpConfig.Action.Blink:
                        frame.data[8] = 0x02;
                        frame.data[9] = blink;
                        frame.data[10] = blink;
                        frame.data[11] = count;
                        break;
                }
                // Checksum slot, filled in by ExecuteCmd.
                frame.data[12] = 0x00;

                bool taken = false;
                object obj = null;
                try
                {
                    System.Threading.Monitor.Enter(obj = cmdList.SyncRoot, ref taken);
                    cmdList.Add(frame);
                }
                finally
                {
                    if (taken) { System.Threading.Monitor.Exit(obj); }
                }
            }
            catch { }
        }
        //-----------------------------------------------------------------------------
        private void OSDP_Led(int idx, OsdpConfig.Action action, OsdpConfig.Color color, OsdpConfig.Color def_color, ushort duration, byte blink)
        {
            // Queues a 22-byte LED command. Bytes 7 to 20 hold the LED settings and byte 21 is the
            // checksum slot filled in by ExecuteCmd. color is the pattern color and def_color the
            // color shown afterwards for Impuls and timed Blink; None queues nothing.
            try
            {
                if (action == OsdpConfig.Action.None) { return; }

                OsdpFrame frame = new OsdpFrame(22);
                frame.device_idx = idx;
                frame.data[0] = MARK;
                frame.data[1] = SOM;
                frame.data[2] = mConfig.Devices[idx].Addr;
                frame.data[3] = (byte)(frame.data.Length - 1);
                frame.data[4] = 0x00;
                frame.data[5] = 0x00;
                frame.data[6] = (byte)OsdpCmd.osdp_LED;
                frame.data[7] = 0x00;
                frame.data[8] = 0x00;
                frame.data[9] = 0x02;   // Reader 2
                switch (action)
                {
                    case OsdpConfig.Action.Off:
                        frame.data[10] = 0x00;
                        frame.data[11] = 0x00;
                        frame.data[12] = 0x00;
                        frame.data[13] = 0x00;
                        frame.data[14] = 0x00;
                        frame.data[15] = 0x00;
                        frame.data[16] = 0x00;
                        frame.data[17] = 0x00;
                        frame.data[18] = 0x00;
                        frame.data[19] = 0x00;
                        frame.data[20] = 0x00;
                        break;
                    // On writes only the color at byte 12, with all times 0.
                    case OsdpConfig.Action.On:
                        frame.data[10] = 0x00;
                        frame.data[11] = 0x00;
                        frame.data[12] = (byte)color;
                        frame.data[13] = 0x00;
                        frame.data[14] = 0x00;
                        frame.data[15] = 0x00;
                        frame.data[16] = 0x00;
                        frame.data[17] = 0x00;
                        frame.data[18] = 0x00;
                        frame.data[19] = 0x00;
                        frame.data[20] = 0x00;
                        break;
                    // Only the low byte of duration fits at byte 10 (a duration of 20 gives 20),
                    // and def_color goes at byte 13.
                    case OsdpConfig.Action.Impuls:
                        frame.data[10] = (byte)duration;
                        frame.data[11] = 0x00;
                        frame.data[12] = (byte)color;
                        frame.data[13] = (byte)def_color;
                        frame.data[14] = 0x00;
                        frame.data[15] = 0x00;
                        frame.data[16] = 0x00;
                        frame.data[17] = 0x00;
                        frame.data[18] = 0x00;
                        frame.data[19] = 0x00;
                        frame.data[20] = 0x00;
                        break;
                    case OsdpConfig.Action.Blink:
                        // Timed blink: blink sets both times at bytes 10 and 11, and duration is
                        // split little-endian into bytes 14 and 15, so 300 gives 0x2C, 0x01. Bytes
                        // 16 and 19 carry 0x01 and def_color. With duration 0, byte 9 is cleared
                        // and the blink pattern moves to bytes 16 to 19 instead.
                        if (duration > 0)
                        {
                            frame.data[10] = blink;
                            frame.data[11] = blink;
                            frame.data[12] = (byte)color;
                            frame.data[13] = 0x00;
                            frame.data[14] = (byte)(duration % 0x100);
                            frame.data[15] = (byte)(duration / 0x100);
                            frame.data[16] = 0x01;
                            frame.data[17] = 0x00;
                            frame.data[18] = 0x00;
                            frame.data[19] = (byte)def_color;
                            frame.data[20] = 0x00;
                        }
                        else
                        {
                            frame.data[9]  = 0x00;
                            frame.data[10] = 0x00;
                            frame.data[11] = 0x00;
                            frame.data[12] = 0x00;
                            frame.data[13] = 0x00;
                            frame.data[14] = 0x00;
                            frame.data[15] = 0x00;
                            frame.data[16] = 0x01;
                            frame.data[17] = blink;
                            frame.data[18] = blink;
                            frame.data[19] = (byte)color;
                            frame.data[20] = 0x00;
                        }
                        break;
                }
                frame.data[21] = 0x00;

                bool taken = false;
                object obj = null;
                try
                {
                    System.Threading.Monitor.Enter(obj = cmdList.SyncRoot, ref taken);
                    cmdList.Add(frame);
                }
                finally
                {
                    if (taken) { System.Threading.Monitor.Exit(obj); }
                }
            }
            catch { }
        }
    }
}
