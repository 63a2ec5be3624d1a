/*
 * Exercises the Modbus register helpers. It covers conversion between raw words and display
 * values, validation of input text by length or range, packing of text into registers, and merging
 * register data into a cache. The registers used are static entries of W_100_Modbus and
 * W_RU_Modbus, so the expected numbers pin down their scale, mask, unit and address settings.
 */
using Alrator.JALVOMEX.Core.Modbus;
using Alrator.JALVOMEX.Core.Utils;
using Xunit;

namespace Alrator.JALVOMEX.Core.Tests
{
    public class ModbusTests
    {
        [Fact]
        public void RawValuesConvertToDisplayValuesAndBack()
        {
            // The battery state is the masked high byte, scaled by 10.
            Assert.Equal(70, ((ushort)0xF7AB).ConvertFromRaw(W_100_Modbus.BatState));
            Assert.Equal(0xAB, ((ushort)0xF7AB).ConvertFromRaw(W_100_Modbus.Vbat));
            // Signed, scaled and cut to two decimals.
            Assert.Equal(-12.34, unchecked((ushort)-1234).ConvertFromRaw(W_100_Modbus.CorrectionTemperature));
            // Formatting with the register appends its unit, so the raw 2150 shows as 21.5 °C.
            Assert.Equal("21.5 °C", ((ushort)2150).ConvertFromRaw(W_100_Modbus.ActualTemperature).ToString(W_100_Modbus.ActualTemperature));

            Assert.Equal(2150, 21.5.ConvertToRaw(W_100_Modbus.ActualTemperature));
            // MeasurePeriod on W_RU sits in the high byte: 30 becomes 30 << 8 = 7680.
            Assert.Equal(30 << 8, 30d.ConvertToRaw(W_RU_Modbus.MeasurePeriod));
            // The signed variant keeps the sign in the same high-byte position: -5 becomes -1280.
            Assert.Equal(-5 << 8, (-5d).ConvertToSignedRaw(W_RU_Modbus.MeasurePeriod));
            // RfFrequency keeps only the low byte, so 0x1234 becomes 0x34.
            Assert.Equal(0x34, ((double)0x1234).ConvertToRaw(W_100_Modbus.RfFrequency));

            // Bits are set and cleared in the whole word.
            Assert.Equal(0x0104, ((ushort)0x0004).SetBit(true, 8));
            Assert.Equal(0x0100, ((ushort)0x0104).SetBit(false, 2));
        }

        [Fact]
        public void RegisterDataIsValidatedByLengthOrScaledRange()
        {
            // Name accepts one to sixteen characters: sixteen passes, while seventeen and empty
            // text fail.
            Assert.True(W_100_Modbus.Name.IsRegisterDataValid("Sixteen chars ok"));
            Assert.False(W_100_Modbus.Name.IsRegisterDataValid("Seventeen chars !"));
            Assert.False(W_100_Modbus.Name.IsRegisterDataValid(""));
            // Without ASCII packing a character takes a whole register.
            var unpacked = new ModbusRegister(address: 1, countOfRegisters: 2);
            Assert.True(unpacked.IsRegisterDataValid("ab"));
            Assert.False(unpacked.IsRegisterDataValid("abc"));

            Assert.True(W_100_Modbus.CorrectionTemperature.IsRegisterDataValid("-20"));
            // Numeric registers check the parsed value against a range: -20 passes and 20.01 does
            // not.
            Assert.False(W_100_Modbus.CorrectionTemperature.IsRegisterDataValid("20.01"));
            Assert.False(W_100_Modbus.MeasurePeriod.IsRegisterDataValid("3"));
            // Text that does not parse as a number gives false.
            Assert.False(W_100_Modbus.MeasurePeriod.IsRegisterDataValid("four"));
        }

        [Fact]
        public void TextIsPackedTwoAsciiCharactersARegisterLowByteFirst()
        {
            // 'A' (0x41) goes in the low byte and 'B' (0x42) in the high byte, giving 0x4241. The
            // lone 'C' gives 0x0043, and the remaining registers are zero up to eight.
            var data = W_100_Modbus.Name.CreateRegisterData("ABC");

            Assert.Equal(new ushort[] { 0x4241, 0x0043, 0, 0, 0, 0, 0, 0 }, data.RawDataArray);
            // Longer text still yields eight registers, so the data is cut to the register count.
            Assert.Equal(8, W_100_Modbus.Name.CreateRegisterData("Longer than sixteen").RawDataArray.Length);
            // Text for the numeric MeasurePeriod register yields null instead of register data.
            Assert.Null(W_100_Modbus.MeasurePeriod.CreateRegisterData("x"));
        }

        [Fact]
        public void CacheMergeSetsWordsAndOrsMasks()
        {
            var cache = new ModbusCache();
            cache.MergeWith(new Dictionary<ModbusRegister, ModbusRegisterData>
            {
                { W_100_Modbus.Name, W_100_Modbus.Name.CreateRegisterData("AB") },
                { W_100_Modbus.Vbat, new ModbusRegisterData { RawData = 0x0012 } }
            });

            // The cache starts at the lowest merged address, 8 from Name, and runs through Vbat.
            // Its 24 words put Vbat at index 23, that is address 31.
            Assert.Equal(8, cache.ModbusStartRegister);
            Assert.Equal(24, cache.Data.Count);
            Assert.Equal(0x4241, cache.Data[0]);
            Assert.Equal(0x0012, cache.Data[23]);

            cache.MergeWith(new Dictionary<ModbusRegister, ModbusRegisterData>
            {
                { W_100_Modbus.BatState, new ModbusRegisterData { MaskData = 0x0300 } }
            });

            // BatState shares Vbat's word, and its mask is ORed in: 0x0012 | 0x0300 = 0x0312, so
            // the low byte survives.
            Assert.Equal(0x0312, cache.Data[23]);
        }
    }
}
