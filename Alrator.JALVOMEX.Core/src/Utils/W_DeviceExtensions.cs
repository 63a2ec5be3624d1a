/*
 * Classifies an RF address by its leading significant hex digit: 0x8001A2B3 starts with '8', so
 * IsW_COM returns true.
 */
namespace Alrator.JALVOMEX.Core.Utils
{
    public static class W_DeviceExtensions
    {
        public static bool IsW_COM(this uint rfAddress) =>
            rfAddress.ToString("X").ToLower()[0] == '8';
        public static bool IsW_RU(this uint rfAddress) =>
            rfAddress.ToString("X").ToLower()[0] == '2';
        public static bool IsW_100(this uint rfAddress) =>
            rfAddress.ToString("X").ToLower()[0] == 'a';
    }
}
