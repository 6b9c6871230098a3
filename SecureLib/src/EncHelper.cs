using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace SecureLib
{
    /// <summary>
    /// Three fixed parameter sets (Desktop, License, Token) feed one AES-CBC routine. Output can
    /// only be decrypted with the same passphrase, salt, hash, iterations, IV and key size, so
    /// changing any value here makes existing data unreadable.
    /// </summary>
    internal static class EncHelper
    {
        #region configuration

        #region Desktop
        private static String Desktop_passPhrase = "DESKTOP_PASSPHRASE_PLACEHOLDER"; // can be any string
        private static String Desktop_saltValue = "DESKTOP_SALT_PLACEHOLDER"; // can be any string
        private static String Desktop_hashAlgorithm = "SHA1"; // can be "MD5"
        private static int Desktop_passwordIterations = 2; // can be any number
        private static String Desktop_initVector = "DESKTOP_IV_16BYT"; // must be 16 bytes
        /// <summary>
        /// Shared by all three sets; the derived key is keySize / 8 bytes, so 256 gives a 32-byte
        /// key.
        /// </summary>
        private static int keySize = 256; // can be 192 or 128


        #endregion

        #region License
        private static String License_passPhrase = "LICENSE_PASSPHRASE_PLACEHOLDER"; // can be any string
        private static String License_saltValue = "LICENSE_SALT_PLACEHOLDER"; // can be any string
        private static String License_hashAlgorithm = "MD5"; // can be "MD5"
        private static int License_passwordIterations = 2; // can be any number
        private static String License_initVector = "LICENSE_IV_16BYT"; // must be 16 bytes
        #endregion

        #region Token
        private static String Token_passPhrase = "TOKEN_PASSPHRASE_PLACEHOLDER"; // can be any string
        private static String Token_saltValue = "TOKEN_SALT_PLACEHOLDER"; // can be any string
        private static String Token_hashAlgorithm = "MD5"; // can be "MD5"
        private static int Token_passwordIterations = 2; // can be any number
        private static String Token_initVector = "TOKEN_IV_16BYTES"; // must be 16 bytes
        #endregion

        #endregion


        #region Encryption

        /// <summary>
        /// Encrypt Desktop
        /// </summary>
        /// <param name="plainTextBytes">Data to be encrypted</param>
        /// <returns>Encrypted Data</returns>
        internal static byte[] Encrypt(byte[] plainTextBytes)
        {
            return Encrypt(plainTextBytes, Desktop_passPhrase, Desktop_saltValue, Desktop_hashAlgorithm, Desktop_passwordIterations,
                 Desktop_initVector, keySize);
        }

        /// <summary>
        /// Encrypt License
        /// </summary>
        /// <param name="plainTextBytes">Data to be encrypted</param>
        /// <returns>Encrypted Data</returns>
        internal static byte[] Encrypt_License(byte[] plainTextBytes)
        {
            return Encrypt(plainTextBytes, License_passPhrase, License_saltValue, License_hashAlgorithm, License_passwordIterations,
                 License_initVector, keySize);
        }

        /// <summary>
        /// Output is the input rounded up to the next 16-byte block by the default PKCS7 padding:
        /// 10 bytes give 16, 16 bytes give 32, and an empty input gives 16.
        /// </summary>
        private static byte[] Encrypt(byte[] plainTextBytes, string passPhrase, String saltValue, String hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            // ASCII bytes, so the IV string needs exactly 16 single-byte characters to match the
            // 128-bit block size.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm,
                                        passwordIterations);
            byte[] keyBytes = password.GetBytes(keySize / 8);
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;
            ICryptoTransform encryptor =
                symmetricKey.CreateEncryptor(
                    keyBytes, initVectorBytes);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                 encryptor,
                                CryptoStreamMode.Write);
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Must run before ToArray, or the last padded block is missing from the stream.
            cryptoStream.FlushFinalBlock();
            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();

            return cipherTextBytes;
        }

        /// <summary>
        /// Creates Encrypted token
        /// </summary>
        /// <param name="token">hardware token</param>
        /// <returns>encrypted string</returns>
        internal static byte[] TokenEncryption(string token, string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(token);
            // The caller's key is the passphrase, with the Token salt, hash, iterations and IV.
            // TokenEncryption and ServiceEncryptionText therefore give identical bytes for the
            // same string and key.
            return Encrypt(bytes, key, Token_saltValue, Token_hashAlgorithm, 
                Token_passwordIterations, Token_initVector, keySize);
        }


        /// <summary>
        ///  Creates encrypted object for sending to service
        /// </summary>
        /// <param name="text">String to encrypt</param>
        /// <returns>encrypted buffer</returns>
        internal static byte[] ServiceEncryptionText(string text, string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);

            return ServiceEncryption(bytes, key);
        }

        /// <summary>
        ///  Creates encrypted object for sending to service
        /// </summary>
        /// <param name="obj">Object to encrypt</param>
        /// <returns>encrypted buffer</returns>
        internal static byte[] ServiceEncryption(byte[] obj, string key)
        {

            return Encrypt(obj, key,
               Token_saltValue, Token_hashAlgorithm, Token_passwordIterations,
                 Token_initVector, keySize);
        }


        #endregion

    }
}
