/*
 * Hashes strings and files with MD5 and encrypts or decrypts text and bytes with TripleDES, using
 * the MD5 hash of a key string as the cipher key. The string overloads wrap the byte overloads:
 * Encrypt turns UTF-8 text into Base64 ciphertext and Decrypt reverses that, so text comes back
 * only when the same key string is used for both calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    public class Crypto
    {
        //For calculating the MD5 you don't need a key.
        //It's a hash algorithm so it's never decoded.
        public static byte[] MD5Hash(string value)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                // Encoding.ASCII turns each non-ASCII character into '?', so keys differing only
                // in such characters give the same hash; MD5HashUnicode uses UTF-8 instead.
                return md5.ComputeHash(Encoding.ASCII.GetBytes(value));
            }
        }

        public static byte[] MD5HashUnicode(string value)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(value));
            }
        }

        public static string Encrypt(string valueToEncrypt, string key)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(valueToEncrypt), key));
        }

        public static byte[] Encrypt(byte[] bufferToEncrypt, string key)
        {
            using (var cryptoProvider = new TripleDESCryptoServiceProvider())
            {
                // The 16-byte MD5 digest serves as a two-key TripleDES key; ECB encrypts each
                // 8-byte block on its own, and the default PKCS7 padding pads, for example, 5
                // bytes up to 8, which Base64 then writes as 12 characters.
                cryptoProvider.Key = MD5Hash(key);
                cryptoProvider.Mode = CipherMode.ECB;
                using (ICryptoTransform cryptoTransform = cryptoProvider.CreateEncryptor())
                {
                    return cryptoTransform.TransformFinalBlock(bufferToEncrypt, 0, bufferToEncrypt.Length);
                }
            }
        }

        public static string Decrypt(string encryptedValue, string key)
        {
            byte[] buffer = Decrypt(Convert.FromBase64String(encryptedValue), key);
            return Encoding.UTF8.GetString(buffer);
        }

        public static byte[] Decrypt(byte[] encryptedBuffer, string key)
        {
            using (var cryptoProvider = new TripleDESCryptoServiceProvider())
            {
                cryptoProvider.Key = MD5Hash(key);
                cryptoProvider.Mode = CipherMode.ECB;
                using (ICryptoTransform cryptoTransform = cryptoProvider.CreateDecryptor())
                {
                    return cryptoTransform.TransformFinalBlock(encryptedBuffer, 0, encryptedBuffer.Length);
                }
            }
        }

        public static string CalculateFileMD5(string path)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                using (var stream = System.IO.File.OpenRead(path))
                {
                    // BitConverter yields dash-separated uppercase pairs, so removing the dashes
                    // and lowering gives a 32-character lowercase hex string.
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
