/*
 * Describes one device register: its address, byte half, unit, scaling, mask, allowed range and
 * length. It also turns entered text into ModbusRegisterData. IsRegisterDataValid checks the text
 * before CreateRegisterData converts it. Single values are parsed as doubles and converted by the
 * Utils extension methods. Multi-register text is packed into a fixed-size word array.
 */
using System.Text;
using Alrator.JALVOMEX.Core.Utils;

namespace Alrator.JALVOMEX.Core.Modbus;

public class ModbusRegister
{
	private readonly int _address;

	public ModbusRegister(
		int address,
		bool isLsb = false,
		bool isMsb = false,
		string unit = "",
		double? multiplicator = null,
		ushort? mask = null,
		short? minValue = null,
		short? maxValue = null,
		bool? needAsciiEncoding = false,
		short? defaultValue = null,
		int? countOfRegisters = null)
	{
		_address = address;
		IsLsb = isLsb;
		IsMsb = isMsb;
		Unit = unit;
		Multiplicator = multiplicator;
		Mask = mask;
		MinValue = minValue;
		MaxValue = maxValue;
		NeedAsciiEncoding = needAsciiEncoding;
		DefaultValue = defaultValue;
		CountOfRegisters = countOfRegisters;
	}

	/// <summary>
	/// The stored number minus one, so a register declared at 9 is used at offset 8 by ModbusCache.
	/// </summary>
	public int Address => _address - 1;

	public bool IsLsb { get; }

	public bool IsMsb { get; }

	public string Unit { get; }

	public double? Multiplicator { get; }

	public ushort? Mask { get; }

	public short? MinValue { get; }

	public short? MaxValue { get; }

	public bool? NeedAsciiEncoding { get; }

	public short? DefaultValue { get; }

	public int? CountOfRegisters { get; }

	/// <summary>
	/// Multi-register values only check length, two ASCII characters per register, so 8 registers
	/// accept 1 to 16 characters; without ASCII packing a character takes a whole register. Single
	/// values are range-checked after scaling, not as typed.
	/// </summary>
	public bool IsRegisterDataValid(string data)
	{
		if (CountOfRegisters != null)
		{
			return data.Length > 0 && data.Length <= CountOfRegisters * (NeedAsciiEncoding == true ? 2 : 1);
		}

		if (!double.TryParse(data, out var result))
		{
			return false;
		}

		var convertedValue = result.ConvertToSignedRawWithoutShift(this);
		if (MinValue != null && convertedValue < MinValue)
		{
			return false;
		}

		if (MaxValue != null && convertedValue > MaxValue)
		{
			return false;
		}

		return true;
	}

	public ModbusRegisterData CreateRegisterData(string data)
	{
		if (CountOfRegisters == null)
		{
			if (double.TryParse(data, out var value))
			{
				return new ModbusRegisterData
				{
					RawData = value.ConvertToRaw(this),
				};
			}

			// Unparsable text gives null instead of throwing, so callers must check the result.
			return null;
		}

		// The array always has CountOfRegisters words; words the text does not reach stay zero.
		var arr = new ushort[CountOfRegisters.Value];
		if (NeedAsciiEncoding == true)
		{
			var valAsAscii = Encoding.ASCII.GetBytes(data);
			var asciiCharacterCounter = 0;
			var arrCounter = 0;
			while (asciiCharacterCounter < data.Length && arrCounter < CountOfRegisters.Value)
			{
				// An even character index fills the low byte and an odd one the high byte, then
				// moves on to the next register, so "AB" becomes 0x4241. Text longer than two
				// characters per register is cut off by the loop bound.
				if (asciiCharacterCounter % 2 == 0)
				{
					arr[arrCounter] = valAsAscii[asciiCharacterCounter];
				}
				else
				{
					arr[arrCounter] += (ushort)(valAsAscii[asciiCharacterCounter] << 8);
					arrCounter++;
				}

				asciiCharacterCounter++;
			}
		}
		else
		{
			// Without ASCII packing, each UTF-16 character code fills a whole register.
			for (var i = 0; i < data.Length; i++)
			{
				arr[i] = data[i];
			}
		}

		return new ModbusRegisterData
		{
			RawDataArray = arr,
		};
	}
}
