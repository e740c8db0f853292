using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Firmware.Tests
{
    /// <summary>
    /// The firmware started by the board's start command in a runtime folder of its own, with its
    /// service console on run/COM1.peer. Ports are free ones, set in the board's registry first.
    /// </summary>
    public class Board : IDisposable
    {
        public static readonly string Top = FindTop();
        public readonly string Run;
        public readonly int HttpPort = FreePort(), GtwPort = FreePort();
        /// <summary>The network side of the LonWorks chip stand-in.</summary>
        public readonly int LonNetPort = FreePort();
        /// <summary>The TBS device stand-in's own loopback address (its port 8200 free).</summary>
        public readonly string TbsAddr = FreeAddr();
        Process start;
        FileStream console, keyboard;
        readonly StringBuilder output = new StringBuilder();
        int seen;
        readonly Dictionary<string, int> deviceSeen = new Dictionary<string, int>();

        public Board(bool start = true)
        {
            Run = Path.Combine(Path.GetTempPath(), "garlatia-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            SetRegistry("software/omnibus", "HTTPPort", "int", HttpPort.ToString());
            SetRegistry("software/omnibus", "OmniGTWPort", "int", GtwPort.ToString());
            if (start)
                Start();
        }

        /// <summary>Writes one value into the board's registry (before the start).</summary>
        public void SetRegistry(string key, string name, string type, string value)
        {
            string dir = Path.Combine(Run, "registry", "LocalMachine", key);
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "values.xml");
            string values = File.Exists(file) ? File.ReadAllText(file).Replace("</values>", "") : "<values>\n";
            File.WriteAllText(file, values + string.Format("<value name=\"{0}\" type=\"{1}\">{2}</value>\n</values>\n", name, type, value));
        }

        /// <summary>The board registry's values file of a key.</summary>
        public string Registry(string key)
        {
            return File.ReadAllText(Path.Combine(Run, "registry", "LocalMachine", key, "values.xml"));
        }

        /// <summary>The level of a GPIO pin ("0" or "1").</summary>
        public string Gpio(int pin)
        {
            string f = Path.Combine(Run, "gpio", pin.ToString());
            return File.Exists(f) ? File.ReadAllText(f).Trim() : "0";
        }

        /// <summary>Writes a file of the runtime folder's config folder (before the start, or to upload it).</summary>
        public void Config(string name, string text)
        {
            Directory.CreateDirectory(Path.Combine(Run, "config"));
            File.WriteAllText(Path.Combine(Run, "config", name), text);
        }

        /// <summary>A user's action on the device of a reader/lock port (COM2, COM3), a line on its named pipe.</summary>
        public void Device(string port, string action)
        {
            using (FileStream pipe = new FileStream(Path.Combine(Run, port + ".in"), FileMode.Open, FileAccess.Write))
            {
                byte[] b = Encoding.ASCII.GetBytes(action + "\n");
                pipe.Write(b, 0, b.Length);
            }
        }

        /// <summary>Waits for text in what the device of a port printed since the last wait on it, and returns that part.</summary>
        public string ExpectDevice(string port, string text, int seconds = 10)
        {
            string file = Path.Combine(Run, port + ".out");
            int from;
            deviceSeen.TryGetValue(port, out from);
            for (DateTime end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(100))
            {
                string all = File.Exists(file) ? File.ReadAllText(file) : "";
                int at = all.IndexOf(text, Math.Min(from, all.Length), StringComparison.Ordinal);
                if (at >= 0)
                {
                    deviceSeen[port] = at + text.Length;
                    return all.Substring(from, at + text.Length - from);
                }
                if (DateTime.Now > end)
                    throw new TimeoutException(string.Format("'{0}' not seen; the device on {1} printed:\n{2}", text, port, all.Substring(Math.Min(from, all.Length))));
            }
        }

        public void Start()
        {
            // A session of its own, so that Stop ends the whole board: ports, stand-ins and firmware.
            ProcessStartInfo psi = new ProcessStartInfo("setsid", "/bin/bash " + Path.Combine(Top, "stubs", "board", "start"));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.EnvironmentVariables["GARLATIA_RUN"] = Run;
            psi.EnvironmentVariables["GARLATIA_BUILD"] = Path.Combine(Top, "001_ZallaNex", "bin", "Debug", "net48");
            psi.EnvironmentVariables["GARLATIA_LON_NET_PORT"] = LonNetPort.ToString();
            psi.EnvironmentVariables["GARLATIA_TBS_ADDR"] = TbsAddr;
            start = Process.Start(psi);
            string peer = Path.Combine(Run, "COM1.peer");
            for (int i = 0; i < 600 && !File.Exists(peer); i++)
                Thread.Sleep(50);
            // One stream each way: a FileStream's buffer is not shared safely between a reading and a writing thread.
            console = new FileStream(peer, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            keyboard = new FileStream(peer, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            Thread reader = new Thread(() =>
            {
                byte[] buf = new byte[4096];
                try
                {
                    int n;
                    while ((n = console.Read(buf, 0, buf.Length)) > 0)
                        lock (output)
                        {
                            output.Append(Encoding.UTF8.GetString(buf, 0, n));
                            Monitor.PulseAll(output);
                        }
                }
                catch
                {
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>Types keys on the console, as a user does.</summary>
        public void Type(string keys)
        {
            byte[] b = Encoding.ASCII.GetBytes(keys);
            keyboard.Write(b, 0, b.Length);
            keyboard.Flush();
        }

        /// <summary>Waits for text in what the console printed since the last Expect, and returns that part.</summary>
        public string Expect(string text, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            lock (output)
            {
                while (true)
                {
                    string all = output.ToString();
                    int at = all.IndexOf(text, seen, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        string part = all.Substring(seen, at + text.Length - seen);
                        seen = at + text.Length;
                        return part;
                    }
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                        throw new TimeoutException(string.Format("'{0}' not seen; the console printed:\n{1}", text, all.Substring(seen)));
                    Monitor.Wait(output, left);
                }
            }
        }

        /// <summary>Forgets what the console printed so far: the next Expect reads what follows.</summary>
        public void Skip()
        {
            lock (output)
                seen = output.Length;
        }

        /// <summary>True when the start command has ended within the time.</summary>
        public bool WaitForExit(int seconds)
        {
            return start.WaitForExit(seconds * 1000);
        }

        /// <summary>Stops the board: the start command ends its ports and stand-ins.</summary>
        public void Stop()
        {
            if (start != null && !start.HasExited)
            {
                Process.Start("kill", "-TERM " + start.Id).WaitForExit();
                if (!start.WaitForExit(10000))
                    Process.Start("kill", "-KILL -- -" + start.Id).WaitForExit();
            }
            if (console != null)
                console.Dispose();
            if (keyboard != null)
                keyboard.Dispose();
            start = null;
            console = keyboard = null;
        }

        public void Dispose()
        {
            Stop();
            try { Directory.Delete(Run, true); } catch { }
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>A loopback address where nothing listens on the TBS devices' port 8200.</summary>
        public static string FreeAddr()
        {
            Random r = new Random();
            while (true)
            {
                IPAddress a = new IPAddress(new byte[] { 127, (byte)r.Next(1, 255), (byte)r.Next(256), (byte)r.Next(1, 255) });
                try
                {
                    TcpListener l = new TcpListener(a, 8200);
                    l.Start();
                    l.Stop();
                    return a.ToString();
                }
                catch (SocketException)
                {
                }
            }
        }

        static string FindTop()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "GarlaTia.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    /// <summary>
    /// A node of the LonWorks network, on the network side of the chip stand-in (port
    /// Board.LonNetPort): it writes the firmware's input NVs, sends it explicit messages, and sees
    /// the frames [code, length, payload...] that the firmware sends on the network.
    /// </summary>
    public class LonNode : IDisposable
    {
        public readonly byte Subnet, Node;
        readonly TcpClient tcp;
        readonly NetworkStream stream;
        readonly BlockingCollection<byte[]> frames = new BlockingCollection<byte[]>();

        public LonNode(int port, byte subnet, byte node)
        {
            Subnet = subnet;
            Node = node;
            tcp = new TcpClient("127.0.0.1", port);
            stream = tcp.GetStream();
            Thread reader = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        byte[] f = new byte[2];
                        Read(f, 0, 2);
                        Array.Resize(ref f, f[1]);
                        Read(f, 2, f.Length - 2);
                        frames.Add(f);
                    }
                }
                catch
                {
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        void Read(byte[] buf, int at, int n)
        {
            for (int r; n > 0; at += r, n -= r)
                if ((r = stream.Read(buf, at, n)) <= 0)
                    throw new EndOfStreamException();
        }

        public void Send(byte code, params byte[] payload)
        {
            byte[] f = new byte[payload.Length + 2];
            f[0] = code;
            f[1] = (byte)f.Length;
            payload.CopyTo(f, 2);
            stream.Write(f, 0, f.Length);
        }

        /// <summary>Writes the firmware's input NV (NV_VALUE).</summary>
        public void WriteNV(int index, params byte[] value)
        {
            byte[] p = new byte[value.Length + 2];
            p[0] = (byte)index;
            p[1] = (byte)value.Length;
            value.CopyTo(p, 2);
            Send(0x0A, p);
        }

        /// <summary>Sends an unacknowledged explicit message from this node (MSG_IN).</summary>
        public void Message(byte code, params byte[] data)
        {
            byte[] p = new byte[data.Length + 7];
            p[0] = code;
            p[1] = 2;
            p[4] = Subnet;
            p[5] = Node;
            p[6] = (byte)data.Length;
            data.CopyTo(p, 7);
            Send(0x0E, p);
        }

        /// <summary>The value of a firmware NV that the chip holds (QUERY_NV).</summary>
        public byte[] QueryNV(int index)
        {
            Send(0x06, (byte)index);
            byte[] f = Next(0x0A, x => x[2] == index);
            byte[] value = new byte[f[3]];
            Array.Copy(f, 4, value, 0, value.Length);
            return value;
        }

        /// <summary>The next frame of this code that matches, waiting up to the time.</summary>
        public byte[] Next(byte code, Func<byte[], bool> match = null, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            byte[] f;
            while (frames.TryTake(out f, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
                if ((f[0] == code) && ((match == null) || match(f)))
                    return f;
            throw new TimeoutException(string.Format("No frame {0:X2} from the network within {1} s", code, seconds));
        }

        /// <summary>The value of the next update that the firmware propagates for its NV (SEND_NV).</summary>
        public byte[] NextNV(int index, int seconds = 10)
        {
            byte[] f = Next(0x08, x => (x[2] == index) && (x[4] == 1), seconds);
            byte[] value = new byte[f[3]];
            Array.Copy(f, 5, value, 0, value.Length);
            return value;
        }

        /// <summary>The data of the next explicit message the firmware sends to this node (MSG_OUT).</summary>
        public byte[] Reply(int seconds = 10)
        {
            byte[] f = Next(0x0F, x => (x[9] == Subnet) && (x[10] == Node), seconds);
            byte[] data = new byte[f[11]];
            Array.Copy(f, 12, data, 0, data.Length);
            return data;
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }
}
