/*
 * Model of a W_COM gateway. The constructor fixes Preview and Type and takes the RF address, name,
 * RSSI and last communication. After that only Name can change.
 */
using Alrator.JALVOMEX.Core.Utils;

namespace Alrator.JALVOMEX.Core.Models;

public class W_COM : IWirelessDevice
{
	public string Name { get; set; }
	public string Preview { get; }
	public WirelessDeviceType Type { get; }
	public uint RfAddress { get; }
	public sbyte? Rssi { get; }
	public ushort? LastCommunication { get; }

	public W_COM(uint rfAddress, string name = "", sbyte? rssi = null, ushort? lastCommunication = null)
	{
		Preview = "w_com";
		Name = name;
		Type = WirelessDeviceType.W_COM;
		RfAddress = rfAddress;
		Rssi = rssi;
		LastCommunication = lastCommunication;
	}

	public void SetDefaultName(int order)
	{
		// Order 0 gives "Gateway", order 2 gives "Gateway (3)".
		Name = order == 0 ? "Gateway" : $"Gateway ({order + 1})";
	}
}
