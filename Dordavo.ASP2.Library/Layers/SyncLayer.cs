/*
 * Wraps a message between a start byte 0x02 and an end byte 0x03, around whatever the next layer
 * reads or writes. Reading checks the start byte, hands the rest to the next layer, measures how
 * many bytes that layer consumed, and then checks the end byte within what remains. Writing
 * appends the start byte, the next layer's bytes and the end byte. Any result other than Success
 * stops processing at once and is returned unchanged.
 */
using System.Collections.Generic;
using Dordavo.ASP2.Library.Fields;
using Dordavo.ASP2.Library.Messages;


namespace Dordavo.ASP2.Library.Layers
{
    public class SyncLayer : LayerBase
    {
        private readonly RawByteField startOfTextControlChar = new RawByteField { Value = 0x02 };
        private readonly RawByteField endOfTextControlChar = new RawByteField { Value = 0x03 };

        public SyncLayer(LayerBase nextLayer) : base(nextLayer)
        {
        }

        protected override ProtocolResult ReadBytes(ref MessageBase message, Iterator<byte[]> iterator,
            int remainingLength)
        {
            RawByteField startOfTextFromStream = new RawByteField();
            ProtocolResult result = startOfTextFromStream.Read(iterator, remainingLength);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            if (startOfTextFromStream.Value != startOfTextControlChar.Value)
            {
                return ProtocolResult.ProtocolError;
            }

            remainingLength -= startOfTextFromStream.Length;

            // The clone marks where the inner content begins. Its Distance to the advanced
            // iterator afterwards is taken as the number of bytes the next layer consumed.
            var innerStartIt = iterator.Clone();
            result = ReadNextLayer(ref message, iterator, remainingLength);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            int nrOfItems = innerStartIt.Distance(iterator);
            // Example: with 10 bytes available, the start byte takes 1 and leaves 9; if the inner
            // layer consumes 7, then 2 remain for the end byte check.
            int remainingBytes = remainingLength - nrOfItems;

            RawByteField endOfTextFromStream = new RawByteField();
            result = endOfTextFromStream.Read(iterator, remainingBytes);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            if (endOfTextFromStream.Value != endOfTextControlChar.Value)
            {
                return ProtocolResult.ProtocolError;
            }

            return ProtocolResult.Success;
        }

        protected override ProtocolResult WriteBytes(MessageBase message, IList<byte> byteList)
        {
            ProtocolResult result = startOfTextControlChar.Write(byteList);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            result = WriteNextLayer(message, byteList);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            return endOfTextControlChar.Write(byteList);
        }
    }
}
