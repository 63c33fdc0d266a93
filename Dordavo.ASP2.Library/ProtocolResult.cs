/*
 * Outcome codes for reading and writing; Success is zero, and error codes follow.
 */
namespace Dordavo.ASP2.Library
{
    public enum ProtocolResult
    {
        Success = 0,
        NotEnoughData,
        InvalidMessageData,
        UnknownMessageId,
        ProtocolError,
        CrcError
    }
}
