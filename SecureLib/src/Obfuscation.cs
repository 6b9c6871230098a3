/*
 * Provides reversible in-place XOR mixing of byte arrays, plus a one-byte XOR checksum that is
 * appended and later verified.
 */
namespace SecureLib
{
    internal static class Obfuscation
    {
   
        internal static byte[] ObfuscateHDKey(byte[] key)
        {
            // Each byte is XORed with its successor, and the last with the already changed first
            // byte, so [a,b,c] becomes [a^b, b^c, c^a^b].
            for (int i = 0; i < key.Length; i++)
            {
                int idx2 = i == key.Length - 1 ? 0 : i + 1;
                key[i] = (byte)(key[i] ^ key[idx2]);
            }

            return key;
        }

        internal static byte[] UnobfuscateHDKey(byte[] key)
        {
            // Walking backwards undoes the mixing: c^a^b XOR a^b gives c, then b^c XOR c gives b,
            // then a^b XOR b gives a.
            for (int i = key.Length - 1; i >= 0; i--)
            {
                int idx2 = i == key.Length - 1 ? 0 : i + 1;
                key[i] = (byte)(key[i] ^ key[idx2]);
            }
            return key;
        }

        // append checksum (last byte)
        internal static byte[] AppendCheckSum(byte[] original)
        {
            byte[] newArray = new byte[original.Length + 1];

            for (int i = 0; i < original.Length; i++)
            {
                newArray[i] = original[i];
                // The last slot starts at zero, so it ends as the XOR of all input bytes; empty
                // input yields [0].
                newArray[newArray.Length - 1] ^= original[i];
            }



            return newArray;
        }

        // do checksum calculation
        internal static bool isCheckSumOK(byte[] byteCheckSum)
        {
            byte checksumByte = 0x00;

            for (int i = 0; i < byteCheckSum.Length - 1; i++)
            {
                checksumByte ^= byteCheckSum[i];
            }

            // An empty array throws IndexOutOfRangeException here.
            return checksumByte == byteCheckSum[byteCheckSum.Length - 1];
        }

    }
}
