/*
 * Holds a text value as a fixed-length byte field with one byte per character. Outgoing text is
 * padded with zero bytes, and incoming text is rebuilt character by character.
 */
using System;

namespace ZallaNex.Lonworks
{
    public class SNVT_str_asc : NetworkVariable
    {
        private const int SNVT_LEN = 31;

        private String m_value;

        public SNVT_str_asc(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, SnvtType.SNVT_STR_ASC, SNVT_LEN, obj, name);

            m_value = "";
        }
        public  String  Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public override byte[] Serialize()
        {
            for (int i = 0; i < nv_len; i++)
            {
                if (i < m_value.Length)
                {
                    // Only the low 8 bits of each character are kept, and characters past nv_len
                    // are dropped. With nv_len 4, "AB" becomes 0x41 0x42 0x00 0x00.
                    ba_value[i] = (byte)m_value[i];
                }
                else
                {
                    ba_value[i] = 0x00; 
                }
            }

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            if (!base.Deserialize(buf, len))
                return false;

            // Every one of the nv_len bytes is appended, so zero padding comes back as '\0'
            // characters rather than as a shorter string.
            m_value = "";

            for (int i = 0; i < nv_len; i++)
                m_value += (char)(buf[i]);

            return true;
        }
        public override String PrintFormattedValue()
        {
            return String.Format("{0} = {1}",
                this.nv_name,
                (m_value == "" ? "<empty>" : m_value));
        }
    }
}
