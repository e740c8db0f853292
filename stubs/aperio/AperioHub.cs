// Stand-in for an Aperio RS-485 hub with its locks, which this machine does not have. It plays the
// hub at the far end of a reader/lock port (run/COM2.peer or run/COM3.peer) with the frames of the
// firmware's driver (001_ZallaNex/src/Aperio.cs): STX 02, address, 00, length, command, data, BCC
// (xor of the bytes between STX and BCC), ETX 03, where an inner 02, 03 or 1B goes as 1B, byte+80.
// The firmware polls; each lock (any address, met when first addressed) answers with its address
// in byte 2:
//   poll (no command)      -> the lock's oldest pending message, else an empty answer
//   GET_VERSION 20         -> VERSION 21 [1, 0]
//   GET_TAMPER_STATE AE    -> TAMPER_STATE AF [01 normal | 02 alarm]
//   GET_EVENT 60 [00, n]   -> EVENT 61 [00, n, 0, 0, 0, 0, code], the n-th event of the lock's log
//                             (at first: on-line 15, battery good 13), or RESULT 28 [60, 12] past its end
//   GRANT_ACCESS 54, ACCESS_DENIED 57, SET_DOOR_MODE 55, RESET_DOOR_MODE 56
//                          -> printed on standard output and answered RESULT 28 [command, 01]
// A user acts on the locks with lines on standard input:
//   card <addr> <number>        a card with a 32-bit serial number (credential 43, card type 0200)
//   card <addr> <fc>:<number>   a 26-bit card: facility code 0..255, number 0..65535 (credential 43, 0300)
//   pin <addr> <digits>         a PIN typed on the lock's keypad (KEYPAD 73)
//   tamper <addr> on|off        the lock's tamper switch (TAMPER_STATE AF)
//   battery <addr> flat|low|good, online <addr> on|off    an event of the lock (EVENT 61)
//   silent <addr> on|off        the lock stops or starts answering
// Each message goes out as the answer to the lock's next poll.
using System;
using System.Collections.Generic;
using System.IO;

static class AperioHub
{
    const byte STX = 0x02, ETX = 0x03, ESC = 0x1B;

    class Lock
    {
        public byte Tamper = 0x01;
        public bool Silent;
        public readonly List<byte> Log = new List<byte> { 0x15, 0x13 };
        public readonly Queue<byte[]> Pending = new Queue<byte[]>();
    }

    static readonly Dictionary<byte, Lock> locks = new Dictionary<byte, Lock>();

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: AperioHub.exe <port, e.g. run/COM2.peer>  (actions on standard input)");
            return 2;
        }
        FileStream fromHost = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        FileStream toHost = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
        new System.Threading.Thread(ReadActions) { IsBackground = true }.Start();
        Console.WriteLine("Aperio hub on {0}", args[0]);

        byte[] f;
        while ((f = ReadFrame(fromHost)) != null)
        {
            byte[] reply;
            lock (locks)
                reply = Answer(f);
            if (reply != null)
            {
                toHost.Write(reply, 0, reply.Length);
                toHost.Flush();
            }
        }
        return 0;
    }

    static Lock Get(byte addr)
    {
        Lock l;
        if (!locks.TryGetValue(addr, out l))
            locks[addr] = l = new Lock();
        return l;
    }

    /// <summary>The lock's answer to an unescaped frame of the firmware, or null for none.</summary>
    static byte[] Answer(byte[] f)
    {
        byte addr = f[1];
        Lock l = Get(addr);
        if (l.Silent)
            return null;
        if (f.Length == 6)
            return Frame(addr, l.Pending.Count > 0 ? l.Pending.Dequeue() : new byte[0]);
        switch (f[4])
        {
            case 0x20:
                return Frame(addr, 0x21, 1, 0);
            case 0xAE:
                return Frame(addr, 0xAF, l.Tamper);
            case 0x60:
                return f[6] < l.Log.Count ? Frame(addr, Event(f[6], l.Log[f[6]])) : Frame(addr, 0x28, 0x60, 0x12);
            case 0x54:
                Console.WriteLine("lock {0}: GRANT_ACCESS {1} s", addr, f[7] << 8 | f[8]);
                break;
            case 0x57:
                Console.WriteLine("lock {0}: ACCESS_DENIED", addr);
                break;
            case 0x55:
                uint t = (uint)(f[6] << 24 | f[7] << 16 | f[8] << 8 | f[9]);
                Console.WriteLine("lock {0}: SET_DOOR_MODE {1}", addr, t == 0xFFFFFFFF ? "unlimited" : t + " s");
                break;
            case 0x56:
                Console.WriteLine("lock {0}: RESET_DOOR_MODE", addr);
                break;
            default:
                return Frame(addr);
        }
        return Frame(addr, 0x28, f[4], 0x01);
    }

    static byte[] Event(int n, byte code)
    {
        return new byte[] { 0x61, 0, (byte)n, 0, 0, 0, 0, code };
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
                lock (locks)
                    Act(w[0], Get(byte.Parse(w[1])), w.Length > 2 ? w[2] : "");
            }
            catch (Exception e)
            {
                Console.WriteLine("'{0}' not understood: {1}", line, e.Message);
            }
        }
    }

    static void Act(string action, Lock l, string arg)
    {
        byte[] m;
        switch (action)
        {
            case "card":
                // Credential: card type (bytes 18-19), data format 04 (20-21), data length (22), data (23-30).
                m = new byte[27];
                m[0] = 0x43;
                m[17] = 0x04;
                string[] fcNr = arg.Split(':');
                if (fcNr.Length == 2)
                {
                    m[14] = 0x03;
                    m[18] = 0x02;
                    Wiegand26(byte.Parse(fcNr[0]), ushort.Parse(fcNr[1])).CopyTo(m, 19);
                }
                else
                {
                    m[14] = 0x02;
                    m[18] = 0x08;
                    BitConverter.GetBytes(uint.Parse(arg)).CopyTo(m, 19);   // serial number, lowest byte first
                }
                break;
            case "pin":
                // Keypad: number of keys (byte 18), then the keys as ASCII.
                m = new byte[15 + arg.Length];
                m[0] = 0x73;
                m[14] = (byte)arg.Length;
                for (int i = 0; i < arg.Length; i++)
                    m[15 + i] = (byte)arg[i];
                break;
            case "tamper":
                l.Tamper = (byte)(OnOff(arg) ? 0x02 : 0x01);
                m = new byte[] { 0xAF, l.Tamper };
                break;
            case "battery":
            case "online":
                byte code = action == "online" ? (byte)(OnOff(arg) ? 0x15 : 0x14) : (byte)(0x11 + Array.IndexOf(new[] { "flat", "low", "good" }, arg));
                if (code < 0x11)
                    throw new ArgumentException(arg);
                l.Log.Add(code);
                m = Event(l.Log.Count - 1, code);
                break;
            case "silent":
                l.Silent = OnOff(arg);
                return;
            default:
                throw new ArgumentException(action);
        }
        l.Pending.Enqueue(m);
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

    /// <summary>An answer of a lock: STX, 00, address, length, message, BCC, ETX, escaped.</summary>
    static byte[] Frame(byte addr, params byte[] msg)
    {
        List<byte> f = new List<byte> { 0x00, addr, (byte)msg.Length };
        f.AddRange(msg);
        byte bcc = 0;
        foreach (byte b in f)
            bcc ^= b;
        f.Add(bcc);
        List<byte> wire = new List<byte> { STX };
        foreach (byte b in f)
            if (b == STX || b == ETX || b == ESC)
                wire.AddRange(new[] { ESC, (byte)(b + 0x80) });
            else
                wire.Add(b);
        wire.Add(ETX);
        return wire.ToArray();
    }

    /// <summary>The next frame with a good length and BCC, unescaped, or null at the end of the stream.</summary>
    static byte[] ReadFrame(Stream s)
    {
        List<byte> f = new List<byte>();
        bool esc = false;
        int b;
        while ((b = s.ReadByte()) >= 0)
        {
            if (b == STX)
                f = new List<byte> { STX };
            else if (f.Count == 0)
                continue;
            else if (b == ESC)
                esc = true;
            else if (b != ETX)
            {
                f.Add((byte)(esc ? b - 0x80 : b));
                esc = false;
            }
            else
            {
                f.Add(ETX);
                byte bcc = 0;
                for (int i = 1; i < f.Count - 2; i++)
                    bcc ^= f[i];
                if (f.Count >= 6 && f[3] == f.Count - 6 && bcc == f[f.Count - 2])
                    return f.ToArray();
                f.Clear();
            }
        }
        return null;
    }
}
