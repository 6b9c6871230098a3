using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace SecureLib
{
    internal static class DecHelper
    {
        #region configuration

        #region Desktop
        private static String Desktop_passPhrase = "DESKTOP_PASSPHRASE_PLACEHOLDER"; // can be any string
        private static String Desktop_saltValue = "DESKTOP_SALT_PLACEHOLDER"; // can be any string
        private static String Desktop_hashAlgorithm = "SHA1"; // can be "MD5"
        private static int Desktop_passwordIterations = 2; // can be any number
        private static String Desktop_initVector = "DESKTOP_IV_16BYT"; // must be 16 bytes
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



        #region Decryption

        /// <summary>
        /// Decrypt Desktop
        /// </summary>
        /// <param name="cipherTextBytes">Data to be decrypted</param>
        /// <returns>Decrypted Data</returns>
        internal static byte[] Decrypt(byte[] cipherTextBytes)
        {
            return Decrypt(cipherTextBytes, Desktop_passPhrase, Desktop_saltValue, Desktop_hashAlgorithm, Desktop_passwordIterations,
                 Desktop_initVector, keySize);
        }

        /// <summary>
        /// Decrypt License
        /// </summary>
        /// <param name="cipherTextBytes">Data to be decrypted</param>
        /// <returns>Decrypted Data</returns>
        internal static byte[] Decrypt_License(byte[] cipherTextBytes)
        {
            return Decrypt(cipherTextBytes, License_passPhrase, License_saltValue, License_hashAlgorithm, License_passwordIterations,
                 License_initVector, keySize);
        }

        internal static byte[] Decrypt(byte[] cipherTextBytes, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm,
                                       passwordIterations);
            byte[] keyBytes = password.GetBytes(keySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;

            ICryptoTransform decryptor =
                symmetricKey.CreateDecryptor(
                    keyBytes, initVectorBytes);

            MemoryStream memoryStream =
                new MemoryStream(cipherTextBytes);

            CryptoStream cryptoStream =
                new CryptoStream(memoryStream,
                                 decryptor,
                                 CryptoStreamMode.Read);

            byte[] plainTextBytes =
                new byte[cipherTextBytes.Length];

            int decryptedByteCount =
                cryptoStream.Read(plainTextBytes,
                                  0,
                                  plainTextBytes.Length);

            memoryStream.Close();
            cryptoStream.Close();

            byte[] resultObj = new byte[decryptedByteCount];
            Buffer.BlockCopy(plainTextBytes, 0, resultObj, 0, decryptedByteCount);

            return resultObj;
        }



        /// <summary>
        ///  Decrypt Token
        /// </summary>
        /// <param name="token">hardware token</param>
        /// <returns>decrypted token</returns>
        internal static string TokenDecryption(byte[] token, string key)
        {
            return Encoding.UTF8.GetString(Decrypt(token,key,
               Token_saltValue, Token_hashAlgorithm, Token_passwordIterations,
                 Token_initVector, keySize))  ;
        }


        /// <summary>
        ///  Decrypt string data which was sent to Service
        /// </summary>
        /// <param name="obj">encrypted object</param>
        /// <returns>decrypted string</returns>
        internal static string ServiceDecryptionText(byte[] obj, string key)
        {
            return Encoding.UTF8.GetString(ServiceDecryption(obj,key));
        }

        /// <summary>
        ///  Decrypt object which was sent to Service
        /// </summary>
        /// <param name="obj">encrypted object</param>
        /// <returns>decrypted bytes</returns>
        internal static byte[] ServiceDecryption(byte[] obj, string key)
        {
            return Decrypt(obj, key,
               Token_saltValue, Token_hashAlgorithm, Token_passwordIterations,
                 Token_initVector, keySize);
        }


        #endregion


    }
}
