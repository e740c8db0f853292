using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace Firmware.Tests
{
    /// <summary>
    /// A gateway host on the firmware's gateway port: one message at a time, each answered before
    /// the next; the firmware's AES-128 challenge is answered with the key.
    /// </summary>
    public class Gateway
    {
        public static readonly byte[] Key = Encoding.ASCII.GetBytes("AUTH_KEY_16CHARS");
        readonly int port;
        Socket s;

        public Gateway(int port)
        {
            this.port = port;
        }

        /// <summary>Sends one message; the reply, or null when none comes within the time.</summary>
        public byte[] Raw(byte[] msg, int ms = 2000)
        {
            s.Send(msg);
            if (!s.Poll(ms * 1000, SelectMode.SelectRead))
                return null;
            byte[] buf = new byte[256];
            int n = s.Receive(buf);
            if (n == 0)
                throw new SocketException((int)SocketError.ConnectionReset);
            Array.Resize(ref buf, n);
            return buf;
        }

        /// <summary>Raw, and the challenge answered when the firmware sends one.</summary>
        public byte[] Exchange(params byte[] msg)
        {
            byte[] r = Raw(msg);
            return (r != null && r[0] == 0xF0) ? Raw(Answer(r)) : r;
        }

        /// <summary>Exchange on a session; a new link with its keep-alive when the firmware closed the last.</summary>
        public byte[] Send(params byte[] msg)
        {
            if (s == null || Closed(0))
                Connect(true);
            return Exchange(msg);
        }

        /// <summary>A new link (taken once the firmware is done with the last one), opened by a keep-alive if asked.</summary>
        public void Connect(bool keepAlive)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    if (s != null)
                        s.Close();
                    s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    s.Connect(IPAddress.Loopback, port);
                    if (!keepAlive || Exchange(KeepAlive())?[0] == 0x01)
                        return;
                }
                catch (SocketException) when (i < 100)
                {
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>True when the firmware has closed the link within the time.</summary>
        public bool Closed(int seconds)
        {
            return s.Poll(seconds * 1000000, SelectMode.SelectRead) && s.Available == 0;
        }

        public static byte[] Answer(byte[] challenge, byte[] key = null)
        {
            byte[] a = new byte[17];
            a[0] = 0xF1;
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.CreateEncryptor(key ?? Key, null).TransformBlock(challenge, 1, 16, a, 1);
            }
            return a;
        }

        /// <summary>A message from bytes (int), u16, u32, u64, dates (year-1900, month, day, hour, minute) and byte arrays.</summary>
        public static byte[] Msg(params object[] parts)
        {
            List<byte> m = new List<byte>();
            foreach (object p in parts)
            {
                if (p is byte[] b) m.AddRange(b);
                else if (p is DateTime t) m.AddRange(new[] { (byte)(t.Year - 1900), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute });
                else if (p is ushort u) m.AddRange(BitConverter.GetBytes(u));
                else if (p is uint i) m.AddRange(BitConverter.GetBytes(i));
                else if (p is ulong l) m.AddRange(BitConverter.GetBytes(l));
                else m.Add(Convert.ToByte(p));
            }
            return m.ToArray();
        }

        public static byte[] Ok(int cmd, int result = 0)
        {
            return new byte[] { 0x00, (byte)cmd, (byte)result };
        }

        public static byte[] KeepAlive()
        {
            DateTime now = DateTime.Now;
            return Msg(0x02, now, now.Second);
        }

        /// <summary>Gate configuration 0x03; all alarms and events on.</summary>
        public static byte[] Gate(int gate, int function, int idMode = 2, int idMode2 = 2, int level = 0, int unlock = 1, int maxOpen = 10,
            int maxTransaction = 10, int preAlarm = 0, int silent = 0, int apb = 0, int apbTime = 0, int maxPinError = 3, int pinLockTime = 60)
        {
            return Msg(0x03, gate, function, idMode, idMode2, level, level, (ushort)unlock, (ushort)maxOpen, (ushort)maxTransaction,
                (ushort)preAlarm, (ushort)0x3F, 0xFFFFFFFFu, silent, apb, (ushort)apbTime, maxPinError, (ushort)pinLockTime);
        }

        /// <summary>Badge insert 0x04, valid from 2000 to 2099; the same timetable and exception on every reader.</summary>
        public static byte[] Badge(ulong nr, uint pin = 0, int readers = 0xFFFF, int level = 0, int timetable = 0, int exception = 0,
            int options = 0, DateTime? from = null)
        {
            List<object> ids = new List<object>();
            for (int i = 0; i < 32; i++)
                ids.Add((ushort)(i < 16 ? timetable : exception));
            return Msg(0x04, nr, pin, (ushort)readers, from ?? new DateTime(2000, 1, 1), new DateTime(2099, 1, 1), (ushort)options, level, Msg(ids.ToArray()));
        }

        /// <summary>Timetable insert 0x08: intervals of (from hour, from minute, to hour, to minute, day mask).</summary>
        public static byte[] Timetable(int id, params int[] intervals)
        {
            byte[] m = Msg(0x08, (ushort)id, new byte[80]);
            for (int i = 0; i < intervals.Length; i++)
                m[3 + i] = (byte)intervals[i];
            return m;
        }

        /// <summary>Exception insert 0x0C: the first interval, enabled or not.</summary>
        public static byte[] Exception(int id, DateTime from, DateTime to, bool enabled)
        {
            return Msg(0x0C, (ushort)id, from, to, new byte[150], enabled ? 1 : 0, 0);
        }

        /// <summary>Festivity insert 0x10: a day, from and to hour:minute on it.</summary>
        public static byte[] Festivity(int id, DateTime from, DateTime to, bool periodic)
        {
            return Msg(0x10, (ushort)id, from, to.Hour, to.Minute, periodic ? 1 : 0);
        }
    }

    /// <summary>
    /// The board of the gateway and access-control tests, one for both classes. Its readers give
    /// facility code 123 and a 5-digit badge; gate 1 has door feedback, gate 3 watches reader 1.
    /// </summary>
    public class Controller : Board
    {
        public readonly Gateway Gtw;

        public Controller() : base(false)
        {
            SetRegistry("software/omnibus", "OmniGTWTimeout", "int", "5000");
            string gates = "";
            for (int gate = 0; gate < 4; gate++)
                gates += string.Format("<LMObj Name=\"Gate\" Id=\"{0}\"><BadgeFormat Id=\"0\">FFFBBBBB</BadgeFormat><BadgeFormat Id=\"1\">FFFBBBBB</BadgeFormat>" +
                    "<FacilityCodes><FC>123</FC></FacilityCodes><GateConfig>{1}</GateConfig></LMObj>", gate,
                    gate == 1 ? "<UseFb>1</UseFb><NoTransitAlmDuration>10</NoTransitAlmDuration>" : gate == 3 ? "<CommControl><Timeout>2</Timeout><Reader1>1</Reader1></CommControl>" : "");
            Directory.CreateDirectory(Path.Combine(Run, "config"));
            File.WriteAllText(Path.Combine(Run, "config", "lon_config.xml"), "<LONConfig>" + gates + "</LONConfig>");
            Start();
            Expect("cmd> ", 90);
            Settle();
            Gtw = new Gateway(GtwPort);
        }

        /// <summary>Waits until the firmware has sent the NV updates it queues at its start (1 s with none but the clock's and the host info's).</summary>
        public void Settle()
        {
            using (LonNode node = new LonNode(LonNetPort, 2, 99))
                try
                {
                    while (true)
                        node.Next(0x08, f => f[2] != 138 && f[2] != 140, 1);
                }
                catch (TimeoutException)
                {
                }
        }

        /// <summary>Types a command line; what the console printed up to its next prompt.</summary>
        public string Cmd(string line, string prompt = "cmd> ")
        {
            Type(line + "\r");
            return Expect(prompt);
        }

        /// <summary>Answers a "press any key" with a key that leaves no line behind.</summary>
        public string AnyKey()
        {
            Type(" ");
            return Expect("cmd> ");
        }

        /// <summary>The level of a pin once it is the expected one, or after 3 s.</summary>
        public string Pin(int pin, string expected)
        {
            for (int i = 0; i < 30 && Gpio(pin) != expected; i++)
                Thread.Sleep(100);
            return Gpio(pin);
        }

        /// <summary>A view of the access menu (5): its first page, or as many as the keys page on.</summary>
        public string View(string keys)
        {
            Cmd("5");
            Type(keys + "x");
            string page = Expect("cmd> ");
            Cmd("q");
            return page;
        }
    }

    [CollectionDefinition("Controller")]
    public class ControllerCollection : ICollectionFixture<Controller>
    {
    }

    /// <summary>The gateway's protocol, from its TCP side.</summary>
    [Collection("Controller")]
    public class GatewayTests
    {
        readonly Controller board;
        readonly Gateway gtw;

        public GatewayTests(Controller board)
        {
            this.board = board;
            gtw = board.Gtw;
        }

        [Fact]
        public void KeepAliveOpensTheSessionAndItsAbsenceClosesTheLink()
        {
            gtw.Send(Gateway.KeepAlive());
            Stopwatch idle = Stopwatch.StartNew();
            Assert.True(gtw.Closed(10));
            Assert.InRange(idle.Elapsed.TotalSeconds, 4.5, 7);
            Assert.Equal("0", board.Pin(50, "0"));   // USER LED

            // A new link does nothing before its keep-alive: the firmware listens again a second after closing
            Thread.Sleep(1000);
            gtw.Connect(false);
            Assert.Null(gtw.Exchange(0x15));
            board.Cmd("5");
            board.Cmd("7", ": "); board.Cmd("5", ": "); board.Cmd("y", "OK"); board.AnyKey(); board.Cmd("q");

            byte[] state = gtw.Exchange(Gateway.KeepAlive());
            Assert.Equal(29, state.Length);
            Assert.Equal(new byte[] { 0x01, 0, 1, 0, 0 }, state.Take(5));   // FS_STATE, FW 1.0.0
            Assert.Equal(16, state[5] & 16);   // festivity table initialized
            Assert.Equal(0, state[13] + state[14]);
            Assert.Equal("1", board.Pin(50, "1"));
            Assert.Contains("OmniGTW IP address      : 127.0.0.1", board.Cmd("3") + board.Cmd("s", "time : "));
            board.AnyKey(); board.Cmd("q");

            Assert.Equal(0, gtw.Exchange(Gateway.KeepAlive())[5]);   // flags reported once
        }

        [Fact]
        public void ChallengeIsAnsweredWithTheKeyAndWithoutAKeyCommandsRunAtOnce()
        {
            gtw.Send(Gateway.KeepAlive());
            byte[] challenge = gtw.Raw(new byte[] { 0x15 });
            Assert.Equal(17, challenge.Length);
            Assert.Equal(0xF0, challenge[0]);
            Assert.Null(gtw.Raw(Gateway.Answer(challenge, Encoding.ASCII.GetBytes("WRONG_KEY_16CHAR")), 1000));
            challenge = gtw.Raw(new byte[] { 0x15 });
            Assert.Equal(0x16, gtw.Raw(Gateway.Answer(challenge))[0]);

            board.Cmd("3");
            board.Cmd("9", ": "); board.Cmd("y", "changed."); board.AnyKey();
            Assert.Equal(0x16, gtw.Raw(new byte[] { 0x15 })[0]);
            board.Cmd("9", ": "); board.Cmd("y", ": "); board.Cmd("AUTH_KEY_16CHARS", "changed."); board.AnyKey(); board.Cmd("q");
            Assert.Equal(0xF0, gtw.Raw(new byte[] { 0x15 })[0]);
        }

        [Fact]
        public void WrongLengthAndCommandsDuringABulkSequenceAreRefused()
        {
            Assert.Equal(Gateway.Ok(0x02, 5), gtw.Send(0x02, 1, 2, 3));
            Assert.Equal(Gateway.Ok(0x04, 5), gtw.Send(0x04, 1, 2, 3));
            Assert.Equal(Gateway.Ok(0x03, 4), gtw.Send(Gateway.Gate(8, 1)));

            Assert.Equal(Gateway.Ok(0x06), gtw.Send(0x06));
            Assert.Equal(Gateway.Ok(0x04), gtw.Send(Gateway.Badge(7)));
            Assert.Equal(Gateway.Ok(0x08, 1), gtw.Send(Gateway.Timetable(1)));
            Assert.Equal(Gateway.Ok(0x05, 1), gtw.Send(Gateway.Msg(0x05, 7UL)));
            Assert.Equal(Gateway.Ok(0x03, 1), gtw.Send(Gateway.Gate(0, 1)));
            Assert.Equal(Gateway.Ok(0x15, 1), gtw.Send(0x15));

            // 3 s without an insert ends the sequence unapplied
            board.Expect("Badges update - Sequence aborted !", 5);
            Assert.Equal(Gateway.Ok(0x05), gtw.Send(Gateway.Msg(0x05, 7UL)));
        }

        [Fact]
        public void GateConfigurationIsStored()
        {
            Assert.Equal(Gateway.Ok(0x03), gtw.Send(Gateway.Gate(5, 3, idMode: 4, idMode2: 5, level: 7, unlock: 9, apb: 2, apbTime: 30)));
            string gate = board.View("1\r\r\r\r\r\r");
            Assert.Contains("Gate ID                     : 5", gate);
            Assert.Contains("Function                    : Locked", gate);
            Assert.Contains("ID Mode [0]                 : BadgePin", gate);
            Assert.Contains("ID Mode [1]                 : DoubleBadge", gate);
            Assert.Contains("Access level [1]            : 7", gate);
            Assert.Contains("Unlock Time (sec)           : 9", gate);
            Assert.Contains("Local APB                   : Time", gate);
            Assert.Contains("Local APB Time (sec)        : 30", gate);
        }

        [Fact]
        public void BadgesSingleAndBulk()
        {
            Assert.Equal(Gateway.Ok(0x06), gtw.Send(0x06));
            foreach (ulong nr in new ulong[] { 11, 12, 13 })
                Assert.Equal(Gateway.Ok(0x04), gtw.Send(Gateway.Badge(nr)));
            Assert.Equal(Gateway.Ok(0x07), gtw.Send(0x07));
            Assert.Equal(3, gtw.Send(Gateway.KeepAlive())[7]);   // the table replaced

            Assert.Equal(Gateway.Ok(0x04), gtw.Send(Gateway.Badge(14, pin: 4321, readers: 0x0003, level: 5, timetable: 2, exception: 3)));
            Assert.Equal(Gateway.Ok(0x04), gtw.Send(Gateway.Badge(14, pin: 1234, readers: 0x0003, level: 5, timetable: 2, exception: 3)));
            byte[] noDate = Gateway.Badge(15);
            noDate[16] = 0;   // valid from month 0: an invalid argument, and the link stays
            Assert.Equal(Gateway.Ok(0x04, 4), gtw.Send(noDate));
            Assert.Equal(Gateway.Ok(0x05), gtw.Send(Gateway.Msg(0x05, 11UL)));
            Assert.Equal(3, gtw.Send(Gateway.KeepAlive())[7]);

            string badges = board.View("2\r");
            Assert.Contains("Badge Count  : 3", badges);
            Assert.DoesNotContain("BadgeNr : 11,", badges);
            Assert.Contains("BadgeNr : 14, PIN : 1234, ReaderMask : 3, Options : 0, Access Level : 5", badges);
            Assert.Contains("TimeTable IDs : [2] [2] [2] [2] [2] [2] [2] [2] ", badges);
            Assert.Contains("Exception IDs : [3] [3] [3] [3] [3] [3] [3] [3] ", badges);
        }

        [Fact]
        public void TimetablesSingleAndBulk()
        {
            Assert.Equal(Gateway.Ok(0x0A), gtw.Send(0x0A));
            Assert.Equal(Gateway.Ok(0x08), gtw.Send(Gateway.Timetable(21)));
            Assert.Equal(Gateway.Ok(0x08), gtw.Send(Gateway.Timetable(22)));
            Assert.Equal(Gateway.Ok(0x0B), gtw.Send(0x0B));
            Assert.Equal(Gateway.Ok(0x08), gtw.Send(Gateway.Timetable(23, 8, 0, 12, 30, 0x3E, 14, 0, 18, 0, 0x80)));
            Assert.Equal(Gateway.Ok(0x09), gtw.Send(Gateway.Msg(0x09, (ushort)21)));
            Assert.Equal(2, gtw.Send(Gateway.KeepAlive())[9]);

            string tables = board.View("3\r\r");
            Assert.DoesNotContain("TimeTabe ID : 21", tables);
            Assert.Contains("TimeTabe ID : 23", tables);
            Assert.Contains("From : 08:00:00, To : 12:30:00, Day Mask = 3E", tables);
            Assert.Contains("From : 14:00:00, To : 18:00:00, Day Mask = 80", tables);
        }

        [Fact]
        public void ExceptionsSingleAndBulk()
        {
            DateTime from = new DateTime(2030, 12, 24, 8, 0, 0), to = new DateTime(2030, 12, 26, 18, 0, 0);
            Assert.Equal(Gateway.Ok(0x0E), gtw.Send(0x0E));
            Assert.Equal(Gateway.Ok(0x0C), gtw.Send(Gateway.Exception(31, from, to, false)));
            Assert.Equal(Gateway.Ok(0x0F), gtw.Send(0x0F));
            Assert.Equal(Gateway.Ok(0x0C), gtw.Send(Gateway.Exception(32, from, to, true)));
            DateTime last = new DateTime(2031, 1, 2, 8, 0, 0);   // the 16th interval, enabled in the second mask byte
            Assert.Equal(Gateway.Ok(0x0C), gtw.Send(Gateway.Msg(0x0C, (ushort)33, new byte[150], last, last.AddHours(1), 0, 0x80)));
            Assert.Equal(Gateway.Ok(0x0D), gtw.Send(Gateway.Msg(0x0D, (ushort)31)));
            Assert.Equal(2, gtw.Send(Gateway.KeepAlive())[11]);

            string exceptions = board.View("4\r\r");
            Assert.Contains("Exception ID : 32", exceptions);
            Assert.Contains("Enabled = True", exceptions);
            Assert.Contains("From : " + last + ", To : " + last.AddHours(1) + ", Enabled = True", exceptions);
        }

        [Fact]
        public void FestivitiesSingleAndBulk()
        {
            DateTime from = new DateTime(2031, 5, 1, 0, 0, 0), to = new DateTime(2031, 5, 1, 23, 59, 0);
            Assert.Equal(Gateway.Ok(0x12), gtw.Send(0x12));
            Assert.Equal(Gateway.Ok(0x10), gtw.Send(Gateway.Festivity(41, from, to, false)));
            Assert.Equal(Gateway.Ok(0x10), gtw.Send(Gateway.Festivity(42, from, to, false)));
            Assert.Equal(Gateway.Ok(0x13), gtw.Send(0x13));
            Assert.Equal(Gateway.Ok(0x10), gtw.Send(Gateway.Festivity(43, from, to, true)));
            Assert.Equal(Gateway.Ok(0x11), gtw.Send(Gateway.Msg(0x11, (ushort)41)));
            Assert.Equal(2, gtw.Send(Gateway.KeepAlive())[13]);

            string festivities = board.View("5\r");
            Assert.DoesNotContain("Festivity ID : 41,", festivities);
            Assert.Contains("Festivity ID : 43, From : " + from, festivities);
            Assert.Contains("Periodic : True", festivities);
        }

        [Fact]
        public void EventsUploadOldestFirstConfirmAndRewind()
        {
            Assert.Equal(Gateway.Ok(0x03), gtw.Send(Gateway.Gate(2, 1)));
            // Every event so far confirmed: none is left to upload
            byte[] ev;
            while ((ev = gtw.Send(0x15))[8] != 0)
                Assert.Equal(Gateway.Ok(0x17), gtw.Send(0x17, 0));
            Assert.Equal(new byte[17], ev.Skip(1));
            Thread.Sleep(1000);   // the rewind date counts whole seconds
            DateTime since = DateTime.Now;
            Thread.Sleep(1000);   // the keep-alives set the firmware's clock to whole seconds: it may be one behind

            Assert.Equal(Gateway.Ok(0x14), gtw.Send(0x14, 2));
            Assert.Equal(Gateway.Ok(0x03), gtw.Send(Gateway.Gate(2, 3)));
            ev = gtw.Send(0x15);
            Assert.Equal(new byte[] { 0x16, (byte)(since.Year - 1900), (byte)since.Month, (byte)since.Day }, ev.Take(4));
            Assert.Equal(new byte[] { 3, 110 }, ev.Skip(7).Take(2));   // gate 2: RemoteOpenCmd
            Assert.Equal(ev, gtw.Send(0x15));   // again until confirmed
            Assert.Equal(Gateway.Ok(0x17), gtw.Send(0x17, 0));
            Assert.Equal(new byte[] { 3, 107, 3 }, gtw.Send(0x15).Skip(7).Take(3));   // GateState Locked
            Assert.Equal(Gateway.Ok(0x17), gtw.Send(0x17, 0));
            Assert.Equal(0, gtw.Send(0x15)[8]);

            Assert.Equal(Gateway.Ok(0x1B), gtw.Send(Gateway.Msg(0x1B, since, since.Second)));
            Assert.Equal(110, gtw.Send(0x15)[8]);
        }

        [Fact]
        public void RebootIsAnsweredThenDone()
        {
            Assert.Equal(Gateway.Ok(0x18), gtw.Send(0x18));
            board.Expect("Rebooting (OmniGTW)", 10);
            board.Expect("cmd> ", 90);
            board.Settle();
            Assert.Equal(0x01, gtw.Send(Gateway.KeepAlive())[0]);
        }
    }
}
