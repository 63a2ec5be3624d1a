/*
 * Stand-in for RF.dll, the dongle maker's native library that drives the USB radio dongle and
 * through it the gateways and sensors. The dongle and its devices are not on these machines, so
 * this plain stand-in holds a dongle and a fixed set of devices in range, each with its Modbus
 * registers and in the scan list from RfInit on, and keeps the project as the library would. It
 * exports only the functions the core's DllWrapper calls, with the signatures of DllExterns.
 */

#define _POSIX_C_SOURCE 199309L /* nanosleep */

#include <stdatomic.h>
#include <stdint.h>
#include <string.h>
#include <time.h>

/* RfStatus */
enum
{
    RF_RESULT_OK,
    RF_RESULT_IDLE,
    RF_RESULT_WAIT,
    RF_RESULT_TIMEOUT,
    RF_RESULT_BREAK,
    RF_RESULT_INVALID_PARAMETER,
    RF_RESULT_BUSY,
    RF_RESULT_ERROR,
    RF_RESULT_DISCONNECTED
};

#pragma pack(push, 1)
typedef struct
{
    uint32_t rfAddress;
    uint16_t lastCommunication;
    int8_t rssi;
    uint8_t defaultKey;
} RfDllDevice;

typedef struct
{
    uint16_t name[16];
    uint32_t rfAddress;
    uint32_t deviceRegister;
    uint32_t valueType;
    uint32_t gwRegister;
} RfReportData;
#pragma pack(pop)

/* Zero-based register addresses, as the core passes them (its Modbus maps are one-based). */
#define REG_COUNT 128
#define REG_MODBUS_ID 0
#define REG_BAUDRATE 3
#define REG_PARITY 4
#define REG_NAME 8
#define REG_NAME_COUNT 8
#define REG_BATTERY 31 /* VBat in the low byte, battery state (tenths) in the high byte */
#define REG_UPTIME_LOW 40 /* no map entry: plain registers for the report */
#define REG_UPTIME_HIGH 41
#define REG_TEMPERATURE 50
#define REG_RH 53
#define REG_CO2 54
#define REG_PERIOD_W_RU 67 /* high byte */
#define REG_PERIOD_W_100 68

#define MAX_PROJECT_DEVICES 64
#define PROJECT_MAGIC "RFPJ"
#define PROJECT_HEADER_SIZE (4 + 4 + 16 + 32 * 2 + 4)

typedef struct
{
    uint32_t addr;
    int8_t rssi;
    uint16_t lastCommunication;
    const char *name;
    uint16_t modbusId, temperature, rh, co2, vbat, batState, baudrate, parity;
} DeviceStart;

/* The devices in range: two gateways (8...), two W-100 (A...), two W-RU (2...) and one of no kind. */
static const DeviceStart deviceStarts[] = {
    { .addr = 0x80001001, .rssi = -48, .lastCommunication = 3, .name = "Hall", .baudrate = 0x0D01, .parity = 0 },
    { .addr = 0x80001002, .rssi = -71, .lastCommunication = 12, .name = "Basement", .baudrate = 0x1101, .parity = 6 },
    { .addr = 0xA0002001, .rssi = -55, .lastCommunication = 5, .name = "Office", .modbusId = 0xF018,
      .temperature = 2150, .rh = 4520, .vbat = 36, .batState = 7 },
    { .addr = 0xA0002002, .rssi = -80, .lastCommunication = 40, .name = "Storage", .modbusId = 0xF009,
      .temperature = 1870, .rh = 5120, .vbat = 31, .batState = 4 },
    { .addr = 0x20003001, .rssi = -62, .lastCommunication = 8, .name = "Lab", .modbusId = 0x0515,
      .temperature = 2210, .rh = 3870, .co2 = 612, .vbat = 35, .batState = 9 },
    { .addr = 0x20003002, .rssi = -44, .lastCommunication = 20, .name = "Server room", .modbusId = 0x0516,
      .temperature = 2430, .rh = 3350, .co2 = 845, .vbat = 33, .batState = 5 },
    { .addr = 0x50004001, .rssi = -66, .lastCommunication = 2, .name = "Unknown" },
};

#define DEVICE_COUNT (sizeof(deviceStarts) / sizeof(deviceStarts[0]))

typedef struct
{
    uint16_t registers[REG_COUNT];
    uint16_t cache[REG_COUNT];
    uint8_t cacheWritten[REG_COUNT];
} Device;

static Device devices[DEVICE_COUNT];
static int devicesReady;

static RfDllDevice scanList[DEVICE_COUNT];
static uint32_t scanCount;

static uint32_t projectAddresses[MAX_PROJECT_DEVICES];
static uint32_t projectCount;
static uint8_t projectPassword[16];
static int32_t projectFrequency;
static uint16_t projectName[32];
static uint8_t projectData[PROJECT_HEADER_SIZE + 4 * MAX_PROJECT_DEVICES];
static int64_t projectDataSize;

static uint32_t incompleteSensors[MAX_PROJECT_DEVICES];
static uint32_t incompleteCount;
/* Set by RfWriteIntoSensors, cleared by a new project: whether there is a sensor write to report on. */
static int writingSensors;

/* Read by another thread while RfWriteIntoWCom runs. */
static atomic_int progress;

static char Kind(uint32_t addr)
{
    /* The first hex digit, as the core reads it. */
    while (addr > 0xF)
    {
        addr >>= 4;
    }
    return addr == 0x8 ? 'G' : addr == 0xA ? 'T' : addr == 0x2 ? 'R' : 0;
}

static int IsSensor(uint32_t addr)
{
    return Kind(addr) == 'T' || Kind(addr) == 'R';
}

static Device *FindDevice(uint32_t addr)
{
    for (uint32_t i = 0; i < DEVICE_COUNT; i++)
    {
        if (deviceStarts[i].addr == addr)
        {
            return &devices[i];
        }
    }
    return NULL;
}

static void SetUpDevices(void)
{
    for (uint32_t i = 0; i < DEVICE_COUNT; i++)
    {
        const DeviceStart *s = &deviceStarts[i];
        uint16_t *r = devices[i].registers;
        memset(&devices[i], 0, sizeof(devices[i]));
        /* The name packs two ASCII characters a register, the first in the low byte. */
        for (uint32_t c = 0; s->name[c] != '\0' && c < REG_NAME_COUNT * 2; c++)
        {
            r[REG_NAME + c / 2] |= (uint16_t)((uint8_t)s->name[c] << (c % 2 ? 8 : 0));
        }
        if (Kind(s->addr) == 'G')
        {
            r[REG_BAUDRATE] = s->baudrate;
            r[REG_PARITY] = s->parity;
            continue;
        }
        if (!IsSensor(s->addr))
        {
            continue;
        }
        r[REG_MODBUS_ID] = s->modbusId;
        r[REG_BATTERY] = (uint16_t)(s->batState << 8 | s->vbat);
        r[REG_TEMPERATURE] = s->temperature;
        r[REG_RH] = s->rh;
        r[REG_CO2] = s->co2;
        if (Kind(s->addr) == 'R')
        {
            r[REG_PERIOD_W_RU] = 30 << 8;
        }
        else
        {
            r[REG_PERIOD_W_100] = 8;
        }
    }
    devicesReady = 1;
}

/* Finds the device for a register call: missing when rfAddr is not in range, else the range check. */
static int32_t FindRegisters(Device **device, uint32_t rfAddr, int32_t start, int32_t count, const uint16_t *registers, int32_t missing)
{
    *device = FindDevice(rfAddr);
    if (*device == NULL)
    {
        return missing;
    }
    if (registers == NULL || start < 0 || count <= 0 || start + count > REG_COUNT)
    {
        return RF_RESULT_INVALID_PARAMETER;
    }
    return RF_RESULT_OK;
}

static void Put32(uint8_t *p, uint32_t value)
{
    for (int i = 0; i < 4; i++)
    {
        p[i] = (uint8_t)(value >> (8 * i));
    }
}

static uint32_t Get32(const uint8_t *p)
{
    return (uint32_t)p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24;
}

int32_t RfScan(void);

void RfInit(void)
{
    if (!devicesReady)
    {
        SetUpDevices();
    }
    /* The dongle hears the devices in range from the start. */
    RfScan();
}

void RfGetDllInfo(uint16_t *pVersion, uint16_t *pStatus)
{
    *pVersion = 120;
    *pStatus = RF_RESULT_OK;
}

int32_t RfGetConnectionStatus(uint16_t *pStatus, uint16_t *pDeviceName, uint32_t deviceNameLength)
{
    static const char name[] = "RF USB dongle";
    uint32_t i = 0;
    for (; name[i] != '\0' && i + 1 < deviceNameLength; i++)
    {
        pDeviceName[i] = (uint16_t)name[i];
    }
    if (deviceNameLength > 0)
    {
        pDeviceName[i] = 0;
    }
    *pStatus = RF_RESULT_OK;
    return RF_RESULT_OK;
}

int32_t RfGetDongleInfo(uint32_t *pAddr, uint16_t *pFwVersion, uint16_t *pHwVersion, uint16_t *pDeviceID, uint16_t *pModbusID)
{
    *pAddr = 0x10000001;
    *pFwVersion = 412;
    *pHwVersion = 3;
    *pDeviceID = 0x0A28;
    *pModbusID = 1;
    return RF_RESULT_OK;
}

int32_t RfScanListClean(void)
{
    scanCount = 0;
    return RF_RESULT_OK;
}

int32_t RfScan(void)
{
    for (scanCount = 0; scanCount < DEVICE_COUNT; scanCount++)
    {
        scanList[scanCount].rfAddress = deviceStarts[scanCount].addr;
        scanList[scanCount].lastCommunication = deviceStarts[scanCount].lastCommunication;
        scanList[scanCount].rssi = deviceStarts[scanCount].rssi;
        scanList[scanCount].defaultKey = 1;
    }
    return RF_RESULT_OK;
}

int32_t RfGetScanResult(RfDllDevice *pDevice, uint32_t deviceListLength, uint32_t *devicesFound)
{
    uint32_t count = scanCount < deviceListLength ? scanCount : deviceListLength;
    if (count > 0)
    {
        memcpy(pDevice, scanList, count * sizeof(RfDllDevice));
    }
    *devicesFound = count;
    return RF_RESULT_OK;
}

int32_t RfSetProject(uint32_t *pAddr, uint32_t addrListLength, uint8_t *pPsw, int32_t freq, uint16_t *pProjectName)
{
    if (addrListLength > MAX_PROJECT_DEVICES || (addrListLength > 0 && pAddr == NULL) || pPsw == NULL || pProjectName == NULL)
    {
        return RF_RESULT_INVALID_PARAMETER;
    }
    if (addrListLength > 0)
    {
        memcpy(projectAddresses, pAddr, addrListLength * sizeof(uint32_t));
    }
    projectCount = addrListLength;
    memcpy(projectPassword, pPsw, sizeof(projectPassword));
    projectFrequency = freq;
    memcpy(projectName, pProjectName, sizeof(projectName));
    writingSensors = 0;
    return RF_RESULT_OK;
}

/* The project's bytes: "RFPJ", band, password, name, address count, addresses (little-endian). */
int32_t RfGenerateProject(void)
{
    uint8_t *p = projectData;
    memcpy(p, PROJECT_MAGIC, 4);
    Put32(p + 4, (uint32_t)projectFrequency);
    memcpy(p + 8, projectPassword, 16);
    for (int i = 0; i < 32; i++)
    {
        p[24 + 2 * i] = (uint8_t)projectName[i];
        p[25 + 2 * i] = (uint8_t)(projectName[i] >> 8);
    }
    Put32(p + 88, projectCount);
    for (uint32_t i = 0; i < projectCount; i++)
    {
        Put32(p + PROJECT_HEADER_SIZE + 4 * i, projectAddresses[i]);
    }
    projectDataSize = PROJECT_HEADER_SIZE + 4 * projectCount;
    return RF_RESULT_OK;
}

uint8_t *RfGetProject(void)
{
    return projectData;
}

int64_t RfGetProjectSize(void)
{
    return projectDataSize;
}

int32_t RfPutProject(uint8_t *data, uint32_t size)
{
    if (data == NULL || size < PROJECT_HEADER_SIZE || memcmp(data, PROJECT_MAGIC, 4) != 0)
    {
        return RF_RESULT_INVALID_PARAMETER;
    }
    uint32_t count = Get32(data + 88);
    if (count > MAX_PROJECT_DEVICES || size != PROJECT_HEADER_SIZE + 4 * count)
    {
        return RF_RESULT_INVALID_PARAMETER;
    }
    projectFrequency = (int32_t)Get32(data + 4);
    memcpy(projectPassword, data + 8, 16);
    for (int i = 0; i < 32; i++)
    {
        projectName[i] = (uint16_t)(data[24 + 2 * i] | data[25 + 2 * i] << 8);
    }
    projectCount = count;
    for (uint32_t i = 0; i < count; i++)
    {
        projectAddresses[i] = Get32(data + PROJECT_HEADER_SIZE + 4 * i);
    }
    memcpy(projectData, data, size);
    projectDataSize = size;
    return RF_RESULT_OK;
}

int32_t RfGetProgress(void)
{
    return atomic_load(&progress);
}

int32_t RfWriteIntoWCom(uint32_t timeout)
{
    (void)timeout;
    int hasGateway = 0;
    for (uint32_t i = 0; i < projectCount; i++)
    {
        hasGateway |= Kind(projectAddresses[i]) == 'G';
    }
    if (!hasGateway)
    {
        return RF_RESULT_ERROR;
    }
    /* Twenty steps of 15 ms: about 300 ms in all. */
    const struct timespec step = { 0, 15 * 1000 * 1000 };
    for (int value = 0; value <= 100; value += 5)
    {
        atomic_store(&progress, value);
        nanosleep(&step, NULL);
    }
    return RF_RESULT_OK;
}

int32_t RfBreakWaitForResponse(void)
{
    return RF_RESULT_OK;
}

int32_t RfModbusRegisterRead(uint32_t rfAddr, int32_t modbusStartAddr, int32_t modbusRegisterCnt, uint16_t *modbusRegisters, uint32_t timeout)
{
    (void)timeout;
    Device *device;
    int32_t status = FindRegisters(&device, rfAddr, modbusStartAddr, modbusRegisterCnt, modbusRegisters, RF_RESULT_TIMEOUT);
    if (status == RF_RESULT_OK)
    {
        memcpy(modbusRegisters, device->registers + modbusStartAddr, (size_t)modbusRegisterCnt * 2);
    }
    return status;
}

int32_t RfModbusRegisterWrite(uint32_t rfAddr, int32_t modbusStartAddr, int32_t modbusRegisterCnt, uint16_t *modbusRegisters, uint32_t timeout)
{
    (void)timeout;
    Device *device;
    int32_t status = FindRegisters(&device, rfAddr, modbusStartAddr, modbusRegisterCnt, modbusRegisters, RF_RESULT_TIMEOUT);
    if (status == RF_RESULT_OK)
    {
        memcpy(device->registers + modbusStartAddr, modbusRegisters, (size_t)modbusRegisterCnt * 2);
    }
    return status;
}

/* The local cache involves no radio, so an address not in range is an invalid parameter. */
int32_t RfModbusRegisterLocalCacheRead(uint32_t rfAddr, int32_t modbusStartAddr, int32_t modbusRegisterCnt, uint16_t *modbusRegisters)
{
    Device *device;
    int32_t status = FindRegisters(&device, rfAddr, modbusStartAddr, modbusRegisterCnt, modbusRegisters, RF_RESULT_INVALID_PARAMETER);
    if (status == RF_RESULT_OK)
    {
        memcpy(modbusRegisters, device->cache + modbusStartAddr, (size_t)modbusRegisterCnt * 2);
    }
    return status;
}

int32_t RfModbusRegisterLocalCacheWrite(uint32_t rfAddr, int32_t modbusStartAddr, int32_t modbusRegisterCnt, uint16_t *modbusRegisters)
{
    Device *device;
    int32_t status = FindRegisters(&device, rfAddr, modbusStartAddr, modbusRegisterCnt, modbusRegisters, RF_RESULT_INVALID_PARAMETER);
    if (status == RF_RESULT_OK)
    {
        memcpy(device->cache + modbusStartAddr, modbusRegisters, (size_t)modbusRegisterCnt * 2);
        memset(device->cacheWritten + modbusStartAddr, 1, (size_t)modbusRegisterCnt);
    }
    return status;
}

/* Copies the registers written into the device's cache since the last copy into the device. */
int32_t RfWriteIntoSensor(uint32_t rfAddr)
{
    Device *device = FindDevice(rfAddr);
    if (device == NULL)
    {
        return RF_RESULT_TIMEOUT;
    }
    for (int i = 0; i < REG_COUNT; i++)
    {
        if (device->cacheWritten[i])
        {
            device->registers[i] = device->cache[i];
            device->cacheWritten[i] = 0;
        }
    }
    return RF_RESULT_OK;
}

int32_t RfWriteIntoSensors(void)
{
    incompleteCount = 0;
    writingSensors = 1;
    for (uint32_t i = 0; i < projectCount; i++)
    {
        if (IsSensor(projectAddresses[i]))
        {
            incompleteSensors[incompleteCount++] = projectAddresses[i];
        }
    }
    return RF_RESULT_OK;
}

/* Each call completes one more sensor, then reports those still incomplete; an error with no write. */
int32_t RfIsWriteSensorsComplete(uint32_t *pAddr, uint32_t addrListLength, uint32_t *pAddrIncompleteCnt)
{
    if (!writingSensors)
    {
        return RF_RESULT_ERROR;
    }
    if (incompleteCount > 0)
    {
        incompleteCount--;
        memmove(incompleteSensors, incompleteSensors + 1, incompleteCount * sizeof(uint32_t));
    }
    uint32_t count = incompleteCount < addrListLength ? incompleteCount : addrListLength;
    if (count > 0)
    {
        memcpy(pAddr, incompleteSensors, count * sizeof(uint32_t));
    }
    *pAddrIncompleteCnt = count;
    return RF_RESULT_OK;
}

/*
 * A line per value of each sensor in the project: value types as RfReport.cs reads them, device
 * registers one-based as in the core's Modbus maps, gateway registers numbered in order.
 */
int32_t RfGenerateReport(RfReportData *pReportData)
{
    static const struct { uint32_t valueType, reg; int wRuOnly; } values[] = {
        { 0, REG_TEMPERATURE, 0 },
        { 1, REG_RH, 0 },
        { 2, REG_CO2, 1 },
        { 3, REG_BATTERY, 0 },
        { 4, REG_UPTIME_LOW, 0 },
        { 5, REG_UPTIME_HIGH, 0 },
    };
    if (pReportData == NULL)
    {
        return RF_RESULT_INVALID_PARAMETER;
    }
    uint32_t line = 0;
    for (uint32_t i = 0; i < projectCount; i++)
    {
        uint32_t addr = projectAddresses[i];
        if (!IsSensor(addr))
        {
            continue;
        }
        uint16_t name[16] = { 0 };
        Device *device = FindDevice(addr);
        for (int c = 0; device != NULL && c < 16; c++)
        {
            uint16_t reg = device->registers[REG_NAME + c / 2];
            name[c] = c % 2 ? reg >> 8 : reg & 0xFF;
        }
        for (uint32_t v = 0; v < sizeof(values) / sizeof(values[0]); v++)
        {
            if (values[v].wRuOnly && Kind(addr) != 'R')
            {
                continue;
            }
            RfReportData *out = &pReportData[line++];
            memcpy(out->name, name, sizeof(name));
            out->rfAddress = addr;
            out->deviceRegister = values[v].reg + 1;
            out->valueType = values[v].valueType;
            out->gwRegister = line;
        }
    }
    return RF_RESULT_OK;
}
