/*
 * Keeps one shared manager that finds HID dongles and forwards project, scan, device-list and
 * Modbus register calls to a DllWrapper. RegisterDongle builds the device factory that
 * SearchDongles queries. SearchDongles creates and initializes the wrapper when a dongle appears
 * and drops it when none is found, so every other call depends on an earlier search that found
 * one. Each wrapper call goes through CallSafely, which turns an exception into a response with
 * Success false. Register reads work out one block from the requested registers, store it per RF
 * address and decode it into values; writes merge new values into that stored block and send the
 * whole block back.
 */
using Device.Net;
using Hid.Net.Windows;

using Microsoft.Extensions.Logging.Abstractions;

using Alrator.JALVOMEX.Core.Models;
using Alrator.JALVOMEX.Core.Modbus;
using Alrator.JALVOMEX.Core.Rf;
using static Alrator.JALVOMEX.Core.Rf.DllExterns;
using Alrator.JALVOMEX.Core.Utils;

namespace Alrator.JALVOMEX.Core
{
    /// <summary>
    /// Obtained through GetInstance; the private constructor keeps all callers on one instance and
    /// therefore one register cache.
    /// </summary>
    public class DongleManager
    {
        /// <summary>
        /// Null until RegisterDongle runs; each registration aggregates another filtered HID
        /// factory into it.
        /// </summary>
        private IDeviceFactory _deviceFactory;
        /// <summary>
        /// Created by SearchDongles when a dongle is found and set back to null when none is; while
        /// it is null, wrapper calls fail inside CallSafely and return Success false.
        /// </summary>
        private DllWrapper _dllWrapper;
        /// <summary>
        /// Keyed by RF address, it holds the start register and word block from the latest read,
        /// which the write methods merge into and send back.
        /// </summary>
        private readonly IDictionary<uint, ModbusCache> _cache;

        public IDeviceFactory DeviceFactory => _deviceFactory;

        private static DongleManager _dongleManager;

        private DongleManager()
        {
            _cache = new Dictionary<uint, ModbusCache>();
        }

        /// <summary>
        /// Builds a Windows HID factory that matches only this vendor and product pair.
        /// </summary>
        public void RegisterDongle(DongleProps dongleProps)
        {
            var loggerFactory = new NullLoggerFactory();

            var filterDeviceDefinition = new FilterDeviceDefinition
            (
                vendorId: dongleProps.VendorId,
                productId: dongleProps.ProductId
            );

            var hidFactory = filterDeviceDefinition
                .CreateWindowsHidDeviceFactory(loggerFactory);

            // The first registration sets the factory; later ones aggregate, so a search returns
            // devices matching any registered pair.
            _deviceFactory = _deviceFactory is null
                ? hidFactory
                : _deviceFactory.Aggregate(hidFactory);
        }

        public async Task<IList<ConnectedDeviceDefinition>> SearchDongles()
        {
            // Throws if RegisterDongle has not run, because the factory is still null and this
            // call is not wrapped by CallSafely.
            var foundDongles = await _deviceFactory.GetConnectedDeviceDefinitionsAsync().ConfigureAwait(false);
            // Only the first search that finds a dongle creates and initializes the wrapper; later
            // successful searches keep the existing one.
            if (foundDongles.Any() && _dllWrapper is null)
            {
                _dllWrapper = new DllWrapper();
                _dllWrapper.Init();
            }
            else if (!foundDongles.Any())
            {
                if (_dllWrapper is not null)
                {
                    _dllWrapper.GetConnectionStatus();
                }
                // With no dongle present the wrapper is dropped, so the next search that finds one
                // builds and initializes a fresh wrapper.
                _dllWrapper = null;
            }

            return foundDongles.ToList();
        }

        public DongleResponse CleanScan() => CallSafely(() => _dllWrapper.CleanScan());
        public DongleResponse Scan() => CallSafely(() => _dllWrapper.Scan());
        public DongleResponse<int> GetDongleVersion() => CallSafely(() => _dllWrapper.GetDongleVersion());

        public DongleResponse<byte[]> GetLegacyProject() => CallSafely(() => _dllWrapper.GetProject());

        public DongleResponse SetProject(
            RfProject rfProject,
            byte[] legacyProject
        )
        {
            // The legacy project is sent only if this call did not throw; Success reflects
            // exceptions, not any status the DLL returned.
            var setProjectResponse = CallSafely(() => _dllWrapper.SetProject(
                rfProject.Name,
                rfProject.Password,
                rfProject.Frequency,
                rfProject.Devices.Keys.ToArray()
            ));
            
            if (!setProjectResponse.Success)
            {
                return setProjectResponse;
            }
            
            return CallSafely(() => _dllWrapper.SetLegacyProject(legacyProject));
        }
        
        public DongleResponse SetProject(
            RfProject rfProject
            )
        {
            return CallSafely(() => _dllWrapper.SetProject(
                rfProject.Name,
                rfProject.Password,
                rfProject.Frequency,
                rfProject.Devices.Keys.ToArray()
            ));
        }

        public DongleResponse SetLegacyProject(
            byte[] legacyProject
        ) => CallSafely(() => _dllWrapper.SetLegacyProject(legacyProject));

        public DongleResponse<bool> WriteToGateway()
        {
            // Success is false only when the call threw; Data is true only for RF_RESULT_OK.
            return CallSafely(() => _dllWrapper.WriteToGateway() == RfStatus.RF_RESULT_OK);
        }

        public DongleResponse<int> GetLoadingProjectProgress() => CallSafely(() => _dllWrapper.GetProgress());

        public DongleResponse<IEnumerable<IWirelessDevice>> GetWirelessGatewayDevices()
        {
            IList<RfDllDevice> rfDevices = null;
            // ReadDevices fills rfDevices through the out parameter inside the lambda; on an
            // exception the method returns Success false with no Data.
            var response = CallSafely(() => _dllWrapper.ReadDevices(out rfDevices));
            if (!response.Success)
            {
                return new DongleResponse<IEnumerable<IWirelessDevice>>();
            }
            // Keeps W_COM addresses only, with empty names; ascending Rssi order reversed puts the
            // strongest signal first, e.g. Rssi -40, -70, -55 come out as -40, -55, -70.
            var result = rfDevices.Where(d => d.RfAddress.IsW_COM()).Select(d => new W_COM(
                d.RfAddress,
                "",
                d.Rssi)).OrderBy(d => d.Rssi).Cast<IWirelessDevice>().Reverse();
            // An empty list still counts as success.
            if (!result.Any())
            {
                return new DongleResponse<IEnumerable<IWirelessDevice>>()
                {
                    Data = result,
                    Success = true
                };
            }
            
            var data = result.ToList();
            data[0].SetDefaultName(0);
            // Default names follow the sorted position, so index 0 goes to the strongest device.
            for (int i = 0; i < data.Count; i++)
            {
                data[i].SetDefaultName(i);
            }
            
            return new DongleResponse<IEnumerable<IWirelessDevice>>()
            {
                Data = data,
                Success = true
            };
        }
        
        public DongleResponse<IEnumerable<IWirelessDevice>> GetWirelessSensorDevices()
        {
            IList<RfDllDevice> rfDevices = null;
            var response = CallSafely(() => _dllWrapper.ReadDevices(out rfDevices));
            if (!response.Success)
            {
                return new DongleResponse<IEnumerable<IWirelessDevice>>();
            }
            // W_RU and W_100 addresses pass the filter; each becomes its matching type carrying
            // Rssi and LastCommunication, then the list is ordered strongest signal first.
            var result = rfDevices.Where(d => d.RfAddress.IsW_RU() || d.RfAddress.IsW_100()).Select<RfDllDevice, IWirelessDevice>(d =>
            {
                if (d.RfAddress.IsW_RU())
                {
                    return new W_RU(
                        d.RfAddress,
                        "",
                        d.Rssi,
                        d.LastCommunication);
                }
                else
                {
                    return new W_100(
                        d.RfAddress,
                        "",
                        d.Rssi,
                        d.LastCommunication);
                }
            }).OrderBy(d => d.Rssi).Reverse();
            if (!result.Any())
            {
                return new DongleResponse<IEnumerable<IWirelessDevice>>()
                {
                    Data = result,
                    Success = true
                };
            }
            
            var data = result.ToList();
            data[0].SetDefaultName(0);
            // Same positional naming as the gateway list.
            for (int i = 1; i < data.Count; i++)
            {
                data[i].SetDefaultName(i);
            }
            
            return new DongleResponse<IEnumerable<IWirelessDevice>>()
            {
                Data = data,
                Success = true
            };
        }

        /// <summary>
        /// Reads the block holding the requested registers from the dongle's local cache, stores it
        /// for later writes and decodes it. Null or empty registers return null, whereas ReadAsync
        /// returns an empty response for them.
        /// </summary>
        public DongleResponse<Dictionary<ModbusRegister, ModbusRegisterData>> ReadFromCache(uint rfAddress, ModbusRegister[] registers)
        {
            if (registers == null || registers.Length == 0)
            {
                return null;
            }

            // Throws ArgumentException if two registers share an address, since this step is not
            // wrapped by CallSafely.
            var knownAddresses = GetKnownAddresses(registers, out var modbusStartRegister, out var modbusEndRegister);
            
            // Example: one register at 10 spanning 4 words gives start 10 and end 13, so 13 - 10 +
            // 2 = 5 words are requested.
            int modbusRegisterCount = modbusEndRegister - modbusStartRegister + 2;

            ushort[] data = null;
            var readFromCacheResponse = CallSafely(() =>
                _dllWrapper.ReadFromLocalCache(
                    rfAddress,
                    modbusStartRegister,
                    modbusRegisterCount,
                    out data));
            if (!readFromCacheResponse.Success)
            {
                return new DongleResponse<Dictionary<ModbusRegister, ModbusRegisterData>>();
            }

            // The first read for an address creates its cache entry; later reads replace its start
            // and data.
            if (!_cache.ContainsKey(rfAddress))
            {
                _cache.Add(rfAddress, new ModbusCache());
            }
            
            _cache[rfAddress].ModbusStartRegister = modbusStartRegister;
            _cache[rfAddress].Data = data;

            var result = ConvertToRegisterValues(data, knownAddresses, modbusStartRegister);
            return new DongleResponse<Dictionary<ModbusRegister, ModbusRegisterData>>()
            {
                Data = result,
                Success = true
            };
        }
        
        /// <summary>
        /// Reads over RF on a thread-pool task; the cache entry and address map are prepared on the
        /// calling thread before the task starts.
        /// </summary>
        public Task<DongleResponse<Dictionary<ModbusRegister, ModbusRegisterData>>> ReadAsync(uint rfAddress, ModbusRegister[] registers)
        {
            if (registers == null || registers.Length == 0)
            {
                return Task.FromResult(new DongleResponse<Dictionary<ModbusRegister, ModbusRegisterData>>());
            }

            if (!_cache.ContainsKey(rfAddress))
            {
                _cache.Add(rfAddress, new ModbusCache());
            }
            var knownAddresses = GetKnownAddresses(registers, out var modbusStartRegister, out var modbusEndRegister);
            
            return Task.Run(() =>
            {
                ushort[] data = null;
                var result = new Dictionary<ModbusRegister, ModbusRegisterData>();
                int modbusRegisterCount = modbusEndRegister - modbusStartRegister + 2;

                var readResponse = CallSafely(() => _dllWrapper.Read(rfAddress, modbusStartRegister, modbusRegisterCount, out data));
                if (!readResponse.Success)
                {
                    return new DongleResponse<Dictionary<ModbusRegister, ModbusRegisterData>>();
                }

                // A nonzero result from Read returns Success true with Data null and leaves the
                // cached block unchanged.
                if (readResponse.Data != 0)
                {
                    return new DongleResponse<Dictionary<ModbusRegister, ModbusRegisterData>>()
                    {
                        Success = true
                    };
                }
                
                // Storing start and data here lets WriteAsync and WriteToCache send back the same
                // block.
                _cache[rfAddress].ModbusStartRegister = modbusStartRegister;
                _cache[rfAddress].Data = data;

                result = ConvertToRegisterValues(data, knownAddresses, modbusStartRegister);
                return new DongleResponse<Dictionary<ModbusRegister, ModbusRegisterData>>()
                {
                    Data = result,
                    Success = true
                };
            });
        }

        public DongleResponse<bool> WriteIntoSensor(uint rfAddress) => CallSafely(() => _dllWrapper.WriteIntoSensor(rfAddress) == RfStatus.RF_RESULT_OK);

        /// <summary>
        /// Merges the values into this address's cached block and writes the whole block, from its
        /// stored start register, to the dongle's local cache; the block sent is the one the latest
        /// read stored.
        /// </summary>
        public DongleResponse<bool> WriteToCache(uint rfAddress, Dictionary<ModbusRegister, ModbusRegisterData> registerValues)
        {
            if (!_cache.ContainsKey(rfAddress))
            {
                _cache.Add(rfAddress, new ModbusCache());
            }

            // Merging runs before the call and outside CallSafely, so the cached block keeps the
            // new values even if the write fails.
            _cache[rfAddress].MergeWith(registerValues);
            var writeToCacheResponse = CallSafely(() => _dllWrapper.WriteToLocalCache(
                rfAddress,
                _cache[rfAddress].ModbusStartRegister,
                _cache[rfAddress].Data.ToArray()));

            if (!writeToCacheResponse.Success)
            {
                return new DongleResponse<bool>
                {
                    Success = false
                };
            }

            return new DongleResponse<bool>()
            {
                Data = writeToCacheResponse.Data == RfStatus.RF_RESULT_OK,
                Success = true
            };
        }
        
        /// <summary>
        /// Same merge and whole-block write as WriteToCache, but sent with Write on a thread-pool
        /// task.
        /// </summary>
        public Task<DongleResponse<bool>> WriteAsync(uint rfAddress, Dictionary<ModbusRegister, ModbusRegisterData> registerValues)
        {
            if (!_cache.ContainsKey(rfAddress))
            {
                _cache.Add(rfAddress, new ModbusCache());
            }

            _cache[rfAddress].MergeWith(registerValues);
            return Task.Run(() =>
            {
                var writeResponse = CallSafely(() => _dllWrapper.Write(
                    rfAddress,
                    _cache[rfAddress].ModbusStartRegister,
                    _cache[rfAddress].Data.ToArray()));

                if (!writeResponse.Success)
                {
                    return new DongleResponse<bool>
                    {
                        Success = false
                    };
                }

                return new DongleResponse<bool>()
                {
                    Data = writeResponse.Data == RfStatus.RF_RESULT_OK,
                    Success = true
                };
            });
        }

        public DongleResponse<bool> WriteProjectToAllDevices() => CallSafely(() => _dllWrapper.WriteProjectIntoSensors() == RfStatus.RF_RESULT_OK);

        public DongleResponse<bool> GetWritingIntoSensorsStatus(IList<uint> devices, out IDictionary<uint, bool> sensors)
        {
            uint[] incompleteDevices = null;
            // Passes the number of devices queried; incompleteDevices is filled through the out
            // parameter.
            var writingIntoSensorsResponse = CallSafely(() => _dllWrapper.GetWritingIntoSensorsStatus((uint)devices.Count, out incompleteDevices));
            if (!writingIntoSensorsResponse.Success)
            {
                sensors = null;
                return new DongleResponse<bool>();
            }

            // A device is marked complete when the dongle answered OK and its address is not in
            // the list of incomplete devices it returned.
            sensors = devices.ToDictionary(
                deviceAddress => deviceAddress,
                deviceAddress => writingIntoSensorsResponse.Data == RfStatus.RF_RESULT_OK && !incompleteDevices.Any(d => d == deviceAddress));
            return new DongleResponse<bool>()
            {
                Data = writingIntoSensorsResponse.Data == RfStatus.RF_RESULT_OK,
                Success = true
            };
        }

        public DongleResponse<bool> GenerateReport(IList<IWirelessDevice> devices, out RfReport report)
        {
            RfReport innerReport = null;

            // Only W_100 and W_RU devices are counted for the report.
            var sensorsCount = devices.Count(d => d.Type is WirelessDeviceType.W_100 or WirelessDeviceType.W_RU);
            var generateReportResponse = CallSafely(() => _dllWrapper.GenerateReport(sensorsCount, out innerReport));
            report = innerReport;
            // Success only tells whether the call threw and Data stays false; report is whatever
            // the wrapper set, null if it threw before setting it.
            return new DongleResponse<bool>()
            {
                Success = generateReportResponse.Success
            };
        }

        public Task<DongleResponse<bool>> TryToCancelRequest()
        {
            // Runs the cancel call on a thread-pool task; Data is true only for RF_RESULT_OK.
            return Task.Run(() =>
            {
                var result = CallSafely(() => _dllWrapper.TryToCancelRequest());
                if (!result.Success)
                {
                    return new DongleResponse<bool>();
                }

                return new DongleResponse<bool>()
                {
                    Data = result.Data == RfStatus.RF_RESULT_OK,
                    Success = true
                };
            });
        }

        public static DongleManager GetInstance()
        {
            // Creates the instance on the first call and returns the same one afterwards.
            return DongleManager._dongleManager ?? (DongleManager._dongleManager = new DongleManager());
        }

        /// <summary>
        /// Catches every exception from function and returns Success false with Data left at its
        /// default, so callers branch on Success instead of catching.
        /// </summary>
        private static DongleResponse<T> CallSafely<T>(Func<T> function)
        {
            try
            {
                return new DongleResponse<T>()
                {
                    Data = function(),
                    Success = true
                };
            }
            catch
            {
                return new DongleResponse<T>()
                {
                    Success = false
                };
            }
        }

        /// <summary>
        /// Maps each address to its register and finds the block's start, the lowest address, and
        /// its end, the last word of the furthest span. Requires a non-empty array, and a repeated
        /// address makes Add throw.
        /// </summary>
        private Dictionary<int, ModbusRegister> GetKnownAddresses(
            ModbusRegister[] registers,
            out int modbusStartRegister,
            out int modbusEndRegister
            )
        {
            var result = new Dictionary<int, ModbusRegister>();
            modbusStartRegister = registers.First().Address;
            modbusEndRegister = registers.First().Address;
            
            foreach (var register in registers)
            {
                result.Add(register.Address, register);
                
                // A register that lowers the start still goes through the end check, so its own
                // span extends the end address too.
                if (register.Address < modbusStartRegister)
                {
                    modbusStartRegister = register.Address;
                }
                // A register without CountOfRegisters counts as zero words in this check.
                if (register.Address + register.CountOfRegisters.GetValueOrDefault() > modbusEndRegister)
                {
                    modbusEndRegister = register.Address + register.CountOfRegisters.GetValueOrDefault() - 1;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Walks the words while keeping currentRegister equal to the address of data[i]. Words
        /// with no known register are skipped; a register without CountOfRegisters decodes one word
        /// into raw, converted and string values; a multi-word register becomes text only when
        /// NeedAsciiEncoding is true.
        /// </summary>
        private Dictionary<ModbusRegister, ModbusRegisterData> ConvertToRegisterValues(
            ushort[] data,
            Dictionary<int, ModbusRegister> knownAddresses,
            int currentRegister
            )
        {
            var result = new Dictionary<ModbusRegister, ModbusRegisterData>();

            for (int i = 0; i < data.Length; i++)
            {
                if (!knownAddresses.ContainsKey(currentRegister))
                {
                    currentRegister++;
                    continue;
                }

                var register = knownAddresses[currentRegister];
                if (!register.CountOfRegisters.HasValue)
                {
                    result.Add(register, new ModbusRegisterData()
                    {
                        RawData = data[i],
                        ConvertedData = data[i].ConvertFromRaw(register),
                        StringData = data[i].ConvertFromRaw(register).ToString(register)
                    });
                    currentRegister++;
                    continue;
                }

                // Multi-word registers without ASCII encoding get no entry, and the loop moves on
                // one word at a time.
                if (!register.NeedAsciiEncoding.GetValueOrDefault())
                {
                    currentRegister++;
                    continue;
                }

                // Each word adds the character from GetLsb and then the one from GetMsb, so a
                // 2-word register yields 4 characters before NUL characters are stripped.
                var resultStr = string.Empty;
                for (int j = 0; j < register.CountOfRegisters; j++)
                {
                    resultStr += ((char)data[i].GetLsb()).ToString();
                    resultStr += ((char)data[i].GetMsb()).ToString();
                    i++;
                    currentRegister++;
                }

                result.Add(register, new ModbusRegisterData()
                {
                    StringData = resultStr.Replace("\0", "")
                }); 
                // The inner loop has already moved i and currentRegister past the block, so i steps
                // back one for the outer loop's i++ to land on the word right after it.
                i--;
            }
            
            return result;
        }
    }
}
