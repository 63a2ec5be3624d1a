using Alrator.JALVOMEX.Core.Modbus;
using System;
using System.Linq;

namespace Alrator.JALVOMEX.Core.Utils
{
    public static class ModbusExtensions
    {
        /// <summary>
        /// Gets MSB from the short value
        /// </summary>
        public static byte GetMsb(this short data) => (byte)(data >> 8);
        /// <summary>
        /// Gets MSB from the ushort value
        /// </summary>
        public static byte GetMsb(this ushort data) => (byte)(data >> 8);
        /// <summary>
        /// Gets LSB from the short value
        /// </summary>
        public static byte GetLsb(this short data) => (byte)data;
        /// <summary>
        /// Gets LSB from the ushort value
        /// </summary>
        public static byte GetLsb(this ushort data) => (byte)data;
        /// <summary>
        /// Appends LSB to the MSB
        /// </summary>
        public static ushort AppendLsb(this byte data, byte lsb) => (ushort)((data << 8) + lsb);
        /// <summary>
        /// Gets bit in the value with the specific index.
        /// </summary>
        public static bool GetBit(this ushort data, int index) => (data & (1 << index)) != 0;
        /// <summary>
        /// Sets bit in the value with the specific index.
        /// </summary>
        public static ushort SetBit(this ushort data, bool bit, int index)
        {
            int result = data;
            if (bit)
                result |= 1 << index;
            else
                result &= ~(1 << index);

            return (ushort)result;
        }
        /// <summary>
        /// Convert raw register value to the display value
        /// </summary>
        /// <param name="register"> Related modbus register </param>
        public static double ConvertFromRaw(this ushort data, ModbusRegister register)
        {
            // Only one of the two halves is used; IsMsb takes priority when both are set.
            if (register.IsMsb) data = data.GetMsb();
            else if (register.IsLsb) data = data.GetLsb();

            // The mask is applied after the byte is picked, so it works on the 8-bit value.
            if (register.Mask.HasValue) data &= register.Mask.Value;

            // Reading it as a signed 16-bit value means 0xFFFF shows as -1. A value taken from one
            // byte is at most 255, so it never goes negative.
            double result = unchecked((short)data);

            if (register.Multiplicator.HasValue)
            {
                result = unchecked((short)data) * register.Multiplicator.Value;
            }

            // This truncates toward zero to two decimal places, for example 12.349 becomes 12.34
            // and -1.239 becomes -1.23.
            result = (int)(result * 100) / 100d;

            return result;
        }
        public static ushort ConvertToRaw(this double data, ModbusRegister register)
        {
            // This undoes ConvertFromRaw. Example: 21.5 with multiplicator 0.1 gives 215.
            if (register.Multiplicator.HasValue)
                data /= register.Multiplicator.Value;

            // The cast truncates the fraction, so 214.99 becomes 214.
            ushort result = (ushort)data;
            if (register.IsMsb)
                data = (ushort)(result << 8);
            else if (register.IsLsb)
                data = result.GetLsb();

            return (ushort)data;
        }
        public static short ConvertToSignedRaw(this double data, ModbusRegister register)
        {
            if (register.Multiplicator.HasValue)
                data /= register.Multiplicator.Value;

            // The short cast keeps the sign, so -5 stays 0xFFFB before the shift.
            short result = (short)data;
            if (register.IsMsb)
                data = (short)(result << 8);
            else if (register.IsLsb)
                data = result.GetLsb();

            return (short)data;
        }
        /// <summary>
        /// Scaling only. The value is never moved into the high or low byte, even for MSB or LSB
        /// registers.
        /// </summary>
        public static short ConvertToSignedRawWithoutShift(this double data, ModbusRegister register)
        {
            if (register.Multiplicator.HasValue)
                data /= register.Multiplicator.Value;

            return (short)data;
        }
        /// <summary>
        /// Generates string representation of data with the related unit.
        /// </summary>
        public static string ToString(this double data, ModbusRegister register)
        {
            // A null Unit does not match here and gives a trailing space.
            if (register.Unit == string.Empty)
                return $"{data}";
            return $"{data} {register.Unit}";
        }
    }
}
