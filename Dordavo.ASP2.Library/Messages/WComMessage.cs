/*
 * Carries a 16-bit object address followed by raw data. The size byte counts only RawData, while
 * Length adds the four header bytes and the object address.
 */
using Dordavo.ASP2.Library.Fields;
using System.Collections.Generic;

namespace Dordavo.ASP2.Library.Messages
{
    public class WComMessage : MessageBase
    {
        public override ushort Length => (ushort)(this.PayloadLength + 4 + this.ObjectAddress.Length);

        public override MessageType MessageType { get; } = MessageType.WCOM;

        public override int PayloadLength => this.RawData.Length;

        public UInt16Field ObjectAddress { get; } = new UInt16Field();

        public byte[] RawData { get; set; } = new byte[0];

        public void SetPayload(List<byte> data) => this.SetPayload(data.ToArray());

        /// <summary>
        /// The array is cloned, so later changes to the caller's array do not reach the message.
        /// </summary>
        public void SetPayload(byte[] data) => this.RawData = (byte[])data.Clone();

        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            // The order on the wire is size byte, object address, then data. remainingLength is
            // passed to the address field without being reduced.
            var payloadSize = PayloadSizeHelper.DecodePayloadSize(iterator.Current);
            iterator.MoveNext();

            var result = this.ObjectAddress.Read(iterator, remainingLength);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            // Fewer bytes are copied if the buffer ends first.
            this.RawData = iterator.GetElements(payloadSize);
            iterator.MoveNextBy(payloadSize);
            return ProtocolResult.Success;
        }

        protected override ProtocolResult WriteBytes(System.Collections.Generic.IList<byte> byteList)
        {
            ObjectAddress.Write(byteList);
            foreach (byte b in this.RawData)
            {
                byteList.Add(b);
            }
            return ProtocolResult.Success;
        }
    }
}
