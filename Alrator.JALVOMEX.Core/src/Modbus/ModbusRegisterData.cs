/*
 * Holds one register value in its raw and converted forms. ModbusCache.MergeWith prefers a
 * non-empty RawDataArray, then a non-zero MaskData, then RawData.
 */
namespace Alrator.JALVOMEX.Core.Modbus;

public class ModbusRegisterData
{
	public ushort RawData { get; init; }

	public ushort[] RawDataArray { get; init; }

	public double ConvertedData { get; init; }

	public double[] ConvertedDataArray { get; init; }

	public string StringData { get; init; }

	public ushort MaskData { get; init; }
}
