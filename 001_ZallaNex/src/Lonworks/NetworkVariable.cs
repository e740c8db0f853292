using System;

namespace ZallaNex.Lonworks
{
    /// <summary>
    /// Base for a network variable of the LonWorks processor. Subclasses fix the type and length,
    /// write their fields into ba_value in Serialize, and decode ba_value after the base copy in
    /// Deserialize.
    /// </summary>
    public abstract class NetworkVariable
    {
        public enum Direction { Input, Output }

        /// <summary>
        /// LonMark standard type numbers; LON casts the type index the processor reports to this
        /// enum, so the values must stay the LonMark ones.
        /// </summary>
        public enum SnvtType
        {
            SNVT_STR_ASC = 36,
            SNVT_TIME_STAMP = 84,
            SNVT_MAGCARD = 88,
            SNVT_OBJ_REQUEST = 92,
            SNVT_OBJ_STATUS = 93,
            SNVT_SWITCH = 95,
            SNVT_ADDRESS = 114,
            SNVT_SCENE = 115
        }

        protected int nv_index; //index of NV in LonWorks device
        protected int nv_offset; //instance of the lonmark object
        protected int lonmark_object; //lonmark object id
        protected Direction nv_direction;
        protected SnvtType nv_type;
        protected int nv_len;
        protected byte[] ba_value; //serial value
        protected string nv_name;

        private byte[] last_sent; //bytes of the last send, compared by Send(false)

        /// <summary>
        /// Every subclass constructor must call this, because it sizes ba_value to len. obj is a
        /// boxed LON.LonMarkObj.
        /// </summary>
        protected void Initialize(int index, int offset, Direction dir, SnvtType type, int len, Object obj, string name)
        {
            nv_index = index;
            nv_offset = offset;
            nv_direction = dir;
            nv_type = type;
            nv_len = len;
            lonmark_object = (int)obj;
            nv_name = name;
            ba_value = new byte[len];
            last_sent = null;
        }

        public int NVIndex
        {
            get { return nv_index; }
        }
        public int NVOffset
        {
            get { return nv_offset; }
        }
        public int LonMarkObj
        {
            get { return lonmark_object; }
        }
        /// <summary>
        /// A new length resizes ba_value; the bytes that still fit are kept.
        /// </summary>
        public int NVLength
        {
            get { return nv_len; }
            set
            {
                byte[] buf = new byte[value];
                Array.Copy(ba_value, buf, Math.Min(value, ba_value.Length));
                ba_value = buf;
                nv_len = value;
            }
        }
        public SnvtType NVType
        {
            get { return nv_type; }
            set { nv_type = value; }
        }

        public abstract byte[] Serialize();

        /// <summary>
        /// The buffer is accepted only when len equals the NV length. On a mismatch nothing is
        /// copied and false is returned.
        /// </summary>
        public virtual bool Deserialize(byte[] buf, int len)
        {
            if (len != nv_len)
            {
                OEConsole.WriteLine(string.Format("{0} - Deserialize error (wrong length)", nv_name));
                return false;
            }
            Array.Copy(buf, ba_value, nv_len);
            return true;
        }

        public virtual string PrintFormattedValue()
        {
            return string.Format("{0} = {1}", nv_name, PrintHexRawBytes());
        }

        public string PrintHexRawBytes()
        {
            return Utility.ByteArrayToHexString(ba_value, " ");
        }

        public void Send()
        {
            Send(true);
        }

        /// <summary>
        /// Serializes the value and hands it to the processor with propagation. Unless forced, a
        /// value whose bytes equal those of the last send is not sent again.
        /// </summary>
        public void Send(bool force)
        {
            byte[] data = Serialize();
            if (!force && (last_sent != null) && (last_sent.Length == nv_len))
            {
                int i = 0;
                while ((i < nv_len) && (data[i] == last_sent[i]))
                    i++;
                if (i == nv_len)
                    return;
            }
            LON.SendNV(this, true);
            last_sent = new byte[nv_len];
            Array.Copy(data, last_sent, nv_len);
        }
    }
}
