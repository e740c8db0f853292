/*
 * Holds an IPv4 address, subnet mask and default gateway as a 12-byte network variable. The
 * address takes bytes 0 to 3, the mask bytes 4 to 7 and the gateway bytes 8 to 11. The constructor
 * seeds all three from SysConfig, and Serialize and Deserialize copy the same layout in opposite
 * directions.
 */
using System;

namespace ZallaNex.Lonworks
{
    public class UNVT_ip_address : NetworkVariable
    {
        private const int SNVT_LEN = 12;

        private byte[] m_ip_addr = new byte[4];
        private byte[] m_subnet_mask = new byte[4];
        private byte[] m_def_gateway = new byte[4];

        /// <summary>
        /// Getters return the live arrays, and setters store the caller's array as given. Serialize
        /// reads indexes 0 to 3, so each array needs at least four entries.
        /// </summary>
        public byte[] IpAddress
        {
            get { return m_ip_addr; }
            set { m_ip_addr = value; }
        }

        public byte[] SubnetMask
        {
            get { return m_subnet_mask; }
            set { m_subnet_mask = value; }
        }

        public byte[] DefGateway
        {
            get { return m_def_gateway; }
            set { m_def_gateway = value; }
        }

        public UNVT_ip_address(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, 0, SNVT_LEN, obj, name);

            // These replace the four-byte arrays made by the field initializers with whatever
            // IPaddrToByteArray returns.
            m_ip_addr = SysConfig.IPaddrToByteArray(SysConfig.IpAddress);
            m_subnet_mask = SysConfig.IPaddrToByteArray(SysConfig.SubnetMask);
            m_def_gateway = SysConfig.IPaddrToByteArray(SysConfig.DefGateway);

        }

        public override byte[] Serialize()
        {
            // One pass fills all three blocks: index i lands at i, i+4 and i+8.
            for (int i = 0; i < 4; i++)
            {
                ba_value[i] = m_ip_addr[i];
                ba_value[i + 4] = m_subnet_mask[i];
                ba_value[i + 8] = m_def_gateway[i];
            }

            return ba_value;
        }
        public override Boolean Deserialize(byte[] buf, int len)
        {
            if (!base.Deserialize(buf, len))
                return false;

            for (int i = 0; i < 4; i++)
            {
                // Bytes are written into the existing arrays in place, so any array a caller got
                // from a getter sees the new values.
                m_ip_addr[i] = buf[i];
                m_subnet_mask[i] = buf[i+4];
                m_def_gateway[i] = buf[i+8];
            }

            return true;
        }

        public override String PrintFormattedValue()
        {
            String result = String.Format("{0} =\n\r", nv_name);
            result += String.Format("  IP Address   : {0}.{1}.{2}.{3}\n\r",
                m_ip_addr[0],
                m_ip_addr[1],
                m_ip_addr[2],
                m_ip_addr[3]);
            result += String.Format("  Subnet Mask  : {0}.{1}.{2}.{3}\n\r",
                m_subnet_mask[0],
                m_subnet_mask[1],
                m_subnet_mask[2],
                m_subnet_mask[3]);
            result += String.Format("  Def. Gateway : {0}.{1}.{2}.{3}",
                m_def_gateway[0],
                m_def_gateway[1],
                m_def_gateway[2],
                m_def_gateway[3]);
            return result;
        }
    }
}
