using System;

namespace ZallaNex.Lonworks
{
    /// <summary>
    /// Two-byte LonMark switch: the level in half percent (0 to 200), then the state, where 0xFF
    /// marks an invalid (null) value.
    /// </summary>
    public class SNVT_switch : NetworkVariable
    {
        private const int SNVT_LEN = 2;

        public enum SwState
        {
            SW_OFF = 0,
            SW_ON = 1,
            SW_NUL = -1
        }

        private decimal m_value; // percent, in 0.5 steps
        private SwState m_state;

        public SNVT_switch(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, SnvtType.SNVT_SWITCH, SNVT_LEN, obj, name);
            m_value = 0;
            m_state = SwState.SW_OFF;
        }
        public decimal Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        public SwState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        /// <summary>
        /// Sets the state with its matching level: 100 % for on, 0 otherwise.
        /// </summary>
        public void SetState(SwState state)
        {
            m_state = state;
            m_value = (state == SwState.SW_ON) ? 100 : 0;
        }

        public override byte[] Serialize()
        {
            ba_value[0] = (byte)(m_value * 2);
            // SW_NUL (-1) is written as 0xFF.
            ba_value[1] = (byte)m_state;

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            if (!base.Deserialize(buf, len))
                return false;

            m_value = ba_value[0] / 2m;
            m_state = (ba_value[1] == 0xFF) ? SwState.SW_NUL : (SwState)ba_value[1];

            return true;
        }
        public override String PrintFormattedValue()
        {
            return String.Format("{0} = {1:0.0} {2}", nv_name, m_value, m_state.ToString());
        }
    }
}
