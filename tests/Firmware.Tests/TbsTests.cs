using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Firmware.Tests
{
    /// <summary>
    /// TBS devices: the device stand-in asks for access through the firmware's /tbs and answers the
    /// driver's status and blocking calls on its address; the driver's list also holds a client
    /// where no device answers. Gates and badges come from the gateway.
    /// </summary>
    public class TbsTests : IClassFixture<TbsTests.TbsBoard>
    {
        public class TbsBoard : Board
        {
            public readonly Gateway Gtw;
            public readonly string Absent = FreeAddr();
            int seen;

            public TbsBoard() : base(false)
            {
                Start();
                Expect("cmd> ", 90);
                Gtw = new Gateway(GtwPort);
                // Gates 0 and 1 in use (all alarms and events on), badge 1001 on every reader.
                foreach (byte[] m in new[] { Gateway.Gate(0, 1), Gateway.Gate(1, 1), Gateway.Badge(1001) })
                    Assert.Equal(Gateway.Ok(m[0]), Gtw.Send(m));
                Configure();
            }

            /// <summary>
            /// Writes config\tbs_driver.xml: the device under gate 0 (its coming context on the given
            /// gate) and the absent client under gate 1; waits for the driver to call the device.
            /// </summary>
            public void Configure(int comingGate = 0)
            {
                Driver("<Enable>1</Enable><Clients><Client Addr=\"" + TbsAddr + "\"><Name>Entrance</Name><ParentGate>0</ParentGate>" +
                    "<RemoteControl><Blocking>1</Blocking><Username>tbs</Username><Password>tbs</Password></RemoteControl>" +
                    "<Context><Coming><Gate>" + comingGate + "</Gate><Reader>0</Reader></Coming><Leaving><Gate>0</Gate><Reader>1</Reader></Leaving></Context></Client>" +
                    "<Client Addr=\"" + Absent + "\"><ParentGate>1</ParentGate><Context><Coming><Gate>1</Gate><Reader>0</Reader></Coming></Context></Client></Clients>");
                Until(l => l == "GetRuntimeStatus");
            }

            public void Driver(string content)
            {
                Mark();
                File.WriteAllText(Path.Combine(Run, "config", "tbs_driver.xml"), "<TBSDriver>" + content + "</TBSDriver>");
            }

            /// <summary>Passes over what the device has printed so far.</summary>
            public void Mark()
            {
                seen = Output().Length;
            }

            string[] Output()
            {
                return File.ReadAllLines(Path.Combine(Run, "tbs.out"));
            }

            /// <summary>The device's lines from the last one seen up to the first that matches.</summary>
            public List<string> Until(Func<string, bool> match, int seconds = 15)
            {
                List<string> lines = new List<string>();
                for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
                    foreach (string l in Output().Skip(seen))
                    {
                        seen++;
                        lines.Add(l);
                        if (match(l))
                            return lines;
                    }
                throw new TimeoutException("The TBS device printed:\n" + string.Join("\n", lines));
            }

            /// <summary>An access request of the device (a line on its input); the answer it got.</summary>
            public string Request(string line)
            {
                Mark();
                using (FileStream input = new FileStream(Path.Combine(Run, "tbs.in"), FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    byte[] b = Encoding.ASCII.GetBytes(line + "\n");
                    input.Write(b, 0, b.Length);
                }
                return Until(l => l.StartsWith("GRANTED") || l.StartsWith("DENIED") || l.StartsWith("NO ANSWER") || l.StartsWith("request failed")).Last();
            }

            /// <summary>Types a line on the console; what it printed up to the text.</summary>
            public string Ask(string line, string until = "cmd> ")
            {
                Type(line);
                return Expect(until);
            }
        }

        readonly TbsBoard board;

        public TbsTests(TbsBoard board)
        {
            this.board = board;
        }

        [Fact]
        public void AccessRequestIsAnsweredByTheAccessRulesAndAnUnknownOneIsClosed()
        {
            Assert.Equal("GRANTED OK", board.Request("1001 coming"));
            Assert.Equal("DENIED Denied - NOT IN TABLE", board.Request("1002 leaving"));
            Assert.Equal("NO ANSWER", board.Request("1001 sideways"));

            // From an address that the list lacks.
            using (TcpClient c = new TcpClient("127.0.0.1", board.HttpPort))
            {
                string body = "xml=<?xml version=\"1.0\"?><Root><Message Type=\"AccessRightsRequest\" MsgID=\"1\"><FlexID>1001</FlexID>" +
                    "<Context1>coming</Context1></Message></Root>";
                byte[] req = Encoding.ASCII.GetBytes("POST /tbs HTTP/1.1\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
                c.ReceiveTimeout = 10000;
                c.GetStream().Write(req, 0, req.Length);
                Assert.Equal(0, c.GetStream().Read(new byte[100], 0, 100));
            }
        }

        [Fact]
        public void GateModeChangeBlocksTheDeviceAndAFailedStatusRaisesTheCommunicationAlarm()
        {
            board.Mark();
            Assert.Equal(Gateway.Ok(0x03), board.Gtw.Send(Gateway.Gate(0, 3)));
            List<string> calls = board.Until(l => l == "Block");
            Assert.Equal("GetRuntimeStatus", calls[calls.Count - 2]);
            Assert.Equal(Gateway.Ok(0x03), board.Gtw.Send(Gateway.Gate(0, 1)));
            calls = board.Until(l => l == "Unblock");
            Assert.Equal("GetRuntimeStatus", calls[calls.Count - 2]);

            // The absent client of gate 1: TBSCommStatus (122) error, and gate 1's nvoCommAlm on.
            List<byte[]> events = new List<byte[]>();
            byte[] ev;
            while ((ev = board.Gtw.Send(0x15))[8] != 0)
            {
                events.Add(ev);
                board.Gtw.Send(0x17, 0);
            }
            Assert.Contains(events, e => e[7] == 2 && e[8] == 122 && e[9] == 1);
            using (LonNode node = new LonNode(board.LonNetPort, 2, 30))
                Assert.Equal(1, node.QueryNV(231)[1]);
        }

        [Fact]
        public void DriverFileIsReloadedDisabledAndABadOneIsAConfigurationError()
        {
            // Reloaded: the device's coming context now on gate 2, which is not in use.
            board.Configure(2);
            Assert.Equal("DENIED Gate Free Access or Locked", board.Request("1001 coming"));

            board.Driver("<Enable>0</Enable>");
            string info = "";
            for (int i = 0; i < 30 && !info.Contains("TBS driver   : STOPPED"); i++)
            {
                Thread.Sleep(200);
                info = board.Ask("1\r", "Application is running since");
                board.Ask("\r");
            }
            Assert.Contains("TBS driver   : STOPPED", info);

            board.Driver("<Enable>1</Enable><Clients>");
            board.Expect("TBS Driver - Error reading configuration file");
            for (int i = 0; i < 30 && board.Gpio(44) == "0"; i++)
                Thread.Sleep(100);
            Assert.Equal("1", board.Gpio(44));   // STATUS orange
            Assert.Equal("1", board.Gpio(46));

            board.Configure();
            for (int i = 0; i < 30 && board.Gpio(44) == "1"; i++)
                Thread.Sleep(100);
            Assert.Equal("0", board.Gpio(44));   // STATUS green
        }

        [Fact]
        public void ConsoleShowsEachClientWithItsState()
        {
            board.Ask("5\r");
            Assert.Contains("Number of Clients defined : 2", board.Ask("c\r", "defined : 2"));
            string device = board.Ask("\r", "---------------------------------------------------");
            Assert.Contains("IP Address        : " + board.TbsAddr, device);
            Assert.Contains("Remote Control    : Password = tbs", device);
            Assert.Contains("Context Leaving   : Gate = 0, Reader = 1", device);
            Assert.Contains("Communication     : OK", device);
            Assert.Contains("Remote Block      : NO", device);
            string absent = board.Ask("\r", "---------------------------------------------------");
            Assert.Contains("IP Address        : " + board.Absent, absent);
            Assert.Contains("Communication     : ERROR", absent);
            board.Ask("\r");
            board.Ask("q\r");
        }
    }
}
