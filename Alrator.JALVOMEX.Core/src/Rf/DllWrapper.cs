/*
 * Wraps the native RF calls inherited from DllExterns in managed methods that pin buffers, log
 * each call and result through Logger, and cast native integer results to RfStatus. Init starts
 * the library and checks the connection. SetProject builds project data inside the library with
 * RfSetProject and then RfGenerateProject, and GetProject copies the generated bytes back out. The
 * scan steps (clean the list, scan, read the results) are separate methods that the caller puts in
 * order. Read and Write share the _isWaiting flag with TryToCancelRequest, so a pending native
 * wait is broken before a new request starts.
 */
using Alrator.JALVOMEX.Core.Utils;

namespace Alrator.JALVOMEX.Core.Rf
{
    public class DllWrapper : DllExterns
    {
        /// <summary>
        /// Set only around the blocking native calls in Read, Write and WriteToLocalCache, so
        /// TryToCancelRequest can tell whether a response wait may still be pending.
        /// </summary>
        private bool _isWaiting = false;

        /// <summary>
        /// Starts the library, logs its version and status, checks the connection and logs the
        /// dongle info. Only a nonzero RfGetConnectionStatus result ends it early, and that value
        /// is returned as the status; otherwise it returns RF_RESULT_OK.
        /// </summary>
        public unsafe RfStatus Init()
        {
            Logger.LogRfCall(nameof(RfInit));
            RfInit();
            ushort status = 0;
            ushort libVersion = 0;

            uint address = 0;
            ushort fwVersion = 0;
            ushort hwVersion = 0;
            ushort deviceID = 0;
            ushort modbusID = 0;
            int result;
            const uint maxDeviceName = 255;
            // The native call writes into a ushort buffer, so the name is copied into this char
            // array afterwards, one slot at a time.
            var deviceName = new char[maxDeviceName];

            Logger.LogRfCall(nameof(RfGetDllInfo));
            // status is written here and then overwritten by RfGetConnectionStatus below, so only
            // the logged value reflects this call.
            RfGetDllInfo(&libVersion, &status);
            Logger.LogRfResult(nameof(RfGetDllInfo), $"version={libVersion} status={status}");

            unsafe
            {
                var deviceNameRaw = new ushort[maxDeviceName];
                // fixed pins the array so the garbage collector cannot move it while native code
                // writes through the pointer.
                fixed (ushort* deviceNameRawPtr = deviceNameRaw)
                {
                    Logger.LogRfCall(nameof(RfGetConnectionStatus));
                    result = RfGetConnectionStatus(&status, deviceNameRawPtr, maxDeviceName);
                    Logger.LogRfResult(nameof(RfGetConnectionStatus), result);
                    // The nonzero result is cast to RfStatus unchanged, so a code with no named
                    // member passes through as a plain number.
                    if (result != 0)
                    {
                        return (RfStatus)result;
                    }

                    // Copies all 255 slots, including any zeros after the end of the name;
                    // Convert.ToChar on a uint throws only above 0xFFFF, which a ushort value
                    // never reaches.
                    for (int i = 0; i < maxDeviceName; i++)
                    {
                        deviceName[i] = Convert.ToChar(Convert.ToUInt32(deviceNameRawPtr[i]));
                    }
                }
            }

            Logger.LogRfCall(nameof(RfGetDongleInfo));
            // Unlike the connection check, a nonzero result here is only logged and does not
            // change the returned status.
            result = RfGetDongleInfo(&address, &fwVersion, &hwVersion, &deviceID, &modbusID);
            Logger.LogRfResult(nameof(RfGetDongleInfo), result);

            Logger.LogRfResult(nameof(RfGetDongleInfo), $" addr={address} fwVersion={fwVersion} hwVersion={hwVersion} deviceId={deviceID} modbusId={modbusID}");

            return RfStatus.RF_RESULT_OK;
        }

        /// <summary>
        /// Returns the status word written by RfGetConnectionStatus. The call's own result is only
        /// logged, so the method returns whatever was written into status, or 0 if nothing was
        /// written.
        /// </summary>
        public ushort GetConnectionStatus()
        {
            ushort status = 0;

            int result;
            const uint maxDeviceName = 255;



            unsafe
            {
                var deviceNameRaw = new ushort[maxDeviceName];
                fixed (ushort* deviceNameRawPtr = deviceNameRaw)
                {
                    Logger.LogRfCall(nameof(RfGetConnectionStatus));
                    result = RfGetConnectionStatus(&status, deviceNameRawPtr, maxDeviceName);
                    Logger.LogRfResult(nameof(RfGetConnectionStatus), result);


                }
            }

            return status;

        }

        /// <summary>
        /// Returns the firmware version from RfGetDongleInfo, or 0 when that call gives a nonzero
        /// result, so 0 also stands for failure.
        /// </summary>
        public unsafe int GetDongleVersion()
        {
            uint address = 0;
            ushort fwVersion = 0;
            ushort hwVersion = 0;
            ushort deviceID = 0;
            ushort modbusID = 0;

            if (RfGetDongleInfo(&address, &fwVersion, &hwVersion, &deviceID, &modbusID) != 0)
                return 0;
            return fwVersion;
        }

        /// <summary>
        /// The size is read first and bounds the copy: a size of 512 copies pData[0] through
        /// pData[511], and a size of 0 gives an empty array without reading the pointer.
        /// </summary>
        public unsafe byte[] GetProject()
        {
            Logger.LogRfCall(nameof(RfGetProjectSize));
            var size = RfGetProjectSize();
            Logger.LogRfResult(nameof(RfGetProjectSize), $"size={size}");
            var data = new byte[size];

            Logger.LogRfCall(nameof(RfGetProject));
            var pData = RfGetProject();
            for (int i = 0; i < size; i++)
            {
                data[i] = pData[i];
            }
            Logger.LogRfResult(nameof(RfGetProject), 0);

            return data;
        }

        /// <summary>
        /// Encodes the name as UTF-8 and the password as ASCII, pads them with zero bytes to 32 and
        /// 16 bytes, and passes them with the frequency and address list to RfSetProject.
        /// RfGenerateProject runs only if that call succeeds, and the first nonzero result is
        /// returned.
        /// </summary>
        public unsafe RfStatus SetProject(string name, string password, int frequency, uint[] addresses)
        {
            // ExtendArray never truncates, so a name over 32 UTF-8 bytes keeps its length and only
            // its first 32 bytes are copied below. A password over 16 bytes is passed whole.
            var pName = ArrayExtensions.ExtendArray(System.Text.Encoding.UTF8.GetBytes(name), 32);
            var pPsw = ArrayExtensions.ExtendArray(System.Text.Encoding.ASCII.GetBytes(password), 16);
            // Each UTF-8 byte is widened into its own ushort, not decoded to UTF-16: "Ab" becomes
            // 0x41, 0x62, 0, ..., and a two-byte character such as é becomes the two ushorts 0xC3
            // and 0xA9.
            var pNameRaw = new ushort[32];
            for (int i = 0; i < 32; i++)
            {
                pNameRaw[i] = pName[i];
            }

            fixed (ushort* nameRaw = pNameRaw)
            {
                fixed (byte* pPswRaw = pPsw)
                {
                    // fixed on an empty array yields a null pointer, so an empty address list
                    // reaches the library as a null pointer with length 0.
                    fixed (uint* pAddresses = addresses)
                    {
                        // set new project
                        Logger.LogRfCall(nameof(RfSetProject));
                        var result = RfSetProject(pAddresses, (uint)addresses.Length, pPswRaw, frequency, nameRaw);
                        Logger.LogRfResult(nameof(RfSetProject), result);
                        if (result != (int)RfStatus.RF_RESULT_OK)
                        {
                            return (RfStatus)result;
                        }

                        // generate binary project data
                        Logger.LogRfCall(nameof(RfGenerateProject));
                        result = RfGenerateProject();
                        Logger.LogRfResult(nameof(RfGenerateProject), result);
                        if (result != (int)RfStatus.RF_RESULT_OK)
                        {
                            return (RfStatus)result;
                        }
                    }
                }
            }

            return RfStatus.RF_RESULT_OK;
        }

        /// <summary>
        /// Passes the raw project bytes to RfPutProject as they are and returns its result. Unlike
        /// SetProject, nothing is generated afterwards.
        /// </summary>
        public unsafe RfStatus SetLegacyProject(byte[] data)
        {
            fixed (byte* pProject = data)
            {
                Logger.LogRfCall(nameof(RfPutProject));
                var result = RfPutProject(pProject, (uint)data.Length);
                Logger.LogRfResult(nameof(RfPutProject), result);
                if (result != (int)RfStatus.RF_RESULT_OK)
                {
                    return (RfStatus)result;
                }
            }

            return RfStatus.RF_RESULT_OK;
        }

        public RfStatus WriteToGateway()
        {
            Logger.LogRfCall(nameof(RfWriteIntoWCom));
            // 65000 is passed as the native timeout argument. _isWaiting is not set around this
            // call, so TryToCancelRequest does not break this wait.
            var result = RfWriteIntoWCom(65000);
            Logger.LogRfResult(nameof(RfWriteIntoWCom), result);

            return (RfStatus)result;
        }

        /// <summary>
        /// Returns the library's raw progress value for its last long operation, logged but not
        /// cast or checked.
        /// </summary>
        public int GetProgress()
        {
            Logger.LogRfCall(nameof(RfGetProgress));
            var result = RfGetProgress();
            Logger.LogRfResult(nameof(RfGetProgress), $"value={result}");
            return result;
        }

        public RfStatus CleanScan()
        {
            Logger.LogRfCall(nameof(RfScanListClean));
            var result = RfScanListClean();
            Logger.LogRfResult(nameof(RfScanListClean), result);
            return (RfStatus)result;
        }

        public RfStatus Scan()
        {
            Logger.LogRfCall(nameof(RfScan));
            var result = RfScan();
            Logger.LogRfResult(nameof(RfScan), result);

            return (RfStatus)result;
        }

        /// <summary>
        /// Reads the last scan's results into a list with room for deviceCountToRead entries (100
        /// by default). On a nonzero result the list stays empty and that status is returned.
        /// </summary>
        public unsafe RfStatus ReadDevices(out IList<RfDllDevice> rfDevices, uint deviceCountToRead = 100)
        {
            rfDevices = new List<RfDllDevice>();
            uint numberOfRfDevicesFound = 0;
            // The scratch array is pinned only inside this block, and each struct is copied into
            // the list by value before the pin is released; if 3 devices are found, pDevice[0]
            // through pDevice[2] are added.
            fixed (RfDllDevice* pDevice = new RfDllDevice[deviceCountToRead])
            {
                Logger.LogRfCall(nameof(RfGetScanResult));
                int result = RfGetScanResult(pDevice, deviceCountToRead, &numberOfRfDevicesFound);
                Logger.LogRfResult(nameof(RfGetScanResult), result);
                if (result != (int)RfStatus.RF_RESULT_OK)
                {
                    return (RfStatus)result;
                }

                for (int i = 0; i < numberOfRfDevicesFound; i++)
                {
                    rfDevices.Add(pDevice[i]);
                }
            }
            return RfStatus.RF_RESULT_OK;
        }

        /// <summary>
        /// Breaks any pending wait first, then reads modbusRegisterCnt registers from device
        /// rfAddr, starting at modbusStartAddr, into a pinned scratch buffer. data is allocated
        /// before the call, so on failure the caller still gets an all-zero array of the requested
        /// length along with the error status.
        /// </summary>
        public unsafe RfStatus Read(uint rfAddr, int modbusStartAddr, int modbusRegisterCnt, out ushort[] data)
        {
            TryToCancelRequest();
            data = new ushort[modbusRegisterCnt];
            fixed (ushort* pData = new ushort[modbusRegisterCnt])
            {
                // _isWaiting brackets only the native call. A TryToCancelRequest made while it is
                // set calls RfBreakWaitForResponse and clears the flag.
                _isWaiting = true;
                Logger.LogRfCall(nameof(RfModbusRegisterRead), $"rfAddr={rfAddr}, modbusStartAddr={modbusStartAddr}, modbusRegisterCnt={modbusRegisterCnt}");
                int result = RfModbusRegisterRead(rfAddr, modbusStartAddr, modbusRegisterCnt, pData, 65000);
                Logger.LogRfResult(nameof(RfModbusRegisterRead), result);
                _isWaiting = false;
                if (result != (int)RfStatus.RF_RESULT_OK)
                {
                    return (RfStatus)result;
                }

                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = pData[i];
                }
                Logger.LogRfResult(nameof(RfModbusRegisterRead), $"data=[{string.Join(", ", data)}]");
            }

            return RfStatus.RF_RESULT_OK;
        }
        /// <summary>
        /// Uses the same copy pattern as Read but reads the library's local cache: it passes no
        /// timeout, cancels no pending request and leaves _isWaiting untouched.
        /// </summary>
        public unsafe RfStatus ReadFromLocalCache(uint rfAddr, int modbusStartAddr, int modbusRegisterCnt, out ushort[] data)
        {
            data = new ushort[modbusRegisterCnt];
            fixed (ushort* pData = new ushort[modbusRegisterCnt])
            {
                Logger.LogRfCall(nameof(RfModbusRegisterLocalCacheRead), $"rfAddr={rfAddr}, modbusStartAddr={modbusStartAddr}, modbusRegisterCnt={modbusRegisterCnt}");
                int result = RfModbusRegisterLocalCacheRead(rfAddr, modbusStartAddr, modbusRegisterCnt, pData);
                Logger.LogRfResult(nameof(RfModbusRegisterLocalCacheRead), result);
                if (result != (int)RfStatus.RF_RESULT_OK)
                {
                    return (RfStatus)result;
                }

                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = pData[i];
                }
                Logger.LogRfResult(nameof(RfModbusRegisterLocalCacheRead), $"data=[{string.Join(", ", data)}]");
            }

            return RfStatus.RF_RESULT_OK;
        }

        /// <summary>
        /// Cancels any pending wait, then writes every element of data starting at modbusStartAddr.
        /// data.Length is passed as the register count, so an empty array sends a count of 0 with a
        /// null pointer.
        /// </summary>
        public unsafe RfStatus Write(uint rfAddr, int modbusStartAddr, ushort[] data)
        {
            TryToCancelRequest();
            fixed (ushort* pData = data)
            {
                _isWaiting = true;
                Logger.LogRfCall(nameof(RfModbusRegisterWrite), $"rfAddr={rfAddr}, modbusStartAddr={modbusStartAddr}, data=[{string.Join(", ", data)}]");
                int result = RfModbusRegisterWrite(rfAddr, modbusStartAddr, data.Length, pData, 65000);
                Logger.LogRfResult(nameof(RfModbusRegisterWrite), result);
                _isWaiting = false;
                if (result != (int)RfStatus.RF_RESULT_OK)
                {
                    return (RfStatus)result;
                }
            }

            return RfStatus.RF_RESULT_OK;
        }
        /// <summary>
        /// Writes into the library's local cache. It sets _isWaiting around the call as Write does,
        /// but does not cancel a pending request first.
        /// </summary>
        public unsafe RfStatus WriteToLocalCache(uint rfAddr, int modbusStartAddr, ushort[] data)
        {
            fixed (ushort* pData = data)
            {
                _isWaiting = true;
                Logger.LogRfCall(nameof(RfModbusRegisterLocalCacheWrite), $"rfAddr={rfAddr}, modbusStartAddr={modbusStartAddr}, data=[{string.Join(", ", data)}]");
                int result = RfModbusRegisterLocalCacheWrite(rfAddr, modbusStartAddr, data.Length, pData);
                Logger.LogRfResult(nameof(RfModbusRegisterLocalCacheWrite), result);
                _isWaiting = false;
                if (result != (int)RfStatus.RF_RESULT_OK)
                {
                    return (RfStatus)result;
                }
            }

            return RfStatus.RF_RESULT_OK;
        }

        /// <summary>
        /// Returns the RfWriteIntoSensors result; which sensors are still unwritten is queried
        /// separately through GetWritingIntoSensorsStatus.
        /// </summary>
        public RfStatus WriteProjectIntoSensors()
        {
            Logger.LogRfCall(nameof(RfWriteIntoSensors));
            var result = RfWriteIntoSensors();
            Logger.LogRfResult(nameof(RfWriteIntoSensors), result);

            return (RfStatus)result;
        }

        public RfStatus WriteIntoSensor(uint rfAddr)
        {
            Logger.LogRfCall(nameof(RfWriteIntoSensor));
            var result = RfWriteIntoSensor(rfAddr);
            Logger.LogRfResult(nameof(RfWriteIntoSensor), result);

            return (RfStatus)result;
        }

        /// <summary>
        /// Leaves room for requiredAddressCount addresses. On success, incompleteAddresses holds as
        /// many as the library reports: a count of 2 copies pAddresses[0] and pAddresses[1], and a
        /// count of 0 gives an empty array. On a nonzero result it is null.
        /// </summary>
        public unsafe RfStatus GetWritingIntoSensorsStatus(uint requiredAddressCount, out uint[] incompleteAddresses)
        {
            uint numberOfIncompleteAddresses;
            fixed (uint* pAddresses = new uint[requiredAddressCount])
            {
                Logger.LogRfCall(nameof(RfIsWriteSensorsComplete));
                int result = RfIsWriteSensorsComplete(pAddresses, requiredAddressCount, &numberOfIncompleteAddresses);
                Logger.LogRfResult(nameof(RfIsWriteSensorsComplete), result);
                if (result != (int)RfStatus.RF_RESULT_OK)
                {
                    incompleteAddresses = null;
                    return (RfStatus)result;
                }

                incompleteAddresses = new uint[numberOfIncompleteAddresses];
                for (int i = 0; i < numberOfIncompleteAddresses; i++)
                {
                    incompleteAddresses[i] = pAddresses[i];
                }
                Logger.LogRfResult(nameof(RfIsWriteSensorsComplete), $"data=[{string.Join(", ", incompleteAddresses)}]");
            }

            return RfStatus.RF_RESULT_OK;
        }

        /// <summary>
        /// Lets the library fill a zeroed buffer, then groups the used lines by address into
        /// DeviceReports, naming each device from its first line. With sensorsCount 2 there are 12
        /// slots; if three lines carry one nonzero address and the rest stay zero, the report has
        /// one device with three values. The report is built even when the result is nonzero, and
        /// that result is returned with it.
        /// </summary>
        public unsafe RfStatus GenerateReport(int sensorsCount, out RfReport report)
        {
            // Each sensor has room for a line per value type (six in ValuesReport).
            var lines = new RfReportData[sensorsCount * 6];
            int result;
            fixed (RfReportData* pReportData = lines)
            {
                Logger.LogRfCall(nameof(RfGenerateReport));
                result = RfGenerateReport(pReportData);
                Logger.LogRfResult(nameof(RfGenerateReport), result);
            }

            // A line whose address is 0 is unused; the others are grouped into one report a device.
            report = new RfReport
            {
                Devices = lines
                    .Where(line => line.RfAddress != 0)
                    .GroupBy(line => line.RfAddress)
                    .Select(device => new DeviceReport
                    {
                        Name = GetReportName(device.First()),
                        RfAddress = device.Key,
                        Values = device.Select(line => new ValuesReport
                        {
                            DeviceRegister = line.DeviceRegister,
                            ValueType = line.ValueType,
                            GwRegister = line.GwRegister
                        }).ToList()
                    }).ToList()
            };

            return (RfStatus)result;
        }

        /// <summary>
        /// Joins the 16 name chars and cuts at the first '\0', so "Room1" followed by zeros gives
        /// "Room1"; a name that fills all 16 chars is kept whole.
        /// </summary>
        private static string GetReportName(RfReportData line)
        {
            var name = new string(new[]
            {
                line.Name0, line.Name1, line.Name2, line.Name3, line.Name4, line.Name5, line.Name6, line.Name7,
                line.Name8, line.Name9, line.Name10, line.Name11, line.Name12, line.Name13, line.Name14, line.Name15
            });
            var end = name.IndexOf('\0');
            return end < 0 ? name : name.Substring(0, end);
        }

        /// <summary>
        /// Calls RfBreakWaitForResponse only while _isWaiting is set, and clears the flag whatever
        /// the result. Otherwise it returns RF_RESULT_OK without a native call.
        /// </summary>
        public RfStatus TryToCancelRequest()
        {
            if (_isWaiting)
            {
                Logger.LogRfCall(nameof(RfBreakWaitForResponse));
                var result = RfBreakWaitForResponse();
                Logger.LogRfResult(nameof(RfBreakWaitForResponse), result);
                _isWaiting = false;
                return (RfStatus)result;
            }

            return RfStatus.RF_RESULT_OK;
        }
    }
}
