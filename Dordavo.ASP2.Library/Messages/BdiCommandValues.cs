/*
 * Two 16-bit command codes: Reset is 0 and BootloaderReset is 1.
 */
namespace Dordavo.ASP2.Library.Messages
{
    public enum BdiCommandValues
    {
        Reset = 0x0000,
        BootloaderReset = 0x0001
    }

}
