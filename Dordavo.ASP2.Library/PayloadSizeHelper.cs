/*
 * Maps payload sizes to and from a single byte. Sizes 0 to 75 are offset by 48, and larger ones
 * round up to a power-of-two bucket, so decoding is exact only up to 75. For example, 100 encodes
 * as 0x7C and decodes as 128.
 */
using System;

namespace Dordavo.ASP2.Library
{
    public static class PayloadSizeHelper
    {
        public static int DecodePayloadSize(byte payloadSize)
        {
            if(payloadSize > 0x7F)
            {
                throw new ArgumentOutOfRangeException("payloadSize", "payload size exceeds 0x7F");
            }
            if (payloadSize < 0x7C)
            {
                return payloadSize - 48;
            }
            // Bytes 0x7C to 0x7F decode to 128, 256, 512 and 1024. Bytes below 48 decode to
            // negative numbers.
            return 128 << (payloadSize - 124);
        }

        public static byte EncodeSize(int size)
        {
            if(size > 1024)
            {
                throw new ArgumentOutOfRangeException("size", "Size exceeds 1024");
            }
            if (size < 0x4C)
            {
                return (byte)(size + 48);
            }
            else if (size <= 0x80)
            {
                return 0x7c;
            }
            else if (size <= 0x100)
            {
                return 0x7d;
            }
            else if(size <= 0x200)
            {
                return 0x7e;
            }
            return 0x7F;
        }
    }

}
