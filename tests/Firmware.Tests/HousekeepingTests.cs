using System;
using System.Data.SQLite;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;
using ZallaNex;

namespace Firmware.Tests
{
    /// <summary>The daily clean-up tasks, run by the periodic task in this process.</summary>
    public class DailyTaskTests
    {
        [Fact]
        public void DailyTasksCleanTheLogAndTheAccessEventsPastTheirRetention()
        {
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
            FileSystem.Initialize();
            SysLog.Initialize();
            // The access database's password comes from the board's MAC address
            Assert.Equal(0, SysConfig.Initialize());
            Assert.True(FilesSQL.Initialize() >= 0);
            SysConfig.SetLogMaxDays(2);
            SysConfig.SetAccessEventMaxDays(2);

            SysLog.Write(SysLog.LogType.Info, "Test", "recent");
            using (SQLiteConnection conn = new SQLiteConnection("data source=" + FileSystem.LOG_DB_NAME))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("INSERT INTO TLog (Time, Type, Module, Msg) VALUES (@t, 1, 'Test', 'old')", conn);
                cmd.Parameters.AddWithValue("@t", DateTime.Now.AddDays(-3).Ticks);
                cmd.ExecuteNonQuery();
            }
            FilesSQL.EventsSQL.Initialize(true);
            Event old = new Event(255, Event.EvtCode.Reset, null);
            old.Time = DateTime.Now.AddDays(-3);
            FilesSQL.EventsSQL.Add(old);
            FilesSQL.EventsSQL.Add(new Event(255, Event.EvtCode.Reset, null));

            // Program's two tasks, at a time of day already reached, as 23:00 and 23:10 are for a
            // board that runs past them: each runs on the next tick.
            Assert.Equal(0, PeriodicTask.Initialize());
            PeriodicTask.AddTask("Clean SysLog", TimeSpan.Zero, new PeriodicTask.TaskCallback(SysLog.DeleteOldEntries));
            PeriodicTask.AddTask("Clean Access Events", TimeSpan.Zero, new PeriodicTask.TaskCallback(FilesSQL.EventsSQL.DeleteOldEvents));
            try
            {
                for (int i = 0; i < 50 && FilesSQL.EventsSQL.Count != 1; i++)
                    Thread.Sleep(100);
                Assert.Equal(1, FilesSQL.EventsSQL.Count);
                Assert.DoesNotContain(SysLog.GetLogs(0, 1000), l => l.msg == "old");
                Assert.Contains(SysLog.GetLogs(0, 1000), l => l.msg == "recent");
            }
            finally
            {
                PeriodicTask.Shutdown();
            }
        }
    }

    /// <summary>
    /// The watcher of the configuration files and the LEDs, on one board started with the relay's
    /// default state on and an Aperio lock on COM1 (the OS port COM2).
    /// </summary>
    public class HousekeepingTests : IClassFixture<HousekeepingTests.LedBoard>
    {
        public class LedBoard : Board
        {
            public LedBoard() : base(false)
            {
                Directory.CreateDirectory(Path.Combine(Run, "config"));
                File.WriteAllText(Path.Combine(Run, "config", "lon_config.xml"), "<LONConfig><LMObj Name=\"DO\"><Config><DefState>1</DefState></Config></LMObj></LONConfig>");
                File.WriteAllText(Path.Combine(Run, "config", "com1_driver.xml"), AperioLock);
                // A gateway that stops talking counts as gone after 2 s
                SetRegistry("software/omnibus", "OmniGTWTimeout", "int", "2000");
                Start();
                Expect("cmd> ", 120);
            }
        }

        const string AperioLock = "<Aperio><Format>0</Format><Locks><Lock Addr=\"1\"><Gate>0</Gate><Reader>0</Reader></Lock></Locks></Aperio>";
        readonly Board board;

        public HousekeepingTests(LedBoard board)
        {
            this.board = board;
        }

        void SetPin(int pin, string level)
        {
            File.WriteAllText(Path.Combine(board.Run, "gpio", pin.ToString()), level);
        }

        /// <summary>Waits up to 10 s for pins to show levels, e.g. (44, "1", 46, "0").</summary>
        void WaitPins(params object[] pinLevels)
        {
            Func<bool> shown = () =>
            {
                for (int i = 0; i < pinLevels.Length; i += 2)
                    if (board.Gpio((int)pinLevels[i]) != (string)pinLevels[i + 1])
                        return false;
                return true;
            };
            for (int i = 0; i < 200 && !shown(); i++)
                Thread.Sleep(50);
            Assert.True(shown(), "pins " + string.Join(",", pinLevels));
        }

        /// <summary>Reads the device side of a serial port in the background; with echo, sends each read back.</summary>
        MemoryStream Listen(string port, bool echo)
        {
            MemoryStream received = new MemoryStream();
            string peer = Path.Combine(board.Run, port + ".peer");
            FileStream from = new FileStream(peer, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            FileStream to = new FileStream(peer, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            new Thread(() =>
            {
                byte[] buf = new byte[256];
                try
                {
                    for (int n; (n = from.Read(buf, 0, buf.Length)) > 0; )
                    {
                        lock (received)
                            received.Write(buf, 0, n);
                        if (echo)
                        {
                            to.Write(buf, 0, n);
                            to.Flush();
                        }
                    }
                }
                catch
                {
                }
            }) { IsBackground = true }.Start();
            return received;
        }

        [Fact]
        public void ConfigFileWatcherReloadsTheDriver()
        {
            MemoryStream polls = Listen("COM3", false);
            string file = Path.Combine(board.Run, "config", "com2_driver.xml");
            File.WriteAllText(file, AperioLock);

            board.Expect("com2_driver.xml] uploaded.", 10);
            // The COM2 driver now polls its lock, on the OS port COM3
            for (int i = 0; i < 100 && polls.Length == 0; i++)
                Thread.Sleep(50);
            Assert.True(polls.Length > 0);
        }

        [Fact]
        public void DiAndRelayLedsMirrorTheirPins()
        {
            WaitPins(73, "1", 64, "1");
            SetPin(74, "1");
            WaitPins(60, "1", 62, "0");
            SetPin(74, "0");
            SetPin(72, "1");
            WaitPins(60, "0", 62, "1");
            SetPin(72, "0");
            WaitPins(62, "0");
        }

        [Fact]
        public void UserLedIsGreenWhileTheGatewayIsConnected()
        {
            using (TcpClient gateway = new TcpClient("127.0.0.1", board.GtwPort))
            {
                // KEEP_ALIVE, then the answer to the challenge with the default key
                NetworkStream s = gateway.GetStream();
                DateTime now = DateTime.Now;
                s.Write(new byte[] { 0x02, (byte)(now.Year - 1900), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second }, 0, 7);
                byte[] challenge = new byte[17], answer = new byte[17];
                for (int n = 0; n < 17; )
                    n += s.Read(challenge, n, 17 - n);
                answer[0] = 0xF1;
                using (Aes aes = Aes.Create())
                {
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.None;
                    aes.CreateEncryptor(Encoding.ASCII.GetBytes("AUTH_KEY_16CHARS"), null).TransformBlock(challenge, 1, 16, answer, 1);
                }
                s.Write(answer, 0, 17);
                WaitPins(50, "1", 48, "0");
            }
            WaitPins(50, "0", 48, "0");
        }

        [Fact]
        public void ComLedIsRedWithoutRepliesAndGreenWithThem()
        {
            // The lock on COM1 does not answer
            WaitPins(52, "1", 54, "0");
            // A reply in the bus's frame format: the request itself, sent back
            Listen("COM2", true);
            WaitPins(52, "0", 54, "1");
        }

        [Fact]
        public void StatusLedIsOrangeWhileAConfigFileIsWrong()
        {
            WaitPins(44, "0", 46, "1");
            string file = Path.Combine(board.Run, "config", "tbs_driver.xml");
            File.WriteAllText(file, "<NoDriver/>");
            board.Expect("Wrong config file format", 10);
            WaitPins(44, "1", 46, "1");
            File.WriteAllText(file, "<TBSDriver><Enable>0</Enable></TBSDriver>");
            WaitPins(44, "0", 46, "1");
        }
    }
}
