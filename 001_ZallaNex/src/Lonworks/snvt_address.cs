/*
 * Carries one unsigned 16-bit value as a two-byte network variable. It is written high byte first
 * into the inherited ba_value buffer and read back the same way once the base Deserialize accepts
 * the input.
 */
using System;

namespace ZallaNex.Lonworks
{
    public class SNVT_address : NetworkVariable
    {
        private const int SNVT_LEN = 2;

        private UInt16 m_value;

        public SNVT_address(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, SnvtType.SNVT_ADDRESS, SNVT_LEN, obj, name);
            m_value = 0;
        }

        public UInt16 Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public override byte[] Serialize()
        {
            ba_value[0] = (byte)(m_value >> 8 & 0xFF);
            ba_value[1] = (byte)(m_value & 0xFF);

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            if (!base.Deserialize(buf, len))
                return false;
            // Example: bytes 0x01, 0x2C decode to 1*256 + 44 = 300. On a failed base check the old
            // value stays.
            m_value = (ushort)(buf[0] * 256 + buf[1]);

            return true;
        }

        public override String PrintFormattedValue()
        {
            return String.Format("{0} = {1}",
                this.nv_name,
                m_value);
        }
    }
}
