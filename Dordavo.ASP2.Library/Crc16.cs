/*
 * Computes a table-driven, most-significant-bit-first 16-bit CRC. The constructor builds a
 * 256-entry table from the generator polynomial once, and each Compute call folds bytes through
 * that table. The string overload encodes the text as ASCII and then uses the byte overload.
 */
using System;
using System.Text;

namespace Dordavo.ASP2.Library
{
    public class Crc16
    {
        public Crc16(ushort generatorPolynomial)
        {
            this.lookupTable = CalculateTable(generatorPolynomial);
        }
        /// <summary>
        /// Each entry is the CRC of one byte value placed in the high byte and shifted through
        /// eight division steps. Example: entry 1 starts at 0x0100 and reaches 0x8000 after seven
        /// plain shifts. The eighth shift clears it and XORs in the polynomial, so entry 1 equals
        /// the polynomial.
        /// </summary>
        public static ushort[] CalculateTable(ushort generatorPolynomial)
        {
            var table = new ushort[256];

            for (int i = 0; i < 256; ++i)
            {
                ushort value = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    if ((value & 0x8000) != 0)
                    {
                        value <<= 1;
                        value ^= generatorPolynomial;
                    }
                    else
                    {
                        value <<= 1;
                    }
                }
                table[i] = value;
            }
            return table;
        }
        public ushort Compute(byte[] bytes, ushort initialValue = 0)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            ushort crc = initialValue;
            foreach (var b in bytes)
            {
                // The high byte of the running CRC, XORed with the input byte, selects the table
                // entry. An empty array returns initialValue unchanged.
                var index = (byte)((crc >> 8) ^ b);
                crc = (ushort)((crc << 8) ^ lookupTable[index]);
            }
            return crc;
        }

        public ushort Compute(string @string, ushort initialValue = 0)
        {
            if (@string == null)
            {
                throw new ArgumentNullException();
            }
            if (@string.Length == 0)
            {
                return initialValue;
            }
            return Compute(Encoding.ASCII.GetBytes(@string), initialValue);
        }

        private readonly ushort[] lookupTable;
    }

}
