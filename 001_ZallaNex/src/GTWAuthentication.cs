/*
 * Implements a challenge-response check with one outstanding challenge. GenerateRandomData fills a
 * shared 16-byte challenge from a cryptographic generator and copies it into an outgoing buffer.
 * VerifyAuthenticationData then decrypts 16 bytes of a reply with AES128 under the stored key and
 * compares the result with that challenge. Verification succeeds unconditionally while the check
 * is disabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

namespace ZallaNex
{
    static class GTWAuthentication
    {

        public const int AUTH_LEN = 16;  // Size of authentication key

        private static byte[] auth_key = new byte[16];
        private static bool enabled = false;
        private static byte[] random_data = new byte[16];
        private static byte[] data = new byte[16];

        public static bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }


        /// <summary>
        /// Shares the key array with AuthenticationKey. The setter copies only a 16-byte value,
        /// ignores any other length, and leaves the enabled flag unchanged.
        /// </summary>
        public static byte[] AesKey
        {
            get
            {
                return auth_key;
            }

            set
            {
                if ( value.Length == AUTH_LEN)
                    value.CopyTo(auth_key, 0);
            }
        }


        public static byte[] AuthenticationKey
        {
            get
            {
                return auth_key;
            }

            // A 16-byte key is copied in and enables the check. Null or any other length zeroes
            // the key and disables it.
            set
            {
                if (value != null && value.Length == AUTH_LEN)
                {
                    value.CopyTo(auth_key, 0);
                    enabled = true;
                } 
                else
                {
                    enabled = false;
                    for (int i = 0; i< AUTH_LEN ; i ++)
                    {
                        auth_key[i] = 0;
                    }
                }
            }

        }


        public static bool VerifyAuthenticationData(byte[] buf, int offset)
        {
            if (!enabled)
                return true;

            // The reply must hold 16 bytes starting at offset; a shorter or null buffer fails.
            if (buf == null || buf.Length < offset + AUTH_LEN)
                return false;

            for (int i = 0; i< AUTH_LEN ; i ++)
            {
                data[i] = buf[offset + i];
            }
   
            AES128.Decrypt(ref data, auth_key);

            // Compares all 16 bytes against the challenge most recently produced by
            // GenerateRandomData.
            return data.SequenceEqual(random_data);
        }

        public static bool GenerateRandomData(ref byte[] buf, int offset)
        {
            if (buf == null) 
                return false;
            
            if (buf.Length < offset+AUTH_LEN)
                return false;
            
            // Use a cryptographic random number generator for the challenge
            RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();

            // Overwrites the shared challenge, so only a reply to the latest call can verify.
            random.GetBytes(random_data);
             random_data.CopyTo(buf, offset);

            return true;
        }
    }
}
