/*
 * Has no fields beyond the common header, so reading and writing add nothing after it. Length,
 * MessageType and PayloadLength are never assigned, so they keep their default values.
 */
namespace Dordavo.ASP2.Library.Messages
{
    public class TCnfMessage : MessageBase
    {
        public override ushort Length { get; }
        public override MessageType MessageType { get; }

        public override int PayloadLength { get; }

        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            return ProtocolResult.Success;
        }

        protected override ProtocolResult WriteBytes(System.Collections.Generic.IList<byte> byteList)
        {
            return ProtocolResult.Success;
        }
    }
}
