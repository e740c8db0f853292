using System;
using System.Data.SQLite;
using System.IO;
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
    /// default state on and an Aperio lock on COM1 (the OS port COM2, played by the hub stand-in).
    /// The USER LED is seen by the gateway's tests.
    /// </summary>
    public class HousekeepingTests : IClassFixture<HousekeepingTests.LedBoard>
    {
        public class LedBoard : Board
        {
            public LedBoard() : base(false)
            {
                Config("lon_config.xml", "<LONConfig><LMObj Name=\"DO\"><Config><DefState>1</DefState></Config></LMObj></LONConfig>");
                Config("com1_driver.xml", AperioLock);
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

        [Fact]
        public void ConfigFileWatcherReloadsTheDriver()
        {
            // What the firmware sends on the OS port COM3, where no device answers
            MemoryStream polls = new MemoryStream();
            FileStream port = new FileStream(Path.Combine(board.Run, "COM3.peer"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            new Thread(() =>
            {
                byte[] buf = new byte[256];
                try
                {
                    for (int n; (n = port.Read(buf, 0, buf.Length)) > 0; )
                        lock (polls)
                            polls.Write(buf, 0, n);
                }
                catch
                {
                }
            }) { IsBackground = true }.Start();

            board.Config("com2_driver.xml", AperioLock);
            board.Expect("com2_driver.xml] uploaded.", 10);
            // The COM2 driver now polls its lock
            for (int i = 0; i < 100 && polls.Length == 0; i++)
                Thread.Sleep(50);
            Assert.True(polls.Length > 0);

            // A deleted file is not made again, nor read as an upload
            string file = Path.Combine(board.Run, "config", "com2_driver.xml");
            File.Delete(file);
            Thread.Sleep(3000);
            Assert.False(File.Exists(file));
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
        public void ComLedIsGreenWithRepliesAndRedWithout()
        {
            WaitPins(54, "1", 52, "0");
            board.Device("COM2", "silent 1 on");
            WaitPins(52, "1", 54, "0");
            board.Device("COM2", "silent 1 off");
            WaitPins(54, "1", 52, "0");
        }

        [Fact]
        public void StatusLedIsOrangeWhileAConfigFileIsWrong()
        {
            WaitPins(44, "0", 46, "1");
            board.Config("tbs_driver.xml", "<NoDriver/>");
            board.Expect("Wrong config file format", 10);
            WaitPins(44, "1", 46, "1");
            board.Config("tbs_driver.xml", "<TBSDriver><Enable>0</Enable></TBSDriver>");
            WaitPins(44, "0", 46, "1");
        }
    }
}
