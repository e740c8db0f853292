/*
 * Keeps one reader driver per serial port in a two-slot array (slot 0 for COM1, slot 1 for any
 * other port) and builds those drivers from per-port XML files. Load reads the file and picks an
 * Aperio or Osdp driver by the name of the document's last top-level node. It parses the device
 * entries into a config object, stops and drops any driver already in that slot, then creates and
 * starts the new one and returns a numeric status. The upload hooks rerun Load, the Shutdown
 * methods empty slots, and the Grant/Deny/Notify methods fan access-control events out to every
 * loaded driver in slot order. Print shows a port's status on the console and pages through its
 * devices.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Xml;
using ZallaNex.Lonworks;
using static ZallaNex.HW;

namespace ZallaNex
{
    static class UARTDrivers
    {
        /// <summary>
        /// Tag used in every SysLog entry from this class.
        /// </summary>
        private const string MODULE_NAME = "UART Drivers";

        /// <summary>
        /// The driver array below is sized from this value once, when the class is initialised;
        /// changing it later does not resize the array.
        /// </summary>
        public static int NUM_UART_DRIVERS = 2;

        // a usart driver for each comm port
        public static UARTDriverBaseClass[] UartDrivers = new UARTDriverBaseClass[NUM_UART_DRIVERS];

        /// <summary>
        /// Return codes: 0 means loaded and running. 1 means no file, disabled, or an unknown
        /// driver node (the slot is emptied). -1 means a format, missing-node or conversion error,
        /// or a driver found not running at the end. -2 means the new driver did not report running
        /// within Start's wait. -255 means an error outside the inner parse block, such as an
        /// unreadable or malformed XML file.
        /// </summary>
        public static int Load(UartPort port)
        {
            int driver_index;
            string cfg_fname;

            // Any port other than COM1 is treated as COM2, here and in every per-port method
            // below.
            if (port == UartPort.COM1)
            {
                driver_index = 0;
                cfg_fname = FileSystem.COM1_CONFIG_FILE;
            }
            else
            {
                driver_index = 1;
                cfg_fname = FileSystem.COM2_CONFIG_FILE;
            }

            // Cleared up front so an earlier failure does not persist. Only the error paths set it
            // again, so "not configured" and "disabled" leave it false.
            Program.AppStatus.COMConfigError[driver_index] = false;

            try
            {
                // A missing file stops any driver now running on this port and counts as not
                // configured, not as an error.
                if (!System.IO.File.Exists(cfg_fname))
                {
                    // no config for the given com port
                    Shutdown(port);
                    SysLog.Write(SysLog.LogType.Info, MODULE_NAME, String.Format("{0} driver is not configured.", port.ToString()));
                    return 1;
                }

                // open config file
                XmlDocument xmldoc = new XmlDocument();
                // Malformed XML throws here, outside the inner try, so it yields -255 rather than
                // -1.
                xmldoc.Load(cfg_fname);

                try
                {
                    // The document's last top-level node is taken as the driver node, and its Name
                    // selects the branch. With no such node the port is shut down and a format
                    // error is reported.
                    if (xmldoc.LastChild == null)
                    {
                        //Invalid config file
                        Shutdown(port);
                        Program.AppStatus.COMConfigError[driver_index] = true;
                        OEConsole.WriteLine(String.Format("{0} driver - Wrong config file format", port.ToString()));
                        SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("{0} driver - Wrong config file format.", port.ToString()));
                        return -1;
                    }
                    // get driver node
                    XmlNode driver_node = xmldoc.LastChild;
                    // driver type
                    if (driver_node.Name == "Aperio")
                    {
                        // Only the exact text "0" disables the driver; a missing Enable node or
                        // any other value keeps it enabled.
                        XmlNode en_param = driver_node.SelectSingleNode("Enable");
                        if (en_param != null && en_param.InnerText == "0")
                        {
                            // disable aperio driver
                            Shutdown(port);
                            SysLog.Write(SysLog.LogType.Info, MODULE_NAME, String.Format("{0} driver is disabled.", port.ToString()));
                            return 1;
                        }
                        // From here on, a missing Format or Locks node throws
                        // NullReferenceException, and text that is not numeric or is out of range
                        // throws from Convert. Either aborts the whole load through the inner
                        // catch with -1. The previous driver in this slot is replaced only after
                        // parsing, so it stays as it was.
                        Aperio.AperioConfig config = new Aperio.AperioConfig();
                        config.UartPort = port;
                        // data format
                        config.Format = (Aperio.AperioConfig.DataFormat)Convert.ToByte((driver_node.SelectSingleNode("Format")).InnerText);

                        // Locks is mandatory; each Lock child yields at most one device.
                        XmlNodeList locks_list = driver_node.SelectSingleNode("Locks").SelectNodes("Lock");
                        byte aperio_addr;
                        Aperio.AperioLock aperio_lock;
                        foreach (XmlNode lock_node in locks_list)
                        {
                            // get lock address (mandatory field)
                            aperio_addr = Convert.ToByte(((XmlNode)lock_node.Attributes["Addr"]).InnerText);

                            // Addr is a mandatory attribute; if it is absent, reading its
                            // InnerText throws and the whole load fails. Address 0 and locks
                            // beyond MAX_APERIO_LOCK are skipped without logging. Addr="300" is
                            // not skipped: Convert.ToByte throws OverflowException and the load
                            // fails.
                            if (aperio_addr == 0 || config.Devices.Count >= Aperio.AperioConfig.MAX_APERIO_LOCK)
                            {
                                // invalid address or number of devices exceeded
                                continue;
                            }

                            aperio_lock = new Aperio.AperioLock();
                            // save lock addr into lock object
                            aperio_lock.Addr = aperio_addr;

                            // lock name (optional)
                            XmlNode ch_param = lock_node.SelectSingleNode("Name");
                            // Name is optional; without it the lock keeps its default name.
                            if (ch_param != null)
                            {
                                aperio_lock.Name = ch_param.InnerText;
                            }

                            // gate (required)
                            ch_param = lock_node.SelectSingleNode("Gate");
                            if (ch_param != null)
                            {
                                // A gate that fails ValidGate is ignored rather than reported,
                                // which leaves Gate at -1 and drops the lock below.
                                int gate = Convert.ToInt32(ch_param.InnerText);
                                if (AccessControlTask.ValidGate(gate))
                                {
                                    aperio_lock.Gate = gate;
                                }
                            }
                            // A lock is added only when both Gate and Reader end up other than -1.
                            // A missing or invalid value drops just this lock, and the rest of the
                            // list is still parsed.
                            if (aperio_lock.Gate != -1)
                            {
                                // mandatory parameter must be present
                                // reader (required)
                                ch_param = lock_node.SelectSingleNode("Reader");
                                if (ch_param != null)
                                {
                                    int reader = Convert.ToInt32(ch_param.InnerText);
                                    if (AccessControlTask.ValidReader(reader))
                                    {
                                        aperio_lock.Reader = reader;
                                    }
                                }
                                if (aperio_lock.Reader != -1)
                                {
                                    // mandatory parameter must be present
                                    ch_param = lock_node.SelectSingleNode("Tamper");
                                    if (ch_param != null)
                                    {
                                        // Only "1" enables tamper detection; any other text
                                        // disables it, and an absent node keeps the default.
                                        aperio_lock.TamperEnabled = ch_param.InnerText == "1" ? true : false;
                                    }
                                    // add lock as device to driver config
                                    config.Devices.Add(aperio_lock);
                                }
                            }
                        }
                        // destroy and recreate driver instance if configs change
                        if (UartDrivers[driver_index] != null)
                        {
                            // The old driver is stopped only after the new config parsed without
                            // throwing. Stop and Start can each wait about 5 s, so a reload can
                            // block the caller for roughly 10 s.
                            UartDrivers[driver_index].Stop();
                            UartDrivers[driver_index] = null;
                        }
                        // create driver instance
                        UartDrivers[driver_index] = new Aperio(config);
                        // start driver thread
                        UartDrivers[driver_index].Start();
                        // On -2 the non-running instance stays in the slot, so later dispatch
                        // calls still reach it and IsRunning(port) reports false.
                        if (!UartDrivers[driver_index].IsRunning)
                        {
                            return -2;
                        }
                    }
                    else if (driver_node.Name == "Osdp")
                    {
                        // Same Enable rule as the Aperio branch.
                        XmlNode en_param = driver_node.SelectSingleNode("Enable");
                        if (en_param != null && en_param.InnerText == "0")
                        {
                            // disable osdp driver
                            Shutdown(port);
                            SysLog.Write(SysLog.LogType.Info, MODULE_NAME, String.Format("{0} driver is disabled", port.ToString()));
                            return 1;
                        }
                        Osdp.OsdpConfig config = new Osdp.OsdpConfig();
                        config.UartPort = port;
                        // baudrate
                        XmlNode tmp_node;
                        // BaudRate and Format are optional here, unlike Aperio's Format; absent
                        // nodes keep the OsdpConfig defaults.
                        if ((tmp_node = driver_node.SelectSingleNode("BaudRate")) != null)
                        {
                            config.BaudRate = Convert.ToInt32(tmp_node.InnerText);
                        }

                        // data format
                        if ((tmp_node = driver_node.SelectSingleNode("Format")) != null)
                        {
                            config.Format = (Osdp.OsdpConfig.DataFormat)Convert.ToByte(tmp_node.InnerText);
                        }

                        // Devices is mandatory; without it SelectNodes is called on null and the
                        // load fails with -1.
                        XmlNodeList osdp_dev_list = driver_node.SelectSingleNode("Devices").SelectNodes("Device");
                        string[] sAction;
                        byte osdp_addr;
                        Osdp.OsdpDevice osdp_device;
                        foreach (XmlNode dev_node in osdp_dev_list)
                        {
                            // get device address (mandatory field)
                            osdp_addr = Convert.ToByte(((XmlNode)dev_node.Attributes["Addr"]).InnerText);

                            // Addresses 0 to 126 pass; 127 and above are skipped, as are devices
                            // past MAX_OSDP_DEVICES. Unlike the Aperio branch, address 0 is kept.
                            // A missing Addr attribute or a value above 255 still throws and fails
                            // the whole load.
                            if (osdp_addr < 0 || osdp_addr >= 127 || config.Devices.Count >= Osdp.OsdpConfig.MAX_OSDP_DEVICES)
                            {
                                // invalid address or number of devices exceeded
                                continue;
                            }

                            osdp_device = new Osdp.OsdpDevice();
                            // save device addr into device object
                            osdp_device.Addr = osdp_addr;

                            // device name (optional)
                            if ((tmp_node = dev_node.SelectSingleNode("Name")) != null)
                            {
                                osdp_device.Name = tmp_node.InnerText;
                            }

                            // gate (required)
                            if ((tmp_node = dev_node.SelectSingleNode("Gate")) != null)
                            {
                                int gate = Convert.ToInt32(tmp_node.InnerText);
                                if (AccessControlTask.ValidGate(gate))
                                {
                                    osdp_device.Gate = gate;
                                }
                            }
                            // Same rule as the Aperio branch: both Gate and Reader must be set,
                            // otherwise the device is dropped and parsing moves on to the next
                            // one.
                            if (osdp_device.Gate != -1)
                            {
                                // mandatory parameter must be present
                                // reader (required)
                                if ((tmp_node = dev_node.SelectSingleNode("Reader")) != null)
                                {
                                    int reader = Convert.ToInt32(tmp_node.InnerText);
                                    if (AccessControlTask.ValidReader(reader))
                                    {
                                        osdp_device.Reader = reader;
                                    }
                                }
                                if (osdp_device.Reader != -1)
                                {
                                    // mandatory parameter must be present
                                    // Alt gate (optional)
                                    if ((tmp_node = dev_node.SelectSingleNode("AltGate")) != null)
                                    {
                                        // AltGate and AltReader are optional and checked
                                        // independently. An invalid value is ignored and the
                                        // default kept, without dropping the device; a non-numeric
                                        // one still throws and fails the load.
                                        int gate = Convert.ToInt32(tmp_node.InnerText);
                                        if (AccessControlTask.ValidGate(gate))
                                        {
                                            osdp_device.AltGate = gate;
                                        }
                                    }
                                    // Alt reader (optional)
                                    if ((tmp_node = dev_node.SelectSingleNode("AltReader")) != null)
                                    {
                                        int reader = Convert.ToInt32(tmp_node.InnerText);
                                        if (AccessControlTask.ValidReader(reader))
                                        {
                                            osdp_device.AltReader = reader;
                                        }
                                    }
                                    // timeout for pending siren cancellation due to keyb activity
                                    if ((tmp_node = dev_node.SelectSingleNode("KeybTimeout")) != null)
                                    {
                                        // Parsed as an unsigned 32-bit value, so a negative number
                                        // such as "-1" throws OverflowException and fails the
                                        // load.
                                        osdp_device.KeybTimeout = Convert.ToUInt32(tmp_node.InnerText);
                                    }

                                    // default led color
                                    if ((tmp_node = dev_node.SelectSingleNode("DefColor")) != null)
                                    {
                                        // Casting a byte to an enum performs no range check, so
                                        // any value 0..255 is stored even if Color has no member
                                        // for it. The same applies to every Action and Color cast
                                        // below.
                                        osdp_device.DefaultLedColor = (Osdp.OsdpConfig.Color)Convert.ToByte(tmp_node.InnerText);
                                    }

                                    // tamper detection
                                    if ((tmp_node = dev_node.SelectSingleNode("Tamper")) != null)
                                    {
                                        // Same "1"-only rule as the Aperio tamper flag.
                                        osdp_device.TamperEnabled = tmp_node.InnerText == "1" ? true : false;
                                    }

                                    // Holds the Led or Buzzer child of the current event node.
                                    // Each of the seven event blocks below parses the same two
                                    // comma-separated formats into its own action record on the
                                    // device, and an absent event node leaves that record at its
                                    // defaults.
                                    XmlNode param_node;
                                    ///////////////////////////////////////////////
                                    // Actions to be performed when access allowed
                                    ///////////////////////////////////////////////
                                    if ((tmp_node = dev_node.SelectSingleNode("OnAllowed")) != null)
                                    {
                                        // led action
                                        if ((param_node = tmp_node.SelectSingleNode("Led")) != null)
                                        {
                                            // format: ledAction,ledColor,ledTime,ledBlink
                                            sAction = param_node.InnerText.Split(',');
                                            // With fewer than four fields the LED record keeps its
                                            // defaults; fields beyond the fourth are ignored.
                                            // "1,2,300,5" gives ledAction 1, ledColor 2, ledTime
                                            // 300 and ledBlink 5. ledTime accepts up to 65535, but
                                            // 300 in any other field throws OverflowException and
                                            // fails the load.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnAllowed.ledAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnAllowed.ledColor = (Osdp.OsdpConfig.Color)Convert.ToByte(sAction[1]);
                                                osdp_device.OnAllowed.ledTime = Convert.ToUInt16(sAction[2]);
                                                osdp_device.OnAllowed.ledBlink = Convert.ToByte(sAction[3]);
                                            }
                                        }

                                        // buzzer action
                                        if ((param_node = tmp_node.SelectSingleNode("Buzzer")) != null)
                                        {
                                            // format: buzzerAction,buzzerTime,buzzerBlink,buzzerCount
                                            sAction = param_node.InnerText.Split(',');
                                            // All four buzzer fields are bytes, so each must be
                                            // 0..255. "1,10,5,3" sets action 1, time 10, blink 5
                                            // and count 3.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnAllowed.buzzerAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnAllowed.buzzerTime = Convert.ToByte(sAction[1]);
                                                osdp_device.OnAllowed.buzzerBlink = Convert.ToByte(sAction[2]);
                                                osdp_device.OnAllowed.buzzerCount = Convert.ToByte(sAction[3]);
                                            }
                                        }
                                    }

                                    ///////////////////////////////////////////////
                                    // Actions to be performed when access denied
                                    ///////////////////////////////////////////////
                                    if ((tmp_node = dev_node.SelectSingleNode("OnDenied")) != null)
                                    {
                                        // led action
                                        if ((param_node = tmp_node.SelectSingleNode("Led")) != null)
                                        {
                                            // format: ledAction,ledColor,ledTime,ledBlink
                                            sAction = param_node.InnerText.Split(',');
                                            // Same LED parsing as OnAllowed, stored in the
                                            // OnDenied record.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnDenied.ledAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnDenied.ledColor = (Osdp.OsdpConfig.Color)Convert.ToByte(sAction[1]);
                                                osdp_device.OnDenied.ledTime = Convert.ToUInt16(sAction[2]);
                                                osdp_device.OnDenied.ledBlink = Convert.ToByte(sAction[3]);
                                            }
                                        }

                                        // buzzer action
                                        if ((param_node = tmp_node.SelectSingleNode("Buzzer")) != null)
                                        {
                                            // format: buzzerAction,buzzerTime,buzzerBlink,buzzerCount
                                            sAction = param_node.InnerText.Split(',');
                                            // An empty field, as in "1,,5,3", makes Convert.ToByte
                                            // throw FormatException, which fails the whole load
                                            // rather than just this record.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnDenied.buzzerAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnDenied.buzzerTime = Convert.ToByte(sAction[1]);
                                                osdp_device.OnDenied.buzzerBlink = Convert.ToByte(sAction[2]);
                                                osdp_device.OnDenied.buzzerCount = Convert.ToByte(sAction[3]);
                                            }
                                        }
                                    }
                                    ///////////////////////////////////////////////
                                    // Actions to be performed when door is locked
                                    ///////////////////////////////////////////////
                                    if ((tmp_node = dev_node.SelectSingleNode("OnLocked")) != null)
                                    {
                                        // led action
                                        if ((param_node = tmp_node.SelectSingleNode("Led")) != null)
                                        {
                                            // format: ledAction,ledColor,ledTime,ledBlink
                                            sAction = param_node.InnerText.Split(',');
                                            // Fields may carry surrounding spaces, since
                                            // Convert.ToByte and Convert.ToUInt16 accept leading
                                            // and trailing whitespace: " 1, 2, 300, 5" parses like
                                            // "1,2,300,5".
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnLocked.ledAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnLocked.ledColor = (Osdp.OsdpConfig.Color)Convert.ToByte(sAction[1]);
                                                osdp_device.OnLocked.ledTime = Convert.ToUInt16(sAction[2]);
                                                osdp_device.OnLocked.ledBlink = Convert.ToByte(sAction[3]);
                                            }
                                        }

                                        // buzzer action
                                        if ((param_node = tmp_node.SelectSingleNode("Buzzer")) != null)
                                        {
                                            // format: buzzerAction,buzzerTime,buzzerBlink,buzzerCount
                                            sAction = param_node.InnerText.Split(',');
                                            // Buzzer settings for OnLocked follow the four-byte
                                            // format used above.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnLocked.buzzerAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnLocked.buzzerTime = Convert.ToByte(sAction[1]);
                                                osdp_device.OnLocked.buzzerBlink = Convert.ToByte(sAction[2]);
                                                osdp_device.OnLocked.buzzerCount = Convert.ToByte(sAction[3]);
                                            }
                                        }
                                    }

                                    ///////////////////////////////////////////////////
                                    // Actions to be performed when door is unlocked
                                    ///////////////////////////////////////////////////
                                    if ((tmp_node = dev_node.SelectSingleNode("OnFreeAccess")) != null)
                                    {
                                        // led action
                                        if ((param_node = tmp_node.SelectSingleNode("Led")) != null)
                                        {
                                            // format: ledAction,ledColor,ledTime,ledBlink
                                            sAction = param_node.InnerText.Split(',');
                                            // The OnFreeAccess LED record is filled only when all
                                            // four fields are present.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnFreeAccess.ledAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnFreeAccess.ledColor = (Osdp.OsdpConfig.Color)Convert.ToByte(sAction[1]);
                                                osdp_device.OnFreeAccess.ledTime = Convert.ToUInt16(sAction[2]);
                                                osdp_device.OnFreeAccess.ledBlink = Convert.ToByte(sAction[3]);
                                            }
                                        }

                                        // buzzer action
                                        if ((param_node = tmp_node.SelectSingleNode("Buzzer")) != null)
                                        {
                                            // format: buzzerAction,buzzerTime,buzzerBlink,buzzerCount
                                            sAction = param_node.InnerText.Split(',');
                                            // The OnFreeAccess buzzer record is filled only when
                                            // all four fields are present.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnFreeAccess.buzzerAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnFreeAccess.buzzerTime = Convert.ToByte(sAction[1]);
                                                osdp_device.OnFreeAccess.buzzerBlink = Convert.ToByte(sAction[2]);
                                                osdp_device.OnFreeAccess.buzzerCount = Convert.ToByte(sAction[3]);
                                            }
                                        }
                                    }

                                    ///////////////////////////////////////////////////
                                    // Actions to be performed on door forced open
                                    ///////////////////////////////////////////////////
                                    if ((tmp_node = dev_node.SelectSingleNode("OnPreAlarm")) != null)
                                    {
                                        // led action
                                        if ((param_node = tmp_node.SelectSingleNode("Led")) != null)
                                        {
                                            // format: ledAction,ledColor,ledTime,ledBlink
                                            sAction = param_node.InnerText.Split(',');
                                            // LED record for OnPreAlarm; same field order and
                                            // ranges as OnAllowed.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnPreAlarm.ledAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnPreAlarm.ledColor = (Osdp.OsdpConfig.Color)Convert.ToByte(sAction[1]);
                                                osdp_device.OnPreAlarm.ledTime = Convert.ToUInt16(sAction[2]);
                                                osdp_device.OnPreAlarm.ledBlink = Convert.ToByte(sAction[3]);
                                            }
                                        }

                                        // buzzer action
                                        if ((param_node = tmp_node.SelectSingleNode("Buzzer")) != null)
                                        {
                                            // format: buzzerAction,buzzerTime,buzzerBlink,buzzerCount
                                            sAction = param_node.InnerText.Split(',');
                                            // Buzzer record for OnPreAlarm; each of the four
                                            // fields must fit in a byte.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnPreAlarm.buzzerAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnPreAlarm.buzzerTime = Convert.ToByte(sAction[1]);
                                                osdp_device.OnPreAlarm.buzzerBlink = Convert.ToByte(sAction[2]);
                                                osdp_device.OnPreAlarm.buzzerCount = Convert.ToByte(sAction[3]);
                                            }
                                        }
                                    }

                                    ///////////////////////////////////////////////////
                                    // Actions to be performed on alarm activation
                                    ///////////////////////////////////////////////////
                                    if ((tmp_node = dev_node.SelectSingleNode("OnAlarm")) != null)
                                    {
                                        // led action
                                        if ((param_node = tmp_node.SelectSingleNode("Led")) != null)
                                        {
                                            // format: ledAction,ledColor,ledTime,ledBlink
                                            sAction = param_node.InnerText.Split(',');
                                            // LED record for OnAlarm; same field order and ranges
                                            // as OnAllowed.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnAlarm.ledAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnAlarm.ledColor = (Osdp.OsdpConfig.Color)Convert.ToByte(sAction[1]);
                                                osdp_device.OnAlarm.ledTime = Convert.ToUInt16(sAction[2]);
                                                osdp_device.OnAlarm.ledBlink = Convert.ToByte(sAction[3]);
                                            }
                                        }

                                        // buzzer action
                                        if ((param_node = tmp_node.SelectSingleNode("Buzzer")) != null)
                                        {
                                            // format: buzzerAction,buzzerTime,buzzerBlink,buzzerCount
                                            sAction = param_node.InnerText.Split(',');
                                            // Buzzer record for OnAlarm; each of the four fields
                                            // must fit in a byte.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnAlarm.buzzerAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnAlarm.buzzerTime = Convert.ToByte(sAction[1]);
                                                osdp_device.OnAlarm.buzzerBlink = Convert.ToByte(sAction[2]);
                                                osdp_device.OnAlarm.buzzerCount = Convert.ToByte(sAction[3]);
                                            }
                                        }
                                    }

                                    ///////////////////////////////////////////////////
                                    // Actions to be performed on alarm reset
                                    ///////////////////////////////////////////////////
                                    if ((tmp_node = dev_node.SelectSingleNode("OnResetAlarm")) != null)
                                    {
                                        // led action
                                        if ((param_node = tmp_node.SelectSingleNode("Led")) != null)
                                        {
                                            // format: ledAction,ledColor,ledTime,ledBlink
                                            sAction = param_node.InnerText.Split(',');
                                            // LED record for OnResetAlarm, the last event block;
                                            // same field order and ranges as OnAllowed.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnResetAlarm.ledAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnResetAlarm.ledColor = (Osdp.OsdpConfig.Color)Convert.ToByte(sAction[1]);
                                                osdp_device.OnResetAlarm.ledTime = Convert.ToUInt16(sAction[2]);
                                                osdp_device.OnResetAlarm.ledBlink = Convert.ToByte(sAction[3]);
                                            }
                                        }

                                        // buzzer action
                                        if ((param_node = tmp_node.SelectSingleNode("Buzzer")) != null)
                                        {
                                            // format: buzzerAction,buzzerTime,buzzerBlink,buzzerCount
                                            sAction = param_node.InnerText.Split(',');
                                            // Buzzer record for OnResetAlarm; after this block the
                                            // device is added to the config.
                                            if (sAction.Length >= 4)
                                            {
                                                osdp_device.OnResetAlarm.buzzerAction = (Osdp.OsdpConfig.Action)Convert.ToByte(sAction[0]);
                                                osdp_device.OnResetAlarm.buzzerTime = Convert.ToByte(sAction[1]);
                                                osdp_device.OnResetAlarm.buzzerBlink = Convert.ToByte(sAction[2]);
                                                osdp_device.OnResetAlarm.buzzerCount = Convert.ToByte(sAction[3]);
                                            }
                                        }
                                    }

                                    // add device to driver config
                                    config.Devices.Add(osdp_device);
                                }
                            }
                        }
                        // destroy and recreate driver instance if configs change
                        if (UartDrivers[driver_index] != null)
                        {
                            // As in the Aperio branch, the previous driver is replaced only after
                            // the whole file has parsed.
                            UartDrivers[driver_index].Stop();
                            UartDrivers[driver_index] = null;
                        }
                        // create driver instance
                        UartDrivers[driver_index] = new Osdp(config);
                        // start driver thread
                        UartDrivers[driver_index].Start();
                        if (!UartDrivers[driver_index].IsRunning)
                        {
                            return -2;
                        }
                    }
                    else
                    {
                        // no config for the given com port
                        Shutdown(port);
                        // Any other node name, including a case variant such as "osdp" (the string
                        // comparison is case-sensitive), is treated as not configured and stops
                        // the current driver.
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, String.Format("{0} driver is not configured.", port.ToString()));
                        return 1;
                    }
                }
                catch (Exception e)
                {
                    // Reached for conversion failures and missing mandatory nodes. An exception
                    // thrown before the old driver is stopped leaves that driver in place.
                    Program.AppStatus.COMConfigError[driver_index] = true;
                    OEConsole.WriteLine(String.Format("{0} driver - Error reading configuration.", port.ToString()));
                    SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("{0} driver - Error reading configuration - {1}", port.ToString(), e.Message));
                    return -1;
                }

                // GetDriverInfo returns the new driver's Info(), which is empty unless the driver
                // overrides it.
                SysLog.Write(SysLog.LogType.Info, MODULE_NAME, String.Format("{0} driver successfully loaded. [{1}]", port.ToString(), GetDriverInfo(port)));

                // A driver that stopped after passing its Start check is reported as -1, although
                // the success line has already been logged.
                if (UartDrivers[driver_index] != null && !UartDrivers[driver_index].IsRunning)
                {
                    return -1;
                }

                return 0;
            }
            catch (Exception e)
            {
                // Errors outside the inner block, such as reading or parsing the XML file, end
                // here and fall through to -255.
                Program.AppStatus.COMConfigError[driver_index] = true;
                OEConsole.WriteLine(String.Format("{0} driver - Error reading configuration.", port.ToString()));
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("{0} driver - Error reading configuration - {1}", port.ToString(), e.Message));
            }
            return -255;
        }

        /// <summary>
        /// called when COM1.XML is uploaded
        /// </summary>
        public static void OnCOM1ConfigFileUpload()
        {
            // The return code of Load is discarded; failures show only through the log, the
            // console and COMConfigError.
            Load(UartPort.COM1);
        }

        /// <summary>
        /// called when COM2.XML is uploaded
        /// </summary>
        public static void OnCOM2ConfigFileUpload()
        {
            Load(UartPort.COM2);
        }

        public static void Shutdown()
        {
            // Stops every loaded driver in slot order, each Stop waiting up to about 5 s, and
            // empties the slot whether or not the thread ended.
            for (int i = 0; i < NUM_UART_DRIVERS; i++)
            {
                if (UartDrivers[i] != null)
                {
                    UartDrivers[i].Stop();
                    UartDrivers[i] = null;
                }
            }
        }

        public static void Shutdown(UartPort port)
        {
            int driver_index = port == UartPort.COM1 ? 0 : 1;
            if (UartDrivers[driver_index] != null)
            {
                // The slot is emptied after Stop returns, even if the driver did not report that
                // it stopped.
                UartDrivers[driver_index].Stop();
                UartDrivers[driver_index] = null;
            }
            // end driver thread
            if (UartDrivers[driver_index] != null)
            {
                UartDrivers[driver_index].Stop();
                UartDrivers[driver_index] = null;
            }
        }

        public static string GetDriverName(UartPort port)
        {
            int driver_index = port == UartPort.COM1 ? 0 : 1;
            if (UartDrivers[driver_index] != null)
            {
                return UartDrivers[driver_index].DriverName;
            }

            // Fallback for an empty slot: no file, disabled, or a load that failed before a driver
            // was created.
            return "Driver not configured or disabled";
        }

        public static string GetDriverInfo(UartPort port)
        {
            int driver_index = port == UartPort.COM1 ? 0 : 1;
            if (UartDrivers[driver_index] != null)
            {
                return UartDrivers[driver_index].Info();
            }

            return "Driver not configured or disabled";
        }

        public static bool IsRunning(UartPort port)
        {
            int driver_index = port == UartPort.COM1 ? 0 : 1;
            // False for an empty slot as well as for a driver that is not running.
            return UartDrivers[driver_index] != null && UartDrivers[driver_index].IsRunning;
        }

        public static bool IsRunning()
        {
            // True only when both ports have running drivers, so a setup using just one port
            // always gets false here.
            return IsRunning(UartPort.COM1) && IsRunning(UartPort.COM2);
        }

        /// <summary>
        /// Interface method called by ACTask to notify drivers that access
        /// has been allowed and an assigned relay must be activated
        /// </summary>
        public static void GrantAccess(int gate, int reader, uint unlock_time)
        {
            // Broadcasts to every loaded driver. The base implementation ignores it, so each
            // driver's override decides whether the gate and reader concern it.
            for (int i = 0; i < NUM_UART_DRIVERS; i++)
            {
                if (UartDrivers[i] != null)
                {
                    UartDrivers[i].NotifyAccess(gate, reader, true, unlock_time);
                }
            }
        }

        /// <summary>
        /// Interface method called by ACTask to notify drivers that access
        /// has been denied
        /// </summary>
        public static void DenyAccess(int gate, int reader, string cause)
        {
            for (int i = 0; i < NUM_UART_DRIVERS; i++)
            {
                if (UartDrivers[i] != null)
                {
                    // The cause text is not passed on; drivers see only allowed=false with a zero
                    // unlock time.
                    UartDrivers[i].NotifyAccess(gate, reader, false, 0);
                }
            }
        }

        /// <summary>
        /// Interface method called by ACTask to notify drivers that a remote
        /// unlock command was received from AC
        /// </summary>
        public static void NotifyRemoteCmd(int gate, uint unlock_time)
        {
            for (int i = 0; i < NUM_UART_DRIVERS; i++)
            {
                if (UartDrivers[i] != null)
                {
                    // Forwarded unchanged to every loaded driver, in slot order.
                    UartDrivers[i].NotifyRemoteCmd(gate, unlock_time);
                }
            }
        }

        /// <summary>
        /// Interface method called by ACTask to notify drivers of a change in
        /// door state (locked/unlocked/free-access)
        /// </summary>
        public static void NotifyDoorMode(int gate, bool locked, bool free_access)
        {
            for (int i = 0; i < NUM_UART_DRIVERS; i++)
            {
                if (UartDrivers[i] != null)
                {
                    // Both flags are forwarded as given; how a driver combines them is left to its
                    // override.
                    UartDrivers[i].NotifyDoorMode(gate, locked, free_access);
                }
            }
        }

        /// <summary>
        /// Interface method called by ACTask to notify drivers of an assigned
        /// alarm input change in state
        /// </summary>
        public static void NotifyAlarm(int gate, bool alm_state, bool pre_alm)
        {
            for (int i = 0; i < NUM_UART_DRIVERS; i++)
            {
                if (UartDrivers[i] != null)
                {
                    // Forwarded unchanged to every loaded driver; pre_alm goes along with the
                    // alarm state in the same call.
                    UartDrivers[i].NotifyAlarm(gate, alm_state, pre_alm);
                }
            }
        }

        public static void Print(UartPort port)
        {
            int driver_index = port == UartPort.COM1 ? 0 : 1;

            OEConsole.NewLine();
            // The header shows driver_index + 1, so any port other than COM1 prints as COM 2.
            OEConsole.WriteLine(String.Format("Driver COM {0}", driver_index + 1));
            OEConsole.WriteLine("=========================");
            OEConsole.NewLine();
            OEConsole.WriteLine(String.Format("Driver type : {0}", GetDriverName(port)));
            OEConsole.WriteLine(String.Format("Running     : {0}", IsRunning(port) ? "YES" : "NO"));
            OEConsole.NewLine();

            // Enter continues to the per-device listing; any other key ends after the summary.
            if (OEConsole.ReadCharNoEcho() != '\r')
            {
                return;
            }

            if (UartDrivers[driver_index] != null)
            {
                if (UartDrivers[driver_index] is Aperio)
                {
                    // Devices are counted from the driver's own config, so only entries that
                    // passed Load's filters are listed.
                    for (int i = 0; i < ((Aperio)UartDrivers[driver_index]).Config.Devices.Count; i++)
                    {
                        // When PrintInfo returns true the listing pauses for a key: Enter shows
                        // the next device and any other key stops. False moves on without pausing.
                        if (UartDrivers[driver_index].PrintInfo(i))
                        {
                            if (OEConsole.ReadCharNoEcho() != '\r')
                            {
                                break;
                            }
                        }
                    }
                }
                else if (UartDrivers[driver_index] is Osdp)
                {
                    // Same paging as the Aperio case; other driver types get no device listing.
                    for (int i = 0; i < ((Osdp)UartDrivers[driver_index]).Config.Devices.Count; i++)
                    {
                        if (UartDrivers[driver_index].PrintInfo(i))
                        {
                            if (OEConsole.ReadCharNoEcho() != '\r')
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
