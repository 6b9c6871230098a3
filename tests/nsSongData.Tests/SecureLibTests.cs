/*
 * Checks SecureLib from the outside. The first test round-trips data through each encrypt and
 * decrypt pair in EncHelper and DecHelper. The second builds an encrypted licence file and takes
 * apart the key that GenerateHardwareKey returns. That test derives the drive serial the same way
 * the non-Windows ManagementObject does, from the low 32 bits of the total size of the drive that
 * holds the runtime, so it passes only when SecureLib read its serial from that same drive. The
 * second test owns a temp file and deletes it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SecureLib;
using Xunit;

namespace nsSongData.Tests
{
    public class SecureLibTests
    {
        [Fact]
        public void EncryptionRoundTrips()
        {
            // 20000 bytes following i*7 truncated to a byte (0, 7, 14, …, 252, then 3), so the
            // round trip runs on a long payload that is not all zeros.
            byte[] data = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();

            byte[] desktop = EncHelper.Encrypt(data);
            // Only the first data.Length bytes are compared, because the encrypted output may be
            // longer than the input.
            Assert.NotEqual(data, desktop.Take(data.Length));
            Assert.Equal(data, DecHelper.Decrypt(desktop));

            byte[] license = EncHelper.Encrypt_License(data);
            // For the same input, the licence variant must give bytes different from the desktop
            // one.
            Assert.NotEqual(desktop, license);
            Assert.Equal(data, DecHelper.Decrypt_License(license));

            Assert.Equal("token", DecHelper.TokenDecryption(EncHelper.TokenEncryption("token", "key"), "key"));
            Assert.Equal("text", DecHelper.ServiceDecryptionText(EncHelper.ServiceEncryptionText("text", "key"), "key"));
            Assert.Equal(data, DecHelper.ServiceDecryption(EncHelper.ServiceEncryption(data, "key"), "key"));
            // Decrypting with a different key must throw rather than return text.
            Assert.ThrowsAny<Exception>(() => DecHelper.ServiceDecryptionText(EncHelper.ServiceEncryptionText("text", "key"), "other"));
        }
    

        [Fact]
        public void HardwareKeyCarriesTheLicenceIdAndTheDriveSerial()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, EncHelper.Encrypt_License(LicensesGeneratorActivator.CreateLicenseFile("Jane Buyer", 4711)));
            try
            {
                string name = "", key = "";
                // GenerateHardwareKey fills both ref arguments from the licence file and returns
                // false when that file is missing.
                Assert.True(LicensesGeneratorActivator.GenerateHardwareKey(file, ref name, ref key));
                Assert.Equal("Jane Buyer", name);

                // The key is Base64 and its last byte is a checksum, so that byte is dropped
                // before the rest is decrypted with the licence routine.
                byte[] keyBytes = Convert.FromBase64String(key);
                Assert.True(Obfuscation.isCheckSumOK(keyBytes));
                byte[] plain = DecHelper.Decrypt_License(keyBytes.Take(keyBytes.Length - 1).ToArray());
                // The licence id is read as an Int32 at byte offset 1 of the decrypted key.
                Assert.Equal(4711, BitConverter.ToInt32(plain, 1));

                string root = Path.GetPathRoot(typeof(object).Assembly.Location);
                // Example: a total size of 0x123456789 keeps its low 32 bits, 0x23456789, and
                // formats as "23456789".
                string serial = ((uint)new DriveInfo(root).TotalSize).ToString("X8");
                // The encoded serial starts at offset 6 and is as long as the hex string. Decoding
                // it must give the serial in ASCII.
                byte[] hd = Obfuscation.UnobfuscateHDKey(plain.Skip(6).Take(serial.Length).ToArray());
                Assert.Equal(serial, Encoding.ASCII.GetString(hd));

                // the licence check stays in force: a licence file is no unlocked key
                string buyer;
                // A licence file alone must not validate, and a missing path must not either.
                Assert.False(LockValidation.isValid(out buyer, file));
                Assert.False(LockValidation.isValid(out buyer, file + ".missing"));
                Assert.False(LicensesGeneratorActivator.GenerateHardwareKey(file + ".missing", ref name, ref key));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
