/*
 * Field holding a value from 0 to 15, sent on the wire as one ASCII hex digit. Reading converts
 * the current byte with HexByteHelper.GetRawValue, and writing converts back with GetAsciiValue.
 * Non-hex input throws ArgumentOutOfRangeException, which both directions return as ProtocolError.
 */
using System;
using System.Collections.Generic;


namespace Dordavo.ASP2.Library.Fields
{
    

    public class ByteField : FieldBase<Byte>
    {
        Byte value;
        public ByteField() : base() { }

        public override Byte Value
        {
            get { return this.value; }
            set
            {
                // Only one hex digit fits in the single wire byte, so 16 and above are rejected.
                if (value > 0x0f)
                    throw new ArgumentOutOfRangeException();
                this.value = value;
            }
        }

        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            // Length is 1, so a remainingLength of 0 or less yields NotEnoughData without touching
            // the iterator.
            if (remainingLength < this.Length)
            {
                return ProtocolResult.NotEnoughData;
            }

            try
            {
                // Example: byte 'c' becomes 12. The iterator advances only after a successful
                // conversion, so on error it stays on the bad byte.
                this.Value = HexByteHelper.GetRawValue(iterator.Current);
                iterator.MoveNext();
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return ProtocolResult.ProtocolError;
            }

            return ProtocolResult.Success;
        }

        protected override ProtocolResult WriteBytes(IList<byte> byteList)
        {
            try
            {
                byteList.Add(HexByteHelper.GetAsciiValue(this.Value));
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return ProtocolResult.ProtocolError;
            }
            return ProtocolResult.Success;
        }

        // 1 ASCII-value for 4 Bits
        public override ushort Length
        {
            get;
        } = 1;
    }
}
