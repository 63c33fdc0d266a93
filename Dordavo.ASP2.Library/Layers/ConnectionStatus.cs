/*
 * Connection states, starting at disconnected as zero and numbered consecutively.
 */
namespace Dordavo.ASP2.Library.Layers
{
    public enum ConnectionStatus
    {
        disconnected = 0,
        connected,
        connectedPwRequest,
        connectedAuthorized,
        AccessDenied
    }
}
