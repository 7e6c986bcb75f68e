/*
 * Encodes text as pairs of lowercase letters and decodes such pairs back, so the two static
 * methods reverse each other for ASCII input. Characters outside ASCII become '?' before encoding.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RenraZo
{
    public class Sifrele
    {
        public static string DBTencrypt(String gelen)
        {
            byte[] bytesUnicode = Encoding.ASCII.GetBytes(gelen); ;
            List<byte> listByte = new List<byte>();

            foreach (byte chrCode in bytesUnicode)
            {
                // Each byte becomes its quotient and remainder by 25, each offset to 'a'. For
                // example, 'A' (65) gives 2 and 15, which become "cp".
                int i = chrCode / 25;
                listByte.Add(byte.Parse((i + 97).ToString()));
                listByte.Add(byte.Parse((chrCode % 25 + 97).ToString()));
            }
            int b = listByte.Count;
            byte[] bytesUnicode2 = new byte[b];
            for (int j = 0; j < b; j++)
            {
                bytesUnicode2[j] = listByte[j];
            }
            return Encoding.ASCII.GetString(bytesUnicode2);
        }

        public static string DBTdecrypt(String gelen)
        {
            byte[] bytesUnicode = Encoding.ASCII.GetBytes(gelen);
            byte[] bytesUnicode2 = new byte[bytesUnicode.Length / 2];
            int k = 0;

            // An odd trailing character is dropped by the integer division.
            for (int i = 0; i < bytesUnicode.Length / 2; i++)
            {
                // "cp" gives (99-97)*25 + (112-97) = 65, which is 'A'; a pair outside the
                // encoder's range can exceed 255 or go below zero, and then byte.Parse throws.
                bytesUnicode2[i] = byte.Parse(((bytesUnicode[k] - 97) * 25 + bytesUnicode[k + 1] - 97).ToString());
                k = k + 2;
            }

            return Encoding.ASCII.GetString(bytesUnicode2);
        }
    }
}
