using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Firmware.Tests
{
    /// <summary>
    /// The serial reader/lock drivers over the pty pairs: Aperio locks on COM2 (com1_driver.xml)
    /// and OSDP readers on COM3 (com2_driver.xml), played by their stand-ins; gates and badges
    /// loaded by the gateway.
    /// </summary>
    public class SerialDriverTests : IClassFixture<SerialDriverTests.SerialBoard>
    {
        const string Aperio = @"<?xml version=""1.0""?>
<Aperio><Enable>1</Enable><Format>0</Format><Locks>
<Lock Addr=""1""><Name>Card</Name><Gate>0</Gate><Reader>0</Reader><Tamper>1</Tamper></Lock>
<Lock Addr=""2""><Name>Keypad</Name><Gate>1</Gate><Reader>0</Reader></Lock>
<Lock Addr=""3""><Name>Far</Name><Gate>2</Gate><Reader>0</Reader></Lock>
</Locks></Aperio>";

        const string Osdp = @"<?xml version=""1.0""?>
<Osdp><Enable>1</Enable><BaudRate>9600</BaudRate><Format>0</Format><Devices>{0}
<Device Addr=""1""><Name>Keypad</Name><Gate>3</Gate><Reader>1</Reader><DefColor>1</DefColor>
<OnAllowed><Led>3,2,30,0</Led><Buzzer>3,10,0,0</Buzzer></OnAllowed><OnDenied><Led>4,1,20,5</Led><Buzzer>4,0,3,2</Buzzer></OnDenied></Device>
<Device Addr=""2""><Name>Far</Name><Gate>4</Gate><Reader>0</Reader></Device>
</Devices></Osdp>";

        const string OsdpCard = @"
<Device Addr=""0""><Name>Card</Name><Gate>3</Gate><Reader>0</Reader><DefColor>1</DefColor><Tamper>1</Tamper>
<OnAllowed><Led>3,2,30,0</Led><Buzzer>3,10,0,0</Buzzer></OnAllowed><OnDenied><Led>4,1,20,5</Led><Buzzer>4,0,3,2</Buzzer></OnDenied></Device>";

        // Cards of 32 bits give 10 digits; the 26-bit cards of gate 3 give facility code and number.
        const string Lon = @"<LONConfig>
<LMObj Name=""Gate"" Id=""0""><BadgeFormat Id=""0"">BBBBBBBBBB</BadgeFormat></LMObj>
<LMObj Name=""Gate"" Id=""3""><BadgeFormat Id=""0"">FFFBBBBB</BadgeFormat><FacilityCodes><FC>123</FC></FacilityCodes></LMObj>
</LONConfig>";

        public class SerialBoard : Board
        {
            public SerialBoard() : base(false)
            {
                Config("com1_driver.xml", Aperio);
                Config("com2_driver.xml", string.Format(Osdp, OsdpCard));
                Config("lon_config.xml", Lon);
                Start();
                Expect("cmd> ", 120);
                // The far lock and reader stop answering: their communication alarm is due 30 s and 10 s later.
                Device("COM2", "silent 3 on");
                Device("COM3", "silent 2 on");

                Gateway gtw = new Gateway(GtwPort);
                for (int gate = 0; gate < 5; gate++)
                {
                    int pin = gate == 1 ? 3 : 2;   // reader 0: PIN (gate 1) or badge; reader 1: PIN
                    Assert.Equal(Gateway.Ok(0x03), gtw.Send(Gateway.Gate(gate, 1, idMode: pin, idMode2: 3, unlock: 5)));
                }
                Assert.Equal(Gateway.Ok(0x04), gtw.Send(Gateway.Badge(3000000001, pin: 1234)));
                Assert.Equal(Gateway.Ok(0x04), gtw.Send(Gateway.Badge(45678, pin: 4321)));
            }

            /// <summary>A view of the access menu (5) through its keys, up to the menu's next prompt.</summary>
            public string View(string keys)
            {
                Type("5\r");
                Expect("cmd> ");
                Type(keys);
                string view = Expect("cmd> ");
                Type("q\r");
                Expect("cmd> ");
                return view;
            }

            /// <summary>The device information (1).</summary>
            public string DeviceInfo()
            {
                Type("1\r");
                string info = Expect("running since");
                Type("\r");
                Expect("cmd> ");
                return info;
            }
        }

        readonly SerialBoard board;

        public SerialDriverTests(SerialBoard board)
        {
            this.board = board;
        }

        /// <summary>A driver's view (a or b), Enter on its header and each of its three devices.</summary>
        string DriverView(string key)
        {
            return board.View(key + "\r\r\r\r\r");
        }

        /// <summary>A device's part of a driver view: 0 the first.</summary>
        string Device(string key, int device)
        {
            return Regex.Split(DriverView(key), @"(?:Aperio Lock|OSDP Device) \[")[device + 1];
        }

        /// <summary>The newest ten events.</summary>
        string Events()
        {
            return board.View("6\r\rx");
        }

        /// <summary>What a view shows once it matches the pattern, or its last look after the time.</summary>
        static string Until(Func<string> view, string pattern, int seconds)
        {
            string v;
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !Regex.IsMatch(v = view(), pattern) && DateTime.Now < end; )
                Thread.Sleep(1000);
            return v;
        }


        [Fact]
        public void AperioLockComesOnlineInTheDriverView()
        {
            string view = DriverView("a");
            Assert.Contains("Driver type : APERIO", view);
            Assert.Contains("Running     : YES", view);
            string lock1 = Regex.Split(view, @"Aperio Lock \[")[1];
            Assert.Contains("Address           : 1", lock1);
            Assert.Contains("Protocol version  : 1.0", lock1);
            Assert.Contains("Communication     : OK", lock1);
            Assert.Contains("Lock Status       : On-line", lock1);
            Assert.Contains("Tamper Status     : Normal", lock1);
            Assert.Contains("Battery Status    : Good", lock1);
        }

        [Fact]
        public void AperioCardIsGrantedOrDeniedAndTheKeypadOpens()
        {
            board.Device("COM2", "card 1 3000000001");
            board.ExpectDevice("COM2", "lock 1: GRANT_ACCESS 5 s");
            board.Device("COM2", "card 1 3000000002");
            board.ExpectDevice("COM2", "lock 1: ACCESS_DENIED");
            board.Device("COM2", "pin 2 1234");
            board.ExpectDevice("COM2", "lock 2: GRANT_ACCESS 5 s");
        }

        [Fact]
        public void AperioBatteryAndOnlineEventsAreLogged()
        {
            board.Device("COM2", "battery 1 low");
            board.Device("COM2", "online 1 off");
            Assert.Contains("Battery Status    : Low", Until(() => Device("a", 0), "Off-line", 5));
            string events = Events();
            Assert.Matches(@"Gate\[0\], Reader\[0\] *Code: BatteryStatus *Data: Battery LOW ", events);
            Assert.Matches(@"Gate\[0\], Reader\[0\] *Code: OnOffLine *Data: OFF-Line ", events);
            board.Device("COM2", "battery 1 good");
            board.Device("COM2", "online 1 on");
            Until(() => Device("a", 0), "Battery Status    : Good", 5);
        }

        [Fact]
        public void AperioTamperRaisesSabotage()
        {
            board.Device("COM2", "tamper 1 on");
            Assert.Contains("Tamper Status     : Alarm", Until(() => Device("a", 0), "Alarm", 5));
            string sabotage = @"Sender: Gate\[0\] *Code: SabotageAlarm ";
            Assert.Matches(sabotage, Until(Events, sabotage, 5));
            board.Device("COM2", "tamper 1 off");
            Until(() => Device("a", 0), "Tamper Status     : Normal", 5);
        }

        [Fact]
        public void AperioLockSilentFor30SecondsRaisesTheCommunicationAlarm()
        {
            Assert.Contains("Communication     : Error", Until(() => Device("a", 2), "Error", 60));
            Assert.Matches(@"Sender: Gate\[2\] *Code: APERIOCommStatus *Data: Error ", Events());
            board.Device("COM2", "silent 3 off");
            string ok = @"Sender: Gate\[2\] *Code: APERIOCommStatus *Data: OK ";
            Assert.Matches(ok, Until(Events, ok, 10));
            Assert.Contains("Communication     : OK", Device("a", 2));
        }

        [Fact]
        public void OsdpReaderIsIdentifiedAndCardOrPinGetTheLedAndBuzzerOfTheFile()
        {
            string reader = Until(() => Device("b", 0), "1.0.0", 10);
            Assert.Contains("Version           : 1.0.0", reader);
            Assert.Contains("Communication     : OK", reader);

            board.Device("COM3", "card 0 123:45678");
            board.ExpectDevice("COM3", "reader 0: LED temporary on 30 off 0 green/red timer 0\n");
            board.ExpectDevice("COM3", "reader 0: BUZ on 10 off 0 count 1\n");
            board.Device("COM3", "pin 1 9999");
            board.ExpectDevice("COM3", "reader 1: LED temporary on 5 off 5 red/black timer 20 permanent on 0 off 0 red/black\n");
            board.ExpectDevice("COM3", "reader 1: BUZ on 3 off 3 count 2\n");
        }

        [Fact]
        public void OsdpTamperRaisesSabotage()
        {
            board.Device("COM3", "tamper 0 on");
            Assert.Contains("Tamper Status     : Alarm", Until(() => Device("b", 0), "Alarm", 5));
            string sabotage = @"Sender: Gate\[3\] *Code: SabotageAlarm ";
            Assert.Matches(sabotage, Until(Events, sabotage, 6));
            board.Device("COM3", "tamper 0 off");
            Until(() => Device("b", 0), "Tamper Status     : Normal", 5);
        }

        [Fact]
        public void OsdpReaderSilentFor10SecondsRaisesTheCommunicationAlarm()
        {
            Assert.Contains("Communication     : Error", Until(() => Device("b", 2), "Error", 30));
            Assert.Matches(@"Sender: Gate\[4\] *Code: OSDPCommStatus *Data: Error ", Events());
            board.Device("COM3", "silent 2 off");
            string ok = @"Sender: Gate\[4\] *Code: OSDPCommStatus *Data: OK ";
            Assert.Matches(ok, Until(Events, ok, 10));
        }

        [Fact]
        public void DriverFileWrittenReloadsTheDriver()
        {
            const string com2 = "Access Control - COM2 driver  : ";
            try
            {
                // Changed: one reader more, at address 5
                Upload(string.Format(Osdp, OsdpCard + OsdpCard.Replace("Addr=\"0\"", "Addr=\"5\"")));
                Assert.Contains(com2 + "RUNNING   OSDP - 4 device(s) configured", Until(board.DeviceInfo, "OSDP - 4", 5));
                board.ExpectDevice("COM3", "reader 5: LED");
                // Disabled
                Upload(string.Format(Osdp, OsdpCard).Replace("<Enable>1", "<Enable>0"));
                Assert.Contains(com2 + "STOPPED   Driver not configured or disabled", Until(board.DeviceInfo, "COM2 driver  : STOPPED", 5));
                // Bad
                Upload("<Osdp><Devices>", "COM2 driver - Error reading configuration.");
            }
            finally
            {
                Upload(string.Format(Osdp, OsdpCard));
            }
            Assert.Contains(com2 + "RUNNING   OSDP - 3 device(s) configured", Until(board.DeviceInfo, "COM2 driver  : RUNNING", 5));
        }

        /// <summary>A new com2_driver.xml, once the firmware has seen it.</summary>
        void Upload(string xml, string result = "com2_driver.xml] uploaded.")
        {
            Thread.Sleep(1100);
            board.Config("com2_driver.xml", xml);
            board.Expect(result);
        }
    }
}
