/*
 * Wraps a native library named renleria for string and byte ARC4 encryption, a multi-part crypt
 * hash and MD5, and adds managed helpers for hex conversion and random salt generation. The string
 * calls pass straight through to the native entry points. The byte calls copy the managed array
 * into unmanaged memory, let native code transform it, and copy the result back into the same
 * array. Salt characters are picked by rejection sampling from one shared cryptographic random
 * generator.
 */
using UnityEngine;

using System;
using System.Text;

using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace RenleRia
{
    public class Crypto
    {
        /// <summary>
        /// Three chars: two random salt characters plus a trailing NUL char that
        /// generate_crypt_salt keeps in the returned string.
        /// </summary>
        protected const int SALT_LENGTH = 3;
        protected const int RANDOM_SALT_MIN = 0;
        protected const int RANDOM_SALT_MAX = 15;
        protected const int CHAR_START_NUM = (int)('0');
        /// <summary>
        /// Each decoded byte takes two hex characters, so the output length is the input length
        /// times 0.5; for example, 6 chars give 3 bytes.
        /// </summary>
        protected const float ARC4_STR_LENGTH_DECODED_DIV = 0.5f;
        /// <summary>
        /// Mask for the low bit of the string length; a nonzero result means an odd length that
        /// cannot be split into character pairs.
        /// </summary>
        protected const int ARC4_EVEN_BIT_CHECKER = 1;

        [DllImport("renleria")]
        private static extern string _renleria_crypt(string key, string[] data, int num_items);

        [DllImport("renleria")]
        private static extern string _renleria_arc4_encrypt(string key, string data);

        [DllImport("renleria")]
        private static extern string _renleria_arc4_decrypt(string key, string data);

        [DllImport("renleria")]
        private static extern int _renleria_arc4_byte_decrypt(string key, ref IntPtr data, int data_len);
        
        [DllImport("renleria")]
        private static extern int _renleria_arc4_byte_encrypt(string key, ref IntPtr data, int data_len);

        [DllImport("renleria")]
        private static extern string _renleria_md5_string(string str_to_hash);
        //////////////////////////////////////////////////////////////////////////

        //Bytes
        protected static readonly byte[] hex_lookup = new byte[]
        { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0, 0, 0, 0, 0, 0, 0, 10, 11, 12, 13, 14, 15 };

        protected static readonly char[] s_key_codes = new char[]
        { 'F', '0', 'E', '1', 'D', '2', 'C', '3', 'B', '4', 'A', '5', '9', '6', '8', '7' };

        /// <summary>
        /// Shared by all callers; random_salt_index locks on it while drawing bytes.
        /// </summary>
        private static readonly RNGCryptoServiceProvider s_rng = new RNGCryptoServiceProvider();

        /// <summary>
        /// Returns an index from 0 to 14. The range is 15 and the limit is 256 - 256 % 15 = 255, so
        /// only the byte value 255 is redrawn and the other 255 values spread evenly over 15
        /// residues.
        /// </summary>
        private static int random_salt_index()
        {
            int range = RANDOM_SALT_MAX - RANDOM_SALT_MIN;
            int limit = 256 - (256 % range);
            byte[] b = new byte[1];
            lock (s_rng) {
                do {
                    s_rng.GetBytes(b);
                } while (b[0] >= limit);
            }
            return RANDOM_SALT_MIN + (b[0] % range);
        }

        public static string generate_crypt_salt()
        {
            char[] salt = new char[SALT_LENGTH];
            // The third slot holds an explicit NUL, so the returned string has length 3 with the
            // NUL as its last character.
            salt[2] = '\0';

            salt[0] = s_key_codes[random_salt_index()];
            salt[1] = s_key_codes[random_salt_index()];
            return new string(salt);
        }

        public static string gc_hash_crypt(string key, string[] data)
        {
            // The array length is passed with the array so the native side knows how many items it
            // received; a null data throws before the call is made.
            return _renleria_crypt(key, data, data.Length);
        }

        public static string gc_rc4_decrypt(string key, string encoded)
        {
            return _renleria_arc4_decrypt(key, encoded);
        }

        public static string hexify_bytes(byte[] data)
        {
            //Edge case - throw in some nulls
            if (null == data) {
                // A null array yields an empty string rather than throwing.
                return string.Empty;
            }

            StringBuilder strbuff = new StringBuilder();
            for (int i = 0; i < data.Length; ++i) {
                // Each byte becomes exactly two upper-case hex digits, so { 0xAF, 0x03 } gives
                // "AF03".
                strbuff.AppendFormat("{0:X2}", data[i]);
            }

            return strbuff.ToString();
        }

        // "AF03" -> { 0xAF, 0x03 }
        public static byte[] dehexify_string(string data)
        {
            // Null, empty and odd-length input all return null instead of throwing.
            if (string.IsNullOrEmpty(data) || (data.Length & ARC4_EVEN_BIT_CHECKER) != 0) {
                return null;
            }

            // Upper-casing lets lower-case hex digits index hex_lookup the same way as upper-case
            // ones.
            data = data.ToUpper();
            byte[] ret = new byte[(int)(data.Length * ARC4_STR_LENGTH_DECODED_DIV)];

            // NOTE: This algorithm assumes both chars are successfully parsed from the hex_lookup
            int ret_idx = 0;
            // The loop advances i twice per pass, once inside the first index and once in the for
            // header, so each pass consumes one character pair; a character below '0' gives a
            // negative index and throws IndexOutOfRangeException.
            for (int i = 0; i < data.Length; ++i) {
                byte left_nibble = hex_lookup[data[i++] - CHAR_START_NUM];
                byte right_nibble = hex_lookup[data[i] - CHAR_START_NUM];
                // The first character supplies the high four bits and the second the low four bits
                // of the byte.
                ret[ret_idx++] = (byte)((left_nibble << 4) | right_nibble);
            }

            return ret;
        }

        public static string gc_rc4_encrypt(string key, string decoded)
        {
            return _renleria_arc4_encrypt(key, decoded);
        }

        //intended to encrypt the file similar to how PlayerPrefs saves data
        //takes ubyte array and encrypts it in place via reference
        public static bool gc_rc4_byte_encrypt(byte[] data, string key)
        {
            DebugManager.log(LogLevel.LogVerbose, "Entered gc_rc4_byte_decrypt", null);

            //Copying of the data - requires 2 copies instead of in-place crypto with pointer (pinning?)
            IntPtr nativeDataPtr = Marshal.AllocHGlobal(data.Length);
            // The managed array is copied into an unmanaged buffer of the same size so native code
            // works on a stable pointer.
            Marshal.Copy(data, 0, nativeDataPtr, data.Length);

            // The pointer is passed by ref, so the buffer read from and freed below is whatever
            // the pointer holds after the call; a return of zero is treated as failure.
            int outlen = _renleria_arc4_byte_encrypt(key, ref nativeDataPtr, data.Length);
            if (0 == outlen) {
                // The buffer is freed on the failure path too, and data is left unchanged because
                // nothing was copied back.
                Marshal.FreeHGlobal(nativeDataPtr);
                return false;
            }

            DebugManager.log(LogLevel.LogVerbose, "Copying " + outlen.ToString() + " bytes", null);
            // Only outlen bytes are copied back, overwriting the start of data.
            Marshal.Copy(nativeDataPtr, data, 0, outlen);
            Marshal.FreeHGlobal(nativeDataPtr);
            return true;
        }

        public static bool gc_rc4_byte_decrypt(byte[] data, string key)
        {
            DebugManager.log(LogLevel.LogVerbose, "Entered gc_rc4_byte_decrypt", null);

            // Follows the same copy, native call, copy back and free sequence as
            // gc_rc4_byte_encrypt, returning false when the native call reports zero bytes.
            IntPtr nativeDataPtr = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, nativeDataPtr, data.Length);

            int outlen = _renleria_arc4_byte_encrypt(key, ref nativeDataPtr, data.Length);
            if (0 == outlen) {
                Marshal.FreeHGlobal(nativeDataPtr);
                return false;
            }

            DebugManager.log(LogLevel.LogVerbose, "Copying " + outlen.ToString() + " bytes", null);
            Marshal.Copy(nativeDataPtr, data, 0, outlen);
            Marshal.FreeHGlobal(nativeDataPtr);
            return true;
        }

        public static string gc_md5(string to_encrypt)
        {
            return _renleria_md5_string(to_encrypt);
        }
        
    }
}
