/*
 * Encrypts and decrypts with RijndaelManaged at its default 128-bit block, CBC mode and PKCS7
 * padding, so with a 32-byte key this is AES-256. Every overload ends in Encrypt(byte[], byte[],
 * byte[]) or Decrypt(byte[], byte[], byte[]). String IVs and keys become bytes through ASCII,
 * plain text goes through UTF-8, and string ciphertext travels as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace AlsaVik
{
    public class xCryptogram
    {
        /// <summary>
        /// The IV must match the 128-bit block, so a string IV needs exactly 16 characters; ASCII
        /// turns each character into one byte and replaces non-ASCII characters with '?'.
        /// </summary>
        public const byte SIZE_IV = 16;
        /// <summary>
        /// Only 32-byte keys pass the checks, which fixes the key size at 256 bits.
        /// </summary>
        public const byte SIZE_KEY = 32;

        public static string EncryptString(string data, string iv, string key)
        {
            return EncryptString(data, Encoding.ASCII.GetBytes(iv), Encoding.ASCII.GetBytes(key));
        }

        public static string EncryptString(string data, byte[] iv, byte[] key)
        {
            // Padding rounds the output up to whole 16-byte blocks. For example, 5 UTF-8 bytes
            // give 16 bytes of ciphertext, which Base64 writes as 24 characters, and exactly 16
            // bytes give 32.
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(data), iv, key));
        }

        public static byte[] Encrypt(byte[] data, string iv, string key)
        {
            return Encrypt(data, Encoding.ASCII.GetBytes(iv), Encoding.ASCII.GetBytes(key));
        }

        public static byte[] Encrypt(byte[] data, byte[] iv, byte[] key)
        {
            // Empty data, and an IV or key of any other length, are all rejected with
            // ArgumentNullException naming that parameter.
            if (data == null || data.Length <= 0) throw new ArgumentNullException("data");
            if (iv == null || iv.Length != SIZE_IV) throw new ArgumentNullException("iv");
            if (key == null || key.Length != SIZE_KEY) throw new ArgumentNullException("key");

            using (RijndaelManaged cipher = new RijndaelManaged())
            {
                cipher.Key = key;
                cipher.IV = iv;

                ICryptoTransform encryptor = cipher.CreateEncryptor(cipher.Key, cipher.IV);

                return encryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public static string DecryptString(string data, string iv, string key)
        {
            // Expects the Base64 that EncryptString produces; Convert.FromBase64String throws
            // FormatException on other text.
            return DecryptString(Convert.FromBase64String(data), iv, key);
        }

        public static string DecryptString(byte[] data, string iv, string key)
        {
            return Encoding.UTF8.GetString(Decrypt(data, Encoding.ASCII.GetBytes(iv), Encoding.ASCII.GetBytes(key)));
        }

        public static byte[] Decrypt(byte[] data, string iv, string key)
        {
            return Decrypt(data, Encoding.ASCII.GetBytes(iv), Encoding.ASCII.GetBytes(key));
        }

        public static byte[] Decrypt(byte[] data, byte[] iv, byte[] key)
        {
            if (data == null || data.Length <= 0) throw new ArgumentNullException("data");
            if (iv == null || iv.Length != SIZE_IV) throw new ArgumentNullException("iv");
            if (key == null || key.Length != SIZE_KEY) throw new ArgumentNullException("key");

            using (RijndaelManaged cipher = new RijndaelManaged())
            {
                cipher.Key = key;
                cipher.IV = iv;

                ICryptoTransform decryptor = cipher.CreateDecryptor(cipher.Key, cipher.IV);

                // With a wrong key or IV the padding check usually fails and TransformFinalBlock
                // throws CryptographicException, which nothing here catches.
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
