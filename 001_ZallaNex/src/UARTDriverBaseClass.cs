/*
 * Abstract base for serial-port reader drivers. Start runs the derived MainTask on its own thread
 * and polls the shared isRunning flag; Stop raises stopThread and polls until isRunning drops, so
 * the thread body must set and clear isRunning itself. Two protected helpers turn raw card bytes,
 * either a Wiegand 26-bit frame or a 32-bit card serial number, into decimal digit slots on the
 * LON reader NV for a gate/reader pair. They then send that NV and pass it to
 * AccessControlTask.OnLonNVUpdate. The other virtual members are no-op, false or empty defaults
 * that the UARTDrivers dispatcher calls on every loaded driver.
 */
using System;
using System.Threading;
using System.Text;
using ZallaNex.Lonworks;

namespace ZallaNex
{
    abstract class UARTDriverBaseClass
    {
        public void Start()
        {
            // Only the first call on an instance creates a thread; a later Start starts nothing
            // new and just runs the wait loop below.
            if (mainThread == null)
            {
                mainThread = new Thread(MainTask);
                stopThread = false;
                mainThread.Start();
            }

            // Waits at most 50 × 100 ms (about 5 s) for MainTask to report it is running, then
            // returns either way, so callers must check IsRunning afterwards, as UARTDrivers.Load
            // does.
            for (int i = 50; !isRunning && i > 0; i--)
            {
                Thread.Sleep(100);
            }
        }

        public void Stop()
        {
            // Stop only signals the thread: it neither joins nor clears mainThread, and it returns
            // after about 5 s even if isRunning is still true.
            stopThread = true;
            for (int i = 50; isRunning && i > 0; i--)
            {
                Thread.Sleep(100);
            }
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        public string DriverName
        {
            get { return driverName; }
        }

        /// <summary>
        /// Reads data[0..3] as 26 bits packed from data[0] bit 7 down to data[3] bit 6: a leading
        /// parity bit, an 8-bit facility code, a 16-bit badge number and a trailing parity bit. If
        /// fewer than 4 bytes are given or either parity test fails, it returns false and leaves
        /// the NV and the ref outputs untouched. data must not be null.
        /// </summary>
        protected bool DecodeAndSendWiegand26Bits(byte[] data, int gate, int reader, ref uint badge_nr, ref byte facility_code)
        {
            int i;
            int j;
            int temp = 0;

            if (data.Length < 4)
            {
                return false;
            }

            //check odd parity
            for (i = 0; i < 7; i++)
            {
                // The first test counts the 12 bits after the leading parity bit: data[0] bits
                // 6..0 here, then data[1] bits 7..3 in the next loop.
                if ((data[0] & (byte)(1 << i)) > 0)
                {
                    temp++;
                }
            }

            for (i = 3; i < 8; i++)
            {
                if ((data[1] & (byte)(1 << i)) > 0)
                {
                    temp++;
                }
            }

            temp %= 2;

            // The frame passes only when data[0] bit 7 equals the parity of that count, so the 13
            // bits together hold an even number of ones. For example, 5 ones give temp 1, so bit 7
            // must be 1.
            if (temp != (data[0] >> 7))
            {
                return false;
            }

            //check even parity
            temp = 0;

            // The second test counts the last 12 data bits: data[1] bits 2..0, all of data[2], and
            // data[3] bit 7.
            for (i = 0; i < 3; i++)
            {
                if ((data[1] & (byte)(1 << i)) > 0)
                {
                    temp++;
                }
            }

            for (i = 0; i < 8; i++)
            {
                if ((data[2] & (byte)(1 << i)) > 0)
                {
                    temp++;
                }
            }

            if ((data[3] & (byte)(1 << 7)) > 0)
            {
                temp++;
            }

            temp %= 2;

            // The frame is rejected when data[3] bit 6 equals that parity, so those 13 bits must
            // hold an odd number of ones.
            if (temp == (data[3] >> 6 & 0x1))
            {
                return false;
            }

            byte wiegand_150;
            byte wiegand_64;
            byte wiegand_16;

            //decode Facility code
            if ((data[1] & 128) > 0)
            {
                // Each field byte is its source byte shifted left one place, with the top bit of
                // the next byte pulled into bit 0. The byte cast drops data[0] bit 7, the leading
                // parity bit.
                wiegand_150 = (byte)((data[0] << 1) | 1);
            }
            else
            {
                wiegand_150 = (byte)((data[0] << 1) & 254);
            }

            //decode badge nr
            if ((data[2] & 128) > 0)
            {
                wiegand_64 = (byte)((data[1] << 1) | 1);
            }
            else
            {
                wiegand_64 = (byte)((data[1] << 1) & 254);
            }

            if ((data[3] & 128) > 0)
            {
                wiegand_16 = (byte)((data[2] << 1) | 1);
            }
            else
            {
                wiegand_16 = (byte)((data[2] << 1) & 254);
            }

            // The badge is the 16-bit value built from the two middle field bytes, 0..65535.
            int wiegand = wiegand_64 * 256 + wiegand_16;
            // Slot 0 gets the constant 11 and slot 9 the constant 15. Slots 1..3 hold the facility
            // code's three decimal digits (at most 2,5,5) and slots 4..8 hold the badge's five
            // digits.
            LON.nviReader[gate, reader].DigitArray[0] = 11;
            temp = wiegand_150 % 100;
            //hundreds
            LON.nviReader[gate, reader].DigitArray[1] = (byte)(wiegand_150 / 100);
            //tens
            LON.nviReader[gate, reader].DigitArray[2] = (byte)(temp / 10);
            //ones
            LON.nviReader[gate, reader].DigitArray[3] = (byte)(temp % 10);
            // Peels off one digit per step. For badge 4567: 4567 / 10000 = 0, then 4567 / 1000 =
            // 4, 567 / 100 = 5, 67 / 10 = 6, leaving 7.
            LON.nviReader[gate, reader].DigitArray[4] = (byte)(wiegand / 10000);
            j = wiegand % 10000;
            LON.nviReader[gate, reader].DigitArray[5] = (byte)(j / 1000);
            j %= 1000;
            LON.nviReader[gate, reader].DigitArray[6] = (byte)(j / 100);
            j %= 100;
            LON.nviReader[gate, reader].DigitArray[7] = (byte)(j / 10);
            j %= 10;
            LON.nviReader[gate, reader].DigitArray[8] = (byte)j;
            LON.nviReader[gate, reader].DigitArray[9] = 15;

            // The NV is sent first; then the same object is handed to the access-control task as a
            // local update.
            LON.nviReader[gate, reader].Send(false);
            AccessControlTask.OnLonNVUpdate(LON.nviReader[gate, reader]);

            // The ref outputs are written only on this success path.
            badge_nr = (uint)wiegand;
            facility_code = wiegand_150;

            return true;
        }

        /// <summary>
        /// Reads data[0..3] as a big-endian 32-bit card number and writes it as ten decimal digits
        /// in slots 1..10, with 11 in slot 0 and 15 in slot 11. It then sends and forwards the NV
        /// the same way the Wiegand helper does.
        /// </summary>
        protected bool DecodeAndSendCSN32Bits(byte[] data, int gate, int reader, ref uint badge_nr)
        {
            uint cardNr = 0;

            if (data.Length < 4)
            {
                return false;
            }

            // Example: bytes 0x12,0x34,0x56,0x78 give 305419896, written as 0,3,0,5,4,1,9,8,9,6.
            // The largest value, 4294967295, starts with 4, so every slot stays a single digit.
            cardNr = (uint)data[0] << 24 | (uint)data[1] << 16 | (uint)data[2] << 8 | data[3];
            LON.nviReader[gate, reader].DigitArray[0] = 11;
            LON.nviReader[gate, reader].DigitArray[1] = (byte)(cardNr / 1000000000);
            uint j = cardNr % 1000000000;
            LON.nviReader[gate, reader].DigitArray[2] = (byte)(j / 100000000);
            j %= 100000000;
            LON.nviReader[gate, reader].DigitArray[3] = (byte)(j / 10000000);
            j %= 10000000;
            LON.nviReader[gate, reader].DigitArray[4] = (byte)(j / 1000000);
            j %= 1000000;
            LON.nviReader[gate, reader].DigitArray[5] = (byte)(j / 100000);
            j %= 100000;
            LON.nviReader[gate, reader].DigitArray[6] = (byte)(j / 10000);
            j %= 10000;
            LON.nviReader[gate, reader].DigitArray[7] = (byte)(j / 1000);
            j %= 1000;
            LON.nviReader[gate, reader].DigitArray[8] = (byte)(j / 100);
            j %= 100;
            LON.nviReader[gate, reader].DigitArray[9] = (byte)(j / 10);
            j %= 10;
            LON.nviReader[gate, reader].DigitArray[10] = (byte)j;
            LON.nviReader[gate, reader].DigitArray[11] = 15;

            LON.nviReader[gate, reader].Send(false);
            AccessControlTask.OnLonNVUpdate(LON.nviReader[gate, reader]);

            badge_nr = cardNr;
            return true;
        }

        /// <summary>
        /// Method called by ACTask to notify driver of a Lon event
        /// </summary>
        public virtual void NotifyAccess(int gate, int reader, bool allowed, uint unlock_time)
        {
        }

        /// <summary>
        /// Method called by ACTask to notify driver of a Lon event
        /// </summary>
        public virtual void NotifyDoorMode(int gate, bool locked, bool free_access)
        {
        }

        /// <summary>
        /// Method called by ACTask to notify driver of a Lon event
        /// </summary>
        public virtual void NotifyRemoteCmd(int gate, uint unlock_time)
        {
        }

        /// <summary>
        /// Method called by ACTask to notify driver of a Lon event
        /// </summary>
        public virtual void NotifyAlarm(int gate, bool alm_state, bool pre_alm)
        {
        }

        /// <summary>
        /// Method to print all devices status info on Ascii console
        /// </summary>
        public virtual bool PrintInfo(int idx)
        {
            // By default nothing is printed and false is returned, so UARTDrivers.Print moves to
            // the next device without waiting for a key.
            return false;
        }

        public virtual string Info()
        {
            // The default summary is empty; it is embedded in the load success log line.
            return "";
        }

        public virtual bool GetCommAlmState(int gate)
        {
            // By default no communication alarm is reported for any gate.
            return false;
        }

        public virtual bool GetSabotageAlmState(int gate)
        {
            return false;
        }

        protected System.IO.Ports.SerialPort comPort = null;
        protected Thread mainThread = null;

        protected String driverName = "";

        /// <summary>
        /// Set by Stop and reset by Start before the thread begins; MainTask is expected to watch
        /// it and exit.
        /// </summary>
        protected bool stopThread = false;
        /// <summary>
        /// Start and Stop poll this flag, so MainTask must set it once it is up and clear it when
        /// it ends.
        /// </summary>
        protected bool isRunning = false;

        /// <summary>
        /// Body of the worker thread that Start creates.
        /// </summary>
        protected abstract void MainTask();
    }
}
