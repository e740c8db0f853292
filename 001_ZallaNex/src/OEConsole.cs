using System;
using System.Collections.Generic;
using System.Linq;



namespace ZallaNex
{
    /// <summary>
    /// Class for writing/reading a serial port.
    /// </summary>
    public static class OEConsole
    {
        // serial port object
        private static System.IO.Ports.SerialPort port;
        // enable the echo
        private static bool echo;
        // enable/disable debugging
        private static bool debug;

        // list used by the async write function
        private static System.Collections.Generic.List<string> writeList;
        // thread used to write out the contents of the list
        private static System.Threading.Thread writeThread;
        // variable used to indicate thread has been stoppd
        private static bool stopThread;
        // event used to signal the write thread
        private static System.Threading.AutoResetEvent writeEvent;

        /// <summary>
        /// Debug flag – writes output when set.  
        /// </summary>
        public static bool Debug
        {
            get { return OEConsole.debug; }
            set { OEConsole.debug = value; }
        }

        /// <summary>
        /// Initializes the serial port.
        /// </summary>
        /// <param name="port_name"></param>
        /// <param name="enable_echo"></param>
        /// <returns></returns>
        public static bool Initialize(string port_name,
                                     bool enable_echo)
        {
            try
            {
                // create a new serial port
                port = new System.IO.Ports.SerialPort();

                // store the echo state
                echo = enable_echo;


                // if no port name is supplied then assume COM1
                if (port_name == null || port_name == "")
                    port.PortName = "COM1";
                else
                    port.PortName = port_name;

                // set serial port parameters
                port.BaudRate = 115200;
                port.Parity = System.IO.Ports.Parity.None;
                port.DataBits = 8;
                port.StopBits = System.IO.Ports.StopBits.One;
                port.Handshake = System.IO.Ports.Handshake.None;

                // open the port
                port.Open();

                // The event starts unsignalled, so the write thread blocks until the first Write
                // queues something.
                writeEvent = new System.Threading.AutoResetEvent(false);


                // clear the stop flag left by an earlier shutdown
                stopThread = false;
                // create the new list
                writeList = new List<string>();
                // create the new thread
                writeThread = new System.Threading.Thread(WriteTask);
                // start the thread
                writeThread.Start();

                // send a newline at the start
                WriteLine("");

                // return success
                return true;
            }
            catch
            {
                // fail
                return false;
            }
        }

        /// <summary>
        /// Shuts down serial port.
        /// </summary>
        public static void Shutdown()
        {
            // set the thread stop flag
            stopThread = true;

            // send another blank line - this will cause the async
            // write function to recognize its time to stop
            NewLine();

            // wait for the thread to finish
            System.Threading.Thread.Sleep(1000);

            try
            {
                // Close is attempted even if the thread has not drained the queue in the second
                // allowed; any failure is swallowed.
                port.Close();
            }
            catch
            {
            }
        }


        /// <summary>
        /// The asynchronous write task – writes output
        /// from the list when there is data in it.  
        /// </summary>
        private static void WriteTask()
        {
            // The whole queue is drained under the lock, so Write callers block while the port is
            // busy sending.
            string str;
            // until the event wait fails
            while (writeEvent.WaitOne())
            {
                // A write failure is swallowed and the loop waits again; the strings removed
                // before the failure are lost.
                try
                {
                    // lock resources
                    lock (myLock)
                    {
                        // any data in list
                        while (writeList.Count > 0)
                        {
                            // get the string off the list
                            str = writeList[0];
                            // remove it 
                            writeList.RemoveAt(0);
                            // output to port
                            port.Write(str);
                        }
                    }
                    // end of while
                    // check if we are done
                    if (stopThread == true)
                        break;    // break out of while loop
                }
                // end of try
                catch
                {
                    // stop even if the final write failed
                    if (stopThread == true)
                        break;
                }
            }
            // end of while
        }
        // end of function


        /// <summary>
        /// Transmits a string out serial port.
        /// </summary>
        /// <param name="str"></param>
        public static void Write(string str)
        {
            // A Write before Initialize throws on the null port and is silently dropped by the
            // catch.
            try
            {
                // check if port is open
                if (port.IsOpen == true)
                {
                    // lock resources
                    lock (myLock)
                    {
                        // add to list
                        writeList.Add(str);
                        // signal thread
                        writeEvent.Set();
                    }
                }
                // end of if
                else
                {
                    // do nothing
                }
            }
            // end of try
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Transmits string out serial port with optional timestamp.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="timestamp"></param>
        public static void Write(string str, bool timestamp)
        {
            // Only the time is stamped, e.g. "14:05:09 - ready"; the date is left out.
            const string format = "{0:HH:mm:ss} - {1}";
            try
            {
                // check if a timestamp is wanted
                if (timestamp == true)
                    str = string.Format(format, DateTime.Now, str);

                Write(str);
            }
            // end of try
            catch
            {
                // do nothing
            }
        }


        /// <summary>
        /// Transmits a string with a terminating new line.  
        /// </summary>
        /// <param name="str"></param>
        public static void WriteLine(string str)
        {
            // Lines end in "\n\r", line feed then carriage return, not the usual "\r\n" order.
            Write(str + "\n\r");
        }
        /// <summary>
        ///  Transmits a string with a terminating new line and optional timestamp.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="timestamp"></param>
        public static void WriteLine(string str, bool timestamp)
        {
            // The timestamp is put in front of the whole string, so it precedes the text, not the
            // line ending.
            Write(str + "\n\r", timestamp);
        }

        /// <summary>
        /// Sends a new line out serial port.  
        /// </summary>
        public static void NewLine()
        {
            Write("\n\r");
        }

        /// <summary>
        /// Reads a character off serial port. 
        /// </summary>
        /// <returns></returns>
        public static char ReadChar()
        {
            // A zero char is returned when the port is closed or the read fails; ReadLine treats
            // that as end of line.
            char c = (char)0;
            try
            {
                // check if port is open
                if (port.IsOpen == true)
                {
                    // read char from serial port
                    c = (char)port.ReadChar();
                    // check if we need to echo
                    if (echo == true)
                    {
                        // echo back out
                        port.Write(c.ToString());
                    }
                }
                // end of if
            }
            // end of try
            catch
            {
                // do nothing
            }
            // return character
            return c;
            // end of return statement
        }
        // end of function


        /// <summary>
        /// Reads a character off serial port.  
        /// </summary>
        /// <returns></returns>
        public static char ReadCharNoEcho()
        {
            char c = (char)0;
            try
            {
                // check if port is open
                if (port.IsOpen == true)
                {
                    // read char from serial port
                    c = (char)port.ReadChar();
                }
                // end of if
            }
            // end of try
            catch
            {
                // do nothing
            }
            // return character
            return c;
            // end of return statement
        }
        // end of function


        //*--*--**--*--**--*--**--*--**--*--**--*--**--*--*
        //   READ A STRING 
        //
        // This function reads a string from the port
        //
        public static string ReadLine()
        {
            char c;
            string str = "";

            // Input is kept unbounded only up to 1025 characters; one more than 1024 ends the read
            // as if Enter was hit.
            try
            {
                // keep looping
                while (true)
                {
                    // get a character
                    c = ReadChar();

                    // skip a '\n' that directly follows the '\r' which ended the previous line
                    if (c == '\n' && lastWasReturn)
                    {
                        lastWasReturn = false;
                        continue;
                    }
                    lastWasReturn = (c == '\r');

                    // if its an end of line char
                    if (c == 0 ||
                        c == '\n' ||
                        c == '\r')
                    {
                        // Either '\n' or '\r' ends the line; a '\n' right after a '\r' is
                        // skipped so "\r\n" ends only one line.
                        break;
                    }
                    str = str + c;
                    if (str.Length > 1024)
                        break;
                }
                // send out a newline
                NewLine();
            }
            // end of try
            catch
            {
                // do nothing
            }
            // The terminator character is never part of the returned string.
            return str;
        }
        // end of function

        /// <summary>
        /// Writes to serial port only if debug flag is set.  
        /// </summary>
        /// <param name="str"></param>
        public static void DebugLine(string str)
        {
            if (debug == true)
                WriteLine(str);
        }
        // end of function
        /// <summary>
        /// Writes to serial port only if debug flas is set.  
        /// Includes optional timestamp.  
        /// </summary>
        /// <param name="str"></param>
        /// <param name="timestamp"></param>
        public static void DebugLine(string str, bool timestamp)
        {
            if (debug == true)
                WriteLine(str, timestamp);
        }
        // end of function
        //*--*--**--*--**--*--**--*--**--*--**--*--**--*--*
        //   GET AN INTEGER FROM KEYBOARD
        //
        // This function gets an integer value from keyboard.
        //
        // returns:
        //    true         - success
        //    false        - otherwise
        //    val          - storage location
        //
        public static bool GetInteger(out int val)
        {
            // On failure val stays 0, so callers must check the return value rather than the
            // number.
            val = 0;
            try
            {
                // read a line from keyboard
                string str = ReadLine();
                // convert line to integer
                val = Convert.ToInt32(str);
                // success
                return true;
            }
            // end of try
            catch
            {
                // error
                return false;
            }
        }
        // end of function



        //*--*--**--*--**--*--**--*--**--*--**--*--**--*--*
        //   GET AN DATETIME FROM KEYBOARD
        //
        // This function gets an DateTime value from keyboard.
        //
        // returns:
        //    true         - success
        //    false        - otherwise
        //    dt           - storage location
        //
        public static bool GetDateTime(ref DateTime dt)
        {
            try
            {
                Write("Year : ");
                // Each prompt is answered with its own line; a non-numeric entry aborts the whole
                // date at that point.
                int year = Convert.ToInt32(ReadLine());
                Write("Month (1..12) : ");
                int month = Convert.ToInt32(ReadLine());
                Write("Day (1..31) : ");
                int day = Convert.ToInt32(ReadLine());
                Write("Hour (0..23) : ");
                int hour = Convert.ToInt32(ReadLine());
                Write("Minute (0..59) : ");
                int minute = Convert.ToInt32(ReadLine());
                Write("Second (0..59) : ");
                int second = Convert.ToInt32(ReadLine());

                // DateTime rejects out-of-range parts such as month 13 or 30 February; dt is left
                // unchanged in every failure case.
                dt = new DateTime(year, month, day, hour, minute, second);

                return true;
            }
            // end of try
            catch
            {
                // error
                return false;
            }
        }
        // end of function

        //*--*--**--*--**--*--**--*--**--*--**--*--**--*--*
        //   GET AN IP ADDRESS FROM KEYBOARD
        //
        // This function gets an IP address value from keyboard.
        //
        // returns:
        //    the address string - success
        //    empty string       - otherwise
        //
        public static string GetIpAddress()
        {
            try
            {
                // read a line from keyboard
                string ip_str = ReadLine();

                // split it on periods
                string[] array = ip_str.Split('.');
                // check the length
                if (array.Length != 4)
                    return "";
                foreach (string mbr in array)
                    byte.Parse(mbr);
                 // The original text is returned, not a normalised form, so leading zeros and
                 // spaces parse accepts are kept.
                 return ip_str;
            }
            // end of try
            catch
            {
                // error
                return "";
            }
        }
        // end of function

        // lock object for the write list
        private static object myLock = new object();

        // true when the last character read was a carriage return
        private static bool lastWasReturn;
    }
}
