/*
 * Register map for W_100 devices, kept as shared static ModbusRegister instances. The addresses
 * are the numbers passed to the constructor, which ModbusRegister.Address lowers by one.
 */
namespace Alrator.JALVOMEX.Core.Modbus;

public static class W_100_Modbus
{
	public static ModbusRegister ModbusId = new ModbusRegister(
		address: 1);
	public static ModbusRegister Status = new ModbusRegister(
		address: 3);
	/// <summary>
	/// Name spans registers 9 to 16 and RfKey spans 19 to 26. Each takes up to 16 characters,
	/// packed two per register.
	/// </summary>
	public static ModbusRegister Name = new ModbusRegister(
		address: 9,
		needAsciiEncoding: true,
		countOfRegisters: 8);
	public static ModbusRegister RfKey = new ModbusRegister(
		address: 19,
		needAsciiEncoding: true,
		countOfRegisters: 8);
	public static ModbusRegister RfFrequency = new ModbusRegister(
		address: 27,
		isLsb: true);
	/// <summary>
	/// Vbat and BatState share register 32. Vbat is the low byte; BatState is the high byte, masked
	/// with 15 and scaled by 10.
	/// </summary>
	public static ModbusRegister Vbat = new ModbusRegister(
		address: 32,
		isLsb: true);
	public static ModbusRegister BatState = new ModbusRegister(
		address: 32,
		isMsb: true,
		unit: "%",
		multiplicator: 10,
		mask: 15);
	public static ModbusRegister ActualTemperature = new ModbusRegister(
		address: 51,
		unit: "°C",
		multiplicator: 0.01);
	public static ModbusRegister ActualRh = new ModbusRegister(
		address: 54,
		unit: "%",
		multiplicator: 0.01);
	/// <summary>
	/// Entered values must lie in the range 4 to 180; the default is 8.
	/// </summary>
	public static ModbusRegister MeasurePeriod = new ModbusRegister(
		address: 69,
		minValue: 4,
		maxValue: 180,
		defaultValue: 8);
	public static ModbusRegister CorrectionTemperature = new ModbusRegister(
		address: 74,
		multiplicator: 0.01,
		minValue: -2000,
		maxValue: 2000,
		defaultValue: 0);
	public static ModbusRegister CorrectionRh = new ModbusRegister(
		address: 75,
		multiplicator: 0.01,
		minValue: -1000,
		maxValue: 1000,
		defaultValue: 0);
}
