/*
 * Device kinds numbered 0x00 to 0x02, with Unknown set to 0xFF.
 */
namespace Alrator.JALVOMEX.Core.Models
{
    public enum WirelessDeviceType
    {
        W_COM = 0x00,
        W_100 = 0x01,
        W_RU = 0x02,
        Unknown = 0xFF
    }
}
