/*
 * Stand-in for pac_i8172W.dll, the driver of the two-port field-bus card: not the real driver.
 * It behaves as a bench card whose outputs are wired back to its inputs, its state kept in
 * memory for the life of the process. Built by stubs.targets as pac_i8172W.dll.so.
 */
#include <string.h>

#define SLOTS 8
#define PORTS 2
#define GROUPS 16
#define CHANNELS 16
#define STUB_VERSION 100
#define ERR_ADDRESS -1
#define ERR_RANGE -2

static int opened[SLOTS];
static unsigned short doImage[SLOTS][PORTS][GROUPS];
static unsigned short dioImage[SLOTS][PORTS][GROUPS];
static short aoCode[SLOTS][PORTS][GROUPS][CHANNELS];
static int aiNext[SLOTS][PORTS][GROUPS];

/* full scale of typeCode 0-3: +-10 V, +-5 V, +-1 V, +-20 mA */
static const double typeRange[] = { 10.0, 5.0, 1.0, 20.0 };

static int validGroup(int iSlot, int iPort, int iGroup)
{
    return iSlot >= 0 && iSlot < SLOTS && opened[iSlot]
        && iPort >= 0 && iPort < PORTS && iGroup >= 0 && iGroup < GROUPS;
}

static int validChannel(int iSlot, int iPort, int iGroup, int iChannel)
{
    return validGroup(iSlot, iPort, iGroup) && iChannel >= 0 && iChannel < CHANNELS;
}

/* half the code span of bitMode 12 or 16, else 0 */
static long halfSpan(short bitMode)
{
    return bitMode == 12 || bitMode == 16 ? 1L << (bitMode - 1) : 0;
}

static int fitsWidth(short code, short bitMode)
{
    long half = halfSpan(bitMode);
    return half != 0 && code >= -half && code <= half - 1;
}

static short toFloat(short code, short typeCode, short bitMode, float *value)
{
    if (!fitsWidth(code, bitMode) || typeCode < 0 || typeCode > 3)
        return ERR_RANGE;
    *value = (float)(code * typeRange[typeCode] / halfSpan(bitMode));
    return 0;
}

static short toCode(float value, short typeCode, short bitMode, short *code)
{
    long half = halfSpan(bitMode);
    double scaled;
    if (half == 0 || typeCode < 0 || typeCode > 3)
        return ERR_RANGE;
    scaled = value * half / typeRange[typeCode];
    scaled = scaled < 0 ? scaled - 0.5 : scaled + 0.5;
    if (scaled < -half)
        scaled = -half;
    if (scaled > half - 1)
        scaled = half - 1;
    *code = (short)(long)scaled;
    return 0;
}

short pac_i8172W_GetLibVersion(void)
{
    return STUB_VERSION;
}

void pac_i8172W_GetLibDate(unsigned char *libDate)
{
    strcpy((char *)libDate, __DATE__ " " __TIME__);
}

short pac_i8172W_Init(int Slot)
{
    if (Slot < 0 || Slot >= SLOTS)
        return ERR_ADDRESS;
    opened[Slot] = 1;
    memset(doImage[Slot], 0, sizeof doImage[Slot]);
    memset(dioImage[Slot], 0, sizeof dioImage[Slot]);
    memset(aoCode[Slot], 0, sizeof aoCode[Slot]);
    memset(aiNext[Slot], 0, sizeof aiNext[Slot]);
    return 0;
}

static void writeGroup(unsigned short image[SLOTS][PORTS][GROUPS], int iSlot, int iPort, int iGroup, unsigned short iData)
{
    if (validGroup(iSlot, iPort, iGroup))
        image[iSlot][iPort][iGroup] = iData;
}

static void writeBit(unsigned short image[SLOTS][PORTS][GROUPS], int iSlot, int iPort, int iGroup, int iChannel, int iStatus)
{
    if (!validChannel(iSlot, iPort, iGroup, iChannel))
        return;
    if (iStatus)
        image[iSlot][iPort][iGroup] |= (unsigned short)(1u << iChannel);
    else
        image[iSlot][iPort][iGroup] &= (unsigned short)~(1u << iChannel);
}

static unsigned short readGroup(unsigned short image[SLOTS][PORTS][GROUPS], int iSlot, int iPort, int iGroup)
{
    return validGroup(iSlot, iPort, iGroup) ? image[iSlot][iPort][iGroup] : 0;
}

static unsigned short readBit(unsigned short image[SLOTS][PORTS][GROUPS], int iSlot, int iPort, int iGroup, int iChannel)
{
    return validChannel(iSlot, iPort, iGroup, iChannel) ? (image[iSlot][iPort][iGroup] >> iChannel) & 1 : 0;
}

void pac_i8172W_WriteDOGroup(int iSlot, int iPort, int iGroup, unsigned short iData)
{
    writeGroup(doImage, iSlot, iPort, iGroup, iData);
}

void pac_i8172W_WriteDOBit(int iSlot, int iPort, int iGroup, int iChannel, int iStatus)
{
    writeBit(doImage, iSlot, iPort, iGroup, iChannel, iStatus);
}

unsigned short pac_i8172W_ReadDIGroup(int iSlot, int iPort, int iGroup)
{
    return readGroup(doImage, iSlot, iPort, iGroup);
}

unsigned short pac_i8172W_ReadDIBit(int iSlot, int iPort, int iGroup, int iChannel)
{
    return readBit(doImage, iSlot, iPort, iGroup, iChannel);
}

short pac_i8172W_ReadInputGroupStatus(int iSlot, int iPort, int iGroup)
{
    return validGroup(iSlot, iPort, iGroup) ? 0 : ERR_ADDRESS;
}

void pac_i8172W_DIO_WriteDOGroup(int iSlot, int iPort, int iGroup, unsigned short iData)
{
    writeGroup(dioImage, iSlot, iPort, iGroup, iData);
}

void pac_i8172W_DIO_WriteDOBit(int iSlot, int iPort, int iGroup, int iChannel, int iStatus)
{
    writeBit(dioImage, iSlot, iPort, iGroup, iChannel, iStatus);
}

unsigned short pac_i8172W_DIO_ReadDIGroup(int iSlot, int iPort, int iGroup)
{
    return readGroup(dioImage, iSlot, iPort, iGroup);
}

unsigned short pac_i8172W_DIO_ReadDIBit(int iSlot, int iPort, int iGroup, int iChannel)
{
    return readBit(dioImage, iSlot, iPort, iGroup, iChannel);
}

short pac_i8172W_ReadAIHex(int iSlot, int iPort, int iGroup, short bitMode, short *iChannel, short *aiHex)
{
    int ch;
    short code;
    if (!validGroup(iSlot, iPort, iGroup))
        return ERR_ADDRESS;
    ch = aiNext[iSlot][iPort][iGroup];
    code = aoCode[iSlot][iPort][iGroup][ch];
    if (!fitsWidth(code, bitMode))
        return ERR_RANGE;
    aiNext[iSlot][iPort][iGroup] = (ch + 1) % CHANNELS;
    *iChannel = (short)ch;
    *aiHex = code;
    return 0;
}

void pac_i8172W_AIHexToFloat(short hexData, short typeCode, short bitMode, float *fData)
{
    toFloat(hexData, typeCode, bitMode, fData);
}

short pac_i8172W_ReadAI_Ch(int iSlot, int iPort, int iGroup, short bitMode, short typeCode, short iChannel, float *aiFloat)
{
    if (!validChannel(iSlot, iPort, iGroup, iChannel))
        return ERR_ADDRESS;
    return toFloat(aoCode[iSlot][iPort][iGroup][iChannel], typeCode, bitMode, aiFloat);
}

short pac_i8172W_ReadAI_All(int iSlot, int iPort, int iGroup, short bitMode, short isSingleEnded, short *typeCode, float *aiFloat)
{
    int i, n = isSingleEnded ? CHANNELS : CHANNELS / 2;
    short status;
    if (!validGroup(iSlot, iPort, iGroup))
        return ERR_ADDRESS;
    for (i = 0; i < n; i++) {
        status = toFloat(aoCode[iSlot][iPort][iGroup][i], typeCode[i], bitMode, &aiFloat[i]);
        if (status != 0)
            return status;
    }
    return 0;
}

short pac_i8172W_WriteAOHex(int iSlot, int iPort, int iGroup, short bitMode, short iChannel, short aoHexData, short ifDelay)
{
    (void)ifDelay;
    if (!validChannel(iSlot, iPort, iGroup, iChannel))
        return ERR_ADDRESS;
    if (!fitsWidth(aoHexData, bitMode))
        return ERR_RANGE;
    aoCode[iSlot][iPort][iGroup][iChannel] = aoHexData;
    return 0;
}

short pac_i8172W_WriteAOFloat(int iSlot, int iPort, int iGroup, short bitMode, short iChannel, short typeCode, float aoFloat, short ifDelay)
{
    (void)ifDelay;
    if (!validChannel(iSlot, iPort, iGroup, iChannel))
        return ERR_ADDRESS;
    return toCode(aoFloat, typeCode, bitMode, &aoCode[iSlot][iPort][iGroup][iChannel]);
}
