using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using ZallaNex.Lonworks;
 
namespace ZallaNex
{
    /// <summary>
    /// All members are static, so there is one task per process; Initialize starts its thread and
    /// Shutdown stops it.
    /// </summary>
    static class AccessControlTask
    {

        // ---------------------------------------------------------------
        //  Constants
        // ---------------------------------------------------------------

        // Module name (for logging)
        private const String MODULE_NAME = "Access Control";

        // Watchdog name
        private const String WD_NAME = "Access Control - Watchdog";

        // Separator use for custom format
        private const char CUSTOM_SEP = '#';

        // Diagnostic strings
        private const String DIAG_NOT_CONFIGURED = "Gate/reader not configured";
        /// <summary>
        /// Used as the diagnostic when reader, keyboard or TBS input arrives while the gate is
        /// Locked, or is FreeAccees without an active first access. HandleTBSRequest also sends
        /// this text to the TBS client in its not-configured branch.
        /// </summary>
        private const String DIAG_FREE_ACCESS_BLOCK = "Gate Free Access or Locked";
        private const String DIAG_BADGE_OK = "Access Authorized";
        private const String DIAG_DENY_NOT_IN_TABLE = "Denied - NOT IN TABLE";
        private const String DIAG_DENY_EXCEPTION = "Denied - EXCEPTION";
        private const String DIAG_DENY_TIMETABLE = "Denied - TIMETABLE";
        private const String DIAG_DENY_WRONG_PIN = "Denied - WRONG PIN";
        private const String DIAG_DENY_VALIDATION = "Denied - BADGE VALIDATION";
        private const String DIAG_DENY_NOT_ENABLED = "Denied - BADGE NOT ENABLED";
        private const String DIAG_DENY_ACCESS_LEVEL = "Denied - ACCESS LEVEL";
        private const String DIAG_DENY_ANITPASSBACK = "Denied - ANTI-PASSBACK";
        private const String DIAG_DENY_BLOCK_PIN = "Denied - PIN BLOCKED";
        private const String DIAG_WRONG_FACILITY_CODE = "Denied - FACILITY CODE";
        /// <summary>
        /// Shown when DecodeCustomFormat returns -2, meaning the '#'-separated keyboard message had
        /// the wrong field count or field lengths, or a number that failed to convert.
        /// </summary>
        private const String DIAG_CUSTOM_FMT_ERR = "Wrong Custom Format";
        /// <summary>
        /// Set by HandlePin when no badge has the entered PIN, and only if the gate's PinUnknow
        /// event mask is enabled.
        /// </summary>
        private const String DIAG_PIN_UNKNOW = "PIN Unknown";

        // ---------------------------------------------------------------
        //  Enum / Delegates / Other Structures
        // ---------------------------------------------------------------

        // Task's event
        private class TaskEvent
        {
            /// <summary>
            /// Kinds of queued work. ET_TICK comes from the 100 ms timer and ET_NV_UPDATE from
            /// OnLonNVUpdate. The reset and removal types come from the matching Notify methods,
            /// and ET_TBS_REQUEST from NotifyTBSRequest. AccessThread switches on this value to
            /// pick the handler.
            /// </summary>
            public enum EventType
            {
                ET_TICK,
                ET_NV_UPDATE,
                ET_BADGE_REMOVED,
                ET_RESET_APB,
                ET_RESET_PIN_ERROR,
                ET_RESET_FIRST_ACCESS,
                ET_TBS_REQUEST
            }

            /// <summary>
            /// Each constructor sets only the fields its event type needs, and the rest keep their
            /// defaults (null, 0, false). A handler must therefore read only the property that
            /// belongs to the event's type.
            /// </summary>
            private EventType m_type;
            private NetworkVariable m_nv;
            private int m_gate;
            private bool m_state;
            private ulong m_badge;
            private TBSDriver.TbsData m_tbs_data;

            public TaskEvent(EventType event_type)
            {
                m_type = event_type;
            }

            public TaskEvent(EventType event_type, NetworkVariable nv)
            {
                m_type = event_type;
                m_nv = nv;
            }

            public TaskEvent(EventType event_type, int gate)
            {
                m_type = event_type;
                m_gate = gate;
            }
            public TaskEvent(EventType event_type, ulong badge)
            {
                m_type = event_type;
                m_badge = badge;
            }
            public TaskEvent(EventType event_type, TBSDriver.TbsData data)
            {
                m_type = event_type;
                m_tbs_data = data;
            }
            public TaskEvent(EventType event_type, int gate, bool state)
            {
                m_type = event_type;
                m_gate = gate;
                m_state = state;
            }

            public EventType Type
            {
                get { return m_type; }
            }
            public ZallaNex.Lonworks.NetworkVariable Nv
            {
                get { return m_nv; }
            }
            public int Gate
            {
                get { return m_gate; }
            }
            public bool State
            {
                get { return m_state; }
            }
            public ulong BadgeNr
            {
                get { return m_badge; }
            }
            public TBSDriver.TbsData TbsRequestData
            {
                get { return m_tbs_data; }
            }

        }

        // Badge received structure
        private struct badge_recived_t
        {
            /// <summary>
            /// One shape serves two roles. BadgeReceived uses badge_nr and pin_nr for a badge
            /// waiting for its PIN. FirstBadgeReceived uses badge_nr and just for the first badge
            /// of a double-badge pair. A badge_nr of 0 means nothing is pending.
            /// </summary>
            public UInt64 badge_nr;
            public UInt64 pin_nr;
            public byte just;
        }

        // Lon Comm alarm structure
        private struct lon_comm_alm_t
        {
            /// <summary>
            /// Per-reader communication supervision counters, reloaded with CommCtrlTimeout on
            /// every reader or keyboard message; HandleTimers_1sec sets almReader when one expires.
            /// These arrays are allocated per gate in AccessThread. Because stLonCommAlm is an
            /// array of structs, the code writes through stLonCommAlm[gate] so the element itself
            /// changes rather than a copy.
            /// </summary>
            public UInt32[] tmReader; // timer for msgs from readers
            public UInt32   tmSecLock; // timer for msgs from security lock
            public Boolean[] almReader;
            public Boolean almSecLock;
            public Boolean almState;
        };

        // Anti Pass Back
        private class APB
        {
            /// <summary>
            /// Anti-passback record for one badge at one gate. reader is the last reader the badge
            /// passed. block_timer is the remaining block time, used only in Time mode and 0 in
            /// In_Out mode.
            /// </summary>
            public Int32 reader;
            public UInt64 badge;
            public UInt32 block_timer;

            public APB(Int32 reader_id, UInt64 badge_nr, UInt32 timer)
            {
                reader = reader_id;
                badge = badge_nr;
                block_timer = timer;
            }
        }

        // Pin Error
        private class PinError
        {
            /// <summary>
            /// PIN-error record for one badge at one gate, with a separate error count and block
            /// counter for each reader index (0 or 1).
            /// </summary>
            public UInt64 badge;
            public UInt32[] errors;
            public UInt32[] block_timer;

            public PinError()
            {
                Init(0);
            }

            public PinError(UInt64 badge_nr)
            {
                Init(badge_nr);
            }

            /// <summary>
            /// Both constructors share this setup. The explicit zeroing gives the same values new
            /// arrays already have, so both readers start unblocked with no errors.
            /// </summary>
            private void Init(UInt64 badge_nr)
            {
                badge = badge_nr;
                errors = new UInt32[2];
                block_timer = new UInt32[2];
                for (int x = 0; x < 2; x++)
                {
                    errors[x] = 0;
                    block_timer[x] = 0;
                }
            }
        }

        // Transaction (Entry or Exit) in progress
        private struct transaction_t
        {
            /// <summary>
            /// badge is the badge that opened the gate, or 0 when the exit button or a remote
            /// command opened it. badge2 and justify2 hold the confirming badge of a double-badge
            /// grant, so both badges can be logged when a transit is seen or missed.
            /// </summary>
            public UInt64 badge;
            public UInt64 badge2;
            public Int32 reader; // Reader where the event occured
            public byte justify;
            public byte justify2;
            /// <summary>
            /// Set while the code waits for door feedback to show a transit. GrantAccess returns
            /// this flag, and UpdateGateBusy reports the gate busy while it is true.
            /// </summary>
            public Boolean in_progress;
        }

        // Store last magnetic card read
        private struct magcard_data_t
        {
            /// <summary>
            /// Copy of the last raw digits read at each reader. The next read is compared with it
            /// to drop repeats while tmReaderFilter runs. Its size is set to
            /// SNVT_magcard.MAGCARD_DIGIT in AccessThread.
            /// </summary>
            public byte[] DigitArray;
        }

        // Access deny cause
        public enum DenyCause
        {
            /// <summary>
            /// Returned by IsBadgeEnabled and passed to DenyAccess; BadgeEnabled means access is
            /// allowed. The numeric values are cast to byte and stored in AccessDenied events, so
            /// they are the numbers the event log holds.
            /// </summary>
            BadgeEnabled    = 0,
            NotInTable      = 1,
            Exception       = 2,
            TimeTable       = 3,
            WrongPin        = 4,
            Confirmation    = 5,
            NotEnabled      = 6,
            AccessLevel     = 7,
            AntiPassBack    = 8,
            PinError        = 9
        }


        // ---------------------------------------------------------------
        //  Local Variables
        // ---------------------------------------------------------------

        // Flags to notify AccessThread to stop
        private static Boolean stopThread = false;

        // Is Thread Running
        private static Boolean isRunning = false;

        // Main Thread object
        private static Thread mainThread;

        // Timers
        private static UInt32[] tmOpenCmdMaxSendT = new UInt32[GateConfig.MAX_GATES];
        /// <summary>
        /// One countdown counter per gate, each serviced once per call of its handler. The MaxSendT
        /// counters, tmUnlockGate, tmNoTransitAlm, tmSilentAlm and tmPreAlarmBlink are serviced by
        /// HandleTimers_100msec, and tmMaxDoorOpen, tmMaxTransaction and tmPreAlarm by
        /// HandleTimers_1sec. An expired MaxSendT counter resends its output and is reloaded, while
        /// one found at 0 is reloaded without sending.
        /// </summary>
        private static UInt32[] tmFreeAccessMaxSendT = new UInt32[GateConfig.MAX_GATES];
        private static UInt32[] tmDisabledMaxSendT = new UInt32[GateConfig.MAX_GATES];
        private static UInt32[] tmGateLockedMaxSendT = new UInt32[GateConfig.MAX_GATES];
        private static UInt32[] tmGateBusyMaxSendT = new UInt32[GateConfig.MAX_GATES];
        private static UInt32[] tmUnlockGate = new UInt32[GateConfig.MAX_GATES]; //Unlock duration timer
        private static UInt32[] tmMaxDoorOpen = new UInt32[GateConfig.MAX_GATES]; //Door open timer
        /// <summary>
        /// Reader debounce: while this counter is nonzero, a read identical to LastMagcard is
        /// discarded. It is reloaded from ReaderFilter on every read at that reader.
        /// </summary>
        private static UInt32[,] tmReaderFilter = new UInt32[GateConfig.MAX_GATES, 2]; //Badge bounce delay timer
        /// <summary>
        /// Nonzero while a badge waits for its PIN or a PIN waits for its badge. On expiry
        /// HandleTimers_100msec clears PinReceived and BadgeReceived, so the half-finished entry is
        /// lost.
        /// </summary>
        private static UInt32[,] tmWaitBadgePin = new UInt32[GateConfig.MAX_GATES, 2]; //Badge-pin mode
        private static UInt32[,] tmWaitSecondBadge = new UInt32[GateConfig.MAX_GATES, 2]; //Double badge mode
        /// <summary>
        /// Window for a transit to be seen after the gate opened. On expiry HandleTimers_1sec calls
        /// ResetTransaction, which can raise the no-transit alarm.
        /// </summary>
        private static UInt32[] tmMaxTransaction = new UInt32[GateConfig.MAX_GATES];
        /// <summary>
        /// Delay between the pre-alarm and the full left-open alarm. SetAlarm(PreAlarm, true)
        /// starts it from PreAlarmTime, and on expiry HandleTimers_1sec raises LeftOpenAlm.
        /// </summary>
        private static UInt32[] tmPreAlarm = new UInt32[GateConfig.MAX_GATES];
        /// <summary>
        /// Blink half-period of the pre-alarm. Each expiry flips nvoLeftOpenAlm, loading
        /// PreAlarmOff after switching it off and PreAlarmOn after switching it on.
        /// </summary>
        private static UInt32[] tmPreAlarmBlink = new UInt32[GateConfig.MAX_GATES];
        private static UInt32[] tmLeftOpenAlmMaxSendT = new UInt32[GateConfig.MAX_GATES]; //Left Open Alarm transmission
        private static UInt32[] tmIntrusionAlmMaxSendT = new UInt32[GateConfig.MAX_GATES]; //Intrusion Alarm transmission
        private static UInt32[] tmSabotageAlmMaxSendT = new UInt32[GateConfig.MAX_GATES]; //Sabotage Alarm transmission
        /// <summary>
        /// How long the no-transit output stays on after SetAlarm raises it; on expiry the alarm is
        /// cleared.
        /// </summary>
        private static UInt32[] tmNoTransitAlm = new UInt32[GateConfig.MAX_GATES]; //No transit alarm time for new cpt
        private static UInt32[] tmNoTransitAlmMaxSendT = new UInt32[GateConfig.MAX_GATES]; //No transit alarm max send time
        private static UInt32[] tmSilentAlm = new UInt32[GateConfig.MAX_GATES]; //Silent alarm time for new cpt
        private static UInt32[] tmSilentAlmMaxSendT = new UInt32[GateConfig.MAX_GATES]; //Silent alarm max send
        private static UInt32[] tmCommAlmMaxSendT = new UInt32[GateConfig.MAX_GATES]; // Communication alarm max send time
        /// <summary>
        /// Single resend counter for the master alarm output shared by all gates. SetAlarm reloads
        /// it whenever the master alarm is recomputed.
        /// </summary>
        private static UInt32 tmMasterAlmMaxSendT;

        /// <summary>
        /// Per-gate LON communication supervision. HandleTimers_1sec combines it into almState, and
        /// then, together with the TBS and UART driver states, into nvoCommAlm.
        /// </summary>
        private static lon_comm_alm_t[] stLonCommAlm = new lon_comm_alm_t[GateConfig.MAX_GATES]; // Lon Comm Alarm

        // Transaction in progress
        private static transaction_t[] stTransaction = new transaction_t[GateConfig.MAX_GATES];

        // Event List and Synchronisation
        private static List<TaskEvent> eventList;
        /// <summary>
        /// Wakes AccessThread after an event is queued. Several Set calls before the wait can merge
        /// into one wake-up, which is why the thread drains the whole list each time it wakes.
        /// </summary>
        private static AutoResetEvent autoEvent;

        // Timer
        private static Timer tmPeriodic;

        // Gate variables
        private static GateConfig.IDMode[,] IDMode = new GateConfig.IDMode[GateConfig.MAX_GATES, 2];
        /// <summary>
        /// Effective minimum access level for each gate and reader. It comes from nviAccessLevel,
        /// or from the gate configuration when that value is 255; see SetAccessLevel.
        /// </summary>
        private static Byte[,] AccessLevel = new Byte[GateConfig.MAX_GATES, 2];
        /// <summary>
        /// Effective runtime function of each gate, which can differ from the configured one.
        /// SetGateFunction turns a configured FirstAccess gate into Normal or FreeAccees, and lock
        /// or external inputs can force Locked or FreeAccees.
        /// </summary>
        private static GateConfig.GateFuntion[] GateFunction = new GateConfig.GateFuntion[GateConfig.MAX_GATES];
        /// <summary>
        /// True only for a configured FirstAccess gate that is not locked. FisrtAccessNormalState
        /// then tells whether the gate is in its normal state (true) or held open after a first
        /// access (false), and GrantAccess flips it on each grant.
        /// </summary>
        private static Boolean[] FisrtAccessEnabled = new Boolean[GateConfig.MAX_GATES];
        private static Boolean[] FisrtAccessNormalState = new Boolean[GateConfig.MAX_GATES];

        /// <summary>
        /// Last seen state of each input. These start at SW_NUL so the first real update counts as
        /// a change, and the handlers act only when the new state differs.
        /// </summary>
        private static SNVT_switch.SwState[] DoorState = new SNVT_switch.SwState[GateConfig.MAX_GATES];
        private static SNVT_switch.SwState[] SabotageState = new SNVT_switch.SwState[GateConfig.MAX_GATES];
        private static SNVT_switch.SwState[] ExtEventState = new SNVT_switch.SwState[GateConfig.MAX_GATES];
        private static SNVT_switch.SwState[] LockState = new SNVT_switch.SwState[GateConfig.MAX_GATES];
        private static SNVT_switch.SwState[] SecurityLockState = new SNVT_switch.SwState[GateConfig.MAX_GATES];

        // Anti Pass Back list
        private static List<APB>[] apbList;

        // Badge or Pin recived during Badge/Pin or Double Badge mode
        private static badge_recived_t[,] BadgeReceived = new badge_recived_t[GateConfig.MAX_GATES, 2];
        /// <summary>
        /// PIN typed first in BadgePin mode, waiting for its badge. 0 means none, so a PIN of 0 is
        /// never held here.
        /// </summary>
        private static UInt32[,] PinReceived = new UInt32[GateConfig.MAX_GATES, 2];

        // Badge-pin error list
        private static List<PinError>[] pinerrorList;

        // First badge received during Double Badge mode
        private static badge_recived_t[,] FirstBadgeReceived = new badge_recived_t[GateConfig.MAX_GATES, 2];

        // Last badge information - for reader bounce avoidance
        private static magcard_data_t[,] LastMagcard = new magcard_data_t[GateConfig.MAX_GATES, 2];


        // ---------------------------------------------------------------
        //  Public Functions
        // ---------------------------------------------------------------

        // Task interface
        public static Int32 Initialize()
        {
            // Polls IsRunning up to 50 times at 100 ms intervals, about 5 s. It returns 0 once the
            // thread has finished its setup, -1 on timeout and -255 if starting the thread throws.
            // On timeout the started thread is not stopped.
            try
            {
                mainThread = new Thread(new ThreadStart(AccessThread));
                stopThread = false;
                mainThread.Start();

                for (int x = 0; x < 50; x++)
                {
                    if(IsRunning)
                    {
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Task is running");
                        return 0;
                    }

                    System.Threading.Thread.Sleep(100);
                }

                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Task is not running - TIMEOUT.");
                return -1;
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Task initialization error. {0}\r\n{1}", e.Message, e.StackTrace));
                return -255;
            }
        }

        /// <summary>
        /// Sets the stop flag, then waits up to 50 × 100 ms for the thread's finally block to clear
        /// isRunning. The worker checks the flag each time its event is signalled, and the 100 ms
        /// tick keeps signalling it. The method returns whether or not the thread has ended.
        /// </summary>
        public static void Shutdown()
        {
            stopThread = true;

            int count = 50;
            while (isRunning && count > 0)
            {
                Thread.Sleep(100);
                count--;
            }
        }

        public static Boolean IsRunning
        {
            get { return isRunning; }
        }

        /// <summary>
        /// True only for a valid gate whose effective function is NotUsed or Locked. An
        /// out-of-range gate returns false.
        /// </summary>
        public static Boolean GateIsLocked(Int32 gate)
        {
            if ((gate >= 0) && (gate < GateConfig.MAX_GATES))
            {
                if ((GateFunction[gate] == GateConfig.GateFuntion.NotUsed) ||
                    (GateFunction[gate] == GateConfig.GateFuntion.Locked))
                {
                    return true;
                }
            }

            return false;
        }

        public static Boolean ValidGate(Int32 gate)
        {
            if ((gate >= 0) && (gate < GateConfig.MAX_GATES))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each gate has two readers, indices 0 and 1, matching the second dimension of the
        /// per-reader arrays.
        /// </summary>
        public static Boolean ValidReader(Int32 reader)
        {
            if ((reader >= 0) && (reader < 2))
            {
                return true;
            }
            return false;
        }

        public static Boolean ValidGateReader(Int32 gate, Int32 reader)
        {
            return (ValidGate(gate) && ValidReader(reader));
        }

        // Notify Task of a NV value update
        public static void OnLonNVUpdate(NetworkVariable nv)
        {
            // Called from outside the worker; it only queues the variable and wakes the thread, so
            // all processing happens later in AccessThread. If the thread has not yet created the
            // queue, or has ended and released it, the update is dropped.
            if (null != eventList && null != autoEvent)
            {
                TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_NV_UPDATE, nv);
                lock (eventList)
                {
                    eventList.Add(ev);
                }
                autoEvent.Set();
            }
        }

        // OnTimerExpired
        private static void OnTickExpired(Object state)
        {
            // Timer callback every 100 ms. Queuing a tick instead of working here keeps all timer
            // handling on the worker thread, in order with the other events.
            if (null != eventList && null != autoEvent)
            {
                TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_TICK);
                lock (eventList)
                {
                    eventList.Add(ev);
                }
                autoEvent.Set();
            }
        }

        /// <summary>
        /// Requests that a gate's anti-passback list be cleared. ResetAPBList checks the gate index
        /// later and ignores an out-of-range one.
        /// </summary>
        public static void NotifyAPBListResetCmd(Int32 gate)
        {
            if (null != eventList && null != autoEvent)
            {
                TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_RESET_APB, gate);
                lock (eventList)
                {
                    eventList.Add(ev);
                }
                autoEvent.Set();
            }
        }

        /// <summary>
        /// Same as the anti-passback reset but for the PIN-error list; ResetPinErrorList ignores
        /// out-of-range gates.
        /// </summary>
        public static void NotifyPinErrorListResetCmd(Int32 gate)
        {
            if (null != eventList && null != autoEvent)
            {
                TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_RESET_PIN_ERROR, gate);
                lock (eventList)
                {
                    eventList.Add(ev);
                }
                autoEvent.Set();
            }
        }

        /// <summary>
        /// AccessThread uses this to return a first-access gate to its normal state. It has an
        /// effect only while first access is active on that gate.
        /// </summary>
        public static void NotifyResetFirstAccessCmd(Int32 gate)
        {
            if (null != eventList && null != autoEvent)
            {
                TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_RESET_FIRST_ACCESS, gate);
                lock (eventList)
                {
                    eventList.Add(ev);
                }
                autoEvent.Set();
            }
        }

        /// <summary>
        /// Queues removal of a badge from every gate's anti-passback and PIN-error lists, so a
        /// removed badge leaves no blocking entries.
        /// </summary>
        public static void NotifyBadgeRemoved(UInt64 badge_nr)
        {
            if (null != eventList && null != autoEvent)
            {
                TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_BADGE_REMOVED, badge_nr);
                lock (eventList)
                {
                    eventList.Add(ev);
                }
                autoEvent.Set();
            }
        }

        /// <summary>
        /// Queues a request from the TBS driver. HandleTBSRequest later answers the client through
        /// TBSDriver.GrantAccess or TBSDriver.DenyAccess.
        /// </summary>
        public static void NotifyTBSRequest(TBSDriver.TbsData data)
        {
            if (null != eventList && null != autoEvent)
            {
                TaskEvent ev = new TaskEvent(TaskEvent.EventType.ET_TBS_REQUEST, data);
                lock (eventList)
                {
                    eventList.Add(ev);
                }
                autoEvent.Set();
            }
        }


        // ---------------------------------------------------------------
        //  Task's Thread Functions
        // ---------------------------------------------------------------

        // Task's Thread function
        private static void AccessThread()
        {
            // Owns the task lifecycle. It creates the queue and per-gate lists, starts the tick,
            // resets the LON inputs, then loops until stopThread is set. Its finally block
            // releases the timer, queue and watchdog so IsRunning turns false. DivisionCounter
            // counts ticks so that every tenth tick, about once per second, also runs
            // HandleTimers_1sec.
            int DivisionCounter = 0;

            try
            {
                // Init.
                autoEvent = new AutoResetEvent(false);
                // The queue and wake event are created here on the worker thread. Until then every
                // Notify method and OnTickExpired returns without queuing.
                eventList = new List<TaskEvent>();

                //APB List
                pinerrorList = new List<PinError>[GateConfig.MAX_GATES];
                // Allocates the per-gate lists and the arrays inside lon_comm_alm_t and
                // magcard_data_t, which the static array creation leaves null. This happens before
                // the tick timer starts, because the timer handlers index them.
                apbList = new List<APB>[GateConfig.MAX_GATES]; //Anti Pass Back List
                for (int gate = 0; gate < GateConfig.MAX_GATES; gate++)
                {
                    pinerrorList[gate] = new List<PinError>();
                    apbList[gate] = new List<APB>();
                    stLonCommAlm[gate].tmReader = new UInt32[2];
                    stLonCommAlm[gate].almReader = new Boolean[2];
                    for (int reader = 0; reader < 2; reader++)
                    {
                        LastMagcard[gate, reader].DigitArray = new Byte[SNVT_magcard.MAGCARD_DIGIT];
                    }
                }

                // Start timer (10 times/sec)
                tmPeriodic = new Timer(new TimerCallback(OnTickExpired), null, 0, 100);

                // Init. events
                FilesSQL.EventsSQL.Add(new Event(255, Event.EvtCode.Reset, null));

                // Init. LON Network
                for (int gate = 0; gate < GateConfig.MAX_GATES; gate++)
                {
                    // Writes 255 into each ID-mode and access-level input, sends it, and applies
                    // it without logging. 255 makes SetIDMode and SetAccessLevel fall back to the
                    // gate configuration, so the task starts from configured values.
                    for (int reader = 0; reader < 2; reader++)
                    {
                        LON.nviIdMode[gate, reader].Value = 255;
                        LON.nviIdMode[gate, reader].Send();
                        SetIDMode(gate, reader, false);

                        LON.nviAccessLevel[gate, reader].Value = 255;
                        LON.nviAccessLevel[gate, reader].Send();
                        SetAccessLevel(gate, reader, false);
                    }

                    // Every other gate input is set to SW_NUL to match the cached states, so the
                    // first real value from the network registers as a change. DoorState starting
                    // at SW_NUL also stops the first feedback from raising an intrusion alarm.
                    LON.nviGateFb[gate].SetState(SNVT_switch.SwState.SW_NUL);
                    LON.nviGateFb[gate].Send();
                    LON.nviExtEvent[gate].SetState(SNVT_switch.SwState.SW_NUL);
                    LON.nviExtEvent[gate].Send();
                    LON.nviRemoteCmd[gate].SetState(SNVT_switch.SwState.SW_NUL);
                    LON.nviRemoteCmd[gate].Send();
                    LON.nviLock[gate].SetState(SNVT_switch.SwState.SW_NUL);
                    LON.nviLock[gate].Send();
                    LON.nviSecurityLock[gate].SetState(SNVT_switch.SwState.SW_NUL);
                    LON.nviSecurityLock[gate].Send();

                    LON.nviSabotage[gate].SetState(SNVT_switch.SwState.SW_NUL);
                    LON.nviSabotage[gate].Send();
                    DoorState[gate] = SNVT_switch.SwState.SW_NUL;
                    SabotageState[gate] = SNVT_switch.SwState.SW_NUL;
                    ExtEventState[gate] = SNVT_switch.SwState.SW_NUL;
                    LockState[gate] = SNVT_switch.SwState.SW_NUL;
                    SecurityLockState[gate] = SNVT_switch.SwState.SW_NUL;

                    // Runs after the ID modes and cached input states are set, because
                    // SetGateFunction reads nviLock, nviSecurityLock and ExtEventState. logged is
                    // false, so startup creates no GateState event.
                    SetGateFunction(gate, false);
                }

                // The watchdog is refreshed for every event the loop takes from the queue, so the
                // steady 100 ms ticks keep it alive while the loop is running.
                Watchdog.Create(WD_NAME, 5000, true);
                Watchdog.Start(WD_NAME);

                // Main Monitor Loop
                isRunning = true;
                // The outer loop only restarts the wait after an exception escaped a handler. The
                // inner catch logs it and the loop continues, so one failing event does not end
                // the task.
                while (stopThread == false)
                {
                    try
                    {
                        // Wait for an event
                        while (autoEvent.WaitOne())
                        {
                            // Checked right after waking so a stop request is honoured before the
                            // rest of the queue is processed. Events still queued are discarded
                            // when the finally block releases the list.
                            if (stopThread)
                            {
                                break;
                            }
                        
                            // Event queue
                            while (eventList.Count > 0)
                            {
                                // Each event is removed under the lock but handled outside it, so
                                // producers can queue new events while a handler runs. Events are
                                // taken strictly first in, first out.
                                TaskEvent ev;
                                lock (eventList)
                                {
                                    ev = eventList[0];
                                    eventList.RemoveAt(0);
                                }

                                Watchdog.Refresh(WD_NAME);
                            
                                switch (ev.Type)
                                {
                                    case TaskEvent.EventType.ET_TICK:
                                        HandleTimers_100msec();
                                        // Example: ticks 1 to 9 run only the 100 ms handler. Tick
                                        // 10 resets the counter to 0 and also runs the 1 s
                                        // handler.
                                        if (++DivisionCounter >= 10)
                                        {
                                            DivisionCounter = 0;
                                            HandleTimers_1sec();
                                        }
                                        break;

                                    // The badge is removed on every gate because it may hold
                                    // anti-passback or PIN-error entries on any of them.
                                    case TaskEvent.EventType.ET_BADGE_REMOVED:
                                        for (Int32 gate = 0; gate < GateConfig.MAX_GATES; gate++)
                                        {
                                            RemoveBadgeFromAPBList(gate, ev.BadgeNr);
                                            RemoveBadgeFromPinErrorList(gate, ev.BadgeNr);
                                        }
                                        break;

                                    case TaskEvent.EventType.ET_RESET_APB:
                                        ResetAPBList(ev.Gate);
                                        break;

                                    case TaskEvent.EventType.ET_RESET_PIN_ERROR:
                                        ResetPinErrorList(ev.Gate);
                                        break;

                                    // Only a gate whose first access is active reacts. Forcing the
                                    // normal state and reapplying the gate function moves it out
                                    // of the held-open state into Normal.
                                    case TaskEvent.EventType.ET_RESET_FIRST_ACCESS:
                                        if (FisrtAccessEnabled[ev.Gate])
                                        {
                                            FisrtAccessNormalState[ev.Gate] = true;
                                            SetGateFunction(ev.Gate, true);
                                        }
                                        break;

                                    case TaskEvent.EventType.ET_NV_UPDATE:
                                        HandleNVUpdate(ev.Nv);
                                        break;

                                    case TaskEvent.EventType.ET_TBS_REQUEST:
                                        HandleTBSRequest(ev.TbsRequestData);
                                        break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs the error and carries on. The event that threw has already been
                        // removed from the queue, so it is not retried.
                        SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
                    }
                }
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
            }
            finally
            { 
                // Release resources
                if (null != tmPeriodic)
                {
                    // Runs however the thread ends. Nulling eventList and autoEvent turns later
                    // Notify calls into no-ops, and clearing isRunning lets Shutdown see the end.
                    tmPeriodic.Dispose();
                }
                eventList = null;
                autoEvent = null;

                Watchdog.Stop(WD_NAME);
                isRunning = false;
            }
        }

        // Called each 100msec
        private static void HandleTimers_100msec()
        {
            // Gates with no configuration, or configured NotUsed, are skipped, so their waits and
            // periodic resends are not serviced.
            for (Int32 gate = 0; gate < GateConfig.MAX_GATES; gate++)
            {
                GateConfig GateCnf = FilesSQL.GateConfigSQL.Get(gate);
                if ((null == GateCnf) || (GateCnf.Function == GateConfig.GateFuntion.NotUsed))
                    continue;
                for (Int32 reader = 0; reader < 2; reader++)
                {
                    // Handle transaction (badge+pin) when pin wait time expire
                    if (Utility.IsTimerExpired(ref tmWaitBadgePin[gate, reader]))
                    {
                        // Expired badge/PIN wait: both halves are dropped, so the next badge or
                        // PIN starts a new pairing.
                        PinReceived[gate, reader] = 0;
                        BadgeReceived[gate, reader].badge_nr = 0;
                        BadgeReceived[gate, reader].pin_nr = 0;
                    }

                    // Handle transaction (double badge) when badge wait time expire
                    if (Utility.IsTimerExpired(ref tmWaitSecondBadge[gate, reader]))
                    {
                        // Expired double-badge wait: the first badge is forgotten, and the next
                        // badge counts as a new first badge.
                        FirstBadgeReceived[gate, reader].badge_nr = 0;
                        FirstBadgeReceived[gate, reader].just = 0;
                    }

                    // Reader Filter Timer
                    Utility.IsTimerExpired(ref tmReaderFilter[gate, reader]);
                }

                // Handle timer that controls the blinking of the pre alarm
                if (Utility.IsTimerExpired(ref tmPreAlarmBlink[gate]))
                {
                    // Each expiry flips the output and loads the other half-period. Example: with
                    // PreAlarmOn 5 and PreAlarmOff 3, the output is on for 5 calls, off for 3, on
                    // for 5, and so on. This continues until SetAlarm sets the blink counter to 0.
                    if (LON.nvoLeftOpenAlm[gate].State == SNVT_switch.SwState.SW_ON)
                    {
                        LON.nvoLeftOpenAlm[gate].SetState(SNVT_switch.SwState.SW_OFF);
                        tmPreAlarmBlink[gate] = LON.cpGateConfig[gate].Value.PreAlarmOff;
                    }
                    else
                    {
                        LON.nvoLeftOpenAlm[gate].SetState(SNVT_switch.SwState.SW_ON);
                        tmPreAlarmBlink[gate] = LON.cpGateConfig[gate].Value.PreAlarmOn;
                    }
                    LON.nvoLeftOpenAlm[gate].Send();
                }

                // Handle timer that controls the openning of the gate
                if (Utility.IsTimerExpired(ref tmUnlockGate[gate]))
                {
                    // The unlock period has ended, so the open command is switched off. A door
                    // close, a lock or a new grant can stop this counter earlier by setting it to
                    // 0.
                    OpenCmd(gate, false);
                }

                // Handle no transit alarm timer
                if (Utility.IsTimerExpired(ref tmNoTransitAlm[gate]))
                {
                    // SetAlarm starts this counter with NoTransitAlmDuration when the alarm is
                    // raised, so the no-transit output is a timed pulse cleared here.
                    SetAlarm(gate, GateConfig.AlmMask.NoTransitAlm, false);
                }

                // Handle no transit alarm max send timer
                if (Utility.IsTimerExpired(ref tmNoTransitAlmMaxSendT[gate]))
                {
                    // Same pattern for each output below. On expiry the current value is resent
                    // and the counter is reloaded from its MaxSendTime, giving a periodic
                    // heartbeat. A counter found at 0 is only reloaded, which starts the cycle for
                    // a counter that was never set.
                    LON.nvoNoTransitAlm[gate].Send();
                    tmNoTransitAlmMaxSendT[gate] = LON.cpNoTransitAlm_MaxSendTime[gate].Value;
                }
                else if (tmNoTransitAlmMaxSendT[gate] == 0)
                {
                    tmNoTransitAlmMaxSendT[gate] = LON.cpNoTransitAlm_MaxSendTime[gate].Value;
                }

                // Handle Left Open Alarm Max Send Timer
                if (Utility.IsTimerExpired(ref tmLeftOpenAlmMaxSendT[gate]))
                {
                    LON.nvoLeftOpenAlm[gate].Send();
                    tmLeftOpenAlmMaxSendT[gate] = LON.cpLeftOpenAlm_MaxSendTime[gate].Value;
                }
                else if (tmLeftOpenAlmMaxSendT[gate] == 0)
                {
                    tmLeftOpenAlmMaxSendT[gate] = LON.cpLeftOpenAlm_MaxSendTime[gate].Value;
                }

                // Handle Intrusion Alarm Max Send Timer
                if (Utility.IsTimerExpired(ref tmIntrusionAlmMaxSendT[gate]))
                {
                    LON.nvoIntrusionAlm[gate].Send();
                    tmIntrusionAlmMaxSendT[gate] = LON.cpIntrusionAlm_MaxSendTime[gate].Value;
                }
                else if (tmIntrusionAlmMaxSendT[gate] == 0)
                {
                    tmIntrusionAlmMaxSendT[gate] = LON.cpIntrusionAlm_MaxSendTime[gate].Value;
                }

                // Handle Sabotage Alarm Max Send Timer
                if (Utility.IsTimerExpired(ref tmSabotageAlmMaxSendT[gate]))
                {
                    LON.nvoSabotageAlm[gate].Send();
                    tmSabotageAlmMaxSendT[gate] = LON.cpSabotageAlm_MaxSendTime[gate].Value;
                }
                else if (tmSabotageAlmMaxSendT[gate] == 0)
                {
                    tmSabotageAlmMaxSendT[gate] = LON.cpSabotageAlm_MaxSendTime[gate].Value;
                }

                // Handle silent alarm timer
                if (Utility.IsTimerExpired(ref tmSilentAlm[gate]))
                {
                    // The silent alarm output is likewise held for SilentAlmDuration and then
                    // cleared here.
                    SetAlarm(gate, GateConfig.AlmMask.SilentAlm, false);
                }

                // Handle silent alarm max send timer
                if (Utility.IsTimerExpired(ref tmSilentAlmMaxSendT[gate]))
                {
                    LON.nvoSilentAlm[gate].Send();
                    tmSilentAlmMaxSendT[gate] = LON.cpSilentAlm_MaxSendTime[gate].Value;
                }
                else if (tmSilentAlmMaxSendT[gate] == 0)
                {
                    tmSilentAlmMaxSendT[gate] = LON.cpSilentAlm_MaxSendTime[gate].Value;
                }

                // Handle Disabled Max Send Timer
                if (Utility.IsTimerExpired(ref tmDisabledMaxSendT[gate]))
                {
                    LON.nvoDisabled[gate].Send();
                    tmDisabledMaxSendT[gate] = LON.cpDisabled_MaxSendTime[gate].Value;
                }
                else if (tmDisabledMaxSendT[gate] == 0)
                {
                    tmDisabledMaxSendT[gate] = LON.cpDisabled_MaxSendTime[gate].Value;
                }

                // Handle Free Access Max Send Timer
                if (Utility.IsTimerExpired(ref tmFreeAccessMaxSendT[gate]))
                {
                    LON.nvoFreeAccess[gate].Send();
                    tmFreeAccessMaxSendT[gate] = LON.cpFreeAccess_MaxSendTime[gate].Value;
                }
                else if (tmFreeAccessMaxSendT[gate] == 0)
                {
                    tmFreeAccessMaxSendT[gate] = LON.cpFreeAccess_MaxSendTime[gate].Value;
                }

                // Handle Open Command Max Send Timer
                if (Utility.IsTimerExpired(ref tmOpenCmdMaxSendT[gate]))
                {
                    // OpenCmd also reloads this counter whenever it changes the command, so a
                    // heartbeat resend comes only after a full MaxSendTime without a change.
                    LON.nvoOpenCmd[gate].Send();
                    tmOpenCmdMaxSendT[gate] = LON.cpOpenCmd_MaxSendTime[gate].Value;
                }
                else if (tmOpenCmdMaxSendT[gate] == 0)
                {
                    tmOpenCmdMaxSendT[gate] = LON.cpOpenCmd_MaxSendTime[gate].Value;
                }

                // Handle Gate Locked Max Send Timer
                if (Utility.IsTimerExpired(ref tmGateLockedMaxSendT[gate]))
                {
                    LON.nvoGateLocked[gate].Send();
                    tmGateLockedMaxSendT[gate] = LON.cpGateLocked_MaxSendTime[gate].Value;
                }
                else if (tmGateLockedMaxSendT[gate] == 0)
                {
                    tmGateLockedMaxSendT[gate] = LON.cpGateLocked_MaxSendTime[gate].Value;
                }

                // Handle Gate Busy Max Send Timer
                if (Utility.IsTimerExpired(ref tmGateBusyMaxSendT[gate]))
                {
                    LON.nvoGateBusy[gate].Send();
                    tmGateBusyMaxSendT[gate] = LON.cpGateBusy_MaxSendTime[gate].Value;
                }
                else if (tmGateBusyMaxSendT[gate] == 0)
                {
                    tmGateBusyMaxSendT[gate] = LON.cpGateBusy_MaxSendTime[gate].Value;
                }

                // Handle Communication Alarm Max Send Timer
                if (Utility.IsTimerExpired(ref tmCommAlmMaxSendT[gate]))
                {
                    LON.nvoCommAlm[gate].Send();
                    tmCommAlmMaxSendT[gate] = LON.cpCommAlm_MaxSendTime[gate].Value;
                }
                else if (tmCommAlmMaxSendT[gate] == 0)
                {
                    tmCommAlmMaxSendT[gate] = LON.cpCommAlm_MaxSendTime[gate].Value;
                }
            }

            // Handle Master Alarm Max Sent Timer
            if (Utility.IsTimerExpired(ref tmMasterAlmMaxSendT))
            {
                // The master alarm is shared by all gates, so its heartbeat is handled once, after
                // the gate loop.
                LON.nvoMasterAlm.Send();
                tmMasterAlmMaxSendT = LON.cpMasterAlm_MaxSendTime.Value;
            }
            else if (tmMasterAlmMaxSendT == 0)
            {
                tmMasterAlmMaxSendT = LON.cpMasterAlm_MaxSendTime.Value;
            }
        }

        // Called each second
        private static void HandleTimers_1sec()
        {
            for (Int32 gate = 0; gate < GateConfig.MAX_GATES; gate++)
            {
                GateConfig GateCnf = FilesSQL.GateConfigSQL.Get(gate);
                if ((null == GateCnf) || (GateCnf.Function == GateConfig.GateFuntion.NotUsed))
                    continue;

                // Handle max transaction timer
                if (Utility.IsTimerExpired(ref tmMaxTransaction[gate]))
                {
                    // When the transit window closes, the gate is normally relocked. The exception
                    // is a first-access gate held open (enabled and not in normal state), which
                    // must stay open.
                    Boolean unlock = true;
                    if ((FisrtAccessEnabled[gate]) && (FisrtAccessNormalState[gate] == false))
                    {
                        // Gate remain open for first access...
                        unlock = false;
                    }

                    // logged is true, so a grant whose transit never happened produces
                    // NoTransitAlarm events and the alarm when that alarm is enabled.
                    // UpdateGateBusy then reports the gate free.
                    ResetTransaction(gate, unlock, true);
                    UpdateGateBusy(gate);
                }

                // Handle gate open too long timer
                if ((Utility.IsTimerExpired(ref tmMaxDoorOpen[gate])) && (GateCnf.AlarmEnabled(GateConfig.AlmMask.LeftOpenAlm)))
                {
                    // IsTimerExpired is the left operand, so the counter is serviced even when the
                    // left-open alarm is disabled. With a PreAlarmTime the blinking pre-alarm
                    // starts first and tmPreAlarm leads to the full alarm later. With PreAlarmTime
                    // 0, the left-open alarm and its event come at once.
                    if (GateCnf.PreAlarmTime > 0)
                    {
                        // Start pre-alarm
                        SetAlarm(gate, GateConfig.AlmMask.PreAlarm, true);
                    }
                    else
                    {
                        // Set Left Open Alarm
                        FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.LeftOpenAlarm, null));
                        SetAlarm(gate, GateConfig.AlmMask.LeftOpenAlm, true);
                    }
                }

                // Handle pre-alarm
                if ((Utility.IsTimerExpired(ref tmPreAlarm[gate])) && (GateCnf.AlarmEnabled(GateConfig.AlmMask.LeftOpenAlm)))
                {
                    // Set Left Open Alarm
                    FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.LeftOpenAlarm, null));
                    SetAlarm(gate, GateConfig.AlmMask.LeftOpenAlm, true);
                }

                // Handle local anti pass back timeout
                if (GateCnf.LocalAPB == GateConfig.LocalApb.Time)
                {
                    // Time-mode anti-passback: an entry whose block counter expires is removed, so
                    // the badge may pass the same reader again.
                    for (Int32 i = 0; i < apbList[gate].Count; i++)
                    {
                        if (Utility.IsTimerExpired(ref apbList[gate][i].block_timer))
                        {
                            apbList[gate].RemoveAt(i);
                        }
                    }
                }

                // Handle Pin error timeout
                Boolean found = false;
                // A record is dropped when either reader's block counter expires. This also
                // discards the other reader's error count for that badge.
                for (Int32 i = 0; i < pinerrorList[gate].Count; i++)
                {
                    found = false;
                    for (Int32 reader = 0; reader < 2; reader++)
                    {
                        if (Utility.IsTimerExpired(ref pinerrorList[gate][i].block_timer[reader]))
                        {
                            found = true;
                        }
                    }
                    if (found)
                    {
                        pinerrorList[gate].RemoveAt(i);
                    }
                }

                // Handle Communication Alarm
                if (LON.cpGateConfig[gate].Value.CommCtrlTimeout > 0)
                {
                    // A supervised reader's counter is reloaded by every message from it. If no
                    // message arrives within CommCtrlTimeout, expiry flags that reader. A counter
                    // at 0 is armed here, so supervision starts even before the first message, and
                    // unsupervised readers are never flagged.
                    for (int reader = 0; reader < 2; reader++)
                    {
                        if (LON.cpGateConfig[gate].Value.ComCtrlReader[reader])
                        {
                            if (Utility.IsTimerExpired(ref stLonCommAlm[gate].tmReader[reader]))
                            {
                                stLonCommAlm[gate].almReader[reader] = true;
                            }
                            else if (stLonCommAlm[gate].tmReader[reader] == 0)
                            {
                                stLonCommAlm[gate].tmReader[reader] = LON.cpGateConfig[gate].Value.CommCtrlTimeout;
                            }
                        }
                        else
                        {
                            stLonCommAlm[gate].almReader[reader] = false;
                        }
                    }

                    // The security lock is supervised the same way, and its counter is reloaded by
                    // every nviSecurityLock update.
                    if (LON.cpGateConfig[gate].Value.ComCtrlSecLock)
                    {
                        if (Utility.IsTimerExpired(ref stLonCommAlm[gate].tmSecLock))
                        {
                            stLonCommAlm[gate].almSecLock = true;
                        }
                        else if (stLonCommAlm[gate].tmSecLock == 0)
                        {
                            stLonCommAlm[gate].tmSecLock = LON.cpGateConfig[gate].Value.CommCtrlTimeout;
                        }
                    }
                    else
                    {
                        stLonCommAlm[gate].almSecLock = false;
                    }
                }
                else
                {
                    // A CommCtrlTimeout of 0 switches supervision off and clears every flag, which
                    // then clears almState below.
                    stLonCommAlm[gate].almSecLock = false;
                    for (Int32 reader = 0; reader < 2; reader++)
                    {
                        stLonCommAlm[gate].almReader[reader] = false;
                    }
                }

                // almState changes only on transitions of the combined flag. The LONCommStatus
                // event (1 for active, 0 for cleared) is therefore logged once per change, not
                // every second.
                bool comm_alm = stLonCommAlm[gate].almSecLock;
                for (Int32 reader = 0; reader < 2; reader++)
                {
                    if (stLonCommAlm[gate].almReader[reader])
                        comm_alm = true;
                }
                if (comm_alm)
                {
                    if (!stLonCommAlm[gate].almState)
                    {
                        if (GateCnf.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm))
                        {
                            FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.LONCommStatus, (byte)1));
                        }
                        stLonCommAlm[gate].almState = true;
                        OEConsole.DebugLine(String.Format("{0} -> Gate[{1}],  Comm. Alarm : ACTIVE", MODULE_NAME, gate));
                    }
                }
                else if (stLonCommAlm[gate].almState)
                {
                    if (GateCnf.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm))
                    {
                        FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.LONCommStatus, (byte)0));
                    }
                    stLonCommAlm[gate].almState = false;
                    OEConsole.DebugLine(String.Format("{0} -> Gate[{1}],  Comm. Alarm : NOT ACTIVE", MODULE_NAME, gate));
                }
                // Handle Comm Alm
                if (GateCnf.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm))
                {
                    // The gate's communication alarm output is the OR of LON supervision, the TBS
                    // driver and every present UART driver. SetAlarm is called only when the
                    // output differs, which avoids resending and recomputing the master alarm
                    // every second. With the alarm disabled in the mask, this block does not touch
                    // the output.
                    Boolean any_comm_alm = false;
                    if (stLonCommAlm[gate].almState)
                        any_comm_alm = true;

                    if (TBSDriver.GetCommAlmState(gate))
                        any_comm_alm = true;

                    for (int index = 0; index < UARTDrivers.NUM_UART_DRIVERS; index++)
                    {
                        if (UARTDrivers.UartDrivers[index] != null)
                        {
                            if (UARTDrivers.UartDrivers[index].GetCommAlmState(gate))
                                any_comm_alm = true;
                        }
                    }


                    if ((any_comm_alm && LON.nvoCommAlm[gate].State != SNVT_switch.SwState.SW_ON) ||
                        (!any_comm_alm && LON.nvoCommAlm[gate].State != SNVT_switch.SwState.SW_OFF))
                    {
                        SetAlarm(gate, GateConfig.AlmMask.CommunicationAlarm, any_comm_alm);
                    }
                }

                // Handle Sabotage Uart Alm
                if (GateCnf.AlarmEnabled(GateConfig.AlmMask.SabotageAlm))
                {
                    // The sabotage output is the OR of the LON sabotage input and the UART
                    // drivers, handled like the communication alarm. This is where the output is
                    // cleared once every source is off, because the nviSabotage handler only sets
                    // it.
                    Boolean any_sabotage_alm = false;
                    if (LON.nviSabotage[gate].State == SNVT_switch.SwState.SW_ON)
                        any_sabotage_alm = true;

                    for (int index = 0; index < UARTDrivers.NUM_UART_DRIVERS; index++)
                    {
                        if (UARTDrivers.UartDrivers[index] != null)
                        {
                            if (UARTDrivers.UartDrivers[index].GetSabotageAlmState(gate))
                                any_sabotage_alm = true;
                        }
                    }

                    if ((any_sabotage_alm && LON.nvoSabotageAlm[gate].State != SNVT_switch.SwState.SW_ON) ||
                        (!any_sabotage_alm && LON.nvoSabotageAlm[gate].State != SNVT_switch.SwState.SW_OFF))
                    {
                        SetAlarm(gate, GateConfig.AlmMask.SabotageAlm, any_sabotage_alm);
                    }
                }
            }
        }

        // Handle LON Variable Update
        private static void HandleNVUpdate(NetworkVariable nv)
        {
            // Dispatches one network-variable update. Variables of other LonMark objects are
            // ignored. For gate-object variables, NVOffset gives the gate, and the variable is
            // compared by reference with each of that gate's inputs in turn; each branch returns
            // after handling. Reader, keyboard and exit-button updates run identification, while
            // the other inputs change mode, level, lock, door or alarm state.
            Int32 reader;
            Boolean local_pin = false;
            byte just = 0;
            UInt64 badge_nr = 0;
            UInt32 pin_nr = 0;

            // This module uses only the Access Control LON Device
            if (nv.LonMarkObj != (int)LON.LonMarkObj.GATE_OBJ)
            {
                return;
            }

            // Get Gate/config number
            Int32 gate = nv.NVOffset;
            // A gate without configuration ignores the update.
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (null == gate_cnf)
            {
                return;
            }

            // NV nviReader[0..1]
            if ((nv == LON.nviReader[gate, 0]) || (nv == LON.nviReader[gate, 1]))
            {
                reader = (nv == LON.nviReader[gate, 0]) ? 0 : 1;
                // Any reader message, even an empty or erroneous one, counts as proof that the
                // reader is alive for communication supervision.
                stLonCommAlm[gate].tmReader[reader] = LON.cpGateConfig[gate].Value.CommCtrlTimeout;
                stLonCommAlm[gate].almReader[reader] = false;
                // A usable read must start with the value 0x0B, and a read whose first two values
                // are 0x0B then 0x0F is also rejected. Both cases return after the supervision
                // counter has been refreshed.
                if (LON.nviReader[gate, reader].DigitArray[0] != 0x0B)
                {
                    // No message
                    return;
                }
                else if ((LON.nviReader[gate, reader].DigitArray[0] == 0x0B) && (LON.nviReader[gate, reader].DigitArray[1] == 0x0F))
                {
                    // Transmission error
                    return;
                }
                // Badges are processed when the gate is Normal, or when it shows FreeAccees only
                // because first access is active, so a second badge can end the hold. Any other
                // gate function falls through to a diagnostic.
                if ((GateFunction[gate] == GateConfig.GateFuntion.Normal) ||
                    ((GateFunction[gate] == GateConfig.GateFuntion.FreeAccees) && (FisrtAccessEnabled[gate])))
                {
                    // Only badge-capable modes read the card. A reader in any other mode ends at
                    // the diagnostic below without checking the card.
                    if ((IDMode[gate, reader] == GateConfig.IDMode.Badge) ||
                        (IDMode[gate, reader] == GateConfig.IDMode.BadgePin) ||
                        (IDMode[gate, reader] == GateConfig.IDMode.DoubleBadge))
                    {
                        // Reader filter
                        Boolean same_magcard = false;
                        // Debounce applies only when ReaderFilter is nonzero: a read equal to the
                        // previous one at this reader is dropped while the filter counter runs.
                        // The stored copy and the counter are refreshed on every read, including
                        // dropped ones, so a badge presented repeatedly keeps being filtered.
                        if (LON.cpGateConfig[gate].Value.ReaderFilter[reader] > 0)
                        {
                            if ((Enumerable.SequenceEqual(LON.nviReader[gate, reader].DigitArray, LastMagcard[gate, reader].DigitArray)) &&
                                (tmReaderFilter[gate, reader] > 0))
                            {
                                same_magcard = true;
                            }
                            LON.nviReader[gate, reader].DigitArray.CopyTo(LastMagcard[gate, reader].DigitArray, 0);
                            tmReaderFilter[gate, reader] = LON.cpGateConfig[gate].Value.ReaderFilter[reader];
                            if (same_magcard)
                            {
                                return;
                            }
                        }

                        // Check Badge format
                        if (CheckBadgeFormat(gate, reader, out badge_nr))
                        {
                            // Get Badge
                            Badge match_badge = FilesSQL.BadgesSQL.Get(badge_nr);
                            // badge_nr now holds the parsed number, or 0 if the format has no B
                            // field. An unknown badge is NotInTable; a known one is checked by
                            // IsBadgeEnabled against this reader's effective access level.
                            DenyCause deny_cause;
                            if (null == match_badge)
                            {
                                deny_cause = DenyCause.NotInTable;
                            }
                            else
                            {
                                // Verify Access
                                deny_cause = IsBadgeEnabled(match_badge, gate, reader, AccessLevel[gate, reader]);
                            }

                            // Handle Access
                            if (deny_cause == DenyCause.BadgeEnabled)
                            {
                                // The mode decides what a valid badge does. Badge grants at once,
                                // BadgePin pairs it with a PIN, and DoubleBadge pairs it with a
                                // second badge.
                                switch (IDMode[gate, reader])
                                {
                                    // Badge Only
                                    case GateConfig.IDMode.Badge:
                                        GrantAccess(gate, reader, match_badge.BadgeNr, 0x00);
                                        break;

                                    // Badge + PIN
                                    case GateConfig.IDMode.BadgePin:
                                        // A PIN typed earlier is waiting, so the pairing completes
                                        // now. While the badge is blocked at this reader,
                                        // CheckPinError refuses it and the PIN is not compared.
                                        if (PinReceived[gate, reader] > 0)
                                        {
                                            // PIN is already received, We fisnish the transaction
                                            if (CheckPinError(gate, reader, match_badge.BadgeNr))
                                            {
                                                if (match_badge.PinNr == PinReceived[gate, reader])
                                                {
                                                    GrantAccess(gate, reader, match_badge.BadgeNr, 0x00);
                                                    SetPinError(gate, reader, match_badge.BadgeNr, false);
                                                }
                                                else
                                                {
                                                    // With SilentAlm set to PinPlusOne, a PIN one above
                                                    // the stored one still grants, and raises the silent
                                                    // alarm and its event when that alarm is enabled.
                                                    // Example: stored 1234, typed 1235. A stored PIN of
                                                    // 0 is excluded.
                                                    if ((gate_cnf.SilentAlarm == GateConfig.SilentAlm.PinPlusOne) &&
                                                        (PinReceived[gate, reader] == (match_badge.PinNr + 1)) && (match_badge.PinNr != 0))
                                                    {
                                                        GrantAccess(gate, reader, match_badge.BadgeNr, 0x00);
                                                        SetPinError(gate, reader, match_badge.BadgeNr, false);
                                                        if (gate_cnf.AlarmEnabled(GateConfig.AlmMask.SilentAlm))
                                                        {
                                                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.SilentAlarm, match_badge.BadgeNr, 0));
                                                            SetAlarm(gate, GateConfig.AlmMask.SilentAlm, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A wrong PIN denies and counts an error, which may
                                                        // start the block. A correct PIN removes the badge's
                                                        // error record.
                                                        DenyAccess(gate, reader, DenyCause.WrongPin, match_badge.BadgeNr);
                                                        SetPinError(gate, reader, match_badge.BadgeNr, true);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                DenyAccess(gate, reader, DenyCause.PinError, match_badge.BadgeNr);
                                            }
                                            // The pairing state is cleared whatever the outcome,
                                            // so each badge/PIN pair is evaluated once.
                                            BadgeReceived[gate, reader].badge_nr = 0;
                                            BadgeReceived[gate, reader].pin_nr = 0;
                                            PinReceived[gate, reader] = 0;
                                            tmWaitBadgePin[gate, reader] = 0;
                                        }
                                        else
                                        {
                                            // Wait For PIN
                                            BadgeReceived[gate, reader].badge_nr = match_badge.BadgeNr;
                                            BadgeReceived[gate, reader].pin_nr = match_badge.PinNr;
                                            // No PIN yet: the badge and its stored PIN are kept
                                            // and the wait starts. A later keyboard PIN completes
                                            // the pair, or HandleTimers_100msec drops it when
                                            // BadgePinWaitTime runs out.
                                            tmWaitBadgePin[gate, reader] = LON.cpGateConfig[gate].Value.BadgePinWaitTime;
                                        }
                                        break;

                                    // Double Badge
                                    case GateConfig.IDMode.DoubleBadge:
                                        // Reader badges carry no justification, so 0 is passed.
                                        just = 0x00;
                                        HandleDoubleBadge(gate, reader, gate_cnf, match_badge, just);
                                        break;
                                }
                            }
                            else
                            {
                                // A denied badge in DoubleBadge mode also cancels any pending
                                // first badge, so the pair must start over.
                                DenyAccess(gate, reader, deny_cause, badge_nr);
                                if (IDMode[gate, reader] == GateConfig.IDMode.DoubleBadge)
                                {
                                    FirstBadgeReceived[gate, reader].badge_nr = 0;
                                    FirstBadgeReceived[gate, reader].just = 0;
                                    tmWaitSecondBadge[gate, reader] = 0;
                                }
                            }
                        }
                        else
                        {
                            // CheckBadgeFormat returned false. Both a facility-code mismatch and a
                            // parse failure end here, and both are reported as a wrong facility
                            // code.
                            OEConsole.DebugLine(String.Format("{0} -> Gate[{1}], Reader[{2}] - Facility Code not valid!", MODULE_NAME, gate, reader));
                            if (gate_cnf.EventEnabled(GateConfig.EvtMask.WrongFacilityCode))
                            {
                                FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.WrongFacilityCode, null));
                            }
                            LON.nvoDiagnostic[gate].Value = DIAG_WRONG_FACILITY_CODE;
                            LON.nvoDiagnostic[gate].Send();
                        }
                        return;
                    }
                }
                // Reached for an unusable gate function or a non-badge ID mode. Locked and
                // FreeAccees report the free-access/locked text; any other case reports the
                // not-configured text.
                if ((GateFunction[gate] == GateConfig.GateFuntion.Locked) ||
                    (GateFunction[gate] == GateConfig.GateFuntion.FreeAccees))
                {
                    LON.nvoDiagnostic[gate].Value = DIAG_FREE_ACCESS_BLOCK;
                    LON.nvoDiagnostic[gate].Send();
                }
                else
                {
                    LON.nvoDiagnostic[gate].Value = DIAG_NOT_CONFIGURED;
                    LON.nvoDiagnostic[gate].Send();
                }
                return;
            }

            // NV nviKeyboard[0..1]
            if ((nv == LON.nviKeyboard[gate, 0]) || (nv == LON.nviKeyboard[gate, 1]))
            {
                // Keyboard messages count as reader activity for supervision, just like reader
                // messages. An empty value or "##" is ignored afterwards.
                reader = (nv == LON.nviKeyboard[gate, 0]) ? 0 : 1;
                stLonCommAlm[gate].tmReader[reader] = LON.cpGateConfig[gate].Value.CommCtrlTimeout;
                stLonCommAlm[gate].almReader[reader] = false;
                if (LON.nviKeyboard[gate, reader].Value.Length == 0)
                {
                    // No message
                    return;
                }
                else if (LON.nviKeyboard[gate, reader].Value.CompareTo("##") == 0)
                {
                    // Transmission error
                    return;
                }
                // Messages starting with '#' use the custom format, carrying badge, PIN and
                // options together. Messages starting with a digit are a plain PIN, and anything
                // else is ignored.
                if ((GateFunction[gate] == GateConfig.GateFuntion.Normal) ||
                    ((GateFunction[gate] == GateConfig.GateFuntion.FreeAccees) && (FisrtAccessEnabled[gate])))
                {
                    // Handle different messages
                    if (LON.nviKeyboard[gate, reader].Value[0] == CUSTOM_SEP)
                    {
                        // DecodeCustomFormat can replace reader with the one named in the message,
                        // so every later lookup (ID mode, access level, events) uses that reader.
                        // It returns 0 when valid, -1 for an unknown facility code and -2 for a
                        // malformed message.
                        int val = DecodeCustomFormat(gate, ref reader, ref badge_nr, ref pin_nr, ref just, ref local_pin);
                        if (IDMode[gate, reader] != GateConfig.IDMode.Disabled)
                        {
                            if (val == 0) // Code OK
                            {
                                // The message's alarm flag raises the silent alarm before the
                                // badge is even looked up, so it fires whether access is then
                                // granted or denied.
                                if ((local_pin) && (gate_cnf.AlarmEnabled(GateConfig.AlmMask.SilentAlm)))
                                {
                                    FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.SilentAlarm, badge_nr, 0));
                                    SetAlarm(gate, GateConfig.AlmMask.SilentAlm, true);
                                }

                                Badge match_badge = FilesSQL.BadgesSQL.Get(badge_nr);
                                DenyCause deny_cause;
                                if (null == match_badge)
                                {
                                    deny_cause = DenyCause.NotInTable;
                                }
                                else
                                {
                                    // Verify Access
                                    deny_cause = IsBadgeEnabled(match_badge, gate, reader, AccessLevel[gate, reader]);
                                }
                                // The message carries everything at once. Badge ignores the PIN,
                                // Pin ignores the badge and looks up by PIN alone, BadgePin
                                // compares both halves immediately, and DoubleBadge treats the
                                // badge as a first or second badge.
                                switch (IDMode[gate, reader])
                                {
                                    // Badge Only
                                    case GateConfig.IDMode.Badge:
                                        if (deny_cause == DenyCause.BadgeEnabled)
                                        {
                                            GrantAccess(gate, reader, match_badge.BadgeNr, just);
                                        }
                                        else
                                        {
                                            DenyAccess(gate, reader, deny_cause, badge_nr);
                                        }
                                        break;

                                    // PIN Only
                                    case GateConfig.IDMode.Pin:
                                        HandlePin(gate, reader, gate_cnf, pin_nr, just);
                                        break;

                                    // Badge + Pin
                                    case GateConfig.IDMode.BadgePin:
                                        // BadgeReceived and PinReceived are filled before
                                        // HandleBadgePin so its shared comparison can run; it
                                        // clears them again afterwards.
                                        if (deny_cause == DenyCause.BadgeEnabled)
                                        {
                                            BadgeReceived[gate, reader].badge_nr = match_badge.BadgeNr;
                                            BadgeReceived[gate, reader].pin_nr = match_badge.PinNr;
                                            PinReceived[gate, reader] = pin_nr;
                                            HandleBadgePin(gate, reader, gate_cnf, pin_nr, just);
                                        }
                                        else
                                        {
                                            DenyAccess(gate, reader, deny_cause, badge_nr);
                                        }
                                        break;

                                    // Double Badge
                                    case GateConfig.IDMode.DoubleBadge:
                                        if (deny_cause == DenyCause.BadgeEnabled)
                                        {
                                            HandleDoubleBadge(gate, reader, gate_cnf, match_badge, just);
                                        }
                                        else
                                        {
                                            FirstBadgeReceived[gate, reader].badge_nr = 0;
                                            FirstBadgeReceived[gate, reader].just = 0;
                                            tmWaitSecondBadge[gate, reader] = 0;
                                            DenyAccess(gate, reader, deny_cause, badge_nr);
                                        }
                                        break;
                                }

                            }
                            else if (val == -1) // Facility code not valid
                            {
                                LON.nvoDiagnostic[gate].Value = DIAG_WRONG_FACILITY_CODE;
                                LON.nvoDiagnostic[gate].Send();
                                if (gate_cnf.EventEnabled(GateConfig.EvtMask.WrongFacilityCode))
                                {
                                    FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.WrongFacilityCode, null));
                                }
                            }
                            else // Wrong Format
                            {
                                LON.nvoDiagnostic[gate].Value = DIAG_CUSTOM_FMT_ERR;
                                LON.nvoDiagnostic[gate].Send();
                            }
                        }
                        else
                        {
                            LON.nvoDiagnostic[gate].Value = DIAG_NOT_CONFIGURED;
                            LON.nvoDiagnostic[gate].Send();
                        }
                    }
                    else if ((LON.nviKeyboard[gate, reader].Value[0] >= '0') && (LON.nviKeyboard[gate, reader].Value[0] <= '9'))
                    {
                        // Convert.ToUInt32 throws on a value such as "12a" or one above
                        // UInt32.MaxValue. AccessThread catches and logs the exception, and the
                        // message is lost.
                        UInt32 t_pin = System.Convert.ToUInt32(LON.nviKeyboard[gate, reader].Value);
                        switch (IDMode[gate, reader])
                        {
                            // PIN + Badge (can receive both way (pin+badge) and (badge+pin))
                            case GateConfig.IDMode.BadgePin:
                                // BadgePin accepts both orders. If a badge is waiting, the pair is
                                // completed; otherwise the PIN waits for a badge for
                                // BadgePinWaitTime.
                                if (BadgeReceived[gate, reader].badge_nr > 0)
                                {
                                    just = 0x00;
                                    HandleBadgePin(gate, reader, gate_cnf, t_pin, just);
                                }
                                else
                                {
                                    // Wait For Badge
                                    PinReceived[gate, reader] = t_pin;
                                    tmWaitBadgePin[gate, reader] = LON.cpGateConfig[gate].Value.BadgePinWaitTime;
                                }
                                break;

                            // PIN only
                            case GateConfig.IDMode.Pin:
                                just = 0x00;
                                HandlePin(gate, reader, gate_cnf, t_pin, just);
                                break;

                            default:
                                // Other ID modes do not accept a plain PIN.
                                LON.nvoDiagnostic[gate].Value = DIAG_NOT_CONFIGURED;
                                LON.nvoDiagnostic[gate].Send();
                                break;
                        }
                    }
                }
                else if ((GateFunction[gate] == GateConfig.GateFuntion.Locked) ||
                    (GateFunction[gate] == GateConfig.GateFuntion.FreeAccees))
                {
                    LON.nvoDiagnostic[gate].Value = DIAG_FREE_ACCESS_BLOCK;
                    LON.nvoDiagnostic[gate].Send();
                }
                else
                {
                    LON.nvoDiagnostic[gate].Value = DIAG_NOT_CONFIGURED;
                    LON.nvoDiagnostic[gate].Send();
                }
                return;
            }

            // NV nviExitBtn[0..1]
            if ((nv == LON.nviExitBtn[gate, 0]) || (nv == LON.nviExitBtn[gate, 1]))
            {
                // Fires only when the gate is Normal, the reader's ID mode is ExitButton and the
                // input turns SW_ON. The gate opens with a transaction whose badge is 0. A door
                // opening therefore neither ends it nor logs a transit, and while it is in
                // progress an opening does not count as intrusion.
                reader = (nv == LON.nviExitBtn[gate, 0]) ? 0 : 1;
                if ((GateFunction[gate] == GateConfig.GateFuntion.Normal) &&
                    (IDMode[gate, reader] == GateConfig.IDMode.ExitButton))
                {
                    if (LON.nviExitBtn[gate, reader].State == SNVT_switch.SwState.SW_ON)
                    {
                        // Any earlier transaction is closed first, logging its no-transit alarm if
                        // it had a badge. The gate is not locked because it reopens next.
                        ResetTransaction(gate, false, true);

                        stTransaction[gate].in_progress = true;
                        stTransaction[gate].badge = 0;
                        stTransaction[gate].badge2 = 0;
                        stTransaction[gate].justify2 = 0;
                        tmMaxTransaction[gate] = gate_cnf.MaxTransactionTime;
                        // UnlockTime is scaled by TICK_100mS because tmUnlockGate is serviced on
                        // the 100 ms tick. MaxTransactionTime is used as it is, because
                        // tmMaxTransaction is serviced once per second.
                        tmUnlockGate[gate] = gate_cnf.UnlockTime * XmlCP_GateConfig.TICK_100mS;
                        OpenCmd(gate, true);
                        UpdateGateBusy(gate);

                        if (gate_cnf.EventEnabled(GateConfig.EvtMask.ExitButtonCmd))
                        {
                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.ExitButtonCmd, null));
                        }
                    }
                }
                return;
            }

            // NV nviIDMode[0..1]
            if ((nv == LON.nviIdMode[gate, 0]) || (nv == LON.nviIdMode[gate, 1]))
            {
                // Mode changes are applied for any used gate and logged when changed. The new mode
                // takes effect on the next badge or PIN.
                if (GateFunction[gate] != GateConfig.GateFuntion.NotUsed)
                {
                    // Check Gate Map
                    reader = (nv == LON.nviIdMode[gate, 0]) ? 0 : 1;
                    SetIDMode(gate, reader, true);
                }
                return;
            }

            // NV nviAccessLevel[0..1]
            if ((nv == LON.nviAccessLevel[gate, 0]) || (nv == LON.nviAccessLevel[gate, 1]))
            {
                if (GateFunction[gate] != GateConfig.GateFuntion.NotUsed)
                {
                    // Check Gate Map
                    reader = (nv == LON.nviAccessLevel[gate, 0]) ? 0 : 1;
                    SetAccessLevel(gate, reader, true);
                }
                return;
            }

            // NV nviRemoteCmd[gate]
            if (nv == LON.nviRemoteCmd[gate])
            {
                // Only SW_ON triggers, and RemoteOpenCmd itself also requires the gate to be
                // Normal.
                if (LON.nviRemoteCmd[gate].State == SNVT_switch.SwState.SW_ON)
                {
                    RemoteOpenCmd(gate);
                }
                return;
            }

            // NV nviGateFb[gate]
            if (nv == LON.nviGateFb[gate])
            {
                // With EXT_EVT_IGNORE_GATE_FB, the external input marks the feedback terminal as
                // faulty. Feedback updates are ignored while that input is SW_ON.
                if (LON.cpGateConfig[gate].Value.ExternalEvent == XmlCP_GateConfig.ExtEvent.EXT_EVT_IGNORE_GATE_FB)
                {
                    if (LON.nviExtEvent[gate].State == SNVT_switch.SwState.SW_ON)
                    {
                        // Gate Position Feed-back (GATE FB) terminal is in error status
                        return;
                    }
                }

                // Feedback is used only when UseGateFb is set. SW_OFF means the door is open, and
                // any other state is treated as closed. Work is done only when the state changed,
                // but busy status is refreshed on every update.
                if ((LON.cpGateConfig[gate].Value.UseGateFb) && (GateFunction[gate] != GateConfig.GateFuntion.NotUsed))
                {
                    if (DoorState[gate] != LON.nviGateFb[gate].State)
                    {
                        if (LON.nviGateFb[gate].State == SNVT_switch.SwState.SW_OFF)
                        {
                            // Door is really open
                            if (gate_cnf.EventEnabled(GateConfig.EvtMask.DoorOpen))
                            {
                                FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.DoorOpen, null));
                            }

                            // In FreeAccees, including a first-access hold, openings are expected.
                            // No transit, intrusion or open-too-long handling happens.
                            if (GateFunction[gate] != GateConfig.GateFuntion.FreeAccees)
                            {
                                // Verify Transit
                                if (stTransaction[gate].in_progress)
                                {
                                    // A badge transaction completes on the first opening.
                                    // TransitDone is logged for the badge, and in DoubleBadge mode
                                    // also for the second badge. Anti-passback is recorded and the
                                    // transaction ends without locking, so the unlock counter
                                    // still closes the gate.
                                    if (stTransaction[gate].badge > 0)
                                    {
                                        if (gate_cnf.EventEnabled(GateConfig.EvtMask.TransitDone))
                                        {
                                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, stTransaction[gate].reader), Event.EvtCode.TransitDone, stTransaction[gate].badge, stTransaction[gate].justify));
                                            if (IDMode[gate, stTransaction[gate].reader] == GateConfig.IDMode.DoubleBadge)
                                            {
                                                FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, stTransaction[gate].reader), Event.EvtCode.TransitDone, stTransaction[gate].badge2, stTransaction[gate].justify2));
                                            }
                                        }
                                        SetAntiPassBack(gate, stTransaction[gate].reader, stTransaction[gate].badge);
                                        SetAlarm(gate, GateConfig.AlmMask.NoTransitAlm, false);
                                        ResetTransaction(gate, false, false);
                                    }
                                }
                                else if (DoorState[gate] != SNVT_switch.SwState.SW_NUL)
                                {
                                    // An opening with no transaction is an intrusion, unless the
                                    // previous state was SW_NUL, which is the case for the first
                                    // feedback after startup. The event and alarm need the
                                    // intrusion alarm to be enabled.
                                    if (gate_cnf.AlarmEnabled(GateConfig.AlmMask.IntrusionAlm))
                                    {
                                        FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.IntrusionAlarm, null));
                                        SetAlarm(gate, GateConfig.AlmMask.IntrusionAlm, true);
                                    }
                                }
                                // The open-too-long counter starts on each opening of a gate not
                                // in free access, including intrusions; closing clears it.
                                tmMaxDoorOpen[gate] = gate_cnf.MaxOpenTime;
                            }
                        }
                        else
                        {
                            // Door is Closed
                            if (gate_cnf.EventEnabled(GateConfig.EvtMask.DoorClose))
                            {
                                FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.DoorClose, null));
                            }
                            // On close the unlock period is cut short, and the gate is relocked
                            // unless it is in free access.
                            tmUnlockGate[gate] = 0;
                            if (GateFunction[gate] != GateConfig.GateFuntion.FreeAccees)
                            {
                                OpenCmd(gate, false);

                            }
                            tmMaxDoorOpen[gate] = 0;
                            // Door alarms are cleared on close, except while a first-access gate
                            // is held open (enabled and not in normal state).
                            if (!FisrtAccessEnabled[gate] || (FisrtAccessEnabled[gate] && FisrtAccessNormalState[gate]))
                            {
                                SetAlarm(gate, GateConfig.AlmMask.PreAlarm, false);
                                SetAlarm(gate, GateConfig.AlmMask.LeftOpenAlm, false);
                                SetAlarm(gate, GateConfig.AlmMask.IntrusionAlm, false);
                            }
                        }
                        DoorState[gate] = LON.nviGateFb[gate].State;
                    }
                    UpdateGateBusy(gate);
                }
                return;
            }

            // NV nviExtEvent[gate]
            if (nv == LON.nviExtEvent[gate])
            {
                // Check Gate Map
                if (GateFunction[gate] != GateConfig.GateFuntion.NotUsed)
                {
                    // Only changes count. ExtEventState is updated before SetGateFunction is
                    // called, because the free-access rule reads that cached value.
                    if (LON.nviExtEvent[gate].State != ExtEventState[gate])
                    {
                        ExtEventState[gate] = LON.nviExtEvent[gate].State;
                        if (LON.cpGateConfig[gate].Value.ExternalEvent == XmlCP_GateConfig.ExtEvent.EXT_EVT_MEMORY)
                        {
                            if (gate_cnf.EventEnabled(GateConfig.EvtMask.ExternalEvent))
                            {
                                byte msg = (byte)((LON.nviExtEvent[gate].State == SNVT_switch.SwState.SW_ON) ? 1 : 0);
                                FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.ExternalEvent, msg));
                            }
                        }
                        else if (LON.cpGateConfig[gate].Value.ExternalEvent == XmlCP_GateConfig.ExtEvent.EXT_EVT_FREE_ACCESS)
                        {
                            // Handle free access
                            SetGateFunction(gate, true);
                        }
                    }
                }
                return;
            }

            // NV nviLock[gate]
            if (nv == LON.nviLock[gate])
            {
                // Either lock input re-evaluates the gate function on change. SetGateFunction
                // reads the live nviLock and nviSecurityLock states, so either one at SW_ON locks
                // the gate.
                if (LON.nviLock[gate].State != LockState[gate])
                {
                    LockState[gate] = LON.nviLock[gate].State;
                    SetGateFunction(gate, true);
                }
                return;
            }

            // NV nviSecurityLock[gate]
            if (nv == LON.nviSecurityLock[gate])
            {
                if (LON.nviSecurityLock[gate].State != SecurityLockState[gate])
                {
                    SecurityLockState[gate] = LON.nviSecurityLock[gate].State;
                    SetGateFunction(gate, true);
                }

                // Every security-lock message, changed or not, refreshes that lock's communication
                // supervision counter.
                stLonCommAlm[gate].tmSecLock = LON.cpGateConfig[gate].Value.CommCtrlTimeout;
                stLonCommAlm[gate].almSecLock = false;
                return;
            }

            // NV nviSabotage[gate]
            if (nv == LON.nviSabotage[gate])
            {
                // Check Gate Map
                if (GateFunction[gate] != GateConfig.GateFuntion.NotUsed)
                {
                    // A rising sabotage input sets the alarm output at once regardless of the
                    // alarm mask; only the event depends on the mask. A falling input changes
                    // nothing here, and HandleTimers_1sec clears the output instead.
                    if (SabotageState[gate] != LON.nviSabotage[gate].State)
                    {
                        SabotageState[gate] = LON.nviSabotage[gate].State;
                        if (LON.nviSabotage[gate].State == SNVT_switch.SwState.SW_ON)
                        {
                            SetAlarm(gate, GateConfig.AlmMask.SabotageAlm, true);
                            if (gate_cnf.AlarmEnabled(GateConfig.AlmMask.SabotageAlm))
                            {
                                FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.SabotageAlarm, null));
                            }
                        }
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Handles an identification from the TBS driver for one gate and reader. The user ID is
        /// looked up as a badge number and checked like a reader badge. In the handled modes the
        /// client gets a grant or deny reply alongside the gate's own outputs. There is no PIN
        /// step: Badge, Pin and BadgePin all grant directly.
        /// </summary>
        private static void HandleTBSRequest(TBSDriver.TbsData data)
        {
            DenyCause deny_cause;
            String diag;

            Int32 gate = data.gate;
            Int32 reader = data.reader;

            // Negative or out-of-range indices return at once, with no reply to the client.
            if ((gate < 0) || (reader < 0))
            {
                return;
            }
            if ((gate >= GateConfig.MAX_GATES) || (reader >= 2))
            {
                return;
            }

            // With EXT_EVT_TBS_MAP, the external input chooses the reader: SW_ON maps to reader 1,
            // SW_OFF to reader 0, and any other state keeps the requested reader.
            if (LON.cpGateConfig[gate].Value.ExternalEvent == XmlCP_GateConfig.ExtEvent.EXT_EVT_TBS_MAP)
            {
                if (LON.nviExtEvent[gate].State == SNVT_switch.SwState.SW_ON)
                {
                    reader = 1;
                }
                else if (LON.nviExtEvent[gate].State == SNVT_switch.SwState.SW_OFF)
                {
                    reader = 0;
                }
            }

            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (null == gate_cnf)
            {
                return;
            }

            if ((GateFunction[gate] == GateConfig.GateFuntion.Normal) ||
                    ((GateFunction[gate] == GateConfig.GateFuntion.FreeAccees) && (FisrtAccessEnabled[gate])))
            {
                Badge match_badge = FilesSQL.BadgesSQL.Get(data.userId);
                if (null == match_badge)
                {
                    deny_cause = DenyCause.NotInTable;
                }
                else
                {
                    // Verify Access
                    deny_cause = IsBadgeEnabled(match_badge, gate, reader, AccessLevel[gate, reader]);
                }

                if (deny_cause == DenyCause.BadgeEnabled)
                {
                    switch (IDMode[gate, reader])
                    {
                        // Badge Only
                        case GateConfig.IDMode.Badge:
                        case GateConfig.IDMode.Pin:
                        case GateConfig.IDMode.BadgePin:
                            GrantAccess(gate, reader, match_badge.BadgeNr, data.just);
                            TBSDriver.GrantAccess(data.clientId);
                            break;

                        // Double Badge
                        case GateConfig.IDMode.DoubleBadge:
                            // Works like HandleDoubleBadge, with client replies added. The first
                            // badge gets a grant reply while the gate itself waits up to
                            // BadgePinWaitTime for the second badge.
                            if (FirstBadgeReceived[gate, reader].badge_nr > 0)
                            {
                                if (FirstBadgeReceived[gate, reader].badge_nr != match_badge.BadgeNr && match_badge.IsValidationBadge())
                                {
                                    // A different second badge with the validation right completes
                                    // the pair. The client is answered, then GrantAccess opens the
                                    // gate for the first badge. If no transit is tracked, the
                                    // second badge's TransitDone is logged now; otherwise it is
                                    // kept as badge2 for the door handler.
                                    TBSDriver.GrantAccess(data.clientId);
                                    if (GrantAccess(gate, reader, FirstBadgeReceived[gate, reader].badge_nr, FirstBadgeReceived[gate, reader].just) == false)
                                    {
                                        if (gate_cnf.EventEnabled(GateConfig.EvtMask.TransitDone))
                                        {
                                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.TransitDone, match_badge.BadgeNr, data.just));
                                        }
                                    }
                                    else
                                    {
                                        stTransaction[gate].badge2 = match_badge.BadgeNr;
                                        stTransaction[gate].justify2 = data.just;
                                    }
                                }
                                else
                                {
                                    // The same badge twice, or a second badge without the
                                    // validation right, is denied with Confirmation. DenyAccess
                                    // logs an AccessDenied event for the first badge and this line
                                    // logs one for the second, both only when AccessDenied events
                                    // are enabled.
                                    diag = DenyAccess(gate, reader, DenyCause.Confirmation, FirstBadgeReceived[gate, reader].badge_nr);
                                    TBSDriver.DenyAccess(data.clientId, diag);
                                    if (gate_cnf.EventEnabled(GateConfig.EvtMask.AccessDenied))
                                    {
                                        FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.AccessDenied, match_badge.BadgeNr, (byte)DenyCause.Confirmation));
                                    }
                                }

                                // The pair is consumed whatever the outcome.
                                FirstBadgeReceived[gate, reader].badge_nr = 0;
                                FirstBadgeReceived[gate, reader].just = 0;
                                tmWaitSecondBadge[gate, reader] = 0;
                            }
                            else
                            {
                                FirstBadgeReceived[gate, reader].badge_nr = match_badge.BadgeNr;
                                FirstBadgeReceived[gate, reader].just = data.just;
                                tmWaitSecondBadge[gate, reader] = LON.cpGateConfig[gate].Value.BadgePinWaitTime;
                                TBSDriver.GrantAccess(data.clientId);
                            }
                            break;
                    }
                }
                else
                {
                    // DenyAccess returns the diagnostic text it set, which is forwarded to the
                    // client as the reason.
                    diag = DenyAccess(gate, reader, deny_cause, data.userId);
                    TBSDriver.DenyAccess(data.clientId, diag);
                    if (IDMode[gate, reader] == GateConfig.IDMode.DoubleBadge)
                    {
                        FirstBadgeReceived[gate, reader].badge_nr = 0;
                        FirstBadgeReceived[gate, reader].just = 0;
                        tmWaitSecondBadge[gate, reader] = 0;
                    }
                }
            }
            else if ((GateFunction[gate] == GateConfig.GateFuntion.Locked) ||
                (GateFunction[gate] == GateConfig.GateFuntion.FreeAccees))
            {
                TBSDriver.DenyAccess(data.clientId, DIAG_FREE_ACCESS_BLOCK);
                LON.nvoDiagnostic[gate].Value = DIAG_FREE_ACCESS_BLOCK;
                LON.nvoDiagnostic[gate].Send();
            }
            else
            {
                // A gate that is neither usable nor Locked or FreeAccees. The client gets the
                // free-access/locked text while the LON diagnostic shows not configured.
                TBSDriver.DenyAccess(data.clientId, DIAG_FREE_ACCESS_BLOCK);
                LON.nvoDiagnostic[gate].Value = DIAG_NOT_CONFIGURED;
                LON.nvoDiagnostic[gate].Send();
            }
        }

        // Handle PIN
        private static void HandlePin(Int32 gate, Int32 reader, GateConfig gate_cnf, UInt32 pin_nr, byte just)
        {
            // PIN-only identification: the PIN is looked up to find its badge, which is then
            // checked like any badge. GrantAccess receives 0x00 rather than just; the
            // justification is used only in the PinUnknow event.
            Badge badge = FilesSQL.BadgesSQL.GetBadgeByPin(pin_nr);
            if (null != badge)
            {
                DenyCause deny_cause = IsBadgeEnabled(badge, gate, reader, AccessLevel[gate, reader]);
                if (deny_cause == DenyCause.BadgeEnabled)
                {
                    // Valid PIN
                    GrantAccess(gate, reader, badge.BadgeNr, 0x00);
                }
                else
                {
                    // Valid PIN but deny for other reason
                    DenyAccess(gate, reader, deny_cause, badge.BadgeNr);
                }
            }
            else
            {
                // An unknown PIN is reported (diagnostic, nvoAllowed off, UART denial and event)
                // only when the PinUnknow event is enabled; otherwise nothing is signalled. It is
                // not counted as a PIN error, since no badge is known.
                if (gate_cnf.EventEnabled(GateConfig.EvtMask.PinUnknow))
                {
                    LON.nvoDiagnostic[gate].Value = DIAG_PIN_UNKNOW;
                    LON.nvoDiagnostic[gate].Send();

                    LON.nvoAllowed[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    LON.nvoAllowed[gate].Send();

                    UARTDrivers.DenyAccess(gate, reader,  LON.nvoDiagnostic[gate].Value);

                    if (gate_cnf.EventEnabled(GateConfig.EvtMask.PinUnknow))
                    {
                        FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.PinUnknow, pin_nr, just));
                    }
                    OEConsole.DebugLine(String.Format("{0} -> Gate[{1}], Reader[{2}] - PIN UNKNOW (Pin Nr: {3})", MODULE_NAME, gate, reader, pin_nr));
                }
            }
        }

        // Handle Badge+Pin or Pin+Badge
        private static void HandleBadgePin(Int32 gate, Int32 reader, GateConfig gate_cnf, UInt32 pin_nr, byte just)
        {
            // Completes a badge/PIN pair from BadgeReceived with the given PIN. A blocked badge is
            // refused without comparing. A match grants and clears errors, a PIN one above the
            // stored one under PinPlusOne grants with the silent alarm, and anything else denies
            // and counts an error.
            if (CheckPinError(gate, reader, BadgeReceived[gate, reader].badge_nr))
            {
                if (BadgeReceived[gate, reader].pin_nr == pin_nr)
                {
                    GrantAccess(gate, reader, BadgeReceived[gate, reader].badge_nr, just);
                    SetPinError(gate, reader, BadgeReceived[gate, reader].badge_nr, false);
                }
                else
                {
                    if ((gate_cnf.SilentAlarm == GateConfig.SilentAlm.PinPlusOne) &&
                        (pin_nr == (BadgeReceived[gate, reader].pin_nr + 1)) && (BadgeReceived[gate, reader].pin_nr != 0))
                    {
                        GrantAccess(gate, reader, BadgeReceived[gate, reader].badge_nr, just);
                        SetPinError(gate, reader, BadgeReceived[gate, reader].badge_nr, false);
                        if (gate_cnf.AlarmEnabled(GateConfig.AlmMask.SilentAlm))
                        {
                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.SilentAlarm, BadgeReceived[gate, reader].badge_nr, 0));
                            SetAlarm(gate, GateConfig.AlmMask.SilentAlm, true);
                        }
                    }
                    else
                    {
                        DenyAccess(gate, reader, DenyCause.WrongPin, BadgeReceived[gate, reader].badge_nr);
                        SetPinError(gate, reader, BadgeReceived[gate, reader].badge_nr, true);
                    }
                }
            }
            else
            {
                DenyAccess(gate, reader, DenyCause.PinError, BadgeReceived[gate, reader].badge_nr);
            }
            // The pairing is cleared whatever the outcome, so after a wrong PIN the badge must be
            // presented again.
            BadgeReceived[gate, reader].badge_nr = 0;
            BadgeReceived[gate, reader].pin_nr = 0;
            PinReceived[gate, reader] = 0;
            tmWaitBadgePin[gate, reader] = 0;
        }

        // Handle Double Badge
        private static void HandleDoubleBadge(Int32 gate, Int32 reader, GateConfig gate_cnf, Badge badge, byte just)
        {
            // The first valid badge is stored and the wait starts, reusing BadgePinWaitTime as the
            // second-badge wait. A second valid badge completes the pair only if it differs from
            // the first and passes IsValidationBadge. The gate then opens for the first badge with
            // its justification.
            if (FirstBadgeReceived[gate, reader].badge_nr > 0)
            {
                // GrantAccess returns false when no transit is tracked; its own events then cover
                // only the first badge, so the second badge's TransitDone is logged here. When it
                // returns true, the second badge is stored in the transaction so the door handler
                // or ResetTransaction logs both.
                if (FirstBadgeReceived[gate, reader].badge_nr != badge.BadgeNr && badge.IsValidationBadge())
                {
                    // The two badges are different and the second badge is enabled for badge confirmation => Grant (Allow) !!
                    if (GrantAccess(gate, reader, FirstBadgeReceived[gate, reader].badge_nr, FirstBadgeReceived[gate, reader].just) == false)
                    {
                        if (gate_cnf.EventEnabled(GateConfig.EvtMask.TransitDone))
                        {
                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.TransitDone, badge.BadgeNr, just));
                        }
                    }
                    else
                    {
                        stTransaction[gate].badge2 = badge.BadgeNr;
                        stTransaction[gate].justify2 = just;
                    }
                }
                else
                {
                    DenyAccess(gate, reader, DenyCause.Confirmation, FirstBadgeReceived[gate, reader].badge_nr);
                    if (gate_cnf.EventEnabled(GateConfig.EvtMask.AccessDenied))
                    {
                        FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.AccessDenied, badge.BadgeNr, (byte)DenyCause.Confirmation));
                    }
                }

                FirstBadgeReceived[gate, reader].badge_nr = 0;
                FirstBadgeReceived[gate, reader].just = 0;
                tmWaitSecondBadge[gate, reader] = 0;
            }
            else
            {
                // No first badge is pending, so this badge becomes the first and the gate stays
                // closed until a second badge arrives or the wait expires.
                FirstBadgeReceived[gate, reader].badge_nr = badge.BadgeNr;
                FirstBadgeReceived[gate, reader].just = just;
                tmWaitSecondBadge[gate, reader] = LON.cpGateConfig[gate].Value.BadgePinWaitTime;
            }
        }

        // Control the Open Command
        private static void OpenCmd(Int32 gate, Boolean state)
        {
            // true sends state value 1 and false sends value 0. Writing, sending and reloading the
            // resend counter together means the periodic resend in HandleTimers_100msec repeats
            // the command only after a full MaxSendTime.
            LON.nvoOpenCmd[gate].SetState((SNVT_switch.SwState)((state == true) ? 1 : 0));
            LON.nvoOpenCmd[gate].Send();
            tmOpenCmdMaxSendT[gate] = LON.cpOpenCmd_MaxSendTime[gate].Value;
        }

        // Grant access (open gate)
        private static Boolean GrantAccess(Int32 gate, Int32 reader, UInt64 badge_nr, byte just)
        {
            // Opens the gate and takes one of three follow-ups. A first-access gate toggles
            // between held open and normal; a gate with feedback whose door is not already open
            // starts a transaction to wait for transit; otherwise transit is assumed at once and
            // logged. It returns whether a transaction is now in progress, which tells
            // double-badge callers who logs the second badge.
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (gate_cnf != null)
            {
                // A pending transaction is closed, logging its no-transit alarm, but the gate is
                // not locked since it reopens next.
                ResetTransaction(gate, false, true);

                OpenCmd(gate, true);
                tmUnlockGate[gate] = gate_cnf.UnlockTime * XmlCP_GateConfig.TICK_100mS;
                // The UART drivers get the configured UnlockTime without the 100 ms scaling.
                UARTDrivers.GrantAccess(gate, reader, gate_cnf.UnlockTime);

                // First-access example: in the normal state, a valid badge clears the unlock
                // counter so the gate stays open, the flag flips to false, and SetGateFunction
                // shows FreeAccees, with event value 1. The next valid badge is still processed,
                // because FreeAccees with first access accepts badges. The flag then flips back to
                // true, and SetGateFunction returns to Normal and relocks, with event value 0.
                if (FisrtAccessEnabled[gate])
                {
                    if (FisrtAccessNormalState[gate])
                    {
                        tmUnlockGate[gate] = 0;  // Keep gate open
                    }
                    FisrtAccessNormalState[gate] = !FisrtAccessNormalState[gate];

                    if (gate_cnf.EventEnabled(GateConfig.EvtMask.TransitDone))
                    {
                        FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.FirstAccessEvent, badge_nr, (byte)(FisrtAccessNormalState[gate] ? 0 : 1)));
                    }

                    SetAntiPassBack(gate, reader, badge_nr);
                    SetGateFunction(gate, true);
                }
                else if (LON.cpGateConfig[gate].Value.UseGateFb && (LON.nviGateFb[gate].State != SNVT_switch.SwState.SW_OFF))
                {
                    // Verify Transit
                    stTransaction[gate].in_progress = true;
                    stTransaction[gate].reader = reader;
                    stTransaction[gate].badge = badge_nr;
                    stTransaction[gate].justify = just;
                    // Transit is tracked only when feedback is in use and the door is not already
                    // open (SW_OFF). The door handler ends the transaction on opening, and
                    // tmMaxTransaction ends it on timeout.
                    tmMaxTransaction[gate] = gate_cnf.MaxTransactionTime;
                }
                else
                {
                    // Without feedback, or with the door already open, the transit cannot be
                    // observed, so it is recorded now: TransitDone is logged, the no-transit alarm
                    // cleared and anti-passback set.
                    if (gate_cnf.EventEnabled(GateConfig.EvtMask.TransitDone))
                    {
                        FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.TransitDone, badge_nr, just));
                    }
                    SetAlarm(gate, GateConfig.AlmMask.NoTransitAlm, false);
                    SetAntiPassBack(gate, reader, badge_nr);
                }

                UpdateGateBusy(gate);

                LON.nvoAllowed[gate].SetState(SNVT_switch.SwState.SW_ON);
                LON.nvoAllowed[gate].Send();
                LON.nvoDiagnostic[gate].Value = DIAG_BADGE_OK;
                LON.nvoDiagnostic[gate].Send();

                OEConsole.DebugLine(String.Format("{0} -> Gate[{1}], Reader[{2}] - ALLOWED (Badge Nr: {3}, Justify: {4})", MODULE_NAME, gate, reader, badge_nr, just));
            }
            // Also reached when the gate has no configuration. In the first-access branch,
            // ResetTransaction has already cleared the flag, so the result is false.
            return stTransaction[gate].in_progress;
        }

        // Deny access
        private static String DenyAccess(Int32 gate, Int32 reader, DenyCause deny_cause, UInt64 badge_nr)
        {
            // Signals a refusal: nvoAllowed off, a diagnostic chosen from the cause, the same text
            // to the UART drivers, and an AccessDenied event if enabled. The text is returned for
            // TBS replies. Without a gate configuration nothing is sent and an empty string is
            // returned.
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (gate_cnf != null)
            {
                LON.nvoAllowed[gate].SetState(SNVT_switch.SwState.SW_OFF);
                LON.nvoAllowed[gate].Send();

                switch (deny_cause)
                {
                    case DenyCause.NotInTable:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_NOT_IN_TABLE;
                        break;
                    case DenyCause.Exception:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_EXCEPTION;
                        break;
                    case DenyCause.TimeTable:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_TIMETABLE;
                        break;
                    case DenyCause.WrongPin:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_WRONG_PIN;
                        break;
                    case DenyCause.Confirmation:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_VALIDATION;
                        break;
                    case DenyCause.NotEnabled:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_NOT_ENABLED;
                        break;
                    case DenyCause.AccessLevel:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_ACCESS_LEVEL;
                        break;
                    case DenyCause.AntiPassBack:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_ANITPASSBACK;
                        break;
                    case DenyCause.PinError:
                        LON.nvoDiagnostic[gate].Value = DIAG_DENY_BLOCK_PIN;
                        break;
                    default:
                        LON.nvoDiagnostic[gate].Value = "Denied (Undefined cause)";
                        break;
                }

                // The UART drivers receive the text before the LON diagnostic is sent; both use
                // the value just set.
                UARTDrivers.DenyAccess(gate, reader, LON.nvoDiagnostic[gate].Value);
                LON.nvoDiagnostic[gate].Send();

                if (gate_cnf.EventEnabled(GateConfig.EvtMask.AccessDenied))
                {
                    FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.AccessDenied, badge_nr, (byte)deny_cause));
                }

                OEConsole.DebugLine(String.Format("{0} -> Gate[{1}], Reader[{2}] - {3} (Badge Nr: {4})", MODULE_NAME, gate, reader, LON.nvoDiagnostic[gate].Value, badge_nr));

                return LON.nvoDiagnostic[gate].Value;

            }
            return "";
        }

        /// <summary>
        /// Parses a '#'-separated keyboard message into reader, alarm flag, justification, PIN and
        /// badge, writing the ref parameters as it goes, then checks the facility code. It returns
        /// 0 when valid, -1 when the facility code matches none of the configured ones and -2 for
        /// any format or conversion error; the empty catch turns exceptions into -2. Fields written
        /// before an error keep their new values.
        /// </summary>
        private static Int32 DecodeCustomFormat(Int32 gate, ref Int32 reader, ref UInt64 badge, ref UInt32 pin, ref byte just, ref Boolean alm)
        {
            string s;
            string[] buffer;

            try
            {
                // "#R#A#JJ#PPPPPP#FC#CCCCCCCC#"
                s = LON.nviKeyboard[gate, reader].Value;
                if (s[0] != CUSTOM_SEP)
                {
                    return -2;
                }
                s = s.Substring(1);
                // Example: "#1#0#05#1234##987654#" loses its leading '#' and splits into
                // "1","0","05","1234","","987654","". The trailing separator produces the seventh,
                // empty field, so a message without it fails the count. The result is reader 0, no
                // alarm, justification 5, PIN 1234, badge 987654 and no facility code, so 0 is
                // returned.
                buffer = s.Split(CUSTOM_SEP);
                if (buffer.Length != 7)
                {
                    return -2;
                }

                // Reader
                if (buffer[0].Length != 1)
                {
                    return -2;
                }
                // "1" and "2" map to reader indices 0 and 1. Any other single character keeps the
                // reader of the keyboard that sent the message.
                if (buffer[0] == "1")
                {
                    reader = 0;
                }
                else if (buffer[0] == "2")
                {
                    reader = 1;
                }
                // Alarm (local pin)
                if (buffer[1].Length != 1)
                {
                    return -2;
                }
                // Any single character other than "0" sets the alarm flag.
                alm = ((buffer[1] == "0") ? false : true);

                // Justify
                if (buffer[2].Length != 2)
                {
                    return -2;
                }
                // Needs exactly two characters converted as a decimal byte, so "05" gives 5, while
                // "ab" throws and yields -2.
                just = System.Convert.ToByte(buffer[2]);

                // Pin
                if (buffer[3] == "")
                {
                    pin = 0;
                }
                else
                {
                    // An empty PIN or badge field gives 0. Non-digits or an overflowing value
                    // throw and yield -2.
                    pin = System.Convert.ToUInt32(buffer[3]);
                }

                // Badge
                if (buffer[5] == "")
                {
                    badge = 0;
                }
                else
                {
                    badge = System.Convert.ToUInt64(buffer[5]);
                }

                // Facility Coce
                if (buffer[4] == "")
                {
                    // None
                    return 0;
                }
                else
                {
                    // A non-empty facility code must equal one of the LON.NUM_FC codes configured
                    // for this gate. They are compared as strings, so "012" does not match "12".
                    for (int x = 0; x < LON.NUM_FC; x++)
                    {
                        if (buffer[4].CompareTo(LON.cpFacilityCode[gate, x].Value) == 0)
                        {
                            return 0;
                        }
                    }
                }
                return -1;
            }
            catch { }
            return -2;
        }

        /// <summary>
        /// Extracts the digits of the raw card read, then cuts the facility code and badge number
        /// out of them at the positions of the 'F' and 'B' runs in the reader's configured badge
        /// format. It returns false when the facility code matches none of the configured codes or
        /// when cutting or conversion throws; badge_nr is then 0.
        /// </summary>
        private static Boolean CheckBadgeFormat(Int32 gate, Int32 reader, out UInt64 badge_nr)
        {
            string facility = "";
            badge_nr = 0;

            try
            {
                // Out-of-range upper indices skip all checks and return true with badge_nr 0.
                if ((gate < GateConfig.MAX_GATES) && (reader < 2))
                {
                    string s;
                    Boolean start = false;

                    // Extract facility and badge string from card
                    for (int x = 0; x < SNVT_magcard.MAGCARD_DIGIT; x++)
                    {
                        // Values before 0x0B are skipped, 0x0F ends the scan, and each value after
                        // the start becomes a character by adding 0x30, so 4 becomes '4'.
                        if (LON.nviReader[gate, reader].DigitArray[x] == 0x0F)
                        {
                            break;
                        }
                        else if (LON.nviReader[gate, reader].DigitArray[x] == 0x0B)
                        {
                            start = true;
                        }
                        else if (start)
                        {
                            facility += System.Convert.ToChar(LON.nviReader[gate, reader].DigitArray[x] + 0x30);
                        }
                    }

                    // Find out facility string location in format
                    Int32 count = 0;
                    Int32 start_pos = 0;
                    // Only the first run of 'F' counts, because scanning stops at the first other
                    // character after it. Example: format "FFFBBBBB" with digits "12345678" gives
                    // facility "123" (start 0, count 3). The second scan gives badge "45678"
                    // (start 3, count 5), which is badge 45678.
                    for (int x = 0; x < LON.cpBadgeFormat[gate, reader].Value.Length; x++)
                    {
                        if (LON.cpBadgeFormat[gate, reader].Value[x] == 'F')
                        {
                            // Facility
                            if (count == 0) { start_pos = x; }
                            count++;
                        }
                        else if (count > 0)
                        {
                            break;
                        }
                    }
                    // A format without 'F' skips the facility check. Substring throws when the
                    // digits are too short for the run, and the catch turns that into false.
                    if (count > 0)
                    {
                        // Compare facility code
                        s = facility.Substring(start_pos, count);
                        Boolean match = false;
                        for (int x = 0; x < LON.NUM_FC; x++)
                        {
                            if (s.CompareTo(LON.cpFacilityCode[gate, x].Value) == 0)
                            {
                                match = true;
                                break;
                            }
                        }
                        if (match == false)
                        {
                            return false;
                        }
                    }

                    // Find out badge string location in format
                    count = 0;
                    start_pos = 0;
                    for (int x = 0; x < LON.cpBadgeFormat[gate, reader].Value.Length; x++)
                    {
                        if (LON.cpBadgeFormat[gate, reader].Value[x] == 'B')
                        {
                            // Badge
                            if (count == 0) { start_pos = x; }
                            count++;
                        }
                        else if (count > 0)
                        {
                            break;
                        }
                    }
                    // A format without 'B' leaves badge_nr at 0 but still returns true.
                    if (count > 0)
                    {
                        // Read badge number
                        badge_nr = System.Convert.ToUInt64(facility.Substring(start_pos, count));
                    }
                }
            }
            catch
            {
                badge_nr = 0;
                return false;
            }

            return true;
        }

        // Verify badge access rights
        private static DenyCause IsBadgeEnabled(Badge badge, Int32 gate, Int32 reader, byte access_level)
        {
            // Runs the access checks in a fixed order and returns the first failing cause: access
            // level, reader mask, validity dates, exception, then time table and anti-passback. A
            // null badge gives NotInTable. Out-of-range upper indices skip every check and give
            // BadgeEnabled.
            if (badge == null)
            {
                return DenyCause.NotInTable;
            }
            // Each gate/reader pair has its own bit, bit_field = gate * 2 + reader, so gate 3
            // reader 1 is bit 7. The same number indexes the badge's ExceptionID and TimeTableID
            // arrays.
            if ((gate < GateConfig.MAX_GATES) && (reader < 2))
            {
                // Convert Gate/reader Nr into a bit field number (gate start at 0, bit field 0)
                Int32 bit_field = gate * 2 + reader;

                // Verify Access Level
                if (badge.AccessLevel < access_level)
                {
                    // A badge whose level is below the reader's required level is denied. Example:
                    // with a required level of 3, a badge at 2 gets AccessLevel and a badge at 3
                    // passes.
                    return DenyCause.AccessLevel;
                }

                // Verify Gate/Reader mask
                if (badge.CheckReaderMask(bit_field) == false)
                {
                    // A badge not enabled on this gate/reader is reported as NotInTable, the same
                    // cause as an unknown badge.
                    return DenyCause.NotInTable;
                }

                // Verify validity date
                if (badge.VerifyDateTimeValidity() == false)
                {
                    return DenyCause.NotEnabled;
                }

                // Verify Exception
                Int32 exception = FilesSQL.ExceptionsSQL.CheckException(badge.ExceptionID[bit_field]);
                // The exception result selects the path. A negative result denies outright. Zero
                // skips the time table and checks only anti-passback. A positive result requires
                // CheckTimeTable to return true before anti-passback is checked.
                if (exception < 0)
                {
                    // Not Allowed
                    return DenyCause.Exception;
                }
                else if (exception == 0)
                {
                    // Verify AntiPassBack (global and local)
                    if (!CheckAntiPassBack(gate, reader, badge.BadgeNr))
                    {
                        return DenyCause.AntiPassBack;
                    }
                }
                else
                {
                    // Verify Time table
                    if (FilesSQL.TimeTablesSQL.CheckTimeTable(badge.TimeTableID[bit_field]) == false)
                    {
                        return DenyCause.TimeTable;
                    }
                    // Verify AntiPassBack (global and local)
                    if (!CheckAntiPassBack(gate, reader, badge.BadgeNr))
                    {
                        return DenyCause.AntiPassBack;
                    }
                }
            }
            return DenyCause.BadgeEnabled;
        }

        /// <summary>
        /// Returns true when the badge may pass this reader under the gate's local anti-passback
        /// mode. In In_Out mode, a badge last recorded at the other reader may pass, one recorded
        /// at this reader may not, and an unknown badge may. In Time mode, a badge recorded at this
        /// reader with a running block counter may not. Other modes allow everything; a missing
        /// configuration or reader ≥ 2 refuses.
        /// </summary>
        private static Boolean CheckAntiPassBack(Int32 gate, Int32 reader, UInt64 badge_nr)
        {
            Int32 x;
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if ((null != gate_cnf) && (reader < 2))
            {
                if (gate_cnf.LocalAPB == GateConfig.LocalApb.In_Out)
                {
                    // Will block access if badge_nr has been seen on reader not seen a seccond time
                    for (x = 0; x < apbList[gate].Count; x++)
                    {
                        if (apbList[gate][x].badge == badge_nr)
                        {
                            // Example: a badge that passed reader 0 is recorded with reader 0, and
                            // presenting it again at reader 0 is refused until it has passed
                            // reader 1.
                            if (apbList[gate][x].reader != reader)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (gate_cnf.LocalAPB == GateConfig.LocalApb.Time)
                {
                    // Will block access if timer is not 0 if bagde_nr has been seen
                    for (x = 0; x < apbList[gate].Count; x++)
                    {
                        // In Time mode a badge that last passed the other reader is not blocked
                        // here, even while its counter runs.
                        if ((apbList[gate][x].badge == badge_nr) && (apbList[gate][x].reader == reader) && (apbList[gate][x].block_timer > 0))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records a passage after a transit is confirmed or assumed, keeping one entry per badge
        /// per gate. In_Out stores the reader the badge last passed. Time stores the reader and
        /// restarts the block counter with LocalAPBTime. Other modes record nothing.
        /// </summary>
        private static void SetAntiPassBack(Int32 gate, Int32 reader, UInt64 badge_nr)
        {
            Int32 x;
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if ((null != gate_cnf) && (reader < 2))
            {
                APB APB_item = null;
                if (gate_cnf.LocalAPB == GateConfig.LocalApb.In_Out)
                {
                    for (x = 0; x < apbList[gate].Count; x++)
                    {
                        if (apbList[gate][x].badge == badge_nr)
                        {
                            APB_item = apbList[gate][x];
                            APB_item.reader = reader;
                            break;
                        }
                    }
                    if (APB_item == null)
                    {
                        APB_item = new APB(reader, badge_nr, 0);
                        apbList[gate].Add(APB_item);
                    }
                }
                else if (gate_cnf.LocalAPB == GateConfig.LocalApb.Time)
                {
                    for (x = 0; x < apbList[gate].Count; x++)
                    {
                        if (apbList[gate][x].badge == badge_nr)
                        {
                            APB_item = apbList[gate][x];
                            APB_item.reader = reader;
                            APB_item.block_timer = gate_cnf.LocalAPBTime;
                            break;
                        }
                    }
                    if (APB_item == null)
                    {
                        APB_item = new APB(reader, badge_nr, gate_cnf.LocalAPBTime);
                        apbList[gate].Add(APB_item);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first entry for the badge. SetAntiPassBack is the only place that adds
        /// entries and it adds one only when none exists, so there is at most one.
        /// </summary>
        private static void RemoveBadgeFromAPBList(Int32 gate, UInt64 badge_nr)
        {
            if (gate < GateConfig.MAX_GATES)
            {
                for (Int32 x = 0; x < apbList[gate].Count; x++)
                {
                    if (apbList[gate][x].badge == badge_nr)
                    {
                        apbList[gate].RemoveAt(x);
                        break;
                    }
                }
            }
        }

        private static void ResetAPBList(Int32 gate)
        {
            if ((gate >= 0) && (gate < GateConfig.MAX_GATES))
            {
                apbList[gate].Clear();
            }
        }

        /// <summary>
        /// Returns false only while the badge has a running block counter at this reader. A badge
        /// with no record, or with a zero counter, may enter a PIN. Out-of-range upper indices
        /// return false.
        /// </summary>
        private static Boolean CheckPinError(Int32 gate, Int32 reader, UInt64 badge_nr)
        {
            if ((gate < GateConfig.MAX_GATES) && (reader < 2))
            {
                for (Int32 x = 0; x < pinerrorList[gate].Count; x++)
                {
                    if (pinerrorList[gate][x].badge == badge_nr)
                    {
                        if (pinerrorList[gate][x].block_timer[reader] <= 0)
                        {
                            // < = 0 means no timer is running and first 3 presentation or Timer expire can request
                            break;
                        }
                        else
                        {
                            // >0 timer is presenly running = No more pin request by that cpts for this user.
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// With err false, the badge's record is removed so its counts restart after a correct PIN.
        /// With err true, the record is found or created and this reader's count is incremented;
        /// the block starts once the count exceeds MaxPinError and is not restarted while it runs.
        /// Example: with MaxPinError 3, the fourth wrong PIN sets the block counter to
        /// PinErrorLockTime, and CheckPinError refuses until HandleTimers_1sec drops the record.
        /// </summary>
        private static void SetPinError(Int32 gate, Int32 reader, UInt64 badge_nr, Boolean err)
        {
            Int32 i;
            PinError pinerr = null;

            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if ((null != gate_cnf) && (reader < 2))
            {
                // Always remove on correct pin
                for (i = 0; i < pinerrorList[gate].Count; i++)
                {
                    if (pinerrorList[gate][i].badge == badge_nr)
                    {
                        if (err)
                        {
                            pinerr = pinerrorList[gate][i];
                        }
                        else
                        {
                            pinerrorList[gate].RemoveAt(i);
                        }
                        break;
                    }
                }

                // on error, add
                if (err)
                {
                    if (pinerr == null)
                    {
                        pinerr = new PinError(badge_nr);
                        pinerrorList[gate].Add(pinerr);
                    }
                    if (++pinerr.errors[reader] > gate_cnf.MaxPinError)
                    {
                        if (pinerr.block_timer[reader] == 0)
                        {
                            pinerr.block_timer[reader] = gate_cnf.PinErrorLockTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like the anti-passback removal: SetPinError creates at most one record per badge and
        /// gate.
        /// </summary>
        private static void RemoveBadgeFromPinErrorList(Int32 gate, UInt64 badge_nr)
        {
            if (gate < GateConfig.MAX_GATES)
            {
                for (Int32 x = 0; x < pinerrorList[gate].Count; x++)
                {
                    if (pinerrorList[gate][x].badge == badge_nr)
                    {
                        pinerrorList[gate].RemoveAt(x);
                        break;
                    }
                }
            }
        }

        private static void ResetPinErrorList(Int32 gate)
        {
            if ((gate >= 0) && (gate < GateConfig.MAX_GATES))
            {
                pinerrorList[gate].Clear();
            }
        }

        /// <summary>
        /// Ends the gate's pending transaction, if any. If the transaction had a badge, the
        /// no-transit alarm is raised and events are logged, for both badges in DoubleBadge mode,
        /// but only when logged is true and the alarm is enabled. The door handler passes false
        /// because the transit did happen. locked true also cuts the unlock period and closes the
        /// gate.
        /// </summary>
        private static void ResetTransaction(Int32 gate, Boolean locked, Boolean logged)
        {
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (gate_cnf != null && stTransaction[gate].in_progress)
            {
                // No Transit Alarm
                if (stTransaction[gate].badge > 0)
                {
                    if (gate_cnf.AlarmEnabled(GateConfig.AlmMask.NoTransitAlm))
                    {
                        if (logged)
                        {
                            FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, stTransaction[gate].reader), Event.EvtCode.NoTransitAlarm, stTransaction[gate].badge, stTransaction[gate].justify));

                            // The ID mode is read at the reader recorded in the transaction, to
                            // decide whether a second badge belongs to it.
                            if (IDMode[gate, stTransaction[gate].reader] == GateConfig.IDMode.DoubleBadge)
                            {
                                FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, stTransaction[gate].reader), Event.EvtCode.NoTransitAlarm, stTransaction[gate].badge2, stTransaction[gate].justify2));
                            }

                            SetAlarm(gate, GateConfig.AlmMask.NoTransitAlm, true);
                        }
                    }
                }

                // Clear Transaction
                stTransaction[gate].in_progress = false;
                stTransaction[gate].badge = 0;
                stTransaction[gate].badge2 = 0;
                stTransaction[gate].justify = 0;
                stTransaction[gate].justify2 = 0;
                tmMaxTransaction[gate] = 0;

                // Lock Gate 
                if (locked)
                {
                    tmUnlockGate[gate] = 0;
                    OpenCmd(gate, false);
                }
            }
        }

        /// <summary>
        /// The gate is busy while a transaction waits for transit, or, with feedback in use, while
        /// the door is open (SW_OFF). The output is sent on every call, even when unchanged, and
        /// its resend counter reloaded.
        /// </summary>
        private static void UpdateGateBusy(Int32 gate)
        {
            if (gate < GateConfig.MAX_GATES)
            {
                if (stTransaction[gate].in_progress || (LON.cpGateConfig[gate].Value.UseGateFb && (LON.nviGateFb[gate].State == SNVT_switch.SwState.SW_OFF)))
                {
                    LON.nvoGateBusy[gate].SetState(SNVT_switch.SwState.SW_ON);
                }
                else
                {
                    LON.nvoGateBusy[gate].SetState(SNVT_switch.SwState.SW_OFF);
                }
                LON.nvoGateBusy[gate].Send();
                tmGateBusyMaxSendT[gate] = LON.cpGateBusy_MaxSendTime[gate].Value;
            }
        }

        // Set Alarm
        private static void SetAlarm(Int32 gate, GateConfig.AlmMask alarm, Boolean state)
        {
            // Sets or clears one alarm output for the gate, restarts any counters it drives and
            // its resend counter, and notifies the UART drivers for door alarms. It does not check
            // the alarm mask, so callers decide whether the alarm is enabled. A gate configured
            // NotUsed, or without configuration, is left alone.
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (null != gate_cnf)
            {
                if (gate_cnf.Function == GateConfig.GateFuntion.NotUsed)
                {
                    // No switch for out of system
                    return;
                }

                switch (alarm)
                {
                    // Pre Alarm Timer
                    case GateConfig.AlmMask.PreAlarm:
                        // The pre-alarm and the left-open alarm share nvoLeftOpenAlm. The
                        // pre-alarm switches it on, starts blinking and starts tmPreAlarm; the
                        // full alarm stops the blink so the output stays on.
                        if (state)
                        {
                            LON.nvoLeftOpenAlm[gate].SetState(SNVT_switch.SwState.SW_ON);
                            tmPreAlarm[gate] = gate_cnf.PreAlarmTime;
                            tmPreAlarmBlink[gate] = LON.cpGateConfig[gate].Value.PreAlarmOn;
                            UARTDrivers.NotifyAlarm(gate, true, true);
                        }
                        else
                        {
                            LON.nvoLeftOpenAlm[gate].SetState(SNVT_switch.SwState.SW_OFF);
                            tmPreAlarm[gate] = 0;
                            tmPreAlarmBlink[gate] = 0;
                            // The UART drivers are told the door alarms are off only when the
                            // intrusion output is also off, so clearing one door alarm does not
                            // hide the other.
                            if (LON.nvoIntrusionAlm[gate].State == SNVT_switch.SwState.SW_OFF)
                            {
                                UARTDrivers.NotifyAlarm(gate, false, false);
                            }
                        }
                        LON.nvoLeftOpenAlm[gate].Send();
                        break;

                    // No Transit Alarm
                    case GateConfig.AlmMask.NoTransitAlm:
                        if (state)
                        {
                            LON.nvoNoTransitAlm[gate].SetState(SNVT_switch.SwState.SW_ON);
                            // Starting the duration counter makes the no-transit output a timed
                            // pulse, which HandleTimers_100msec clears.
                            tmNoTransitAlm[gate] = LON.cpGateConfig[gate].Value.NoTransitAlmDuration;
                        }
                        else
                        {
                            LON.nvoNoTransitAlm[gate].SetState(SNVT_switch.SwState.SW_OFF);
                            tmNoTransitAlm[gate] = 0;
                        }
                        LON.nvoNoTransitAlm[gate].Send();
                        tmNoTransitAlmMaxSendT[gate] = LON.cpNoTransitAlm_MaxSendTime[gate].Value;
                        break;

                    // Silent Alarm
                    case GateConfig.AlmMask.SilentAlm:
                        if (state)
                        {
                            LON.nvoSilentAlm[gate].SetState(SNVT_switch.SwState.SW_ON);
                            tmSilentAlm[gate] = LON.cpGateConfig[gate].Value.SilentAlmDuration;
                        }
                        else
                        {
                            LON.nvoSilentAlm[gate].SetState(SNVT_switch.SwState.SW_OFF);
                            tmSilentAlm[gate] = 0;
                        }
                        LON.nvoSilentAlm[gate].Send();
                        tmSilentAlmMaxSendT[gate] = LON.cpSilentAlm_MaxSendTime[gate].Value;
                        break;

                    // Left Open Alarm
                    case GateConfig.AlmMask.LeftOpenAlm:
                        if (state)
                        {
                            LON.nvoLeftOpenAlm[gate].SetState(SNVT_switch.SwState.SW_ON);
                            tmPreAlarmBlink[gate] = 0;
                            UARTDrivers.NotifyAlarm(gate, true, false);
                        }
                        else
                        {
                            LON.nvoLeftOpenAlm[gate].SetState(SNVT_switch.SwState.SW_OFF);
                            tmPreAlarm[gate] = 0;
                            tmPreAlarmBlink[gate] = 0;
                            if (LON.nvoIntrusionAlm[gate].State == SNVT_switch.SwState.SW_OFF)
                            {
                                UARTDrivers.NotifyAlarm(gate, false, false);
                            }
                        }
                        LON.nvoLeftOpenAlm[gate].Send();
                        tmLeftOpenAlmMaxSendT[gate] = LON.cpLeftOpenAlm_MaxSendTime[gate].Value;
                        break;

                    // Intrusion Alarm
                    case GateConfig.AlmMask.IntrusionAlm:
                        if (state)
                        {
                            LON.nvoIntrusionAlm[gate].SetState(SNVT_switch.SwState.SW_ON);
                            UARTDrivers.NotifyAlarm(gate, true, false);
                        }
                        else
                        {
                            LON.nvoIntrusionAlm[gate].SetState(SNVT_switch.SwState.SW_OFF);
                            // Mirror of the left-open case: the UART drivers are told the door
                            // alarms are off only if the left-open output is off too.
                            if (LON.nvoLeftOpenAlm[gate].State == SNVT_switch.SwState.SW_OFF)
                            {
                                UARTDrivers.NotifyAlarm(gate, false, false);
                            }                          
                        }
                        LON.nvoIntrusionAlm[gate].Send();
                        tmIntrusionAlmMaxSendT[gate] = LON.cpIntrusionAlm_MaxSendTime[gate].Value;
                        break;

                    // Communication Alarm
                    case GateConfig.AlmMask.CommunicationAlarm:
                        if (state)
                        {
                            LON.nvoCommAlm[gate].SetState(SNVT_switch.SwState.SW_ON);
                        }
                        else
                        {
                            LON.nvoCommAlm[gate].SetState(SNVT_switch.SwState.SW_OFF);
                        }
                        LON.nvoCommAlm[gate].Send();
                        // After any gate's communication alarm changes, the master alarm is
                        // recomputed as the OR over all gates and sent.
                        tmCommAlmMaxSendT[gate] = LON.cpCommAlm_MaxSendTime[gate].Value;
                        {
                            Boolean master_comm_alm = false;
                            for (int x = 0; x < GateConfig.MAX_GATES; x++)
                            {
                                if (LON.nvoCommAlm[x].State == SNVT_switch.SwState.SW_ON)
                                {
                                    master_comm_alm = true;
                                    break;
                                }
                            }

                            if (master_comm_alm)
                            {
                                LON.nvoMasterAlm.SetState(SNVT_switch.SwState.SW_ON);
                            }
                            else
                            {
                                LON.nvoMasterAlm.SetState(SNVT_switch.SwState.SW_OFF);
                            }
                            LON.nvoMasterAlm.Send();
                            tmMasterAlmMaxSendT = LON.cpMasterAlm_MaxSendTime.Value;
                        }
                        break;

                    // Sabotage Alarm
                    case GateConfig.AlmMask.SabotageAlm:
                        if (state)
                        {
                            LON.nvoSabotageAlm[gate].SetState(SNVT_switch.SwState.SW_ON);
                        }
                        else
                        {
                            LON.nvoSabotageAlm[gate].SetState(SNVT_switch.SwState.SW_OFF);
                        }
                        LON.nvoSabotageAlm[gate].Send();
                        tmSabotageAlmMaxSendT[gate] = LON.cpSabotageAlm_MaxSendTime[gate].Value;
                        break;
                    default:
                        break;
                }

            }
        }

        // Set IDMode
        private static void SetIDMode(Int32 gate, Int32 reader, Boolean logged)
        {
            // Applies the network override for one reader's ID mode. Values 0 to 5 are cast to
            // GateConfig.IDMode; anything larger, such as the 255 sent at startup, selects the
            // configured mode. An IDModeModified event is logged on change only when logged is
            // true and the event is enabled.
            GateConfig.IDMode OldID;
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (null != gate_cnf)
            {
                // Save prev value
                OldID = IDMode[gate, reader];

                // Process new value
                if (LON.nviIdMode[gate, reader].Value <= 5)
                {
                    IDMode[gate, reader] = (GateConfig.IDMode)LON.nviIdMode[gate, reader].Value;
                }
                else
                {
                    IDMode[gate, reader] = gate_cnf.ID_Mode[reader];
                }

                // Generate event for modified ID_Mode
                if (gate_cnf.EventEnabled(GateConfig.EvtMask.IDModeModified) && (IDMode[gate, reader] != OldID))
                {
                    if (logged)
                    {
                        FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.IDModeModified, (byte)IDMode[gate, reader]));
                    }

                }
            }
        }

        // Set AccessLevel
        private static void SetAccessLevel(Int32 gate, Int32 reader, Boolean logged)
        {
            // Same scheme for the access level. Values 0 to 254 override, and 255 selects the
            // configured level for that reader.
            byte OldAccessLevel;
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (null != gate_cnf)
            {
                // Save prev value
                OldAccessLevel = AccessLevel[gate, reader];

                // Process new value
                if (LON.nviAccessLevel[gate, reader].Value < 255)
                {
                    AccessLevel[gate, reader] = LON.nviAccessLevel[gate, reader].Value;
                }
                else
                {
                    AccessLevel[gate, reader] = gate_cnf.AccessLevel[reader];
                }

                // Generate event for modified Access Level
                if (gate_cnf.EventEnabled(GateConfig.EvtMask.AccessLevelModified) && (AccessLevel[gate, reader] != OldAccessLevel))
                {
                    if (logged)
                    {
                        FilesSQL.EventsSQL.Add(new Event(Event.MakeSender(gate, reader), Event.EvtCode.AccessLevelModified, AccessLevel[gate, reader]));
                    }
                }
            }
        }

        // Set Gate Function
        private static void SetGateFunction(Int32 gate, Boolean logged)
        {
            // Derives the effective gate function and its three status outputs in priority order:
            // configured NotUsed, configured Locked, configured FreeAccees, external free access
            // or a first-access hold, an active lock input, and finally Normal. Each branch also
            // sets the open command and notifies the UART and TBS drivers. All three outputs are
            // sent with their resend counters reloaded at the end, and a GateState event is logged
            // on change when logged is true.
            GateConfig.GateFuntion OldGateFunction;
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (null != gate_cnf)
            {
                OldGateFunction = GateFunction[gate];

                // Live Unsecured
                if (gate_cnf.Function == GateConfig.GateFuntion.NotUsed)
                {
                    // NotUsed and the two configured modes below also clear FisrtAccessEnabled, so
                    // first access can only be active for a configured FirstAccess gate.
                    GateFunction[gate] = GateConfig.GateFuntion.NotUsed;
                    FisrtAccessEnabled[gate] = false;

                    LON.nvoGateLocked[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    LON.nvoDisabled[gate].SetState(SNVT_switch.SwState.SW_ON);
                    LON.nvoFreeAccess[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    tmUnlockGate[gate] = 0;
                    OpenCmd(gate, false);

                    UARTDrivers.NotifyDoorMode(gate, true, false);
                    TBSDriver.NotifyDoorMode(gate, true);

                }
                // Channel Locked, no access
                else if (gate_cnf.Function == GateConfig.GateFuntion.Locked)
                {
                    GateFunction[gate] = GateConfig.GateFuntion.Locked;
                    FisrtAccessEnabled[gate] = false;

                    LON.nvoGateLocked[gate].SetState(SNVT_switch.SwState.SW_ON);
                    LON.nvoDisabled[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    LON.nvoFreeAccess[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    tmUnlockGate[gate] = 0;
                    OpenCmd(gate, false);

                    UARTDrivers.NotifyDoorMode(gate, true, false);
                    TBSDriver.NotifyDoorMode(gate, true);

                    // A locked gate whose door is already open (feedback SW_OFF) starts the
                    // open-too-long counter, so a door left open at locking time still raises the
                    // alarm.
                    if (LON.cpGateConfig[gate].Value.UseGateFb)
                    {
                        if (LON.nviGateFb[gate].State == SNVT_switch.SwState.SW_OFF)
                        {
                            tmMaxDoorOpen[gate] = gate_cnf.MaxOpenTime;
                        }
                    }
                }
                // Channel unlocked, free access
                else if (gate_cnf.Function == GateConfig.GateFuntion.FreeAccees)
                {
                    // Configured free access holds the gate open and clears every door alarm and
                    // the open-too-long counter, since openings are expected.
                    GateFunction[gate] = GateConfig.GateFuntion.FreeAccees;
                    FisrtAccessEnabled[gate] = false;

                    LON.nvoGateLocked[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    LON.nvoDisabled[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    LON.nvoFreeAccess[gate].SetState(SNVT_switch.SwState.SW_ON);
                    tmUnlockGate[gate] = 0;
                    OpenCmd(gate, true);

                    SetAlarm(gate, GateConfig.AlmMask.PreAlarm, false);
                    SetAlarm(gate, GateConfig.AlmMask.LeftOpenAlm, false);
                    SetAlarm(gate, GateConfig.AlmMask.IntrusionAlm, false);
                    tmMaxDoorOpen[gate] = 0;

                    UARTDrivers.NotifyDoorMode(gate, false, true);
                    TBSDriver.NotifyDoorMode(gate, false);
                }
                // External event = Free Acces in high state
                else if (((LON.cpGateConfig[gate].Value.ExternalEvent == XmlCP_GateConfig.ExtEvent.EXT_EVT_FREE_ACCESS) && (ExtEventState[gate] == SNVT_switch.SwState.SW_ON)) ||
                         ((gate_cnf.Function == GateConfig.GateFuntion.FirstAccess) && (FisrtAccessEnabled[gate]) && (FisrtAccessNormalState[gate] == false)))
                {
                    // Chosen when the external input is SW_ON under EXT_EVT_FREE_ACCESS, or when a
                    // FirstAccess gate is in its held-open state. FisrtAccessEnabled is left
                    // unchanged here, so the next grant can end the hold.
                    GateFunction[gate] = GateConfig.GateFuntion.FreeAccees;

                    LON.nvoGateLocked[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    LON.nvoDisabled[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    LON.nvoFreeAccess[gate].SetState(SNVT_switch.SwState.SW_ON);
                    tmUnlockGate[gate] = 0;
                    OpenCmd(gate, true);

                    SetAlarm(gate, GateConfig.AlmMask.PreAlarm, false);
                    SetAlarm(gate, GateConfig.AlmMask.LeftOpenAlm, false);
                    SetAlarm(gate, GateConfig.AlmMask.IntrusionAlm, false);
                    tmMaxDoorOpen[gate] = 0;

                    UARTDrivers.NotifyDoorMode(gate, false, true);
                    TBSDriver.NotifyDoorMode(gate, false);
                }
                else
                {
                    // External event = Locked in high state
                    if ((LON.nviLock[gate].State == SNVT_switch.SwState.SW_ON) ||
                        (LON.nviSecurityLock[gate].State == SNVT_switch.SwState.SW_ON))
                    {
                        // The live lock input states are read here, not the cached LockState and
                        // SecurityLockState values.
                        GateFunction[gate] = GateConfig.GateFuntion.Locked;

                        LON.nvoGateLocked[gate].SetState(SNVT_switch.SwState.SW_ON);

                        UARTDrivers.NotifyDoorMode(gate, true, false);
                        TBSDriver.NotifyDoorMode(gate, true);
                    }
                    else
                    {
                        // Enable first access during lock and re-enabling access (IO Link with the lock)
                        if (gate_cnf.Function == GateConfig.GateFuntion.FirstAccess)
                        {
                            // Leaving a lock re-arms first access: a FirstAccess gate becomes
                            // Normal with first access enabled in its normal state, so the next
                            // valid badge holds it open.
                            FisrtAccessEnabled[gate] = true;
                            FisrtAccessNormalState[gate] = true;
                        }
                        else
                        {
                            FisrtAccessEnabled[gate] = false;
                        }

                        GateFunction[gate] = GateConfig.GateFuntion.Normal;

                        LON.nvoGateLocked[gate].SetState(SNVT_switch.SwState.SW_OFF);

                        UARTDrivers.NotifyDoorMode(gate, false, false);
                        TBSDriver.NotifyDoorMode(gate, false);

                        // As in the Locked branch, an already open door starts the open-too-long
                        // counter.
                        if (LON.cpGateConfig[gate].Value.UseGateFb)
                        {
                            if (LON.nviGateFb[gate].State == SNVT_switch.SwState.SW_OFF)
                            {
                                tmMaxDoorOpen[gate] = gate_cnf.MaxOpenTime;
                            }
                        }
                    }

                    // Shared by the locked and normal cases: the disabled and free-access outputs
                    // go off and the gate closes.
                    LON.nvoDisabled[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    LON.nvoFreeAccess[gate].SetState(SNVT_switch.SwState.SW_OFF);
                    tmUnlockGate[gate] = 0;
                    OpenCmd(gate, false);
                }
                LON.nvoDisabled[gate].Send();
                tmDisabledMaxSendT[gate] = LON.cpDisabled_MaxSendTime[gate].Value;
                LON.nvoFreeAccess[gate].Send();
                tmFreeAccessMaxSendT[gate] = LON.cpFreeAccess_MaxSendTime[gate].Value;
                LON.nvoGateLocked[gate].Send();
                tmGateLockedMaxSendT[gate] = LON.cpGateLocked_MaxSendTime[gate].Value;

                // Generate event for modified gate function
                if (gate_cnf.EventEnabled(GateConfig.EvtMask.GateState) && (GateFunction[gate] != OldGateFunction))
                {
                    if (logged)
                    {
                        // The event carries the new effective function, cast to byte.
                        FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.GateState, (byte)GateFunction[gate]));
                    }
                }
            }
        }
        /// <summary>
        /// Opens a Normal gate as a remote command, like the exit button. Any pending transaction
        /// is closed without locking, and a badge-less transaction starts so busy status and the
        /// transaction timer apply. The UART drivers are notified with the unscaled UnlockTime.
        /// Returns false and does nothing when the gate has no configuration or is not Normal.
        /// </summary>
        public static Boolean RemoteOpenCmd(Int32 gate)
        {
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if ((gate_cnf != null) && (GateFunction[gate] == GateConfig.GateFuntion.Normal))
            {
                ResetTransaction(gate, false, true);

                stTransaction[gate].in_progress = true;
                stTransaction[gate].badge = 0;
                stTransaction[gate].badge2 = 0;
                stTransaction[gate].justify = 0;
                stTransaction[gate].justify2 = 0;
                tmMaxTransaction[gate] = gate_cnf.MaxTransactionTime;
                tmUnlockGate[gate] = gate_cnf.UnlockTime * XmlCP_GateConfig.TICK_100mS;
                OpenCmd(gate, true);

                UARTDrivers.NotifyRemoteCmd(gate, gate_cnf.UnlockTime);

                UpdateGateBusy(gate);

                if (gate_cnf.EventEnabled(GateConfig.EvtMask.RemoteOpenCmd))
                {
                    FilesSQL.EventsSQL.Add(new Event((byte)(gate + 1), Event.EvtCode.RemoteOpenCmd, null));
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Reapplies one gate's configuration. ID modes, access levels and the gate function are
        /// recomputed, and the PIN-error list is cleared when neither reader uses BadgePin. Any
        /// alarm output still on while its alarm is now disabled is switched off, and the
        /// anti-passback list is cleared when local anti-passback is disabled.
        /// </summary>
        public static void InitGateState(Int32 gate, Boolean logged)
        {
            GateConfig gate_cnf = FilesSQL.GateConfigSQL.Get(gate);
            if (null != gate_cnf)
            {
                // The ID modes are set first, because the PIN-error check below reads them.
                SetIDMode(gate, 0, logged);
                SetIDMode(gate, 1, logged);
                SetAccessLevel(gate, 0, logged);
                SetAccessLevel(gate, 1, logged);
                SetGateFunction(gate, logged);

                if ((IDMode[gate, 0] != GateConfig.IDMode.BadgePin) && (IDMode[gate, 1] != GateConfig.IDMode.BadgePin))
                {
                    ResetPinErrorList(gate);
                }

                if (!gate_cnf.AlarmEnabled(GateConfig.AlmMask.IntrusionAlm))
                {
                    if (LON.nvoIntrusionAlm[gate].State == SNVT_switch.SwState.SW_ON)
                    {
                        SetAlarm(gate, GateConfig.AlmMask.IntrusionAlm, false);
                    }
                }

                if (!gate_cnf.AlarmEnabled(GateConfig.AlmMask.LeftOpenAlm))
                {
                    if (LON.nvoLeftOpenAlm[gate].State == SNVT_switch.SwState.SW_ON)
                    {
                        SetAlarm(gate, GateConfig.AlmMask.LeftOpenAlm, false);
                    }
                }

                if (!gate_cnf.AlarmEnabled(GateConfig.AlmMask.NoTransitAlm))
                {
                    if (LON.nvoNoTransitAlm[gate].State == SNVT_switch.SwState.SW_ON)
                    {
                        SetAlarm(gate, GateConfig.AlmMask.NoTransitAlm, false);
                    }
                }

                if (!gate_cnf.AlarmEnabled(GateConfig.AlmMask.SilentAlm))
                {
                    if (LON.nvoSilentAlm[gate].State == SNVT_switch.SwState.SW_ON)
                    {
                        SetAlarm(gate, GateConfig.AlmMask.SilentAlm, false);
                    }
                }

                if (!gate_cnf.AlarmEnabled(GateConfig.AlmMask.SabotageAlm))
                {
                    if (LON.nvoSabotageAlm[gate].State == SNVT_switch.SwState.SW_ON)
                    {
                        SetAlarm(gate, GateConfig.AlmMask.SabotageAlm, false);
                    }
                }

                if (!gate_cnf.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm))
                {
                    if (LON.nvoCommAlm[gate].State == SNVT_switch.SwState.SW_ON)
                    {
                        SetAlarm(gate, GateConfig.AlmMask.CommunicationAlarm, false);
                    }
                }


                if (gate_cnf.LocalAPB == GateConfig.LocalApb.Disabled)
                {
                    ResetAPBList(gate);
                }
            }
        }
    }
}
