/*
 * Polls registered files and time-of-day tasks from a one-second timer, checking files first and
 * then tasks on each tick. Initialize must run before any AddTask, AddFile, Count or Names call,
 * since it creates both lists and starts the timer. Each tick disables the timer, refreshes the
 * watchdog, and rearms a one-shot timer only at the end, so ticks never overlap and a slow
 * callback delays the next check. Shutdown stops the watchdog and the timer and empties the task
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace ZallaNex
{
    public static class PeriodicTask
    {
        private static bool isRunning = false;
        public delegate void TaskCallback();
        public delegate void FileUpdateCallback();


        /// <summary>
        /// Because this is a struct, a copy read from taskList must be written back into the list
        /// for any change to its fields to stick.
        /// </summary>
        private struct Task
        {
            public string name;
            public TaskCallback callback;
            public TimeSpan    time;
            public DayOfWeek   day;
            public bool        everyDay;
            /// <summary>
            /// Set when the task fires, and cleared on any tick whose time of day is before the
            /// task's time, so the task can run again the next day.
            /// </summary>
            public bool        done;
        };

        private struct FileUpdateInfo
        {
            public string fileName;
            public FileInfo fileInfo;
            public DateTime lastWriteTime;
            public FileUpdateCallback callback;
        };

        private const string MODULE_NAME = "Periodic Task ";
        private const string WD_NAME = "Periodic Task  - Watchdog"; 

        private const int TIMER_TICK = 1000;  // ms
        private static Timer periodicTimer;
        private static List<Task> taskList;     
        private static List<FileUpdateInfo> fileList;

        public static int Initialize()
        {

            try
            {
                taskList = new List<Task>();
                fileList = new List<FileUpdateInfo>();

                periodicTimer = new Timer(new TimerCallback(PeriodicTimeout), null, TIMER_TICK, TIMER_TICK);

                // The watchdog gets a period of ten ticks (10000 ms); PeriodicTimeout refreshes it
                // on every tick.
                Watchdog.Create(WD_NAME, 10 * TIMER_TICK , true);
                 Watchdog.Start(WD_NAME);


                isRunning = true;
                SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Task is running");

                 return 0;
            }
            catch (Exception ex)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Exception. {0}\r\n{1}", ex.Message, ex.StackTrace));
            }
             // Reached only after an exception, and the lists and timer created before the failure
             // are kept.
             return -1;
        }

        public static void Shutdown()
        {
             Watchdog.Stop(WD_NAME);
             if (taskList != null)
                taskList.Clear();
            if (periodicTimer != null)
                periodicTimer.Change(-1, -1);
             isRunning = false;

        }

        public static bool IsRunning
        {
            get
            {
                return isRunning;
            }

        }

        public static int Count
        {
            get
            {
                // Throws a NullReferenceException if Initialize has not been called, since
                // taskList is still null.
                return taskList.Count;
            }
        }

        public static string Names
        {
            get
            {
                string s = "";
                // For tasks named "A" and "B" this builds "A, B", with no separator after the last
                // name.
                for (int i = 0; i < taskList.Count; i++)
                {
                    s += taskList[i].name;
                    if (i < taskList.Count - 1)
                        s += ", ";
                }

                return s;
            }
        }

        //
        // Add a task that is run only once/day at a specified time
        //
        public static void AddTask(string name, DayOfWeek day, TimeSpan time, TaskCallback callback)
        {
            Task task;

            task = new Task();
            task.name = name;
            task.done = false;
            task.day = day;
            task.time = time;
            task.callback = callback;
            task.everyDay = false;

            taskList.Add(task);
        }

        //
        // Add a task that is run on a daily basis at a specified time
        //
        public static int AddTask(string name, TimeSpan time, TaskCallback callback)
        {
            Task task;

            task = new Task();
            task.name = name;
            task.done = false;
            task.time = time;
            task.callback = callback;
            // The day field keeps its default, which is ignored because everyDay is true.
            task.everyDay = true;

            taskList.Add(task);
            
            return 0;
        }

        //
        // Add a file whose changes are checked once every TIMER_TICK (1000ms)
        //
        public static void AddFile(string fileName, FileUpdateCallback callback)
        {
            FileUpdateInfo FUI;

            FUI = new FileUpdateInfo();
            FUI.fileName = fileName;
            FUI.fileInfo = new FileInfo(fileName);
            // Records the current write time as the baseline, so a file that already exists does
            // not trigger its callback on the first tick.
            FUI.lastWriteTime = FUI.fileInfo.LastWriteTime;
            FUI.callback = callback;
            fileList.Add(FUI);
            
        }

        //
        // Check that the file is not locked
        //
        private static bool IsFileLocked(string filename)
        {
	        try {
		        // Opening with FileShare.None fails while any other handle is open on the file; a
		        // missing file or denied access also counts as locked.
		        FileStream fs = File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
		        fs.Close();
		        return false;
	        }
	        catch {
		        return true;
	        }
        }


        //
        // Callback function called once every period
        //
        private static void PeriodicTimeout(object state)
        {
            DateTime now = DateTime.Now;
            Task task;
            FileUpdateInfo FUI;

            periodicTimer.Change(Timeout.Infinite, Timeout.Infinite);

            Watchdog.Refresh(WD_NAME);
            for (int i = 0; i < fileList.Count; i++)
            {
                try
                {
                    FUI = fileList[i];
                    FUI.fileInfo.Refresh();
                    // While the file is locked, lastWriteTime is left unchanged, so the same
                    // change is retried on the next tick.
                    if (FUI.lastWriteTime != FUI.fileInfo.LastWriteTime && !IsFileLocked(FUI.fileName) )
                    {
                            // Refreshes again so the stored time is the latest one, taken after
                            // the lock check.
                            FUI.fileInfo.Refresh();
                            FUI.lastWriteTime = FUI.fileInfo.LastWriteTime;
                            fileList[i] = FUI;

                            if (FUI.callback != null)
                            {
                                OEConsole.WriteLine(string.Format("File [{0}] uploaded.", FUI.fileName));
                                FUI.callback();
                            }
                    }
                }
                catch
                {
                }
            }

            for (int i = 0; i < taskList.Count; i++)
            {
                try
                {
                    task = taskList[i];
                    // Check time
                    if (now.TimeOfDay >= task.time)
                    {
                        if (!task.done)
                        {
                            if (task.everyDay || task.day == now.DayOfWeek)
                            {
                                OEConsole.WriteLine(string.Format("Task [{0}] executed.",task.name));
                                SysLog.Write(SysLog.LogType.Info, MODULE_NAME, String.Format("Task [{0}] executed.",task.name));
                                // Marked done and written back before the callback runs, so a
                                // callback that throws, with the exception swallowed below, does
                                // not fire again on the next tick.
                                task.done = true;
                                taskList[i] = task;

                                if (task.callback != null)
                                {
                                    task.callback();
                                }
                            }
                        }
                    }
                    else
                    {
                        task.done = false;
                    }
    
                    // Stores the cleared done flag from the else branch; a copy that is already
                    // done is written back unchanged.
                    taskList[i] = task;
                }
                catch
                {
                }
            }

            // Rearms the timer as a one-shot, one tick after this pass finishes.
            periodicTimer.Change(TIMER_TICK, Timeout.Infinite);

        }

    }
}
