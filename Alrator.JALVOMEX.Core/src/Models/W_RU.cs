/*
 * Model of a W_RU sensor. The constructor fixes Preview and Type and takes the RF address, name,
 * RSSI and last communication. After that only Name can change.
 */
using Alrator.JALVOMEX.Core.Utils;

namespace Alrator.JALVOMEX.Core.Models;

public class W_RU : IWirelessDevice
{
	public string Name { get; set; }
	public string Preview { get; }
	public WirelessDeviceType Type { get; }
	public uint RfAddress { get; }
	public sbyte? Rssi { get; }
	public ushort? LastCommunication { get; }

	public W_RU(uint rfAddress, string name = "", sbyte? rssi = null, ushort? lastCommunication = null)
	{
		Preview = "w_ru";
		Name = name;
		Type = WirelessDeviceType.W_RU;
		RfAddress = rfAddress;
		Rssi = rssi;
		LastCommunication = lastCommunication;
	}

	public void SetDefaultName(int order)
	{
		// These are the same default names as W_100, so a W_100 and a W_RU can both be called
		// "Sensor".
		Name = order == 0 ? "Sensor" : $"Sensor ({order + 1})";
	}
}
