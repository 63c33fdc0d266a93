/*
 * Holds a reply whose body is a single UInt16 error code. Reading steps past the size byte and
 * then reads the code, and writing emits only the code.
 */
using Dordavo.ASP2.Library.Fields;


namespace Dordavo.ASP2.Library.Messages
{
    public class RWErrorMessage : MessageBase
    {
        /// <summary>
        /// PayloadLength is fixed at 4, so Length is always 8.
        /// </summary>
        public override ushort Length => (ushort)(PayloadLength + 4);
        public override MessageType MessageType { get; } = MessageType.ERROR;

        public override int PayloadLength { get; } = 4;
        public UInt16Field ErrorCode { get; } = new UInt16Field();

        protected override ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength)
        {
            // The decoded size is not used; the body is always one UInt16 error code.
            PayloadSizeHelper.DecodePayloadSize(iterator.Current);
            iterator.MoveNext();

            return this.ErrorCode.Read(iterator, remainingLength);
        }

        protected override ProtocolResult WriteBytes(System.Collections.Generic.IList<byte> byteList)
        {
            return this.ErrorCode.Write(byteList);
        }
    }
}
