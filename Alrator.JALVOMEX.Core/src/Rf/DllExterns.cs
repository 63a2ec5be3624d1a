using System.Runtime.InteropServices;

namespace Alrator.JALVOMEX.Core.Rf
{
    public class DllExterns
    {
        /// <summary>
        /// This matches the sixteen Name fields of RfReportData.
        /// </summary>
        public const int RfReportDataNameSize = 16;

        /// <summary>
        /// Describes Rf device representation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RfDllDevice
        {
            public uint RfAddress;
            public ushort LastCommunication;
            public sbyte Rssi;
            public byte DefaultKey;
        };

        /// <summary>
        /// Describes a line of the Rf report.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RfReportData
        {
            /// <summary>
            /// The char size follows the marshaller's charset for this struct, which has none set.
            /// The fields must match the library's element width.
            /// </summary>
            public char Name0;
            public char Name1;
            public char Name2;
            public char Name3;
            public char Name4;
            public char Name5;
            public char Name6;
            public char Name7;
            public char Name8;
            public char Name9;
            public char Name10;
            public char Name11;
            public char Name12;
            public char Name13;
            public char Name14;
            public char Name15;
            public uint RfAddress;
            public uint DeviceRegister;
            public uint ValueType;
            public uint GwRegister;
        };

        /// <summary>
        /// Initializes RF library.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfInit")]
        protected static extern void RfInit();

        /// <summary>
        /// Gets version of RF library and connections status.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGetDllInfo")]
        protected static extern unsafe void RfGetDllInfo(ushort* pVersion, ushort* pStatus);

        /// <summary>
        /// Etrieves real-time status of USB wireless connection.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGetConnectionStatus")]
        protected static extern unsafe int RfGetConnectionStatus(ushort* pStatus, ushort* pDeviceName, uint deviceNameLength);

        /// <summary>
        /// Reads hardware info from the dongle.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGetDongleInfo")]
        protected static extern unsafe int RfGetDongleInfo(uint* pAddr, ushort* pFwVersion, ushort* pHwVersion, ushort* pDeviceID, ushort* pModbusID);

        /// <summary>
        /// Clears address list of scanned devices.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfScanListClean")]
        protected static extern int RfScanListClean();

        /// <summary>
        /// Scans RF device addresses.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfScan")]
        protected static extern int RfScan();

        /// <summary>
        /// Gets result of scanning.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGetScanResult")]
        protected static extern unsafe int RfGetScanResult(RfDllDevice* pDevice, uint deviceListLength, uint* devicesFound);

        /// <summary>
        /// Sets current project settings (address list, name, password, frequtnce) into RAM.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfSetProject")]
        protected static extern unsafe int RfSetProject(uint* pAddr, uint addrListLength, byte* pPsw, int freq, ushort* pProjectName);

        /// <summary>
        /// Generates current project file (*.mkp) for the dll meaning.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGenerateProject")]
        protected static extern int RfGenerateProject();

        /// <summary>
        /// Gets current project file (*.mkp) for the dll meaning.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGetProject")]
        protected static extern unsafe byte* RfGetProject();

        /// <summary>
        /// Geta size of project data (if pRfGetProject is not NULL)
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGetProjectSize")]
        protected static extern long RfGetProjectSize();

        /// <summary>
        /// Gets progress of long last operation.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGetProgress")]
        protected static extern int RfGetProgress();

        /// <summary>
        /// Writes project into the gateway.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfWriteIntoWCom")]
        protected static extern int RfWriteIntoWCom(uint timeout);

        /// <summary>
        /// Breaks waiting for the response of the current request.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfBreakWaitForResponse")]
        protected static extern int RfBreakWaitForResponse();

        /// <summary>
        /// Reads modbus registers from the device.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfModbusRegisterRead")]
        protected static extern unsafe int RfModbusRegisterRead(uint rfAddr, int modbusStartAddr, int modbusRegisterCnt, ushort* modbusRegisters, uint timeout);

        /// <summary>
        /// Writes modbus registers into the device.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfModbusRegisterWrite")]
        protected static extern unsafe int RfModbusRegisterWrite(uint rfAddr, int modbusStartAddr, int modbusRegisterCnt, ushort* modbusRegisters, uint timeout);
        /// <summary>
        /// Reads modbus registers from the local cache.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfModbusRegisterLocalCacheRead")]
        protected static extern unsafe int RfModbusRegisterLocalCacheRead(uint rfAddr, int modbusStartAddr, int modbusRegisterCnt, ushort* modbusRegisters);

        /// <summary>
        /// Writes modbus registers into the local cache.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfModbusRegisterLocalCacheWrite")]
        protected static extern unsafe int RfModbusRegisterLocalCacheWrite(uint rfAddr, int modbusStartAddr, int modbusRegisterCnt, ushort* modbusRegisters);

        /// <summary>
        /// Writes project into the sensors.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfWriteIntoSensors")]
        protected static extern int RfWriteIntoSensors();

        /// <summary>
        /// Gets addresses of the sensors which are not written yet.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfIsWriteSensorsComplete")]
        protected static extern unsafe int RfIsWriteSensorsComplete(uint* pAddr, uint addrListLength, uint* pAddrIncompleteCnt);

        /// <summary>
        /// Writes project into the sensor.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfWriteIntoSensor")]
        protected static extern int RfWriteIntoSensor(uint rfAddr);

        /// <summary>
        /// Puts project data (*.mkp) into the library.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfPutProject")]
        protected static extern unsafe int RfPutProject(byte* data, uint size);

        /// <summary>
        /// Fills the caller's buffer with report lines, and the return value is passed on as the
        /// result.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGenerateReport")]
        protected static extern unsafe int RfGenerateReport(RfReportData* pReportData);

        /// <summary>
        /// Each getter takes a report line index.
        /// </summary>
        [DllImport(@"RF.dll", EntryPoint = "RfGetReportName")]
        protected static extern unsafe char* RfGetReportName(uint line);

        [DllImport(@"RF.dll", EntryPoint = "RfGetReportAddress")]
        protected static extern uint RfGetReportAddress(uint line);

        [DllImport(@"RF.dll", EntryPoint = "RfGetReportDeviceRegister")]
        protected static extern uint RfGetReportDeviceRegister(uint line);

        [DllImport(@"RF.dll", EntryPoint = "RfGetReportValueType")]
        protected static extern uint RfGetReportValueType(uint line);

        [DllImport(@"RF.dll", EntryPoint = "RfGetReportWComRegister")]
        protected static extern uint RfGetReportWComRegister(uint line);
    }
}
