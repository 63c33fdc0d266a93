/*
 * Chooses the message class from the type byte and lets that message parse itself. Writing is
 * delegated to the message entirely.
 */
using Dordavo.ASP2.Library.Fields;
using Dordavo.ASP2.Library.Messages;
using System.Collections.Generic;

namespace Dordavo.ASP2.Library.Layers
{
    public sealed class MessageLayer : LayerBase
    {
        public MessageLayer(LayerBase nextLayer) : base(nextLayer)
        {
        }
        protected override ProtocolResult ReadBytes(ref MessageBase message, Iterator<byte[]> iterator, int remainingLength)
        {
            var messageTypeField = new RawByteField();
            // First two bytes are source and destination address, so skip them
            var it = iterator.Clone();
            it.MoveNextBy(2);

            var result = messageTypeField.Read(it, remainingLength - 2);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            // A missing factory entry, reported as KeyNotFoundException, and a null result both
            // map to UnknownMessageId.
            try
            {
                message = MessageFactory.CreateMessage((MessageType)messageTypeField.Value);
            }
            catch (KeyNotFoundException)
            {
                return ProtocolResult.UnknownMessageId;
            }
            if (message == null)
            {
                return ProtocolResult.UnknownMessageId;
            }
            // The original iterator still sits at the frame start, so the message reads both
            // addresses itself and receives the full remainingLength.
            return message.Read(iterator, remainingLength);
        }

        protected override ProtocolResult WriteBytes(MessageBase message, IList<byte> byteList)
        {
            return message.Write(byteList);
        }
    }
}
