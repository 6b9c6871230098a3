/*
 * Checks that a license file was made for this machine. It decrypts the file with the license
 * settings and compares the text at its start with the WMI volume serial of a drive. On a match it
 * returns the buyer name stored after that text.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Management;

namespace SecureLib
{
    internal static class LockValidation
    {
         internal static bool isValid(out string buyerName, string filename)
        {
            byte[] ByteKey = null;
            buyerName = "";

            if (File.Exists(filename))
            {
                ByteKey = File.ReadAllBytes(filename);
            }
            else
            {
                return false;
            }


            try
            {
                ByteKey = DecHelper.Decrypt_License(ByteKey);

                int idx = 0;
                // The serial ends at the first zero byte, and idx becomes its length; if the first
                // 500 bytes hold no zero, idx stays 500. Example: 1A2B3C4D followed by a zero
                // gives idx 8.
                for (idx = 0; idx < 500; idx++)
                {
                    if (ByteKey[idx] == 0)
                    {
                        break;
                    }

                }

                byte[] keyHD = new byte[idx];
                Buffer.BlockCopy(ByteKey, 0, keyHD, 0, keyHD.Length);

                string hardwareKey = Encoding.ASCII.GetString(keyHD);

                // read hardware ID
                string hardware_id = Assembly.GetExecutingAssembly().GetType().Assembly.Location;
                // get drive name from directory
                hardware_id = Directory.GetDirectoryRoot(hardware_id)[0].ToString();
                ManagementObject mo = new ManagementObject("win32_logicaldisk.deviceid=\"" + hardware_id + ":\"");
                mo.Get();

                // get volume ID
                string id = mo["VolumeSerialNumber"].ToString();

                if (id != hardwareKey)
                {
                    return false;
                }


                byte[] buyer_cn = new byte[160];
                // The name starts right after the zero terminator, at idx+1 (9 in the example);
                // data too short to hold 160 bytes there throws, which ends in false.
                Buffer.BlockCopy(ByteKey, keyHD.Length + 1, buyer_cn, 0, 160);

                buyerName = Encoding.UTF8.GetString(buyer_cn);
                
               char[]  aray  = new char[1];
                aray[0] = (char)0;
                buyerName = buyerName.TrimEnd( aray);

                return true;
            }
            catch (Exception)
            {
            }
            // Reached on any exception, with buyerName left empty.
            return false;
        }


    }
}
