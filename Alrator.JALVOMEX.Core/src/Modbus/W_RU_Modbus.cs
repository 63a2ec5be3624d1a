/*
 * Register map for W_RU devices. It follows the W_100 layout with these differences: RfFrequency
 * sits in the high byte instead of the low byte, and MeasurePeriod is the high byte of register 68
 * with range 10 to 180 and default 30. It also adds a CO2 reading at 55 and a CO2 correction at
 * 76.
 */
namespace Alrator.JALVOMEX.Core.Modbus;

public static class W_RU_Modbus
{
	public static ModbusRegister ModbusId = new ModbusRegister(
		address: 1);
	public static ModbusRegister Status = new ModbusRegister(
		address: 3);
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
		isMsb: true);
	public static ModbusRegister Vbat = new ModbusRegister(
		address: 32,
		isLsb: true);
	/// <summary>
	/// Shares register 32 with Vbat: Vbat takes the low byte and BatState the high byte.
	/// </summary>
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
	public static ModbusRegister ActualCo2 = new ModbusRegister(
		address: 55,
		unit: "ppm");
	public static ModbusRegister MeasurePeriod = new ModbusRegister(
		address: 68,
		isMsb: true,
		minValue: 10,
		maxValue: 180,
		defaultValue: 30);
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
	/// <summary>
	/// This register has no multiplicator, unlike the temperature and humidity corrections.
	/// </summary>
	public static ModbusRegister CorrectionCo2 = new ModbusRegister(
		address: 76,
		minValue: -1000,
		maxValue: 1000,
		defaultValue: 0);
}
