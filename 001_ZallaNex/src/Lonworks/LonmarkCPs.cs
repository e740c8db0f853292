/*
 * Models LonMark configuration properties that are read from a device as raw bytes. Each subclass
 * constructor passes a fixed byte length to Initialize, which allocates the value buffer. The base
 * Deserialize checks the reported length and copies the bytes. Each override then decodes those
 * bytes into typed fields and returns false without decoding if the base call fails.
 * PrintFormattedValue turns the decoded fields into text, and LinkedNV only holds a reference to a
 * network variable that callers set and read.
 */
using System;

namespace ZallaNex.Lonworks
{
	#region CP LonMark 
	public abstract class LonmarkCP
	{
		protected int index;//index of CP in LonWorks device 
		protected int offset;//offset of CP, from beginning of LONMARK Special NV
		protected int lonmark_object; //lonmark object id 
		/// <summary>
		/// Byte length fixed by each subclass through Initialize; ba_value is sized to it and
		/// Deserialize requires the reported length to equal it.
		/// </summary>
		protected int len;
		protected byte[] ba_value; //serial value read from device 
		/// <summary>
		/// False until a Deserialize call succeeds; a failed call leaves this flag and ba_value as
		/// they were.
		/// </summary>
		protected bool value_initialized;

		protected string name;

		// each Lonmark interprets and uses CP - so link them 
		protected NetworkVariable linked_nv;

		/// <summary>
		/// Called from every subclass constructor with that subclass's CP_LEN, so the buffer starts
		/// as len zero bytes; the (int) cast unboxes obj and throws if obj is null or not boxed as
		/// an int-compatible value.
		/// </summary>
		protected void Initialize(int cp_index, int cp_offset, int cp_len, Object obj, string cp_name)
		{
			name = cp_name;
			index = cp_index;
			offset = cp_offset;
			lonmark_object = (int)obj;
			len = cp_len;
			value_initialized = false;
			ba_value = new byte[len];
		}

		public string Name
		{
			get { return name; }
		}
		public int CPIndex
		{
			get { return index; }
		}
		public int CPOffset
		{
			get { return offset; }
		}
		public int LonMarkObj
		{
			get { return lonmark_object; }
		}
		public int CPLength
		{
			get { return len; }
		}
		public bool ValueInitialized
		{
			get { return value_initialized; }
		}


		public NetworkVariable LinkedNV
		{
			set { linked_nv = value; }
			get { return linked_nv; }
		}

		/// <summary>
		/// Only the caller-reported cp_len is checked, e.g. a one-byte CP given cp_len 2 is
		/// rejected; buf must still hold at least len bytes, and only its first len bytes are
		/// copied.
		/// </summary>
		public virtual bool Deserialize(byte[] buf, int cp_len)
		{
			//check length of config data given against CP length - required 
			if (len != cp_len)
			{
				OEConsole.WriteLine(string.Format("{0} - Deserialize error (wrong length)", name));
				return false;
			}
			for (int i = 0; i < len; i++)
			{
				ba_value[i] = buf[i];
			}
			value_initialized = true;
			return true;
		}
		/// <summary>
		/// The base gives an empty string; each subclass here overrides it with name = value text.
		/// </summary>
		public virtual string PrintFormattedValue()
		{
			return "";
		}
	}
	#endregion
	#region SCPTobjMajVer
	public class SCPTobjMajVer : LonmarkCP
	{
		const int CP_LEN = 1; // length (in bytes) of SCPTobjMajVer CP

		byte m_value; // interpreted value from ba_value
		public byte Value { get { return m_value; } }

		public SCPTobjMajVer(int index, int offset, Object obj, string name)
		{
			Initialize(index, offset, CP_LEN, obj, name);
			m_value = 0;
		}

		/// <summary>
		/// On failure m_value keeps its previous value, which is 0 right after construction.
		/// </summary>
		public override bool Deserialize(byte[] buf, int len)
		{
			// perform default deserialization function in base class
			if (!base.Deserialize(buf, len))
			{
				return false;
			}
			//interpret 
			m_value = ba_value[0];
			return true;
		}

		public override string PrintFormattedValue()
		{
			return string.Format("{0} = {1}", name, m_value);
		}
	}
	#endregion
	#region SCPTobjMinVer
	public class SCPTobjMinVer : LonmarkCP
	{
		const int CP_LEN = 1; // length (in bytes) of SCPTobjMinVer CP

		byte m_value; // interpreted value from ba_value
		public byte Value { get { return m_value; } }

		public SCPTobjMinVer(int index, int offset, Object obj, string name)
		{
			Initialize(index, offset, CP_LEN, obj, name);
			m_value = 0;
		}

		public override bool Deserialize(byte[] buf, int len)
		{
			// perform default deserialization function in base class
			if (!base.Deserialize(buf, len))
			{
				return false;
			}
			//interpret 
			m_value = ba_value[0];
			return true;
		}

		public override string PrintFormattedValue()
		{
			return string.Format("{0} = {1}", name, m_value);
		}
	}
	#endregion
	#region SCPTnvType
	public class SCPTnvType : LonmarkCP
	{
		/// <summary>
		/// Layout: 8-byte program ID, scope, 2-byte type index, category, type length, then three
		/// 2-byte scaling factors, so 8+1+2+1+1+6 = 19 bytes.
		/// </summary>
		const int CP_LEN = 19; // length (in bytes) of CP

		byte[] m_pid = null;
		byte m_type_scope = 0;
		byte m_type_category = 0;
		ushort m_type_index = 0;
		byte m_type_len = 0;
		int m_scaling_factor_a = 0;
		int m_scaling_factor_b = 0;
		int m_scaling_factor_c = 0;

		public byte[] ProgramID { get { return m_pid; } }
		public byte TypeScope { get { return m_type_scope; } }
		public byte TypeCategory { get { return m_type_category; } }
		public ushort TypeIndex { get { return m_type_index; } }
		public byte TypeLen { get { return m_type_len; } }
		public int ScalingFactorA { get { return m_scaling_factor_a; } }
		public int ScalingFactorB { get { return m_scaling_factor_b; } }
		public int ScalingFactorC { get { return m_scaling_factor_c; } }

		public SCPTnvType(int index, int offset, Object obj, string name)
		{
			Initialize(index, offset, CP_LEN, obj, name);
			m_pid = new byte[8];
		}

		public override bool Deserialize(byte[] buf, int len)
		{
			// perform default deserialization function in base class
			if (!base.Deserialize(buf, len))
			{
				return false;
			}
			//interpret 
			for (int i = 0; i < 8; i++)
			{
				m_pid[i] = ba_value[i];
			}
			m_type_scope = ba_value[8];
			// Big-endian: bytes 0x01,0x02 give 1*256+2 = 258.
			m_type_index = (ushort)((ba_value[9] * 256) + ba_value[10]);
			m_type_category = ba_value[11];
			m_type_len = ba_value[12];
			// Each scaling factor is a big-endian 16-bit two's-complement value: 0xFF,0xFE gives
			// 65534, which is above 32767, so 65534 - 65536 = -2, while 0x00,0x05 stays 5.
			ushort val = (ushort)((ba_value[13] * 256) + ba_value[14]);
			if (val <= 32767) //positive
			{
				m_scaling_factor_a = (int)val;
			}
			else
			{
				m_scaling_factor_a = (int)val - 65536; //negative 
			}
			val = (ushort)((ba_value[15] * 256) + ba_value[16]);
			if (val <= 32767) //positive
			{
				m_scaling_factor_b = (int)val;
			}
			else
			{
				m_scaling_factor_b = (int)val - 65536; //negative 
			}
			val = (ushort)((ba_value[17] * 256) + ba_value[18]);
			if (val <= 32767) //positive
			{
				m_scaling_factor_c = (int)val;
			}
			else
			{
				m_scaling_factor_c = (int)val - 65536; //negative 
			}
			return true;
		}

		public override string PrintFormattedValue()
		{
			// The program ID prints as eight two-digit uppercase hex bytes joined by colons, with
			// no colon after the last, e.g. 0A:1B:...
			string pid_val = "";
			for (int i = 0; i < m_pid.Length; i++)
			{
				pid_val += string.Format("{0:X2}{1}", m_pid[i], (i < m_pid.Length - 1) ? ":" : "");
			}

			string result = string.Format("{0} =\n\r", name);
			result += string.Format("  ProgramID       : {0}\n\r", pid_val);
			result += string.Format("  TypeScope       : {0}\n\r", m_type_scope);
			result += string.Format("  TypeCategory    : {0}\n\r", m_type_category);
			result += string.Format("  TypeIndex       : {0}\n\r", m_type_index);
			result += string.Format("  TypeLen         : {0}\n\r", m_type_len);
			result += string.Format("  ScalingFactorA  : {0}\n\r", m_scaling_factor_a);
			result += string.Format("  ScalingFactorB  : {0}\n\r", m_scaling_factor_b);
			result += string.Format("  ScalingFactorC  : {0}", m_scaling_factor_c);

			return result;
		}

	}
	#endregion
	#region SCPTmaxNVLength
	public class SCPTmaxNVLength : LonmarkCP
	{
		const int CP_LEN = 1;

		byte m_value;
		public byte Value { get { return m_value; } }

		/// <summary>
		/// This constructor does not assign m_value, so it reads as the field default 0 until
		/// Deserialize succeeds.
		/// </summary>
		public SCPTmaxNVLength(int index, int offset, Object obj, string name)
		{
			Initialize(index, offset, CP_LEN, obj, name);
		}

		public override bool Deserialize(byte[] buf, int len)
		{
			// perform default deserialization function in base class
			if (!base.Deserialize(buf, len))
			{
				return false;
			}
			//interpret 
			m_value = ba_value[0];
			return true;
		}

		public override string PrintFormattedValue()
		{
			return string.Format("{0} = {1}", name, m_value);
		}
	}
	#endregion
}
