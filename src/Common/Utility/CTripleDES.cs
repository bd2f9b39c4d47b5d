/*
 * Wraps one Triple DES provider set up with the caller's key and IV. Encrypt turns a string into
 * UTF-8 bytes, runs one TransformFinalBlock and returns base64, and Decrypt reverses those steps,
 * so with the same key and IV the two round-trip.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TotalCareSetup.Common.Utility
{
    // Triple DES (CBC, PKCS7) of UTF-8 text; the cipher text is base64.
    public class CTripleDES
    {
        private readonly TripleDESCryptoServiceProvider m_des = new TripleDESCryptoServiceProvider();

        /// <summary>
        /// The provider takes a 16- or 24-byte key and an 8-byte IV and throws
        /// CryptographicException on other sizes.
        /// </summary>
        public CTripleDES(byte[] key, byte[] iv)
        {
            m_des.Key = key;
            m_des.IV = iv;
        }

        public string Encrypt(string plainText)
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            // A fresh encryptor is made on each call, so no chaining state carries over from one
            // call to the next.
            return Convert.ToBase64String(m_des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }

        public string Decrypt(string cipherText)
        {
            byte[] cipher = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(m_des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
        }
    }
}
