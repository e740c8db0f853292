// Stand-in for the board's Toradex CE libraries (gpio, adc, TdxCommon, update, sysinfo), which this
// machine does not have. Each GPIO pin keeps its level in a small file, gpio/<pin number> ("0" or
// "1"), in a folder beside the program: a user sets an input (DI1 = pin 74, DI2 = pin 72) by writing
// the file and reads an output (relay = pin 73, LEDs) from it. Each ADC channel reads its value in
// microvolts from adc/<channel> beside the program, or a nominal reading when the file is absent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

public static class TdxCommon
{
    public enum ParamStorageType { StoreToRegistry = 0, StoreVolatile = 1 }
}

public static class gpio
{
    public struct uIo
    {
        public UInt16 number;
        public UInt16 type;
        public uIo(UInt16 number, UInt16 type) { this.number = number; this.type = type; }
    }

    public enum tIoDirection { ioInput = 0, ioOutput = 1 }
    public enum tIoLevel { ioLow = 0, ioHigh = 1 }

    static readonly Dictionary<int, tIoDirection> dirs = new Dictionary<int, tIoDirection>();

    static string PinFile(uIo io)
    {
        string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gpio");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, io.number.ToString());
    }

    public static IntPtr Gpio_Init(string regPath) { return (IntPtr)1; }
    public static bool Gpio_Open(IntPtr h) { return h != IntPtr.Zero; }
    public static bool Gpio_Close(IntPtr h) { return true; }
    public static bool Gpio_Deinit(IntPtr h) { return true; }
    public static void Gpio_ConfigureAsGpio(IntPtr h, uIo io) { }

    public static void Gpio_SetDir(IntPtr h, uIo io, tIoDirection dir)
    {
        lock (dirs) dirs[io.number] = dir;
    }

    public static tIoDirection Gpio_GetDir(IntPtr h, uIo io)
    {
        lock (dirs) return dirs.ContainsKey(io.number) ? dirs[io.number] : tIoDirection.ioInput;
    }

    public static void Gpio_SetLevel(IntPtr h, uIo io, tIoLevel level)
    {
        lock (dirs) File.WriteAllText(PinFile(io), level == tIoLevel.ioHigh ? "1" : "0");
    }

    public static tIoLevel Gpio_GetLevel(IntPtr h, uIo io)
    {
        lock (dirs)
        {
            string f = PinFile(io);
            return File.Exists(f) && File.ReadAllText(f).Trim() == "1" ? tIoLevel.ioHigh : tIoLevel.ioLow;
        }
    }
}

public static class adc
{
    static readonly List<string> channels = new List<string>();

    public static IntPtr Adc_Init(string port)
    {
        lock (channels) { channels.Add(port); return (IntPtr)channels.Count; }
    }

    public static bool Adc_SetConfigInt(IntPtr h, string name, UInt32 value, TdxCommon.ParamStorageType storage) { return h != IntPtr.Zero; }
    public static bool Adc_Open(IntPtr h) { return h != IntPtr.Zero; }
    public static bool Adc_Close(IntPtr h) { return true; }
    public static bool Adc_Deinit(IntPtr h) { return true; }

    /// <summary>Writes the channel's reading in microvolts, as a 32-bit integer, to microVolts.</summary>
    public static UInt32 Adc_Read(IntPtr h, IntPtr microVolts, UInt32 maxBytes)
    {
        string port;
        lock (channels) port = channels[(int)h - 1];
        string f = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adc"), port);
        // Nominal readings: ADC1 is the case temperature sensor (25 °C), ADC2 the 24 V supply divider.
        int uv = File.Exists(f) ? int.Parse(File.ReadAllText(f).Trim()) : (port == "ADC1" ? 1564800 : 1440000);
        Marshal.WriteInt32(microVolts, uv);
        return 4;
    }
}

public static class update
{
    public static IntPtr Upd_Init(string regPath) { return (IntPtr)1; }

    /// <summary>
    /// Saves the registry now, as the board saves its hive to flash. Mono keeps the registry in
    /// files but writes a changed key only some seconds later, so every loaded key is flushed here.
    /// </summary>
    public static bool Upd_RegistrySave(IntPtr h)
    {
        try
        {
            Type handler = typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler");
            IDictionary keys = (IDictionary)handler.GetField("dir_to_handler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            MethodInfo flush = handler.GetMethod("Flush");
            lock (handler)
                foreach (object key in new ArrayList(keys.Values))
                    flush.Invoke(key, null);
            return true;
        }
        catch
        {
            return false;
        }
    }
}

public static class sysinfo
{
    public static IntPtr Sys_Init() { return (IntPtr)1; }

    /// <summary>Only the RAM size can be read off this machine; the board's other values stay unset.</summary>
    public static bool Sys_GetConfigInt(IntPtr h, string name, ref UInt32 value)
    {
        if (name != "RamMB" || !File.Exists("/proc/meminfo"))
            return false;
        foreach (string line in File.ReadAllLines("/proc/meminfo"))
            if (line.StartsWith("MemTotal:"))
            {
                value = (UInt32)(UInt64.Parse(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) / 1024);
                return true;
            }
        return false;
    }
}
