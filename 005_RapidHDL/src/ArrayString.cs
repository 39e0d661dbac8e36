/*
 * Converts a ushort array to a comma-separated list of decimal numbers and parses such a list
 * back, so for a non-empty list the two methods undo each other.
 */
using System;
using System.Text;

namespace RapidHDL
{
    class ArrayString
    {
        public static string UShortArrayToString(ushort[] data, int length)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(data[i]);
            }

            return sb.ToString();
        }

        public static ushort[] StringArrayToUShort(string sData)
        {
            String[] splitData = sData.Split(new char[] { ',' });

            ushort[] usResult = new ushort[splitData.Length];

            for(int i = 0; i < splitData.Length; i++)
            {
                // Each piece is parsed as a 32-bit unsigned number and then cast to ushort; an
                // empty piece, such as from an empty string or "1,,2", makes Convert throw.
                usResult[i] =  (ushort) System.Convert.ToUInt32(splitData[i]);
            }

            return usResult;
        }
    }
}
