/*
 * Creates byte lists, either as a copy of a byte array (empty when the array is null) or as size
 * zero bytes, the form that BinaryUtil's field accessors work on.
 */
using System.Collections.Generic;

namespace BoardPrg4.Biz.Utility
{
    public class ListOfByteUtil
    {
        public static List<byte> fromByteArray(byte[] source)
        {
            List<byte> dest = new List<byte>();
            if (source != null)
            {
                for (int counter = 0; counter < source.Length; counter++)
                {
                    dest.Add(source[counter]);
                }
            }
            return dest;
        }

        /// <summary>
        /// A size of 0 or less gives an empty list.
        /// </summary>
        public static List<byte> createEmpty(int size)
        {
            List<byte> dest = new List<byte>();
            for (int counter = 0; counter < size; counter++)
            {
                dest.Add(0x00);
            }
            return dest;
        }
    }
}
