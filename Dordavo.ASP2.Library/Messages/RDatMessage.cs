/*
 * Carries a raw byte payload. Its size byte counts exactly the payload, and Length adds the four
 * header bytes.
 */
namespace Dordavo.ASP2.Library.Messages
{
    public class RDatMessage : MessageBase
    {
        public override ushort Length => (ushort)(this.PayloadLength + 4);

        public override MessageType MessageType { get; } = MessageType.RDAT;

        public override int PayloadLength => this.RawData.Length;

        public byte[] RawData { get; set; } = new byte[0];

        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            if (remainingLength < 4)
            {
                return ProtocolResult.NotEnoughData;
            }

            // The size byte is decoded and stepped over, then the payload is copied. A shorter
            // buffer yields fewer bytes, and the final move stops at the last element. Example:
            // size byte 0x33 means 3 bytes.
            var payloadSize = PayloadSizeHelper.DecodePayloadSize(iterator.Current);
            iterator.MoveNext();
            this.RawData = iterator.GetElements(payloadSize);
            iterator.MoveNextBy(payloadSize);
            return ProtocolResult.Success;

        }

        protected override ProtocolResult WriteBytes(System.Collections.Generic.IList<byte> byteList)
        {
            foreach(byte b in this.RawData)
            {
                byteList.Add(b);
            }
            return ProtocolResult.Success;
        }
    }
}
