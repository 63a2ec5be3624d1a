/*
 * Checks the text of RfReport.ToString: a header, a dashed rule, then one line per value. Only a
 * device's first value line carries its name and address; the device's later lines are indented
 * under them.
 */
using Alrator.JALVOMEX.Core.Rf;
using Xunit;

namespace Alrator.JALVOMEX.Core.Tests
{
    public class ReportTests
    {
        [Fact]
        public void ReportTextHasAHeaderAndALineAValueUnderItsDevice()
        {
            var report = new RfReport
            {
                Devices = new List<DeviceReport>
                {
                    new DeviceReport
                    {
                        Name = "Office",
                        RfAddress = 0xa0000001,
                        Values = new List<ValuesReport>
                        {
                            new ValuesReport { DeviceRegister = 51, ValueType = 0, GwRegister = 1 },
                            new ValuesReport { DeviceRegister = 7, ValueType = 5, GwRegister = 12 }
                        }
                    }
                }
            };

            // Office is padded to sixteen characters, the address is shown as 0x with ten hex
            // digits, and device registers take three digits. GW registers take four digits, value
            // types 0 and 5 print as Temperature and Uptime High, and a blank line ends the
            // device.
            Assert.Equal(
                "Name            | Address    | Device register | Value       | GW register\n" +
                "---------------------------------------------------------------------------\n" +
                "Office          | 0x00a0000001 | 051             | Temperature | 0001\n" +
                "                             | 007             | Uptime High | 0012\n" +
                "\n",
                report.ToString());
        }
    }
}
