/*
 * Converts between nibble values 0 to 15 and their ASCII hex digits. The field classes use these
 * conversions to encode and decode the text wire format.
 */
using System;

namespace Dordavo.ASP2.Library.Fields
{
    public static class HexByteHelper
    {
            public static byte GetAsciiValue(byte rawValue)
            {
                if (rawValue < 0xA)
            {
                    return (byte)(rawValue + '0');
            }

                if (rawValue < 0x10)
            {
                    // Example: 11 + 'A' - 10 = 11 + 65 - 10 = 66, which is 'B'; written letters
                    // are always uppercase.
                    return (byte)(rawValue + 'A' - 10);
            }

                // Inputs of 16 and above throw here, and the callers turn this into ProtocolError.
                throw new ArgumentOutOfRangeException();
        }

            public static byte GetRawValue(byte asciiValue)
            {
                if (asciiValue >= '0' && asciiValue <= '9')
            {
                    return (byte)(asciiValue - '0');
            }

                // Both upper and lower case letters are accepted, so reading is more lenient than
                // writing.
                switch ((char)asciiValue)
            {
                case 'A':
                case 'a': return 10;
                case 'B':
                case 'b': return 11;
                case 'C':
                case 'c': return 12;
                case 'D':
                case 'd': return 13;
                case 'E':
                case 'e': return 14;
                case 'F':
                case 'f': return 15;
                default:
                        throw new ArgumentOutOfRangeException();
            }
        }

    }
}
