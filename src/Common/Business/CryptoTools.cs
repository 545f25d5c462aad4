/*
 * Encrypts and decrypts byte arrays with Rijndael in CBC mode, under a key derived from a pass
 * phrase. Encrypt and Decrypt derive the key in the same way, so bytes come back only when both
 * calls pass the same pass phrase and IV. The public IV bytes and pass phrase are the ones
 * FileHelper uses for its data files.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EtiqPro.Common.Business
{
    public static class CryptoTools
    {
        /// <summary>
        /// Key length in bits; divided by 8 it gives the 32 key bytes asked of the derivation.
        /// </summary>
        private const int KeySize = 256;
        public static readonly byte[] InitVectorBytesEtiqPro = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
        public const string ApplicationName = "EtiqPro";
        public const string PassPhrase = "PASSPHRASE_PLACEHOLDER";
        
        public static byte[] Encrypt(byte[] plainTextBytes, string passPhrase, byte[] initVectorBytes)
        {
            byte[] cipherTextBytes = null;
            // No salt is given, so one pass phrase always derives the same key bytes, which is
            // what lets Decrypt rebuild the key Encrypt used.
            using (var pwdBytes = new PasswordDeriveBytes(passPhrase, null))
            {
                var keyBytes = pwdBytes.GetBytes(KeySize / 8);
                using (var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC })
                {
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Writes the last, padded block: with the default PKCS7 padding, 20
                            // plain bytes become 32 cipher bytes, and without this call the stream
                            // would lack the final block.
                            cryptoStream.FlushFinalBlock();
                            cipherTextBytes = memoryStream.ToArray();
                        }
                    }
                }
            }
            return cipherTextBytes;
        }

        public static byte[] Decrypt(byte[] cipherTextBytes, string passPhrase, byte[] initVectorBytes)
        {
            byte[] plainTextBytes = null;
            using (var pwdBytes = new PasswordDeriveBytes(passPhrase, null))
            {
                var keyBytes = pwdBytes.GetBytes(KeySize / 8);
                using (var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC })
                {
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
                    {
                        using (var memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                            // Read to the end: the plain text is shorter than the cipher text
                            var plainStream = new MemoryStream();
                            cryptoStream.CopyTo(plainStream);
                            plainTextBytes = plainStream.ToArray();
                        }
                    }
                }
            }
            return plainTextBytes;
        }
    }
}
