/*
 * Static helpers for the plugin forms that map device byte values to DevExpress combo box
 * selections and back, pack eight flags into a byte, convert big-endian two-byte fields to
 * rotation or temperature decimals and back, and convert bytes to and from hex strings. The
 * "Function" combo helpers treat the last list item as the "none" entry, which pairs with the
 * device value 0xFF.
 */
using System;
using System.Drawing;
using Echelon.LNS.Interop;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace GarlaTia.DevicePlugIn
{
	public class Utility
	{
		public static object GetRepositoryItemComboBoxValue(RepositoryItemComboBox ri, int pos)
		{
			if ((pos >= 0) && (pos < ri.Items.Count))
			{
				return ri.Items[pos];
			}
			else
			{
				// A position of -1 returns the last item, the "none" entry. Any other out-of-range
				// position returns null.
				if (pos == -1)
					return ri.Items[ri.Items.Count - 1];
			}
			return null;
		}

		public static int GetRepositoryItemComboBoxIndex(RepositoryItemComboBox ri, object value, bool use_invalid)
		{
			int i = ri.Items.IndexOf(value);
			if (!use_invalid)
				return i;

			// When use_invalid is set, the last item maps back to -1. This mirrors
			// GetRepositoryItemComboBoxValue.
			if (i == ri.Items.Count - 1)
				return -1;

			return i;
		}

		public static void InitComboBoxFunction(byte val, ref ComboBoxEdit cb)
		{
			// With 4 items, val 2 selects index 2 and 0xFF selects index 3, the last item. Any
			// other val of 3 or more clears the selection to -1.
			if (val < cb.Properties.Items.Count - 1)
			{
				cb.SelectedIndex = val;
			}
			else
			{
				if (val == 0xFF)
					cb.SelectedIndex = cb.Properties.Items.Count - 1;
				else
					cb.SelectedIndex = -1;
			}
		}

		public static void InitComboBoxFunction(byte val, ref ComboBoxEdit cb, Color null_color)
		{
			Utility.InitComboBoxFunction(val, ref cb);

			if (cb.SelectedIndex == -1)
			{
				cb.Properties.Appearance.BackColor = null_color;
			}
			else
			{
				cb.Properties.Appearance.BackColor = Color.Empty;
			}

		}

		public static byte GetComboBoxFunction(ComboBoxEdit cb)
		{
			// Selecting the last item returns 0xFF. This is the inverse of InitComboBoxFunction.
			if (cb.SelectedIndex < cb.Properties.Items.Count - 1)
			{
				return (byte) cb.SelectedIndex;
			}
			else
			{
				return 0xFF;
			}
		}

		public static void InitComboBox(byte val, ref ComboBoxEdit cb)
		{
			if (val < cb.Properties.Items.Count)
			{
				cb.SelectedIndex = val;
			}
			else
			{
				cb.SelectedIndex = -1;
			}
		}

		public static byte GetComboBox(ComboBoxEdit cb)
		{
			if (cb.SelectedIndex < cb.Properties.Items.Count)
			{
				return (byte) cb.SelectedIndex;
			}
			else
			{
				return 0xFF;
			}
		}

		public static byte ConvertBitsToByte(bool b0, bool b1, bool b2, bool b3, bool b4, bool b5, bool b6, bool b7)
		{
			int val = 0x00;
			if (b0)
				val = val | 0x01;
			if (b1)
				val = val | 0x02;
			if (b2)
				val = val | 0x04;
			if (b3)
				val = val | 0x08;
			if (b4)
				val = val | 0x10;
			if (b5)
				val = val | 0x20;
			if (b6)
				val = val | 0x40;
			if (b7)
				val = val | 0x80;
			return (byte)val;
		}

		public static decimal ConvertToRotation(byte h_byte, byte l_byte)
		{
			decimal rot = 0.0m;
			// The value is read high byte first, and each step is 0.02. For example, 0x0064 = 100
			// gives 2.00. Values from 47538 to 65533 are negative: 65436 gives -(100) × 0.02 =
			// -2.00. All other values give 655.34.
			decimal val = h_byte * 256 + l_byte;

			if (val <= 18000)
				rot = val * 2m / 100m;
			else if ((val > 47537) && (val < 65534))
				rot = 0 - (65536 - val) * 2m / 100m;
			else
				rot = 65534 / 100m;

			return rot;
		}

		public static void ConvertFromRotation(decimal rotation, ref byte[] ba, int index)
		{
			decimal wval = 0.0m;

			if (rotation >= 0.0m)
				wval = rotation * 100m / 2m;
			else
				wval = 65536 - (Math.Abs(rotation) * 100m / 2m);
			
			// The high byte is written first. For example, a rotation of -2.00 gives wval 65436,
			// which is stored as 0xFF, 0x9C.
			ba[index] = (byte) (wval / 256);
			ba[index + 1] = (byte) (wval % 256);
		}

		public static decimal ConvertToTemp(byte h_byte, byte l_byte)
		{
			decimal temp = 0.0m;
			// This is a signed 16-bit value in hundredths. For example, 0x0BB8 = 3000 gives 30.00,
			// and 0xFF9C = 65436 gives -1.00.
			decimal val = h_byte * 256 + l_byte;

			if (val <= 32767)
				temp = val / 100m;
			else
				temp = 0 - (65536 - val) / 100m;

			return temp;
		}

		public static void ConvertFromTemp(decimal temp, ref byte[] ba, int index)
		{
			decimal wval = 0.0m;

			if (temp >= 0.0m)
				wval = temp * 100m;
			else
				wval = 65536 - (Math.Abs(temp) * 100m);
			
			ba[index] = (byte) (wval / 256);
			ba[index + 1] = (byte) (wval % 256);
		}

    public static string RawByteToString(byte[] ba)
    {
      string ret_val = "";
      for (int i = 0; i < ba.Length; i++)
      {
        // Each byte is written as two uppercase hex digits.
        ret_val = ret_val + ba[i].ToString("X2");
      }
      return ret_val;
    }

		public static byte[] StringToRawByte(string str)
		{
			try
			{
				// If the string has an odd length, the final character is ignored. Any parse
				// failure is rethrown as a plain Exception with a fixed message.
				byte[] ba = new byte[str.Length / 2];
				string wstr = "";
				for (int i = 0; i < (str.Length / 2); i++)
				{
					wstr = Convert.ToString(str[(2 * i)]) + Convert.ToString(str[(2 * i) + 1]);
					ba[i] = (Convert.ToByte(wstr, 16));
				}
				return ba;
			}
			catch
			{
				throw (new Exception("Formato non valido."));
			}
		}
	}
}
