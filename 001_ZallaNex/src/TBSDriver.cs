/*
 * Loads TBS devices from an XML configuration file, answers their HTTP access-rights requests, and
 * keeps each device's remote block state in step with the lock state of its parent gate. Load
 * parses the clients into the static tbsClients list, stopping the worker thread before it
 * replaces the list and starting it again afterwards. TBSRequestHandler matches an incoming POST
 * to a client by remote address and parks the open socket and message id on that client. It then
 * hands a TbsData to AccessControlTask, whose decision returns through GrantAccess or DenyAccess,
 * and TBSResponse writes the XML reply on the parked socket. NotifyDoorMode and Load only set
 * per-client flags; the TBSTask thread visits one client per pass, polls its status at most once a
 * minute, re-sends Block or Unblock and raises or clears the gate's communication alarm.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Xml;


namespace ZallaNex
{
    /// <summary>
    /// All state is static, so there is one client list and at most one worker thread per process,
    /// shared by the public methods, the HTTP request handler and TBSTask.
    /// </summary>
    static class TBSDriver
    {
        #region Driver Data Structures

        /// <summary>
        /// One access-rights request as passed to AccessControlTask; the -1 defaults mark gate and
        /// reader as unresolved so Validate rejects a request whose context matched no configured
        /// mapping.
        /// </summary>
        public class TbsData
        {
            public int clientId;
            public int gate;
            public int reader;
            public ulong userId;
            /// <summary>
            /// Set only when the request context contains "custom", from the first run of digits in
            /// that context, cast to byte; otherwise it stays 0.
            /// </summary>
            public byte just;

            public TbsData()
            {
                clientId = -1;
                gate = -1;
                reader = -1;
                userId = 0;
                just = 0;
            }

            /// <summary>
            /// Accepts only a gate in the range 0 to GateConfig.MAX_GATES - 1 and a reader of 0 or
            /// 1; for example, a context that matched nothing leaves gate -1 and the method returns
            /// false.
            /// </summary>
            public bool Validate()
            {
                if ((gate < 0) || (gate >= GateConfig.MAX_GATES) ||
                    (reader < 0) || (reader >= 2))
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Desired remote state of a device, passed to AddRemoteCmd; the value is only recorded
        /// here and is sent later by the worker thread.
        /// </summary>
        public enum TbsRemoteCommand
        {
            Block = 0,
            Unblock
        };

        /// <summary>
        /// Per-device configuration plus runtime state; httpSocket and msgId carry a pending access
        /// request from TBSRequestHandler to TBSResponse, and the cmd fields drive the worker
        /// thread.
        /// </summary>
        public class TbsClient
        {
            /// <summary>
            /// A gate and reader pair that one request context maps to; -1 in either field means
            /// not configured.
            /// </summary>
            public struct GateReader
            {
                public int gate;
                public int reader;

                public GateReader(int gate_id, int reader_id)
                {
                    gate = gate_id;
                    reader = reader_id;
                }
            }

            /// <summary>
            /// Equals the client's index in tbsClients at load time, so ids run 0..n-1 without
            /// gaps, and TBSResponse finds the client by this value.
            /// </summary>
            public int clientId;
            /// <summary>
            /// Non-null only while an access request is waiting for its answer; TBSRequestHandler
            /// sets it and TBSResponse closes it and sets it back to null.
            /// </summary>
            public Socket httpSocket;
            /// <summary>
            /// Message id from the request, echoed in the MsgID attribute of the response so the
            /// device can pair the reply with its request.
            /// </summary>
            public string msgId;
            /// <summary>
            /// True while the device failed its last status poll; read by GetCommAlmState and used
            /// by TBSTask to send only one alarm event per change.
            /// </summary>
            public bool commError;
            /// <summary>
            /// The worker thread polls this client only once DateTime.Now has reached this value;
            /// AddRemoteCmd resets it to now and each poll pushes it one minute ahead.
            /// </summary>
            public DateTime cmdExecTime;
            /// <summary>
            /// Desired block state that TBSTask sends to the device on every poll, not only when it
            /// changes.
            /// </summary>
            public bool cmdRemoteBlocking;
            public string name;
            public string userName;
            public string pwd;
            public IPAddress ipAddress;
            /// <summary>
            /// Gate and reader that a request whose context contains "unknown" is mapped to; the
            /// Coming and Leaving fields below work the same way for their keywords.
            /// </summary>
            public GateReader contextUnknown;
            public GateReader contextComing;
            public GateReader contextLeaving;
            /// <summary>
            /// When false, AddRemoteCmd never changes cmdRemoteBlocking, so the device keeps
            /// receiving the initial Unblock value.
            /// </summary>
            public bool enableRemoteBlocking;
            /// <summary>
            /// Index of the gate this device belongs to, -1 if none; NotifyDoorMode,
            /// GetCommAlmState and the alarm events select clients by it.
            /// </summary>
            public int parentGate;


            public TbsClient(int id)
            {
                clientId = id;
                name = "TBS Device - " + id.ToString();
                httpSocket = null;
                msgId = "";
                commError = false;
                userName = "";
                pwd = "";
                ipAddress = null;
                contextUnknown = new GateReader(-1, -1);
                contextComing = new GateReader(-1, -1);
                contextLeaving = new GateReader(-1, -1);
                enableRemoteBlocking = false;
                parentGate = -1;
                cmdRemoteBlocking = false;
                cmdExecTime = DateTime.Now;
            }

            /// <summary>
            /// Records the wanted state and schedules an early poll; the network command itself is
            /// sent by TBSTask.
            /// </summary>
            public void AddRemoteCmd(TbsRemoteCommand cmd)
            {
                switch (cmd)
                {
                    // The flag changes only if remote blocking is enabled for this client; a
                    // disabled client ignores the command.
                    case TbsRemoteCommand.Block:
                        if (enableRemoteBlocking)
                            cmdRemoteBlocking = true;
                        break;

                    case TbsRemoteCommand.Unblock:
                        if (enableRemoteBlocking)
                            cmdRemoteBlocking = false;
                        break;
                }

                // Runs for every command, even one that was ignored, so the worker thread visits
                // this client again at its next turn instead of waiting out the one-minute
                // interval.
                cmdExecTime = DateTime.Now;
            }
        }

        #endregion


        #region Driver Member Variables

        /// <summary>
        /// Used as the module name in log and console messages.
        /// </summary>
        private const string MODULE_NAME = "TBS Driver";
        /// <summary>
        /// Name the worker thread registers with the Watchdog when it starts, and refreshes and
        /// stops later.
        /// </summary>
        private const string WD_NAME = "TBS Driver - " + "Watchdog";
        /// <summary>
        /// Read by the worker thread and by request handlers; Load clears and refills it only after
        /// calling StopTbsTask.
        /// </summary>
        private static List<TbsClient> tbsClients = new List<TbsClient>();
        /// <summary>
        /// Non-null while a worker thread exists; TBSTask sets it back to null in its finally block
        /// so StartTbsTask can create a new one.
        /// </summary>
        private static Thread tbsThread = null;
        /// <summary>
        /// Polled by the TBSTask loop on every pass; StopTbsTask sets it and StartTbsTask resets it
        /// only when it creates a new thread.
        /// </summary>
        private static bool stopThread = false;
        /// <summary>
        /// Set by the worker thread itself on entry and cleared in its finally block; StartTbsTask
        /// and StopTbsTask wait on it.
        /// </summary>
        private static bool isRunning = false;

        #endregion


        #region Driver Public Methods

        /// <summary>
        /// Returns 1 when the file is absent or the driver is disabled, and 0 on success or when no
        /// clients are defined. It returns -1 for a bad root element, a failed client entry, or
        /// clients present but no running thread, and -255 for any other exception.
        /// </summary>
        public static int Load()
        {
            try
            {
                string file_name;
                XmlDocument tbs_config;
                XmlNode driver_node;
                XmlNode node;
                XmlNode child_node;
                bool ip_duplicated;

                // Cleared first so that a successful reload removes the error flag left by an
                // earlier failed load.
                Program.AppStatus.TBSConfigError = false;

                // construct TBS configuration file pathname
                file_name = FileSystem.TBS_CONFIG_FILE;

                // load the TBS configuration file
                if (!File.Exists(file_name))
                {
                    // A missing file is not treated as a configuration error and leaves any
                    // running thread and loaded clients as they were.
                    SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Driver is not configured");
                    return 1;
                }

                // load the XML document
                tbs_config = new XmlDocument();
                // Parsing happens before StopTbsTask, so a malformed file throws into the outer
                // catch and returns -255 while the old clients and thread keep running.
                tbs_config.Load(file_name);

                // stop the Task
                StopTbsTask();

                // clear existing clients
                tbsClients.Clear();

                // move to the root path
                driver_node = tbs_config.SelectSingleNode("TBSDriver");
                // By this point the thread has been stopped and the list cleared, so a file with
                // the wrong root element leaves the driver with no clients until the next
                // successful load.
                if (driver_node == null)
                {
                    Program.AppStatus.TBSConfigError = true;
                    OEConsole.WriteLine(string.Format("{0} - Wrong config file format", MODULE_NAME));
                    SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Wrong config file format");
                    return -1;
                }

                // Only the exact text "0" disables the driver; any other value, or a missing
                // Enable element, counts as enabled.
                node = driver_node.SelectSingleNode("Enable");
                if (node != null)
                {
                    if (node.InnerText == "0")
                    {
                        // Stops the worker thread; the client list was already cleared above, so a
                        // disabled driver keeps no clients.
                        Shutdown();
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, string.Format("Driver is disabled"));
                        return 1;
                    }
                }

                // A missing Clients element makes SelectSingleNode return null, and the ChildNodes
                // access then throws into the outer catch, returning -255.
                foreach (XmlNode client_node in driver_node.SelectSingleNode("Clients").ChildNodes)
                {
                    if (client_node.Name == "Client")
                    {
                        // Any failure inside one client entry, such as a missing Addr attribute, a
                        // bad address or a non-numeric number, returns -1 at once. Clients already
                        // added stay in the list, but the worker thread is not started.
                        try
                        {
                            IPAddress ip_addr = IPAddress.Parse(client_node.Attributes["Addr"].Value);

                            // skip duplicated clients
                            ip_duplicated = false;
                            // Compares addresses with the clients added so far; the first entry
                            // with a given address wins and later ones are skipped without a log
                            // line.
                            foreach (TbsClient c in tbsClients)
                            {
                                if (c.ipAddress.Equals(ip_addr))
                                {
                                    ip_duplicated = true;
                                    break;
                                }
                            }
                            if (ip_duplicated)
                                continue;

                            // Uses the current count as the id, so skipped duplicates do not use
                            // up an id; for example, three entries with the second a duplicate
                            // give ids 0 and 1.
                            TbsClient new_client = new TbsClient(tbsClients.Count);
                            new_client.ipAddress = ip_addr;

                            // name
                            child_node = client_node.SelectSingleNode("Name");
                            if (child_node != null)
                                new_client.name = child_node.InnerText;
                            
                            // parent gate
                            child_node = client_node.SelectSingleNode("ParentGate");
                            if (child_node != null)
                                new_client.parentGate = Convert.ToInt32(child_node.InnerText);

                            // remote control settings
                            child_node = client_node.SelectSingleNode("RemoteControl");
                            if (child_node != null)
                            {
                                foreach (XmlNode subsub in child_node.ChildNodes)
                                {
                                    if (subsub.Name == "Blocking")
                                        new_client.enableRemoteBlocking = (subsub.InnerText == "0" ? false : true);
                                    else if (subsub.Name == "Username")
                                        new_client.userName = subsub.InnerText;
                                    else if (subsub.Name == "Password")
                                        new_client.pwd = subsub.InnerText;
                                }
                            }

                            // context information
                            child_node = client_node.SelectSingleNode("Context");
                            if (child_node != null)
                            {
                                foreach (XmlNode subsub in child_node.ChildNodes)
                                {
                                    // A context element missing its Gate or Reader child leaves
                                    // that field at -1, so requests in that context later fail
                                    // Validate.
                                    XmlNode sub;

                                    if (subsub.Name == "Unknown")
                                    {
                                        sub = subsub.SelectSingleNode("Gate");
                                        if (sub != null)
                                            new_client.contextUnknown.gate = Convert.ToInt32(sub.InnerText);
                                        sub = subsub.SelectSingleNode("Reader");
                                        if (sub != null)
                                            new_client.contextUnknown.reader = Convert.ToInt32(sub.InnerText);
                                    }
                                    else if (subsub.Name == "Coming")
                                    {
                                        sub = subsub.SelectSingleNode("Gate");
                                        if (sub != null)
                                            new_client.contextComing.gate = Convert.ToInt32(sub.InnerText);
                                        sub = subsub.SelectSingleNode("Reader");
                                        if (sub != null)
                                            new_client.contextComing.reader = Convert.ToInt32(sub.InnerText);
                                    }
                                    else if (subsub.Name == "Leaving")
                                    {
                                        sub = subsub.SelectSingleNode("Gate");
                                        if (sub != null)
                                            new_client.contextLeaving.gate = Convert.ToInt32(sub.InnerText);
                                        sub = subsub.SelectSingleNode("Reader");
                                        if (sub != null)
                                            new_client.contextLeaving.reader = Convert.ToInt32(sub.InnerText);
                                    }
                                }
                            }
                           
                            tbsClients.Add(new_client);
                        }
                        catch (Exception e)
                        {
                            Program.AppStatus.TBSConfigError = true;
                            SysLog.Write(SysLog.LogType.Error, MODULE_NAME,
                                string.Format("Error reading configuration file. {0}", e.Message));
                            OEConsole.WriteLine(string.Format("{0} - Error reading configuration file", MODULE_NAME));
                            return -1;
                        }
                    }
                }

                // Seeds each client's desired state from the current lock state of its parent
                // gate; AddRemoteCmd also sets cmdExecTime to now, so the first poll happens as
                // soon as the thread reaches the client.
                if (tbsClients.Count > 0)
                {
                    foreach (TbsClient c in tbsClients)
                    {
                        // Clients without a parent gate are not seeded; they keep
                        // cmdRemoteBlocking false and the cmdExecTime set by their constructor,
                        // which has already passed.
                        if (c.parentGate != -1)
                            c.AddRemoteCmd((AccessControlTask.GateIsLocked(c.parentGate)) ?
                                TbsRemoteCommand.Block : TbsRemoteCommand.Unblock);
                            
                    }

                    // start the Task
                    StartTbsTask();
                }

                // Logged even when the thread then fails to start; the return value below reports
                // that case.
                SysLog.Write(SysLog.LogType.Info, MODULE_NAME, string.Format("TBS Driver successfully loaded - {0} Client(s) configured", tbsClients.Count));

                // StartTbsTask's result is not used here; the running flag is checked directly.
                // With no clients the thread is never started, and the load still returns 0.
                if (!isRunning)
                {
                    if (tbsClients.Count > 0)
                        return -1;
                    else
                        return 0;
                }

                return 0;
            }
            catch (Exception e)
            {
                Program.AppStatus.TBSConfigError = true;
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME,
                    string.Format("Error reading configuration file. {0}", e.Message));
                OEConsole.WriteLine(string.Format("{0} - Error reading configuration file", MODULE_NAME));
                return -255;
            }
        }

        /// <summary>
        /// Re-runs the whole Load sequence, so an uploaded file replaces the clients and restarts
        /// the worker thread as described in Load.
        /// </summary>
        public static void OnTBSConfigFileUpload()
        {
            Load();
        }

        /// <summary>
        /// Stops the worker thread but keeps the client list, so request handling and the status
        /// queries still see the last loaded clients.
        /// </summary>
        public static void Shutdown()
        {
            StopTbsTask();
        }

        public static bool IsRunning
        {
            get { return isRunning; }
        }

        public static int TbsClientCount
        {
            get { return tbsClients.Count; }
        }

        public static string GetDriverInfo()
        {
            return string.Format("TBS - {0} client(s) configured", tbsClients.Count);
        }

        /// <summary>
        /// Returns true if any client assigned to the gate is in communication error, so the gate
        /// shows an alarm while at least one of its devices fails.
        /// </summary>
        public static bool GetCommAlmState(int gate)
        {
            for (int i = 0; i < tbsClients.Count; i++)
            {
                if ((tbsClients[i].commError) && (tbsClients[i].parentGate == gate))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sends a GRANTED reply on the socket of the client's pending request; it does nothing if
        /// that client has no pending socket.
        /// </summary>
        public static void GrantAccess(int client_id)
        {
            TBSResponse(client_id, true, null);
        }

        /// <summary>
        /// Sends a DENIED reply with the cause as escaped InfoText; a null cause gives an empty
        /// InfoText.
        /// </summary>
        public static void DenyAccess(int client_id, string cause)
        {
            TBSResponse(client_id, false, cause);
        }

        /// <summary>
        /// Only records the wanted state for every client on the gate; the worker thread sends it,
        /// normally within one pass over the client list.
        /// </summary>
        public static void NotifyDoorMode(int gate, bool locked)
        {
            TbsRemoteCommand cmd = (locked) ? TbsRemoteCommand.Block : TbsRemoteCommand.Unblock;

            foreach (TbsClient client in tbsClients)
            {
                if (client.parentGate == gate)
                    client.AddRemoteCmd(cmd);
            }
        }

        #endregion


        #region Driver Specific Methods

        /// <summary>
        /// Handles one HTTP request from a device. On a valid request it leaves the socket open for
        /// the reply that TBSResponse sends later. On every other path, including exceptions, it
        /// shuts down and closes the socket before returning.
        /// </summary>
        public static void TBSRequestHandler(WebRequest webRequest, Socket httpSocket)
        {
            string msg_id = "";
            string context = "";
            ulong user_id = 0;
            bool matched = false;

            try
            {
                if (webRequest.Method == WebRequest.RequestMethod.Post)
                {
                    XmlDocument xml_msg = new XmlDocument();
                    // Skips the first four characters, the length of the "xml=" form prefix that
                    // TBSResponse also writes, and parses the rest as XML; bad XML throws into the
                    // catch, which closes the socket.
                    xml_msg.LoadXml(webRequest.QueryString.Substring(4));

                    // If several Message elements appear, the values from the last one are kept.
                    foreach (XmlNode node in xml_msg.DocumentElement.ChildNodes)
                    {
                        if (node.Name == "Message")
                        {
                            // Any message type other than AccessRightsRequest closes the socket at
                            // once; a missing Type attribute throws instead and is handled by the
                            // catch.
                            if (node.Attributes.GetNamedItem("Type").Value != "AccessRightsRequest")
                            {
                                httpSocket.Shutdown(SocketShutdown.Both);
                                httpSocket.Close();
                                OEConsole.DebugLine(string.Format("{0} - Invalid TBS Request.", MODULE_NAME));
                                return;
                            }
                            msg_id = node.Attributes.GetNamedItem("MsgID").Value;
                            // FlexID is used when present and UserID otherwise; if neither exists,
                            // or the text is not a valid unsigned number, the exception closes the
                            // socket.
                            XmlNode buff = node.SelectSingleNode("FlexID");
                            if (buff != null)
                                user_id = Convert.ToUInt64(buff.InnerText);
                            else
                                user_id = Convert.ToUInt64(node.SelectSingleNode("UserID").InnerText);
                            // Lowercased so the keyword checks below are case-insensitive; they
                            // test for substrings, not exact values.
                            context = node.SelectSingleNode("Context1").InnerText.ToLower();
                        }
                    }

                    // The client is chosen by the request's remote address, so only addresses
                    // listed in the configuration get an answer.
                    foreach (TbsClient c in tbsClients)
                    {
                        if (c.ipAddress.Equals(webRequest.RemoteAddr))
                        {
                            matched = true;

                            // A client holds one pending request; a newer request replaces the
                            // stored socket and message id.
                            c.httpSocket = httpSocket;
                            c.msgId = msg_id;

                            TbsData data = new TbsData();

                            data.clientId = c.clientId;
                            data.userId = user_id;

                            // The checks run in the order unknown, coming, leaving, and the first
                            // keyword found wins; for example "coming-leaving" maps to the Coming
                            // context.
                            if (context.Contains("unknown"))
                            {
                                data.gate = c.contextUnknown.gate;
                                data.reader = c.contextUnknown.reader;
                            }
                            else if (context.Contains("coming"))
                            {
                                data.gate = c.contextComing.gate;
                                data.reader = c.contextComing.reader;
                            }
                            else if (context.Contains("leaving"))
                            {
                                data.gate = c.contextLeaving.gate;
                                data.reader = c.contextLeaving.reader;
                            }
                            // Checked separately from the keywords above. If no digits follow,
                            // int.Parse of the empty match throws and the socket is closed. Values
                            // above 255 wrap in the byte cast, for example 300 becomes 44.
                            if (context.Contains("custom"))
                                data.just = (byte)int.Parse(System.Text.RegularExpressions.Regex.Match(context, @"\d+").Value);

                            // On an invalid gate or reader, break leaves the loop with matched
                            // already true, so the socket is closed below without the "not
                            // configured" message.
                            if (!data.Validate())
                            {
                                OEConsole.DebugLine(string.Format("{0} - TBS Request - Invalid Gate/Reader (Gate {1}, Reader {2})", 
                                    MODULE_NAME, data.gate, data.reader));
                                break;
                            }

                            // AccessControlTask is expected to answer through GrantAccess or
                            // DenyAccess with data.clientId, which completes the pending socket.
                            AccessControlTask.NotifyTBSRequest(data);

                            OEConsole.DebugLine(string.Format("{0} - TBS Request : Client = {1}, ID = {2}, Msg ID = {3}, Context = {4}",
                                MODULE_NAME, c.ipAddress, user_id, msg_id, context));
                            // Returns without closing the socket; TBSResponse owns it from here.
                            return;
                        }
                    }

                    if (!matched)
                        OEConsole.DebugLine(string.Format("{0} - TBS Request - Client <{1}> not configured", 
                            MODULE_NAME, ((IPEndPoint)httpSocket.RemoteEndPoint).Address.ToString()));
                }

                // Reached for non-POST requests, unmatched addresses and invalid gate or reader
                // mappings.
                httpSocket.Shutdown(SocketShutdown.Both);
                httpSocket.Close();
            }
            catch (Exception e)
            {
                OEConsole.WriteLine(string.Format("{0} - TBS Request Exception : {1}", MODULE_NAME, e.Message));
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("TBS XML Request error. {0}", e.Message));
                httpSocket.Shutdown(SocketShutdown.Both);
                httpSocket.Close();
            }
        }

        /// <summary>
        /// Completes the pending request of the client with the given id, then closes its socket
        /// and sets it to null. A second call for the same request finds no socket and sends
        /// nothing.
        /// </summary>
        public static void TBSResponse(int client_id, bool result, string deny_cause)
        {
            try
            {
                foreach (TbsClient c in tbsClients)
                {
                    if ((c.clientId == client_id) && (c.httpSocket != null))
                    {
                        StringBuilder strXml = new StringBuilder();

                        // The body starts with the "xml=" form prefix and the declared encoding is
                        // utf-8, while the header below declares iso-8859-1 and the bytes are sent
                        // as ASCII.
                        strXml.Append("xml=<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                        strXml.Append("<TBSMessageResponse Version=\"1.0\">");

                        strXml.Append("<Sender DeviceID=\"ZallaNex\">");
                        strXml.Append("<DeviceType>ZallaNex</DeviceType>");
                        strXml.Append("<DeviceSerial>0</DeviceSerial>");
                        strXml.Append("</Sender>");

                        strXml.Append(string.Format("<Message MsgID=\"{0}\" Type=\"AccessRightsResponse\">", XmlEscape(c.msgId)));

                        if (result)
                        {
                            strXml.Append("<AccessResult>GRANTED</AccessResult>");
                            strXml.Append("<AccessCode>0</AccessCode>");
                            strXml.Append("<InfoText>OK</InfoText>");
                        }
                        else
                        {
                            strXml.Append("<AccessResult>DENIED</AccessResult>");
                            strXml.Append("<AccessCode>0</AccessCode>");
                            if (deny_cause != null)
                                strXml.Append(string.Format("<InfoText>{0}</InfoText>", XmlEscape(deny_cause)));
                            else
                                strXml.Append("<InfoText></InfoText>");
                        }

                        strXml.Append("</Message>");
                        strXml.Append("</TBSMessageResponse>");

                        StringBuilder strReply = new StringBuilder();

                        strReply.Append("HTTP/1.1 200 OK\r\n");
                        strReply.Append("Content-Type: application/x-www-form-urlencoded; charset = iso-8859-1\r\n");
                        // Counts characters, which equals the byte count because Encoding.ASCII
                        // writes exactly one byte per character (non-ASCII characters become '?').
                        strReply.Append(string.Format("Content-Length: {0}\r\n", strXml.Length));
                        strReply.Append("\r\n");

                        byte[] buff = Encoding.ASCII.GetBytes(strReply.ToString() + strXml.ToString());

                        // When the peer has already dropped the connection, nothing is sent, but
                        // the socket is still shut down and released.
                        if (c.httpSocket.Connected)
                            c.httpSocket.Send(buff, 0, buff.Length, SocketFlags.None);

                        c.httpSocket.Shutdown(SocketShutdown.Both);
                        c.httpSocket.Close();
                        c.httpSocket = null;

                        break;
                    }

                }
            }
            catch (Exception e)
            {
                // Send or shutdown errors are only logged here; the client's httpSocket is then
                // left set.
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("TBS XML Response failed. {0}", e.Message));
            }
        }

        /// <summary>
        /// Replaces the five XML special characters with entities, and null becomes the empty
        /// string. The ampersand goes first so later entities are not escaped twice; for example
        /// "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c".
        /// </summary>
        private static string XmlEscape(string text)
        {
            if (text == null)
                return "";
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// Sends a JSON-RPC Block or Unblock call to the device over HTTPS on port 8200 with Basic
        /// authentication, and makes at most two attempts. It returns true as soon as a response
        /// arrives; HttpWebRequest throws for error status codes, so these count as failed
        /// attempts.
        /// </summary>
        public static bool TBSRemoteBlock(TbsClient client, bool block)
        {
            string strCommand = "";

            int nTries = 2;
            string strError = "";
            HttpWebRequest webReq = null;
            Stream dataStream = null;
            HttpWebResponse response = null;

            while (nTries > 0)
            {
                try
                {
                    if (block)
                        strCommand = "{\"jsonrpc\":\"2.0\",\"id\":0,\"method\":\"Block\",\"params\":{}}";
                    else
                        strCommand = "{\"jsonrpc\":\"2.0\",\"id\":0,\"method\":\"Unblock\",\"params\":{}}";

                    // A new request object is built on each attempt because an HttpWebRequest
                    // cannot be sent twice.
                    webReq = (HttpWebRequest)System.Net.WebRequest.Create(string.Format("https://{0}:8200/TBS.DeviceControl.RemoteBlocking", client.ipAddress.ToString()));
                    webReq.Method = "POST";
                    webReq.ContentType = "application/json";
                    // Set from the string length, which matches the byte count because the body is
                    // pure ASCII.
                    webReq.ContentLength = strCommand.Length;

                    string authInfo = Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format("{0}:{1}", client.userName, client.pwd)));
                    webReq.Headers.Add("Authorization", "Basic " + authInfo);
                    // 1000 ms timeout per attempt, so two failing attempts keep the worker thread
                    // busy for about two seconds or more.
                    webReq.Timeout = 1000;

                    dataStream = webReq.GetRequestStream();
                    byte[] byteArray = System.Text.Encoding.ASCII.GetBytes(strCommand.ToString());
                    dataStream.Write(byteArray, 0, byteArray.Length);
                    dataStream.Close();

                    response = (HttpWebResponse)webReq.GetResponse();

                    OEConsole.DebugLine(string.Format("{0} -> [{1}]  RemoteBlock Response : Status Code = {2}",
                        DateTime.Now.ToLongTimeString(), client.ipAddress.ToString(), response.StatusCode));

                    response.Close();

                    return true;
                }
                catch (Exception e)
                {
                    // Resources from the failed attempt are closed so the retry starts fresh; only
                    // the last error message is logged after both attempts fail.
                    nTries--;
                    strError = e.Message;
                    if (dataStream != null)
                    {
                        dataStream.Close();
                        dataStream = null;
                    }
                    if (response != null)
                    {
                        response.Close();
                        response = null;
                    }
                }
            }

            OEConsole.DebugLine(string.Format("{0} -> [{1}] RemoteBlock error : {2}",
                DateTime.Now.ToLongTimeString(), client.ipAddress.ToString(), strError));
            return false;
        }

        /// <summary>
        /// Same request pattern and two-attempt retry as TBSRemoteBlock, but calls
        /// GetRuntimeStatus. Only whether a response arrives is used; the response content is not
        /// read, so this acts as a reachability check for the communication alarm.
        /// </summary>
        public static bool TBSRemoteStatus(TbsClient client)
        {
            string strCommand = "";

            int nTries = 2;
            string strError = "";
            HttpWebRequest webReq = null;
            Stream dataStream = null;
            HttpWebResponse response = null;

            while (nTries > 0)
            {
                try
                {
                    strCommand = "{\"jsonrpc\":\"2.0\",\"id\":0,\"method\":\"GetRuntimeStatus\",\"params\":{}}";

                    webReq = (HttpWebRequest)System.Net.WebRequest.Create(string.Format("https://{0}:8200/TBS.DeviceControl.RemoteStatus", client.ipAddress.ToString()));
                    webReq.Method = "POST";
                    webReq.ContentType = "application/json";
                    webReq.ContentLength = strCommand.Length;

                    string authInfo = Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format("{0}:{1}", client.userName, client.pwd)));
                    webReq.Headers.Add("Authorization", "Basic " + authInfo);
                    webReq.Timeout = 1000;

                    dataStream = webReq.GetRequestStream();
                    byte[] byteArray = System.Text.Encoding.ASCII.GetBytes(strCommand.ToString());
                    dataStream.Write(byteArray, 0, byteArray.Length);
                    dataStream.Close();

                    response = (HttpWebResponse)webReq.GetResponse();

                    OEConsole.DebugLine(string.Format("{0} -> [{1}]  RemoteStatus Response : Status Code = {2}",
                        DateTime.Now.ToLongTimeString(), client.ipAddress.ToString(), response.StatusCode));

                    response.Close();

                    return true;
                }
                catch (Exception e)
                {
                    nTries--;
                    strError = e.Message;
                    if (dataStream != null)
                    {
                        dataStream.Close();
                        dataStream = null;
                    }
                    if (response != null)
                    {
                        response.Close();
                        response = null;
                    }
                }
            }

            OEConsole.DebugLine(string.Format("{0} -> [{1}] RemoteStatus error : {2}",
                DateTime.Now.ToLongTimeString(), client.ipAddress.ToString(), strError));
            return false;
        }

        /// <summary>
        /// Writes the driver summary to the console. After the count and after each client it waits
        /// for a key: Enter continues, and any other key ends the listing.
        /// </summary>
        public static void Print()
        {
            OEConsole.NewLine();
            OEConsole.WriteLine("TBS XML Driver ");
            OEConsole.WriteLine("=========================");

            OEConsole.NewLine();
            OEConsole.WriteLine(string.Format("Number of Clients defined : {0}", tbsClients.Count));

            if (OEConsole.ReadCharNoEcho() != '\r') return;

            foreach (TbsClient c in tbsClients)
            {
                OEConsole.NewLine();
                OEConsole.WriteLine(string.Format("Client Id         : {0}", c.clientId));
                OEConsole.WriteLine(string.Format("Client Name       : {0}", c.name));
                OEConsole.WriteLine(string.Format("IP Address        : {0}", c.ipAddress.ToString()));
                OEConsole.WriteLine(string.Format("Parent Gate       : {0}", (c.parentGate == -1) ? "Not defined" : c.parentGate.ToString()));
                OEConsole.WriteLine(string.Format("Remote Control    : Username = {0}", c.userName));
                OEConsole.WriteLine(string.Format("Remote Control    : Password = {0}", c.pwd));
                OEConsole.WriteLine(string.Format("Remote Control    : Blocking enabled = {0}", (c.enableRemoteBlocking) ? "Yes" : "No"));
                OEConsole.WriteLine(string.Format("Context Unknown   : Gate = {0}, Reader = {1}", c.contextUnknown.gate, c.contextUnknown.reader));
                OEConsole.WriteLine(string.Format("Context Coming    : Gate = {0}, Reader = {1}", c.contextComing.gate, c.contextComing.reader));
                OEConsole.WriteLine(string.Format("Context Leaving   : Gate = {0}, Reader = {1}", c.contextLeaving.gate, c.contextLeaving.reader));

                OEConsole.NewLine(); 
                OEConsole.WriteLine(string.Format("Communication     : {0}", (c.commError) ? "ERROR" : "OK"));
                OEConsole.WriteLine(string.Format("Remote Block      : {0}", (c.cmdRemoteBlocking) ? "YES" : "NO"));

                OEConsole.NewLine();
                OEConsole.WriteLine("---------------------------------------------------");
                if (OEConsole.ReadCharNoEcho() != '\r') break;
            }
        }

        /// <summary>
        /// Creates the thread only if none exists, then waits up to 50 × 100 ms = 5 s for TBSTask
        /// to set isRunning. It returns 0 once the flag is set, or -1 after the wait.
        /// </summary>
        private static int StartTbsTask()
        {
            if (tbsThread == null)
            {
                tbsThread = new Thread(TBSTask);
                stopThread = false;
                tbsThread.Start();
            }

            // wait to start
            for (int i = 0; i < 50; i++)
            {
                if (IsRunning)
                    return 0;
                Thread.Sleep(100);
            }

            return -1;
        }

        /// <summary>
        /// Requests the stop and waits up to 5 s for the thread to clear isRunning, then returns
        /// whether or not it stopped.
        /// </summary>
        private static void StopTbsTask()
        {
            stopThread = true;
            // wait to stop
            for (int i = 50; isRunning && (i > 0); i--)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Worker loop that visits one client per pass and sleeps about 100 ms between passes. For
        /// each due client it polls status, re-sends the desired block state and sends a gate event
        /// only when the client's communication state changes.
        /// </summary>
        private static void TBSTask()
        {
            int currentClient = 0;
            bool status_error;

            try
            {
                // Set before anything else so that StartTbsTask's wait loop sees the thread as
                // started.
                isRunning = true;
                // ServicePointManager settings apply to the whole process, so this certificate
                // policy also covers HTTPS requests made elsewhere in the program.
                ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

                // create watchdog
                Watchdog.Create(WD_NAME, 10000, true);
                Watchdog.Start(WD_NAME);

                while (!stopThread)
                {
                    // An exception inside a pass is swallowed. The refresh, the sleep and the
                    // index advance below are then skipped, so the same client is tried again on
                    // the next pass.
                    try
                    {
                        // Checked against the current count on each pass, so an empty list just
                        // refreshes the watchdog and sleeps.
                        if (currentClient < tbsClients.Count)
                        {
                            // A client is skipped until its due time, so each client gets a status
                            // poll about once a minute unless AddRemoteCmd brings the time
                            // forward.
                            if (tbsClients[currentClient].cmdExecTime <= DateTime.Now)
                            {
                                // check remote status
                                if (TBSRemoteStatus(tbsClients[currentClient]))
                                {
                                    status_error = false;

                                    // Short pause between the status call and the block command to
                                    // the same device.
                                    Thread.Sleep(100);
                                    // execute command
                                    TBSRemoteBlock(tbsClients[currentClient], tbsClients[currentClient].cmdRemoteBlocking);
                                }
                                else
                                {
                                    status_error = true;
                                }

                                // Set after the network calls, so the one-minute interval counts
                                // from the end of this poll.
                                tbsClients[currentClient].cmdExecTime = DateTime.Now.Add(new TimeSpan(0, 1, 0));

                                // generate Events 
                                GateConfig gate_config = FilesSQL.GateConfigSQL.Get(tbsClients[currentClient].parentGate);

                                // An event is written only when the state changes: from OK to
                                // error here, and from error to OK below. Repeated failures
                                // produce no new events.
                                if (status_error)
                                {
                                    if (!tbsClients[currentClient].commError)
                                    {
                                        // comm error active
                                        tbsClients[currentClient].commError = true;
                                        OEConsole.DebugLine(string.Format("{0} -> Device[{1}] - Communication Alarm : ACTIVE", MODULE_NAME, currentClient));

                                        // Event gate numbers are parentGate + 1, e.g. parentGate 0
                                        // gives gate byte 1. The last argument is 1 for alarm
                                        // active and 0 for cleared.
                                        if ((gate_config != null) && (gate_config.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm)))
                                            FilesSQL.EventsSQL.Add(new Event((byte)(tbsClients[currentClient].parentGate + 1),
                                                                    Event.EvtCode.TBSCommStatus, 1));
                                    }
                                }
                                else
                                {
                                    if (tbsClients[currentClient].commError)
                                    {
                                        // comm error inactive
                                        tbsClients[currentClient].commError = false;
                                        OEConsole.DebugLine(string.Format("{0} -> Device[{1}] - Communication Alarm : NOT ACTIVE", MODULE_NAME, currentClient));

                                        // This client's flag is already cleared, so the loop only
                                        // finds other clients on the same gate that are still
                                        // failing. If one is found, the cleared event is withheld
                                        // and the gate alarm stays active.
                                        for (int i = 0; i < tbsClients.Count; i++)
                                        {
                                            if ((tbsClients[i].parentGate == tbsClients[currentClient].parentGate) && (tbsClients[i].commError))
                                            {
                                                status_error = true;
                                                break;
                                            }
                                        }
                                        if ((!status_error) && (gate_config != null) && (gate_config.AlarmEnabled(GateConfig.AlmMask.CommunicationAlarm)))
                                            FilesSQL.EventsSQL.Add(new Event((byte)(tbsClients[currentClient].parentGate + 1),
                                                                    Event.EvtCode.TBSCommStatus, 0));

                                    }
                                }
                            }

                            // Wraps to the first client after the last one, giving a round-robin
                            // over the list.
                            if (++currentClient >= tbsClients.Count)
                            {
                                currentClient = 0;
                            }
                        }

                        // Refreshed on every normal pass, including when there are no clients or
                        // the current client is not yet due.
                        Watchdog.Refresh(WD_NAME);
                        Thread.Sleep(100);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                // log exception
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME,
                    string.Format("Software Exception. {0}\r\n{1}", e.Message, e.StackTrace));
            }
            finally
            {

                // stop watchdog
                Watchdog.Stop(WD_NAME);

                // Cleared in finally, so a crash of the loop also releases the thread and lets
                // StartTbsTask create a new one.
                isRunning = false;
                tbsThread = null;
            }
        }

        #endregion
    }
}
