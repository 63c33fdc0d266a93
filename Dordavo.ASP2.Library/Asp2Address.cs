/*
 * Enumerates four address values, each stored as an uppercase ASCII letter code.
 */
namespace Dordavo.ASP2.Library
{
    public enum Asp2Address
    {
        Stg = 'B',
        Bdi = 'C',
        Bt121 = 'D',
        BtClassic = 'E'
    };
}
