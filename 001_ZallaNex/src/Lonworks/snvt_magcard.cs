/*
 * Stores 40 card digits, one 4-bit value per array slot, and packs them two per byte into the
 * network variable's buffer. SetDigit and GetDigit check the index against the upper bound, and
 * Serialize and Deserialize move digit pairs to and from bytes.
 */
using System;

namespace ZallaNex.Lonworks
{
    public class SNVT_magcard : NetworkVariable
    {
        private const int SNVT_LEN = 20;
        public const int MAGCARD_DIGIT = 40;
        private byte[] m_digit = new byte[MAGCARD_DIGIT];

        public SNVT_magcard(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, SnvtType.SNVT_MAGCARD, SNVT_LEN, obj, name);
            for (int i = 0; i < MAGCARD_DIGIT; i++)
                m_digit[i] = 0x00;
        }
        /// <summary>
        /// The getter hands out the live array. The setter silently ignores any array whose length
        /// is not 40.
        /// </summary>
        public byte[] DigitArray
        {
            get { return m_digit; }
            set
            {
                if (value.Length == m_digit.Length)
                    m_digit = value;
            }
        }
        public byte GetDigit(int index)
        {
            if (index < MAGCARD_DIGIT)
                return m_digit[index];
            else
                return 0;
        }
        public void SetDigit(int index, byte value)
        {
            // Values above 15 are ignored because each digit must fit in one nibble when packed.
            if (index < MAGCARD_DIGIT && value <= 15)
                m_digit[index] = value;
        }
        public override byte[] Serialize()
        {
            for (int i = 0; i < nv_len; i++)
            {
                // Digit 2i becomes the high nibble and digit 2i+1 the low one, so digits 3 and 9
                // pack to 0x39.
                ba_value[i] = (byte)(m_digit[2 * i] << 4 | m_digit[2 * i + 1]);
            }

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            if (!base.Deserialize(buf, len))
                return false;

            for (int i = 0; i < nv_len; i++)
            {
                m_digit[2 * i] = (byte)(buf[i] >> 4 & 0x0F);
                m_digit[2 * i + 1] = (byte) (buf[i] & 0x0F);
            }

            return true;
        }
        public override String PrintFormattedValue()
        {
            String ret = String.Format("{0} = ", nv_name);
            for (int i = 0; i < MAGCARD_DIGIT; i++)
            {
                // Each digit prints as two hex characters, so digit 7 shows as 07.
                ret += String.Format("{0:X2}", m_digit[i]);
            }
            return ret;
        }
    }
}
