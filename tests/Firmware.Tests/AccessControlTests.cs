using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Firmware.Tests
{
    /// <summary>
    /// Access control: card readers, keypads, buttons and door contacts are LonWorks nodes that
    /// write the firmware's input NVs; its outputs come back as NV updates; the data comes from
    /// the gateway, which also uploads the events.
    /// </summary>
    [Collection("Controller")]
    public class AccessControlTests
    {
        // Input NVs of gate g: reader 2+g (reader 2: +8), keyboard 18+g, exit button 34+g, door 50+g, sabotage 66+g,
        // lock 74+g, remote 90+g, ID mode 98+g, access level 114+g. Outputs: master alarm 141, disabled 142+g,
        // free access 150+g, allowed 158+g, open 166+g, locked 182+g, silent 190+g, left open 198+g, intrusion 206+g,
        // no transit 214+g, sabotage 222+g, communication 230+g, diagnostic 238+g. The relay's nviDOValue is 132.
        static readonly byte[] On = { 200, 1 }, Off = { 0, 0 };
        readonly Controller board;
        readonly Gateway gtw;

        public AccessControlTests(Controller board)
        {
            this.board = board;
            gtw = board.Gtw;
        }

        LonNode Node()
        {
            return new LonNode(board.LonNetPort, 2, 20);
        }

        void Send(params byte[][] msgs)
        {
            foreach (byte[] m in msgs)
                Assert.Equal(Gateway.Ok(m[0]), gtw.Send(m));
        }

        /// <summary>A card at a reader (digits between the start and end marks); the diagnostic it gives, if waited for.</summary>
        static string Card(LonNode node, int gate, int reader, string digits, bool wait = true)
        {
            byte[] d = new byte[40];
            d[0] = 0x0B;
            for (int i = 0; i < digits.Length; i++)
                d[1 + i] = (byte)(digits[i] - '0');
            d[1 + digits.Length] = 0x0F;
            byte[] v = new byte[20];
            for (int i = 0; i < 20; i++)
                v[i] = (byte)(d[2 * i] << 4 | d[2 * i + 1]);
            node.WriteNV(2 + gate + 8 * reader, v);
            return wait ? Diag(node, gate) : null;
        }

        /// <summary>Keys typed at a keypad; the diagnostic they give, if waited for.</summary>
        static string Keys(LonNode node, int gate, int reader, string keys, bool wait = true)
        {
            byte[] v = new byte[31];
            Encoding.ASCII.GetBytes(keys).CopyTo(v, 0);
            node.WriteNV(18 + gate + 8 * reader, v);
            return wait ? Diag(node, gate) : null;
        }

        /// <summary>Waits for the firmware to send this value of its NV; updates still queued from before are passed over.</summary>
        static void Await(LonNode node, int index, byte[] value)
        {
            node.Next(0x08, f => f[2] == index && f[4] == 1 && f.Skip(5).SequenceEqual(value));
        }

        static string Diag(LonNode node, int gate)
        {
            return Encoding.ASCII.GetString(node.NextNV(238 + gate)).TrimEnd('\0');
        }

        /// <summary>Uploads and confirms every event not yet notified.</summary>
        List<byte[]> Events()
        {
            List<byte[]> events = new List<byte[]>();
            byte[] ev;
            while ((ev = gtw.Send(0x15))[8] != 0)
            {
                events.Add(ev);
                gtw.Send(0x17, 0);
            }
            return events;
        }

        /// <summary>Uploads events until there are as many codes as expected (an event may be stored after the diagnostic is sent), and compares them.</summary>
        void ExpectEvents(string codes)
        {
            List<byte[]> events = Events();
            for (Stopwatch w = Stopwatch.StartNew(); events.Count < codes.Split(' ').Length && w.Elapsed.TotalSeconds < 10; Thread.Sleep(100))
                events.AddRange(Events());
            Assert.Equal(codes, Codes(events));
        }

        /// <summary>Event codes; after a slash the deny cause or first-access action, or the new state, mode, level or link status.</summary>
        static string Codes(IEnumerable<byte[]> events)
        {
            return string.Join(" ", events.Select(e => e[8] + (e[8] == 101 || e[8] == 123 ? "/" + e[17] : (e[8] >= 107 && e[8] <= 109) || e[8] == 117 ? "/" + e[9] : "")));
        }

        /// <summary>A gate function set by the gateway; the states of disabled, free access, locked and open after it.</summary>
        byte[] Mode(LonNode node, int function)
        {
            Send(Gateway.Gate(0, function));
            node.NextNV(182);
            return new[] { node.QueryNV(142)[1], node.QueryNV(150)[1], node.QueryNV(182)[1], node.QueryNV(166)[1] };
        }

        [Fact]
        public void BadgeGrantedOpensTheDoorForTheUnlockTime()
        {
            Send(Gateway.Gate(0, 1, unlock: 1), Gateway.Badge(1001));
            Events();
            using (LonNode node = Node())
            {
                Stopwatch unlocked = Stopwatch.StartNew();
                Card(node, 0, 0, "12301001", false);
                Await(node, 166, On);
                // The network binds nvoOpenCmd[0] to the relay: played here by writing what it sends
                node.WriteNV(132, On);
                Assert.Equal("Access Authorized", Diag(node, 0));
                Assert.Equal(On, node.QueryNV(158));
                Assert.Equal("1", board.Pin(73, "1"));
                Await(node, 166, Off);
                Assert.InRange(unlocked.Elapsed.TotalSeconds, 0.9, 5);
                node.WriteNV(132, Off);
                Assert.Equal("0", board.Pin(73, "0"));
            }
            byte[] ev = Events().Single();
            Assert.Equal(new byte[] { 129, 100 }, ev.Skip(7).Take(2));   // gate 0 reader 1: TransitDone
            Assert.Equal(1001UL, BitConverter.ToUInt64(ev, 9));
            Assert.Contains("Sender: Gate[0], Reader[0]  Code: TransitDone", board.View("6\r\r"));
        }

        [Fact]
        public void DeniedInTheOrderTheDecisionChecks()
        {
            DateTime now = DateTime.Now, tomorrow = now.AddDays(1);
            int later = (now.Hour + 2) % 24;
            // Each badge also fails every check after the one that denies it
            Send(Gateway.Gate(0, 1, level: 5, apb: 1),
                Gateway.Timetable(61, later, 0, (later + 1) % 24, 0, 0x7F), Gateway.Timetable(62, 0, 0, 23, 59, 0x7F),
                Gateway.Exception(71, now.AddHours(-1), now.AddHours(1), false), Gateway.Exception(72, now.AddHours(-1), now.AddHours(1), true),
                Gateway.Badge(2001, level: 1, readers: 0, from: tomorrow, exception: 71, timetable: 61),
                Gateway.Badge(2002, level: 5, readers: 0x0002, from: tomorrow, exception: 71, timetable: 61),
                Gateway.Badge(2003, level: 5, from: tomorrow, exception: 71, timetable: 61),
                Gateway.Badge(2004, level: 5, exception: 71, timetable: 61),
                Gateway.Badge(2005, level: 5, timetable: 61),
                Gateway.Badge(2006, level: 5, exception: 72, timetable: 61),
                Gateway.Badge(2007, level: 5, timetable: 62),
                Gateway.Badge(2008, level: 5),
                Gateway.Badge(2009, level: 5, timetable: 69));
            Events();
            using (LonNode node = Node())
            {
                Assert.Equal("Denied - FACILITY CODE", Card(node, 0, 0, "99902001"));
                Assert.Equal("Denied - NOT IN TABLE", Card(node, 0, 0, "12309999"));
                Assert.Equal(Off, node.QueryNV(158));
                Assert.Equal("Denied - ACCESS LEVEL", Card(node, 0, 0, "12302001"));
                Assert.Equal("Denied - NOT IN TABLE", Card(node, 0, 0, "12302002"));
                Assert.Equal("Denied - BADGE NOT ENABLED", Card(node, 0, 0, "12302003"));
                Assert.Equal("Denied - EXCEPTION", Card(node, 0, 0, "12302004"));
                Assert.Equal("Denied - TIMETABLE", Card(node, 0, 0, "12302005"));
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12302006"));   // an enabled exception skips the timetable
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12302007"));
                Send(Gateway.Festivity(81, now.Date, now.Date.AddMinutes(23 * 60 + 59), false));
                Assert.Equal("Denied - TIMETABLE", Card(node, 0, 0, "12302007"));   // on a festivity only its intervals count
                Send(Gateway.Msg(0x11, (ushort)81));
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12302008"));
                Assert.Equal("Denied - ANTI-PASSBACK", Card(node, 0, 0, "12302008"));
                Assert.Equal("Access Authorized", Card(node, 0, 1, "12302008"));
                Assert.Equal("Denied - TIMETABLE", Card(node, 0, 0, "12302009"));   // a timetable that is not there
            }
            ExpectEvents("102 101/1 101/7 101/1 101/6 101/2 101/3 100 100 101/3 100 101/8 100 101/3");
        }

        [Fact]
        public void PinOnlyBadgeThenPinDuressLockoutAndDoubleBadge()
        {
            Send(Gateway.Gate(0, 1, idMode: 3, idMode2: 4, silent: 1, maxPinError: 1),
                Gateway.Badge(3001, pin: 4321), Gateway.Badge(3002, options: 1), Gateway.Badge(3003));
            Events();
            using (LonNode node = Node())
            {
                Assert.Equal("Access Authorized", Keys(node, 0, 0, "4321"));
                Assert.Equal("PIN Unknown", Keys(node, 0, 0, "5555"));
                Card(node, 0, 1, "12303001", false);   // waits for the PIN
                Assert.Equal("Access Authorized", Keys(node, 0, 1, "4321"));
                Card(node, 0, 1, "12303001", false);
                Assert.Equal("Access Authorized", Keys(node, 0, 1, "4322"));   // PIN + 1: duress
                Await(node, 190, On);
                for (int i = 0; i < 2; i++)
                {
                    Card(node, 0, 1, "12303001", false);
                    Assert.Equal("Denied - WRONG PIN", Keys(node, 0, 1, "1111"));
                }
                Card(node, 0, 1, "12303001", false);
                Assert.Equal("Denied - PIN BLOCKED", Keys(node, 0, 1, "4321"));
                Keys(node, 0, 1, "1", false);   // the PIN before the badge: 1 is no duress PIN for a stored PIN 0
                Assert.Equal("Denied - WRONG PIN", Card(node, 0, 1, "12303003"));
                ExpectEvents("100 114 100 100 113 101/4 101/4 101/9 101/4");

                Send(Gateway.Gate(0, 1, idMode: 5));
                Events();
                // The reader's NV holds one card: the second comes once the first is taken, which a read at reader 2 shows
                Card(node, 0, 0, "12303001", false);
                Assert.Equal("Denied - NOT IN TABLE", Card(node, 0, 1, "12309999"));
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12303002"));
                Card(node, 0, 0, "12303001", false);
                Assert.Equal("Denied - NOT IN TABLE", Card(node, 0, 1, "12309999"));
                Assert.Equal("Denied - BADGE VALIDATION", Card(node, 0, 0, "12303003"));
            }
            ExpectEvents("101/1 100 100 101/1 101/5 101/5");
        }

        [Fact]
        public void ExitButtonOpensTheDoor()
        {
            Send(Gateway.Gate(0, 1, idMode: 1, unlock: 1));
            Events();
            using (LonNode node = Node())
            {
                node.WriteNV(34, On);
                Await(node, 166, On);
                Await(node, 166, Off);
            }
            ExpectEvents("115");
        }

        [Fact]
        public void RemoteOpenFromTheGatewayOrTheNetworkOnlyOnANormalGate()
        {
            Send(Gateway.Gate(0, 1, unlock: 1));
            Events();
            using (LonNode node = Node())
            {
                Send(Gateway.Msg(0x14, 0));
                Await(node, 166, On);
                Await(node, 166, Off);
                node.WriteNV(90, On);
                Await(node, 166, On);
                Await(node, 166, Off);
            }
            Send(Gateway.Gate(0, 3));
            Assert.Equal(Gateway.Ok(0x14, 1), gtw.Send(0x14, 0));
            Assert.Equal(Gateway.Ok(0x14, 4), gtw.Send(0x14, 8));
            ExpectEvents("110 110 107/3");
        }

        [Fact]
        public void DoorFeedbackIntrusionLeftOpenAndNoTransit()
        {
            Send(Gateway.Gate(1, 1, unlock: 5, maxOpen: 2, maxTransaction: 3, preAlarm: 2), Gateway.Badge(5001));
            using (LonNode node = Node())
            {
                // Gate 1 busy follows every door update: closed, then open and closed after a grant
                node.WriteNV(51, On);
                Await(node, 175, Off);
                Events();
                Assert.Equal("Access Authorized", Card(node, 1, 0, "12305001"));
                node.WriteNV(51, Off);
                Await(node, 175, On);
                node.WriteNV(51, On);
                Await(node, 167, Off);
                ExpectEvents("116 100 106");

                node.WriteNV(51, Off);
                Await(node, 207, On);
                node.WriteNV(51, On);
                Await(node, 207, Off);
                ExpectEvents("116 105 106");

                // Open past 2 s: the left-open output blinks for 2 s, then the alarm holds it on
                Card(node, 1, 0, "12305001");
                node.WriteNV(51, Off);
                Await(node, 199, On);
                Await(node, 199, Off);
                Await(node, 199, On);
                System.Threading.Thread.Sleep(1000);
                node.WriteNV(51, On);
                Await(node, 199, Off);
                ExpectEvents("116 100 104 106");

                // A grant with no opening within 3 s: no-transit alarm for its duration (1 s)
                Card(node, 1, 0, "12305001");
                Await(node, 215, On);
                Await(node, 215, Off);
                ExpectEvents("103");
            }
        }

        [Fact]
        public void SabotageAndLossOfCommunicationRaiseTheirAlarmsAndTheMasterAlarm()
        {
            Send(Gateway.Gate(1, 1));
            Events();
            using (LonNode node = Node())
            {
                node.WriteNV(67, On);
                Await(node, 223, On);
                node.WriteNV(67, Off);
                Await(node, 223, Off);
                ExpectEvents("112");

                // Gate 3 watches its reader 1: 2 s without a frame from it is a loss of communication
                Send(Gateway.Gate(3, 1));
                Events();
                Await(node, 233, On);
                Await(node, 141, On);
                Card(node, 3, 0, "", false);   // a read error is traffic too
                Await(node, 233, Off);
                Await(node, 141, Off);
                Send(Gateway.Gate(3, 0));
            }
            Assert.StartsWith("117/1 117/0", Codes(Events()));
        }

        [Fact]
        public void GateModesAndTheNetworkOverridesOfIdModeAndAccessLevel()
        {
            Send(Gateway.Badge(1001));
            using (LonNode node = Node())
            {
                Assert.Equal(new byte[] { 1, 0, 0, 0 }, Mode(node, 0));   // not used: disabled
                Assert.Equal(new byte[] { 0, 0, 0, 0 }, Mode(node, 1));
                Assert.Equal(new byte[] { 0, 1, 0, 1 }, Mode(node, 2));   // free access: held open
                Assert.Equal(new byte[] { 0, 0, 1, 0 }, Mode(node, 3));
                Assert.Equal("Gate Free Access or Locked", Card(node, 0, 0, "12301001"));
                Assert.Equal(new byte[] { 0, 0, 0, 0 }, Mode(node, 4));   // first access: the first grant holds it open
                Events();
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12301001"));
                Assert.Equal(1, node.QueryNV(150)[1]);
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12301001"));
                Assert.Equal(0, node.QueryNV(150)[1]);
                ExpectEvents("123/1 107/2 123/0 107/1");

                Mode(node, 1);
                Events();
                node.WriteNV(74, On);
                Await(node, 182, On);
                node.WriteNV(74, Off);
                Await(node, 182, Off);
                node.WriteNV(98, 0);
                Assert.Equal("Gate/reader not configured", Card(node, 0, 0, "12301001"));
                node.WriteNV(98, 255);
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12301001"));
                node.WriteNV(114, 9);
                Assert.Equal("Denied - ACCESS LEVEL", Card(node, 0, 0, "12301001"));
                node.WriteNV(114, 255);
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12301001"));
            }
            ExpectEvents("107/3 107/1 108/0 108/2 100 109/9 101/7 109/0 100");
        }

        [Fact]
        public void AntiPassbackPinErrorsAndFirstAccessResetFromTheGateway()
        {
            Send(Gateway.Gate(0, 1, idMode2: 4, apb: 1, maxPinError: 0), Gateway.Badge(4001, pin: 1234));
            using (LonNode node = Node())
            {
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12304001"));
                Assert.Equal("Denied - ANTI-PASSBACK", Card(node, 0, 0, "12304001"));
                Send(Gateway.Msg(0x19, 0));
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12304001"));

                Card(node, 0, 1, "12304001", false);
                Assert.Equal("Denied - WRONG PIN", Keys(node, 0, 1, "9999"));
                Card(node, 0, 1, "12304001", false);
                Assert.Equal("Denied - PIN BLOCKED", Keys(node, 0, 1, "1234"));
                Send(Gateway.Msg(0x1A, 0));
                Card(node, 0, 1, "12304001", false);
                Assert.Equal("Access Authorized", Keys(node, 0, 1, "1234"));

                Send(Gateway.Gate(0, 4));
                Assert.Equal("Access Authorized", Card(node, 0, 0, "12304001"));
                Assert.Equal(1, node.QueryNV(150)[1]);
                Send(Gateway.Msg(0x1C, 0));
                Await(node, 150, Off);
            }
            Assert.Equal(Gateway.Ok(0x19, 4), gtw.Send(0x19, 8));
        }
    }
}
