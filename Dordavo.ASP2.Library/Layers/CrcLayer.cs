/*
 * Frames the inner layers' bytes with a CRC-16 that follows them. Reading lets the inner layers
 * parse everything except the trailing CRC field and measures how far they moved the iterator. It
 * then reads the CRC and checks it against one computed over exactly those bytes. Writing appends
 * the CRC after whatever the inner layers wrote.
 */
using Dordavo.ASP2.Library.Fields;
using Dordavo.ASP2.Library.Messages;
using System.Linq;

namespace Dordavo.ASP2.Library.Layers
{
    public class CrcLayer : LayerBase
    {
        private const ushort CrcPolynomial = 0xC867;
        private const ushort CrcInitialValue = 0xffff;
        public CrcLayer(LayerBase nextLayer) : base(nextLayer)
        {
        }

        protected override ProtocolResult ReadBytes(ref MessageBase message, Iterator<byte[]> iterator, int remainingLength)
        {
            var crcField = new UInt16Field();
            if (remainingLength < crcField.Length)
            {
                return ProtocolResult.NotEnoughData;
            }
            // The clone stays at the frame start. After the inner layers advance the shared
            // iterator, it is used to measure the consumed bytes and to read them again for the
            // CRC.
            var startIt = iterator.Clone();
            var result = base.ReadNextLayer(ref message, iterator, remainingLength - crcField.Length);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            var length = startIt.Distance(iterator);
            var restLength = remainingLength - length;
            result = crcField.Read(iterator, restLength);
            if (result != ProtocolResult.Success)
            {
                return result;
            }

            // Each call builds a fresh 256-entry table.
            var crc = new Crc16(CrcPolynomial);
            var computed = crc.Compute(startIt.GetElements(length), CrcInitialValue);
            if (computed != crcField.Value)
            {
                return ProtocolResult.CrcError;
            }
            return ProtocolResult.Success;
        }

        protected override ProtocolResult WriteBytes(MessageBase message, System.Collections.Generic.IList<byte> byteList)
        {
            // Bytes already in the list before this call are left out of the CRC.
            var payloadStartIndex = byteList.Count;
            var result = WriteNextLayer(message, byteList);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            var crc = new Crc16(CrcPolynomial);
            var bytes = byteList.Skip(payloadStartIndex).ToArray();
            var computed = crc.Compute(bytes, CrcInitialValue);

            var crcField = new UInt16Field();
            crcField.Value = computed;
            result = crcField.Write(byteList);
            if (result != ProtocolResult.Success)
            {
                return result;
            }
            return ProtocolResult.Success;
        }
    }
}
