/*
 * Keeps a flat copy of a block of register words and merges register values into it. The first
 * merge sizes the block from the lowest Address to the highest Address plus register count and
 * stores that lowest Address as ModbusStartRegister. Later merges reuse this layout, so their
 * addresses must fall inside it.
 */
namespace Alrator.JALVOMEX.Core.Modbus;

public class ModbusCache
{
	public IList<ushort> Data { get; set; }

	public int ModbusStartRegister { get; set; }

	public void MergeWith(Dictionary<ModbusRegister, ModbusRegisterData> registerValues)
	{
		if (Data == null)
		{
			Data = new List<ushort>();
			// First() throws if the dictionary is empty while Data is still null.
			var minAddress = registerValues.Keys.First().Address;
			var maxAddress = minAddress;
			foreach (var key in registerValues.Keys)
			{
				if (key.Address < minAddress)
				{
					minAddress = key.Address;
				}

				if (key.Address + (key.CountOfRegisters ?? 0) > maxAddress)
				{
					maxAddress = key.Address + (key.CountOfRegisters ?? 0);
				}
			}

			ModbusStartRegister = minAddress;

			// Example: Name (Address 8, 8 registers) and Vbat (Address 31) give max 31 and min 8,
			// so 24 words, indexes 0 to 23.
			for (var i = 0; i <= maxAddress - minAddress; i++)
			{
				Data.Add(0);
			}
		}

		foreach (var (key, value) in registerValues)
		{
			if (value.RawDataArray != null && value.RawDataArray.Length > 0)
			{
				for (var i = 0; i < value.RawDataArray.Length; i++)
				{
					Data[key.Address - ModbusStartRegister + i] = value.RawDataArray[i];
				}
			}
			else
			{
				// OR-ing keeps bits already written to the same word, so two masked values sharing
				// a register combine instead of overwriting each other.
				if (value.MaskData != 0)
				{
					Data[key.Address - ModbusStartRegister] |= value.MaskData;
				}
				else
				{
					Data[key.Address - ModbusStartRegister] = value.RawData;
				}
			}
		}
	}
}
