/*
 * Abstract base for typed protocol fields. The public Read and Write only forward to the
 * subclass's ReadBytes and WriteBytes, which report a ProtocolResult. Length gives the wire size.
 */
using System.Collections.Generic;


namespace Dordavo.ASP2.Library.Fields
{
    

    public abstract class FieldBase<T>
    {
        public abstract ushort Length
        {
            get;
        }

        protected abstract ProtocolResult ReadBytes(Iterator<byte[]> iterator, int remainingLength);

        protected abstract ProtocolResult WriteBytes(IList<byte> byteList);

        protected FieldBase()
        {
        }

        /// <summary>
        /// This goes through the virtual Value setter, so a subclass's range check also runs here.
        /// </summary>
        protected FieldBase(T value)
        {
            this.Value = value;
        }

        public virtual T Value
        {
            get;

            set;
        }

        public ProtocolResult Read(Iterator<byte[]> iterator, int remainingLength)
        {
            return this.ReadBytes(iterator, remainingLength);
        }

        public ProtocolResult Write(IList<byte> byteList)
        {
            return this.WriteBytes(byteList);
        }
    }
}
