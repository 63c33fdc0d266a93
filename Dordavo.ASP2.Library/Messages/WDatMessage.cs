/*
 * Models a message with no body: Length is a fixed 4 and PayloadLength is 0. Reading only steps
 * past the size byte.
 */
using Dordavo.ASP2.Library.Fields;

namespace Dordavo.ASP2.Library.Messages
{
    public class WDatMessage : MessageBase
    {
        public override ushort Length { get; } = 4;
        public override MessageType MessageType { get; } = MessageType.WDAT;

        public override int PayloadLength { get; } = 0;

        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            // The size byte is consumed but not checked; the message carries no body.
            PayloadSizeHelper.DecodePayloadSize(iterator.Current);
            iterator.MoveNext();
            return ProtocolResult.Success;
        }

        protected override ProtocolResult WriteBytes(System.Collections.Generic.IList<byte> byteList)
        {
            // Nothing is appended, so this message contributes no bytes of its own.
            return ProtocolResult.Success;
        }
    }
}
