/*
 * Defines the frame every message shares: source address, destination address, a type byte and an
 * encoded size byte. Each subclass then reads and writes its own bytes after that header. Read and
 * Write handle the common header and then call the subclass's ReadBytes or WriteBytes. Dispatch
 * hands the message to a handler according to its runtime type.
 */
using Dordavo.ASP2.Library.Fields;

namespace Dordavo.ASP2.Library.Messages
{
    public abstract class MessageBase
    {
        /// <summary>
        /// Each access returns a new instance. Reading it throws NotSupportedException, and writing
        /// it fails with ProtocolError after the common header bytes are already appended.
        /// </summary>
        public static MessageBase EmptyMessage
        {
            get
            {
                return new EmptyMessageBase();
            }
        }
        private sealed class EmptyMessageBase : MessageBase
        {
            public override ushort Length { get; } = 0;

            public override MessageType MessageType { get; } = MessageType.RCOM;

            public override int PayloadLength { get; } = PayloadSizeHelper.EncodeSize(0);

            protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
            {
                throw new System.NotSupportedException();
            }

            protected override ProtocolResult WriteBytes(System.Collections.Generic.IList<byte> byteList)
            {
                return ProtocolResult.ProtocolError;
            }
        }

        /// <summary>
        /// The dynamic cast makes the runtime choose the Handle overload that matches the concrete
        /// message type. A null handler does nothing.
        /// </summary>
        public void Dispatch(IHandler handler)
        {
            handler?.Handle((dynamic)this);
        }

        public ProtocolResult Read(Iterator<byte[]> iterator, int remainingLength)
        {
            var result = this.SourceAddress.Read(iterator, remainingLength);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            remainingLength -= this.SourceAddress.Length;

            result = this.DestinationAddress.Read(iterator, remainingLength);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            // remainingLength drops by one for the type byte and one for the size byte. Only the
            // type byte is stepped over here, because subclasses decode iterator.Current as the
            // size byte themselves.
            remainingLength--; // readMessageType
            remainingLength--; // readPayloadLength
            iterator.MoveNextBy(1); //Move to payload
            return ReadBytes(iterator, remainingLength);
        }

        /// <summary>
        /// Appends to byteList without clearing it. If a step fails, the bytes written so far stay
        /// in the list.
        /// </summary>
        public ProtocolResult Write(System.Collections.Generic.IList<byte> byteList)
        {
            var result = this.SourceAddress.Write(byteList);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            result = this.DestinationAddress.Write(byteList);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            var messageType = new RawByteField()
            {
                Value = (byte)this.MessageType
            };
            result = messageType.Write(byteList);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            // The size byte encodes PayloadLength, not Length, so the header and any other fields
            // are not counted in it.
            var payload = new RawByteField()
            {
                Value = PayloadSizeHelper.EncodeSize(this.PayloadLength)
            };
            result = payload.Write(byteList);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            return WriteBytes(byteList);
        }

        protected MessageBase()
        {

        }

        public RawByteField SourceAddress { get; } = new RawByteField();
        public RawByteField DestinationAddress { get; } = new RawByteField();
        public abstract ushort Length { get; }
        public abstract MessageType MessageType { get; }
        public abstract int PayloadLength { get; }
        protected abstract ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength);
        protected abstract ProtocolResult WriteBytes(System.Collections.Generic.IList<byte> byteList);
    }
}
