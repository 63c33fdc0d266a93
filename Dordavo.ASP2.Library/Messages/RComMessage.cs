/*
 * Models a message whose body is a two-byte object address and no payload, with a fixed Length of
 * 8. Reading takes the size byte, requires it to decode to zero, and then reads the address.
 * Writing emits only the address.
 */
using Dordavo.ASP2.Library.Fields;

namespace Dordavo.ASP2.Library.Messages
{
    public class RComMessage : MessageBase
    {
        public override ushort Length { get; } = 8;
        public override MessageType MessageType { get; } = MessageType.RCOM;
        public override int PayloadLength { get; } = 0;

        public UInt16Field ObjectAddress { get; } = new UInt16Field();
        /// <summary>
        /// The size byte must decode to 0; any other value is rejected as ProtocolError before the
        /// address is read.
        /// </summary>
        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            var payload = new RawByteField();
            // The first body byte is the encoded payload size; a failed read returns the field's
            // result unchanged.
            var result = payload.Read(iterator, remainingLength);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            if (PayloadSizeHelper.DecodePayloadSize(payload.Value) != this.PayloadLength)
            {
                return ProtocolResult.ProtocolError;
            }
            // The address is given the remaining length minus the one size byte already consumed.
            return this.ObjectAddress.Read(iterator, remainingLength - payload.Length);
        }
        protected override ProtocolResult WriteBytes(System.Collections.Generic.IList<byte> byteList)
        {
            return this.ObjectAddress.Write(byteList);
        }
    }
}
