/* Stand-in for FTDI's D2XX driver (FTD2XX.dll), built as libFTD2XX.so for Mono's DllImport("FTD2XX.dll"),
   together with the one device behind it: the temperature test fixture ("Pelmemex TABOARD"), a plate of
   16 thermistors laid on the chuck. Only the FT_* functions that FTDI.cs calls.
   The fixture keeps its EEPROM: the calibration header at 32 (4 points, table of raw counts, thermistor,
   IHS type STF) and its 4 calibration points from 64, each sensor's raw count at 0, 40, 80 and 120 C.
   It answers an EEPROM read (14 AH AL LEN, LEN + 1 padding bytes) with 14 AH AL LEN, the bytes, 1F;
   88 starts and 33 stops its stream, a frame (FF 13 13 13, 16 raw counts little-endian, 43) every 250 ms.
   Its sensors read the chuck temperature that the board stand-in (controllerboard.py) writes to chuck.txt
   in the working directory, 0.5 C lower (the chip side of the plate); without that file it sends no frame.
   Sensor s is a thermistor of R25 10 kOhm x (1 + 0.004 (s - 8)), B 3950 K, counted as R * 2^28 / 48500.
   The fixture is unplugged while the file no-ttf is in the working directory. */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2
#define FT_LIST_NUMBER_ONLY 0x80000000u
#define HANDLE 1u
#define DESCRIPTION "Pelmemex TABOARD"
#define OFFSET (-0.5)
#define POINTS 4

static const double pointTemps[POINTS] = { 0, 40, 80, 120 };
/* the sensor wired to each raw channel of a frame */
static const int channelSensor[16] = { 15, 14, 10, 11, 0, 1, 5, 4, 12, 13, 9, 8, 3, 2, 6, 7 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned char eeprom[7500];
static unsigned char rx[4096], command[40];
static unsigned rxLength, commandLength;
static int opened, streaming;
static double lastFrame;

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

static int valid(uint32_t handle)
{
    return handle == HANDLE && opened;
}

static uint32_t rawCount(int sensor, double celsius)
{
    double r = 10000.0 * (1 + 0.004 * (sensor - 8)) * exp(3950.0 * (1 / (celsius + 273.15) - 1 / 298.15));
    return (uint32_t)(r * 268435456.0 / 48500.0 + 0.5);
}

static void fillEeprom(void)
{
    unsigned char *h = eeprom + 32;
    int p, s;
    memset(eeprom, 0xFF, sizeof eeprom);
    memset(h, 0, 32);
    h[0] = h[1] = POINTS;
    h[3] = 14; h[4] = 3; h[5] = 2023 - 1900; /* calibrated 14 March 2023 */
    h[7] = 1; /* serial */
    h[8] = 3;
    memcpy(h + 9, "STF", 3);
    memcpy(h + 28, "\x34\x78\xFF\x01", 4);
    for (p = 0; p < POINTS; p++) {
        unsigned char *d = eeprom + 64 + p * 96;
        unsigned t = (unsigned)(pointTemps[p] * 500);
        memset(d, 0, 32);
        d[0] = p;
        d[1] = d[3] = t >> 8;
        d[2] = d[4] = t & 0xFF;
        for (s = 0; s < 16; s++) {
            uint32_t v = rawCount(s, pointTemps[p]);
            d[32 + 4 * s] = v >> 24; d[33 + 4 * s] = v >> 16; d[34 + 4 * s] = v >> 8; d[35 + 4 * s] = v;
        }
    }
}

static void queue(const unsigned char *bytes, unsigned n)
{
    if (rxLength + n <= sizeof rx) {
        memcpy(rx + rxLength, bytes, n);
        rxLength += n;
    }
}

static void streamFrame(void)
{
    unsigned char frame[69] = { 0xFF, 0x13, 0x13, 0x13 };
    double chuck;
    int i;
    FILE *f = fopen("chuck.txt", "r");
    if (!f)
        return;
    i = fscanf(f, "%lf", &chuck);
    fclose(f);
    if (i != 1)
        return;
    for (i = 0; i < 16; i++) {
        uint32_t v = rawCount(channelSensor[i], chuck + OFFSET);
        frame[4 + 4 * i] = v; frame[5 + 4 * i] = v >> 8; frame[6 + 4 * i] = v >> 16; frame[7 + 4 * i] = v >> 24;
    }
    frame[68] = 0x43;
    queue(frame, sizeof frame);
}

/* one byte from the host */
static void receive(unsigned char b)
{
    if (commandLength == 0) {
        if (b == 0x88 && !streaming) {
            streaming = 1;
            lastFrame = 0;
        } else if (b == 0x33)
            streaming = 0;
        else if (b == 0x14)
            command[commandLength++] = b;
        return;
    }
    command[commandLength++] = b;
    if (commandLength == 4 && command[3] > 32)
        commandLength = 0;
    else if (commandLength > 4 && commandLength == 5u + command[3]) {
        unsigned address = command[1] << 8 | command[2];
        unsigned char reply[40];
        memcpy(reply, command, 4);
        memcpy(reply + 4, eeprom + address, command[3]);
        reply[4 + command[3]] = 0x1F;
        queue(reply, 5 + command[3]);
        commandLength = 0;
    }
}

int FT_ListDevices(void *arg1, void *arg2, uint32_t flags)
{
    unsigned count = access("no-ttf", F_OK) != 0;
    if (flags & FT_LIST_NUMBER_ONLY) {
        *(uint32_t *)arg1 = count;
        return FT_OK;
    }
    if ((uint32_t)(uintptr_t)arg1 >= count)
        return FT_DEVICE_NOT_FOUND;
    strcpy(arg2, DESCRIPTION);
    return FT_OK;
}

int FT_OpenEx(void *arg1, uint32_t flags, uint32_t *handle)
{
    if (access("no-ttf", F_OK) == 0 || strcmp(arg1, DESCRIPTION) != 0)
        return FT_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    fillEeprom();
    opened = 1;
    rxLength = commandLength = 0;
    pthread_mutex_unlock(&lock);
    *handle = HANDLE;
    return FT_OK;
}

int FT_Close(uint32_t handle)
{
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    opened = 0;
    return FT_OK;
}

int FT_Read(uint32_t handle, void *buffer, uint32_t n, uint32_t *read)
{
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    pthread_mutex_lock(&lock);
    if (n > rxLength)
        n = rxLength;
    memcpy(buffer, rx, n);
    memmove(rx, rx + n, rxLength - n);
    rxLength -= n;
    pthread_mutex_unlock(&lock);
    *read = n;
    return FT_OK;
}

int FT_Write(uint32_t handle, void *buffer, uint32_t n, uint32_t *written)
{
    uint32_t i;
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    pthread_mutex_lock(&lock);
    for (i = 0; i < n; i++)
        receive(((unsigned char *)buffer)[i]);
    pthread_mutex_unlock(&lock);
    *written = n;
    return FT_OK;
}

int FT_GetQueueStatus(uint32_t handle, uint32_t *rxQueue)
{
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    pthread_mutex_lock(&lock);
    if (streaming && now() - lastFrame >= 0.25) {
        lastFrame = now();
        streamFrame();
    }
    *rxQueue = rxLength;
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

int FT_Purge(uint32_t handle, uint32_t mask)
{
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    pthread_mutex_lock(&lock);
    if (mask & 1)
        rxLength = 0;
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

/* the line settings of the USB serial link: the stand-in has no line to set */
int FT_SetBaudRate(uint32_t handle, uint32_t baudRate)
{
    return valid(handle) ? FT_OK : FT_INVALID_HANDLE;
}

int FT_SetDataCharacteristics(uint32_t handle, unsigned char wordLength, unsigned char stopBits, unsigned char parity)
{
    return valid(handle) ? FT_OK : FT_INVALID_HANDLE;
}

int FT_SetFlowControl(uint32_t handle, unsigned short flowControl, unsigned char xon, unsigned char xoff)
{
    return valid(handle) ? FT_OK : FT_INVALID_HANDLE;
}

int FT_SetTimeouts(uint32_t handle, uint32_t readTimeout, uint32_t writeTimeout)
{
    return valid(handle) ? FT_OK : FT_INVALID_HANDLE;
}

int FT_SetLatencyTimer(uint32_t handle, unsigned char timer)
{
    return valid(handle) ? FT_OK : FT_INVALID_HANDLE;
}

int FT_SetUSBParameters(uint32_t handle, uint32_t inTransferSize, uint32_t outTransferSize)
{
    return valid(handle) ? FT_OK : FT_INVALID_HANDLE;
}

/* the host polls the queue and never waits on the event */
int FT_SetEventNotification(uint32_t handle, uint32_t eventMask, void *arg)
{
    return valid(handle) ? FT_OK : FT_INVALID_HANDLE;
}
