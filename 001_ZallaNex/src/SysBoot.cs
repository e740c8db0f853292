using System;
using Microsoft.Win32;

namespace ZallaNex
{
    /// <summary>
    /// Boot retry counter and reboot requests. The counter is kept in the registry, so it survives
    /// a reboot. A reboot ends the process with REBOOT_EXIT_CODE; the board's start command then
    /// starts the application again.
    /// </summary>
    public static class SysBoot
    {
        public enum RebootRequest
        {
            System,
            Console,
            OmniGTW,
            FirmwareUpdate,
            Lon,
            Web
        }

        public const int REBOOT_EXIT_CODE = 3;
        private const string REG_KEY = "HKEY_LOCAL_MACHINE\\Software\\Omnibus";

        public static byte BootCount
        {
            get
            {
                try
                {
                    return Convert.ToByte(Registry.GetValue(REG_KEY, "BootCount", 0));
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                Registry.SetValue(REG_KEY, "BootCount", (int)value);
            }
        }

        public static void Reboot(RebootRequest why)
        {
            SysLog.Write(SysLog.LogType.Warning, "System", string.Format("Reboot requested ({0}).", why));
            OEConsole.WriteLine(string.Format("Rebooting ({0}) ...", why));
            Environment.Exit(REBOOT_EXIT_CODE);
        }
    }
}
