// WebServer.cs
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using ZallaNex.Lonworks;


namespace ZallaNex
{
    /// <summary>
    /// Static wrapper around the single HTTPServer instance the application uses. Until Initialize
    /// has created that server, every public member checks webServer for null and either does
    /// nothing or reports false.
    /// </summary>
    internal static class WebServer
    {
        /// <summary>
        /// Module tag passed to every SysLog.Write call in this class, so its entries share one
        /// module name in the log table and in the download file.
        /// </summary>
        private const string MODULE_NAME = "WebServer";
        /// <summary>
        /// Assigned in Initialize and read by Shutdown, ChangePassword, IsRunning and HTTPEnabled.
        /// It stays null if Initialize throws before the constructor runs, and those members then
        /// become no-ops.
        /// </summary>
        private static HTTPServer webServer;
        /// <summary>
        /// Built once in Initialize and passed to the HTTPServer constructor. It holds the routes,
        /// the mime map, the web root and the login credentials.
        /// </summary>
        private static HTTPServerConfig webConf;
        /// <summary>
        /// Upload buffer shared across separate HTTP requests. "init_upload" replaces it, each
        /// request carrying a body appends to it, and "end_upload" writes it to the firmware file
        /// and closes it. Because it is one static field, only one upload sequence is buffered at a
        /// time, and a new "init_upload" drops whatever was collected before.
        /// </summary>
        private static MemoryStream ms;       // Memory stream for firmware upload

        #region Public methods ...

        /// <summary>
        /// Initialize and start HTTP server, set web pages (dynamic) handlers, mime types
        /// and password 
        /// </summary>
        /// <returns>0 - Success, -1 - Failed, -255 - Exception</returns>
        public static int Initialize()
        {
            // Poll counter for the startup wait after Start.
            int i;

            // Any exception while building the configuration or starting the server is logged with
            // its message and stack trace and turned into -255. Callers therefore get a status
            // code instead of an exception.
            try
            {
                // Create configuration parameters for HTTP server
                webConf = new HTTPServerConfig();
                // IPAddress.Any binds every local interface. The port is read from SysConfig once,
                // here, when the configuration is built.
                webConf.IPAddress = System.Net.IPAddress.Any;
                webConf.Port = SysConfig.HTTPPort;
                // The authentication path is "/security", paired with the admin user and password
                // from SysConfig. Every configuration, data, log, reset and upload route below
                // sits under that prefix, while "/device_info.html" and "/tbs" sit outside it.
                webConf.AuthPath = "/security";
                webConf.LoginCredentials = new HTTPServerConfig.Credentials(SysConfig.HttpAdminUser, SysConfig.HttpAdminPassword);
                webConf.ServerRoot = FileSystem.WebPath;

                // Handler for server default page
                webConf.AddDefaultFile("start.html");

                // Handler for dynamic pages
                webConf.AddHandler("/device_info.html", DynamicFilesHandler);
                // All template pages share DynamicFilesHandler, which reads the page file and
                // branches on the URI to the matching tag filler. A new template page therefore
                // needs both a route here and an Uri branch in that handler.
                webConf.AddHandler("/security/access_app.html", DynamicFilesHandler);
                webConf.AddHandler("/security/network_config.html", DynamicFilesHandler);
                webConf.AddHandler("/security/lon_config.html", DynamicFilesHandler);
                webConf.AddHandler("/security/system_config.html", DynamicFilesHandler);
                webConf.AddHandler("/security/reset.html", DynamicFilesHandler);
                webConf.AddHandler("/security/log.html", DynamicFilesHandler);
                webConf.AddHandler("/security/data.html", DynamicFilesHandler);

                // AJAX Json handlers for dynamic pages
                webConf.AddHandler("/security/access_data.jason", AccessDataHandler);
                // The ".jason" routes return JSON text built by string formatting. Its "data"
                // field carries an HTML table that has been passed through Utility.JsonNormalize.
                webConf.AddHandler("/security/log.jason", LogDataHandler);

                // Download Log file handler
                webConf.AddHandler("/security/log.download", DownloadLogHandler);

                // Firmware upload hanler 
                webConf.AddHandler("/security/fw_update", FwUpdategHandler);

                // TBS request handler
                webConf.AddAsyncHandler("/tbs", TBSDriver.TBSRequestHandler);

                // Handlers for mime types
                webConf.AddMimeType(".htm", "text/html");
                // Each extension maps to the content type used for files with that ending. ".cgi"
                // and ".asp" are typed as HTML, like ".htm" and ".html".
                webConf.AddMimeType(".html", "text/html");
                webConf.AddMimeType(".cgi", "text/html");
                webConf.AddMimeType(".asp", "text/html");
                webConf.AddMimeType(".css", "text/css");
                webConf.AddMimeType(".png", "image/png");
                webConf.AddMimeType(".jpg", "image/jpg");
                webConf.AddMimeType(".gif", "image/gif");
                webConf.AddMimeType(".bmp", "image/bmp");
                webConf.AddMimeType(".js", "application/javascript");
                webConf.AddMimeType(".appcache", "text/cache-manifest");

                // Create and start Web Server
                webServer = new HTTPServer(webConf, SysConfig.HTTPEnabled);
                // After Start, IsRunning is polled up to 50 times with 100 ms sleeps, about 5
                // seconds in total. The method returns 0 as soon as it turns true, and logs a
                // timeout and returns -1 if it never does.
                webServer.Start();
                for (i = 0; i < 50; i++)
                {
                    if (webServer.IsRunning)
                    {
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Web Server is running");
                        return 0;
                    }
                    System.Threading.Thread.Sleep(100);
                }
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Web Server is not running - TIMEOUT");
                return -1;
            }
            catch (Exception e)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Web Server initialization error. {0}\r\n{1}", e.Message, e.StackTrace));
                return -255;
            }
        }

        /// <summary>
        /// Shutdown HTTP server
        /// </summary>
        public static void Shutdown()
        {
            int i;

            if (webServer != null)
            {
                // Stop the Web Server
                webServer.Stop();
                // Waits at most 50 × 100 ms for IsRunning to drop, then returns whether or not the
                // server has stopped, reporting nothing. webServer is not cleared, so IsRunning
                // and HTTPEnabled keep querying the stopped instance.
                for (i = 50; webServer.IsRunning && i > 0; i--) System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Change Web Server user "admin" password and updated the Web Server configuration
        /// </summary>
        /// <param name="pwd">New password</param>
        public static void ChangePassword(string pwd)
        {
            // Acts only on the live server object. Before Initialize has created it, the new
            // password is silently ignored.
            if (webServer != null) webServer.ChangeAuthPassword(pwd);
        }

        /// <summary>
        /// Check if the Web Server is running.
        /// </summary>
        public static bool IsRunning
        {
            // False before Initialize has run and false once the server reports it is no longer
            // running.
            get { return webServer != null && webServer.IsRunning; }
        }

        /// <summary>
        /// Check if the Web Server HTTP access is enabled
        /// </summary>
        public static bool HTTPEnabled
        {
            get { return webServer != null && webServer.HTTPEnabled; }
            // A value set before Initialize is discarded, and the getter keeps returning false
            // until the server exists.
            set { if (webServer != null) webServer.HTTPEnabled = value; }
        }

        #endregion

        #region Private methods ...

        /// <summary>
        /// Handle any dynamic file download requests
        /// </summary>
        /// <param name="webRequest">The HTTP web request data</param>
        /// <param name="outputStream">The file content to be sent as a response</param>
        private static void DynamicFilesHandler(WebRequest webRequest, out Stream outputStream)
        {
            // Set only for a reset request. The reboot call comes after the response bytes have
            // been written to outputStream, so the reply content already exists when the reboot is
            // requested.
            bool request_reset = false;

            outputStream = new MemoryStream();

            // To generate new content replace any key word in the static html page and sent the content 
            // to be sent to web client thru output stream

            // Open file
            System.IO.FileStream f = new System.IO.FileStream(webRequest.FullFileName, FileMode.Open, FileAccess.Read);
            // The whole template is read into memory as text. FileMode.Open means a missing
            // template file throws out of the handler instead of producing an empty page.
            StreamReader sr = new StreamReader(f);
            string response = sr.ReadToEnd();
            sr.Close();
            f.Close();

            // Replace tags with information from device
            if (webRequest.Uri == "/device_info.html")
            {
                // Each page filler receives the template by ref and replaces its "<%tag%>"
                // markers. Any marker a filler does not replace is sent to the browser verbatim.
                DeviceInfoHandler(webRequest, ref response);
            }
            else if (webRequest.Uri == "/security/system_config.html")
            {
                SystemConfigHandler(webRequest, ref response);
            }
            else if (webRequest.Uri == "/security/network_config.html")
            {
                NetworkConfigHandler(webRequest, ref response);
            }
            else if (webRequest.Uri == "/security/lon_config.html")
            {
                LONConfigHandler(webRequest, ref response);
            }
            else if (webRequest.Uri == "/security/access_app.html")
            {
                AccessAppHandler(webRequest, ref response);
            }
            else if (webRequest.Uri == "/security/data.html")
            {
                // The data_type query value is HTML-encoded before insertion, so characters such
                // as '<' or '"' arrive as entities. If the value is missing, HtmlEncode returns
                // null, and String.Replace with a null replacement simply removes the tag.
                response = response.Replace("<%data_type%>", HtmlEncode(webRequest.Query["data_type"]));
            }
            else if (webRequest.Uri == "/security/reset.html")
            {
                // Check for HTTP test requirement
                if (webRequest.Query["cmd_type"] == "reset")
                {
                    // Only cmd_type=reset triggers the reboot. Any other value, or none, just
                    // serves the page.
                    request_reset = true;
                }
            }

            // Send the computed content on request
            byte[] b = Encoding.ASCII.GetBytes(response);
            // Encoding.ASCII turns every non-ASCII character in the page into '?', so template
            // text and inserted values only survive intact within ASCII. Symbols are written as
            // HTML numeric references, as with the temperature unit, and those pass through
            // unchanged.
            outputStream.Write(b, 0, b.Length);

            // Reset
            if (request_reset) SysBoot.Reboot(SysBoot.RebootRequest.Web);
        }

        /// <summary>
        /// Update device info page
        /// </summary>
        private static void DeviceInfoHandler(WebRequest webRequest, ref string response)
        {
            string tmp;

            if (Program.AppStatus.InitError)
            {
                // When the application status reports an initialization error, the init_sts tag
                // shows a pointer to the system log. Otherwise the tag is replaced with an empty
                // string so it leaves no text.
                response = response.Replace("<%init_sts%>", "Initalization Error -> See System Log.");
            }
            else
            {
                response = response.Replace("<%init_sts%>", "");
            }
            response = response.Replace("<%hardware%>", SysConfig.Hardware);
            response = response.Replace("<%serial%>", SysConfig.SerialNumberAsString());
            response = response.Replace("<%firmware%>", SysConfig.FirmwareName);
            response = response.Replace("<%fw_version%>", SysConfig.FirmwareVersion);
            response = response.Replace("<%bsp_version%>", SysConfig.BspVersion);
            response = response.Replace("<%boot_version%>", SysConfig.EbootVersion);
            // The voltage is shown with one decimal place and the decimal separator of the current
            // culture; for example 12.34 becomes "12.3 V".
            response = response.Replace("<%supply_voltage%>", string.Format("{0:0.0} V", HW.GetSupplyVoltage()));
            response = response.Replace("<%internal_temp%>", string.Format("{0} &#8451", HW.GetSoCTemperature()));
            
            {
                // The extra braces only scope this block. The gateway client line shows the
                // endpoint and connection time while a client is connected, and a fixed "not
                // connected" text otherwise.
                if (GTWComm.Client.Connected)
                {
                    tmp = string.Format("Client [{0}] connected on {1:dd.MM.yyyy  HH:mm:ss}", GTWComm.Client.Endpoint, GTWComm.Client.ConnectionTime);
                }
                else
                {
                    tmp = "Client not connected";
                }
                response = response.Replace("<%conn_omnigtw%>", tmp);
            }

            // Each service status tag maps that service's IsRunning to "RUNNING" or "STOPPED".
            // sts_http reports this class's own server through WebServer.IsRunning.
            response = response.Replace("<%sts_watchdog%>", Watchdog.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%periodic_task%>", PeriodicTask.IsRunning ? "RUNNING" : "STOPPED");
            // Shows PeriodicTask.Count followed by the text of PeriodicTask.Names inside square
            // brackets.
            response = response.Replace("<%periodic_task_info%>", string.Format("{0} Task(s) scheduled  [ {1} ]", PeriodicTask.Count, PeriodicTask.Names));
            response = response.Replace("<%sts_fmw_update%>", FwUpdate.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_omnigtw%>", GTWComm.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_http%>", WebServer.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_access_task%>", AccessControlTask.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_lon_task%>", LonApplTask.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_lon_driver%>", ZallaNex.Lonworks.LON.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_lon_ftp%>", ZallaNex.Lonworks.LWFTP.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_tbs_driver%>", TBSDriver.IsRunning ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_com1_driver%>", UARTDrivers.IsRunning(HW.UartPort.COM1) ? "RUNNING" : "STOPPED");
            response = response.Replace("<%sts_com2_driver%>", UARTDrivers.IsRunning(HW.UartPort.COM2) ? "RUNNING" : "STOPPED");
            response = response.Replace("<%tbs_driver_info%>", TBSDriver.GetDriverInfo());
            response = response.Replace("<%com1_driver_name%>", UARTDrivers.GetDriverInfo(HW.UartPort.COM1));
            response = response.Replace("<%com2_driver_name%>", UARTDrivers.GetDriverInfo(HW.UartPort.COM2));
            // VNC state is decided by whether ProcessCE finds a process for the configured VNC
            // path. The same check drives the start/stop toggle on the system page.
            response = response.Replace("<%sts_vnc_server%>", ProcessCE.IsRunning(SysConfig.VNCPath) ? "RUNNING" : "STOPPED");
            // Boot time from the application status, in day.month.year hour:minute:second form.
            response = response.Replace("<%run_since%>", string.Format("{0:dd.MM.yyyy HH:mm:ss}", Program.AppStatus.BootTime));
        }

        /// <summary>
        /// Update system configuration page
        /// </summary>
        private static void SystemConfigHandler(WebRequest webRequest, ref string response)
        {
            // Stays empty unless a command fails or needs a reboot note. It replaces <%result%> at
            // the end on every path, so the page shows the outcome of the command just submitted.
            string resultMsg = "";
            string[] dat;
            string[] tim;
            ProcessStartInfo proc;

            // Check for HTTP test requirement
            if (webRequest.Query["cmd_type"] == "save_date_time")
            {
                // new_date is split on '-' into year, month and day, and new_time on ':' into
                // hour, minute and second. A missing part, a non-numeric field or an impossible
                // date throws and is reported as "Error saving date/time". Because SetDST comes
                // after SetSystemTime inside the same try, a bad date also leaves DST untouched.
                try
                {
                    // Get and save date and time parameters
                    dat = webRequest.Query["new_date"].Split('-');
                    tim = webRequest.Query["new_time"].Split(':');
                    SysConfig.SetSystemTime(new DateTime(Convert.ToInt32(dat[0]), Convert.ToInt32(dat[1]), Convert.ToInt32(dat[2]), Convert.ToInt32(tim[0]), Convert.ToInt32(tim[1]), Convert.ToInt32(tim[2])));
                    // Convert.ToBoolean accepts only "True" or "False", in any letter case, and
                    // throws into the catch for other text. A missing new_dst converts to false.
                    SysConfig.SetDST(Convert.ToBoolean(webRequest.Query["new_dst"]));
                }
                catch
                {
                    resultMsg = "Error saving date/time";
                }
            }
            else if (webRequest.Query["cmd_type"] == "save_http_password")
            {
                // Get and save the new HTTP password
                if (!SysConfig.SetHTTPPassword(webRequest.Query["new_pwd"])) resultMsg = "Error saving HTTP Password";
            }
            else if (webRequest.Query["cmd_type"] == "save_ftp_password")
            {
                // Get and save the new FTP password
                if (!SysConfig.SetFTPPassword(webRequest.Query["new_pwd"])) resultMsg = "Error saving FTP Password";
            }
            else if (webRequest.Query["cmd_type"] == "save_log_days")
            {
                // Get and save the new LOG days parameter
                if (!SysConfig.SetLogMaxDays(Convert.ToInt32(webRequest.Query["new_log_days"]))) resultMsg = "Error saving Log Days parameter";
            }
            else if (webRequest.Query["cmd_type"] == "save_event_days")
            {
                // Get and save the new ACCESS EVENTS days parameter
                if (!SysConfig.SetAccessEventMaxDays(Convert.ToInt32(webRequest.Query["new_event_days"]))) resultMsg = "Error saving Access Events Days parameter";
            }
            else if (webRequest.Query["cmd_type"] == "restore_defaults")
            {
                // Restore factory default configuration
                if (SysConfig.RestoreFactoryDefaults())
                {
                    // Success here only reports that a reboot is needed; the page values below are
                    // read from SysConfig as it stands after the restore call.
                    resultMsg = "You need to reboot the device to activate default configuration";
                }
                else
                {
                    resultMsg = "Error restoring default configuration";
                }
            }
            else if (webRequest.Query["cmd_type"] == "cmd_vnc")
            {
                // Start/Stop VNC Server
                if (ProcessCE.IsRunning(SysConfig.VNCPath))
                {
                    // The VNC toggle kills a running process found for the configured path,
                    // otherwise it starts a new process from that path. The same command therefore
                    // alternates between start and stop.
                    ProcessCE.FindAndKill(SysConfig.VNCPath);
                }
                else
                {
                    proc = new ProcessStartInfo();
                    proc.FileName = SysConfig.VNCPath;
                    Process.Start(proc);
                }
                // The VNC status and button text further down query the process again after this
                // 100 ms pause.
                System.Threading.Thread.Sleep(100);
            }

            // Replace tags in file
            response = response.Replace("<%date%>", DateTime.Now.ToString("yyyy-MM-dd"));
            response = response.Replace("<%time%>", DateTime.Now.ToString("HH:mm:ss"));
            // Checkbox state is written as a "checked" attribute, or as nothing when DST is off.
            response = response.Replace("<%dst%>", SysConfig.DSTEnabled ? "checked=\"checked\"" : "");
            response = response.Replace("<%log_days%>", SysConfig.LogMaxDays.ToString());
            response = response.Replace("<%event_days%>", SysConfig.AccessEventMaxDays.ToString());
            // Status and button text are set together: a running server shows "Stop" and a stopped
            // one shows "Start", matching the cmd_vnc toggle.
            if (ProcessCE.IsRunning(SysConfig.VNCPath))
            {
                response = response.Replace("<%vnc_sts%>", "RUNNING");
                response = response.Replace("<%vnc_btn%>", "Stop");
            }
            else
            {
                response = response.Replace("<%vnc_sts%>", "STOPPED");
                response = response.Replace("<%vnc_btn%>", "Start");
            }
            response = response.Replace("<%result%>", resultMsg);
        }

        /// <summary>
        /// Update network configuration page
        /// </summary>
        private static void NetworkConfigHandler(WebRequest webRequest, ref string response)
        {
            // resultMsg and authResult fill separate tags, so a key error and a configuration
            // message appear in different places on the form.
            string resultMsg = "";
            string authResult = "";
            // Set to 1 by any setter that returns false. Every later setter in the same command
            // still runs, so one failure does not skip the others.
            int err = 0;

            // Check if it's an save authentication command
            if (webRequest.Query["cmd_type"] == "save_auth")
            {
                // If authentication is enabled we must check the key
                if (GTWAuthentication.Enabled && string.Compare(SysConfig.AuthKeyAsString, webRequest.Query["auth_key"].TrimEnd(' ')) != 0)
                {
                    // With gateway authentication enabled, the supplied current key, with trailing
                    // spaces trimmed, must match the stored key exactly (string.Compare is
                    // case-sensitive) before the new key is saved. With authentication disabled,
                    // the new key is saved without any check. A mismatch sets only auth_result,
                    // not result.
                    authResult = "Wrong Key";
                }

                // If the key was correct save the new one to SysConfig
                else if (!SysConfig.SetAuthKey(webRequest.Query["new_auth_key"]))
                {
                    resultMsg = "Unable to save authentication key";
                }
            }
            else
            {
                // The try covers the address, HTTP and gateway commands. In those commands
                // Convert.ToInt32 throws on non-numeric or out-of-range input, and such failures
                // show the "unexpected error" message instead of leaving the handler.
                try
                {
                    // Check if it's an save address command
                    if (webRequest.Query["cmd_type"] == "save_address")
                    {
                        // Save new configuration
                        if (webRequest.Query["dhcp_enabled"] == "1")
                        {
                            // With DHCP on, the static fields are not touched at all. With DHCP
                            // off, DHCP is disabled and the IP address, subnet mask and default
                            // gateway are each saved.
                            if (!SysConfig.SetDhcp(true)) err = 1;
                        }
                        else
                        {
                            if (!SysConfig.SetDhcp(false)) err = 1;
                            if (!SysConfig.SetIpAddress(webRequest.Query["ip_addr"])) err = 1;
                            if (!SysConfig.SetSubnetMask(webRequest.Query["subnet_mask"])) err = 1;
                            if (!SysConfig.SetDefGateway(webRequest.Query["def_gateway"])) err = 1;
                        }
                    }

                    // Check if it's an save HTTP parameters command
                    else if (webRequest.Query["cmd_type"] == "save_http")
                    {
                        // Save new configuration
                        if (!SysConfig.SetHTTPEnabled(Convert.ToInt32(webRequest.Query["http_enabled"]) == 0 ? false : true)) err = 1;
                        // An http_enabled value of 0 disables HTTP and any other integer enables
                        // it. A missing value converts to 0, so it disables HTTP.
                        if (!SysConfig.SetHTTPPort(Convert.ToInt32(webRequest.Query["http_port"]))) err = 1;
                    }

                    // Check if it's an save OmniGTW parameters command
                    else if (webRequest.Query["cmd_type"] == "save_gtw")
                    {
                        // Save new configuration
                        if (!SysConfig.SetOmniGTWPort(Convert.ToInt32(webRequest.Query["gtw_port"]))) err = 1;
                        // The form gives the gateway timeout in seconds, and SysConfig receives
                        // milliseconds; "30" is stored as 30000. The display below divides by 1000
                        // with integer division, so a stored 1500 would show as 1.
                        if (!SysConfig.SetOmniGTWTimeout(Convert.ToInt32(webRequest.Query["gtw_timeout"]) * 1000)) err = 1;
                    }

                    // Report the result and whether a reboot is needed
                    if (err == 0)
                    {
                        // The reboot notice appears only when no setter failed and SysConfig
                        // reports a changed network configuration. This check also runs when no
                        // command was sent, so simply reopening the page keeps showing the notice
                        // for as long as that flag stays set.
                        if (SysConfig.NetworkConfigHasChanged)
                        {
                            resultMsg = "Configuration has changed! You need to reboot the device";
                        }
                    }
                    else
                    {
                        resultMsg = "Error saving the new configuration";
                    }
                }
                catch
                {
                    resultMsg = "An unexpected error occured while saving the new configuration";
                }
            }

            // Update DATA for each field on the form
            response = response.Replace("<%dhcpEnabled%>", SysConfig.DhcpEnabled ? "checked=\"checked\"" : "");
            // All fields are refilled from SysConfig after any save, so the form shows the stored
            // values rather than the submitted ones.
            response = response.Replace("<%ipAddr%>", SysConfig.IpAddress);
            response = response.Replace("<%ipMask%>", SysConfig.SubnetMask);
            response = response.Replace("<%ipDefGtw%>", SysConfig.DefGateway);
            response = response.Replace("<%httpEnabled%>", SysConfig.HTTPEnabled ? "checked=\"checked\"" : "");
            response = response.Replace("<%httpPort%>", SysConfig.HTTPPort.ToString());
            response = response.Replace("<%gtwIpPort%>", SysConfig.OmniGTWPort.ToString());
            response = response.Replace("<%gtwTimeout%>", string.Format("{0}", SysConfig.OmniGTWTimeout / 1000));
            // Both key fields are always blanked, so no key value is written into the page.
            response = response.Replace("<%authKey%>", "");
            response = response.Replace("<%newAuthKey%>", "");
            // Authentication state is read after a possible key save, so it reflects
            // GTWAuthentication as it is now.
            response = response.Replace("<%auth_state%>", string.Format("Authentication is {0}", GTWAuthentication.Enabled ? "ENABLED" : "DISABLED"));
            response = response.Replace("<%auth_result%>", authResult);
            response = response.Replace("<%result%>", resultMsg);
        }

        /// <summary>
        /// Update  LON configuration page
        /// </summary>
        private static void LONConfigHandler(WebRequest webRequest, ref string response)
        {
            // Check for "send service pin" command
            if (webRequest.Query["cmd_type"] == "send_service_pin")
            {
                // The service pin is sent before the fields are read, and the page is returned
                // immediately after the call.
                ZallaNex.Lonworks.LON.SendServicePin();
            }

            // Update DATA for each field on the form
            response = response.Replace("<%transceiver%>", "FTT-10");
            response = response.Replace("<%version%>", string.Format("{0}", ZallaNex.Lonworks.LON.Version));
            response = response.Replace("<%program_id%>", ZallaNex.Lonworks.LON.ProgramID);
            response = response.Replace("<%neuron_id%>", ZallaNex.Lonworks.LON.NeuronID);
            response = response.Replace("<%lon_state%>", ZallaNex.Lonworks.LON.InterfaceState.ToString());
            // Subnet and node IDs are rendered with their default ToString form.
            response = response.Replace("<%subnet_id%>", ZallaNex.Lonworks.LON.SubnetID.ToString());
            response = response.Replace("<%node_id%>", ZallaNex.Lonworks.LON.NodeID.ToString());
            response = response.Replace("<%domain%>", ZallaNex.Lonworks.LON.DomainID);
            response = response.Replace("<%authentication%>", ZallaNex.Lonworks.LON.Authkey);
        }

        /// <summary>
        /// Update ACCESS APPLICATION configuration page
        /// </summary>
        private static void AccessAppHandler(WebRequest webRequest, ref string response)
        {
            Event e;
            long cnt;

            // Check for CLEAR commands
            switch (webRequest.Query["cmd_type"])
            {
                // Each clear command calls Initialize(true) on the matching SQL store, and
                // "clear_all" does all six in the order listed. A missing or unknown cmd_type
                // matches no case, so nothing is changed.
                case "clear_gate":
                    FilesSQL.GateConfigSQL.Initialize(true);
                    break;

                case "clear_badge":
                    FilesSQL.BadgesSQL.Initialize(true);
                    break;

                case "clear_timetable":
                    FilesSQL.TimeTablesSQL.Initialize(true);
                    break;

                case "clear_exception":
                    FilesSQL.ExceptionsSQL.Initialize(true);
                    break;

                case "clear_festivity":
                    FilesSQL.FestivitiesSQL.Initialize(true);
                    break;

                case "clear_event":
                    FilesSQL.EventsSQL.Initialize(true);
                    break;

                case "clear_all":
                    FilesSQL.GateConfigSQL.Initialize(true);
                    FilesSQL.BadgesSQL.Initialize(true);
                    FilesSQL.TimeTablesSQL.Initialize(true);
                    FilesSQL.ExceptionsSQL.Initialize(true);
                    FilesSQL.FestivitiesSQL.Initialize(true);
                    FilesSQL.EventsSQL.Initialize(true);
                    break;


            }

            // Replace tags with new data
            response = response.Replace("<%gate_cnt%>", FilesSQL.GateConfigSQL.GeteUsedCount().ToString());
            response = response.Replace("<%badge_cnt%>", FilesSQL.BadgesSQL.Count.ToString());
            response = response.Replace("<%timetable_cnt%>", FilesSQL.TimeTablesSQL.Count.ToString());
            response = response.Replace("<%exception_cnt%>", FilesSQL.ExceptionsSQL.Count.ToString());
            response = response.Replace("<%festivity_cnt%>", FilesSQL.FestivitiesSQL.Count.ToString());
            response = response.Replace("<%event_cnt%>", FilesSQL.EventsSQL.Count.ToString());
            response = response.Replace("<%event_cnt_not_notified%>", FilesSQL.EventsSQL.CountNotNotified.ToString());
            // Only the returned event's time is used, and the cnt out value is discarded. A null
            // result, for example from an empty event store, shows "---"; the newest-event lookup
            // below follows the same pattern.
            e = FilesSQL.EventsSQL.GetOldestEvent(out cnt, false);
            if (e == null)
            {
                response = response.Replace("<%first_event%>", "---");
            }
            else
            {
                response = response.Replace("<%first_event%>", string.Format("{0:dd.MM.yyyy  HH:mm:ss}", e.Time));
            }
            e = FilesSQL.EventsSQL.GetNewestEvent(out cnt, false);
            if (e == null)
            {
                response = response.Replace("<%last_event%>", "---");
            }
            else
            {
                response = response.Replace("<%last_event%>", string.Format("{0:dd.MM.yyyy  HH:mm:ss}", e.Time));
            }
        }

        /// <summary>
        /// Update LOG Data 
        /// </summary>
        private static void LogDataHandler(WebRequest webRequest, out Stream outputStream)
        {
            string json = "";
            int page = 1;
            int pages = 1;
            int from = 0;
            // The log view is paged at a fixed 100 entries per page.
            int pgSize = 100;
            StringBuilder outStr = new StringBuilder();
            string sz;
            byte[] b;

            // Check for CLEAR commands
            if (webRequest.Query["cmd_type"] == "clear")
            {
                // The clear runs before the page count is computed. A clear request therefore
                // returns the page and page count of the log as it is after clearing.
                SysLog.Clear();
            }

            // Get the requested page
            page = Convert.ToInt32(webRequest.Query["page"]);
            // Convert.ToInt32 turns a missing page value into 0, which is then raised to page 1. A
            // non-numeric value throws FormatException out of this handler, because nothing here
            // catches it.
            if (page <= 0) page = 1;

            // Compute the number of pages 
            pages = (SysLog.LogCount / pgSize);
            // This is ceiling division: 250 entries gives 2 full pages plus 1 for the remaining
            // 50, so 3 pages, and 0 entries gives 0 pages. The requested page is not clamped to
            // that count; page 2 starts at entry 100, and page 5 of 3 asks GetLogs for entries
            // from 400.
            if ((SysLog.LogCount % pgSize) != 0) pages++;

            // Get the starting log entry
            from = pgSize * (page - 1);

            // Build the file content to be sent
            outStr.Append("<table class=\"w3-table-all w3-bordered w3-margin-top w3-striped\">");
            // The table header is built first, so even an empty page returns a table with a header
            // row.
            outStr.Append("<tr class=\"w3-black\">");
            outStr.Append("<th style=\"width:20%\">Date/Time</th>");
            outStr.Append("<th style=\"width:10%\">Type</th>");
            outStr.Append("<th style=\"width:15%\">Module</th>");
            outStr.Append("<th>Message</th>");
            outStr.Append("</tr>");

            // Get log entries
            List<SysLog.LogEntry> logs = SysLog.GetLogs(from, pgSize);

            foreach (SysLog.LogEntry l in logs)
            {
                // Entries of type Null are rendered as blank rows, so the page still shows a row
                // in their place.
                if (l.type == SysLog.LogType.Null)
                {
                    outStr.Append("<tr><td></td><td></td><td></td><td></td></tr>");
                }
                else
                {
                    switch (l.type)
                    {
                        // Info rows get no class, Warning rows are pale yellow, and every other
                        // type falls to the default and is pale red.
                        case SysLog.LogType.Info: sz = ""; break;
                        case SysLog.LogType.Warning: sz = "class=\"w3-pale-yellow\""; break;
                        default: sz = "class=\"w3-pale-red\""; break;
                    }

                    // Argument 4, the class attribute, goes on the tr element, although it comes
                    // last in the argument list. The time is shown to milliseconds.
                    outStr.Append(string.Format("<tr {4}><td>{0:dd.MM.yyyy  HH:mm:ss.fff}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", l.date_time, l.type.ToString(), l.module, l.msg, sz));
                }
            }

            outStr.Append("</table>");

            // Construct jason data
            json = string.Format("\"page\":{0}, \"num_pages\":{1}, \"data\":\"{2}\"", page, pages, Utility.JsonNormalize(outStr.ToString()));
            // The braces are added separately because literal braces inside a string.Format
            // pattern would have to be written as {{ and }}. The table HTML goes through
            // Utility.JsonNormalize so it can sit inside the quoted "data" value.
            json = "{" + json + "}";

            // And send it back
            outputStream = new MemoryStream();
            // As with the pages, ASCII encoding replaces any non-ASCII character in log messages
            // with '?'.
            b = Encoding.ASCII.GetBytes(json);
            outputStream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Send LOG data for download
        /// </summary>
        private static void DownloadLogHandler(WebRequest webRequest, out Stream outputStream)
        {
            // Builds a plain-text copy of the entire log, with no paging: GetLogs is asked for
            // LogCount entries starting at 0.
            StringBuilder outStr = new StringBuilder();
            List<SysLog.LogEntry> logs;
            byte[] b;

            // A "{0,-30}" placeholder left-aligns its value in a 30-character column. A longer
            // value is not truncated and pushes the following columns to the right.
            outStr.Append(string.Format("{0,-30}{1,-10}{2,-20}{3}\r\n", "Date/Time", "Type", "Module", "Message"));
            outStr.Append("\r\n");

            // Get log entries
            logs = SysLog.GetLogs(0, SysLog.LogCount);

            // Add log entries
            foreach (SysLog.LogEntry l in logs)
            {
                // Entries of type Null become empty lines, mirroring the blank rows in the HTML
                // view.
                if (l.type == SysLog.LogType.Null)
                {
                    outStr.Append("\r\n");
                }
                else
                {
                    // Alignment and date format are combined in one placeholder, so the timestamp
                    // with milliseconds is padded to 30 characters.
                    outStr.Append(string.Format("{0,-30:dd.MM.yyyy  HH:mm:ss.fff}{1,-10}{2,-20}{3}\r\n", l.date_time, l.type.ToString(), l.module, l.msg));
                }
            }

            // Send it back
            outputStream = new MemoryStream();
            b = Encoding.ASCII.GetBytes(outStr.ToString());
            outputStream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Update Access Application data json
        /// </summary>
        private static void AccessDataHandler(WebRequest webRequest, out Stream outputStream)
        {
            // data_type selects one of six tables. An unknown or missing type builds no table,
            // leaves the title empty and keeps page and pages at 1.
            string json = "";
            string title = "";
            string data_type;
            int page = 1;
            int pages = 1;
            int from;
            int pgSize;
            StringBuilder outStr = new StringBuilder();
            byte[] b;

            // Get the type of data
            data_type = webRequest.Query["data_type"];
            if (data_type == "gate")
            {
                // The gate view is not paged. Page and pages are reported as 0, and the loop walks
                // every index below GateConfig.MAX_GATES.
                page = 0;
                pages = 0;
                title = string.Format("Access Application - Gate Config - {0} gate(s) in use", FilesSQL.GateConfigSQL.GeteUsedCount());
                // Get all gate config
                outStr.Append("<table class=\"w3-table-all w3-bordered w3-margin-top w3-striped\">");
                outStr.Append("<tr class=\"w3-black\">");
                outStr.Append("<th style=\"width:250px\">Parameter</th>");
                outStr.Append("<th>Value</th>");
                outStr.Append("</tr>");
                outStr.Append("<tr><td></td><td></td></tr>");

                for (int i = 0; i < GateConfig.MAX_GATES; i++)
                {
                    // Indices where Get returns null produce no rows at all, not even a spacer.
                    GateConfig c = FilesSQL.GateConfigSQL.Get(i);
                    if (c != null)
                    {
                        // An unused gate gets a single pale-red row. A configured gate gets a
                        // pale-green header row followed by one row per parameter.
                        if (c.Function == GateConfig.GateFuntion.NotUsed)
                        {
                            outStr.Append(string.Format("<tr class=\"w3-pale-red\"><td><b>Gate [{0}]</b></td><td>Gate not configured</td></tr>", i));
                        }
                        else
                        {
                            outStr.Append(string.Format("<tr class=\"w3-pale-green\"><td><b>Gate [{0}]</b></td><td></td></tr>", i));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Function", c.Function));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "ID Mode [0]", c.ID_Mode[0]));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "ID Mode [1]", c.ID_Mode[1]));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Access level [0]", c.AccessLevel[0]));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Access level [1]", c.AccessLevel[1]));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Unlock Time (sec)", c.UnlockTime));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Max Open Time (sec)", c.MaxOpenTime));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Max Transaction Time (sec)", c.MaxTransactionTime));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "PreAlarm Time (sec)", c.PreAlarmTime));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Silent Alarm ", c.SilentAlarm));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Local APB ", c.LocalAPB));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Local APB Time (sec)", c.LocalAPBTime));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Max Pin Error", c.MaxPinError));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Pin Error Lock Time (sec)", c.PinErrorLockTime));
                            // The alarm and event masks are joined with "<br>", so each entry sits
                            // on its own line inside one table cell.
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Alarm Mask", c.AlarmMaskAsString("<br>")));
                            outStr.Append(string.Format("<tr><td>{0}</td><td>{1}</td></tr>", "Event Mask", c.EventMaskAsString("<br>")));

                        }
                        // Spacer rows are added only after gate indices 0 to 6, and only for gates
                        // that returned a configuration.
                        if (i < 7) outStr.Append("<tr><td></td><td></td></tr>");
                    }
                }
                outStr.Append("</table>");
            }

            else if (data_type == "badge")
            {
                // Page sizes differ by type: badges and events use 100, timetables and exceptions
                // 10, and festivities 50.
                pgSize = 100;
                page = Convert.ToInt32(webRequest.Query["page"]);
                if (page <= 0) page = 1;
                // The same ceiling division as the log view: 101 badges gives 1 + 1 = 2 pages, and
                // page 2 starts at record 100.
                pages = (FilesSQL.BadgesSQL.Count / pgSize);
                if ((FilesSQL.BadgesSQL.Count % pgSize) != 0) pages++;
                title = string.Format("Access Application - Badge List ( {0} records )", FilesSQL.BadgesSQL.Count);

                // Build the file content to be sent
                from = pgSize * (page - 1);
                outStr.Append("<table class=\"w3-table-all w3-bordered w3-margin-top w3-striped\">");
                outStr.Append("<tr class=\"w3-black\">");
                outStr.Append("<th style=\"width:15%\" >Badge Nr</th>");
                outStr.Append("<th style=\"width:15%\">Pin Nr</th>");
                outStr.Append("<th style=\"width:10%\">Reader Mask</th>");
                outStr.Append("<th style=\"width:10%\">Access Level</th>");
                outStr.Append("<th style=\"width:10%\">Options</th>");
                outStr.Append("<th style=\"width:20%\">Valid From</th>");
                outStr.Append("<th>Valid To</th>");
                outStr.Append("</tr>");

                // GetBadges is asked for pgSize records starting at from. Each badge becomes one
                // row with its validity dates to the second.
                List<Badge> logs = FilesSQL.BadgesSQL.GetBadges(from, pgSize);
                foreach (Badge l in logs)
                {
                    outStr.Append(string.Format("<tr class=\"w3-hover-blue\"><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5:dd.MM.yyyy  HH:mm:ss}</td><td>{6:dd.MM.yyyy  HH:mm:ss}</td></tr>", l.BadgeNr, l.PinNr, l.ReaderMask, l.AccessLevel, l.Options, l.ValidFrom, l.ValidTo));
                }
                outStr.Append("</table>");
            }
            else if (data_type == "timetable")
            {
                pgSize = 10;
                page = Convert.ToInt32(webRequest.Query["page"]);
                if (page <= 0) page = 1;
                pages = (FilesSQL.TimeTablesSQL.Count / pgSize);
                if ((FilesSQL.TimeTablesSQL.Count % pgSize) != 0) pages++;
                title = string.Format("Access Application - Timetable List ( {0} records )", FilesSQL.TimeTablesSQL.Count);

                // Build the file content to be sent
                from = pgSize * (page - 1);
                outStr.Append("<table class=\"w3-table-all w3-bordered w3-margin-top w3-striped\">");
                outStr.Append("<tr class=\"w3-black\">");
                outStr.Append("<th style=\"width:15%\">ID - [Interval]</th>");
                outStr.Append("<th style=\"width:10%\">From</th>");
                outStr.Append("<th style=\"width:10%\">To</th>");
                outStr.Append("<th>DayMask</th>");
                outStr.Append("</tr>");

                List<TimeTable> logs = FilesSQL.TimeTablesSQL.GetTimeTables(from, pgSize);
                foreach (TimeTable l in logs)
                {
                    // Each timetable yields NUM_TT_INTERVAL rows labelled "ID - [i]", followed by
                    // a blank spacer row. A page of 10 timetables therefore holds 10 ×
                    // NUM_TT_INTERVAL rows plus 10 spacers.
                    for (int i = 0; i < TimeTable.NUM_TT_INTERVAL; i++)
                    {
                        outStr.Append(string.Format("<tr class=\"w3-hover-blue\"><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", string.Format("{0} - [{1}]", l.ID, i), l.From[i].ToString(), l.To[i].ToString(), l.DayMaskAsString(i)));
                    }
                    outStr.Append("<tr><td></td><td></td><td></td><td></td></tr>");
                }
                outStr.Append("</table>");
            }
            else if (data_type == "exception")
            {
                pgSize = 10;
                page = Convert.ToInt32(webRequest.Query["page"]);
                if (page <= 0) page = 1;
                pages = (FilesSQL.ExceptionsSQL.Count / pgSize);
                if ((FilesSQL.ExceptionsSQL.Count % pgSize) != 0) pages++;
                title = string.Format("Access Application - Exception List ( {0} records )", FilesSQL.ExceptionsSQL.Count);

                // Build the file content to be sent
                from = pgSize * (page - 1);
                outStr.Append("<table class=\"w3-table-all w3-bordered w3-margin-top w3-striped\">");
                outStr.Append("<tr class=\"w3-black\">");
                outStr.Append("<th style=\"width:15%\">ID - [Interval]</th>");
                outStr.Append("<th style=\"width:20%\">From</th>");
                outStr.Append("<th style=\"width:20%\">To</th>");
                outStr.Append("<th>Function enabled</th>");
                outStr.Append("</tr>");

                List<ACException> logs = FilesSQL.ExceptionsSQL.GetExceptions(from, pgSize);
                foreach (ACException l in logs)
                {
                    // Exceptions are laid out like timetables, one row per interval. Each
                    // interval's Enabled flag is shown as a disabled checkbox that the user cannot
                    // change.
                    for (int i = 0; i < ACException.NUM_EX_INTERVAL; i++)
                    {
                        outStr.Append(string.Format("<tr class=\"w3-hover-blue\"><td>{0}</td><td>{1:dd.MM.yyyy  HH:mm:ss}</td><td>{2:dd.MM.yyyy  HH:mm:ss}</td><td><input type=\"checkbox\" {3} disabled></td></tr>", string.Format("{0} - [{1}]", l.ID, i), l.From[i], l.To[i], l.Enabled[i] ? "checked=\"checked\"" : ""));
                    }
                    outStr.Append("<tr><td></td><td></td><td></td><td></td></tr>");
                }
                outStr.Append("</table>");
            }
            else if (data_type == "festivity")
            {
                pgSize = 50;
                page = Convert.ToInt32(webRequest.Query["page"]);
                if (page <= 0) page = 1;
                pages = (FilesSQL.FestivitiesSQL.Count / pgSize);
                if ((FilesSQL.FestivitiesSQL.Count % pgSize) != 0) pages++;
                title = string.Format("Access Application - Festivity List ( {0} records )", FilesSQL.FestivitiesSQL.Count);

                // Build the file content to be sent
                from = pgSize * (page - 1);
                outStr.Append("<table class=\"w3-table-all w3-bordered w3-margin-top w3-striped\">");
                outStr.Append("<tr class=\"w3-black\">");
                outStr.Append("<th style=\"width:15%\">ID</th>");
                outStr.Append("<th style=\"width:20%\">From</th>");
                outStr.Append("<th style=\"width:20%\">To</th>");
                outStr.Append("<th>Periodic</th>");
                outStr.Append("</tr>");

                List<Festivity> logs = FilesSQL.FestivitiesSQL.GetFestivities(from, pgSize);
                foreach (Festivity l in logs)
                {
                    // One row per festivity, with the Periodic flag shown as a read-only checkbox.
                    outStr.Append(string.Format("<tr class=\"w3-hover-blue\"><td>{0}</td><td>{1:dd.MM.yyyy  HH:mm:ss}</td><td>{2:dd.MM.yyyy  HH:mm:ss}</td><td><input type=\"checkbox\" {3} disabled></td></tr>", l.ID, l.From, l.To, l.Periodic ? "checked=\"checked\"" : ""));
                }
                outStr.Append("</table>");
            }
            else if (data_type == "event")
            {
                pgSize = 100;
                page = Convert.ToInt32(webRequest.Query["page"]);
                if (page <= 0) page = 1;
                pages = (FilesSQL.EventsSQL.Count / pgSize);
                if ((FilesSQL.EventsSQL.Count % pgSize) != 0) pages++;
                title = string.Format("Access Application - Event List ( {0} records )", FilesSQL.EventsSQL.Count);

                // Build the file content to be sent
                from = pgSize * (page - 1);
                outStr.Append("<table class=\"w3-table-all w3-bordered w3-margin-top w3-striped\">");
                outStr.Append("<tr class=\"w3-black\">");
                outStr.Append("<th style=\"width:20%\">Date / Time</th>");
                outStr.Append("<th style=\"width:15%\">Sender</th>");
                outStr.Append("<th style=\"width:20%\">Event</th>");
                outStr.Append("<th style=\"width:30%\">Data</th>");
                outStr.Append("<th>Sent to OmniGTW</th>");
                outStr.Append("</tr>");

                List<Event> logs = FilesSQL.EventsSQL.GetEvents(from, pgSize);
                foreach (Event l in logs)
                {
                    // The OmniGTWNotified flag appears as a read-only checkbox. Sender and data
                    // columns come from the event's own string conversions.
                    outStr.Append(string.Format("<tr class=\"w3-hover-blue\"><td>{0:dd.MM.yyyy  HH:mm:ss}</td><td>{1}</td><td>{2}</td><td>{3}</td><td><input type=\"checkbox\" {4} disabled></td></tr>", l.Time, l.SenderToString(), l.Code, l.DataToString(), l.OmniGTWNotified ? "checked=\"checked\"" : ""));
                }
                outStr.Append("</table>");
            }

            // Construct jason data
            json = string.Format("\"data_type\":\"{0}\", \"page\":{1}, \"num_pages\":{2}, \"title\":\"{3}\", \"data\":\"{4}\"", data_type == null ? null : Utility.JsonNormalize(HtmlEncode(data_type)), page, pages, title, Utility.JsonNormalize(outStr.ToString()));
            // The data_type value is echoed back HTML-encoded and then JSON-normalized. When it is
            // missing, string.Format renders the null argument as an empty string, giving
            // "data_type":"". Page and num_pages are unquoted integers.
            json = "{" + json + "}";

            // And send it back
            outputStream = new MemoryStream();
            b = Encoding.ASCII.GetBytes(json);
            outputStream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Update Firmware Update Page
        /// </summary>
        private static void FwUpdategHandler(WebRequest webRequest, out Stream outputStream)
        {
            // Stays empty unless one of the branches below sets it, so unmatched requests get an
            // empty reply.
            string response = "";
            byte[] b;

            if (webRequest.Uri == "/security/fw_update")
            {
                // GET requests carry the commands, and any other method is treated as a data
                // chunk.
                if (webRequest.Method == WebRequest.RequestMethod.Get)
                {
                    if (webRequest.Query["cmd"] == "init_upload")
                    {
                        // A fresh buffer is created for the upload, and the FwUpdate message is
                        // cleared so that query_status does not return a previous result.
                        ms = new MemoryStream();
                        FwUpdate.ClearMessage();
                        response = "Uploading firmware ... Please wait !";
                    }
                    else if (webRequest.Query["cmd"] == "end_upload")
                    {
                        // FileMode.Create overwrites any existing update file. The buffer is
                        // written in full and then closed, so further chunks need a new
                        // init_upload; a write to a closed MemoryStream throws
                        // ObjectDisposedException.
                        using (FileStream f = File.Open(FileSystem.FW_UPDATE_FILE, FileMode.Create))
                        {
                            ms.WriteTo(f);
                            ms.Close();
                        }
                        response = "Firmware successfully uploaded. Please wait !";
                    }
                    else if (webRequest.Query["cmd"] == "query_status")
                    {
                        // Returns FwUpdate's current message text, which init_upload cleared.
                        response = FwUpdate.Message;             // Send FW Update Result Message
                    }
                }
                else
                {
                    // Read data from body
                    if (webRequest.Body != null && webRequest.Body.Length > 0)
                    {
                        // Body bytes are appended in arrival order. Chunks must therefore arrive
                        // after init_upload and before end_upload to end up in the written file.
                        ms.Write(webRequest.Body, 0, webRequest.Body.Length);
                        response = "Uploading firmware ... Please wait !";
                    }
                }
            }
            // Send the response
            outputStream = new MemoryStream();
            b = Encoding.ASCII.GetBytes(response);
            outputStream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Encode plain text for insertion into an HTML page
        /// </summary>
        internal static string HtmlEncode(string text)
        {
            // Null in gives null out; callers passing that to String.Replace end up removing the
            // tag.
            if (text == null) return null;
            StringBuilder sb = new StringBuilder(text.Length);
            // Only the five listed characters change; for example `a<b & "c"` becomes `a&lt;b
            // &amp; &quot;c&quot;`.
            foreach (char c in text)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\'': sb.Append("&#39;"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }
        #endregion
    }
}
