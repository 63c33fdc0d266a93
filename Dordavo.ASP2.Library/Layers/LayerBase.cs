/*
 * Chains protocol layers. Each layer holds the next one, and the public Read and Write run the
 * layer's own ReadBytes or WriteBytes. Those call ReadNextLayer or WriteNextLayer to hand off
 * inward. The innermost layer has no next layer, so the hand-off there returns Success without
 * doing anything.
 */
using Dordavo.ASP2.Library.Messages;

namespace Dordavo.ASP2.Library.Layers
{
    public abstract class LayerBase
    {
        public LayerBase NextLayer { get; }

        /// <summary>
        /// The message is passed by reference so an inner layer can create it and the outer layers
        /// see the new instance.
        /// </summary>
        public ProtocolResult Read(ref MessageBase message, Iterator<byte[]> iterator, int remainingLength)
        {
            return ReadBytes(ref message, iterator, remainingLength);
        }

        public ProtocolResult Write(MessageBase message, System.Collections.Generic.IList<byte> byteList)
        {
            return WriteBytes(message, byteList);
        }

        protected ProtocolResult ReadNextLayer(ref MessageBase message, Iterator<byte[]> iterator, int remainingLength)
        {
            var result = ProtocolResult.Success;
            if (this.NextLayer != null)
            {
                result = NextLayer.Read(ref message, iterator, remainingLength);
            }
            return result;
        }

        protected ProtocolResult WriteNextLayer(MessageBase message, System.Collections.Generic.IList<byte> byteList)
        {
            var result = ProtocolResult.Success;
            if (this.NextLayer != null)
            {
                result = NextLayer.Write(message, byteList);
            }
            return result;
        }

        protected LayerBase(LayerBase nextLayer)
        {
            NextLayer = nextLayer;
        }
        protected abstract ProtocolResult ReadBytes(ref MessageBase message, Iterator<byte[]> iterator, int remainingLength);
        protected abstract ProtocolResult WriteBytes(MessageBase message, System.Collections.Generic.IList<byte> byteList);
    }
}
