using System.Security.Cryptography;

namespace ZallaNex
{
    /// <summary>
    /// AES-128 on one 16-byte block (ECB, no padding), as the gateway's challenge uses it.
    /// </summary>
    public static class AES128
    {
        public const int BLOCK_LEN = 16;

        /// <summary>
        /// Decrypts the first block of data in place with a 16-byte key.
        /// </summary>
        public static void Decrypt(ref byte[] data, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = key;
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    dec.TransformBlock(data, 0, BLOCK_LEN, data, 0);
                }
            }
        }
    }
}
