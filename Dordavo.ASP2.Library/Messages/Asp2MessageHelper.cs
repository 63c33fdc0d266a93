/*
 * Builds ready-to-send WCOM messages with source address 0x45. The object id is written as a
 * 16-bit field at the front of the payload bytes, and the data follows it. The factory result is
 * cast to WComMessage, so the factory must return that type for WCOM.
 */
using Dordavo.ASP2.Library.Fields;
using System.Collections.Generic;
using System.Text;

namespace Dordavo.ASP2.Library.Messages
{
    public static class Asp2MessageHelper
    {
        public static MessageBase CreateBdiResetMessage(BdiCommandValues resetCommand)
        {
            var message = (WComMessage)MessageFactory.CreateMessage(MessageType.WCOM);
            message.DestinationAddress.Value = (byte)Asp2Address.Bdi;
            message.SourceAddress.Value = 0x45; // Computer

            var objAddress = new UInt16Field { Value = 0x1404 };
            var payload = new UInt16Field { Value = (ushort)resetCommand };

            var bytes = new List<byte>(objAddress.Length + payload.Length);
            objAddress.Write(bytes);
            payload.Write(bytes);

            message.SetPayload(bytes);
            return message;
        }

        public static WComMessage CreateWComMessage(Asp2Address destinationAddress, ushort objectId, byte[] rawData)
        {
            var message = (WComMessage)MessageFactory.CreateMessage(MessageType.WCOM);
            message.DestinationAddress.Value = (byte)destinationAddress;
            message.SourceAddress.Value = 0x45; // Computer

            var objAddress = new UInt16Field { Value = objectId };

            // rawData must not be null.
            var bytes = new List<byte>(objAddress.Length + rawData.Length);
            objAddress.Write(bytes);
            bytes.AddRange(rawData);

            message.SetPayload(bytes);
            return message;
        }
        /// <summary>
        /// The value is sent as four uppercase hexadecimal ASCII digits, not as binary. For
        /// example, 0x1A2B becomes "1A2B", which is the bytes 0x31 0x41 0x32 0x42.
        /// </summary>
        public static WComMessage CreateWComMessage(Asp2Address destinationAddress, ushort objectId, ushort data)
        {
            return CreateWComMessage(destinationAddress, objectId, Encoding.ASCII.GetBytes(data.ToString("X4")));
        }

    }
}
