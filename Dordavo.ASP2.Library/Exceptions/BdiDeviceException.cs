/*
 * Exception carrying a 16-bit error code fixed at construction; the one-argument constructor
 * passes an empty message.
 */
using System;

namespace Dordavo.ASP2.Library.Exceptions
{
    public class BdiDeviceException : BdiException
    {
        public BdiDeviceException(UInt16 errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }

        public BdiDeviceException(UInt16 errorCode) : this(errorCode, string.Empty)
        {
        }

        public UInt16 ErrorCode { get; }
    }
}
