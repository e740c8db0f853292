using System;
using System.Collections.Generic;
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
        Process start;
        FileStream console;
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
            ProcessStartInfo psi = new ProcessStartInfo("/bin/bash", Path.Combine(Top, "stubs", "board", "start"));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.EnvironmentVariables["GARLATIA_RUN"] = Run;
            psi.EnvironmentVariables["GARLATIA_BUILD"] = Path.Combine(Top, "001_ZallaNex", "bin", "Debug", "net48");
            start = Process.Start(psi);
            string peer = Path.Combine(Run, "COM1.peer");
            for (int i = 0; i < 600 && !File.Exists(peer); i++)
                Thread.Sleep(50);
            console = new FileStream(peer, FileMode.Open, FileAccess.ReadWrite);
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
            console.Write(b, 0, b.Length);
            console.Flush();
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
                start.WaitForExit(10000);
            }
            if (console != null)
                console.Dispose();
            start = null;
            console = null;
        }

        public void Dispose()
        {
            Stop();
            try { Directory.Delete(Run, true); } catch { }
        }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static string FindTop()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "GarlaTia.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
