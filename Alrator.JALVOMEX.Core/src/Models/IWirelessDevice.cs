/*
 * Device contract with a writable Name, a read-only type and RF address, and nullable Rssi and
 * LastCommunication values.
 */
namespace Alrator.JALVOMEX.Core.Models
{
    public interface IWirelessDevice
    {
        public string Name { get; set; }

        public string Preview { get; }

        public WirelessDeviceType Type { get; }

        public uint RfAddress { get; }

        public sbyte? Rssi { get; }

        public ushort? LastCommunication { get; }

        public void SetDefaultName(int order);
    }
}
