/*
 * Wraps a LonSerialDriver on a fixed serial port, builds the tables of network variables (NVs) and
 * configuration properties (CPs) that the processor exposes, and routes the driver's events to the
 * rest of the program. Initialize must run first. It attaches the event handlers, creates the NV
 * and CP objects in a fixed order so that each object's list position equals the index the driver
 * uses, then queries the processor's IDs and checks the program ID before reading the Lonmark CPs.
 * Incoming NV updates are deserialized into the matching object and passed to AccessControlTask
 * and LonApplTask. Processor resets and CP-modify notifications are delayed through one one-shot
 * timer that then either resends every NV or re-reads every processor-side CP. The lists, ID
 * buffers and status flags are static and are touched from driver callbacks and from timer
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZallaNex.Lonworks;
using ZallaNex.Xml;

namespace ZallaNex.Lonworks
{
	internal static partial class LON
    {
        /// <summary>
        /// Tag passed to SysLog.Write for every log entry this class writes.
        /// </summary>
        private const string MODULE_NAME = "LON";
        /// <summary>
        /// Port name given to the LonSerialDriver constructor in Initialize; nothing here reads it
        /// from configuration.
        /// </summary>
        private const string SERIAL_PORT = "COM4";

        /// <summary>
        /// LON OBJECTS
        /// </summary>
        public enum LonMarkObj{NODE_OBJ=0, GATE_OBJ, DI_OBJ, DO_OBJ};

        /// <summary>
        /// LON STATUS
        /// </summary>
        public enum LonStatus { Configured_Online = 0, Configured_Offline, Unconfigured, Undefined };

        /// <summary>
        /// LON CONSTANTS
        /// </summary>
        public const int NUM_GATE = 8;
        /// <summary>
        /// Readers per gate; it is the second dimension of the reader, keyboard, exit-button,
        /// id-mode, access-level and badge-format arrays, where index 0 is reader 1 and index 1 is
        /// reader 2.
        /// </summary>
        public const int NUM_READER = 2;
        /// <summary>
        /// Number of DI object instances; it sizes the DI NV and CP arrays and sets the loop counts
        /// in CreateNV, CreateLonmarkCP and CreateXmlCP.
        /// </summary>
        public const int NUM_DI = 2;
        public const int NUM_OBJS = 12;
        /// <summary>
        /// Facility-code slots per gate; CreateXmlCP fills them under the names _1 to _3.
        /// </summary>
        public const int NUM_FC = 3;
        
        /// <summary>
        /// LON DRIVER
        /// </summary>
        static LonSerialDriver lon_driver;
        /// <summary>
        /// Expected program ID. Initialize compares the ID the processor reports against it byte by
        /// byte and returns -1 at the first difference.
        /// </summary>
        private static readonly byte[] PROGRAM_ID = { 0x9F, 0xFF, 0xB1, 0x32, 0x32, 0x84, 0x04, 0x00 };
        /// <summary>
        /// Every NV in creation order. CreateNV passes each NV's list position as its NVIndex, and
        /// OnNVUpdate depends on this when it looks up an incoming index by list position.
        /// </summary>
        private static List<NetworkVariable> NV_List = new List<NetworkVariable>();
        /// <summary>
        /// CPs that have no driver index; CreateXmlCP fills them and LoadXmlCPValues gives them
        /// values; this class only counts and prints them.
        /// </summary>
        private static List<XmlCP> XmlCP_List = new List<XmlCP>();
        /// <summary>
        /// CPs held on the processor; each one's list position equals its CPIndex, so OnCPUpdate
        /// can look it up by the index the driver reports, and Initialize and ReloadTimeout query
        /// each entry.
        /// </summary>
        private static List<LonmarkCP> LonmarkCP_List = new List<LonmarkCP>();
        /// <summary>
        /// Zero-filled buffers, sized by the driver constants, until OnIdsUpdate replaces the
        /// references with the arrays from the driver; Initialize treats a nonzero first byte of
        /// programID as the sign that a reply came.
        /// </summary>
        static byte[] neuronID = new byte[LonSerialDriver.NEURON_ID_LEN];
        static byte[] programID = new byte[LonSerialDriver.PROGRAM_ID_LEN];
        /// <summary>
        /// When both of these are still zero, OnStatusUpdate asks the driver for the IDs again.
        /// </summary>
        static byte subnetId = 0;
        static byte nodeId = 0;
        static byte[] domainID = new byte[LonSerialDriver.DOMAIN_ID_LEN];
        static byte[] authKey = new byte[LonSerialDriver.AUTH_KEY_LEN];
        /// <summary>
        /// Versions from the last status event; Version joins them with a dot, so 2 and 5 give
        /// "2.5".
        /// </summary>
        static byte majorVer = 0, minorVer = 0;
        /// <summary>
        /// timerReload is a one-shot armed by OnCPModify and OnLonReset; timerLonStatus is a
        /// watchdog that each status event restarts.
        /// </summary>
        static Timer timerReload = null, timerLonStatus = null;
        /// <summary>
        /// Last status reported by the driver, or Undefined when no status event came within 5 s.
        /// </summary>
        static LonStatus lonStatus = LonStatus.Undefined;
        /// <summary>
        /// booting stays true until Initialize succeeds, and OnLonReset ignores resets while it is
        /// set; query_ok becomes true on the first IDs event; reloadCP picks which reload
        /// ReloadTimeout performs.
        /// </summary>
        static bool booting = true, query_ok = false, reloadCP = false;

        /// <summary>
        /// OBJECT NODE NVs
        /// </summary>
        public static SNVT_obj_request nviRequest = null;
		/// <summary>
		/// Node object NVs; CreateNV assigns them, so they are null before Initialize runs.
		/// </summary>
		public static	SNVT_time_stamp nviDateTime = null;
		public static	SNVT_obj_status nvoStatus = null;
		public static	SNVT_address nvoFileDirectory = null;
		public static	SNVT_time_stamp nvoDateTime = null;
		public static	UNVT_ip_address nvoIpAddress = null;
		public static	UNVT_host_info nvoHostInfo = null;
		public static	SNVT_switch nvoMasterAlm = null;

        /// <summary>
        /// OBJECT GATE NVs
        /// </summary>
		public static SNVT_magcard[,] nviReader = new SNVT_magcard[NUM_GATE,NUM_READER];
		/// <summary>
		/// Gate input NVs indexed [gate, reader] or [gate]; CreateNV fills each element with its
		/// own NV.
		/// </summary>
		public static	SNVT_str_asc[,] nviKeyboard = new SNVT_str_asc[NUM_GATE,NUM_READER];
		public static	SNVT_switch[,] nviExitBtn = new SNVT_switch[NUM_GATE,NUM_READER];
		public static	SNVT_switch[] nviGateFb = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nviExtEvent = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nviSabotage = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nviLock = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nviSecurityLock = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nviRemoteCmd = new SNVT_switch[NUM_GATE];
        public static UNVT_id_mode[,] nviIdMode = new UNVT_id_mode[NUM_GATE, NUM_READER];
        public static UNVT_acc_level[,] nviAccessLevel = new UNVT_acc_level[NUM_GATE, NUM_READER];

		/// <summary>
		/// Gate output NVs, one per gate, created in CreateNV after all inputs.
		/// </summary>
		public static	SNVT_switch[] nvoDisabled = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoFreeAccess = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoAllowed = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoOpenCmd = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoGateBusy = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoGateLocked = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoSilentAlm = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoLeftOpenAlm = new SNVT_switch[ NUM_GATE];
		public static	SNVT_switch[] nvoIntrusionAlm = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoNoTransitAlm = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoSabotageAlm = new SNVT_switch[NUM_GATE];
		public static	SNVT_switch[] nvoCommAlm = new SNVT_switch[NUM_GATE];
		public static	SNVT_str_asc[] nvoDiagnostic = new SNVT_str_asc[NUM_GATE];

        /// <summary>
        /// OBJECT DI NVs
        /// </summary>
        public static SNVT_switch[] nviDIValueFb = new SNVT_switch[NUM_DI];
        /// <summary>
        /// DI output NVs, one per DI instance.
        /// </summary>
        public static SNVT_switch[] nvoDIValue = new SNVT_switch[NUM_DI];
        /// <summary>
        /// Outputs of changeable type. Each is created as SNVT_SCENE with length 2, and OnCPUpdate
        /// retypes it when its linked SCPTnvType CP arrives.
        /// </summary>
        public static SNVT_Changeable[] nvoDIUserValue = new SNVT_Changeable[NUM_DI];

        /// <summary>
        /// OBJECT DO NVs
        /// </summary>
        public static SNVT_switch nviDOValue = null;
        /// <summary>
        /// DO inputs have a single instance at offset 0.
        /// </summary>
        public static SNVT_switch nviDOCmdON = null;
        public static SNVT_switch nviDOCmdOFF = null;
        public static SNVT_switch nviDOCmdTGL = null;
        public static SNVT_switch nvoDOValueFb = null;
        
        /// <summary>
		/// CP OBJECT NODE
		/// </summary>
        public static SCPTobjMajVer cpMajorVersion = null;
        /// <summary>
        /// Lonmark CPs held on the processor, read through QueryCP and filled by OnCPUpdate.
        /// </summary>
        public static SCPTobjMinVer cpMinorVersion = null;

        /// <summary>
		/// CP OBJECT DI NV VALUES LENGTH/TYPE
		/// </summary>
        public static SCPTmaxNVLength[] cpDIUserValue_NVLength = new SCPTmaxNVLength[NUM_DI];
        /// <summary>
        /// Per-DI CP pair that CreateLonmarkCP links to nvoDIUserValue[j].
        /// </summary>
        public static SCPTnvType[] cpDIUserValue_NVType = new SCPTnvType[NUM_DI];

        /// <summary>
        /// XML CP OBJECT NODE
        /// </summary>
        public static XmlCP_String cpLocation = null;
        /// <summary>
        /// XML-backed CPs that are not addressed through the driver; their values come from
        /// LoadXmlCPValues.
        /// </summary>
        public static XmlCP_InstallDate cpInstallDate = null;
        public static XmlCP_MaxSendTime cpDateTime_MaxSendTime = null;
        public static XmlCP_MaxSendTime cpMasterAlm_MaxSendTime = null;

        /// <summary>
		/// XML CP OBJECT GATE READER CONFIGURATION
		/// </summary>
        public static XmlCP_GateConfig[] cpGateConfig = new XmlCP_GateConfig[NUM_GATE];
        /// <summary>
        /// Indexed [gate, reader] for badge formats and [gate, slot] for facility codes.
        /// </summary>
        public static XmlCP_String[,] cpBadgeFormat = new XmlCP_String[NUM_GATE, NUM_READER];
        public static XmlCP_String[,] cpFacilityCode = new XmlCP_String[NUM_GATE, NUM_FC];

		/// <summary>
		/// CP OBJECT GATE MAXTIME
		/// </summary>
        public static XmlCP_MaxSendTime[] cpDisabled_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        /// <summary>
        /// One max-send-time CP per gate and per gate output kind.
        /// </summary>
        public static XmlCP_MaxSendTime[] cpFreeAccess_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpOpenCmd_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpGateBusy_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpGateLocked_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpCommAlm_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpNoTransitAlm_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpIntrusionAlm_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpSabotageAlm_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpLeftOpenAlm_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];
        public static XmlCP_MaxSendTime[] cpSilentAlm_MaxSendTime = new XmlCP_MaxSendTime[NUM_GATE];

		/// <summary>
		/// CP OBJECT DI 
		/// </summary>
        public static XmlCP_DIConfig[] cpDIConfig = new XmlCP_DIConfig[NUM_DI];
        /// <summary>
        /// Max-send-time CPs for the two DI output kinds, one per DI instance.
        /// </summary>
        public static XmlCP_MaxSendTime[] cpDIValue_MaxSendTime = new XmlCP_MaxSendTime[NUM_DI];
        public static XmlCP_MaxSendTime[] cpDIUserValue_MaxSendTime = new XmlCP_MaxSendTime[NUM_DI];

        /// <summary>
        /// XML CP OBJECT DO 
        /// </summary>
        public static XmlCP_DOConfig cpDOConfig = null;
        /// <summary>
        /// Max-send-time CP for the single DO feedback output.
        /// </summary>
        public static XmlCP_MaxSendTime cpDOValueFb_MaxSendTime = null;

        /// <summary>
        /// LON STATUS TIMEOUT HANDLER
        /// </summary>
        private static void LonStatusTimeout(object state)
        {
            // Watchdog callback. It runs when no status event has restarted the timer for 5 s, and
            // once right after Initialize creates the timer with due time 0, so InterfaceState
            // falls back to Undefined until status arrives.
            lonStatus = LonStatus.Undefined;
        }

        /// <summary>
        /// CP/NV TIMEOUT HANDLER
        /// </summary>
        private static void ReloadTimeout(object state)
        {
            // The flag was set by whichever of OnCPModify or OnLonReset last armed the timer, so a
            // reset that comes after a CP notification switches this run to the full resend.
            if (reloadCP)
            {
                OEConsole.WriteLine("LON Serial Driver - CP MODIFIED EVENT", true); 
                // Re-reads each processor-side CP; the replies come back through OnCPUpdate, which
                // also retypes linked changeable NVs.
                for (int i = 0; i < LonmarkCP_List.Count; i++)
                {
                    lon_driver.QueryCP(LonmarkCP_List[i].CPIndex);
                    // A 20 ms gap between requests paces the driver; the 6 Lonmark CPs take about
                    // 120 ms.
                    Thread.Sleep(20); 
                }
            }
            else
            {
                // After a processor reset, IDs are read again and then the current value of every
                // NV, inputs included, is pushed without propagation. With 251 NVs at 20 ms each
                // this takes about 5 s on the timer's thread-pool thread.
                OEConsole.WriteLine("LON Serial Driver - RESET EVENT", true); lon_driver.QueryID(); 
                Thread.Sleep(20); 
                for (int i = 0; i < NV_List.Count; i++)
                {
                    SendNV(NV_List[i], false);
                    Thread.Sleep(20);
                }
            }
        }

		/// <summary>
		/// ON INITIALIZE
		/// </summary>
		public static int Initialize()
		{
			// Returns 0 on success. It returns -1 when the driver thread is not running after 100
			// ms or when the program ID differs, -2 when no IDs event comes within about 5 s, -3
			// when the driver stops during setup, and -255 on any exception.
			try
			{
                // booting stays true on every failure return, so OnLonReset never arms a reload
                // unless setup completed.
                booting = true;
                lon_driver = new LonSerialDriver(SERIAL_PORT);
                // Handlers are attached right after the driver is constructed, before the 100 ms
                // wait and the queries below, so this class receives the events the driver raises
                // once its thread runs.
                lon_driver.OnNVUpdateReceived += new LonSerialDriver.NVUpdateHandler(OnNVUpdate);
                lon_driver.OnCPUpdateReceived += new LonSerialDriver.CPUpdateHandler(OnCPUpdate);
                lon_driver.OnLonStatusReceived += new LonSerialDriver.LonStatusHandler(OnStatusUpdate);
                lon_driver.OnLonIdsReceived += new LonSerialDriver.LonIdsHandler(OnIdsUpdate);
                lon_driver.OnCPModifyNotification += new LonSerialDriver.CPModifyHandler(OnCPModify);
                lon_driver.OnLonResetReceived += new LonSerialDriver.LonResetHandler(OnLonReset);
                lon_driver.OnLonMessageReceived += new LonSerialDriver.LonMessageHandler(OnLonMessage);

                // Wait for Driver Thread start
                Thread.Sleep(100);
                // The 100 ms sleep gives the driver thread time to start; if it has not, setup
                // stops before any tables are built.
                if (!lon_driver.IsRunning)
                    return -1;

                // Created disabled; only OnCPModify and OnLonReset arm it.
                timerReload = new Timer(ReloadTimeout, null, Timeout.Infinite, Timeout.Infinite);
                // With due time 0 and period 0 the callback fires once at once, and it stays idle
                // until a status event restarts it with a 5 s due time.
                timerLonStatus = new Timer(LonStatusTimeout, null, 0, 0);
                lonStatus = LonStatus.Undefined;

                // CreateNV must run before CreateLonmarkCP, which links CPs to the nvoDIUserValue
                // NVs. The tables are built before QueryID because the handlers for its replies
                // and for status events index them.
                CreateNV();
                CreateLonmarkCP();
                CreateXmlCP();
                LoadXmlCPValues();

                // The reply comes back asynchronously through OnIdsUpdate, which replaces
                // programID and sets query_ok.
                lon_driver.QueryID();

                // Wait for Program ID
                int ii = 50;
                // Waits at most 50 × 100 ms = 5 s and stops early once OnIdsUpdate has stored a
                // program ID whose first byte is nonzero.
                while ((programID[0] == 0) && (ii > 0))
                {
                    Thread.Sleep(100);
                    ii--;
                }

                // query_ok decides here rather than the byte test, so an IDs reply with a zero
                // first byte still counts as contact and then goes on to the program ID check.
                if (!query_ok)
                {
                    SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Unable to comunicate with FT6K processor");  // Fatal Error
                    return -2;
                }
                // Check Program ID
                for (int i = 0; i < programID.Length; i++)
                {
                    // Any differing byte is fatal; the method returns -1 while the driver thread
                    // stays running.
                    if (programID[i] != PROGRAM_ID[i])
                    {
                        SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Invalid Lonworks Program ID ({0})", Utility.ByteArrayToHexString(programID, ":")));// Fatal Error
                        return -1;
                    }
                }

                // Read Lonmark CP values
                for (int i = 0; i < LonmarkCP_List.Count; i++)
                {
                    // Requests go out back to back, without the 20 ms gap ReloadTimeout uses; the
                    // values arrive later through OnCPUpdate, so they may not be loaded yet when
                    // Initialize returns.
                    lon_driver.QueryCP(LonmarkCP_List[i].CPIndex);
                }


                // The driver is checked again because it can stop while waiting for the IDs or
                // while the CP queries are sent.
                if (lon_driver.IsRunning)
                    SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Driver is running");
                else
                {
                    SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Driver is not running - TIMEOUT");// Fatal Error
                    return -3; // Timeout
                }

                // From here on, processor resets reach ReloadTimeout through OnLonReset.
                booting = false;

				return 0;
			}
			catch (Exception ex)
			{
                // Either timer can be null when the exception came before it was created.
                if (timerReload != null)
                    timerReload.Dispose();
                if (timerLonStatus != null)
                    timerLonStatus.Dispose();

				// Message and stack trace go into one Error entry in SysLog.
				SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Driver initialization error. {0}\r\n{1}", ex.Message, ex.StackTrace));

				return -255; //Fatal Error
			}
		}

		/// <summary>
		/// ON SHUTDOWN
		/// </summary>
		public static void Shutdown()
		{
            // Timers are disposed first so no reload or watchdog callback starts while the driver
            // shuts down.
            if (timerReload != null)
                timerReload.Dispose();
            if (timerLonStatus != null)
                timerLonStatus.Dispose();

            if (lon_driver != null) 
            { 
                lon_driver.Shutdown();
                // Wait for Driver Thread shutdown (5 sec)
                int ii = 50;
                // Polls IsShutDown at most 50 × 100 ms = 5 s and returns after that even if the
                // driver thread has not stopped.
                while( (!lon_driver.IsShutDown)&&(ii>0))
                {
                    Thread.Sleep(100);
                    ii--;
                }
            }
		}

        /// <summary>
        /// Port Operation
        /// </summary>
        public static bool IsRunning { get { return ((lon_driver != null) && (lon_driver.IsRunning)); } }

        /// <summary>
        /// LON Status
        /// </summary>
        public static LonStatus InterfaceState { get { return lonStatus; } }
        
        /// <summary>
        /// LON Version
        /// </summary>
        public static string Version { get { return String.Format("{0}.{1}", majorVer, minorVer); } }

        /// <summary>
        /// LON Program Id
        /// </summary>
        public static string ProgramID { get { return Utility.ByteArrayToHexString(programID, ":"); } }

        /// <summary>
        /// LON NeuroID
        /// </summary>
        public static string NeuronID { get { return Utility.ByteArrayToHexString(neuronID, ":"); } }

        /// <summary>
        /// LON NodeID
        /// </summary>
        public static byte NodeID { get { return nodeId; } }

        /// <summary>
        /// LON SubnetID
        /// </summary>
        public static byte SubnetID { get { return subnetId; } }

        /// <summary>
        /// LON DomainID
        /// </summary>
        public static string DomainID { get { return Utility.ByteArrayToHexString(domainID, ":"); } }

        /// <summary>
        /// LON Authkey
        /// </summary>
        public static string Authkey { get { return Utility.ByteArrayToHexString(authKey, ":"); } }

        /// <summary>
        /// LON NV 
        /// </summary>
        public static int NVCount { get { return NV_List.Count; } }

        /// <summary>
        /// LON CP 
        /// </summary>
        public static int CPCount { get { return LonmarkCP_List.Count + XmlCP_List.Count; } }

		/// <summary>
		/// SEND NV 
		/// </summary>
		public static void SendNV(NetworkVariable nv, bool propagate)
		{
            // Serializes the NV's current value and sends NVLength bytes of it; for a changeable
            // NV that length is the one last set by OnCPUpdate.
            lon_driver.UpdateNV(nv.NVIndex, nv.Serialize(), nv.NVLength, propagate);
		}

        /// <summary>
        /// SEND NV 
        /// </summary>
        public static void SendNV(int nv_index, byte[] nv_data, int len, bool propagate)
        {
            // Raw overload: the caller supplies index, data and length, and nothing checks them
            // against NV_List.
            lon_driver.UpdateNV(nv_index, nv_data, len, propagate);
        }

        /// <summary>
        /// POLL NV
        /// </summary>
        public static void PollNV(int nv_index)
        {
            // Asks the driver for the value of one NV; the answer, if any, arrives through
            // OnNVUpdate.
            lon_driver.QueryNV(nv_index, true);
        }

        /// <summary>
        /// SEND MSG
        /// </summary>
        public static void SendMSG(LonSerialDriver.LonMsgOut msg)
        {
            // Hands an outgoing message straight to the driver; incoming messages arrive through
            // OnLonMessage.
            lon_driver.SendMessage(msg);
        }

        /// <summary>
        /// RESET LON PROCESSOR
        /// </summary>
        public static void Reset()
        {
            lon_driver.Reset();
        }

        /// <summary>
        /// SEND SERVICE PIN
        /// </summary>
        public static void SendServicePin()
        {
            lon_driver.SendServicePin();
        }

		/// <summary>
		/// PRINT NVs
		/// </summary>
        public static void PrintNVs( int obj_id, int offset)
		{
            // A negative obj_id prints every NV. Otherwise only NVs of that object type whose
            // NVOffset equals offset are printed; obj_id 1 (GATE_OBJ) with offset 3 prints every
            // NV of gate 3.
            for (int i = 0; i < NV_List.Count; i++) 
            {
                if((obj_id<0)||((NV_List[i].LonMarkObj==obj_id)&&(NV_List[i].NVOffset==offset)))
                {
                    OEConsole.WriteLine(String.Format("{0}", NV_List[i].PrintFormattedValue()));
                    // Waits for a key after each line: Enter goes on, and any other key ends the
                    // listing.
                    if (OEConsole.ReadCharNoEcho() != '\r') break;
                }
            }
		}

        /// <summary>
        /// PRINT CPs 
        /// </summary>
        public static void PrintCPs( int obj_id, int offset)
        {
            for (int i = 0; i < LonmarkCP_List.Count; i++)
            {
                // Same filter as PrintNVs, applied to CPOffset.
                if ((obj_id < 0) || ((LonmarkCP_List[i].LonMarkObj == obj_id) && (LonmarkCP_List[i].CPOffset == offset)))
                {
                    OEConsole.WriteLine(LonmarkCP_List[i].PrintFormattedValue());
                    // This break leaves only the Lonmark loop; the XML loop below still runs and
                    // prompts on its own.
                    if (OEConsole.ReadCharNoEcho() != '\r') break;
                }
            }
            for (int i = 0; i < XmlCP_List.Count; i++)
            {
                if ((obj_id < 0) || ((XmlCP_List[i].LonMarkObj == obj_id) && (XmlCP_List[i].CPOffset == offset)))
                {
                    OEConsole.WriteLine(XmlCP_List[i].PrintFormattedValue());
                    if (OEConsole.ReadCharNoEcho() != '\r') break;
                }
            }
        }

        /// <summary>
        /// ON XML CP CONFIG FILES UPLOAD
        /// </summary>
        public static void OnXmlConfigFileUpload()
        {
            // Only the XML CP values are reloaded; Lonmark CPs and NVs are not touched.
            LoadXmlCPValues();
        }

        /// <summary>
        /// LON STATUS EVENT
        /// </summary>
        private static void OnStatusUpdate(byte status, byte major_ver, byte minor_ver)
        {
            // The status byte is cast directly: 0 to 3 map to the named values, and any other byte
            // gives an unnamed enum value.
            lonStatus = (LonStatus)status;
            majorVer = major_ver;
            minorVer = minor_ver;
            // Restarting the one-shot watchdog at 5 s keeps the status valid as long as status
            // events keep arriving.
            if (timerLonStatus != null)
                timerLonStatus.Change(5000, 0);
            // While node and subnet are both zero, each status event asks for the IDs again, until
            // a nonzero node or subnet is reported.
            if ((nodeId == 0)&&(subnetId == 0)) lon_driver.QueryID();
        }

        /// <summary>
        /// LON IDS EVENT
        /// </summary>
        private static void OnIdsUpdate(byte[] neuron_id, byte[] program_id, byte[] domain_id,  byte[] auth_key, byte subnet, byte node)
        {
            // Marks that the processor answered; Initialize checks this after its wait.
            query_ok = true;
            // The arrays from the driver are stored as given; the ID properties format whichever
            // arrays arrived last.
            neuronID = neuron_id;
            programID = program_id;
            domainID = domain_id;
            authKey = auth_key;
            nodeId = node;
            subnetId = subnet;

        }

		/// <summary>
		/// NV UPDATE EVENT
		/// </summary>
        private static void OnNVUpdate(int nv_index, byte[] nv_data, int len)
		{
			// Indexes at or past the end of the list are dropped; an index within range finds the
			// right NV because CreateNV makes list position equal NVIndex.
			if (nv_index >= NV_List.Count) 
            {
				return; //Invalid NV index
            }

            NetworkVariable nv = NV_List[nv_index];

			// When Deserialize returns false the update is not forwarded, and only "ERROR" is
			// printed.
			if (nv.Deserialize(nv_data, len)) 
			{
				// AccessControlTask receives each update before LonApplTask.
				AccessControlTask.OnLonNVUpdate(nv);
				LonApplTask.OnLonNVUpdate(nv);

                // Debug trace showing the index, object type and raw bytes of the accepted update.
                OEConsole.DebugLine(String.Format("NV UPDATE : NV Index = {0}, Object = {1}, Raw Data = {2}", nv.NVIndex, ((LonMarkObj)nv.LonMarkObj).ToString(), nv.PrintHexRawBytes()));
			}
            else
            {
                OEConsole.WriteLine("ERROR");
            }
		}

        /// <summary>
        /// CONFIG PROPERTY UPDATE EVENT
        /// </summary>
        private static void OnCPUpdate(int cp_index, byte[] cp_data, int len)
        {
            // The same bound check as OnNVUpdate, here against the 6 Lonmark CPs.
            if (cp_index >= LonmarkCP_List.Count) 
            { 
                return; //Invalid CP index
            }

            LonmarkCP cp = LonmarkCP_List[cp_index];
            // The result of Deserialize is not checked, so the retyping below runs on whatever the
            // CP now holds.
            cp.Deserialize(cp_data, len);

            // Only SCPTnvType CPs change an NV here; an SCPTmaxNVLength update is stored in its CP
            // but does not change the linked NV.
            if(cp is SCPTnvType)
            {
                if((cp.LinkedNV != null)&&(cp.LinkedNV is SNVT_Changeable))
                {
                    // Copies length and type into the linked changeable NV, so the next SendNV of
                    // it sends TypeLen bytes; a TypeLen of 4 makes it send 4 bytes instead of the
                    // initial 2.
                    cp.LinkedNV.NVLength = ((SCPTnvType)cp).TypeLen;
                    cp.LinkedNV.NVType = (NetworkVariable.SnvtType)((SCPTnvType)cp).TypeIndex;
                }
            }
            // Debug trace showing the CP's index, object type and formatted value.
            OEConsole.DebugLine(String.Format("CP UPDATE : CP Index = {0}, Object = {1}, Raw Data = {2}", cp.CPIndex, ((LonMarkObj)cp.LonMarkObj).ToString(), cp.PrintFormattedValue()));
        }

        /// <summary>
        /// CONFIG PROPERTY MODIFY NOTIFICATION EVENT
        /// </summary>
        private static void OnCPModify()
        {
            // Any CP change on the processor schedules a re-read of every Lonmark CP.
            reloadCP = true;
            // Change restarts the 1 s delay, so a burst of notifications within a second collapses
            // into one reload that runs 1 s after the last one.
            timerReload.Change(1000, Timeout.Infinite);
        }

		/// <summary>
		/// LON NODE RESET NOTIFICATION EVENT
		/// </summary>
		private static void OnLonReset()
		{
            // Resets during Initialize are ignored, because Initialize queries the IDs and CPs
            // itself.
            if (!booting)
            {
                // Selects the full resend in ReloadTimeout, overriding any CP reload still
                // pending.
                reloadCP = false;
                // The same 1 s delay as OnCPModify, so several resets close together give a single
                // resend.
                timerReload.Change(1000, Timeout.Infinite);
            }
		}

        /// <summary>
        /// OnLonMessage EVENT
        /// </summary>
        private static void OnLonMessage(LonSerialDriver.LonMsgIn msg)
        {
            // Incoming messages go unchanged to LWFTP.
            LWFTP.OnLonMessage(msg);
        }

        /// <summary>
        /// CREATE NVs EVENT
        /// </summary>
        private static void CreateNV()
        {
            // nv_index grows by one per NV, so the order below sets every NV's index. Inputs take
            // 0 to 135 and outputs 136 to 250, 251 in all. Gate inputs come grouped by kind with 8
            // gates each: reader 1 gets 2 to 9 and reader 2 gets 10 to 17, so nviReader[3,1] is 10
            // + 3 = 13.
            int nv_index = 0;

            // OBJECT - NODE

            NV_List.Add(nviRequest = new SNVT_obj_request(nv_index++, 0, LonMarkObj.NODE_OBJ, NetworkVariable.Direction.Input, "nviRequest"));
            // Node inputs take indexes 0 and 1.
            NV_List.Add(nviDateTime = new SNVT_time_stamp(nv_index++, 0, LonMarkObj.NODE_OBJ, NetworkVariable.Direction.Input, "nviDateTime"));


            // OBJECT - GATE
            // Reader1 Data
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviReader[j, 0] = new SNVT_magcard(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviReader_1[{0}]", j)));

            // Reader2 Data
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviReader[j, 1] = new SNVT_magcard(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviReader_2[{0}]", j)));

            // Keyboard1 Data
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviKeyboard[j, 0] = new SNVT_str_asc(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviKeyboard_1[{0}]", j)));

            // Keyboard2 Data
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviKeyboard[j, 1] = new SNVT_str_asc(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviKeyboard_2[{0}]", j)));

            // Exit Button Reader1 
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviExitBtn[j, 0] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviExitBtn_1[{0}]", j)));

            // Exit Button Reader2 
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviExitBtn[j, 1] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviExitBtn_2[{0}]", j)));

            // Gate Feedback
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviGateFb[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviGateFb[{0}]", j)));

            // Ext. Event
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviExtEvent[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviExtEvent[{0}]", j)));

            // Sabotage
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviSabotage[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviSabotage[{0}]", j)));

            // Lock
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviLock[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviLock[{0}]", j)));

            // Security Lock
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviSecurityLock[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviSecurityLock[{0}]", j)));
            // Remote Command
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviRemoteCmd[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviRemoteCmd[{0}]", j)));

            // Id mode Reader1
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviIdMode[j, 0] = new UNVT_id_mode(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviIdMode_1[{0}]", j)));

            // Id mode Reader2
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviIdMode[j, 1] = new UNVT_id_mode(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviIdMode_2[{0}]", j)));

            // Access level Reader1
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviAccessLevel[j, 0] = new UNVT_acc_level(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviAccessLevel_1[{0}]", j)));

            // Access level Reader2
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nviAccessLevel[j, 1] = new UNVT_acc_level(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Input, String.Format("nviAccessLevel_2[{0}]", j)));




            // OBJECT - DI 
            for (int j = 0; j < NUM_DI; j++)
                NV_List.Add(nviDIValueFb[j] = new SNVT_switch(nv_index++, j, LonMarkObj.DI_OBJ, NetworkVariable.Direction.Input, String.Format("nviDIValueFb[{0}]", j)));

            // OBJECT - DO
            NV_List.Add(nviDOValue = new SNVT_switch(nv_index++, 0, LonMarkObj.DO_OBJ, NetworkVariable.Direction.Input, "nviDOValue"));
            // The DO commands follow the DI feedback inputs (130 and 131): nviDOValue is 132, so
            // the on, off and toggle commands are 133, 134 and 135.
            NV_List.Add(nviDOCmdON = new SNVT_switch(nv_index++, 0, LonMarkObj.DO_OBJ, NetworkVariable.Direction.Input, "nviDOOnCmd"));
            NV_List.Add(nviDOCmdOFF = new SNVT_switch(nv_index++, 0, LonMarkObj.DO_OBJ, NetworkVariable.Direction.Input, "nviDOOffCmd"));
            NV_List.Add(nviDOCmdTGL = new SNVT_switch(nv_index++, 0, LonMarkObj.DO_OBJ, NetworkVariable.Direction.Input, "nviDOTglCmd"));



            // NODE
            NV_List.Add(nvoStatus = new SNVT_obj_status(nv_index++, 0, LonMarkObj.NODE_OBJ, NetworkVariable.Direction.Output, "nvoStatus"));
            // Node outputs begin right after the last input: nvoStatus is 136 and nvoMasterAlm is
            // 141.
            NV_List.Add(nvoFileDirectory = new SNVT_address(nv_index++, 0, LonMarkObj.NODE_OBJ, NetworkVariable.Direction.Output, "nvoFileDirectory"));
            NV_List.Add(nvoDateTime = new SNVT_time_stamp(nv_index++, 0, LonMarkObj.NODE_OBJ, NetworkVariable.Direction.Output, "nvoDateTime"));
            NV_List.Add(nvoIpAddress = new UNVT_ip_address(nv_index++, 0, LonMarkObj.NODE_OBJ, NetworkVariable.Direction.Output, "nvoIpAddress"));
            NV_List.Add(nvoHostInfo = new UNVT_host_info(nv_index++, 0, LonMarkObj.NODE_OBJ, NetworkVariable.Direction.Output, "nvoAccessInfo"));
            NV_List.Add(nvoMasterAlm = new SNVT_switch(nv_index++, 0, LonMarkObj.NODE_OBJ, NetworkVariable.Direction.Output, "nvoMasterAlm"));

            // OBJECT - GATE
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoDisabled[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoDisabled[{0}]", j)));

            // Gate outputs continue in blocks of 8 from 142: nvoDisabled takes 142 to 149,
            // nvoFreeAccess 150 to 157, and so on up to nvoDiagnostic at 238 to 245.
            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoFreeAccess[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoFreeAccess[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoAllowed[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoAllowed[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoOpenCmd[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoOpenCmd[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoGateBusy[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoGateBusy[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoGateLocked[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoGateLocked[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoSilentAlm[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoSilentAlm[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoLeftOpenAlm[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoLeftOpenAlm[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoIntrusionAlm[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoIntrusionAlm[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoNoTransitAlm[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoNoTransitAlm[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoSabotageAlm[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoSabotageAlm[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoCommAlm[j] = new SNVT_switch(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoAlarm[{0}]", j)));

            for (int j = 0; j < NUM_GATE; j++)
                NV_List.Add(nvoDiagnostic[j] = new SNVT_str_asc(nv_index++, j, LonMarkObj.GATE_OBJ, NetworkVariable.Direction.Output, String.Format("nvoDiagnostic[{0}]", j)));

            // OBJECT - DI 
            for (int j = 0; j < NUM_DI; j++)
                NV_List.Add(nvoDIValue[j] = new SNVT_switch( nv_index++, j, LonMarkObj.DI_OBJ, NetworkVariable.Direction.Output, String.Format("nvoDIValue[{0}]", j)));

            // Created as SNVT_SCENE with length 2 at indexes 248 and 249; OnCPUpdate may later
            // change both type and length.
            for (int j = 0; j < NUM_DI; j++)
                NV_List.Add(nvoDIUserValue[j] = new SNVT_Changeable( nv_index++, j, LonMarkObj.DI_OBJ, NetworkVariable.Direction.Output, NetworkVariable.SnvtType.SNVT_SCENE, 2, String.Format("nvoDIUserValue[{0}]", j)));

            // OBJECT - DO
            NV_List.Add(nvoDOValueFb = new SNVT_switch(nv_index++, 0, LonMarkObj.DO_OBJ, NetworkVariable.Direction.Output, "nvoDOValueFb"));
        }

		/// <summary>
		/// CREATE CP EVENT
		/// </summary>
        private static void CreateLonmarkCP()
        {
            // Each CP's list position equals its CPIndex: 0 is the major version, 1 the minor
            // version, and for DI j the length CP is 2 + 2j and the type CP is 3 + 2j, 6 in all.
            int cp_index = 0;
   
            // Both version CPs belong to the node object at offset 0.
            LonmarkCP_List.Add(cpMajorVersion = new SCPTobjMajVer(cp_index++, 0, LonMarkObj.NODE_OBJ, "cpMajorVersion"));
			LonmarkCP_List.Add(cpMinorVersion = new SCPTobjMinVer(cp_index++, 0, LonMarkObj.NODE_OBJ, "cpMinorVersion"));

            for (int j = 0; j < NUM_DI; j++)
            {
                // Length and type CPs for the same DI alternate, so DI 1 gets indexes 4 and 5.
                cpDIUserValue_NVLength[j] = new SCPTmaxNVLength(cp_index++, j, LonMarkObj.DI_OBJ, String.Format("cpDIUserValue_NVLength[{0}]", j));
                // LinkedNV ties each CP to the NV it describes; OnCPUpdate uses this link to
                // retype the NV.
                cpDIUserValue_NVLength[j].LinkedNV = nvoDIUserValue[j];
                LonmarkCP_List.Add(cpDIUserValue_NVLength[j]);
                cpDIUserValue_NVType[j] = new SCPTnvType(cp_index++, j, LonMarkObj.DI_OBJ, String.Format("cpDIUserValue_NVType[{0}]", j));
                cpDIUserValue_NVType[j].LinkedNV = nvoDIUserValue[j];
                LonmarkCP_List.Add(cpDIUserValue_NVType[j]);
            }
        }

		
		/// <summary>
		/// CREATE XML CP EVENT
		/// </summary>
        private static void CreateXmlCP()
        {
            // XML CPs get only offset, object type and name, with no driver index. There are 148
            // in all, so CPCount reports 6 + 148 = 154.
            XmlCP_List.Add(cpLocation = new XmlCP_String( 0, LonMarkObj.NODE_OBJ, "cpLocation"));
            XmlCP_List.Add(cpInstallDate = new XmlCP_InstallDate(0, LonMarkObj.NODE_OBJ, "cpInstallDate"));
            XmlCP_List.Add(cpDateTime_MaxSendTime = new XmlCP_MaxSendTime(0, LonMarkObj.NODE_OBJ, "cpDateTime_MaxSendTime"));
            XmlCP_List.Add(cpMasterAlm_MaxSendTime = new XmlCP_MaxSendTime(0, LonMarkObj.NODE_OBJ, "cpMasterAlm_MaxSendTime"));

			// GATE
            for (int j = 0; j < NUM_GATE; j++)
            {
                // Each gate adds 17 CPs in a row: config, 2 badge formats, 3 facility codes and 11
                // max-send-times, 136 for 8 gates.
                XmlCP_List.Add(cpGateConfig[j] = new XmlCP_GateConfig(j, LonMarkObj.GATE_OBJ, String.Format("cpGateConfig[{0}]", j)));
                XmlCP_List.Add(cpBadgeFormat[j, 0] = new XmlCP_String(j, LonMarkObj.GATE_OBJ, String.Format("cpBadgeFormat_1[{0}]", j)));
                XmlCP_List.Add(cpBadgeFormat[j, 1] = new XmlCP_String(j, LonMarkObj.GATE_OBJ, String.Format("cpBadgeFormat_2[{0}]", j)));
                XmlCP_List.Add(cpFacilityCode[j, 0] = new XmlCP_String(j, LonMarkObj.GATE_OBJ, String.Format("cpFacilityCode_1[{0}]", j)));
                XmlCP_List.Add(cpFacilityCode[j, 1] = new XmlCP_String(j, LonMarkObj.GATE_OBJ, String.Format("cpFacilityCode_2[{0}]", j)));
                XmlCP_List.Add(cpFacilityCode[j, 2] = new XmlCP_String(j, LonMarkObj.GATE_OBJ, String.Format("cpFacilityCode_3[{0}]", j)));

                // Max-send-time CPs per gate output kind; nvoAllowed and nvoDiagnostic have none.
                XmlCP_List.Add(cpDisabled_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpDisabled_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpFreeAccess_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpFreeAccess_MaxSendTime[{0}]", j)));


                XmlCP_List.Add(cpOpenCmd_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpOpenCmd_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpGateBusy_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpGateBusy_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpGateLocked_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpGateLocked_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpCommAlm_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpCommAlm_MaxSendTime[{0}]", j)));

                XmlCP_List.Add(cpNoTransitAlm_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpNoTransitAlm_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpIntrusionAlm_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpIntrusionAlm_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpSabotageAlm_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpSabotageAlm_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpLeftOpenAlm_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpLeftOpenAlm_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpSilentAlm_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.GATE_OBJ, String.Format("cpSilentAlm_MaxSendTime[{0}]", j)));
            }

            // DI 
            for ( int j = 0; j < NUM_DI; j++)
            {
                // Each DI adds 3 CPs: its config and the max-send-times of its two outputs.
                XmlCP_List.Add(cpDIConfig[j] = new XmlCP_DIConfig(j, LonMarkObj.DI_OBJ, String.Format("cpDIConfig[{0}]", j)));
                XmlCP_List.Add(cpDIValue_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.DI_OBJ, String.Format("cpDIValue_MaxSendTime[{0}]", j)));
                XmlCP_List.Add(cpDIUserValue_MaxSendTime[j] = new XmlCP_MaxSendTime(j, LonMarkObj.DI_OBJ, String.Format("cpDIUserValue_MaxSendTime[{0}]", j)));
            } 

            // DO
            XmlCP_List.Add(cpDOConfig = new XmlCP_DOConfig(0, LonMarkObj.DO_OBJ, "cpDOConfig"));
            // The DO object closes the list with its config and its feedback max-send-time.
            XmlCP_List.Add(cpDOValueFb_MaxSendTime = new XmlCP_MaxSendTime(0, LonMarkObj.DO_OBJ, "cpDOValueFb_MaxSendTime"));
	    }
	}
}
