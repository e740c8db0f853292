// Stand-in for the FT 6000 LonWorks co-processor and its LonWorks network, which this machine does
// not have. It plays the chip at the far end of the firmware's serial port COM4 with the frames of
// the firmware's driver (Lonworks/LonSerialDriver.cs): [code, total length, payload...]. It answers
// RESET, QUERY_ID, QUERY_STATUS, QUERY_NV/POLL_NV and QUERY_CP, reports STATUS every 2 s, keeps the
// NV values the firmware sends and raises CTS (GPIO pin 28 of the board stand-in) once it is ready.
// Its network side is a TCP server on 127.0.0.1 where clients play the other LonWorks nodes with
// the same frames: NV_VALUE writes an input NV of the firmware, MSG_IN is an explicit message to it,
// QUERY_NV reads a value the chip holds, CP_VALUE writes a Lonmark CP of the chip (the firmware is
// told by CP_VALUE_CHANGED) and RESET resets the chip (RESET_FB to the firmware). Every client gets
// the firmware's SEND_NV and MSG_OUT frames, and SEND_SERVICE_PIN [neuron ID, program ID] when the
// firmware sends the service pin message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

static class LonChip
{
    const byte RESET = 0x00, RESET_FB = 0x01, QUERY_ID = 0x02, ID = 0x03, QUERY_STATUS = 0x04, STATUS = 0x05,
        QUERY_NV = 0x06, QUERY_CP = 0x07, SEND_NV = 0x08, POLL_NV = 0x09, NV_VALUE = 0x0A, CP_VALUE = 0x0B,
        CP_VALUE_CHANGED = 0x0C, SEND_SERVICE_PIN = 0x0D, MSG_IN = 0x0E, MSG_OUT = 0x0F;

    // The chip's application image, the one the firmware checks for.
    static readonly byte[] PROGRAM_ID = { 0x9F, 0xFF, 0xB1, 0x32, 0x32, 0x84, 0x04, 0x00 };
    const byte STATE_CONFIGURED_ONLINE = 0, MAJOR_VERSION = 1, MINOR_VERSION = 0;

    static byte[] neuronId = Hex("00:00:00:00:00:01"), domainId = Hex("01:00:00:00:00:00"), authKey = Hex("00:00:00:00:00:00");
    static byte subnet = 1, node = 1;

    // NV values by the firmware's NV index; Lonmark CPs 0..5: object major and minor version, then
    // per DI user-value NV its maximum length and its type (SCPTnvType: program ID, scope, type
    // index, category, length, scaling factors), as the NV starts in the firmware (SNVT_SCENE, 2 bytes).
    static readonly byte[][] nvs = new byte[256][];
    static readonly byte[][] cps = { new byte[] { MAJOR_VERSION }, new byte[] { MINOR_VERSION }, new byte[] { 4 }, NvType(115, 2), new byte[] { 4 }, NvType(115, 2) };

    static FileStream toHost;
    static readonly List<NetworkStream> clients = new List<NetworkStream>();
    static Timer status;

    static int Main(string[] args)
    {
        string serial = "COM4.peer", gpio = "gpio";
        int netPort = 1628;
        try
        {
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--serial": serial = value; break;
                    case "--gpio": gpio = value; break;
                    case "--net-port": netPort = int.Parse(value); break;
                    case "--neuron-id": neuronId = Hex(value); break;
                    case "--domain": domainId = Hex(value); break;
                    case "--auth-key": authKey = Hex(value); break;
                    case "--subnet": subnet = byte.Parse(value); break;
                    case "--node": node = byte.Parse(value); break;
                    default: throw new ArgumentException(args[i]);
                }
            }
        }
        catch (Exception)
        {
            Console.Error.WriteLine("usage: LonChip.exe [--serial COM4.peer] [--gpio gpio] [--net-port 1628] [--neuron-id 00:00:00:00:00:01]" +
                " [--domain 01:00:00:00:00:00] [--auth-key 00:00:00:00:00:00] [--subnet 1] [--node 1]");
            return 2;
        }

        FileStream fromHost = new FileStream(serial, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        toHost = new FileStream(serial, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
        TcpListener listener = new TcpListener(IPAddress.Loopback, netPort);
        listener.Start();
        new Thread(() => Accept(listener)) { IsBackground = true }.Start();
        status = new Timer(_ => ToHost(Frame(STATUS, STATE_CONFIGURED_ONLINE, MAJOR_VERSION, MINOR_VERSION)), null, 0, 2000);
        // CTS: the chip is ready to receive
        Directory.CreateDirectory(gpio);
        File.WriteAllText(Path.Combine(gpio, "28"), "1");
        Console.WriteLine("LonWorks chip on {0}, network side on 127.0.0.1:{1}", serial, netPort);

        byte[] f;
        while ((f = ReadFrame(fromHost)) != null)
            try
            {
                FromHost(f);
            }
            catch (Exception e)
            {
                Console.WriteLine("Frame {0:X2} from the firmware not understood: {1}", f[0], e.Message);
            }
        return 0;
    }

    /// <summary>A frame from the firmware.</summary>
    static void FromHost(byte[] f)
    {
        switch (f[0])
        {
            case RESET:
                Reset();
                break;
            case QUERY_ID:
                ToHost(Frame(ID, subnet, node, domainId, authKey, neuronId, PROGRAM_ID));
                break;
            case QUERY_STATUS:
                ToHost(Frame(STATUS, STATE_CONFIGURED_ONLINE, MAJOR_VERSION, MINOR_VERSION));
                break;
            case QUERY_NV:
            case POLL_NV:
                ToHost(NvValue(f[2]));
                break;
            case QUERY_CP:
                lock (cps)
                    if (f[2] < cps.Length)
                        ToHost(Frame(CP_VALUE, f[2], (byte)cps[f[2]].Length, cps[f[2]]));
                break;
            case SEND_NV:
                lock (nvs)
                    nvs[f[2]] = Slice(f, 5, f[3]);
                ToClients(f);
                break;
            case SEND_SERVICE_PIN:
                ToClients(Frame(SEND_SERVICE_PIN, neuronId, PROGRAM_ID));
                break;
            case MSG_OUT:
                ToClients(f);
                break;
        }
    }

    /// <summary>A frame from a node of the network.</summary>
    static void FromClient(NetworkStream client, byte[] f)
    {
        switch (f[0])
        {
            case NV_VALUE:
                lock (nvs)
                    nvs[f[2]] = Slice(f, 4, f[3]);
                ToHost(f);
                break;
            case MSG_IN:
                ToHost(f);
                break;
            case QUERY_NV:
                lock (client)
                {
                    byte[] v = NvValue(f[2]);
                    client.Write(v, 0, v.Length);
                }
                break;
            case CP_VALUE:
                lock (cps)
                    cps[f[2]] = Slice(f, 4, f[3]);
                ToHost(Frame(CP_VALUE_CHANGED));
                break;
            case RESET:
                Reset();
                break;
        }
    }

    /// <summary>A reset loses the NV values; the firmware writes them back after RESET_FB.</summary>
    static void Reset()
    {
        lock (nvs)
            Array.Clear(nvs, 0, nvs.Length);
        ToHost(Frame(RESET_FB));
    }

    static byte[] NvValue(byte index)
    {
        lock (nvs)
        {
            byte[] v = nvs[index] ?? new byte[0];
            return Frame(NV_VALUE, index, (byte)v.Length, v);
        }
    }

    static void Accept(TcpListener listener)
    {
        while (true)
        {
            TcpClient c = listener.AcceptTcpClient();
            c.NoDelay = true;
            new Thread(() => Serve(c)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient c)
    {
        NetworkStream s = c.GetStream();
        lock (clients)
            clients.Add(s);
        try
        {
            byte[] f;
            while ((f = ReadFrame(s)) != null)
                try
                {
                    FromClient(s, f);
                }
                catch (IndexOutOfRangeException)
                {
                }
                catch (ArgumentException)
                {
                }
        }
        catch (Exception)
        {
        }
        lock (clients)
            clients.Remove(s);
        c.Close();
    }

    static void ToHost(byte[] f)
    {
        lock (toHost)
        {
            toHost.Write(f, 0, f.Length);
            toHost.Flush();
        }
    }

    static void ToClients(byte[] f)
    {
        lock (clients)
            foreach (NetworkStream s in clients.ToArray())
                try
                {
                    lock (s)
                        s.Write(f, 0, f.Length);
                }
                catch (Exception)
                {
                    clients.Remove(s);
                }
    }

    /// <summary>One frame, or null at the end of the stream.</summary>
    static byte[] ReadFrame(Stream s)
    {
        byte[] head = new byte[2];
        if (!ReadAll(s, head, 0, 2))
            return null;
        byte[] f = new byte[Math.Max((int)head[1], 2)];
        head.CopyTo(f, 0);
        return ReadAll(s, f, 2, head[1] - 2) ? f : null;
    }

    static bool ReadAll(Stream s, byte[] buf, int at, int n)
    {
        for (int r; n > 0; at += r, n -= r)
            if ((r = s.Read(buf, at, n)) <= 0)
                return false;
        return true;
    }

    static byte[] Frame(byte code, params object[] parts)
    {
        List<byte> f = new List<byte> { code, 0 };
        foreach (object p in parts)
            if (p is byte[])
                f.AddRange((byte[])p);
            else
                f.Add((byte)p);
        f[1] = (byte)f.Count;
        return f.ToArray();
    }

    static byte[] Slice(byte[] f, int at, int n)
    {
        byte[] v = new byte[n];
        Array.Copy(f, at, v, 0, n);
        return v;
    }

    static byte[] NvType(int index, byte len)
    {
        byte[] cp = new byte[19];
        cp[9] = (byte)(index >> 8);
        cp[10] = (byte)index;
        cp[12] = len;
        return cp;
    }

    /// <summary>Six bytes written as hex pairs, e.g. 00:00:00:00:00:01.</summary>
    static byte[] Hex(string s)
    {
        string[] parts = s.Split(':');
        if (parts.Length != 6)
            throw new FormatException(s);
        return Array.ConvertAll(parts, p => Convert.ToByte(p, 16));
    }
}
