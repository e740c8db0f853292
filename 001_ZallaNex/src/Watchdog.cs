using System;
using System.Collections.Generic;
using System.Threading;

namespace ZallaNex
{
    /// <summary>
    /// Named software watchdogs, one per task. A watchdog that is started and not refreshed within
    /// its timeout is logged and, when it was created with reboot set, asks SysBoot for a reboot.
    /// Stop suspends supervision until the next Start.
    /// </summary>
    public static class Watchdog
    {
        private const string MODULE_NAME = "Watchdog";
        /// <summary>
        /// An expiry is noticed up to one period after its timeout.
        /// </summary>
        private const int CHECK_PERIOD = 100;   // ms

        private class Entry
        {
            public int timeout;
            public bool reboot;
            public bool started;
            public int refreshed;
        }

        private static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private static Thread thread;
        private static volatile bool stop;
        private static volatile bool running;

        public static bool IsRunning
        {
            get { return running; }
        }

        public static int Initialize()
        {
            try
            {
                stop = false;
                thread = new Thread(Supervise);
                thread.IsBackground = true;
                thread.Start();
                // Waits up to about 100 ms for the thread to set running; a slower start returns
                // -1 with the thread still started.
                for (int i = 0; i < 10 && !running; i++)
                    Thread.Sleep(10);
                return running ? 0 : -1;
            }
            catch
            {
                return -255;
            }
        }

        public static void Shutdown()
        {
            stop = true;
            if (thread != null)
                thread.Join(2 * CHECK_PERIOD);
        }

        /// <summary>
        /// Creates the watchdog, or resets it when it exists already; it starts stopped.
        /// </summary>
        public static void Create(string name, int timeoutMs, bool reboot)
        {
            lock (entries)
            {
                Entry e = new Entry();
                e.timeout = timeoutMs;
                e.reboot = reboot;
                // Replacing the entry drops its started state and refresh time.
                entries[name] = e;
            }
        }

        public static void Start(string name)
        {
            lock (entries)
            {
                Entry e;
                if (entries.TryGetValue(name, out e))
                {
                    // The time is reset so a stale stamp cannot expire the watchdog at once.
                    e.refreshed = Environment.TickCount;
                    e.started = true;
                }
            }
        }

        public static void Stop(string name)
        {
            lock (entries)
            {
                Entry e;
                if (entries.TryGetValue(name, out e))
                    e.started = false;
            }
        }

        public static void Refresh(string name)
        {
            lock (entries)
            {
                Entry e;
                // A stopped watchdog only has its time updated; it stays stopped.
                if (entries.TryGetValue(name, out e))
                    e.refreshed = Environment.TickCount;
            }
        }

        private static void Supervise()
        {
            running = true;
            while (!stop)
            {
                Thread.Sleep(CHECK_PERIOD);
                List<string> expired = new List<string>();
                bool reboot = false;
                lock (entries)
                {
                    foreach (KeyValuePair<string, Entry> kv in entries)
                    {
                        Entry e = kv.Value;
                        // The unchecked difference survives the TickCount wrap: refreshed at
                        // int.MaxValue - 50 and now int.MinValue + 49 gives 100.
                        if (e.started && unchecked(Environment.TickCount - e.refreshed) > e.timeout)
                        {
                            // Stopped on expiry, so each expiry is reported once until the next
                            // Start.
                            e.started = false;
                            expired.Add(kv.Key);
                            reboot |= e.reboot;
                        }
                    }
                }
                // Logging and the reboot run outside the lock, so the 500 ms wait in Reboot does
                // not block Refresh.
                foreach (string name in expired)
                {
                    OEConsole.WriteLine(string.Format("Watchdog [{0}] expired !!", name));
                    SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Watchdog [{0}] expired.", name));
                }
                if (reboot)
                    SysBoot.Reboot(SysBoot.RebootRequest.System);
            }
            running = false;
        }
    }
}
