using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;
using ZallaNex;
using ZallaNex.Lonworks;

namespace Firmware.Tests
{
    /// <summary>
    /// Plays the LonWorks processor at the far end of LON's serial port: a socat pty pair gives
    /// the firmware its "COM4" in the working folder, this side reads the frames LON writes and
    /// answers the identity query with the program ID LON expects. LON is started once.
    /// </summary>
    public class LonLink : IDisposable
    {
        [DllImport("__Internal")]
        static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        // ID: subnet, node, domain ID, auth key, neuron ID, then the program ID LON checks
        static readonly byte[] ID_FRAME = { 0x03, 30, 1, 5, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 0x9F, 0xFF, 0xB1, 0x32, 0x32, 0x84, 0x04, 0x00 };

        readonly Process socat;
        readonly FileStream fromLon, toLon;
        public readonly BlockingCollection<byte[]> Frames = new BlockingCollection<byte[]>();

        public LonLink()
        {
            // LON's nvoIpAddress starts from the network settings, kept in a registry beside the
            // tests rather than the machine's (SysConfig.Initialize would also ask the board for
            // its SoC and MAC).
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
            // These settings must be stored before LON.Initialize below.
            FileSystem.Initialize();
            SysConfig.SetIpAddress("192.168.1.20");
            SysConfig.SetSubnetMask("255.255.255.0");
            SysConfig.SetDefGateway("192.168.1.1");
            // CTS from the processor: ready to receive
            gpio.Gpio_SetLevel(IntPtr.Zero, new gpio.uIo(28, 32), gpio.tIoLevel.ioHigh);
            // A pty has no modem lines: Mono's SerialPort may set them only through isatty
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libc.so.6", "isatty");
            // Every other MonoPosixHelper function still resolves to the real library.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);

            // Links left by an earlier run would satisfy the wait below before socat has made its
            // own.
            File.Delete("COM4");
            File.Delete("COM4.peer");
            // Two linked raw ptys without echo: what LON writes to COM4 comes out of COM4.peer,
            // and the other way round.
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=COM4 pty,raw,echo=0,link=COM4.peer") { UseShellExecute = false });
            // At most 100 × 20 ms = 2 s; if the links are still missing, opening COM4.peer throws
            // and the catch cleans up.
            for (int i = 0; (i < 100) && !(File.Exists("COM4") && File.Exists("COM4.peer")); i++)
                Thread.Sleep(20);
            try
            {
                // Separate read and write streams, so a blocked read on the reader thread does not
                // hold up writes; FileShare.ReadWrite lets the second open succeed.
                fromLon = new FileStream("COM4.peer", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                toLon = new FileStream("COM4.peer", FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                // Started before LON.Initialize, so the frames LON writes while initializing are
                // read and the identity query is answered.
                new Thread(ReadFrames) { IsBackground = true }.Start();

                int res = LON.Initialize();
                if (res != 0)
                    throw new Exception("LON.Initialize returned " + res);
            }
            catch
            {
                // Dispose stops LON and socat, so a failed start leaves no process or pty behind;
                // the exception still fails the fixture.
                Dispose();
                throw;
            }
        }

        void ReadFrames()
        {
            try
            {
                while (true)
                {
                    // Every frame is [command, total length, ...], and the length counts both
                    // header bytes: head 08 07 means 5 more bytes.
                    byte[] head = ReadBytes(2);
                    byte[] frame = new byte[head[1]];
                    head.CopyTo(frame, 0);
                    ReadBytes(frame.Length - 2).CopyTo(frame, 2);
                    // The answer goes out from this thread while tests may write too, hence the
                    // lock in Write.
                    if (frame[0] == 0x02)
                        Write(ID_FRAME);
                    Frames.Add(frame);
                }
            }
            catch (Exception)
            {
            }
        }

        byte[] ReadBytes(int n)
        {
            byte[] buf = new byte[n];
            for (int got = 0; got < n; )
            {
                int r = fromLon.Read(buf, got, n - got);
                // Zero bytes means the pty was closed.
                if (r <= 0)
                    throw new EndOfStreamException();
                got += r;
            }
            return buf;
        }

        public void Write(params byte[] frame)
        {
            lock (toLon)
            {
                toLon.Write(frame, 0, frame.Length);
                toLon.Flush();
            }
        }

        /// <summary>The next SEND_NV frame for this NV with the given propagate flag.</summary>
        public byte[] NextSent(int nv_index, byte propagate)
        {
            byte[] frame;
            // Waits at most 3 s for each frame and drops those that do not match; returns null
            // once 3 s pass without any frame.
            while (Frames.TryTake(out frame, 3000))
                if ((frame[0] == 0x08) && (frame[2] == nv_index) && (frame[4] == propagate))
                    return frame;
            return null;
        }

        public static void WaitFor(Func<bool> done)
        {
            // At most 100 × 20 ms = 2 s, without failing: callers assert the outcome themselves.
            for (int i = 0; (i < 100) && !done(); i++)
                Thread.Sleep(20);
        }

        public void Dispose()
        {
            // Shutdown runs on its own thread because the driver's read ends only when the pty is
            // closed below; the 100 ms give it time to tell the driver to stop first.
            var shutdown = new Thread(LON.Shutdown);
            shutdown.Start();
            Thread.Sleep(100);
            // Closing the pty ends the driver's blocked read once it has been told to stop.
            socat.Kill();
            shutdown.Join();
            socat.WaitForExit();
        }
    }

    public class LonTests : IClassFixture<LonLink>
    {
        readonly LonLink link;

        public LonTests(LonLink link)
        {
            this.link = link;
        }

        [Fact]
        public void SwitchFromNetworkIsDecoded()
        {
            SNVT_switch nv = LON.nviGateFb[0];
            // NV_VALUE: level 101 (50.5 %), state on
            link.Write(0x0A, 6, (byte)nv.NVIndex, 2, 101, 1);
            LonLink.WaitFor(() => nv.State == SNVT_switch.SwState.SW_ON);

            Assert.Equal(SNVT_switch.SwState.SW_ON, nv.State);
            Assert.Equal(50.5m, nv.Value);
        }

        [Fact]
        public void SwitchIsSentAndUnchangedValueIsNotResent()
        {
            SNVT_switch nv = LON.nvoOpenCmd[0];
            byte idx = (byte)nv.NVIndex;

            nv.SetState(SNVT_switch.SwState.SW_ON);
            nv.Send();
            // 200 is the full level, and state 1 is on.
            Assert.Equal(new byte[] { 0x08, 7, idx, 2, 1, 200, 1 }, link.NextSent(idx, 1));

            // The value is unchanged, so nothing is sent; the next frame found for this NV must be
            // the SW_NUL one.
            nv.Send(false);
            nv.SetState(SNVT_switch.SwState.SW_NUL);
            nv.Send(false);
            // SW_NUL goes out as value 0, state 0xFF.
            Assert.Equal(new byte[] { 0x08, 7, idx, 2, 1, 0, 0xFF }, link.NextSent(idx, 1));
        }

        [Fact]
        public void ObjectRequestIsDecodedAndWrittenBackAfterProcessorReset()
        {
            // nviRequest: object 2, RQ_REPORT_MASK
            link.Write(0x0A, 7, 0, 3, 0x00, 0x02, 5);
            LonLink.WaitFor(() => LON.nviRequest.ObjectRequest == SNVT_obj_request.ObjRequest.RQ_REPORT_MASK);
            Assert.Equal(SNVT_obj_request.ObjRequest.RQ_REPORT_MASK, LON.nviRequest.ObjectRequest);
            Assert.Equal((ushort)2, LON.nviRequest.ObjectId);

            // After a reset the processor gets every NV's value back, without propagation.
            link.Write(0x01, 2);
            // The value nviRequest received is sent back with propagate 0.
            Assert.Equal(new byte[] { 0x08, 8, 0, 3, 0, 0x00, 0x02, 5 }, link.NextSent(0, 0));
        }

        [Fact]
        public void DIUserValueTakesTheBytesThatFitTheNV()
        {
            SNVT_Changeable nv = LON.nvoDIUserValue[0];
            byte idx = (byte)nv.NVIndex;

            // Four bytes are given but the NV's value holds two, so 1, 200 go out and the rest is
            // dropped.
            Assert.True(nv.Deserialize(new byte[] { 1, 200, 0, 0 }, XmlCP_DIConfig.USER_LEN));
            nv.Send();
            Assert.Equal(new byte[] { 0x08, 7, idx, 2, 1, 1, 200 }, link.NextSent(idx, 1));
        }

        [Fact]
        public void XmlCPValuesLoadFromThePlugInFormat()
        {
            string xml = "<?xml version=\"1.0\"?><LONConfig>" +
                "<LMObj Name=\"NodeObject\"><Location>Hall B</Location><InstallDate>05/03/2020 14:07:09</InstallDate>" +
                "<MaxSendT Id=\"nvoDateTime\">600</MaxSendT><MaxSendT Id=\"nvoMasterAlm\">0</MaxSendT></LMObj>" +
                "<LMObj Name=\"Gate\" Id=\"2\"><MaxSendT Id=\"nvoCommAlm\">50</MaxSendT>" +
                "<GateConfig><UseFb>1</UseFb><Filter1>0</Filter1><Filter2>15</Filter2><BadgePinTime>5</BadgePinTime><ExtEvent>2</ExtEvent>" +
                "<CommControl><Timeout>600</Timeout><Reader1>0</Reader1><Reader2>1</Reader2><SecLock>0</SecLock></CommControl>" +
                "<NoTransitAlmDuration>30</NoTransitAlmDuration><SilentAlmDuration>30</SilentAlmDuration><PreAlarmOn>10</PreAlarmOn><PreAlarmOff>10</PreAlarmOff></GateConfig>" +
                "<BadgeFormat Id=\"0\">FFFBBBBB</BadgeFormat><BadgeFormat Id=\"1\">FFBBBBBB</BadgeFormat><FacilityCodes><FC>12</FC><FC>34</FC><FC></FC></FacilityCodes></LMObj>" +
                "<LMObj Name=\"DO\"><Config><DefState>1</DefState><OnDelay>0</OnDelay><OffDelay>20</OffDelay><ReturnOnDelay>0</ReturnOnDelay><ReturnOffDelay>0</ReturnOffDelay></Config>" +
                "<MaxSendT Id=\"nvoDOValueFb\">0</MaxSendT></LMObj>" +
                "<LMObj Name=\"DI\" Id=\"1\"><Config><Type>1</Type><OnDelay>0</OnDelay><OffDelay>0</OffDelay><SwitchFunction>1</SwitchFunction>" +
                "<SwitchOn>101,1</SwitchOn><SwitchOff>0,255</SwitchOff><UserFunction>0</UserFunction><UserOn>1,200,0,0</UserOn><UserOff>0,0,0,0</UserOff></Config>" +
                "<MaxSendT Id=\"nvoDIValue\">0</MaxSendT><MaxSendT Id=\"nvoDIUserValue\">0</MaxSendT></LMObj></LONConfig>";
            // Set first, so the load below has to clear it.
            Program.AppStatus.LONConfigError = true;

            Assert.Equal(0, LoadFile(xml));
            Assert.False(Program.AppStatus.LONConfigError);
            Assert.Equal("Hall B", LON.cpLocation.Value);
            // The date is read day first: 05/03/2020 is 5 March.
            Assert.Equal(new DateTime(2020, 3, 5, 14, 7, 9), LON.cpInstallDate.Date_Time);
            Assert.Equal(600u, LON.cpDateTime_MaxSendTime.Value);
            Assert.Equal(50u, LON.cpCommAlm_MaxSendTime[2].Value);
            XmlCP_GateConfig.ConfigStruct gate = LON.cpGateConfig[2].Value;
            // Filter2 lands at index 1; reader and badge-format indexes count from zero.
            Assert.Equal(15u, gate.ReaderFilter[1]);
            Assert.Equal(XmlCP_GateConfig.ExtEvent.EXT_EVT_FREE_ACCESS, gate.ExternalEvent);
            Assert.True(gate.ComCtrlReader[1]);
            // The index is [object, Id]: Gate 2, badge format 1. The empty third facility code is
            // accepted.
            Assert.Equal("FFBBBBBB", LON.cpBadgeFormat[2, 1].Value);
            Assert.Equal("34", LON.cpFacilityCode[2, 1].Value);
            Assert.Equal(XmlCP_DOConfig.DOState.On, LON.cpDOConfig.Value.DefaultState);
            Assert.Equal(20u, LON.cpDOConfig.Value.OffDelay);
            XmlCP_DIConfig.ConfigStruct di = LON.cpDIConfig[1].Value;
            Assert.Equal(XmlCP_DIConfig.DIType.DI_NORMALLY_CLOSED, di.Type);
            Assert.Equal(50.5m, di.SwitchOnValue.value);
            Assert.Equal(SNVT_switch.SwState.SW_ON, di.SwitchOnValue.state);
            // SwitchOff 0,255 decodes as SW_NUL; 255 is the 0xFF state of a null switch.
            Assert.Equal(SNVT_switch.SwState.SW_NUL, di.SwitchOffValue.state);
            Assert.Equal(new byte[] { 1, 200, 0, 0 }, di.UserOnValue);
        }

        [Fact]
        public void BadXmlCPValueSetsTheConfigError()
        {
            // Cleared first, so only this load can set it.
            Program.AppStatus.LONConfigError = false;

            // A non-numeric filter makes the load return a negative value.
            Assert.True(LoadFile("<LONConfig><LMObj Name=\"Gate\" Id=\"0\"><GateConfig><Filter1>fast</Filter1></GateConfig></LMObj></LONConfig>") < 0);
            Assert.True(Program.AppStatus.LONConfigError);
        }

        static int LoadFile(string xml)
        {
            try
            {
                File.WriteAllText(FileSystem.LON_CONFIG_FILE, xml);
                return LON.LoadXmlCPValues();
            }
            finally
            {
                // The file is removed even when loading throws, so no test sees another test's
                // configuration.
                File.Delete(FileSystem.LON_CONFIG_FILE);
            }
        }
    }
}
