// Stand-in for OSDP card readers with keypads (peripheral devices on RS-485), which this machine
// does not have. It plays the readers at the far end of a reader/lock port (run/COM2.peer or
// run/COM3.peer) with the frames of the firmware's driver (001_ZallaNex/src/Osdp.cs): FF, 53,
// address, length (2 bytes, lowest first, from 53 to the checksum), control (sequence), code, data,
// checksum (the bytes from 53 on add up to 0). A reader answers with its address + 80 and the
// control byte it was sent. Every address is a reader, met when first addressed:
//   POLL 60    -> the reader's oldest pending message, else ACK 40
//   ID 61      -> PDID 45 (12 bytes, firmware version 1.0.0 in the last three)
//   LSTAT 64   -> LSTATR 48 [tamper 0|1, power 0]
//   LED 69, BUZ 6A -> printed on standard output, answered ACK 40
//   other      -> NAK 41 [01]
// A user acts on the readers with lines on standard input:
//   card <addr> <number>        a card with a 32-bit serial number (RAW 50, 32 bits, lowest byte first)
//   card <addr> <fc>:<number>   a 26-bit card: facility code 0..255, number 0..65535 (RAW 50, format 1, 26 bits)
//   pin <addr> [digits]         digits typed on the keypad, then Enter (KPD 53)
//   tamper <addr> on|off        the reader's tamper switch (LSTATR 48)
//   silent <addr> on|off        the reader stops or starts answering
// Each message goes out as the answer to the reader's next poll.
using System;
using System.Collections.Generic;
using System.IO;

static class OsdpReader
{
    const byte MARK = 0xFF, SOM = 0x53;
    static readonly string[] colors = { "black", "red", "green", "amber", "blue", "magenta", "cyan", "white" };

    class Reader
    {
        public byte Tamper;
        public bool Silent;
        public readonly Queue<byte[]> Pending = new Queue<byte[]>();
    }

    static readonly Dictionary<byte, Reader> readers = new Dictionary<byte, Reader>();

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: OsdpReader.exe <port, e.g. run/COM3.peer>  (actions on standard input)");
            return 2;
        }
        FileStream fromHost = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        FileStream toHost = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
        new System.Threading.Thread(ReadActions) { IsBackground = true }.Start();
        Console.WriteLine("OSDP readers on {0}", args[0]);

        byte[] f;
        while ((f = ReadFrame(fromHost)) != null)
        {
            byte[] reply;
            lock (readers)
                reply = Answer(f);
            if (reply != null)
            {
                toHost.Write(reply, 0, reply.Length);
                toHost.Flush();
            }
        }
        return 0;
    }

    static Reader Get(byte addr)
    {
        Reader r;
        if (!readers.TryGetValue(addr, out r))
            readers[addr] = r = new Reader();
        return r;
    }

    /// <summary>The reader's answer to a frame of the firmware (from 53 on), or null for none.</summary>
    static byte[] Answer(byte[] f)
    {
        byte addr = f[1];
        Reader r = Get(addr);
        if (r.Silent)
            return null;
        switch (f[5])
        {
            case 0x60:
                return Frame(addr, f[4], r.Pending.Count > 0 ? r.Pending.Dequeue() : new byte[] { 0x40 });
            case 0x61:
                return Frame(addr, f[4], 0x45, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0);
            case 0x64:
                return Frame(addr, f[4], 0x48, r.Tamper, 0);
            case 0x69:
                // LED: reader, LED, temporary (control 02: on/off time, on/off colour, timer lowest
                // byte first), permanent (control 01: on/off time, on/off colour).
                Console.WriteLine("reader {0}: LED{1}{2}", addr,
                    f[8] == 0x02 ? string.Format(" temporary on {0} off {1} {2}/{3} timer {4}", f[9], f[10], colors[f[11] & 7], colors[f[12] & 7], f[13] | f[14] << 8) : "",
                    f[15] == 0x01 ? string.Format(" permanent on {0} off {1} {2}/{3}", f[16], f[17], colors[f[18] & 7], colors[f[19] & 7]) : "");
                return Frame(addr, f[4], 0x40);
            case 0x6A:
                // Buzzer: reader, tone (01 off, 02 on), on time, off time, count.
                Console.WriteLine("reader {0}: BUZ {1}", addr, f[7] == 0x02 ? string.Format("on {0} off {1} count {2}", f[8], f[9], f[10]) : "off");
                return Frame(addr, f[4], 0x40);
            default:
                return Frame(addr, f[4], 0x41, 0x01);
        }
    }

    /// <summary>Reads the actions of standard input, one a line.</summary>
    static void ReadActions()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                continue;
            try
            {
                lock (readers)
                    Act(w[0], Get(byte.Parse(w[1])), w.Length > 2 ? w[2] : "");
            }
            catch (Exception e)
            {
                Console.WriteLine("'{0}' not understood: {1}", line, e.Message);
            }
        }
    }

    static void Act(string action, Reader r, string arg)
    {
        byte[] m;
        switch (action)
        {
            case "card":
                // RAW: reader 0, format, number of bits (lowest byte first), the bits.
                string[] fcNr = arg.Split(':');
                if (fcNr.Length == 2)
                {
                    m = new byte[] { 0x50, 0, 1, 26, 0, 0, 0, 0, 0 };
                    Wiegand26(byte.Parse(fcNr[0]), ushort.Parse(fcNr[1])).CopyTo(m, 5);
                }
                else
                {
                    m = new byte[] { 0x50, 0, 0, 32, 0, 0, 0, 0, 0 };
                    BitConverter.GetBytes(uint.Parse(arg)).CopyTo(m, 5);
                }
                break;
            case "pin":
                // KPD: reader 0, number of keys, the keys as ASCII (Enter 0D).
                m = new byte[arg.Length + 4];
                m[0] = 0x53;
                m[2] = (byte)(arg.Length + 1);
                for (int i = 0; i < arg.Length; i++)
                    m[3 + i] = (byte)arg[i];
                m[3 + arg.Length] = 0x0D;
                break;
            case "tamper":
                r.Tamper = (byte)(OnOff(arg) ? 1 : 0);
                m = new byte[] { 0x48, r.Tamper, 0 };
                break;
            case "silent":
                r.Silent = OnOff(arg);
                return;
            default:
                throw new ArgumentException(action);
        }
        r.Pending.Enqueue(m);
    }

    static bool OnOff(string arg)
    {
        if (arg != "on" && arg != "off")
            throw new ArgumentException(arg);
        return arg == "on";
    }

    /// <summary>26 bits sent from the highest down: even parity of the next 12, facility code,
    /// number, odd parity of the 12 before.</summary>
    static byte[] Wiegand26(byte fc, ushort nr)
    {
        uint bits = (uint)(fc << 16 | nr);
        uint p1 = Ones(bits >> 12) & 1, p2 = ~Ones(bits & 0xFFF) & 1;
        uint v = (p1 << 25 | bits << 1 | p2) << 6;
        return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }

    static uint Ones(uint v)
    {
        uint n = 0;
        for (; v != 0; v >>= 1)
            n += v & 1;
        return n;
    }

    /// <summary>An answer of a reader: FF, 53, address + 80, length, control, reply, checksum.</summary>
    static byte[] Frame(byte addr, byte ctrl, params byte[] reply)
    {
        List<byte> f = new List<byte> { SOM, (byte)(addr | 0x80), 0, 0, ctrl };
        f.AddRange(reply);
        f[2] = (byte)(f.Count + 1);
        f[3] = (byte)((f.Count + 1) >> 8);
        byte sum = 0;
        foreach (byte b in f)
            sum += b;
        f.Add((byte)-sum);
        f.Insert(0, MARK);
        return f.ToArray();
    }

    /// <summary>The next frame with a good checksum, from 53 on, or null at the end of the stream.</summary>
    static byte[] ReadFrame(Stream s)
    {
        while (true)
        {
            int b;
            while ((b = s.ReadByte()) != SOM)
                if (b < 0)
                    return null;
            byte[] head = { SOM, 0, 0, 0 };
            if (!ReadAll(s, head, 1, 3))
                return null;
            int len = head[2] | head[3] << 8;
            if (len < 7)
                continue;
            byte[] f = new byte[len];
            head.CopyTo(f, 0);
            if (!ReadAll(s, f, 4, len - 4))
                return null;
            byte sum = 0;
            foreach (byte x in f)
                sum += x;
            if (sum == 0)
                return f;
        }
    }

    static bool ReadAll(Stream s, byte[] buf, int at, int n)
    {
        for (int r; n > 0; at += r, n -= r)
            if ((r = s.Read(buf, at, n)) <= 0)
                return false;
        return true;
    }
}
