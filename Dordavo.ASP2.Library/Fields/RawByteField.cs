/*
 * Field that copies one byte to and from the wire unchanged, with no hex conversion. SyncLayer
 * uses it for the framing control characters.
 */
using System.Collections.Generic;


namespace Dordavo.ASP2.Library.Fields
{
    public class RawByteField : FieldBase<byte>
    {
        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            // Returns NotEnoughData when remainingLength is below 1 and leaves the iterator
            // unmoved.
            if (remainingLength < this.Length)
            {
                return ProtocolResult.NotEnoughData;
            }

            this.Value = iterator.Current;
            iterator.MoveNext();
            return ProtocolResult.Success;
        }

        protected override ProtocolResult WriteBytes(IList<byte> byteList)
        {
            byteList.Add(this.Value);
            return ProtocolResult.Success;
        }

        // One Byte is One Byte
        public override ushort Length
        {
            get;
        } = 1;
    }
}
