/*
 * Carries a single unsigned byte as a one-byte network variable. Serialize puts it at buffer
 * position 0, and Deserialize takes it from buf[0] once the base check passes.
 */
using System;

namespace ZallaNex.Lonworks
{
    public class UNVT_id_mode : NetworkVariable
    {
        private const int SNVT_LEN = 1;

        private byte m_value;

        public UNVT_id_mode(int index, int offset, Object obj, Direction dir, String name)
        {
            // The type argument is 0 rather than a SnvtType member.
            Initialize(index, offset, dir, 0, SNVT_LEN, obj, name);
            m_value = 0;
        }
        public byte Value
        {
            get { return m_value; }
            set {  m_value = value; }
        }

        public override byte[] Serialize()
        {
            ba_value[0] = m_value;

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            if (!base.Deserialize(buf, len))
                return false;

            // A failed base check leaves the previous value in place.
            m_value = buf[0];

            return true;
        }

        public override String PrintFormattedValue()
        {
            return String.Format("{0} = {1}", nv_name, (int)m_value);
        }
    }
}
