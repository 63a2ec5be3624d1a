/*
 * Holds a generated RF report as devices with their value lines and renders it as a fixed-width
 * text table: RfReport writes the header, each DeviceReport writes its name and address, and each
 * ValuesReport writes the trailing columns of one row.
 */
namespace Alrator.JALVOMEX.Core.Rf
{
    public class ValuesReport
    {
        /// <summary>
        /// Maps ValueType codes to column text; a code outside 0 to 5 makes ToString throw
        /// KeyNotFoundException.
        /// </summary>
        private IDictionary<uint, string> _valueToText = new Dictionary<uint, string> {
            { 0, "Temperature" },
            { 1, "Rh" },
            { 2, "Co2" },
            { 3, "VBat" },
            { 4, "Uptime Low" },
            { 5, "Uptime High" },
        };

        public uint DeviceRegister { get; init; }
        public uint ValueType { get; init; }
        public uint GwRegister { get; init; }

        public override string ToString()
        {
            var valueType = _valueToText[ValueType].PadRight(11);

            // D3 and D4 pad with zeros, so device register 7 prints as 007 and gateway register 12
            // as 0012.
            return $"| {DeviceRegister.ToString("D3").PadRight(15)} | {valueType} | {GwRegister.ToString("D4")}";
        }
    }

    public class DeviceReport
    {
        public string Name { get; init; }
        public uint RfAddress { get; init; }
        public IList<ValuesReport> Values { get; init; }


        public override string ToString()
        {
            var result = Name;
            // Pads the name with spaces up to 16 chars; a longer name is not cut.
            for (int i = Name.Length; i < DllExterns.RfReportDataNameSize; i++)
            {
                result += " ";
            }

            // Prints 0x00 and then the address in lowercase hex without padding, so 0x1A2B prints
            // as 0x001a2b.
            result += $"| 0x00{RfAddress.ToString("x")} ";
            for (int i = 0; i < Values.Count; i++)
            {
                if (i > 0)
                {
                    // Rows after the first start with a fixed run of spaces where the first row
                    // has the name and address.
                    result += "                             ";
                }

                result += $"{Values[i]}\n";
            }

            return $"{result}\n";
        }
    }

    public class RfReport
    {
        public IList<DeviceReport> Devices { get; init; }

        public override string ToString()
        {
            string result = "Name            | Address    | Device register | Value       | GW register\n";
            result += "---------------------------------------------------------------------------\n";

            foreach (var item in Devices)
            {
                result += item.ToString();
            }

            return result;
        }
    }
}
