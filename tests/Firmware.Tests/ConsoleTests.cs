using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Firmware.Tests
{
    /// <summary>Start-up, reboot and terminate, each on a board of its own.</summary>
    public class ConsoleStartTests
    {
        [Fact]
        public void StartReportsEachServiceAndSetsTheStatusLed()
        {
            using (Board board = new Board())
            {
                string report = board.Expect("cmd> ", 90);
                Assert.Contains("Firmware : GarlaTia", report);
                Assert.Contains("Initializing Hardware ...                    OK", report);
                Assert.Contains("A new Access Control Database has been created !!", report);
                Assert.Contains("Initializing Periodic Task  ...              OK", report);
                Assert.DoesNotContain("reboot", report);
                Assert.Equal("1", board.Gpio(46));   // STATUS green
                Assert.Equal("0", board.Gpio(44));
            }
        }

        [Fact]
        public void BootErrorRebootsThreeTimesThenReportsTheFatalError()
        {
            using (Board board = new Board(false))
            {
                // A service that cannot start: the HTTP port is taken.
                TcpListener taken = new TcpListener(IPAddress.Any, board.HttpPort);
                taken.Start();
                try
                {
                    // Started only after the listener holds the HTTP port, so every boot attempt
                    // fails in the same way.
                    board.Start();
                    board.Expect("Trying to reboot (1)", 90);
                    board.Expect("Trying to reboot (2)", 90);
                    board.Expect("Trying to reboot (3)", 90);
                    board.Expect("FATAL ERROR: Could not start the application !", 90);
                    board.Expect("cmd> ");
                    Assert.Equal("1", board.Gpio(44));   // STATUS red
                    // After the fatal error the boot counter reads 0 again, so the next start gets
                    // its three attempts again.
                    Assert.Contains("\"BootCount\"\ntype=\"int\">0<", board.Registry("software/omnibus"));
                }
                finally
                {
                    // Freed in finally, so a failed expectation does not keep the port from the
                    // other tests.
                    taken.Stop();
                }
            }
        }

        [Fact]
        public void RebootStartsTheFirmwareAgainAndTerminateEndsIt()
        {
            using (Board board = new Board())
            {
                board.Expect("cmd> ", 90);
                // Reboot from the main menu, then confirm with y.
                board.Type("r\ry\r");
                board.Expect("Rebooting (Console)");
                Assert.Contains("Initializing Hardware", board.Expect("cmd> ", 90));

                // Terminate, then confirm: the firmware process itself has to end, not only go
                // back to its menu.
                board.Type("x\ry\r");
                string shutdown = board.Expect("Application terminated !!");
                Assert.Contains("Shutdown Periodic Task ...                   OK", shutdown);
                Assert.True(board.WaitForExit(30));
            }
        }
    }

    /// <summary>The console's menus on one board; each test starts and ends at the main menu.</summary>
    public class ConsoleMenuTests : IClassFixture<ConsoleMenuTests.MenuBoard>
    {
        public class MenuBoard : Board
        {
            public MenuBoard() : base(false)
            {
                // The VNC server: a program on this machine that runs until it is stopped
                string vnc = Path.Combine(Run, "vnc");
                // Run by /bin/sh, the script's path is the first non-option argument in /proc, so
                // the process list shows it under the same path as VNCPath.
                File.WriteAllText(vnc, "#!/bin/sh\nwhile :; do sleep 1; done\n");
                // Without the execute bit the script could not be started as a program.
                System.Diagnostics.Process.Start("chmod", "+x " + vnc).WaitForExit();
                SetRegistry("software/omnibus", "VNCPath", "string", vnc);
                Start();
                Expect("cmd> ", 90);
            }
        }

        readonly Board board;

        public ConsoleMenuTests(MenuBoard board)
        {
            this.board = board;
            // Back to the main menu, whatever the last test left open.
            board.Type("\rq\rq\rq\r1\r");
            board.Expect("Application is running since");
            // Every test starts at the same redrawn menu because this empty line closes the
            // information page.
            Ask("");
        }

        /// <summary>Types a line and returns what the console printed up to the text that follows it.</summary>
        string Ask(string line, string until = "cmd> ")
        {
            board.Type(line + "\r");
            return board.Expect(until);
        }

        /// <summary>Presses the key that a result waits for, and returns the redrawn menu.</summary>
        string Key()
        {
            board.Type(" ");
            return board.Expect("cmd> ");
        }

        [Fact]
        public void DeviceInformation()
        {
            string info = Ask("1", "Application is running since");
            Assert.Contains("Hardware           : Colibri iMX6 Solo", info);
            Assert.Contains("Firmware version   : 1.0.0", info);
            Assert.Contains("Gateway Communication Server  : RUNNING", info);
            Assert.Contains("Periodic Task                 : RUNNING   2 Task(s) scheduled", info);
            Ask("");
        }

        [Fact]
        public void DaylightSavingAndDateTime()
        {
            Assert.Contains("[1]  DST - Daylight Saving Time          [ENABLED]", Ask("2"));
            // Toggled twice, so the board the tests share keeps DST enabled.
            Ask("1", ": ");
            Ask("y", "DST successfully changed.");
            Assert.Contains("[DISABLED]", Key());
            Ask("1", ": "); Ask("y", "changed."); Key();

            Ask("2", "Year : ");
            // Year, month, day, hour, minute, second: 30 February has to be rejected.
            Ask("2031", ": "); Ask("2", ": "); Ask("30", ": "); Ask("10", ": "); Ask("0", ": ");
            Ask("0", "Invalid date/time.");
            Key();
            Ask("2", "Year : ");
            Ask("2031", ": "); Ask("2", ": "); Ask("28", ": "); Ask("10", ": "); Ask("0", ": ");
            Assert.Contains("New date/time  28.02.2031  10:00:00", Ask("0", "Confirm ? (y/[n]) : "));
            Ask("y", "Date/Time successfully changed.");
            Key();
            // Date entry must also accept CR LF line ends. This change is refused with n and is
            // not applied.
            board.Type("2\r\n2031\r\n3\r\n1\r\n9\r\n0\r\n0\r\n");   // a terminal that ends its lines with CR LF
            Assert.Contains("New date/time  01.03.2031  09:00:00", board.Expect("Confirm ? (y/[n]) : "));
            board.Type("n\r\n");
            board.Expect("cmd> ");
            Ask("q");
        }

        [Fact]
        public void NetworkAddressesWithTheRebootNotice()
        {
            Ask("3");
            Ask("2", "New IP Address : ");
            // Three octets are not an address.
            Ask("10.1.2", "Invalid IP Address.");
            Key();
            Ask("2", "New IP Address : ");
            // The reboot notice comes after the success line, so the text up to "parameter." is
            // added before the check.
            Assert.Contains("Reboot the device to activate the new parameter.", Ask("10.1.2.3", "IP Address successfully updated.") + board.Expect("parameter."));
            string menu = Key();
            Assert.Contains("You need to reboot the device to activate these changes.", menu);
            Assert.Contains("[2]  IP Address                          [10.1.2.3]", menu);
            Ask("3", ": "); Ask("255.255.0.0", "Subnet Mask successfully updated."); Key();
            Ask("4", ": "); Ask("10.1.0.1", "Default Gateway successfully updated.");
            Assert.Contains("[4]  Default Gateway                     [10.1.0.1]", Key());

            // DHCP is turned on only to see the IP entry refused, then turned off again.
            Ask("1", ": "); Ask("y", "DHCP Mode successfully updated."); Key();
            Ask("2", "DHCP is enabled. IP Address cannot be modified.");
            Key();
            Ask("1", ": "); Ask("y", "DHCP Mode successfully updated."); Key();
            Ask("q");
        }

        [Fact]
        public void HttpServerAndGatewayPorts()
        {
            Ask("3");
            Ask("6", ": ");
            // One past the upper bound of 0..65535.
            Ask("70000", "Invalid HTTP Server Port. Valid values : 0..65535");
            Key();
            Ask("7", ": "); Ask("50123", "OmniGTW IP Port successfully updated."); Key();
            Ask("8", ": ");
            // Below the lower bound of 10..600.
            Ask("5", "Invalid Timeout. Valid values : 10..600");
            Key();
            Ask("8", ": "); Ask("45", "OmniGTW Timeout successfully updated."); Key();
            // Turned off and back on, so the HTTP server still runs for later tests.
            Ask("5", ": "); Ask("y", "HTTP Server is disabled."); Key();
            Ask("5", ": "); Ask("y", "HTTP Server is enabled.");
            string menu = Key();
            Assert.Contains("[7]  OmniGTW IP Port                     [50123]", menu);
            Assert.Contains("[8]  OmniGTW Timeout (sec)               [45]", menu);
            // Restored, because the gateway test connects on board.GtwPort.
            Ask("7", ": "); Ask(board.GtwPort.ToString(), "updated."); Key();
            Ask("q");
        }

        [Fact]
        public void GatewayAuthenticationAndConnectedGateway()
        {
            // On a new board the authentication is on, with the default key.
            if (Ask("3").Contains("[9]  OmniGTW Authentication              [ENABLED]"))
            {
                Ask("9", ": "); Ask("y", "Authentication Mode successfully changed."); Key();
            }
            Ask("s", "OmniGTW not connected.");
            Key();

            using (TcpClient gateway = new TcpClient("127.0.0.1", board.GtwPort))
            {
                // KEEP_ALIVE with the date: the gateway counts as connected once it is answered.
                DateTime now = DateTime.Now;
                // The year goes as an offset from 1900, so 2031 is sent as 131. A single byte
                // holds years up to 2155.
                gateway.GetStream().Write(new byte[] { 0x02, (byte)(now.Year - 1900), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second }, 0, 7);
                // Blocks until the firmware answers.
                gateway.GetStream().Read(new byte[64], 0, 64);
                // Gives the firmware time after its answer, before the status is read.
                Thread.Sleep(500);
                Assert.Contains("OmniGTW IP address      : 127.0.0.1", Ask("s", "connection time : "));
                Key();
            }

            Ask("9", ": "); Ask("y", "(max 16 char) : ");
            Ask("SECRETKEY", "Authentication Mode successfully changed.");
            Assert.Contains("[9]  OmniGTW Authentication              [ENABLED]", Key());
            Ask("q");
        }

        [Fact]
        public void PasswordsAndRetentionDays()
        {
            Ask("2");
            Ask("3", ": "); Ask("one", ": ");
            Ask("two", "Password not confirmerd !");
            Key();
            Ask("3", ": "); Ask("ftp2", ": "); Ask("ftp2", "FTP Password successfully modified."); Key();
            // The FTP password is written to ftp.user as user:password.
            Assert.Equal("admin:ftp2", File.ReadAllText(Path.Combine(board.Run, "ftp.user")).Trim());
            Ask("4", ": "); Ask("web2", ": "); Ask("web2", "HTTP Password successfully modified."); Key();

            // 0 and 501 are each just outside 1..500.
            Ask("5", ": "); Ask("0", "Invalid value. Select a value between 1 and 500."); Key();
            Ask("6", ": "); Ask("501", "Invalid value. Select a value between 1 and 500."); Key();
            Ask("5", ": "); Ask("30", "Parameter successfully modified."); Key();
            Ask("6", ": "); Ask("40", "Parameter successfully modified.");
            string menu = Key();
            Assert.Contains("[5]  System Log days                     [30 day(s)]", menu);
            Assert.Contains("[6]  Access Events days                  [40 day(s)]", menu);
            Ask("q");
        }

        [Fact]
        public void SettingsStayAfterARestartAndFactoryDefaultsRestoreThem()
        {
            Ask("2");
            Ask("5", ": "); Ask("77", "modified."); Key();
            Ask("q");
            Ask("r", ": ");
            // The value set before the reboot must still be there after it.
            Ask("y", "Rebooting (Console)");
            board.Expect("cmd> ", 90);
            Assert.Contains("[5]  System Log days                     [77 day(s)]", Ask("2"));

            Ask("r", ": ");
            Ask("y", "Default values successfully restored.");
            // Factory defaults bring the log days back to 180.
            Assert.Contains("[5]  System Log days                     [180 day(s)]", Key());
            Ask("q");
            // The factory defaults include the ports: this board's own ones again
            Ask("3");
            Ask("6", ": "); Ask(board.HttpPort.ToString(), "updated."); Key();
            Ask("7", ": "); Ask(board.GtwPort.ToString(), "updated."); Key();
            Ask("q");
        }

        [Fact]
        public void DebugMessagesAndVncServer()
        {
            Ask("d", ": ");
            Assert.Contains("[d]  Debug Messages                      [ENABLED]", Ask("y"));
            // Turned off again, so other tests do not get debug output mixed into what they
            // expect.
            Ask("d", ": "); Ask("y");

            Ask("v", "Start VNC Server ? (y/[n]) : ");
            // RUNNING comes from the process list, where the script is found under its VNCPath.
            Ask("y", "VNC Server is RUNNING.");
            Assert.Contains("[v]  VNC Server                          [RUNNING]", Key());
            Ask("v", "Stop VNC Server ? (y/[n]) : ");
            Ask("y", "VNC Server is STOPPED.");
            Key();
        }

        [Fact]
        public void AccessDataViewsAndClears()
        {
            Ask("5");
            Assert.Contains("Function", Ask("1", "Event Mask"));
            // A single key with no CR leaves the list.
            board.Type("q");
            board.Expect("cmd> ");
            Ask("6", "Number of events not notified");
            board.Type("\r");
            board.Expect("Code: Reset");
            board.Type("q");
            board.Expect("cmd> ");
            Ask("7", ": ");
            Ask("6", "(y/[n]) : ");
            // Choice 6 clears the events, which the count of 0 below depends on.
            Ask("y", "Initializing <Events> ...                    OK");
            Key();
            Ask("7", ": ");
            Ask("9", "Invalid selection.");
            Key();
            Assert.Contains("Number of logged events        : 0", Ask("6", "Number of events not notified"));
            board.Type("q");
            board.Expect("cmd> ");
            Ask("q");
        }
    }
}
