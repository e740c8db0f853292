/*
 * Reports host status, version and a set of record counts as a network variable with a 31-byte
 * buffer, of which Serialize fills bytes 0 to 17. The constructor seeds the version from the
 * running assembly, and callers set status and counts before calling Serialize. Deserialize
 * decodes the same layout back into the fields.
 */
using System;

namespace ZallaNex.Lonworks
{
    public class UNVT_host_info : NetworkVariable
    {
        private const int SNVT_LEN = 31;
        /// <summary>
        /// The underlying values run from 0 to 3 in declaration order and are sent as a single
        /// byte.
        /// </summary>
        public enum HostStatus { Undefined=0, Running_OK, Init_Error, Config_Error }

        private byte m_minor_ver;
        private byte m_major_ver;
        private byte m_build_ver;
        private HostStatus m_status;
        private Int32 m_badge_cnt;
        private Int32 m_timeteble_cnt;
        private Int32 m_exception_cnt;
        private Int32 m_festivity_cnt;
        private Int32 m_event_cnt;

        public HostStatus Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
        public byte MajorVersion
        {
            get { return m_major_ver; }
            set { m_major_ver = value; }
        }
        public byte MinorVersion
        {
            get { return m_minor_ver; }
            set { m_minor_ver = value; }
        }
        public byte BuildVersion
        {
            get { return m_build_ver; }
            set { m_build_ver = value; }
        }
        public Int32 BadgeCount
        {
            get { return m_badge_cnt; }
            set { m_badge_cnt = value; }
        }
        public Int32 ExceptionCount
        {
            get { return m_exception_cnt; }
            set { m_exception_cnt = value; }
        }
        public Int32 TimetableCount
        {
            get { return m_timeteble_cnt; }
            set { m_timeteble_cnt = value; }
        }
        public Int32 FestivityCount
        {
            get { return m_festivity_cnt; }
            set { m_festivity_cnt = value; }
        }
        public Int32 EventCount
        {
            get { return m_event_cnt; }
            set { m_event_cnt = value; }
        }

        public UNVT_host_info(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, 0, SNVT_LEN, obj, name);
            m_status = HostStatus.Undefined;
            // Each version part is cut to a byte, so 300 becomes 44, and an undefined build number
            // (-1) becomes 255.
            m_major_ver = (byte)System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
            m_minor_ver = (byte)System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;
            m_build_ver = (byte)System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build;
            m_badge_cnt = 0;
            m_timeteble_cnt = 0;
            m_exception_cnt = 0;
            m_festivity_cnt = 0;
            m_event_cnt = 0;
        }
        public override byte[] Serialize()
        {
            // Status takes byte 0, and the three version parts take bytes 1 to 3.
            ba_value[0] = (byte)m_status;
            ba_value[1] = m_major_ver;
            ba_value[2] = m_minor_ver;
            ba_value[3] = m_build_ver;

            // Badge and event counts use four bytes each, high byte first; for example, 0x01020304
            // gives 0x01 0x02 0x03 0x04.
            ba_value[4] = (byte)((m_badge_cnt >> 24) & 0xFF);
            ba_value[5] = (byte)((m_badge_cnt >> 16) & 0xFF);
            ba_value[6] = (byte)((m_badge_cnt >> 8) & 0xFF);
            ba_value[7] = (byte)(m_badge_cnt  & 0xFF);
            // Timetable, exception and festivity counts keep only their low 16 bits. For example,
            // 70000 (0x11170) is sent as 0x11 0x70 and reads back as 4464.
            ba_value[8] = (byte)((m_timeteble_cnt >> 8) & 0xFF);
            ba_value[9] = (byte)(m_timeteble_cnt & 0xFF);
            ba_value[10] = (byte)((m_exception_cnt >> 8) & 0xFF);
            ba_value[11] = (byte)(m_exception_cnt & 0xFF );
            ba_value[12] = (byte)((m_festivity_cnt >> 8) & 0xFF);
            ba_value[13] = (byte)(m_festivity_cnt & 0xFF);
            ba_value[14] = (byte)((m_event_cnt >> 24) & 0xFF);
            ba_value[15] = (byte)((m_event_cnt >> 16) & 0xFF);
            ba_value[16] = (byte)((m_event_cnt >> 8) & 0xFF);
            ba_value[17] = (byte)(m_event_cnt & 0xFF);

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            if (!base.Deserialize(buf, len))
                return false;

            // A byte outside 0 to 3 still casts to HostStatus, giving an unnamed value that prints
            // as its number.
            m_status = (HostStatus)buf[0];
            m_major_ver = buf[1];
            m_minor_ver = buf[2];
            m_build_ver = buf[3];
            // Bytes are shifted into an Int32, so a leading byte of 0x80 or more yields a negative
            // count; four 0xFF bytes decode to -1.
            m_badge_cnt = (buf[4] << 24) + (buf[5] << 16) + (buf[6] << 8) + (buf[7]);
            // Two-byte counts rebuild as 0 to 65535 and never go negative.
            m_timeteble_cnt = (buf[8] << 8) + (buf[9]);
            m_exception_cnt = (buf[10] << 8) + (buf[11]);
            m_festivity_cnt = (buf[12] << 8) + (buf[13]);
            m_event_cnt = (buf[14] << 24) + (buf[15] << 16) + (buf[16] << 8) + (buf[17]);
            return true;
        }
        public override String PrintFormattedValue()
        {
            // Builds a multi-line report with each line ended by "\n\r". The counts are listed in
            // a different order from the wire layout.
            String result = String.Format("{0} =\n\r", nv_name);
            result += String.Format("  Status        : {0}\n\r",m_status);
            result += String.Format("  Version       : {0}.{1}.{2}\n\r",m_major_ver,m_minor_ver,m_build_ver);
            result += String.Format("  Badge Cnt     : {0}\n\r",m_badge_cnt);
            result += String.Format("  Exception Cnt : {0}\n\r", m_exception_cnt);
            result += String.Format("  Timetable Cnt : {0}\n\r", m_timeteble_cnt);
            result += String.Format("  Festivity Cnt : {0}\n\r",m_festivity_cnt);
            result += String.Format("  Event Cnt     : {0}",m_event_cnt);
            return result;
        }
    }
}
