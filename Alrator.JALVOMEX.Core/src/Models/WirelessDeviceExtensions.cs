/*
 * Turns a map of RF addresses to names into device models, choosing each type from address checks.
 * The W_COM check runs first, then W_100, then W_RU. Addresses matching none are skipped.
 */
using Alrator.JALVOMEX.Core.Utils;

namespace Alrator.JALVOMEX.Core.Models;

public static class WirelessDeviceExtensions
{
	public static IList<IWirelessDevice> ToWirelessDevices(this IDictionary<uint, string> devices)
	{
		IList<IWirelessDevice> wirelessDevices = new List<IWirelessDevice>();
		foreach (var (address, name) in devices)
		{
			if (address.IsW_COM())
			{
				wirelessDevices.Add(new W_COM(address, name));
			}
			else if (address.IsW_100())
			{
				wirelessDevices.Add(new W_100(address, name));
			}
			else if (address.IsW_RU())
			{
				wirelessDevices.Add(new W_RU(address, name));
			}
		}

		return wirelessDevices;
	}
}
