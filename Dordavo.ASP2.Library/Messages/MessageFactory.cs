/*
 * Maps a MessageType to a message class and creates an instance by reflection, giving callers a
 * new, empty message to read into or fill. The lookup table is built once and only read
 * afterwards. An unmapped type surfaces as KeyNotFoundException naming the type, while a failing
 * constructor yields null.
 */
using System;
using System.Collections.Generic;

namespace Dordavo.ASP2.Library.Messages
{
    public static class MessageFactory
    {
        /// <summary>
        /// An unmapped type throws KeyNotFoundException. A constructor failure returns null
        /// instead, and callers must check for it.
        /// </summary>
        public static MessageBase CreateMessage(MessageType messageType)
        {
            Type type = null;
            try
            {
                // The indexer throws on a missing key; the catch rethrows with the requested type
                // in the text and keeps the original as the inner exception.
                type = typeLookupTable[messageType];
            }
            catch (KeyNotFoundException e)
            {
                throw new KeyNotFoundException(string.Format("The given message type ({0}) is not implemented.", messageType), e);
            }

            MessageBase message = null;
            try
            {
                // Each call creates a new instance, so two callers never share a message object.
                message = (MessageBase)Activator.CreateInstance(type);
            }
            catch (Exception)
            {
            }
            return message;
        }

        /// <summary>
        /// Every type listed here needs a public parameterless constructor for Activator.
        /// </summary>
        private static Dictionary<MessageType, Type> typeLookupTable = new Dictionary<MessageType, Type>()
        {
            {
                MessageType.RCOM, typeof(RComMessage)
            },
            {
                MessageType.RDAT, typeof(RDatMessage)
            },
            {
                MessageType.WCOM, typeof(WComMessage)
            },
            {
                MessageType.WDAT, typeof(WDatMessage)
            },
            {
                MessageType.ERROR,   typeof(RWErrorMessage)
            },
            {
                MessageType.TCOM, typeof(TComMessage)
            },
            {
                MessageType.TCNF, typeof(TCnfMessage)
            }
        };

    }
}
