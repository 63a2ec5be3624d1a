/*
 * Model of a W_100 wireless sensor. The constructor fixes Preview and Type and takes the RF
 * address, name, RSSI and last communication. After that only Name can change.
 */
using Alrator.JALVOMEX.Core.Utils;

namespace Alrator.JALVOMEX.Core.Models;

public class W_100 : IWirelessDevice
{
	public string Name { get; set; }
	public string Preview { get; }
	public WirelessDeviceType Type { get; }
	public uint RfAddress { get; }
	public sbyte? Rssi { get; }
	public ushort? LastCommunication { get; }

	public W_100(uint rfAddress, string name = "", sbyte? rssi = null, ushort? lastCommunication = null)
	{
		Preview = "w_100";
		Name = name;
		Type = WirelessDeviceType.W_100;
		RfAddress = rfAddress;
		Rssi = rssi;
		LastCommunication = lastCommunication;
	}

	public void SetDefaultName(int order)
	{
		// Order 0 gives "Sensor", order 1 gives "Sensor (2)", so the numbering starts at two.
		Name = order == 0 ? "Sensor" : $"Sensor ({order + 1})";
	}
}
