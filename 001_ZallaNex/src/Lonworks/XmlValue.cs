using System;
using System.Xml;

namespace ZallaNex.Xml
{
    /// <summary>
    /// Reads typed values from the elements that an XPath selects below a node, in the plain text
    /// form the configuration tools write. An absent element gives back the current value, so a
    /// partial file only changes what it holds; text that does not parse throws.
    /// </summary>
    internal static class XmlValue
    {
        public static string Text(XmlNode parent, string path, string current)
        {
            XmlNode node = parent.SelectSingleNode(path);
            return (node == null) ? current : node.InnerText;
        }

        public static uint UInt(XmlNode parent, string path, uint current)
        {
            string text = Text(parent, path, null);
            return (text == null) ? current : Convert.ToUInt32(text);
        }

        /// <summary>
        /// "0" reads as false, any other text as true.
        /// </summary>
        public static bool Bool(XmlNode parent, string path, bool current)
        {
            string text = Text(parent, path, null);
            return (text == null) ? current : (text != "0");
        }

        /// <summary>
        /// Comma-separated decimal bytes, e.g. "200,1".
        /// </summary>
        public static byte[] Bytes(XmlNode parent, string path, byte[] current)
        {
            string text = Text(parent, path, null);
            if (text == null)
                return current;
            string[] parts = text.Split(',');
            byte[] result = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                result[i] = Convert.ToByte(parts[i]);
            return result;
        }
    }
}
