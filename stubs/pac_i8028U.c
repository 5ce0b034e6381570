/*
 * Stand-in for pac_i8028U.dll, the driver of the 8-channel analog output card: not the real
 * driver. It keeps each slot's outputs, settings and watchdog in memory for the life of the
 * process. Built by stubs.targets as pac_i8028U.dll.so.
 */
#include <string.h>
#include <time.h>

#define SLOTS 8
#define CHANNELS 8
#define GAINS 4
#define MAX_CODE 0x3FFF
#define STUB_VERSION 100
#define STUB_FIRMWARE 200
#define ERR_ADDRESS -1
#define ERR_RANGE -2

enum { LIVE, POWER_ON, SAFE, KINDS };

typedef struct { short gain; short code; } Setting;

static struct {
    int opened;
    short lastOutputStatus;
    short powerOnEnabled;
    Setting setting[CHANNELS][KINDS];
    short wdtEnabled;
    unsigned int wdtTimeout;
    int wdtOverwrite;
    long long wdtStart;
    short wdtTimedOut;
} slots[SLOTS];

/* range of gain 0-3: -10..+10 V, 0..+10 V, 0..20 mA, 4..20 mA */
static const double gainLow[GAINS] = { -10.0, 0.0, 0.0, 4.0 };
static const double gainHigh[GAINS] = { 10.0, 10.0, 20.0, 20.0 };

/* factory calibration pair (gain, offset) of each channel and gain */
static const struct { unsigned short gain; short offset; } calibration[CHANNELS][GAINS] = {
    { { 32791, -12 }, { 32755, 7 }, { 32802, -3 }, { 32740, 15 } },
    { { 32770, 4 }, { 32812, -9 }, { 32749, 11 }, { 32783, -6 } },
    { { 32733, 2 }, { 32797, -14 }, { 32761, 8 }, { 32808, -1 } },
    { { 32776, 13 }, { 32744, -5 }, { 32819, 6 }, { 32758, -10 } },
    { { 32752, -8 }, { 32788, 3 }, { 32737, -13 }, { 32801, 9 } },
    { { 32815, 5 }, { 32762, -2 }, { 32779, 14 }, { 32746, -11 } },
    { { 32742, -7 }, { 32806, 12 }, { 32768, -4 }, { 32794, 1 } },
    { { 32786, 10 }, { 32739, -15 }, { 32810, 0 }, { 32757, 16 } },
};

static int validSlot(int slot)
{
    return slot >= 0 && slot < SLOTS && slots[slot].opened;
}

static int validChannel(int slot, int ch)
{
    return validSlot(slot) && ch >= 0 && ch < CHANNELS;
}

static long long nowMs(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

/* latches the timeout once more than wdtTimeout ms have passed since the count started */
static void checkWDT(int slot)
{
    if (slots[slot].wdtEnabled && nowMs() - slots[slot].wdtStart > slots[slot].wdtTimeout)
        slots[slot].wdtTimedOut = 1;
}

static short writeHex(int slot, int ch, int kind, short gain, short code)
{
    short status = ERR_ADDRESS;
    if (validChannel(slot, ch))
        status = gain < 0 || gain >= GAINS || code < 0 || code > MAX_CODE ? ERR_RANGE : 0;
    if (status == 0) {
        slots[slot].setting[ch][kind].gain = gain;
        slots[slot].setting[ch][kind].code = code;
    }
    if (slot >= 0 && slot < SLOTS)
        slots[slot].lastOutputStatus = status;
    return status;
}

static short writeValue(int slot, int ch, int kind, short gain, float value)
{
    short code = -1;
    if (gain >= 0 && gain < GAINS && value >= gainLow[gain] && value <= gainHigh[gain])
        code = (short)((value - gainLow[gain]) * MAX_CODE / (gainHigh[gain] - gainLow[gain]) + 0.5);
    return writeHex(slot, ch, kind, gain, code);
}

static void readHex(int slot, int ch, int kind, short *gain, short *code)
{
    if (!validChannel(slot, ch))
        return;
    *gain = slots[slot].setting[ch][kind].gain;
    *code = slots[slot].setting[ch][kind].code;
}

static void readValue(int slot, int ch, int kind, short *gain, float *value)
{
    Setting s;
    if (!validChannel(slot, ch))
        return;
    s = slots[slot].setting[ch][kind];
    *gain = s.gain;
    *value = (float)(gainLow[s.gain] + s.code * (gainHigh[s.gain] - gainLow[s.gain]) / MAX_CODE);
}

short pac_i8028U_GetLibVersion(void)
{
    return STUB_VERSION;
}

void pac_i8028U_GetLibDate(unsigned char *libDate)
{
    strcpy((char *)libDate, __DATE__ " " __TIME__);
}

short pac_i8028U_GetFirmwareVersion(int slot, short *ver)
{
    if (!validSlot(slot))
        return ERR_ADDRESS;
    *ver = STUB_FIRMWARE;
    return 0;
}

short pac_i8028U_Init(int slot)
{
    if (slot < 0 || slot >= SLOTS)
        return ERR_ADDRESS;
    slots[slot].opened = 1;
    slots[slot].lastOutputStatus = 0;
    return 0;
}

short pac_i8028U_GetModuleLastOutputStatus(int slot)
{
    return validSlot(slot) ? slots[slot].lastOutputStatus : ERR_ADDRESS;
}

short pac_i8028U_SetPowerOnEnStatus(int slot, short status)
{
    if (!validSlot(slot))
        return ERR_ADDRESS;
    if (status != 0 && status != 1)
        return ERR_RANGE;
    slots[slot].powerOnEnabled = status;
    return 0;
}

short pac_i8028U_GetPowerOnEnStatus(int slot, short *status)
{
    if (!validSlot(slot))
        return ERR_ADDRESS;
    *status = slots[slot].powerOnEnabled;
    return 0;
}

short pac_i8028U_WriteAO(int slot, int ch, short gain, float aoData)
{
    return writeValue(slot, ch, LIVE, gain, aoData);
}

void pac_i8028U_ReadAO(int slot, int ch, short *gain, float *aoData)
{
    readValue(slot, ch, LIVE, gain, aoData);
}

short pac_i8028U_WritePowerOn_AO(int slot, int ch, short gain, float aoData)
{
    return writeValue(slot, ch, POWER_ON, gain, aoData);
}

void pac_i8028U_ReadPowerOn_AO(int slot, int ch, short *gain, float *aoData)
{
    readValue(slot, ch, POWER_ON, gain, aoData);
}

short pac_i8028U_WriteSafe_AO(int slot, int ch, short gain, float aoData)
{
    return writeValue(slot, ch, SAFE, gain, aoData);
}

void pac_i8028U_ReadSafe_AO(int slot, int ch, short *gain, float *aoData)
{
    readValue(slot, ch, SAFE, gain, aoData);
}

short pac_i8028U_WriteAOHex(int slot, int ch, short gain, short aoHex)
{
    return writeHex(slot, ch, LIVE, gain, aoHex);
}

void pac_i8028U_ReadAOHex(int slot, int ch, short *gain, short *aoHex)
{
    readHex(slot, ch, LIVE, gain, aoHex);
}

short pac_i8028U_WritePowerOnHex_AO(int slot, int ch, short gain, short aoHex)
{
    return writeHex(slot, ch, POWER_ON, gain, aoHex);
}

void pac_i8028U_ReadPowerOnHex_AO(int slot, int ch, short *gain, short *aoHex)
{
    readHex(slot, ch, POWER_ON, gain, aoHex);
}

short pac_i8028U_WriteSafeHex_AO(int slot, int ch, short gain, short aoHex)
{
    return writeHex(slot, ch, SAFE, gain, aoHex);
}

void pac_i8028U_ReadSafeHex_AO(int slot, int ch, short *gain, short *aoHex)
{
    readHex(slot, ch, SAFE, gain, aoHex);
}

short pac_i8028U_GetModuleWDTStatus(int slot)
{
    if (!validSlot(slot))
        return ERR_ADDRESS;
    checkWDT(slot);
    return slots[slot].wdtTimedOut;
}

short pac_i8028U_GetModuleWDTConfig(int slot, short *enStatus, unsigned int *wdtTimeout, int *ifWDT_Overwrite)
{
    if (!validSlot(slot))
        return ERR_ADDRESS;
    *enStatus = slots[slot].wdtEnabled;
    *wdtTimeout = slots[slot].wdtTimeout;
    *ifWDT_Overwrite = slots[slot].wdtOverwrite;
    return 0;
}

short pac_i8028U_SetModuleWDTConfig(int slot, short enStatus, unsigned int wdtTimeout, int ifWDT_Overwrite)
{
    if (!validSlot(slot))
        return ERR_ADDRESS;
    if (enStatus != 0 && enStatus != 1)
        return ERR_RANGE;
    slots[slot].wdtEnabled = enStatus;
    slots[slot].wdtTimeout = wdtTimeout;
    slots[slot].wdtOverwrite = ifWDT_Overwrite;
    slots[slot].wdtTimedOut = 0;
    slots[slot].wdtStart = nowMs();
    return 0;
}

void pac_i8028U_ResetModuleWDT(int slot)
{
    if (!validSlot(slot))
        return;
    slots[slot].wdtTimedOut = 0;
    slots[slot].wdtStart = nowMs();
}

void pac_i8028U_RefreshModuleWDT(int slot)
{
    if (!validSlot(slot))
        return;
    checkWDT(slot);
    slots[slot].wdtStart = nowMs();
}

void pac_i8028U_ReadAO_GainOffset(int slot, int ch, short gain, unsigned short *gVal, short *oVal)
{
    if (!validChannel(slot, ch) || gain < 0 || gain >= GAINS)
        return;
    *gVal = calibration[ch][gain].gain;
    *oVal = calibration[ch][gain].offset;
}
