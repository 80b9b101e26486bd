using System;
using System.Security.Cryptography;
using System.Text;

namespace Peltemex.Evnelia.Licensing.ClassLibrary.Common
{
    /// <summary>
    /// The licence file's encoding: one line of text encrypted with a fixed key and written as base64,
    /// and the same encryption written as hex for registration verification strings.
    /// </summary>
    public class CryptUtil
    {
        private const string SecretKey = "YOUR_LICENSING_CRYPT_KEY";

        public string EncryptSimple(string text)
        {
            return Convert.ToBase64String(Encrypt(text));
        }

        /// <summary>
        /// Throws on text that is not base64 or was not encrypted with this key.
        /// </summary>
        public string DecryptSimple(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (SymmetricAlgorithm aes = CreateCipher())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string EncryptSimpleToHex(string text)
        {
            return BitConverter.ToString(Encrypt(text)).Replace("-", string.Empty);
        }

        private static byte[] Encrypt(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (SymmetricAlgorithm aes = CreateCipher())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                return encryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static SymmetricAlgorithm CreateCipher()
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(SecretKey));
            }
            Aes aes = Aes.Create();
            aes.Key = hash;
            aes.IV = new byte[16];
            Array.Copy(hash, aes.IV, 16);
            return aes;
        }
    }
}
