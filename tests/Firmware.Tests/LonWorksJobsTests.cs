using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Firmware.Tests
{
    /// <summary>
    /// The board with the LonWorks chip stand-in, started once with a lon_config.xml: DI1 switches
    /// to 50.5 % and sends the user values 1,2,3,4 / 5,6,7,8; the relay switches off after 1 s and
    /// returns off 2 s after switching on.
    /// </summary>
    public class LonWorksBoard : Board
    {
        public const string LonConfig = "<?xml version=\"1.0\"?><LONConfig>" +
            "<LMObj Name=\"NodeObject\"><Location>Gate house</Location></LMObj>" +
            "<LMObj Name=\"DI\" Id=\"0\"><Config><Type>0</Type><OnDelay>0</OnDelay><OffDelay>0</OffDelay><SwitchFunction>0</SwitchFunction>" +
            "<SwitchOn>101,1</SwitchOn><SwitchOff>0,0</SwitchOff><UserFunction>0</UserFunction><UserOn>1,2,3,4</UserOn><UserOff>5,6,7,8</UserOff></Config></LMObj>" +
            "<LMObj Name=\"DO\"><Config><DefState>0</DefState><OnDelay>0</OnDelay><OffDelay>10</OffDelay><ReturnOnDelay>0</ReturnOnDelay><ReturnOffDelay>20</ReturnOffDelay></Config></LMObj>" +
            "</LONConfig>";

        public LonWorksBoard() : base(false)
        {
            Directory.CreateDirectory(ConfigFile(""));
            File.WriteAllText(ConfigFile("lon_config.xml"), LonConfig);
            Start();
            Booted();
        }

        public string ConfigFile(string name)
        {
            return Path.Combine(Run, "config", name);
        }

        /// <summary>Waits for the end of a clean start, and returns what the start printed.</summary>
        public string Booted()
        {
            string boot = Expect("Initializing Periodic Task");
            Expect("cmd> ");
            Assert.Matches(@"Starting Lonworks driver \.\.\. +OK", boot);
            Assert.DoesNotContain("reboot", boot);
            return boot;
        }
    }

    public class LonWorksJobsTests : IClassFixture<LonWorksBoard>
    {
        const byte LWFTP = 0x1F;
        readonly LonWorksBoard board;

        public LonWorksJobsTests(LonWorksBoard board)
        {
            this.board = board;
        }

        LonNode Node(byte subnet, byte node)
        {
            return new LonNode(board.LonNetPort, subnet, node);
        }

        [Fact]
        public void IdentityAndServicePin()
        {
            using (LonNode lns = Node(2, 1))
            {
                board.Type("4\r1\r");
                string info = board.Expect("CP count");
                board.Type("\rq\r");
                Assert.Contains("Interface Status   : Configured_Online", info);
                Assert.Contains("Program ID         : 9F:FF:B1:32:32:84:04:00", info);
                Assert.Contains("Neuron ID          : 00:00:00:00:00:01", info);
                Assert.Contains("Subnet ID          : 1", info);
                Assert.Contains("Node ID            : 1", info);
                Assert.Contains("Domain ID          : 01:00:00:00:00:00", info);
                Assert.Contains("NV count           : 251", info);

                board.Type("4\r2\rq\r");
                byte[] pin = lns.Next(0x0D);
                Assert.Equal(new byte[] { 0x0D, 16, 0, 0, 0, 0, 0, 1, 0x9F, 0xFF, 0xB1, 0x32, 0x32, 0x84, 0x04, 0x00 }, pin);
            }
        }

        [Fact]
        public void NVAndCPDumps()
        {
            using (LonNode lns = Node(2, 2))
            {
                // nviDIValueFb[1]: 50.5 %, on
                lns.WriteNV(131, 101, 1);
                Thread.Sleep(200);
                board.Type("4\r3\r3\r1\r\r\r\r\r");
                string nvs = board.Expect("nvoDIUserValue[1] =");
                Assert.Matches(@"nviDIValueFb\[1\] = 50.5 SW_ON", nvs);

                // The DI user-value CPs as the chip holds them: length 4, type 115 of 2 bytes
                board.Type("4\r3\r1\r\r\r\r\r\r\r");
                string cps = board.Expect("cpDIUserValue_MaxSendTime[1]");
                board.Type("q\r");
                Assert.Contains("cpDIUserValue_NVLength[1] = 4", cps);
                Assert.Contains("TypeIndex       : 115", cps);
                Assert.Contains("TypeLen         : 2", cps);
                Assert.Contains("cpDIConfig[1] =", cps);
            }
        }

        [Fact]
        public void ConfigReloadByConsoleFileWatcherAndChipReset()
        {
            File.WriteAllText(board.ConfigFile("lon_config.xml"), LonWorksBoard.LonConfig.Replace("Gate house", "Hall B"));
            board.Expect("lon_config.xml] uploaded.");
            board.Type("4\r4\r1\r\r\r\r\r\r\r\r");
            Assert.Contains("cpLocation = Hall B", board.Expect("cpMasterAlm_MaxSendTime"));
            board.Type("5\r");
            board.Expect("CP Values successfully loaded.");
            board.Type("q\r");

            // After a reset the chip gets every NV's value back, without propagation.
            using (LonNode lns = Node(2, 3))
            {
                lns.Send(0x00);
                HashSet<int> restored = new HashSet<int>();
                while (!restored.Contains(250))
                    restored.Add(lns.Next(0x08, f => f[4] == 0)[2]);
                Assert.Equal(251, restored.Count);
            }
        }

        [Fact]
        public void NodeObjectRequestsHeartbeatsAndReset()
        {
            using (LonNode lns = Node(2, 4))
            {
                // nviRequest [object id, request] -> nvoStatus [object id, flags...]
                lns.WriteNV(0, 0, 0, 0);
                Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0 }, lns.NextNV(136));
                lns.WriteNV(0, 0, 1, 2);
                Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 0 }, lns.NextNV(136));
                lns.WriteNV(0, 0, 2, 5);
                Assert.Equal(new byte[] { 0, 2, 0, 0, 0x10, 0 }, lns.NextNV(136));
                // a request the node object does not serve, and an object that does not exist
                lns.WriteNV(0, 0, 3, 3);
                Assert.Equal(new byte[] { 0, 3, 0x40, 0, 0, 0 }, lns.NextNV(136));
                lns.WriteNV(0, 0, 4, 0);
                Assert.Equal(new byte[] { 0, 4, 0xC0, 0, 0, 0 }, lns.NextNV(136));

                // nvoDateTime every second; nvoAccessInfo (running, firmware 1.0.0, STATUS LED green) and
                // nvoIpAddress as last sent
                byte[] time = lns.NextNV(138, 3);
                Assert.Equal(DateTime.Now.Year, time[0] * 256 + time[1]);
                Assert.Equal(new byte[] { 1, 1, 0, 0 }, new List<byte>(lns.QueryNV(140)).GetRange(0, 4));
                Assert.Equal("01", board.Gpio(44) + board.Gpio(46));
                Assert.Equal(new byte[] { 192, 168, 1, 201, 255, 255, 255, 0, 192, 168, 1, 1 }, lns.QueryNV(139));

                // RQ_RESET on the node object reboots the controller.
                lns.WriteNV(0, 0, 0, 17);
                board.Expect("Rebooting (Lon) ...");
                board.Booted();
            }
        }

        [Fact]
        public void RelayByDOValueAndCommandsWithDelays()
        {
            using (LonNode lns = Node(2, 5))
            {
                // nviDOValue on: at once, and back off after the return delay (2 s)
                Stopwatch t = Stopwatch.StartNew();
                lns.WriteNV(132, 200, 1);
                Assert.Equal(new byte[] { 200, 1 }, lns.NextNV(250));
                Assert.Equal("1", board.Gpio(73));
                Assert.Equal(new byte[] { 0, 0 }, lns.NextNV(250));
                Assert.InRange(t.ElapsedMilliseconds, 1800, 4000);
                Assert.Equal("0", board.Gpio(73));

                // nviDOOnCmd, then nviDOOffCmd after its off delay (1 s)
                lns.WriteNV(133, 200, 1);
                Assert.Equal(new byte[] { 200, 1 }, lns.NextNV(250));
                t.Restart();
                lns.WriteNV(134, 200, 1);
                Thread.Sleep(500);
                Assert.Equal("1", board.Gpio(73));
                Assert.Equal(new byte[] { 0, 0 }, lns.NextNV(250));
                Assert.InRange(t.ElapsedMilliseconds, 800, 3000);
                Assert.Equal("0", board.Gpio(73));

                // nviDOTglCmd switches the off relay on
                lns.WriteNV(135, 200, 1);
                Assert.Equal(new byte[] { 200, 1 }, lns.NextNV(250));
                Assert.Equal("1", board.Gpio(64));
                Assert.Equal(new byte[] { 0, 0 }, lns.NextNV(250));
            }
        }

        [Fact]
        public void DigitalInputByConfigAndUserValueTypeFromTheChip()
        {
            using (LonNode lns = Node(2, 6))
            {
                // The network gives nvoDIUserValue[0] a user type of 4 bytes (CP 3, SCPTnvType);
                // the firmware reads the CPs again 1 s after the chip reports the change.
                byte[] type = new byte[19];
                type[8] = 3;
                type[10] = 1;
                type[12] = 4;
                byte[] cp = new byte[21];
                cp[0] = 3;
                cp[1] = 19;
                type.CopyTo(cp, 2);
                lns.Send(0x0B, cp);
                Thread.Sleep(2000);

                File.WriteAllText(Path.Combine(board.Run, "gpio", "74"), "1");
                Assert.Equal(new byte[] { 101, 1 }, lns.NextNV(246));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, lns.NextNV(248));
                Assert.Equal("1", board.Gpio(60));

                File.WriteAllText(Path.Combine(board.Run, "gpio", "74"), "0");
                Assert.Equal(new byte[] { 0, 0 }, lns.NextNV(246));
                Assert.Equal(new byte[] { 5, 6, 7, 8 }, lns.NextNV(248));
            }
        }

        [Fact]
        public void FileTransferOfSettingsDriverFilesAndFirmware()
        {
            using (LonNode tool = Node(3, 1))
            {
                // F12 export: FileInfo writes sys_config.xml, a Get reads it and removes it.
                byte[] info = Ftp(tool, 0x01, 0x04, 0, 1);
                Assert.Equal(new byte[] { 0x01, 0x29, 0, 1, 0 }, new List<byte>(info).GetRange(0, 5));
                Assert.Equal("Sys Config", Encoding.ASCII.GetString(info, 9, 32).TrimEnd('\0'));
                string sys = Encoding.ASCII.GetString(Get(tool, 1));
                for (int i = 0; (i < 20) && File.Exists(board.ConfigFile("sys_config.xml")); i++)
                    Thread.Sleep(100);
                Assert.Equal(info[5] << 24 | info[6] << 16 | info[7] << 8 | info[8], sys.Length);
                Assert.Contains("<HTTPPort>" + board.HttpPort + "</HTTPPort>", sys);
                Assert.False(File.Exists(board.ConfigFile("sys_config.xml")));

                // F12 import
                Put(tool, 1, Encoding.ASCII.GetBytes(sys.Replace("<SysLogDays>180</SysLogDays>", "<SysLogDays>77</SysLogDays>")));
                board.Expect("sys_config.xml] uploaded.");
                board.Type("2\r");
                Assert.Contains("[77 day(s)]", board.Expect("[6]"));
                board.Type("q\r");

                string[,] files =
                {
                    { "lon_config.xml", LonWorksBoard.LonConfig },
                    { "com1_driver.xml", "<Aperio><Enable>0</Enable></Aperio>" },
                    { "com2_driver.xml", "<Osdp><Enable>0</Enable></Osdp>" },
                    { "tbs_driver.xml", "<TBSDriver><Enable>0</Enable></TBSDriver>" },
                };
                for (int i = 0; i < 4; i++)
                {
                    byte[] content = Encoding.ASCII.GetBytes(files[i, 1]);
                    Put(tool, 2 + i, content);
                    board.Expect(files[i, 0] + "] uploaded.");
                    Assert.Equal(content, Get(tool, 2 + i));
                }

                byte[] firmware = new byte[200];
                Put(tool, 0, firmware);
                Assert.Equal(firmware, File.ReadAllBytes(Path.Combine(board.Run, "fw_update")));
            }
        }

        [Fact]
        public void FileTransferErrors()
        {
            using (LonNode tool = Node(3, 2), other = Node(3, 3))
            {
                Assert.Equal(Result(1), Ftp(tool, 0x01, 0x05, 0, 1));
                Assert.Equal(Result(2), Ftp(tool, 0x01, 0x04, 0, 6));
                Assert.Equal(Result(2), Ftp(tool, 0x03, 0x04, 0, 6));
                // fw_update can only be written
                Assert.Equal(Result(3), Ftp(tool, 0x03, 0x04, 0, 0));

                // A Put of sys_config.xml that stops after its first packet: a second transfer is
                // refused while it runs, and 5 s later it is aborted and the file rolled back.
                Ftp(tool, 0x01, 0x04, 0, 1);
                string sys = File.ReadAllText(board.ConfigFile("sys_config.xml"));
                Assert.Equal(Result(0), Ftp(tool, 0x02, 0x04, 0, 1));
                Assert.Equal(Result(0), Ftp(tool, 0x04, 0x05, 1, (byte)'<', (byte)'x'));
                Assert.Equal(Result(4), Ftp(other, 0x03, 0x04, 0, 2));
                Stopwatch t = Stopwatch.StartNew();
                while (File.Exists(Path.Combine(board.Run, "lwftp.backup")) && (t.ElapsedMilliseconds < 10000))
                    Thread.Sleep(100);
                Assert.InRange(t.ElapsedMilliseconds, 4000, 9000);
                Assert.Equal(sys, File.ReadAllText(board.ConfigFile("sys_config.xml")));
                Assert.Equal(File.ReadAllBytes(board.ConfigFile("lon_config.xml")), Get(other, 2));
            }
        }

        /// <summary>Sends an LWFTP message and returns the firmware's answer to this node.</summary>
        static byte[] Ftp(LonNode tool, params byte[] data)
        {
            tool.Message(LWFTP, data);
            return tool.Reply();
        }

        static byte[] Result(byte result)
        {
            return new byte[] { 0x00, 0x03, result };
        }

        /// <summary>An LWFTP Get: each packet [04, len, seq|EOF, data] is acknowledged with Ok.</summary>
        static byte[] Get(LonNode tool, int index)
        {
            List<byte> content = new List<byte>();
            byte[] packet = Ftp(tool, 0x03, 0x04, 0, (byte)index);
            while (true)
            {
                Assert.Equal(0x04, packet[0]);
                content.AddRange(new List<byte>(packet).GetRange(3, packet.Length - 3));
                if ((packet[2] & 0x80) != 0)
                    break;
                packet = Ftp(tool, Result(0));
            }
            tool.Message(LWFTP, Result(0));
            return content.ToArray();
        }

        /// <summary>An LWFTP Put in packets of 80 bytes, sequence numbers from 1.</summary>
        static void Put(LonNode tool, int index, byte[] content)
        {
            Assert.Equal(Result(0), Ftp(tool, 0x02, 0x04, 0, (byte)index));
            int at = 0, seq = 1;
            do
            {
                int n = Math.Min(80, content.Length - at);
                byte[] packet = new byte[n + 3];
                packet[0] = 0x04;
                packet[1] = (byte)packet.Length;
                packet[2] = (byte)((seq++ & 0x0F) | ((at + n == content.Length) ? 0x80 : 0));
                Array.Copy(content, at, packet, 3, n);
                Assert.Equal(Result(0), Ftp(tool, packet));
                at += n;
            }
            while (at < content.Length);
        }
    }
}
