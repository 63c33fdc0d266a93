/*
 * Exception that carries a communication error category along with an optional message and inner
 * exception. Every shorter constructor chains to the three-argument one, which passes the message
 * and inner exception to the base and stores the category.
 */
using System;

namespace Dordavo.ASP2.Library.Exceptions
{
    public class BdiCommunicationException : BdiException
    {
        public enum CommunicationErrorType
        {
            NotAcknowledge,
            Timeout,
            ProtocolError
        }


        public BdiCommunicationException(CommunicationErrorType errorType, string message, Exception innerException) :
            base(
                message, innerException)
        {
            this.ErrorType = errorType;
        }

        public BdiCommunicationException(CommunicationErrorType errorType, string message) : this(errorType, message,
            null)
        {
        }

        public BdiCommunicationException(CommunicationErrorType errorType) : this(errorType, string.Empty)
        {
        }

        public BdiCommunicationException(CommunicationErrorType errorType, Exception innerException) : this(errorType,
            string.Empty, innerException)
        {
        }

        /// <summary>
        /// Set only in the constructor, so it stays fixed for the exception's lifetime.
        /// </summary>
        public CommunicationErrorType ErrorType { get; }
    }
}
