/*
 * Tests DongleManager end to end through the HID layer: finding the dongle, scanning, putting
 * projects on it, writing to the gateway and into sensors, reading and writing device registers,
 * building a report, and the raw IO and HID report framing. Every test takes the one process-wide
 * manager from TestDongle.ConnectAsync. ConnectAsync registers the dongle on the first call only
 * and searches on each call, so tests share the manager's state and the assembly runs them one at
 * a time. The one test that unplugs the dongle puts the flag back in a finally block so later
 * tests still find it.
 */
using Alrator.JALVOMEX.Core.Commands;
using Alrator.JALVOMEX.Core.Commands.Common;
using Alrator.JALVOMEX.Core.Modbus;
using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Core.Rf;
using Hid.Net;
using Xunit;

namespace Alrator.JALVOMEX.Core.Tests
{
    /// <summary>
    /// Joins the dongle as the wizard's DongleService does: the dongle is registered once per
    /// process (DongleManager is one per process), then searched for.
    /// </summary>
    internal static class TestDongle
    {
        /// <summary>
        /// Static, so it lasts as long as the shared manager; after the first registration, later
        /// calls only search.
        /// </summary>
        private static bool _isRegistered;

        public static async Task<DongleManager> ConnectAsync()
        {
            var manager = DongleManager.GetInstance();
            if (!_isRegistered)
            {
                manager.RegisterDongle(new DongleProps(0x483, 0xa283));
                _isRegistered = true;
            }
            // Searched on each call, so every test starts from a fresh search, also after one that
            // unplugged the dongle.
            await manager.SearchDongles();
            return manager;
        }
    }

    public class DongleTests
    {
        // The stand-in's devices in range.
        private const uint Gateway1 = 0x80001001;
        private const uint Gateway2 = 0x80001002;
        private const uint W100Office = 0xA0002001;
        private const uint W100Storage = 0xA0002002;
        private const uint WRuLab = 0x20003001;
        private const uint WRuServerRoom = 0x20003002;

        /// <summary>
        /// Casts the untyped response; an answer of another type throws InvalidCastException.
        /// </summary>
        private static RfStatus Status(DongleResponse response) => ((DongleResponse<RfStatus>)response).Data;

        /// <summary>
        /// Maps each address to its lowercase hex text, e.g. 0xA0002001 to "a0002001"; password and
        /// frequency are the same in every project.
        /// </summary>
        private static RfProject Project(string name, params uint[] addresses) => new RfProject
        {
            Name = name,
            Password = "secret",
            Frequency = 2,
            Devices = addresses.ToDictionary(a => a, a => a.ToString("x"))
        };

        [Fact]
        public async Task FindsDongleWithSupportedFirmware()
        {
            var manager = await TestDongle.ConnectAsync();

            // A second search, after the one in ConnectAsync, must still list exactly one dongle.
            Assert.Single(await manager.SearchDongles());
            var version = manager.GetDongleVersion();
            Assert.True(version.Success);
            Assert.True(version.Data >= 408);
        }

        [Fact]
        public async Task UnpluggedDongleIsNotFoundAndCallsFail()
        {
            var manager = await TestDongle.ConnectAsync();
            try
            {
                // A static flag, so the manager's factory sees it too; the finally resets it even
                // if an assertion fails, else later tests would find no dongle.
                HidDeviceFactory.IsDongleUnplugged = true;

                Assert.Empty(await manager.SearchDongles());
                Assert.False(manager.GetDongleVersion().Success);
            }
            finally
            {
                HidDeviceFactory.IsDongleUnplugged = false;
            }
        }

        [Fact]
        public async Task ScanListsGatewaysAndSensorsStrongestFirst()
        {
            var manager = await TestDongle.ConnectAsync();

            // Cleared and checked empty first, so the lists below come from this scan alone.
            manager.CleanScan();
            Assert.Empty(manager.GetWirelessGatewayDevices().Data);
            manager.Scan();

            // Each kind is named in listed order: plain for the first, then "(2)", "(3)" and on.
            // Sensors are expected out of address order, with WRuServerRoom first and W100Storage
            // last.
            Assert.Equal(
                new[] { (Gateway1, "Gateway"), (Gateway2, "Gateway (2)") },
                manager.GetWirelessGatewayDevices().Data.Select(d => (d.RfAddress, d.Name)));
            Assert.Equal(
                new[] { (WRuServerRoom, "Sensor"), (W100Office, "Sensor (2)"), (WRuLab, "Sensor (3)"), (W100Storage, "Sensor (4)") },
                manager.GetWirelessSensorDevices().Data.Select(d => (d.RfAddress, d.Name)));
        }

        [Fact]
        public async Task ProjectGoesOntoDongleAndBack()
        {
            var manager = await TestDongle.ConnectAsync();

            // Two different projects must give different legacy bytes.
            Assert.Equal(RfStatus.RF_RESULT_OK, Status(manager.SetProject(Project("First", Gateway1, W100Office))));
            var first = manager.GetLegacyProject().Data;
            Assert.Equal(RfStatus.RF_RESULT_OK, Status(manager.SetProject(Project("Second", Gateway2))));
            var second = manager.GetLegacyProject().Data;
            Assert.NotEqual(first, second);

            // With legacy bytes passed in, SetProject must leave the dongle holding those bytes,
            // first's, even though the project is Second; SetLegacyProject then sets second's
            // bytes alone.
            Assert.Equal(RfStatus.RF_RESULT_OK, Status(manager.SetProject(Project("Second", Gateway2), first)));
            Assert.Equal(first, manager.GetLegacyProject().Data);
            Assert.Equal(RfStatus.RF_RESULT_OK, Status(manager.SetLegacyProject(second)));
            Assert.Equal(second, manager.GetLegacyProject().Data);
        }

        [Fact]
        public async Task SetLegacyProjectRefusesUnreadableBytes()
        {
            var manager = await TestDongle.ConnectAsync();

            // Four arbitrary bytes must be refused with a status that Status still reads from the
            // response's Data.
            Assert.Equal(RfStatus.RF_RESULT_INVALID_PARAMETER, Status(manager.SetLegacyProject(new byte[] { 1, 2, 3, 4 })));
        }

        [Fact]
        public async Task WriteToGatewayRunsProgressTo100()
        {
            var manager = await TestDongle.ConnectAsync();
            manager.SetProject(Project("Gateway", Gateway1, WRuLab));

            // The write runs on its own thread, as off the wizard's UI thread, while this one polls.
            var write = Task.Factory.StartNew(manager.WriteToGateway, TaskCreationOptions.LongRunning);
            // Every poll is kept so the test can show a value strictly between 0 and 100, proving
            // progress was seen during the write and not only at its end.
            var progress = new List<int>();
            while (!write.IsCompleted)
            {
                progress.Add(manager.GetLoadingProjectProgress().Data);
                // The pause keeps the loop from spinning while the write thread works.
                Thread.Sleep(10);
            }

            Assert.True((await write).Data);
            Assert.Contains(progress, p => p > 0 && p < 100);
            Assert.Equal(100, manager.GetLoadingProjectProgress().Data);
        }

        [Fact]
        public async Task WriteToGatewayFailsWithoutGateway()
        {
            var manager = await TestDongle.ConnectAsync();
            // No gateway address is among the devices.
            manager.SetProject(Project("No gateway", W100Office, WRuLab));

            var response = manager.WriteToGateway();

            // Success only says the dongle answered; Data false carries the failed write, so a
            // caller checks both.
            Assert.True(response.Success);
            Assert.False(response.Data);
        }

        [Fact]
        public async Task WritesProjectIntoSensors()
        {
            var manager = await TestDongle.ConnectAsync();
            // Only these are polled; the gateway is prepended to the project's devices but never
            // asked for status.
            var sensors = new List<uint> { W100Office, WRuLab, WRuServerRoom };
            manager.SetProject(Project("Sensors", sensors.Prepend(Gateway1).ToArray()));

            // With no write under way the dongle answers an error, and no sensor counts as written.
            IDictionary<uint, bool> status;
            Assert.False(manager.GetWritingIntoSensorsStatus(sensors, out status).Data);
            Assert.DoesNotContain(true, status.Values);

            Assert.True(manager.WriteProjectToAllDevices().Data);
            // Counts the written sensors at each poll; the loop ends when none is false, or after
            // 10 polls so a stuck write cannot hang the test.
            var written = new List<int>();
            do
            {
                Assert.True(manager.GetWritingIntoSensorsStatus(sensors, out status).Success);
                written.Add(status.Values.Count(v => v));
            }
            while (written.Count < 10 && status.Values.Contains(false));

            // Exactly three polls, one more sensor written each time; a fourth poll or a jump such
            // as 1, 3 fails.
            Assert.Equal(new[] { 1, 2, 3 }, written);
            // One sensor can still be written on its own after the bulk write.
            Assert.True(manager.WriteIntoSensor(W100Office).Data);
        }

        [Fact]
        public async Task ReadAsyncGivesDeviceValues()
        {
            var manager = await TestDongle.ConnectAsync();

            // Reads one W_100 and one W_RU in range and checks each register's formatted text and
            // unit.
            var w100 = (await manager.ReadAsync(W100Office, new[]
            {
                W_100_Modbus.ModbusId, W_100_Modbus.Name, W_100_Modbus.ActualTemperature, W_100_Modbus.CorrectionTemperature,
                W_100_Modbus.ActualRh, W_100_Modbus.CorrectionRh, W_100_Modbus.MeasurePeriod, W_100_Modbus.BatState
            })).Data;
            var wRu = (await manager.ReadAsync(WRuLab, new[]
            {
                W_RU_Modbus.ModbusId, W_RU_Modbus.Name, W_RU_Modbus.ActualTemperature, W_RU_Modbus.ActualCo2,
                W_RU_Modbus.CorrectionCo2, W_RU_Modbus.MeasurePeriod, W_RU_Modbus.BatState
            })).Data;

            // The Modbus ID is compared as a raw number, not as text.
            Assert.Equal(0xF018, w100[W_100_Modbus.ModbusId].RawData);
            Assert.Equal("Office", w100[W_100_Modbus.Name].StringData);
            // The value is interpolated so the expected decimal separator follows the current
            // culture.
            Assert.Equal($"{21.5} °C", w100[W_100_Modbus.ActualTemperature].StringData);
            Assert.Equal($"{45.2} %", w100[W_100_Modbus.ActualRh].StringData);
            Assert.Equal("8", w100[W_100_Modbus.MeasurePeriod].StringData);
            Assert.Equal("70 %", w100[W_100_Modbus.BatState].StringData);
            Assert.Equal("Lab", wRu[W_RU_Modbus.Name].StringData);
            Assert.Equal($"{22.1} °C", wRu[W_RU_Modbus.ActualTemperature].StringData);
            Assert.Equal("612 ppm", wRu[W_RU_Modbus.ActualCo2].StringData);
            Assert.Equal("30", wRu[W_RU_Modbus.MeasurePeriod].StringData);
            Assert.Equal("90 %", wRu[W_RU_Modbus.BatState].StringData);
        }

        [Fact]
        public async Task WriteAsyncChangesDeviceRegisters()
        {
            var manager = await TestDongle.ConnectAsync();
            // RfFrequency's word comes right after RfKey's eight.
            var registers = new[] { W_100_Modbus.Name, W_100_Modbus.CorrectionTemperature, W_100_Modbus.RfKey, W_100_Modbus.RfFrequency };
            await manager.ReadAsync(W100Storage, registers);

            // Values go in as text and come back converted per register: "1.25" as 1.25, "3" as 3,
            // the key text unchanged.
            var response = await manager.WriteAsync(W100Storage, new Dictionary<ModbusRegister, ModbusRegisterData>
            {
                { W_100_Modbus.Name, W_100_Modbus.Name.CreateRegisterData("Cellar") },
                { W_100_Modbus.CorrectionTemperature, W_100_Modbus.CorrectionTemperature.CreateRegisterData("1.25") },
                { W_100_Modbus.RfKey, W_100_Modbus.RfKey.CreateRegisterData("secret") },
                { W_100_Modbus.RfFrequency, W_100_Modbus.RfFrequency.CreateRegisterData("3") }
            });

            Assert.True(response.Data);
            var values = (await manager.ReadAsync(W100Storage, registers)).Data;
            Assert.Equal("Cellar", values[W_100_Modbus.Name].StringData);
            Assert.Equal(1.25, values[W_100_Modbus.CorrectionTemperature].ConvertedData);
            Assert.Equal("secret", values[W_100_Modbus.RfKey].StringData);
            Assert.Equal(3, values[W_100_Modbus.RfFrequency].ConvertedData);
        }

        [Fact]
        public async Task WriteToCacheReachesDeviceThroughWriteIntoSensor()
        {
            var manager = await TestDongle.ConnectAsync();
            var registers = new[] { W_RU_Modbus.CorrectionCo2 };
            await manager.ReadAsync(WRuServerRoom, registers);

            Assert.True(manager.WriteToCache(WRuServerRoom, new Dictionary<ModbusRegister, ModbusRegisterData>
            {
                { W_RU_Modbus.CorrectionCo2, W_RU_Modbus.CorrectionCo2.CreateRegisterData("25") }
            }).Data);
            // WriteToCache alone leaves the device as it was: this read still gives "0".
            Assert.Equal("0", (await manager.ReadAsync(WRuServerRoom, registers)).Data[W_RU_Modbus.CorrectionCo2].StringData);
            // WriteIntoSensor sends the cached 25 to the device, which the next read shows.
            Assert.True(manager.WriteIntoSensor(WRuServerRoom).Data);

            Assert.Equal("25", (await manager.ReadAsync(WRuServerRoom, registers)).Data[W_RU_Modbus.CorrectionCo2].StringData);
        }

        [Fact]
        public async Task ReadAsyncOfDeviceNotInRangeGivesNoData()
        {
            var manager = await TestDongle.ConnectAsync();

            // An address not among those in range.
            var response = await manager.ReadAsync(0xA0009999, new[] { W_100_Modbus.ActualTemperature });

            // Success with null Data: an absent device is no error, so callers check Data for
            // null.
            Assert.True(response.Success);
            Assert.Null(response.Data);
        }

        [Fact]
        public async Task GenerateReportListsProjectSensorsAndIsSaved()
        {
            var manager = await TestDongle.ConnectAsync();
            // Works on RfProjectManager's process-wide project, and SaveReport writes to its
            // ReportFile, checked at the end.
            RfProjectManager.InitNewProject();
            var project = RfProjectManager.Project;
            project.Name = "Dongle report";
            project.Password = "secret";
            // Names are empty, so the report's "Office" and "Lab" must come from the devices
            // themselves.
            project.Devices = new Dictionary<uint, string> { { Gateway1, "" }, { W100Office, "" }, { WRuLab, "" } };
            Assert.Equal(RfStatus.RF_RESULT_OK, Status(manager.SetProject(project)));

            Assert.True(manager.GenerateReport(project.Devices.ToWirelessDevices(), out var report).Success);
            RfProjectManager.SaveReport(report);

            // Only the two sensors appear, in project order; the gateway is left out.
            Assert.Equal(new[] { "Office", "Lab" }, report.Devices.Select(d => d.Name));
            Assert.Equal(new uint[] { 0, 1, 3, 4, 5 }, report.Devices[0].Values.Select(v => v.ValueType));
            Assert.Equal(new uint[] { 51, 54, 55, 32 }, report.Devices[1].Values.Take(4).Select(v => v.DeviceRegister));
            // GwRegister numbers run 1 to 11 with no gap across both sensors, the second's
            // continuing after the first's.
            Assert.Equal(Enumerable.Range(1, 11).Select(n => (uint)n), report.Devices.SelectMany(d => d.Values).Select(v => v.GwRegister));
            Assert.Equal(report.ToString(), File.ReadAllText(RfProjectManager.ReportFile));
        }

        [Fact]
        public async Task IoSendsScanCommandAndReadsAnswer()
        {
            var manager = await TestDongle.ConnectAsync();
            // Single throws unless exactly one dongle is listed.
            var definition = (await manager.SearchDongles()).Single();

            // HidDevice answers with the bytes written, so the answer must equal the command's own
            // data.
            var answer = await new IO(manager.DeviceFactory).WriteAndReadData(definition, new ScanCommand());

            Assert.Equal(new ScanCommand().GetData(), answer);
            // IO must dispose the HidDevice it opened, leaving no handle open.
            Assert.Equal(0, HidDevice.OpenHandles);
        }

        [Fact]
        public void HidCommandRefusesPayloadTooLongForReport()
        {
            // A 64-byte payload makes a 65-byte report; one byte more must throw from Build.
            Assert.Equal(65, RawCommand.Make(64).Length);
            Assert.Throws<IndexOutOfRangeException>(() => RawCommand.Make(65));
        }

        /// <summary>
        /// Gives the test HidCommand's Build with a zero-filled payload of a chosen length.
        /// </summary>
        private class RawCommand : HidCommand
        {
            public static byte[] Make(int payloadLength) => Build(new byte[payloadLength]);
        }
    }
}
