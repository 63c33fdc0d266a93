/*
 * Declares an exception type whose constructors only pass the message and inner exception to the
 * base class.
 */
using System;

namespace Dordavo.ASP2.Library.Exceptions
{
    public class BdiException : Exception
    {
        public BdiException(string message, Exception innerException) : base(message, innerException) { }
        public BdiException(string message) : base(message) { }
        public BdiException() { }

    }
}
