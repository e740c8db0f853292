using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace ZallaNex
{
    /// <summary>
    /// Boot retry counter and reboot requests. The counter is kept in the registry, so it survives
    /// a reboot.
    /// </summary>
    public static class SysBoot
    {
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool KernelIoControl(uint code, IntPtr inBuf, int inSize, IntPtr outBuf, int outSize, IntPtr returned);

        public enum RebootRequest
        {
            System,
            Console,
            OmniGTW,
            FirmwareUpdate,
            Lon,
            Web
        }

        private const uint IOCTL_HAL_REBOOT = 0x0101003C;
        /// <summary>
        /// The same key as REG_SUBKEY: the full path for Registry.GetValue, the path under
        /// LocalMachine for CreateSubKey.
        /// </summary>
        private const string REG_KEY = "HKEY_LOCAL_MACHINE\\Software\\Omnibus";
        private const string REG_SUBKEY = "Software\\Omnibus";

        public static byte BootCount
        {
            get
            {
                try
                {
                    // A missing or unreadable value gives 0, and so does a stored number outside
                    // 0..255, as its OverflowException is caught.
                    return Convert.ToByte(Registry.GetValue(REG_KEY, "BootCount", 0));
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(REG_SUBKEY))
                {
                    // Stored as an int, which the getter converts back to a byte.
                    key.SetValue("BootCount", (int)value);
                    // Flushed now so the count is kept even when a reboot follows at once.
                    key.Flush();
                }
            }
        }

        public static void Reboot(RebootRequest why)
        {
            SysLog.Write(SysLog.LogType.Warning, "System", string.Format("Reboot requested ({0}).", why));
            OEConsole.WriteLine(string.Format("Rebooting ({0}) ...", why));
            // Lets the console and the log take the last lines before the reset.
            Thread.Sleep(500);
            KernelIoControl(IOCTL_HAL_REBOOT, IntPtr.Zero, 0, IntPtr.Zero, 0, IntPtr.Zero);
        }
    }
}
