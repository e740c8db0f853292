using System;
using System.Text;

namespace ZallaNex
{
    public static class Utility
    {
        /// <summary>
        /// Counts a timer down by one tick. A timer at 0 is stopped and never expires; otherwise
        /// it returns true on the tick that brings it to 0.
        /// </summary>
        public static bool IsTimerExpired(ref UInt32 t)
        {
            if (t == 0)
                return false;
            t--;
            return t == 0;
        }

        /// <summary>
        /// Two upper-case hex digits per byte, joined by sep: "9F:FF:B1".
        /// </summary>
        public static string ByteArrayToHexString(byte[] data, string sep)
        {
            if (data == null)
                return "";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0)
                    sb.Append(sep);
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Escapes a string so that it can stand inside a JSON string literal.
        /// </summary>
        public static string JsonNormalize(string s)
        {
            if (s == null)
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ' || c > '~')
                            sb.Append(string.Format("\\u{0:x4}", (int)c));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
