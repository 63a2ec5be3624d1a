/*
 * Register map for W_COM gateways: the baud rate, the parity in the low byte of register 5, and an
 * eight-register ASCII name.
 */
namespace Alrator.JALVOMEX.Core.Modbus;

public class W_COM_Modbus
{
	public static ModbusRegister Baudrate = new ModbusRegister(
		address: 4);
	public static ModbusRegister Parity = new ModbusRegister(
		address: 5,
		isLsb: true);
	public static ModbusRegister Name = new ModbusRegister(
		address: 9,
		needAsciiEncoding: true,
		countOfRegisters: 8);
}
