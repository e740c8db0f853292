/*
 * Runs end-to-end tests of the board's web server by writing raw HTTP/1.1 requests over TCP and
 * checking the text of each answer, the files the firmware writes and the service console.
 * WebBoard prepares and starts one board, and xUnit shares that single instance with every test in
 * WebTests, so state a test leaves behind (passwords, logs, clock, keys) is what the next test
 * finds. Every request goes through Http, and Get adds the check for a 200 status. Some tests put
 * changed settings back, because the tests that follow rely on the board's ports and the default
 * password.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Firmware.Tests
{
    /// <summary>The board, once its start has settled (the service console shows its menu).</summary>
    public class WebBoard : Board
    {
        public WebBoard() : base(false)
        {
            // The VNC server: a program on this machine that runs until it is stopped
            string vnc = Path.Combine(Run, "vnc");
            // The script must exist before the board starts, because its path is stored in the
            // registry below and the VNC test launches it.
            File.WriteAllText(vnc, "#!/bin/sh\nwhile :; do sleep 1; done\n");
            // The script must be executable, or it cannot be started as a program; WaitForExit
            // makes sure the mode is set before Start runs.
            System.Diagnostics.Process.Start("chmod", "+x " + vnc).WaitForExit();
            SetRegistry("software/omnibus", "VNCPath", "string", vnc);
            // The registry value is written first, so it is already in place when the board
            // starts.
            Start();
            Expect("cmd>", 120);
        }
    }

    /// <summary>
    /// The web server's pages and handlers, over HTTP on the board's HTTP port.
    /// </summary>
    public class WebTests : IClassFixture<WebBoard>
    {
        /// <summary>
        /// This is the one shared board; tests in one class run one after another, so they never
        /// use it at the same time.
        /// </summary>
        readonly WebBoard board;

        public WebTests(WebBoard board)
        {
            this.board = board;
        }

        /// <summary>
        /// Sends one request and returns the whole answer (the server closes each connection).
        /// With expectContinue the body is sent only once the server has answered 100 Continue;
        /// with a pause (ms) the second half of the body follows after it.
        /// </summary>
        string Http(string method, string path, string password = "admin", byte[] body = null, bool expectContinue = false, int pause = 0)
        {
            // Disposing the client closes the socket once the answer has been read.
            using (TcpClient client = new TcpClient("127.0.0.1", board.HttpPort))
            {
                NetworkStream s = client.GetStream();
                string head = string.Format("{0} {1} HTTP/1.1\r\nHost: localhost\r\n", method, path);
                // A null password sends no Authorization header at all; the user name is always
                // "admin".
                if (password != null)
                    head += "Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("admin:" + password)) + "\r\n";
                // Content-Length and the Expect header are only sent with a body, and Expect only
                // when expectContinue is set.
                if (body != null)
                    head += string.Format("Content-Length: {0}\r\n", body.Length) + (expectContinue ? "Expect: 100-continue\r\n" : "");
                byte[] request = Encoding.ASCII.GetBytes(head + "\r\n");
                if (expectContinue)
                {
                    s.Write(request, 0, request.Length);
                    string interim = "";
                    // The interim answer is read one byte at a time up to its blank line, so no
                    // byte of the final answer is consumed here and ReadToEnd still gets all of
                    // it; the loop also stops if the stream ends.
                    for (int c; !interim.EndsWith("\r\n\r\n") && (c = s.ReadByte()) >= 0; )
                        interim += (char)c;
                    // If the server sends a final status instead of 100 Continue, the test fails
                    // here.
                    Assert.StartsWith("HTTP/1.1 100 Continue", interim);
                    // The head has already been written, so it is cleared to keep it from being
                    // sent a second time.
                    request = new byte[0];
                }
                request = request.Concat(body ?? new byte[0]).ToArray();
                // For example, a 24-byte body with a pause first sends the head and 12 bytes, then
                // waits, then sends the last 12; with no pause, part is the whole request and the
                // second write sends nothing.
                int part = request.Length - (pause > 0 ? body.Length / 2 : 0);
                s.Write(request, 0, part);
                Thread.Sleep(pause);
                s.Write(request, part, request.Length - part);
                return new StreamReader(s, Encoding.ASCII).ReadToEnd();
            }
        }

        /// <summary>
        /// Because Get asserts the 200 status, a caller that uses it has already checked that the
        /// request succeeded.
        /// </summary>
        string Get(string path, string password = "admin")
        {
            string answer = Http("GET", path, password);
            Assert.StartsWith("HTTP/1.1 200 OK", answer);
            return answer;
        }

        [Fact]
        public void DeviceInfoPageShowsTheStateOfEachService()
        {
            // The null password shows that this page is served without credentials; the "<%" check
            // shows that no template tag was left unfilled.
            string page = Get("/device_info.html", null);
            Assert.Contains("<td>HTTP server</td><td>RUNNING</td>", page);
            Assert.Contains("<td>LON driver</td><td>RUNNING</td>", page);
            Assert.Contains("<td>Firmware</td><td>GarlaTia</td>", page);
            Assert.Contains("Task(s) scheduled", page);
            Assert.DoesNotContain("<%", page);
        }

        [Fact]
        public void SecurityPagesAskForTheAdminPassword()
        {
            // With no credentials the server answers 401 with a Basic challenge; a wrong password
            // also gets 401, and the default password gets 200.
            string answer = Http("GET", "/security/log.html", null);
            Assert.StartsWith("HTTP/1.1 401", answer);
            Assert.Contains("WWW-Authenticate: Basic", answer);
            Assert.StartsWith("HTTP/1.1 401", Http("GET", "/security/log.html", "wrong"));
            Get("/security/log.html");
        }

        [Fact]
        public void StaticFilesComeFromTheWebFolderAndOtherPathsAreRefused()
        {
            Assert.Contains("href=\"device_info.html\"", Get("/"));
            Assert.StartsWith("HTTP/1.1 404", Http("GET", "/nothing.html"));
            Assert.StartsWith("HTTP/1.1 404", Http("GET", "/nothing/start.html"));
            // The missing folder's name is echoed in the error page, escaped as HTML entities.
            Assert.Contains("nothing&lt;b&gt;", Http("GET", "/nothing<b>/start.html"));
            // A parent segment is refused, also where it would lead to a file that is there
            Assert.StartsWith("HTTP/1.1 400", Http("GET", "/security/../device_info.html"));
            Assert.StartsWith("HTTP/1.1 400", Http("GET", "/../GarlaTia.exe.config"));
        }

        [Fact]
        public void SystemConfigSavesClockPasswordsAndRetentionAndRestoresTheDefaults()
        {
            // The empty paragraph is the page's message area with nothing to report after a
            // successful save.
            string page = Get("/security/system_config.html?cmd_type=save_date_time&new_date=2024-05-06&new_time=07%3A08%3A09");
            Assert.Contains("<p></p>", page);
            // The DST box has a value but no checked attribute here, while after restore_defaults
            // it is checked.
            Assert.Contains("name=\"new_dst\" value=\"true\" >", page);
            Assert.Contains("value=\"30\"", Get("/security/system_config.html?cmd_type=save_log_days&new_log_days=30"));
            Assert.Contains("value=\"40\"", Get("/security/system_config.html?cmd_type=save_event_days&new_event_days=40"));
            Get("/security/system_config.html?cmd_type=save_ftp_password&new_pwd=ftp2");
            // The FTP password is saved to a file in the board's run folder as "admin:" followed
            // by the new password.
            Assert.Equal("admin:ftp2", File.ReadAllText(Path.Combine(board.Run, "ftp.user")).Trim());

            // The new HTTP password is asked for at once
            Get("/security/system_config.html?cmd_type=save_http_password&new_pwd=s3cret");
            // The default password "admin" is refused right after the change, so the next request
            // has to send the new one.
            Assert.StartsWith("HTTP/1.1 401", Http("GET", "/security/system_config.html"));

            page = Get("/security/system_config.html?cmd_type=restore_defaults", "s3cret");
            Assert.Contains("You need to reboot the device to activate default configuration", page);
            Assert.Contains("name=\"new_dst\" value=\"true\" checked=\"checked\">", page);
            Assert.Contains("value=\"180\"", page);
            Assert.DoesNotContain("<%", page);
            // Restoring the defaults also puts back the HTTP password: the Get calls below succeed
            // with the default "admin".
            Assert.Equal("admin:ftpadmin", File.ReadAllText(Path.Combine(board.Run, "ftp.user")).Trim());

            // The board's own ports back, for a later reboot
            Get(string.Format("/security/network_config.html?cmd_type=save_http&http_enabled=1&http_port={0}", board.HttpPort));
            Get(string.Format("/security/network_config.html?cmd_type=save_gtw&gtw_port={0}&gtw_timeout=30", board.GtwPort));
        }

        [Fact]
        public void ClockSetOnThePageIsTheClockOfTheConsole()
        {
            Get("/security/system_config.html?cmd_type=save_date_time&new_date=2030-01-02&new_time=03%3A04%3A05");
            board.Skip();
            board.Type("2\r");
            // The last digit of the seconds is left out, so the check still passes if the console
            // shows 03:04:05 through 03:04:09 because a few seconds have passed.
            Assert.Contains("[02.01.2030  03:04:0", board.Expect("cmd> "));
            // Leaving with q brings the console back to its prompt, where the next test expects to
            // find it.
            board.Type("q\r");
            board.Expect("cmd> ");
        }

        [Fact]
        public void VncCommandStartsAndStopsTheVncServer()
        {
            // The same command toggles the server: the first call starts the script and the second
            // stops it, so this test depends on the server being stopped when it begins.
            Assert.Contains("VNC server RUNNING <input type=\"submit\" value=\"Stop\">", Get("/security/system_config.html?cmd_type=cmd_vnc"));
            Assert.Contains("VNC server STOPPED <input type=\"submit\" value=\"Start\">", Get("/security/system_config.html?cmd_type=cmd_vnc"));
        }

        [Fact]
        public void NetworkConfigSavesAddressPortsAndTheGatewayKey()
        {
            string page = Get("/security/network_config.html?cmd_type=save_address&ip_addr=10.1.2.3&subnet_mask=255.0.0.0&def_gateway=10.0.0.1");
            Assert.Contains("Configuration has changed! You need to reboot the device", page);
            // The DHCP box is shown unchecked because the request carried no dhcp_enabled value.
            Assert.Contains("name=\"dhcp_enabled\" value=\"1\" >", page);
            Assert.Contains("name=\"ip_addr\" value=\"10.1.2.3\"", page);
            Assert.Contains("name=\"def_gateway\" value=\"10.0.0.1\"", page);
            Assert.Contains("name=\"gtw_timeout\" value=\"45\"", Get(string.Format("/security/network_config.html?cmd_type=save_gtw&gtw_port={0}&gtw_timeout=45", board.GtwPort)));

            // HTTP switched off still answers on this machine's own address
            Assert.Contains("name=\"http_enabled\" value=\"1\" >", Get(string.Format("/security/network_config.html?cmd_type=save_http&http_port={0}", board.HttpPort)));
            // Sending http_enabled=1 checks the box again, so later tests find HTTP on.
            Assert.Contains("checked", Get(string.Format("/security/network_config.html?cmd_type=save_http&http_enabled=1&http_port={0}", board.HttpPort)));

            // The key of the first start (or none after the defaults) gives way to a new one, which is then asked for
            Assert.Contains("Authentication is ENABLED", Get("/security/network_config.html?cmd_type=save_auth&auth_key=AUTH_KEY_16CHARS&new_auth_key=KEY1"));
            // The old key is no longer accepted once KEY1 has been set: the page reports a wrong
            // key and authentication stays on.
            page = Get("/security/network_config.html?cmd_type=save_auth&auth_key=AUTH_KEY_16CHARS&new_auth_key=");
            Assert.Contains("Wrong Key", page);
            Assert.Contains("Authentication is ENABLED", page);
            // The current key together with an empty new key turns authentication off.
            Assert.Contains("Authentication is DISABLED", Get("/security/network_config.html?cmd_type=save_auth&auth_key=KEY1&new_auth_key="));
        }

        [Fact]
        public void LonConfigShowsTheInterfaceAndSendsTheServicePin()
        {
            // The LON node is opened before the command is sent, so the message the page sends can
            // be received.
            using (LonNode lns = new LonNode(board.LonNetPort, 2, 1))
            {
                string page = Get("/security/lon_config.html?cmd_type=send_service_pin");
                Assert.Contains("<td>Transceiver</td><td>FTT-10</td>", page);
                Assert.Contains("<td>Program ID</td><td>9F:FF:B1:32:32:84:04:00</td>", page);
                Assert.Contains("<td>State</td><td>Configured_Online</td>", page);
                Assert.DoesNotContain("<%", page);
                // After send_service_pin, the first byte of what the node returns from Next(0x0D)
                // must be 0x0D.
                Assert.Equal(0x0D, lns.Next(0x0D)[0]);
            }
        }

        [Fact]
        public void LogPagesListDownloadAndClearTheSystemLog()
        {
            // The log page pages through the log with the JSON endpoint whose link it contains.
            Assert.Contains("log.jason?page=", Get("/security/log.html"));
            string json = Get("/security/log.jason?page=1");
            Assert.Contains("{\"page\":1, \"num_pages\":", json);
            Assert.Contains("Web Server is running", json);
            string text = Get("/security/log.download");
            Assert.Contains("Date/Time                     Type      Module              Message", text);
            Assert.Contains("Web Server is running", text);

            // cmd_type=clear empties the log before page 1 is returned, and the download below
            // shows that the clearing lasts.
            Assert.DoesNotContain("Web Server is running", Get("/security/log.jason?page=1&cmd_type=clear"));
            Assert.DoesNotContain("Web Server is running", Get("/security/log.download"));
        }

        [Fact]
        public void AccessAppCountsListsAndClearsTheAccessData()
        {
            // The start logs a Reset event
            string page = Get("/security/access_app.html");
            // The pattern needs an event count that starts with a nonzero digit, so at least one
            // event is on record.
            Assert.Matches("Events</a></td><td>[1-9]", page);
            Assert.DoesNotContain("<%", page);
            Assert.Contains("Event List ( ", Get("/security/access_data.jason?data_type=event&page=1"));
            Assert.Contains("Gate not configured", Get("/security/access_data.jason?data_type=gate"));
            // Each of these data types starts with no records, which shows as num_pages 0.
            foreach (string type in new[] { "badge", "timetable", "exception", "festivity" })
                Assert.Contains(string.Format("\"data_type\":\"{0}\", \"page\":1, \"num_pages\":0", type), Get("/security/access_data.jason?data_type=" + type));
            Assert.Contains("access_data.jason?data_type=badge&page=", Get("/security/data.html?data_type=badge"));
            // The data_type parameter is echoed in the page escaped as HTML.
            Assert.Contains("data_type=&lt;b&gt;&page=", Get("/security/data.html?data_type=%3Cb%3E"));

            page = Get("/security/access_app.html?cmd_type=clear_event");
            // With no events left, the first event is shown as "---".
            Assert.Contains("<td>First event</td><td>---</td>", page);
            Assert.Contains("Event List ( 0 records )", Get("/security/access_data.jason?data_type=event"));
            // clear_all empties all the access data, not only the events, so gates and badges also
            // count 0.
            page = Get("/security/access_app.html?cmd_type=clear_all");
            Assert.Contains("Gates in use</a></td><td>0</td>", page);
            Assert.Contains("Badges</a></td><td>0</td>", page);
        }

        [Fact]
        public void FirmwareUploadStoresTheFileAndReportsItsStatus()
        {
            byte[] first = Encoding.ASCII.GetBytes("not a firmware archive, ");
            byte[] second = new byte[5000];
            // The fixed seed gives the same 5000 bytes on every run.
            new Random(1).NextBytes(second);

            // After init_upload, each POST is appended to one file until end_upload, whichever of
            // the three ways it was sent.
            Assert.Contains("Uploading firmware ... Please wait !", Get("/security/fw_update?cmd=init_upload"));
            Assert.Contains("Uploading firmware", Http("POST", "/security/fw_update", "admin", first));
            Assert.Contains("Uploading firmware", Http("POST", "/security/fw_update", "admin", second, true));
            Assert.Contains("Uploading firmware", Http("POST", "/security/fw_update", "admin", first, pause: 200));
            Assert.Contains("Firmware successfully uploaded.", Get("/security/fw_update?cmd=end_upload"));
            // The stored file holds 24 + 5000 + 24 = 5048 bytes, in the order the posts were made.
            Assert.Equal(first.Concat(second).Concat(first), File.ReadAllBytes(Path.Combine(board.Run, "fw_update")));

            // The update drops what is no ZIP archive, and says so
            string status = "";
            // The status is polled every half second, at most 30 times, which gives about 15
            // seconds.
            for (int i = 0; i < 30 && !status.Contains("Firmware update failed"); i++)
            {
                Thread.Sleep(500);
                status = Get("/security/fw_update?cmd=query_status");
            }
            Assert.Contains("Firmware update failed", status);
        }

        [Fact]
        public void ResetPageRebootsAndTheFirmwareComesBack()
        {
            Assert.Contains("name=\"cmd_type\" value=\"reset\"", Get("/security/reset.html"));
            try
            {
                // The connection may drop before an answer arrives, which is why an IOException is
                // tolerated here.
                Http("GET", "/security/reset.html?cmd_type=reset");
            }
            catch (IOException)
            {
                // The board may reboot before it answers
            }
            // The reboot is confirmed on the service console, not over HTTP.
            board.Expect("Rebooting (Web)");
            // The next prompt shows that the board has started again, up to the same limit as its
            // first start.
            board.Expect("cmd>", 120);
            Assert.Contains("<td>HTTP server</td><td>RUNNING</td>", Get("/device_info.html", null));
        }
    }
}
