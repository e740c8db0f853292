using System;

namespace ZallaNex.Lonworks
{
    /// <summary>
    /// Three-byte LonMark object request: a big-endian object id, then the request code, where
    /// 0xFF is RQ_NUL.
    /// </summary>
    public class SNVT_obj_request : NetworkVariable
    {
        /// <summary>
        /// Two bytes of object id and one of request code.
        /// </summary>
        private const int SNVT_LEN = 3;

        /// <summary>
        /// LonMark object_request_t codes.
        /// </summary>
        public enum ObjRequest
        {
            /// <summary>
            /// RQ_NUL is -1, so 0xFF has to be mapped to it explicitly; a plain cast of 255 would
            /// not give it.
            /// </summary>
            RQ_NUL = -1,
            RQ_NORMAL = 0,
            RQ_DISABLED = 1,
            RQ_UPDATE_STATUS = 2,
            RQ_SELF_TEST = 3,
            RQ_UPDATE_ALARM = 4,
            RQ_REPORT_MASK = 5,
            RQ_OVERRIDE = 6,
            RQ_ENABLE = 7,
            RQ_RMV_OVERRIDE = 8,
            RQ_CLEAR_STATUS = 9,
            RQ_CLEAR_ALARM = 10,
            RQ_ALARM_NOTIFY_ENABLED = 11,
            RQ_ALARM_NOTIFY_DISABLED = 12,
            RQ_MANUAL_CTRL = 13,
            RQ_REMOTE_CTRL = 14,
            RQ_PROGRAM = 15,
            RQ_CLEAR_RESET = 16,
            RQ_RESET = 17
        }

        private UInt16 m_object_id;
        private ObjRequest m_request;

        public SNVT_obj_request(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, SnvtType.SNVT_OBJ_REQUEST, SNVT_LEN, obj, name);
            m_object_id = 0;
            m_request = ObjRequest.RQ_NORMAL;
        }
        public UInt16 ObjectId
        {
            get { return m_object_id; }
        }
        public ObjRequest ObjectRequest
        {
            get { return m_request; }
        }

        /// <summary>
        /// The returned array is ba_value itself, rewritten on every call.
        /// </summary>
        public override byte[] Serialize()
        {
            ba_value[0] = (byte)(m_object_id >> 8 & 0xFF);
            ba_value[1] = (byte)(m_object_id & 0xFF);
            // In an unchecked context RQ_NUL (-1) casts to 0xFF.
            ba_value[2] = (byte)m_request;

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            // The fields change only when the base accepts the buffer.
            if (!base.Deserialize(buf, len))
                return false;

            // Big-endian: bytes 0x01, 0x2C give object id 300.
            m_object_id = (ushort)(ba_value[0] * 256 + ba_value[1]);
            // Codes above 17 other than 0xFF become undefined enum values, printed as numbers.
            m_request = (ba_value[2] == 0xFF) ? ObjRequest.RQ_NUL : (ObjRequest)ba_value[2];

            return true;
        }
        public override String PrintFormattedValue()
        {
            return String.Format("{0} = {1} {2}", nv_name, m_object_id, m_request.ToString());
        }
    }
}
