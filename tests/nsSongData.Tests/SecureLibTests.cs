using System;
using System.Linq;
using SecureLib;
using Xunit;

namespace nsSongData.Tests
{
    public class SecureLibTests
    {
        [Fact]
        public void EncryptionRoundTrips()
        {
            byte[] data = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();

            byte[] desktop = EncHelper.Encrypt(data);
            Assert.NotEqual(data, desktop.Take(data.Length));
            Assert.Equal(data, DecHelper.Decrypt(desktop));

            byte[] license = EncHelper.Encrypt_License(data);
            Assert.NotEqual(desktop, license);
            Assert.Equal(data, DecHelper.Decrypt_License(license));

            Assert.Equal("token", DecHelper.TokenDecryption(EncHelper.TokenEncryption("token", "key"), "key"));
            Assert.Equal("text", DecHelper.ServiceDecryptionText(EncHelper.ServiceEncryptionText("text", "key"), "key"));
            Assert.Equal(data, DecHelper.ServiceDecryption(EncHelper.ServiceEncryption(data, "key"), "key"));
            Assert.ThrowsAny<Exception>(() => DecHelper.ServiceDecryptionText(EncHelper.ServiceEncryptionText("text", "key"), "other"));
        }
    }
}
