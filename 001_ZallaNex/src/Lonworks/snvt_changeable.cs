using System;

namespace ZallaNex.Lonworks
{
    /// <summary>
    /// Raw-byte value whose type and length are set at run time by its linked SCPTnvType CP. It
    /// prints as hex through the base class.
    /// </summary>
    public class SNVT_Changeable : NetworkVariable
    {
        public SNVT_Changeable(int index, int offset, Object obj, Direction dir, SnvtType type, int len, String name)
        {
            Initialize(index, offset, dir, type, len, obj, name);
        }

        public override byte[] Serialize()
        {
            return ba_value;
        }
        /// <summary>
        /// A buffer longer than the NV is accepted and its first NVLength bytes are taken, so the
        /// 4-byte DI user values fit whatever length the CP sets. A shorter one is rejected.
        /// </summary>
        public override Boolean Deserialize(byte[] buf, int len)
        {
            return base.Deserialize(buf, (len > nv_len) ? nv_len : len);
        }
    }
}
