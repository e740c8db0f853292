// Stand-in for the Windows CE process helpers (toolhelp) that the firmware calls, handed on to
// System.Diagnostics.Process. A process's path is read from /proc: for a program run by an
// interpreter (mono, a shell) it is the first non-option argument, else the program itself, and it
// is given in the form the firmware builds its own paths: "<folder>\<file>".
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ZallaNex
{
    public class ProcessInfo
    {
        public string FullPath;
        public IntPtr Pid;

        public void Kill()
        {
            ProcessCE.Kill(Pid);
        }
    }

    public static class ProcessCE
    {
        public static ProcessInfo[] GetProcesses()
        {
            List<ProcessInfo> list = new List<ProcessInfo>();
            foreach (Process p in Process.GetProcesses())
            {
                string path = ImagePath(p.Id);
                if (path != null)
                    list.Add(new ProcessInfo { FullPath = path, Pid = (IntPtr)p.Id });
            }
            return list.ToArray();
        }

        public static IntPtr FindProcessPID(string exePath)
        {
            string wanted = Normalize(exePath);
            foreach (ProcessInfo p in GetProcesses())
                if (Normalize(p.FullPath) == wanted)
                    return p.Pid;
            return IntPtr.Zero;
        }

        public static bool IsRunning(string exePath)
        {
            return FindProcessPID(exePath) != IntPtr.Zero;
        }

        public static bool Kill(IntPtr pid)
        {
            try
            {
                Process.GetProcessById((int)pid).Kill();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool FindAndKill(string exePath)
        {
            IntPtr pid = FindProcessPID(exePath);
            return pid != IntPtr.Zero && Kill(pid);
        }

        static string Normalize(string path)
        {
            return path == null ? null : path.Replace('\\', '/');
        }

        static string ImagePath(int pid)
        {
            try
            {
                string[] args = File.ReadAllText(string.Format("/proc/{0}/cmdline", pid), Encoding.UTF8).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 0)
                    return null;
                string image = args[0];
                string name = Path.GetFileName(image);
                if (name.StartsWith("mono") || name == "sh" || name == "bash" || name == "dash")
                {
                    image = null;
                    for (int i = 1; i < args.Length && image == null; i++)
                        if (!args[i].StartsWith("-"))
                            image = args[i];
                    if (image == null)
                        return null;
                }
                if (!Path.IsPathRooted(image))
                    image = Path.GetFullPath(Path.Combine(ReadLink(string.Format("/proc/{0}/cwd", pid)), image));
                return Path.GetDirectoryName(image) + "\\" + Path.GetFileName(image);
            }
            catch
            {
                return null;
            }
        }

        [DllImport("libc", SetLastError = true)]
        static extern int readlink(string path, byte[] buf, int size);

        static string ReadLink(string link)
        {
            byte[] buf = new byte[4096];
            int n = readlink(link, buf, buf.Length);
            if (n < 0)
                throw new IOException(link);
            return Encoding.UTF8.GetString(buf, 0, n);
        }
    }
}
