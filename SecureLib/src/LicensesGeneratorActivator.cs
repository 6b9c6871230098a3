using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Management;
using System.Reflection;

namespace SecureLib
{
    internal static class LicensesGeneratorActivator
    {

        // Internal functions for generating a license
        internal static byte[] CreateLicenseFile(string Name, int licenseID)
        {
            /*
            Encrypted License structure:
            ======================================
            size | Description
            --------------------------------------
            16 | first 16 bytes are random, no meaning
            160  | User name
            4 | License ID
            ======================================
            */


            int licSize = 604;
            // The name occupies bytes 16..175 and the license ID sits at 16+160+22 = 198..201,
            // which is where GenerateHardwareKey reads it back; every other byte of the 604 stays
            // random.
            int size_username = 160;
            int offset_username = 16;
            int offset_licenseID = 22;
            byte[] LicenseData = new byte[licSize];

            Random random = new Random();

            random.NextBytes(LicenseData);

            byte[] byteName = Encoding.UTF8.GetBytes(Name);
            byte[] cleanbyteName = new byte[size_username]; // new empty string lenght


            // Names longer than 160 UTF-8 bytes are cut at 160, which can split a multibyte
            // character; shorter names leave zero padding that the reader trims off.
            Buffer.BlockCopy(byteName, 0, cleanbyteName, 0, (byteName.Length > size_username ? size_username : byteName.Length));

            Buffer.BlockCopy(cleanbyteName, 0,
                                LicenseData, offset_username, size_username);



            byte[] bytelicID = BitConverter.GetBytes(licenseID);
            Buffer.BlockCopy(bytelicID, 0, LicenseData, offset_username + size_username + offset_licenseID, 4);

            return LicenseData;
        }

        internal static bool GenerateHardwareKey(string LicenseFilename, ref string Name, ref string HardwareKey)
        {

            try
            {
                byte[] ByteKey = File.ReadAllBytes(LicenseFilename);

                ByteKey = DecHelper.Decrypt_License(ByteKey);

                byte[] byteName = new byte[160];
                Buffer.BlockCopy(ByteKey, 16, byteName, 0, 160);

                string userName = Encoding.UTF8.GetString(byteName);

                char[]  aray  = new char[1];
                aray[0] = (char)0;
                userName = userName.TrimEnd(aray);

                byte[] LIC_ID = new byte[4];
                Buffer.BlockCopy(ByteKey, 198, LIC_ID, 0, 4);

                // read hardware ID
                string hardware_id = Assembly.GetExecutingAssembly().GetType().Assembly.Location;
                // get drive name from directory
                hardware_id = Directory.GetDirectoryRoot(hardware_id)[0].ToString();
                ManagementObject mo = new ManagementObject("win32_logicaldisk.deviceid=\"" + hardware_id + ":\"");
                mo.Get();

                // get volume ID
                string id = mo["VolumeSerialNumber"].ToString();
                byte[] hd = Encoding.ASCII.GetBytes(id);
                hd = Obfuscation.ObfuscateHDKey(hd);

                // Example: an 8-character serial gives an 18-byte key, with byte 0 random, bytes
                // 1..4 the license ID, byte 5 random, bytes 6..13 the mixed serial and bytes
                // 14..17 random.
                byte[] newKey = new byte[4 + hd.Length + 6];

                // mix random
                Random random = new Random();
                random.NextBytes(newKey);

                // move LICENSE ID in key
                Buffer.BlockCopy(LIC_ID, 0, newKey, 1, 4);

                // move HD Name in key
                Buffer.BlockCopy(hd, 0, newKey, 6, hd.Length);

                // encrypt license
                newKey = EncHelper.Encrypt_License(newKey);

                // append checksum
                newKey = Obfuscation.AppendCheckSum(newKey);

                // verify checksum - test
                Obfuscation.isCheckSumOK(newKey);

                Name = userName;
                HardwareKey = Convert.ToBase64String(newKey);

                return true;

            }
            catch (Exception)
            {
            }
            // Any exception, such as a missing file, a failed decryption, data too short or a
            // failed WMI query, ends here and leaves Name and HardwareKey unchanged.
            return false;
        }

    }
}
