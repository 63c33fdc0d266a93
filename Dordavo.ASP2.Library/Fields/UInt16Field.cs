using System;
using System.Collections.Generic;

namespace Dordavo.ASP2.Library.Fields
{
    /// <summary>
    /// A 16-bit value sent as four uppercase hex characters, most significant digit first. Example:
    /// 0x1A2F is sent as "1A2F".
    /// </summary>
    public class UInt16Field : FieldBase<UInt16>
    {
        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            if (remainingLength < this.Length)
            {
                return ProtocolResult.NotEnoughData;
            }


            // Convert the four ASCII bytes to a sixteen bit value
            try
            {
                for (int i = 0; i < this.Length; i++)
                {
                    // Each step shifts in four bits. The value is not reset first, so earlier bits
                    // shift past bit 15 and are dropped after four digits. A non-hex character
                    // throws inside GetRawValue, and that exception becomes ProtocolError.
                    this.Value = (UInt16)((this.Value << 4) | HexByteHelper.GetRawValue(iterator.Current));
                    iterator.MoveNext();
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return ProtocolResult.ProtocolError;
            }
            return ProtocolResult.Success;
        }

        protected override ProtocolResult WriteBytes(IList<byte> byteList)
        {
            UInt16 shiftedValue = this.Value;
            for (int i = 0; i < this.Length; i++)
            {
                // Takes the top nibble, then shifts left so the next nibble moves into place.
                byte digit = HexByteHelper.GetAsciiValue((byte)((shiftedValue & 0xf000) >> 12));
                byteList.Add(digit);
                shiftedValue = (UInt16)(shiftedValue << 4);
            }

            return ProtocolResult.Success;
        }


        // 4 ASCII-values for 16 Bits
        public override ushort Length
        {
            get;
        } = 4;
    }
}
