/*
 * Runs the device's LonWorks application logic on one dedicated worker thread, which drains a
 * queue of events fed by a 100 ms timer and by network-variable update callbacks. Initialize
 * starts the thread and polls IsRunning until setup finishes. Shutdown raises the stop flag and
 * waits for the thread's cleanup to clear that flag. Tick events drive the relay and digital-input
 * state machines, whose delays are countdown fields checked on every tick, and they also resend
 * outputs periodically; every tenth tick publishes date/time and host status as well. Update
 * events are routed by LonMark object to the node or digital-output handler, and the timer, relay
 * and input state is touched only from the worker thread, while the queue it shares with the
 * callbacks is locked.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using ZallaNex.Lonworks;

namespace ZallaNex
{
    static class LonApplTask
    {
        // Constants
        private const string MODULE_NAME = "LonApp";
        /// <summary>
        /// Name under which the worker thread creates, refreshes and stops its watchdog.
        /// </summary>
        private const string WD_NAME = "LonApp - Watchdog";

        //
        // Member variables
        //
        private static bool stopThread = false;
        /// <summary>
        /// Set by the worker only after its setup completes, and cleared last in its finally block;
        /// Initialize and Shutdown poll it to learn when the thread is ready or fully torn down.
        /// </summary>
        private static bool isRunning = false;
        private static Thread mainThread;
        /// <summary>
        /// Created by the worker and disposed in its finally block; each expiry queues one tick
        /// event.
        /// </summary>
        private static System.Threading.Timer tmPeriodic;

        /// <summary>
        /// FIFO of pending events, filled by the callbacks, emptied by the worker and locked on
        /// itself. It exists only while the worker runs, so a null value tells the callbacks to
        /// drop the event.
        /// </summary>
        private static List<TaskEvent> eventList;
        /// <summary>
        /// Wakes the worker after an enqueue. Because it is auto-reset, one wake may stand for
        /// several queued events, so the worker drains the whole list each time.
        /// </summary>
        private static AutoResetEvent autoEvent;

        // Timers
        private static UInt32 tmDateTimeMaxSendT;
        /// <summary>
        /// Countdowns until the date/time, relay feedback and per-input values are sent again even
        /// if nothing changed; after each send, the countdown is reloaded from its MaxSendTime
        /// configuration property.
        /// </summary>
        private static UInt32 tmDOValueMaxSendT;
        private static UInt32[] tmDIValueMaxSendT = new UInt32[LON.NUM_DI];
        private static UInt32[] tmDIUserValueMaxSendT = new UInt32[LON.NUM_DI];

        // DO State
        private static bool doState = false;
        /// <summary>
        /// Bit flags for UpdateDOState. DO_CMD_DELAY applies the configured on/off delay, and
        /// DO_RETURN_DELAY arms the automatic return to the opposite state. DO_NO_DELAY switches at
        /// once with no return, and 1 | 2 = 3 requests both.
        /// </summary>
        static UInt32 DO_NO_DELAY = 0;
        static UInt32 DO_CMD_DELAY = 1;
        static UInt32 DO_RETURN_DELAY = 2;
        /// <summary>
        /// Relay countdowns: SwitchOn/SwitchOff hold a delayed command, and ReturnOn/ReturnOff hold
        /// the automatic return after a switch; this code treats zero as idle. Whenever
        /// UpdateDOState arms one timer of a pair, it zeroes the other. doState is the relay's
        /// actual energised state, never a pending one.
        /// </summary>
        private static UInt32 tmDOSwitchOn;
        private static UInt32 tmDOSwitchOff;
        private static UInt32 tmDOReturnOn;
        private static UInt32 tmDOReturnOff;

        // DI State
        private static ZallaNex.Lonworks.SNVT_switch.SwState[] diState = new ZallaNex.Lonworks.SNVT_switch.SwState[LON.NUM_DI];
        /// <summary>
        /// Per-input flip-flops for the DI_TOGGLE functions, kept separately for the switch output
        /// and the user output so each alternates on its own; both start false, so the first press
        /// sends the On value.
        /// </summary>
        private static bool[] bDILastToggleSwitch = new bool[LON.NUM_DI];
        private static bool[] bDILastToggleUser = new bool[LON.NUM_DI];
        /// <summary>
        /// Per-input debounce countdowns, armed by UpdateDIState and completed in
        /// HandleTimers_100msec; zero means idle.
        /// </summary>
        private static UInt32[] tmDISwitchOn = new UInt32[LON.NUM_DI];
        private static UInt32[] tmDISwitchOff = new UInt32[LON.NUM_DI];

        // Methods
        public static int Initialize()
        {
            // Polls IsRunning up to 50 times at 100 ms (about 5 s), because the worker sets that
            // flag only after building its queue, watchdog and tick timer. Returns 0 when the
            // worker is running, -1 on timeout and -255 if starting the thread throws.
            try
            {
                // create a dedicated thread to execute LonWorks application tasks
                mainThread = new Thread(new ThreadStart(LonAppThread));

                // Cleared before Start so that a flag left set by an earlier Shutdown does not end
                // the new thread at once.
                stopThread = false;
                mainThread.Start();

                // wait for completion        
                for (int nCount = 0; nCount < 50; nCount++)
                {
                    if (LonApplTask.IsRunning)
                    {
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Task is running");
                        return 0;
                    }
                    Thread.Sleep(100);
                }

                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Task is not running - TIMEOUT");
                return -1;
            }
            catch (Exception ex)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Task initialization error. {0}\r\n{1}", ex.Message, ex.StackTrace));
                return -255;
            }
        }

        /// <summary>
        /// Only requests the stop: the worker sees the flag on its next wake, which the 100 ms tick
        /// supplies, and then runs its finally block. The wait gives up after 50 × 100 ms and takes
        /// no further action.
        /// </summary>
        public static void Shutdown()
        {
            stopThread = true;
            for (int nCount = 50; (LonApplTask.isRunning) && (nCount > 0); nCount--)
            {
                Thread.Sleep(100);
            }
        }

        public static bool IsRunning
        {
            get {
                return LonApplTask.isRunning;
            }
        }

        //
        // Lon Network Variable update callback
        //
        public static void OnLonNVUpdate(ZallaNex.Lonworks.NetworkVariable nv)
        {
            // dispatch event to be processed later
            if ((LonApplTask.eventList == null) || (LonApplTask.autoEvent == null))
                return;
            // Runs on the caller's thread; it only queues the variable and wakes the worker, so
            // all processing stays on one thread. Before the worker starts or after it stops, the
            // queue is null and the update is dropped.
            TaskEvent tm = new TaskEvent(TaskEvent.EventType.ET_NV_UPDATE, nv);
            lock (LonApplTask.eventList)
            {
                LonApplTask.eventList.Add(tm);
            }
            LonApplTask.autoEvent.Set();            // signal event to processing thread
        }

        //
        // Period tick callback
        //
        private static void OnTickExpired(Object state)
        {
            // dispatch event to be processed later
            if ((LonApplTask.eventList == null) || (LonApplTask.autoEvent == null))
                return;
            // System.Threading.Timer runs this on a thread-pool thread. Each queued tick advances
            // the timers and also wakes the worker, which is what lets the worker notice
            // stopThread.
            TaskEvent tm = new TaskEvent(TaskEvent.EventType.ET_TICK);
            lock (LonApplTask.eventList)
            {
                LonApplTask.eventList.Add(tm);
            }
            LonApplTask.autoEvent.Set();            // signal event to processing thread
        }

        //
        // Main LonWorks Application Task
        //
        private static void LonAppThread()
        {
            // Counts ticks so that every tenth one (about one second at 100 ms) also runs
            // HandleTimers_1sec.
            int cnt1Sec = 0;

            // LonWorks Device main processing
            try
            {
                // create application events and events queue
                LonApplTask.autoEvent = new AutoResetEvent(false);
                // The queue and the event must exist before the tick timer is started below, since
                // the callbacks drop events while either of them is null.
                LonApplTask.eventList = new List<TaskEvent>();

                // Send our IP address
                LON.nvoIpAddress.Send(false);     // don't force - avoid sending duplicate messages

                // DO initialiazion
                if (LON.cpDOConfig.Value.DefaultState == Lonworks.XmlCP_DOConfig.DOState.On)
                {
                    // The configured default state is applied with no delay and no return timer;
                    // any other default leaves the relay untouched.
                    UpdateDOState(true, DO_NO_DELAY);
                }
                else if (LON.cpDOConfig.Value.DefaultState == Lonworks.XmlCP_DOConfig.DOState.Off)
                {
                    UpdateDOState(false, DO_NO_DELAY);
                }

                // DI initialiazion
                for (int iCount = 0; iCount < LON.NUM_DI; iCount++)
                {
                    // SW_NUL matches neither SW_ON nor SW_OFF, so the first sample of each input
                    // whose type is not DI_NUL produces an edge (at once or after its delay) and
                    // sets its outputs from the actual contact level.
                    diState[iCount] = ZallaNex.Lonworks.SNVT_switch.SwState.SW_NUL;
                }

                // create watchdog timer
                Watchdog.Create(WD_NAME, 5000, true);     // 5sec
                Watchdog.Start(WD_NAME);

                // A due time of 0 makes the first tick arrive at once, and a new one follows every
                // 100 ms.
                LonApplTask.tmPeriodic = new Timer(OnTickExpired, null, 0, 100);

                // Set only now, after every resource exists, so Initialize reports success only
                // for a fully prepared thread.
                isRunning = true;
                while (!stopThread)
                {
                    try
                    {
                        // WaitOne with no timeout blocks until a callback signals. The stop flag
                        // is checked after each wake, and breaking here also ends the outer loop.
                        while (LonApplTask.autoEvent.WaitOne() == true)
                        {
                            if (stopThread == true)
                                break;

                            // process all pending events
                            while (eventList.Count > 0)
                            {
                                TaskEvent tm;

                                lock (LonApplTask.eventList)
                                {
                                    // The head is removed under the lock, but the handler runs
                                    // outside it, so the callbacks are not blocked while an event
                                    // is processed.
                                    tm = eventList[0];
                                    eventList.RemoveAt(0);
                                }

                                // Refreshed once per event; the steady 100 ms ticks keep refreshes
                                // coming, so a handler that blocks stops them.
                                Watchdog.Refresh(WD_NAME);

                                // handle event
                                switch (tm.Type)
                                {
                                    case TaskEvent.EventType.ET_TICK:
                                        {
                                            HandleTimers_100msec();
                                            if (++cnt1Sec >= 10)
                                            {
                                                cnt1Sec = 0;
                                                HandleTimers_1sec();
                                            }
                                            break;
                                        }
                                    case TaskEvent.EventType.ET_NV_UPDATE:
                                        {
                                            // Updates for any other LonMark object are dequeued
                                            // and ignored.
                                            if (tm.Nv.LonMarkObj == (int)Lonworks.UNVT_lonmark_objects.NODE)
                                            {
                                                HandleNodeObj(tm.Nv);
                                            }
                                            else if (tm.Nv.LonMarkObj == (int)Lonworks.UNVT_lonmark_objects.DIGITAL_OUTPUT)
                                            {
                                                HandleDOObj(tm.Nv);
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                    }
                    catch (Exception exSW)
                    {
                        // A failing event is logged and the outer loop re-enters the wait, so one
                        // bad event does not end the thread; events still queued are handled on
                        // the next wake.
                        SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Software Exception. {0}\r\n{1}", exSW.Message, exSW.StackTrace));
                    }
                }
            }
            catch (Exception ex)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Software Exception. {0}\r\n{1}", ex.Message, ex.StackTrace));
            }
            finally
            {
                // Cleanup order: stop the ticks, drop the queue so later callbacks discard their
                // events, stop the watchdog, and clear isRunning last so Shutdown keeps waiting
                // until all of this is done.
                if (null != LonApplTask.tmPeriodic)
                    LonApplTask.tmPeriodic.Dispose();

                LonApplTask.eventList = null;
                LonApplTask.autoEvent = null;
                Watchdog.Stop(WD_NAME);
                isRunning = false;
            }
        }

        // run some task at a fixed timed interval (100msec, 1sec...)
        private static void HandleTimers_100msec()
        {
            // Handle DOs
            if (Utility.IsTimerExpired(ref tmDOSwitchOn))
            {
                // An expired delayed command switches with DO_RETURN_DELAY only, so the configured
                // delay is not applied again but the return timer is armed. An expired return
                // switches with no delay and no further return, which ends the cycle.
                UpdateDOState(true, DO_RETURN_DELAY);
            }
            if (Utility.IsTimerExpired(ref tmDOSwitchOff))
            {
                UpdateDOState(false, DO_RETURN_DELAY);
            }
            if (Utility.IsTimerExpired(ref tmDOReturnOn))
            {
                UpdateDOState(true, DO_NO_DELAY);
            }
            if (Utility.IsTimerExpired(ref tmDOReturnOff))
            {
                UpdateDOState(false, DO_NO_DELAY);
            }

            // Handle Digital Inputs
            for (int diID = 0; diID < LON.NUM_DI; diID++)
            {
                // Each input is sampled on every tick. An expired debounce timer then commits the
                // delayed edge and runs both output functions, just as an immediate edge does
                // inside UpdateDIState.
                UpdateDIState(diID);

                if (Utility.IsTimerExpired(ref tmDISwitchOn[diID]))
                {
                    diState[diID] = ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON;
                    DISwitchFunction(diID, true);
                    DIUserFunction(diID, true);
                }
                if (Utility.IsTimerExpired(ref tmDISwitchOff[diID]))
                {
                    diState[diID] = ZallaNex.Lonworks.SNVT_switch.SwState.SW_OFF;
                    DISwitchFunction(diID, false);
                    DIUserFunction(diID, false);
                }
            }

            // Check Date/Time MaxSendTime
            if (Utility.IsTimerExpired(ref tmDateTimeMaxSendT))
            {
                // On expiry the value is resent and the countdown reloaded. While the countdown
                // sits at zero (at start-up, or after an output function zeroes it), it is loaded
                // from configuration without sending.
                LON.nvoDateTime.Send();
                tmDateTimeMaxSendT = LON.cpDateTime_MaxSendTime.Value;
            }
            else if (tmDateTimeMaxSendT == 0)
            {
                tmDateTimeMaxSendT = LON.cpDateTime_MaxSendTime.Value;
            }

            // Check DO MaxSendTime
            if (Utility.IsTimerExpired(ref tmDOValueMaxSendT))
            {
                LON.nvoDOValueFb.Send();
                tmDOValueMaxSendT = LON.cpDOValueFb_MaxSendTime.Value;
            }
            else if (tmDOValueMaxSendT == 0)
            {
                tmDOValueMaxSendT = LON.cpDOValueFb_MaxSendTime.Value;
            }

            // Check DI MaxSendTime
            for (int diID = 0; diID < LON.NUM_DI; diID++)
            {
                if (Utility.IsTimerExpired(ref tmDIValueMaxSendT[diID]))
                {
                    // The same resend pattern runs per input, separately for the switch value and
                    // the user value.
                    LON.nvoDIValue[diID].Send();
                    tmDIValueMaxSendT[diID] = LON.cpDIValue_MaxSendTime[diID].Value;
                }
                else if (tmDIValueMaxSendT[diID] == 0)
                {
                    tmDIValueMaxSendT[diID] = LON.cpDIValue_MaxSendTime[diID].Value;
                }

                if (Utility.IsTimerExpired(ref tmDIUserValueMaxSendT[diID]))
                {
                    LON.nvoDIUserValue[diID].Send();
                    tmDIUserValueMaxSendT[diID] = LON.cpDIUserValue_MaxSendTime[diID].Value;
                }
                else if (tmDIUserValueMaxSendT[diID] == 0)
                {
                    tmDIUserValueMaxSendT[diID] = LON.cpDIUserValue_MaxSendTime[diID].Value;
                }
            }
        }

        // run some task at a fixed timed interval (100msec, 1sec...)
        private static void HandleTimers_1sec()
        {
            // Set when any host-info field differs from its source, so nvoHostInfo is sent at most
            // once per second and only after a change.
            bool isHostChanged = false;

            // Send datetime & host info each 1sec
            LON.nvoDateTime.UpdateNow();
            // The date/time is refreshed from the clock and sent every second, non-forced like the
            // IP address at start-up.
            LON.nvoDateTime.Send(false);

            // Update Host Info
            if (LON.nvoHostInfo.BadgeCount != FilesSQL.BadgesSQL.Count)
            {
                // Each count mirrors the current size of its SQL-backed table.
                LON.nvoHostInfo.BadgeCount = FilesSQL.BadgesSQL.Count;
                isHostChanged = true;
            }
            if (LON.nvoHostInfo.ExceptionCount != FilesSQL.ExceptionsSQL.Count)
            {
                LON.nvoHostInfo.ExceptionCount = FilesSQL.ExceptionsSQL.Count;
                isHostChanged = true;
            }
            if (LON.nvoHostInfo.TimetableCount != FilesSQL.TimeTablesSQL.Count)
            {
                LON.nvoHostInfo.TimetableCount = FilesSQL.TimeTablesSQL.Count;
                isHostChanged = true;
            }
            if (LON.nvoHostInfo.FestivityCount != FilesSQL.FestivitiesSQL.Count)
            {
                LON.nvoHostInfo.FestivityCount = FilesSQL.FestivitiesSQL.Count;
                isHostChanged = true;
            }
            if (LON.nvoHostInfo.EventCount != FilesSQL.EventsSQL.Count)
            {
                LON.nvoHostInfo.EventCount = FilesSQL.EventsSQL.Count; 
                isHostChanged = true;
            }

            ZallaNex.Lonworks.UNVT_host_info.HostStatus hostStatus;
            // An init error takes precedence over a config error. The status LED is set from this
            // result every second, while the network variable changes only when the status
            // differs.
            if (Program.AppStatus.InitError)
            {
                // Error during initialization
                hostStatus = ZallaNex.Lonworks.UNVT_host_info.HostStatus.Init_Error;
                HW.SetLed(HW.LedType.Led_STATUS, HW.LedState.Led_Red);
            }
            else if (Program.AppStatus.ConfigError)
            {
                // Error during configuration loading
                hostStatus = ZallaNex.Lonworks.UNVT_host_info.HostStatus.Config_Error;
                HW.SetLed(HW.LedType.Led_STATUS, HW.LedState.Led_Orange);
            }
            else
            {
                hostStatus = ZallaNex.Lonworks.UNVT_host_info.HostStatus.Running_OK;
                HW.SetLed(HW.LedType.Led_STATUS, HW.LedState.Led_Green);
            }
            if (hostStatus != LON.nvoHostInfo.Status)
            {
                LON.nvoHostInfo.Status = hostStatus;
                isHostChanged = true;
            }

            if (isHostChanged)
            {
                LON.nvoHostInfo.Send(false);
            }
        }

        // handle messages for configuration (Node) object
        private static void HandleNodeObj(ZallaNex.Lonworks.NetworkVariable nv)
        {
            // Request
			if (nv == LON.nviRequest)
			{
				// Echoes the addressed object id in the status reply; ids from LAST_LONMARK_OBJECT
				// upward are answered as both an invalid id and an invalid request.
				LON.nvoStatus.ObjectId = LON.nviRequest.ObjectId;

				if (LON.nviRequest.ObjectId < (UInt16)ZallaNex.Lonworks.UNVT_lonmark_objects.LAST_LONMARK_OBJECT)
				{
					LON.nvoStatus.InvalidId = false;

					// ReportMask is cleared on every valid request and set again only for
					// RQ_REPORT_MASK.
					LON.nvoStatus.ReportMask = false;
  
					switch (LON.nviRequest.ObjectRequest)
					{
						case ZallaNex.Lonworks.SNVT_obj_request.ObjRequest.RQ_NORMAL:
						{
							LON.nvoStatus.InvalidRequest = false;
							break;	
						}
						case ZallaNex.Lonworks.SNVT_obj_request.ObjRequest.RQ_UPDATE_STATUS:
						{
							LON.nvoStatus.InvalidRequest = false;
							break;	
						}
						case ZallaNex.Lonworks.SNVT_obj_request.ObjRequest.RQ_REPORT_MASK:
						{
							LON.nvoStatus.InvalidRequest = false;
							LON.nvoStatus.ReportMask = true;
							break;
						}
						case ZallaNex.Lonworks.SNVT_obj_request.ObjRequest.RQ_RESET:
						{
							// Only a reset addressed to object id 0 reboots the device; for other
							// ids this case sets no status flag before the reply.
							if (LON.nviRequest.ObjectId == 0)
							{
                                SysBoot.Reboot(SysBoot.RebootRequest.Lon);
								break;
							}
							break;
						}
						default:
						{
							LON.nvoStatus.InvalidRequest = true;
							break;
						}
					}
				}
				else
				{
					LON.nvoStatus.InvalidId = true;
					LON.nvoStatus.InvalidRequest = true;
				}

				// The status reply is sent for every nviRequest update, valid or not.
				LON.nvoStatus.Send();
                return;
			}

            // DateTime
            if (nv == LON.nviDateTime)
            {
                try
                {
                    // The DateTime constructor throws ArgumentOutOfRangeException for impossible
                    // fields such as month 13 or 31 April. The empty catch drops such an update,
                    // and any failure from SetSystemTime, leaving the clock unchanged.
                    DateTime newDateTime = new DateTime(
                        (int)LON.nviDateTime.Year,
                        (int)LON.nviDateTime.Month,
                        (int)LON.nviDateTime.Day,
                        (int)LON.nviDateTime.Hour,
                        (int)LON.nviDateTime.Minute,
                        (int)LON.nviDateTime.Second);

                    SysConfig.SetSystemTime(newDateTime);
                }
                catch{}

                return;
            }
        }

        // handle messages for DO object
        private static void HandleDOObj(ZallaNex.Lonworks.NetworkVariable nv)
        {
            // DO Value
            if (nv == LON.nviDOValue)
            {
                // nviDOValue can drive the relay either way, and states other than SW_ON and
                // SW_OFF are ignored. Every network command passes DO_CMD_DELAY | DO_RETURN_DELAY,
                // so it honours the configured delay and arms the return timer.
                if (LON.nviDOValue.State == ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON)
                {
                    UpdateDOState(true, DO_CMD_DELAY | DO_RETURN_DELAY);
                }
                else if (LON.nviDOValue.State == ZallaNex.Lonworks.SNVT_switch.SwState.SW_OFF)
                {
                    UpdateDOState(false, DO_CMD_DELAY | DO_RETURN_DELAY);
                }
            }
            // DO On
            else if (nv == LON.nviDOCmdON)
            {
                // The ON, OFF and toggle commands react only to SW_ON, which acts as a press;
                // SW_OFF on these variables does nothing.
                if (LON.nviDOCmdON.State == ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON)
                {
                    UpdateDOState(true, DO_CMD_DELAY | DO_RETURN_DELAY);
                }
            }
            // DO Off
            else if (nv == LON.nviDOCmdOFF)
            {
                if (LON.nviDOCmdOFF.State == ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON)
                {
                    UpdateDOState(false, DO_CMD_DELAY | DO_RETURN_DELAY);
                }
            }
            // DO Toggle
            else if (nv == LON.nviDOCmdTGL)
            {
                if (LON.nviDOCmdTGL.State == ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON)
                {
                    // Decides from doState, the actual relay state. While an on delay is still
                    // running the relay is off, so a second toggle requests on again, and because
                    // the delay is already active it is not restarted.
                    if (doState == true)
                    {
                        UpdateDOState(false, DO_CMD_DELAY | DO_RETURN_DELAY);
                    }
                    else
                    {
                        UpdateDOState(true, DO_CMD_DELAY | DO_RETURN_DELAY);
                    }
                }
            }
        }

        // Update DO State (On or Off) - with or without timers
        private static void UpdateDOState(bool state, UInt32 use_timers)
        {
            // Example with OnDelay 5 and ReturnOffDelay 20: a network on command (flags 3) on an
            // off relay arms tmDOSwitchOn = 5. When HandleTimers_100msec finds it expired, it
            // calls back with flags 2, which skips the delay, energises the relay, sends SW_ON
            // feedback and sets tmDOReturnOff = 20. On that expiry, a call with flags 0 switches
            // off without arming a return.
            if (state == true)
            {
                // An on request cancels any pending delayed off, and the off path below does the
                // reverse.
                tmDOSwitchOff = 0;
                if (doState == false)
                {
                    // Delays only when the caller asks for it and a delay is configured; otherwise
                    // it switches at once.
                    if (((use_timers & DO_CMD_DELAY) > 0) && (LON.cpDOConfig.Value.OnDelay > 0))
                    {
                        // Use On delay only if not already active
                        if (tmDOSwitchOn == 0)
                        {
                            tmDOSwitchOn = LON.cpDOConfig.Value.OnDelay;
                        }
                    }
                    else
                    {
                        HW.SetRelay(true);
                        HW.SetLed(HW.LedType.Led_RELAY, HW.LedState.Led_On);
                        doState = true;
                        tmDOSwitchOn = 0;
                        tmDOReturnOn = 0;
                        // A zero ReturnOffDelay leaves the return countdown at zero, the idle
                        // value.
                        if ((use_timers & DO_RETURN_DELAY) > 0)
                        {
                            tmDOReturnOff = LON.cpDOConfig.Value.ReturnOffDelay;
                        }

                        LON.nvoDOValueFb.SetState(ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON);
                        LON.nvoDOValueFb.Send();
                    }
                }
                else
                {
                    // Already on: cancel a pending return-on, restart the return-off countdown
                    // from its full value, and resend the feedback so the network sees the current
                    // state.
                    tmDOReturnOn = 0;
                    if ((use_timers & DO_RETURN_DELAY) > 0)
                    {
                        tmDOReturnOff = LON.cpDOConfig.Value.ReturnOffDelay;
                    }

                    LON.nvoDOValueFb.SetState(ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON);
                    LON.nvoDOValueFb.Send();
                }            
            }
            else
            {
                tmDOSwitchOn = 0;
                if (doState == true)
                {
                    if (((use_timers & DO_CMD_DELAY) > 0) && (LON.cpDOConfig.Value.OffDelay > 0))
                    {
                        // Use Off delay only if not already active
                        if (tmDOSwitchOff == 0)
                        {
                            tmDOSwitchOff = LON.cpDOConfig.Value.OffDelay;
                        }
                    }
                    else
                    {
                        HW.SetRelay(false);
                        HW.SetLed(HW.LedType.Led_RELAY, HW.LedState.Led_Off);
                        doState = false;
                        tmDOSwitchOff = 0;
                        tmDOReturnOff = 0;
                        if ((use_timers & DO_RETURN_DELAY) > 0)
                        {
                            tmDOReturnOn = LON.cpDOConfig.Value.ReturnOnDelay;
                        }

                        LON.nvoDOValueFb.SetState(ZallaNex.Lonworks.SNVT_switch.SwState.SW_OFF);
                        LON.nvoDOValueFb.Send();
                    }
                }
                else
                {
                    tmDOReturnOff = 0;
                    if ((use_timers & DO_RETURN_DELAY) > 0)
                    {
                        tmDOReturnOn = LON.cpDOConfig.Value.ReturnOnDelay;
                    }

                    LON.nvoDOValueFb.SetState(ZallaNex.Lonworks.SNVT_switch.SwState.SW_OFF);
                    LON.nvoDOValueFb.Send();
                }
            }
        }

        // Update DI State (On or Off) - Handle debouncing and run switch Function if needed
        private static void UpdateDIState(int id)
        {
            // Turns the raw contact level into a debounced SW_ON/SW_OFF in diState. The active
            // level is true for DI_NORMALLY_OPEN and false for DI_NORMALLY_CLOSED, and an input of
            // type DI_NUL only drives its LED.
            bool di_physical_state = HW.GetDIState(id);

            // Update Led
            HW.SetLed((id == 0) ? HW.LedType.Led_DI1 : HW.LedType.Led_DI2, (di_physical_state == true) ? HW.LedState.Led_On : HW.LedState.Led_Off);

            if (LON.cpDIConfig[id].Value.Type != Lonworks.XmlCP_DIConfig.DIType.DI_NUL)
            {
                if (((di_physical_state == true) && (LON.cpDIConfig[id].Value.Type == Lonworks.XmlCP_DIConfig.DIType.DI_NORMALLY_OPEN)) ||
                    ((di_physical_state == false) && (LON.cpDIConfig[id].Value.Type == Lonworks.XmlCP_DIConfig.DIType.DI_NORMALLY_CLOSED)))
                {
                    // An active sample cancels any pending off, and the on delay is armed only
                    // once, so it keeps counting while the level holds. Example with OnDelay 3:
                    // the contact closes and tmDISwitchOn = 3. If it opens again before expiry,
                    // the else branch clears the timer, and since diState is still SW_OFF nothing
                    // is sent, so the bounce is filtered out.
                    tmDISwitchOff[id] = 0;
                    if (diState[id] != ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON)
                    {
                        if (LON.cpDIConfig[id].Value.OnDelay > 0)
                        {
                            // Use On delay only if not already active
                            if (tmDISwitchOn[id] == 0)
                            {
                                tmDISwitchOn[id] = LON.cpDIConfig[id].Value.OnDelay;
                            }
                        }
                        else
                        {
                            diState[id] = ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON;
                            DISwitchFunction(id, true);
                            DIUserFunction(id, true);
                        }
                    }
                }
                else
                {
                    // Mirror of the branch above, for the inactive level.
                    tmDISwitchOn[id] = 0;
                    if (diState[id] != ZallaNex.Lonworks.SNVT_switch.SwState.SW_OFF)
                    {
                        if (LON.cpDIConfig[id].Value.OffDelay > 0)
                        {
                            // Use Off delay only if not already active
                            if (tmDISwitchOff[id] == 0)
                            {
                                tmDISwitchOff[id] = LON.cpDIConfig[id].Value.OffDelay;
                            }
                        }
                        else
                        {
                            diState[id] = ZallaNex.Lonworks.SNVT_switch.SwState.SW_OFF;
                            DISwitchFunction(id, false);
                            DIUserFunction(id, false);
                        }
                    }
                }
            }
        }

        // Execute DI Switch Function
        private static void DISwitchFunction(int id, bool state)
        {
            // Sets nvoDIValue from the configured SwitchOn/SwitchOff state and value. DI_SWITCH
            // follows both edges, DI_TOGGLE alternates on each rising edge, and DI_TOGGLE_FB picks
            // the opposite of what nviDIValueFb reports. In the toggle modes a falling edge
            // changes nothing but still reaches the send below, which repeats the last value.
            switch (LON.cpDIConfig[id].Value.SwitchFunction)
            {
                case Lonworks.XmlCP_DIConfig.DIFunction.DI_SWITCH:
                    if (state == true)
                    {
                        LON.nvoDIValue[id].State = LON.cpDIConfig[id].Value.SwitchOnValue.state;
                        LON.nvoDIValue[id].Value = LON.cpDIConfig[id].Value.SwitchOnValue.value;
                    }
                    else
                    {
                        LON.nvoDIValue[id].State = LON.cpDIConfig[id].Value.SwitchOffValue.state;
                        LON.nvoDIValue[id].Value = LON.cpDIConfig[id].Value.SwitchOffValue.value;
                    }
                    break;

                case Lonworks.XmlCP_DIConfig.DIFunction.DI_TOGGLE:
                    if (state == true)
                    {
                        if (bDILastToggleSwitch[id])
                        {
                            LON.nvoDIValue[id].State = LON.cpDIConfig[id].Value.SwitchOffValue.state;
                            LON.nvoDIValue[id].Value = LON.cpDIConfig[id].Value.SwitchOffValue.value;
                        }
                        else
                        {
                            LON.nvoDIValue[id].State = LON.cpDIConfig[id].Value.SwitchOnValue.state;
                            LON.nvoDIValue[id].Value = LON.cpDIConfig[id].Value.SwitchOnValue.value;
                        }
                        bDILastToggleSwitch[id] = !bDILastToggleSwitch[id];
                    }
                    break;

                case Lonworks.XmlCP_DIConfig.DIFunction.DI_TOGGLE_FB:
                    if (state == true)
                    {
                        // The feedback reports on, so this press sends the off value; any other
                        // feedback state sends the on value.
                        if (LON.nviDIValueFb[id].State == ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON)
                        {
                            LON.nvoDIValue[id].State = LON.cpDIConfig[id].Value.SwitchOffValue.state;
                            LON.nvoDIValue[id].Value = LON.cpDIConfig[id].Value.SwitchOffValue.value;
                        }
                        else
                        {
                            LON.nvoDIValue[id].State = LON.cpDIConfig[id].Value.SwitchOnValue.state;
                            LON.nvoDIValue[id].Value = LON.cpDIConfig[id].Value.SwitchOnValue.value;
                        }
                    }
                    break;

                default:
                    // With no switch function nothing is sent, and the resend countdown is zeroed;
                    // the 100 ms handler reloads it from configuration on its next pass.
                    tmDIValueMaxSendT[id] = 0;
                    return;
            }

            // Every send restarts the max-send countdown, so periodic resends are timed from the
            // last actual transmission.
            LON.nvoDIValue[id].Send();
            tmDIValueMaxSendT[id] = LON.cpDIValue_MaxSendTime[id].Value;
        }

        // Execute DI User Function
        private static void DIUserFunction(int id, bool state)
        {
            // Follows the same edge and toggle rules as DISwitchFunction, with its own toggle
            // flag, but fills nvoDIUserValue from the configured UserOnValue or UserOffValue,
            // passing each one's full Length.
            switch (LON.cpDIConfig[id].Value.UserFunction)
            {
                case Lonworks.XmlCP_DIConfig.DIFunction.DI_SWITCH:
                    if (state == true)
                    {
                        LON.nvoDIUserValue[id].Deserialize(LON.cpDIConfig[id].Value.UserOnValue, LON.cpDIConfig[id].Value.UserOnValue.Length);
                    }
                    else
                    {
                        LON.nvoDIUserValue[id].Deserialize(LON.cpDIConfig[id].Value.UserOffValue, LON.cpDIConfig[id].Value.UserOffValue.Length);
                    }
                    break;

                case Lonworks.XmlCP_DIConfig.DIFunction.DI_TOGGLE:
                    if (state == true)
                    {
                        if (bDILastToggleUser[id])
                        {
                            LON.nvoDIUserValue[id].Deserialize(LON.cpDIConfig[id].Value.UserOffValue, LON.cpDIConfig[id].Value.UserOffValue.Length);
                        }
                        else
                        {
                            LON.nvoDIUserValue[id].Deserialize(LON.cpDIConfig[id].Value.UserOnValue, LON.cpDIConfig[id].Value.UserOnValue.Length);
                        }
                        bDILastToggleUser[id] = !bDILastToggleUser[id];
                    }
                    break;

                case Lonworks.XmlCP_DIConfig.DIFunction.DI_TOGGLE_FB:
                    if (state == true)
                    {
                        if (LON.nviDIValueFb[id].State == ZallaNex.Lonworks.SNVT_switch.SwState.SW_ON)
                        {
                            LON.nvoDIUserValue[id].Deserialize(LON.cpDIConfig[id].Value.UserOffValue, LON.cpDIConfig[id].Value.UserOffValue.Length);
                        }
                        else
                        {
                            LON.nvoDIUserValue[id].Deserialize(LON.cpDIConfig[id].Value.UserOnValue, LON.cpDIConfig[id].Value.UserOnValue.Length);
                        }
                    }
                    break;

                default:
                    // As in DISwitchFunction, nothing is sent, and the periodic handler reloads
                    // the countdown.
                    tmDIUserValueMaxSendT[id] = 0;
                    return;
            }

            LON.nvoDIUserValue[id].Send();
            tmDIUserValueMaxSendT[id] = LON.cpDIUserValue_MaxSendTime[id].Value;
        }

        // Event
        private class TaskEvent
        {
            /// <summary>
            /// Immutable queue item: a tick carries no variable, so Nv stays null, and an update
            /// carries the network variable that changed; the worker reads Nv only for
            /// ET_NV_UPDATE.
            /// </summary>
            public enum EventType
            {
                ET_TICK,
                ET_NV_UPDATE,
            };

            private EventType m_type;
            private ZallaNex.Lonworks.NetworkVariable m_nv;

            public TaskEvent(EventType event_type)
            {
                m_type = event_type;
            }

            public TaskEvent(EventType event_type, ZallaNex.Lonworks.NetworkVariable nv)
            {
                m_type = event_type;
                m_nv = nv;
            }

            public EventType Type
            {
                get { return m_type; }
            }      

            public ZallaNex.Lonworks.NetworkVariable Nv
            {
                get { return m_nv; }
            }
        }
    }
}
