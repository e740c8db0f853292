/*
 * Boots an embedded access-control controller, then hands the serial console to an interactive
 * menu until the operator quits. Main loads two helper assemblies, ends any other running copy of
 * the same executable, and starts each subsystem in a fixed order. It prints an aligned OK or
 * ERROR for each step and folds failures into a fatal flag and a boot flag, and the boot flag
 * triggers a counted reboot. The static AppStatus object holds the start time and the
 * configuration error flags that decide the final status LED colour. After startup, MainMenu and
 * its four submenus read commands in loops that survive exceptions, and leaving the main menu runs
 * Shutdown, which stops the subsystems and closes the console.
 */
using System;
using System.Net;
using System.Threading;

namespace ZallaNex
{
    class Program
    {

        /// <summary>
        /// Process-wide health record shared by startup and the menus. Startup writes InitError.
        /// The per-area configuration flags are combined by ConfigError, which Main reads once,
        /// after every driver has been loaded, to choose between a green and a red LED.
        /// </summary>
        public class ApplicationStatus
        {
            /// <summary>
            /// Set to true only on the fatal startup path and to false on the clean path. The value
            /// is fixed once startup finishes, and nothing in this class clears it.
            /// </summary>
            public bool      InitError;
            public bool      LONConfigError;
            /// <summary>
            /// Holds one flag per UART driver, sized by UARTDrivers.NUM_UART_DRIVERS. Every loop
            /// over it uses that same constant, so changing the driver count resizes both the array
            /// and all the checks together.
            /// </summary>
            public bool[]    COMConfigError;
            public bool      TBSConfigError;
            public bool      SYSConfigError;
            /// <summary>
            /// Captured when the instance is built. Because AppStatus is a static field
            /// initializer, this is about when Program first starts. Menu option 1 prints it as the
            /// "running since" time.
            /// </summary>
            public DateTime  BootTime;
            /// <summary>
            /// The array must be allocated before ClearConfigErr runs, because that method indexes
            /// COMConfigError. Reversing these two lines would throw a NullReferenceException while
            /// the static AppStatus field is being initialised.
            /// </summary>
            public ApplicationStatus()
            {
                this.BootTime    = DateTime.Now;
                this.InitError = false;
                this.COMConfigError = new bool[UARTDrivers.NUM_UART_DRIVERS];
                this.ClearConfigErr();     
            }
            /// <summary>
            /// Resets every configuration flag, including each per-COM entry, to false. It leaves
            /// InitError and BootTime unchanged, so it clears configuration state only, not the
            /// startup outcome.
            /// </summary>
            public void ClearConfigErr()
            {
                for (int i = 0; i < UARTDrivers.NUM_UART_DRIVERS; i++) this.COMConfigError[i] = false; 
                this.LONConfigError = false;    
                this.TBSConfigError = false;  
                this.SYSConfigError = false; 
            }
            /// <summary>
            /// True as soon as any single flag is set. The checks return early in the order COM
            /// ports, LON, TBS, SYS. For example, with two UART drivers, COMConfigError of {false,
            /// true} returns true at the second port without looking at the other flags.
            /// </summary>
            public bool ConfigError
            {
                get
                {
                    for (int i = 0; i < UARTDrivers.NUM_UART_DRIVERS; i++)
                    {
                       if(this.COMConfigError[i]) return true;
                    } 
                    if(this.LONConfigError) return true;
                    if(this.TBSConfigError) return true;
                    if(this.SYSConfigError) return true;
                    return false;
                }
            }
        }
        /// <summary>
        /// A single shared instance that startup, the menus and any other code in the program can
        /// reach through Program.AppStatus.
        /// </summary>
        static public ApplicationStatus AppStatus = new ApplicationStatus();
        /// <summary>
        /// Starts the subsystems one by one and decides how the boot ended: a clean start, a fatal
        /// start without a reboot, or a counted reboot. It then runs the menu until the operator
        /// exits, and finally shuts everything down. Any exception escaping the sequence skips the
        /// menu and Shutdown and lands in the catch block.
        /// </summary>
        static private void Main(string[] args)
        {
            int  res;
            // _fatalErr records that something failed to start. _bootError records the subset of
            // failures serious enough to request a reboot. Every step that sets _bootError also
            // sets _fatalErr, so a boot error always implies a fatal error.
            bool _fatalErr = false;
            bool _bootError = false; 

            try
            {
                // Both assemblies are loaded from the dll subfolder before the file system and the
                // SQL data layer are used. If either file cannot be loaded, LoadFrom throws and
                // control jumps straight to the catch block, which counts a boot attempt.
                System.Reflection.Assembly.LoadFrom("dll\\Ionic.Zip.CF.dll");
                System.Reflection.Assembly.LoadFrom("dll\\System.Data.SQLite.dll");
                FileSystem.Initialize();

                // Scans every running process for other instances of this same executable, using
                // the path set up by FileSystem.Initialize, which is why that call must come
                // first.
                ProcessInfo[] procs = ProcessCE.GetProcesses();

                foreach (ProcessInfo p in procs)
                {
                    // An entry is killed only when its full path matches this program's exe and
                    // its Pid differs from the current process id. This compares the current id,
                    // cast to IntPtr, against Pid, so the running instance never kills itself.
                    if (p.FullPath == FileSystem.AppExeFile && p.Pid != (IntPtr)System.Diagnostics.Process.GetCurrentProcess().Id)
                    {
                        p.Kill();
                    }
                }

                // Initialize console at the beginning
                OEConsole.Initialize("COM1", true);
                // The banner and all later step reports go to the console opened on COM1 just
                // above. Anything that fails before this point is reported only by the catch
                // block.
                OEConsole.NewLine();

                OEConsole.WriteLine("=========================================");
                OEConsole.WriteLine("Example Systems Ltd"); 
                OEConsole.WriteLine("Sample Road 1");            
                OEConsole.WriteLine("XX-0000 Sampletown");           
                OEConsole.NewLine();                            
                OEConsole.WriteLine(String.Format("Firmware : {0}", SysConfig.FirmwareName));          
                OEConsole.WriteLine(String.Format("Version  : {0}", SysConfig.FirmwareVersion));       
                OEConsole.WriteLine("=========================================");
                OEConsole.NewLine();

                // Each step label is left-aligned and padded to 45 characters, and the true
                // argument keeps the cursor on the same line. For example, "Starting HTTP Server
                // ..." (24 characters) gets 21 spaces, so every OK or ERROR prints in the same
                // column.
                OEConsole.Write(String.Format("{0,-45}","Initializing Hardware ..."), true);
                // Hardware failure sets only _fatalErr. On its own, it leads to the red LED and
                // the fatal banner but not to an automatic reboot.
                if ((res = HW.Initialize())<0) _fatalErr = true; 
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));             
                // Orange marks "startup in progress". It is replaced with red or green once all
                // steps have run and the outcome is known.
                HW.SetLed(HW.LedType.Led_STATUS, HW.LedState.Led_Orange);

                // The system log starts right after the hardware. Every failure from here on can
                // also be written to SysLog, including the reboot and fatal messages further down.
                SysLog.Initialize();
                // The logged version comes from the executing assembly's metadata, while the
                // console banner uses SysConfig.FirmwareVersion, so the two can show different
                // strings.
                SysLog.Write(SysLog.LogType.Info, "System", String.Format("Application started. Firmware version : {0}",System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()));
  
                OEConsole.Write(String.Format("{0,-45}", "Initializing System Configuration  ..."),true);
                // From here on, most steps set both flags on a negative result, so each of those
                // failures counts toward a reboot attempt. Later steps still run after a failure,
                // so the console lists the state of every subsystem.
                if ((res = SysConfig.Initialize()) < 0) _fatalErr = _bootError = true; 
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" :"ERROR")); 
           
                OEConsole.Write(String.Format("{0,-45}", "Initializing System Watchdog  ..."),true);
                if ((res = Watchdog.Initialize()) < 0) _fatalErr = _bootError = true; 
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));             
 
                OEConsole.Write(String.Format("{0,-45}", "Starting HTTP Server ..."),true);
                if ((res = WebServer.Initialize()) < 0) _fatalErr = _bootError = true; 
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" :"ERROR")); 
               
                OEConsole.Write(String.Format("{0,-45}", "Starting Firmware Update driver ..."),true);
                if ((res = FwUpdate.Initialize()) < 0) _fatalErr = _bootError = true; 
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" :"ERROR"));

                OEConsole.NewLine();
                OEConsole.Write(String.Format("{0,-45}", "Loading Access Control data ..."), true);
                // FilesSQL.Initialize uses a richer result than the other steps. A value of 0 or
                // more means success, 1 means a new database was created, -1 to -6 name the table
                // that failed, and any other negative value is reported as an exception.
                res = FilesSQL.Initialize();
                if (res >= 0)
                {
                    OEConsole.WriteLine("OK");
                    OEConsole.NewLine();
                    // A freshly created database is announced before the counts, so the zero or
                    // near-zero record counts below are not mistaken for lost data.
                    if (res == 1) 
                    {
                        OEConsole.WriteLine("A new Access Control Database has been created !!");
                        OEConsole.NewLine();
                    }   

                    // Gates are counted with GeteUsedCount, while the other tables use Count.
                    // Gates therefore report only used entries, while each other table reports its
                    // full record count.
                    OEConsole.WriteLine(String.Format("Number of Gates           : {0}", FilesSQL.GateConfigSQL.GeteUsedCount()));
                    OEConsole.WriteLine(String.Format("Number of Badges          : {0}", FilesSQL.BadgesSQL.Count));
                    OEConsole.WriteLine(String.Format("Number of TimeTables      : {0}", FilesSQL.TimeTablesSQL.Count));
                    OEConsole.WriteLine(String.Format("Number of Exceptions      : {0}", FilesSQL.ExceptionsSQL.Count));
                    OEConsole.WriteLine(String.Format("Number of Festivities     : {0}", FilesSQL.FestivitiesSQL.Count));
                    OEConsole.WriteLine(String.Format("Number of Events          : {0}", FilesSQL.EventsSQL.Count));
                }
                else
                {
                    OEConsole.WriteLine("ERROR");
                    _fatalErr = _bootError = true;

                    // Maps each negative code to its table in the same order as the success counts
                    // above. For example, -4 prints the Exception message. Any value below -6
                    // falls to the generic exception message.
                    if (res == -1) OEConsole.WriteLine(String.Format("Unable to initialize [GateConfig] data."));
					else if (res == -2) OEConsole.WriteLine(String.Format("Unable to initialize [Badge] data."));
					else if (res == -3) OEConsole.WriteLine(String.Format("Unable to initialize [Timetable] data."));
					else if (res == -4) OEConsole.WriteLine(String.Format("Unable to initialize [Exception] data."));
					else if (res == -5) OEConsole.WriteLine(String.Format("Unable to initialize [Festivity] data."));
					else if (res == -6) OEConsole.WriteLine(String.Format("Unable to initialize [Event] data."));
					else OEConsole.WriteLine(String.Format("Unable to initialize Access Control data. (Exception occurred.)")); ;
                } 
               
                OEConsole.NewLine();
                OEConsole.Write(String.Format("{0,-45}", "Starting Gateway Communication Server..."), true);
                // The gateway communication server starts after the access-control data is loaded,
                // whether or not that load succeeded.
                if ((res = GTWComm.Initialize()) < 0) _fatalErr = _bootError = true; 
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));

                OEConsole.Write(String.Format("{0,-45}", "Starting Lonworks driver ..."), true);
                // The LON driver has two levels of failure. A result of -1 sets only _fatalErr, so
                // there is no reboot. Any result below -1 also sets _bootError. For example, -1
                // ends in the fatal banner, while -2 counts toward a reboot.
                if ((res = Lonworks.LON.Initialize()) < 0) 
                {
                    _fatalErr = true;
                    if (res < -1) _bootError = true;
                }
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));

                OEConsole.Write(String.Format("{0,-45}", "Starting Lonworks FTP ..."), true);
                // The LON FTP layer, the LON application task and the access-control task start
                // after the base LON driver, and each is attempted even if the base driver
                // reported an error.
                if ((res = Lonworks.LWFTP.Initialize()) < 0) _fatalErr = _bootError = true;
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));

                OEConsole.Write(String.Format("{0,-45}", "Starting LON Application Task ..."), true);
                if ((res = LonApplTask.Initialize()) < 0) _fatalErr = _bootError = true;
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));

                OEConsole.Write(String.Format("{0,-45}", "Starting Access Control Task ..."), true);
                if ((res = AccessControlTask.Initialize()) < 0) _fatalErr = _bootError = true;
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));




                OEConsole.Write(String.Format("{0,-45}", "Starting TBS Driver ..."), true);
                // The TBS driver and the two UART drivers are started with Load rather than
                // Initialize. Each port is loaded separately, so a failure on COM1 still lets COM2
                // be attempted.
                if ((res = TBSDriver.Load()) < 0) _fatalErr = _bootError = true;
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));

                OEConsole.Write(String.Format("{0,-45}", "Starting COM1 Driver ..."), true);
                if ((res = UARTDrivers.Load(HW.UartPort.COM1)) < 0) _fatalErr = _bootError = true;
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));

                OEConsole.Write(String.Format("{0,-45}", "Starting COM2 Driver ..."), true);
                if ((res = UARTDrivers.Load(HW.UartPort.COM2)) < 0) _fatalErr = _bootError = true;
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));

                OEConsole.Write(String.Format("{0,-45}", "Initializing Periodic Task  ..."), true);
                // PeriodicTask must be initialised before tasks and files are registered with it.
                // The AddTask and AddFile calls below still run even when this step reports an
                // error.
                if ((res = PeriodicTask.Initialize()) < 0) _fatalErr = _bootError = true;
                OEConsole.WriteLine(String.Format("{0}", (res >= 0) ? "OK" : "ERROR"));   

                // Add Periodic Tasks
                PeriodicTask.AddTask("Clean SysLog", new TimeSpan(23, 0, 0), new PeriodicTask.TaskCallback(SysLog.DeleteOldEntries));
                // Two cleanup jobs are registered with TimeSpan values of 23 h and 23 h 10 min.
                // Their callbacks delete old system log entries and old access events. The
                // retention limits are set in the system configuration menu.
                PeriodicTask.AddTask("Clean Access Events", new TimeSpan(23, 10, 0), new PeriodicTask.TaskCallback(FilesSQL.EventsSQL.DeleteOldEvents));

                // Each configuration file path is paired with the driver callback that handles an
                // upload of that file. This covers the LON XML file, the COM1 and COM2 files and
                // the TBS file.
                PeriodicTask.AddFile(FileSystem.LON_CONFIG_FILE, new PeriodicTask.FileUpdateCallback(Lonworks.LON.OnXmlConfigFileUpload));
                PeriodicTask.AddFile(FileSystem.COM1_CONFIG_FILE, new PeriodicTask.FileUpdateCallback(UARTDrivers.OnCOM1ConfigFileUpload));
                PeriodicTask.AddFile(FileSystem.COM2_CONFIG_FILE, new PeriodicTask.FileUpdateCallback(UARTDrivers.OnCOM2ConfigFileUpload));
                PeriodicTask.AddFile(FileSystem.TBS_CONFIG_FILE, new PeriodicTask.FileUpdateCallback(TBSDriver.OnTBSConfigFileUpload));

                OEConsole.NewLine();

                // Check if there is a fatal error
                if (_fatalErr)
                {
                    // Reached when any step failed. InitError is set and the LED turns red before
                    // deciding whether a reboot is allowed.
                    AppStatus.InitError = true; 
                    HW.SetLed(HW.LedType.Led_STATUS, HW.LedState.Led_Red);

                    // if there is a boot error: force reboot
                    if (_bootError)
                    {
                        // Verifica il numero di tentativi di boot 
                        byte bootCount = SysBoot.BootCount;
                        // The value is read before the increment, so the comparison below uses the
                        // count from before this attempt. Trace: stored 0 becomes 1 and reboots; 1
                        // becomes 2 and reboots; 2 becomes 3 and reboots; then 3 fails the check
                        // and falls through to the fatal report.
                        SysBoot.BootCount++;

                        // 3 tentativi sono consentiti 
                        if (bootCount < 3)
                        {
                            // The message shows the count after the increment. The first retry
                            // therefore reads "Trying to reboot (1)" and the third reads "(3)".
                            String msg = String.Format("Unable to start application correctly. Trying to reboot ({0}) ...", SysBoot.BootCount);

                            OEConsole.WriteLine(msg);
                            SysLog.Write(SysLog.LogType.Error, "System", msg);
                            SysBoot.Reboot(SysBoot.RebootRequest.System);
                            // The jump skips the BootCount reset and the fatal banner below, so
                            // the incremented counter is not cleared on this path. Control still
                            // reaches the menu after the reboot has been requested.
                            goto exit_label;
                        }
                    }

                    // Segnala l'errore fatale
                    SysBoot.BootCount = 0;
                    // The counter is reset once the retries are used up, or when the failure never
                    // qualified for a reboot. The next start then gets the full three attempts
                    // again.
                    SysLog.Write(SysLog.LogType.Error, "System", "FATAL ERROR: Could not start the application !");
                    OEConsole.WriteLine("**************************************************");
                    OEConsole.WriteLine("* FATAL ERROR: Could not start the application ! *");
                    OEConsole.WriteLine("**************************************************");
                    OEConsole.NewLine();
                    
                }
                else
                {
                    // A clean start clears the boot counter, so earlier failed attempts no longer
                    // count toward the limit.
                    SysBoot.BootCount = 0;
                    // The success message and the "OK" firmware file are produced only on a clean
                    // start. A start with errors leaves them unchanged.
                    FwUpdate.Message  = String.Format("Firmware successfully installed. <br />[ Version : {0} ]",SysConfig.FirmwareVersion);
                    FwUpdate.BuildFirmwareFile("OK");
                    AppStatus.InitError = false;

                    // Even when every subsystem started, a configuration flag in AppStatus turns
                    // the LED red instead of green. The two red states are told apart by
                    // InitError, which is false here.
                    if (AppStatus.ConfigError) 
                    {
                        // Show configuration error
                        HW.SetLed(HW.LedType.Led_STATUS, HW.LedState.Led_Red);
                    }
                    else
                    {
                        HW.SetLed(HW.LedType.Led_STATUS, HW.LedState.Led_Green);
                    }
                }

                // Every outcome meets here: a clean start, a fatal start, or a requested reboot.
                // The menu runs in each case, so the console stays usable even after a failed
                // boot.
                exit_label:

                MainMenu();
                // Shutdown runs only after MainMenu returns, which happens when the operator
                // confirms "x". An exception that escapes Main's try block skips both calls.
                Shutdown();
   

            }
            catch (Exception ex)
            {
                // Any exception from startup, the menu or shutdown is written to the console and
                // then logged with its stack trace.
                OEConsole.WriteLine(ex.Message);
                SysLog.Write(SysLog.LogType.Error, "System", String.Format("Exception. {0}\r\n{1}", ex.Message,ex.StackTrace));

                // The retry rule matches the boot-error path: up to three reboots while the stored
                // count is below 3. Once the limit is reached, Main simply returns. This path
                // never resets the counter, so repeated exceptions stay at or past the limit.
                byte bootCount = SysBoot.BootCount;
                SysBoot.BootCount++;

                // Reboot if error 
                if (bootCount < 3)
                {
                    SysBoot.Reboot(SysBoot.RebootRequest.System);
                }
            }
        }

        /// <summary>
        /// Stops the subsystems in a fixed order, which is not the reverse of the startup order,
        /// and reports each one. Closing the console comes last, because every step above writes to
        /// it.
        /// </summary>
        static public void Shutdown()
        {
            OEConsole.NewLine();

            OEConsole.Write(String.Format("{0,-45}", "Shutdown System Watchdog ..."),true);
            Watchdog.Shutdown();
            // After each Shutdown call, the matching IsRunning is checked once. If the component
            // still reports running, the line shows TIMEOUT instead of OK, but the sequence goes
            // on to the next component either way.
            OEConsole.WriteLine(Watchdog.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown Periodic Task ..."), true);
            PeriodicTask.Shutdown();
            OEConsole.WriteLine(PeriodicTask.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown HTTP Server ..."),true);
            WebServer.Shutdown();
            OEConsole.WriteLine(WebServer.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown Firmware Update driver ..."),true);
            FwUpdate.Shutdown();
            OEConsole.WriteLine(FwUpdate.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown Gateway Communication Server ..."),true);
            GTWComm.Shutdown();
            OEConsole.WriteLine(GTWComm.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown Lon Application task ..."),true);
            LonApplTask.Shutdown();
            OEConsole.WriteLine(LonApplTask.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown TBS Driver ..."),true);
            TBSDriver.Shutdown();
            OEConsole.WriteLine(TBSDriver.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown UART Drivers ..."),true);
            UARTDrivers.Shutdown();
            // The UART check is a method with no argument, unlike the per-port IsRunning(port)
            // overload used in the device information screen. It reports on the drivers as a
            // group.
            OEConsole.WriteLine(UARTDrivers.IsRunning() ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown Access Control task ..."),true);
            AccessControlTask.Shutdown();
            OEConsole.WriteLine(AccessControlTask.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown Lon FTP driver ..."), true);
            Lonworks.LWFTP.Shutdown();
            OEConsole.WriteLine(Lonworks.LWFTP.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.Write(String.Format("{0,-45}", "Shutdown Lon Serial driver ..."), true);
            Lonworks.LON.Shutdown();
            OEConsole.WriteLine(Lonworks.LON.IsRunning ? "TIMEOUT" : "OK");

            OEConsole.NewLine();
            OEConsole.WriteLine("Application terminated !!");

            // A one-second pause after the final message, before the console itself is shut down.
            Thread.Sleep(1000);
            OEConsole.Shutdown();

        }

        /// <summary>
        /// Top-level command loop. Each pass redraws the menu, reads one line and dispatches it.
        /// Digits must match exactly, while letters are compared case-insensitively. Unknown input
        /// just redraws the menu. The loop ends only when "x" is confirmed with "y", and an
        /// exception in any pass is printed before the loop goes on.
        /// </summary>
        static private void MainMenu()
        {
            while (true)
            {
                try
                {
                    OEConsole.NewLine();
                    OEConsole.WriteLine("MAIN MENU");
                    OEConsole.WriteLine("===========================================");
                    OEConsole.NewLine();

                    OEConsole.WriteLine("[1]  Show device information");
                    OEConsole.WriteLine("[2]  System configuration");
                    OEConsole.WriteLine("[3]  IP configuration");
                    OEConsole.WriteLine("[4]  Lonworks configuration");
                    OEConsole.WriteLine("[5]  Access control application");

                    OEConsole.NewLine();
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[d]  Debug Messages", OEConsole.Debug ? "ENABLED" : "DISABLED"));
                    // The VNC status is worked out fresh on each redraw, by checking whether a
                    // process with SysConfig.VNCPath is running.
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[v]  VNC Server", ProcessCE.IsRunning(SysConfig.VNCPath) ? "RUNNING" : "STOPPED"));

                    OEConsole.NewLine();

                    OEConsole.WriteLine("[r]  Reboot system");

                    OEConsole.WriteLine("[x]  Terminate application");
                    OEConsole.NewLine();


                    OEConsole.Write("cmd> ");
                    String key;
                    String cmd = OEConsole.ReadLine();

                    if (cmd == "1")
                    {
                        OEConsole.NewLine();
                        OEConsole.WriteLine("============== Device information ==============");
                        OEConsole.NewLine();

                        OEConsole.WriteLine(String.Format("Hardware           : {0}", SysConfig.Hardware));
                        OEConsole.WriteLine(String.Format("Serial Number      : {0}", SysConfig.SerialNumberAsString()));
                        OEConsole.WriteLine(String.Format("Boot version       : {0}", SysConfig.EbootVersion));
                        OEConsole.WriteLine(String.Format("BSP version        : {0}", SysConfig.BspVersion));
                        OEConsole.WriteLine(String.Format("Firmware version   : {0}", SysConfig.FirmwareVersion));
                        OEConsole.WriteLine(String.Format("SoC Temperature    : {0} °C", HW.GetSoCTemperature()));
                        OEConsole.WriteLine(String.Format("Supply Voltagee    : {0:0.0} V", HW.GetSupplyVoltage()));

                        OEConsole.NewLine();

                        OEConsole.WriteLine(String.Format("System Watchdog               : {0}", Watchdog.IsRunning ? "RUNNING" : "STOPPED"));
                        OEConsole.WriteLine(String.Format("Firmware Update driver        : {0}", FwUpdate.IsRunning ? "RUNNING" : "STOPPED"));
                        OEConsole.WriteLine(String.Format("Gateway Communication Server  : {0}", GTWComm.IsRunning ? "RUNNING" : "STOPPED"));
                        OEConsole.WriteLine(String.Format("HTTP Server                   : {0}", WebServer.IsRunning ? "RUNNING" : "STOPPED"));
                        OEConsole.WriteLine(String.Format("Lon Application task          : {0}", LonApplTask.IsRunning ? "RUNNING" : "STOPPED"));
                        OEConsole.WriteLine(String.Format("Lon Serial driver             : {0}", Lonworks.LON.IsRunning ? "RUNNING" : "STOPPED"));
                        OEConsole.WriteLine(String.Format("Lon FTP driver                : {0}", Lonworks.LWFTP.IsRunning ? "RUNNING" : "STOPPED"));
                        OEConsole.WriteLine(String.Format("Access Control task           : {0}", AccessControlTask.IsRunning ? "RUNNING" : "STOPPED")); 
                        OEConsole.WriteLine(String.Format("Access Control - COM1 driver  : {0}   {1}", UARTDrivers.IsRunning(HW.UartPort.COM1) ? "RUNNING" : "STOPPED", UARTDrivers.GetDriverInfo(HW.UartPort.COM1)));
                        OEConsole.WriteLine(String.Format("Access Control - COM2 driver  : {0}   {1}", UARTDrivers.IsRunning(HW.UartPort.COM2) ? "RUNNING" : "STOPPED", UARTDrivers.GetDriverInfo(HW.UartPort.COM2))); 
                        OEConsole.WriteLine(String.Format("Access Control - TBS driver   : {0}   {1}", TBSDriver.IsRunning ? "RUNNING" : "STOPPED", TBSDriver.GetDriverInfo()));
                        OEConsole.WriteLine(String.Format("Periodic Task                 : {0}   {1} Task(s) scheduled", PeriodicTask.IsRunning ? "RUNNING" : "STOPPED", PeriodicTask.Count));

                        OEConsole.NewLine();
                        OEConsole.WriteLine(String.Format("Application is running since  : {0:dd.MM.yyyy  HH:mm:ss}", AppStatus.BootTime));

                        OEConsole.NewLine();
                        // Waits for a line of input, so the information screen stays visible until
                        // the operator presses Enter.
                        OEConsole.ReadLine();
                        
                    }
                    else if (cmd == "2")
                    {
                        SystemConfigMenu();
                    }
                    else if (cmd == "3")
                    {
                        IPConfigMenu();
                    }
                    else if (cmd == "4")
                    {
                        LonworksConfigMenu();
                    }
                    else if (cmd == "5")
                    {
                        AccessAppMenu();
                    }

                    else if (cmd.ToLower() == "v")
                    {
                        // A zero handle means no VNC process was found, so the prompt offers to
                        // start the server. Otherwise it offers to stop the process that was
                        // found.
                        IntPtr hProc = ProcessCE.FindProcessPID(SysConfig.VNCPath);
                        if (hProc != IntPtr.Zero)
                        {
                            OEConsole.Write("Do you want to Stop VNC Server ? (y/[n]) : ");
                            key = OEConsole.ReadLine();
                            if (key.ToLower() == "y")
                            {
                                ProcessCE.Kill(hProc);
                                // The short sleep gives the process time to end or start before
                                // the status is checked again. The reported state is whatever
                                // IsRunning returns after that 100 ms.
                                Thread.Sleep(100);
                                OEConsole.Write(String.Format("VNC Server is {0}.", ProcessCE.IsRunning(SysConfig.VNCPath) ? "RUNNING" : "STOPPED"));
                                OEConsole.NewLine();
                                OEConsole.ReadCharNoEcho();
                            }
                        }
                        else
                        {
                            OEConsole.Write("Do you want to Start VNC Server ? (y/[n]) : ");
                            key = OEConsole.ReadLine();
                            if (key.ToLower() == "y")
                            {
                                System.Diagnostics.ProcessStartInfo pInfo = new System.Diagnostics.ProcessStartInfo();
                                pInfo.FileName = SysConfig.VNCPath;
                                System.Diagnostics.Process.Start(pInfo);
                                Thread.Sleep(100);
                                OEConsole.Write(String.Format("VNC Server is {0}.", ProcessCE.IsRunning(SysConfig.VNCPath) ? "RUNNING" : "STOPPED"));
                                OEConsole.NewLine();
                                OEConsole.ReadCharNoEcho();
                            }
                        }
                    }
                    else if (cmd.ToLower() == "d")
                    {
                        OEConsole.Write(String.Format("Do you want to {0} Debug messages ? (y/[n]) : ", OEConsole.Debug ? "disable" : "enable"));
                        key = OEConsole.ReadLine();
                        if (key.ToLower() == "y")
                        {
                            // Flips the global debug flag on OEConsole. The new state shows in the
                            // "[d]" line when the menu is redrawn.
                            OEConsole.Debug = !OEConsole.Debug;
                        }
                    }

                    else if (cmd.ToLower() == "r")
                    {
                        OEConsole.Write("Do you really want to reboot ? (y/[n]) : ");
                        key = OEConsole.ReadLine();
                        if (key.ToLower() == "y")
                        {
                            // Only a confirmed "y" requests a console-originated reboot. The loop
                            // then carries on and redraws the menu, so the process can keep
                            // serving input until the reboot takes effect.
                            SysBoot.Reboot(SysBoot.RebootRequest.Console);
                        }
                        else continue;
                    }
                    else if (cmd.ToLower() == "x")
                    {
                        OEConsole.Write("Do you really want to terminate the application ? (y/[n]) : ");
                        key = OEConsole.ReadLine();
                        if (key.ToLower() == "y")
                        {
                            // The only exit from MainMenu. Returning here leads Main into
                            // Shutdown.
                            break;
                        }
                        else continue;
                    }

                }
                catch (Exception ex)
                {
                    // Only the exception message is shown. The loop keeps running, so a failing
                    // command does not end the menu.
                    OEConsole.WriteLine(ex.Message);
                }

            }
        }

        /// <summary>
        /// Network settings menu. A banner appears at the top whenever
        /// SysConfig.NetworkConfigHasChanged is set. The IP, mask and gateway edits are refused
        /// while DHCP is enabled. Port and timeout inputs are range-checked here before the
        /// SysConfig setters are called, and each setter's bool result picks the success or failure
        /// message.
        /// </summary>
        static private void IPConfigMenu()
        {
            while (true)
            {
                try
                {
                    OEConsole.NewLine();
                    OEConsole.WriteLine("IP CONFIGURATION MENU");
                    OEConsole.WriteLine("===========================================");
                    OEConsole.NewLine();

                    // This notice reappears on every redraw while SysConfig reports pending
                    // network changes. Those changes are only stored, not applied, until the
                    // device reboots.
                    if (SysConfig.NetworkConfigHasChanged) OEConsole.WriteLine("IP configuration has changed.\n\rYou need to reboot the device to activate these changes.\n\r");

                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[1]  DHCP Mode", SysConfig.DhcpEnabled ? "ENABLED" : "DISABLED"));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[2]  IP Address", SysConfig.IpAddress));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[3]  Subnet Mask", SysConfig.SubnetMask));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[4]  Default Gateway", SysConfig.DefGateway));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[5]  HTTP Server", SysConfig.HTTPEnabled ? "ENABLED" : "DISABLED"));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[6]  HTTP Server IP Port", SysConfig.HTTPPort));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[7]  OmniGTW IP Port", SysConfig.OmniGTWPort));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[8]  OmniGTW Timeout (sec)", SysConfig.OmniGTWTimeout / 1000));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[9]  OmniGTW Authentication", GTWAuthentication.Enabled ? "ENABLED" : "DISABLED"));
                    OEConsole.WriteLine("[s]  Show OmniGTW connection info");
                    OEConsole.NewLine();
                    OEConsole.WriteLine("[q]  Quit - Return to Main Menu");
                    OEConsole.NewLine();

                    OEConsole.Write("cmd> ");
                    String key;
                    int    ipPort;
                    
                    String cmd = OEConsole.ReadLine();
                    if (cmd == "1")
                    {
                        OEConsole.Write(String.Format("Do you want to {0} DHCP ? (y/[n]) : ", SysConfig.DhcpEnabled ? "disable" : "enable"));
                        key = OEConsole.ReadLine();
                        if (key.ToLower() == "y")
                        {

                            OEConsole.NewLine();
                            // Passes the opposite of the current DHCP state. The reboot hint is
                            // printed only when SysConfig says the change left the network
                            // configuration pending.
                            if (SysConfig.SetDhcp(!SysConfig.DhcpEnabled))
                            {
                                OEConsole.WriteLine(String.Format("DHCP Mode successfully updated."));
                                if (SysConfig.NetworkConfigHasChanged) OEConsole.WriteLine(String.Format("Reboot the device to activate the new parameter."));
                            }
                            else
                            {
                                OEConsole.WriteLine(String.Format("Unable to change DHCP Mode."));
                            }
                            OEConsole.ReadCharNoEcho();
                        }
                    }
                    else if (cmd == "2")
                    {
                        // Static addressing fields can only be edited with DHCP off. With DHCP on,
                        // the handler prints the notice and still waits for a keypress.
                        if (SysConfig.DhcpEnabled) OEConsole.WriteLine("DHCP is enabled. IP Address cannot be modified.");
                        else
                        {
                            OEConsole.Write("New IP Address : ");
                            // GetIpAddress returns an empty string for input it does not accept.
                            // In that case the setter is never called. The subnet mask and gateway
                            // options follow the same pattern.
                            if ((key = OEConsole.GetIpAddress()) == "")
                            {
                                OEConsole.WriteLine("Invalid IP Address.");
                            }
                            else
                            {
                                OEConsole.NewLine();
                                if (SysConfig.SetIpAddress(key))
                                {
                                    OEConsole.WriteLine(String.Format("IP Address successfully updated."));
                                    if (SysConfig.NetworkConfigHasChanged) OEConsole.WriteLine(String.Format("Reboot the device to activate the new parameter."));
                                }
                                else
                                {
                                    OEConsole.WriteLine(String.Format("Unable to change IP Address."));
                                }
                            }
                        }
                        OEConsole.ReadCharNoEcho();
                    }

                    else if (cmd == "3")
                    {
                        if (SysConfig.DhcpEnabled) OEConsole.WriteLine("DHCP is enabled. Subnet Mask cannot be modified.");
                        else
                        {
                            OEConsole.Write("New Subnet Mask : ");
                            if ((key = OEConsole.GetIpAddress()) == "")
                            {
                                OEConsole.WriteLine("Invalid Subnet Mask.");
                            }
                            else
                            {
                                OEConsole.NewLine();
                                if (SysConfig.SetSubnetMask(key))
                                {
                                    OEConsole.WriteLine(String.Format("Subnet Mask successfully updated."));
                                    if (SysConfig.NetworkConfigHasChanged) OEConsole.WriteLine(String.Format("Reboot the device to activate the new parameter."));
                                } 
                                else
                                {
                                    OEConsole.WriteLine(String.Format("Unable to change Subnet Mask."));
                                }
                            }
                        }
                        OEConsole.ReadCharNoEcho();
                    }
                    else if (cmd == "4")
                    {
                        if (SysConfig.DhcpEnabled) OEConsole.WriteLine("DHCP is enabled. Default Gateway cannot be modified.");
                        else
                        {
                            OEConsole.Write("New Default Gateway : ");
                            if ((key = OEConsole.GetIpAddress()) == "") 
                            {
                                OEConsole.WriteLine("Invalid Default Gateway.");
                            }
                            else
                            {
                                OEConsole.NewLine();
                                if (SysConfig.SetDefGateway(key))
                                {
                                    OEConsole.WriteLine(String.Format("Default Gateway successfully updated."));
                                    if (SysConfig.NetworkConfigHasChanged) OEConsole.WriteLine(String.Format("Reboot the device to activate the new parameter."));
                                }
                                else
                                {
                                    OEConsole.WriteLine(String.Format("Unable to change Default Gateway."));
                                }
                            }
                        }
                        OEConsole.ReadCharNoEcho();
                    }
                    else if (cmd == "5")
                    {
                        OEConsole.Write(String.Format("Do you want to {0} HTTP Server ? (y/[n]) : ", SysConfig.HTTPEnabled ? "disable" : "enable"));
                        key = OEConsole.ReadLine();
                        if (key.ToLower() == "y")
                        {
                            if (SysConfig.SetHTTPEnabled(!SysConfig.HTTPEnabled))
                            {
                                OEConsole.Write(String.Format("HTTP Server is {0}.", SysConfig.HTTPEnabled ? "enabled" : "disabled"));
                            }
                            else 
                            {
                              OEConsole.WriteLine(String.Format("Unable to change HTTP Server."));
                            }

                            OEConsole.NewLine();
                            OEConsole.ReadCharNoEcho();
                        }
                    }
                    else if (cmd == "6")
                    {
                        OEConsole.Write("New HTTP Server Port : ");
                        if (!OEConsole.GetInteger(out ipPort))
                        {
                            OEConsole.WriteLine("Invalid HTTP Server Port.");
                        }
                        else
                        {
                            OEConsole.NewLine();
                            // Only the upper bound is checked before SetHTTPPort. For example,
                            // 70000 is rejected here, while 8080 is passed on to the setter. The
                            // OmniGTW port option applies the same 65535 limit.
                            if (ipPort > 65535)
                            {
                                OEConsole.WriteLine("Invalid HTTP Server Port. Valid values : 0..65535");
                            }
                            else
                            {
                                if (SysConfig.SetHTTPPort(ipPort))
                                {
                                    OEConsole.WriteLine(String.Format("HTTP Server Port successfully updated."));
                                    if (SysConfig.NetworkConfigHasChanged) OEConsole.WriteLine(String.Format("Reboot the device to activate the new parameter."));
                                }
                                else
                                {
                                    OEConsole.WriteLine(String.Format("Unable to change HTTP Server Port."));
                                }
                            }
                        }
                        OEConsole.ReadCharNoEcho();
                    }
                    else if (cmd == "7")
                    {
                        OEConsole.Write("New OmniGTW IP Port : ");
                        if (!OEConsole.GetInteger(out ipPort))
                        {
                            OEConsole.WriteLine("Invalid IP Port.");
                        }
                        else
                        {
                            OEConsole.NewLine();
                            if (ipPort > 65535)
                            {
                                OEConsole.WriteLine("Invalid IP Port. Valid values : 0..65535");
                            }
                            else
                            {
                                if (SysConfig.SetOmniGTWPort(ipPort))
                                {
                                    OEConsole.WriteLine(String.Format("OmniGTW IP Port successfully updated."));
                                    if (SysConfig.NetworkConfigHasChanged) OEConsole.WriteLine(String.Format("Reboot the device to activate the new parameter."));
                                }
                                else
                                {
                                    OEConsole.WriteLine(String.Format("Unable to change OmniGTW IP Port."));
                                }
                            }
                        }
                        OEConsole.ReadCharNoEcho();
                    }

                    else if (cmd == "8")
                    {
                        OEConsole.Write("New OmniGTW Timeout (sec) : ");
                        if (!OEConsole.GetInteger(out ipPort))
                        {
                            OEConsole.WriteLine("Invalid Timeout.");
                        }
                        else
                        {
                            OEConsole.NewLine();
                            // The timeout is entered in seconds and must be between 10 and 600.
                            // The menu line divides the stored value by 1000, so milliseconds are
                            // what SysConfig holds.
                            if ((ipPort < 10) || (ipPort > 600))
                            {
                                OEConsole.WriteLine("Invalid Timeout. Valid values : 10..600");
                            }
                            else
                            {
                                // Converts seconds to milliseconds for storage. For example, 30 is
                                // stored as 30000, and the menu later shows 30000 / 1000 = 30.
                                if (SysConfig.SetOmniGTWTimeout(ipPort * 1000))
                                {
                                    OEConsole.WriteLine(String.Format("OmniGTW Timeout successfully updated."));    
                                }
                                else
                                {
                                    OEConsole.WriteLine(String.Format("Unable to change OmniGTW Timeout."));
                                }
                            }
                        }
                        OEConsole.ReadCharNoEcho();
                    }
                    else if (cmd == "9")
                    {
                        OEConsole.Write(String.Format("Do you want to {0} Authentication ? (y/[n]) : ", GTWAuthentication.Enabled ? "disable" : "enable"));
                        key = OEConsole.ReadLine();
                        if (key.ToLower() == "y")
                        {
                            // The same SetAuthKey call handles both directions. Enabling prompts
                            // for a key and passes what was typed, while disabling passes an empty
                            // string. The 16-character limit is only stated in the prompt and is
                            // not checked here.
                            if (!GTWAuthentication.Enabled)
                            {
                                OEConsole.Write("Enter Autentication key (max 16 char) : ");
                                key = OEConsole.ReadLine();
                            }
                            else
                            {
                                key = "";
                            }

                            OEConsole.NewLine();
                            if (SysConfig.SetAuthKey(key))
                            {
                                OEConsole.WriteLine(String.Format("Authentication Mode successfully changed."));
                            }
                            else
                            {
                                OEConsole.WriteLine(String.Format("Unable to change Authentication Mode."));
                            }
                            OEConsole.ReadCharNoEcho();
                        }
                    }
                    else if (cmd.ToLower() == "s")
                    {
                        OEConsole.NewLine();
                        // Endpoint and connection time are read only while the client reports a
                        // live connection. Otherwise a single "not connected" line is shown.
                        if(!GTWComm.Client.Connected)
                        {
                            OEConsole.WriteLine("OmniGTW not connected.");
                        }
                        else
                        {
                            OEConsole.WriteLine(String.Format("OmniGTW IP address      : {0}", GTWComm.Client.Endpoint));
                            OEConsole.WriteLine(String.Format("OmniGTW connection time : {0:dd.MM.yyyy  HH:mm:ss}", GTWComm.Client.ConnectionTime));
                        }
                        OEConsole.ReadCharNoEcho();
                    }

                    else if (cmd.ToLower() == "q")
                    {
                        // Returns to MainMenu, which redraws the main menu on its next pass.
                        break;
                    }
                   
                }
                catch (Exception ex)
                {
                   OEConsole.WriteLine(String.Format("Exception - {0}", ex.Message));
                }

            }
        }

        /// <summary>
        /// LonWorks diagnostics menu. It shows the interface identity, sends the service pin,
        /// prints network variables or configuration properties for a chosen LonMark object, and
        /// reloads the configuration property values from XML.
        /// </summary>
        static private void LonworksConfigMenu()
        {
            while (true)
            {
                try
                {
                    OEConsole.NewLine();
                    OEConsole.WriteLine("LONWORKS CONFIGURATION MENU");
                    OEConsole.WriteLine("===========================================");
                    OEConsole.NewLine();

                    OEConsole.WriteLine(String.Format("[1]  Show Loworks interface"));
                    OEConsole.WriteLine(String.Format("[2]  Send Service Pin"));
                    OEConsole.WriteLine(String.Format("[3]  Show Network Variables"));
                    OEConsole.WriteLine(String.Format("[4]  Show Config Properties"));
                    OEConsole.WriteLine(String.Format("[5]  Reload Config Properties"));

                    OEConsole.NewLine();
                    OEConsole.WriteLine(String.Format("[q]  Quit - Return to Main Menu"));
                    OEConsole.NewLine();

                    OEConsole.Write(String.Format("cmd> "));
                    int cmdRes;
                    
                    String cmd = OEConsole.ReadLine();

                    if (cmd == "1")
                    {
                        OEConsole.NewLine();
                        // Everything on this screen is read from static properties of
                        // Lonworks.LON, including the interface state enum, which is printed by
                        // name with ToString.
                        OEConsole.WriteLine(String.Format("FW Version         : {0}", Lonworks.LON.Version));
                        OEConsole.WriteLine(String.Format("Interface Status   : {0}", Lonworks.LON.InterfaceState.ToString()));

                        OEConsole.WriteLine(String.Format("Program ID         : {0}", Lonworks.LON.ProgramID));
                        OEConsole.WriteLine(String.Format("Neuron ID          : {0}", Lonworks.LON.NeuronID));
                        OEConsole.WriteLine(String.Format("Subnet ID          : {0}", Lonworks.LON.SubnetID));
                        OEConsole.WriteLine(String.Format("Node ID            : {0}", Lonworks.LON.NodeID));
                        OEConsole.WriteLine(String.Format("Domain ID          : {0}", Lonworks.LON.DomainID));
                        OEConsole.WriteLine(String.Format("Authentication Key : {0}", Lonworks.LON.Authkey));
                        OEConsole.NewLine();
                        OEConsole.WriteLine(String.Format("NV count           : {0}", Lonworks.LON.NVCount));
                        OEConsole.WriteLine(String.Format("CP count           : {0}", Lonworks.LON.CPCount));
                        OEConsole.ReadCharNoEcho();
                    }

                    else if (cmd == "2")
                    {
                        // Sends the service pin immediately, with no confirmation. The menu then
                        // redraws without waiting for a keypress.
                        Lonworks.LON.SendServicePin();
                    }

                    else if (cmd == "3")
                    {
                        OEConsole.NewLine();
                        OEConsole.WriteLine("Select LonMark Object");
                        OEConsole.Write("(0=All NVs, 1=Node Obj, 2=Gate[], 3=DI[], 4=DO): ");

                        // The menu choice is shifted down by one before being passed to PrintNVs.
                        // Only gate (2) and DI (3) ask for an index, and every other object uses
                        // index 0.
                        if (OEConsole.GetInteger(out cmdRes))
                        {
                            OEConsole.NewLine();
                            int index = 0;
                            if (cmdRes == 2)
                            {
                                OEConsole.Write("Gate index (0..7) : ");
                                OEConsole.GetInteger(out index);
                            }
                            else if (cmdRes == 3)
                            {
                                OEConsole.Write("DI index (0..1) : ");
                                OEConsole.GetInteger(out index);
                            }
                            else if (cmdRes == 3)
                            {
                                OEConsole.Write("COM Driver index (0..1) : ");
                                OEConsole.GetInteger(out index);
                            }
                            OEConsole.NewLine();
                            // Trace: 0 (All NVs) becomes -1, 1 (Node Obj) becomes 0, and choosing
                            // 2 with gate index 5 calls PrintNVs(1, 5).
                            Lonworks.LON.PrintNVs(cmdRes - 1, index);
                        }
                        OEConsole.ReadCharNoEcho();
                    }

                    else if (cmd == "4")
                    {
                        OEConsole.NewLine();
                        OEConsole.WriteLine("Select LonMark Object");
                        OEConsole.Write("(0=All CPs, 1=Node Obj, 2=Gate[], 3=DI[], 4=DO): ");

                        if (OEConsole.GetInteger(out cmdRes))
                        {
                            int index = 0;
                            if (cmdRes == 2)
                            {
                                OEConsole.Write("Gate index (0..7) : ");
                                OEConsole.GetInteger(out index);
                            }
                            else if (cmdRes == 3)
                            {
                                OEConsole.Write("DI index (0..1) : ");
                                OEConsole.GetInteger(out index);
                            }
                            OEConsole.NewLine();
                            // The same shift applies to configuration properties. For example,
                            // choosing 3 with DI index 1 calls PrintCPs(2, 1).
                            Lonworks.LON.PrintCPs(cmdRes - 1, index);
                        }
                        OEConsole.ReadCharNoEcho();
                    }
                    else if (cmd == "5")
                    {
                        // A return value of 0 from LoadXmlCPValues counts as success, and any
                        // other value is reported as an error.
                        if(Lonworks.LON.LoadXmlCPValues() == 0)
                        {
                            OEConsole.WriteLine("CP Values successfully loaded.");
                        }
                        else
                        {
                            OEConsole.WriteLine("Error loading CP Values.");
                        }
                    }
                    else if (cmd.ToLower() == "q")
                    {
                        break;
                    }

                }
                catch (Exception ex)
                {
                    OEConsole.WriteLine(String.Format("Exception - {0}", ex.Message));
                }

            }
        }

        /// <summary>
        /// System settings menu. It covers DST, the system clock, the FTP and HTTP passwords,
        /// retention days for the log and for access events, and a factory reset. Each edit
        /// confirms or validates its input before calling the matching SysConfig setter.
        /// </summary>
        static private void SystemConfigMenu()
        {
            while (true)
            {
                try
                {
                    OEConsole.NewLine();
                    OEConsole.WriteLine("SYSTEM CONFIGURATION MENU");
                    OEConsole.WriteLine("===========================================");
                    OEConsole.NewLine();

                    OEConsole.WriteLine(String.Format("{0,-40} [{1}]", "[1]  DST - Daylight Saving Time", SysConfig.DSTEnabled ? "ENABLED" : "DISABLED"));
                    // Shows DateTime.Now at the moment the menu is drawn. The value does not
                    // update until the next redraw.
                    OEConsole.WriteLine(String.Format("{0,-40} [{1:dd.MM.yyyy  HH:mm:ss}]", "[2]  Modify Date/Time", DateTime.Now));
                    OEConsole.WriteLine("[3]  Modify FTP password");
                    OEConsole.WriteLine("[4]  Modify HTTP password");
                    OEConsole.WriteLine(String.Format("{0,-40} [{1} day(s)]", "[5]  System Log days", SysConfig.LogMaxDays));
                    OEConsole.WriteLine(String.Format("{0,-40} [{1} day(s)]", "[6]  Access Events days", SysConfig.AccessEventMaxDays));
                    OEConsole.WriteLine("[r]  Restore default config (factory defaults)"); 

                    OEConsole.NewLine();
                    OEConsole.WriteLine(String.Format("[q] - Quit - Return to Main Menu"));
                    OEConsole.NewLine();

                    OEConsole.Write(String.Format("cmd> "));
                     
                    String cmd = OEConsole.ReadLine();
                    String key; ;
                    String pass1, pass2;
                    int days;

                    if (cmd == "1")
                    {
                        OEConsole.Write(String.Format("Do you want to {0} DST ? (y/[n]) : ", SysConfig.DSTEnabled ? "disable" : "enable"));
                        key = OEConsole.ReadLine();
                        if (key.ToLower() == "y")
                        {
                            // Toggles DST to the opposite of its current state and then prints the
                            // success line.
                            SysConfig.SetDST(!SysConfig.DSTEnabled);
                            OEConsole.WriteLine(String.Format("\nDST successfully changed."));
                            OEConsole.ReadCharNoEcho();
                        }
                    }
                    else if (cmd == "2")
                    {
                        DateTime dt = new DateTime();
                        // GetDateTime fills dt through ref and returns false for input it rejects.
                        // A parsed value is still applied only after an explicit "y".
                        if (!OEConsole.GetDateTime(ref dt))
                        {
                            OEConsole.WriteLine("Invalid date/time.");
                        }
                        else
                        {
                            OEConsole.Write(String.Format("New date/time  {0:dd.MM.yyyy  HH:mm:ss}. Confirm ? (y/[n]) : ", dt));
                            key = OEConsole.ReadLine();
                            if (key.ToLower() == "y")
                            {
                                if (SysConfig.SetSystemTime(dt))
                                {
                                    OEConsole.WriteLine(String.Format("\nDate/Time successfully changed."));
                                }
                                else {
                                    OEConsole.WriteLine(String.Format("\nUnable to update Date/Time."));
                                }
                            }
                        }
                        OEConsole.ReadCharNoEcho();
                    }
                    else if (cmd == "3")
                    {
                        OEConsole.Write(String.Format("Enter new FTP password : "));
                        pass1 = OEConsole.ReadLine();
                        OEConsole.Write(String.Format("Confirm password : "));
                        pass2 = OEConsole.ReadLine();
                        OEConsole.NewLine();
                        // The two entries must match exactly, including case, before the setter is
                        // called. An empty pair of entries also matches and is passed on
                        // unchanged.
                        if (pass1 == pass2)
                        {
                            if (SysConfig.SetFTPPassword(pass1))
                            {
                                OEConsole.WriteLine("FTP Password successfully modified.");
                            }
                            else
                            {
                                OEConsole.WriteLine("Unable to modify FTP Password");
                            }

                        }
                        else
                        {
                            OEConsole.WriteLine("Password not confirmerd !");
                        }
                        OEConsole.ReadCharNoEcho();

                    }
                    else if (cmd == "4")
                    {
                        OEConsole.Write(String.Format("Enter new HTTP password : "));
                        pass1 = OEConsole.ReadLine();
                        OEConsole.Write(String.Format("Confirm password : "));
                        pass2 = OEConsole.ReadLine();
                        OEConsole.NewLine();
                        if (pass1 == pass2)
                        {
                            if (SysConfig.SetHTTPPassword(pass1))
                            {
                                OEConsole.WriteLine("HTTP Password successfully modified.");
                            }
                            else
                            {
                                OEConsole.WriteLine("Unable to modify HTTP Password");
                            }

                        }
                        else
                        {
                            OEConsole.WriteLine("Password not confirmerd !");
                        }
                        OEConsole.ReadCharNoEcho();
                    }
                    else if (cmd == "5")
                    {
                        OEConsole.Write("Retain log messages for (days): ");
                        OEConsole.GetInteger(out days);
                        OEConsole.NewLine();

                        // Retention must be between 1 and 500 days. For example, 0 and 501 are
                        // rejected, while 30 is passed to SetLogMaxDays. The access-event option
                        // uses the same range.
                        if (days <= 0 || days > 500)
                        {
                            OEConsole.WriteLine("Invalid value. Select a value between 1 and 500.");
                            OEConsole.ReadCharNoEcho();
                        }
                        else
                        {
                            if (SysConfig.SetLogMaxDays(days))
                            {
                                OEConsole.WriteLine("Parameter successfully modified.");
                            }
                            else
                            {
                                OEConsole.WriteLine("Unable to modify the parameter.");
                            }
                            OEConsole.ReadCharNoEcho();
                        }

                    }
                    else if (cmd == "6")
                    {
                        OEConsole.Write("Retain Access events for (days): ");
                        OEConsole.GetInteger(out days);
                        OEConsole.NewLine();

                        if (days <= 0 || days > 500)
                        {
                            OEConsole.WriteLine("Invalid value. Select a value between 1 and 500.");
                            OEConsole.ReadCharNoEcho();
                        }
                        else
                        {
                            if (SysConfig.SetAccessEventMaxDays(days))
                            {
                                OEConsole.WriteLine("Parameter successfully modified.");
                            }
                            else
                            {
                                OEConsole.WriteLine("Unable to modify the parameter.");
                            }
                            OEConsole.ReadCharNoEcho();
                        }

                    }
                    else if (cmd.ToLower() == "r")
                    {
                        OEConsole.Write("Do you really want to restore configuration default values ? (y/[n]) : ");
                        key = OEConsole.ReadLine();
                        if (key.ToLower() == "y")
                        {
                            OEConsole.NewLine();
                            // Runs only after a "y" confirmation, and the result message depends
                            // on the bool returned by RestoreFactoryDefaults.
                            if (SysConfig.RestoreFactoryDefaults())
                            {
                                OEConsole.WriteLine("Default values successfully restored.");
                            }
                            else
                            {
                                OEConsole.WriteLine("Unable to restore default values.");
                            }
                        }
                        OEConsole.ReadCharNoEcho();
                    }

                    else if (cmd.ToLower() == "q") 
                    {
                        break;
                    }

                }
                catch (Exception ex)
                {
                    OEConsole.WriteLine(String.Format("Exception - {0}", ex.Message));
                }
            }
            
        }

        /// <summary>
        /// Access-control data menu. It prints each SQL table, reinitialises one or all tables on
        /// request, and dumps the state of the COM1, COM2 and TBS drivers.
        /// </summary>
        static private void AccessAppMenu()
        {
            while (true)
            {
                try
                {
                    OEConsole.NewLine();
                    OEConsole.WriteLine("ACCESS APPLICATION MENU");
                    OEConsole.WriteLine("===========================================");
                    OEConsole.NewLine();

                    OEConsole.WriteLine(String.Format("[1]  Show Gates configuration"));
                    OEConsole.WriteLine(String.Format("[2]  Show Badges"));
                    OEConsole.WriteLine(String.Format("[3]  Show TimeTables"));
                    OEConsole.WriteLine(String.Format("[4]  Show Exceptions"));
                    OEConsole.WriteLine(String.Format("[5]  Show Festivities"));
                    OEConsole.WriteLine(String.Format("[6]  Show Events"));
                    OEConsole.WriteLine(String.Format("[7]  Clear Data Files"));
                    OEConsole.NewLine();
                    OEConsole.WriteLine(String.Format("[a]  Show COM1 Driver"));
                    OEConsole.WriteLine(String.Format("[b]  Show COM2 Driver"));
                    OEConsole.WriteLine(String.Format("[c]  Show TBS Driver"));

                    OEConsole.NewLine();
                    OEConsole.WriteLine(String.Format("[q]  Quit - Return to Main Menu"));
                    OEConsole.NewLine();

                    OEConsole.Write(String.Format("cmd> "));

                    int    intVal;
                    String key; 
                    String cmd = OEConsole.ReadLine();

                    if (cmd == "1")
                    {
                        // Each table option delegates straight to that table's PrintAll. The menu
                        // redraws right after, without waiting for a keypress.
                        FilesSQL.GateConfigSQL.PrintAll();
                    }

                    else if (cmd == "2")
                    {
                        FilesSQL.BadgesSQL.PrintAll();
                    }
                    else if (cmd == "3")
                    {
                        FilesSQL.TimeTablesSQL.PrintAll();
                    }
                    else if (cmd == "4")
                    {
                        FilesSQL.ExceptionsSQL.PrintAll();
                    }
                    else if (cmd == "5")
                    {
                        FilesSQL.FestivitiesSQL.PrintAll();
                    }
                    else if (cmd == "6")
                    {
                        FilesSQL.EventsSQL.PrintAll();
                    }
                    else if (cmd == "7")
                    {
                        OEConsole.WriteLine("Select file to clear.");
                        OEConsole.Write("0=All, 1=Gate Config, 2=Badge, 3=TimeTable, 4=Exception, 5=Festivity, 6=Event) : ");
                        // The selection is read as an integer. Then 0 resets all tables, 1 to 6
                        // reset a single table, and anything above 6, or input that is not a
                        // number, prints "Invalid selection.".
                        if (OEConsole.GetInteger(out intVal))
                        {
                             if(intVal<=6)   
                             {
                                OEConsole.NewLine();
                                OEConsole.Write("Do you really want to clear the selected file ? (y/[n]) : ");
                                key = OEConsole.ReadLine();
                                OEConsole.NewLine();
                                if (key.ToLower() == "y")
                                {
                                    // The six checks are independent rather than else-if, so 0
                                    // runs every block in order, while 4 runs only Exceptions.
                                    // Each table reports its own OK or ERROR, and one failure does
                                    // not stop the rest.
                                    if (intVal == 0 || intVal == 1)
                                    {
                                        OEConsole.Write(String.Format("{0,-45}", "Initializing <Gates Config> ..."));
                                        if (FilesSQL.GateConfigSQL.Initialize(true)) OEConsole.WriteLine("OK");
                                        else OEConsole.WriteLine("ERROR");
                                    }
                                    if (intVal == 0 || intVal == 2)
                                    {
                                        OEConsole.Write(String.Format("{0,-45}", "Initializing <Badges> ..."));
                                        if (FilesSQL.BadgesSQL.Initialize(true)) OEConsole.WriteLine("OK");
                                        else OEConsole.WriteLine("ERROR");
                                    }
                                    if (intVal == 0 || intVal == 3)
                                    {
                                        OEConsole.Write(String.Format("{0,-45}", "Initializing <TimeTables> ..."));
                                        if (FilesSQL.TimeTablesSQL.Initialize(true)) OEConsole.WriteLine("OK");
                                        else OEConsole.WriteLine("ERROR");
                                    }
                                    if (intVal == 0 || intVal == 4)
                                    {
                                        OEConsole.Write(String.Format("{0,-45}", "Initializing <Exceptions> ..."));
                                        if (FilesSQL.ExceptionsSQL.Initialize(true)) OEConsole.WriteLine("OK");
                                        else OEConsole.WriteLine("ERROR");
                                    }
                                    if (intVal == 0 || intVal == 5)
                                    {
                                        OEConsole.Write(String.Format("{0,-45}", "Initializing <Festivities> ..."));
                                        if (FilesSQL.FestivitiesSQL.Initialize(true)) OEConsole.WriteLine("OK");
                                        else OEConsole.WriteLine("ERROR");
                                    }
                                    if (intVal == 0 || intVal == 6)
                                    {
                                        OEConsole.Write(String.Format("{0,-45}", "Initializing <Events> ..."));
                                        if (FilesSQL.EventsSQL.Initialize(true)) OEConsole.WriteLine("OK");
                                        else OEConsole.WriteLine("ERROR");
                                    }
                                }
                            }
                            else
                            {
                                OEConsole.Write("Invalid selection.");
                            }
                        }
                        else
                        {
                            OEConsole.Write("Invalid selection.");
                        }
                        // Pauses for one keypress after the clear attempt or the invalid-selection
                        // message, so the result can be read before the redraw.
                        OEConsole.ReadCharNoEcho();
                    }

                    else if (cmd.ToLower() =="a")
                    {
                        // Driver dumps are printed by the drivers themselves. The menu only adds a
                        // trailing blank line and redraws without waiting.
                        UARTDrivers.Print(HW.UartPort.COM1);
                        OEConsole.NewLine();
                    }

                    else if (cmd.ToLower() == "b")
                    {
                       UARTDrivers.Print(HW.UartPort.COM2);
                       OEConsole.NewLine();
                    }

                    else if (cmd.ToLower() == "c")
                    {
                        TBSDriver.Print();
                        OEConsole.NewLine();
                    }
                    else if (cmd.ToLower() == "q")
                    {
                        break;
                    }

                }
                catch (Exception ex)
                {
                    OEConsole.WriteLine(String.Format("Exception - {0}", ex.Message));
                }


            }

        }

    }
}
