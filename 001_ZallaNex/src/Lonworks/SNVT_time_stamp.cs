/*
 * Holds a calendar date and time of day as a 7-byte network variable: a 16-bit year sent high byte
 * first, then one byte each for month, day, hour, minute and second. Serialize fills the inherited
 * ba_value buffer from the fields. Deserialize refills the fields only after the base class
 * accepts the input. The other helpers move the same fields to and from DateTime or text.
 */
using System;

namespace ZallaNex.Lonworks
{
    public class SNVT_time_stamp : NetworkVariable
    {
        /// <summary>
        /// Wire size handed to Initialize: two bytes for the year plus five single-byte fields.
        /// </summary>
        private const int SNVT_LEN = 7;

        private UInt16 m_year;
        private byte m_month;
        private byte m_day;
        private byte m_hour;
        private byte m_minute;
        private byte m_second;

        public UInt16 Year
        {
            get { return m_year; }
            set { m_year = value; }
        }
        public byte Month
        {
            get { return m_month; }
            set { m_month = value; }
        }
        public byte Day
        {
            get { return m_day; }
            set { m_day = value; }
        }
        public byte Hour
        {
            get { return m_hour; }
            set { m_hour = value; }
        }
        public byte Minute
        {
            get { return m_minute; }
            set { m_minute = value; }
        }
        public byte Second
        {
            get { return m_second; }
            set { m_second = value; }
        }
        public SNVT_time_stamp(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, SnvtType.SNVT_TIME_STAMP, SNVT_LEN, obj, name);
            m_year = 0;
            m_month = 0;
            m_day = 0;
            m_hour = 0;
            m_minute = 0;
            m_second = 0;
        }
        public override byte[] Serialize()
        {
            // The year goes high byte first; for example, 0x1234 is written as 0x12 then 0x34.
            ba_value[0] = (byte)(m_year >> 8 & 0xFF);
            ba_value[1] = (byte)(m_year & 0xFF);
            ba_value[2] = m_month;
            ba_value[3] = m_day;
            ba_value[4] = m_hour;
            ba_value[5] = m_minute;
            ba_value[6] = m_second;

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            if (!base.Deserialize(buf, len))
                return false;
            // Rebuilds the year high byte first, so 0x12, 0x34 gives 0x12*256 + 0x34 = 0x1234. If
            // the base check fails, every field keeps its old value.
            m_year = (ushort)(buf[0] * 256 + buf[1]);
            m_month = buf[2];
            m_day = buf[3];
            m_hour = buf[4];
            m_minute = buf[5];
            m_second = buf[6];

            return true;
        }
        public DateTime ConvertToDateTime()
        {
            try
            {
                // DateTime rejects some field combinations, such as the all-zero state left by the
                // constructor (month 0). These are caught, and the current local time is returned
                // instead.
                return new DateTime(m_year, m_month, m_day, m_hour, m_minute, m_second);
            }
            catch
            {
                return DateTime.Now;
            }
        }
        public void UpdateNow()
        {
            m_year = (ushort)DateTime.Now.Year;
            m_month = (byte)DateTime.Now.Month;
            m_day = (byte)DateTime.Now.Day;
            m_hour = (byte)DateTime.Now.Hour;
            m_minute = (byte)DateTime.Now.Minute;
            m_second = (byte)DateTime.Now.Second;
        }
        public override String PrintFormattedValue()
        {
            // Numbers are not zero-padded, so 5 minutes and 3 seconds past 9 prints as 9:5:3.
            return String.Format("{0} = {1}-{2}-{3}  {4}:{5}:{6}",
                this.nv_name,
                m_year,
                m_month,
                m_day,
                m_hour,
                m_minute,
                m_second
                );
        }
    }
}
