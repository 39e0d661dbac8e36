/* Stands in for PicoInvoke.dll, the Pico card's driver (built as libPicoInvoke.so, which Mono finds
   for "PicoInvoke.dll"), exporting the entry points "#1".."#9" that PicoInterface/PicoInvoke.cs
   imports. It models the card: the image store (the folder given to CreatePicoXface, filled by the
   PicoCommand stand-in), the command words of PicoIO at 0xB000000 (reset, run clocks, store address,
   write data, read address), a register per write address and the IO FIFO at 0xB010000. With no
   design to route the read address, a read returns the register at the stored write address. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#define ORDINAL(n) __asm__("\"#" #n "\"")

static char sDir[1024], sError[1200] = "Unknown error";
static int iError, iWriteAddress, iReg[8192], iHead, iTail;
static long lClockCycles;
static unsigned short iFifo[4096];

static int Fail(int piCode, const char *psText, const char *psName)
{
    iError = piCode;
    snprintf(sError, sizeof sError, "%s %s", psText, psName);
    return 0;
}

int CreatePicoXface(const char *psPath) ORDINAL(1);
int CreatePicoXface(const char *psPath)
{
    int i = 0;
    if (psPath[0] && psPath[1] == ':')
        psPath += 2; /* c:\pico\bin\ is /pico/bin/ here, as Mono maps the PicoCommand path */
    for (; *psPath && i < 1023; psPath++)
        sDir[i++] = *psPath == '\\' ? '/' : *psPath;
    sDir[i] = 0;
    return access(sDir, F_OK) == 0 ? 1 : Fail(1, "No Pico card at", sDir);
}

int GetCurrentImage(char *psImage) ORDINAL(2);
int GetCurrentImage(char *psImage)
{
    char sName[1100];
    FILE *f;
    snprintf(sName, sizeof sName, "%simage", sDir);
    psImage[0] = 0;
    if ((f = fopen(sName, "r")) == NULL)
        return Fail(2, "No image loaded in", sDir);
    if (fgets(psImage, 1024, f) == NULL)
        psImage[0] = 0;
    fclose(f);
    return psImage[0] != 0;
}

int GetLastErrorCode(void) ORDINAL(3);
int GetLastErrorCode(void) { return iError; }

int GetLastErrorMessage(char *psText) ORDINAL(4);
int GetLastErrorMessage(char *psText)
{
    snprintf(psText, 1024, "%s", sError);
    return iError;
}

int ReadDevice(int piAddress) ORDINAL(5);
int ReadDevice(int piAddress)
{
    if (piAddress == 0xB000000)
        return iReg[iWriteAddress];
    if (piAddress == 0xB000006)
        return (iHead == iTail) | (((iTail + 1) & 4095) == iHead) << 1; /* in-FIFO empty, out full */
    return -1;
}

int ReadDeviceArray(int piAddress, unsigned short *piData, int piLength) ORDINAL(6);
int ReadDeviceArray(int piAddress, unsigned short *piData, int piLength)
{
    for (int i = 0; i < piLength; i++)
    {
        piData[i] = iHead == iTail ? 0 : iFifo[iHead];
        if (iHead != iTail)
            iHead = (iHead + 1) & 4095;
    }
    return piAddress == 0xB010000 ? piLength : -1;
}

int Reboot(const char *psImage, int pbRun) ORDINAL(7);
int Reboot(const char *psImage, int pbRun)
{
    char sName[1100];
    FILE *f;
    snprintf(sName, sizeof sName, "%s%s", sDir, psImage);
    if (access(sName, R_OK) != 0)
        return Fail(7, "No image", sName);
    snprintf(sName, sizeof sName, "%simage", sDir);
    if ((f = fopen(sName, "w")) == NULL)
        return Fail(7, "Cannot write", sName);
    fputs(psImage, f);
    fclose(f);
    memset(iReg, 0, sizeof iReg);
    lClockCycles = iHead = iTail = 0;
    return 1;
}

int WriteDevice(int piAddress, int piData) ORDINAL(8);
int WriteDevice(int piAddress, int piData)
{
    if (piAddress != 0xB000000)
        return -1;
    switch (piData & 3)
    {
    case 3: /* reset */
        memset(iReg, 0, sizeof iReg);
        lClockCycles = 0;
        break;
    case 1: /* run (count / 2) clocks */
        lClockCycles += (piData >> 2) / 2;
        break;
    case 2: /* read address: selects the design's output, which is not modelled */
        break;
    default: /* write data to, or store, the write address */
        if (piData & 4)
            iReg[iWriteAddress] = piData >> 3;
        else
            iWriteAddress = (piData >> 3) & 8191;
    }
    return 0;
}

int WriteDeviceArray(int piAddress, unsigned short *piData, int piLength) ORDINAL(9);
int WriteDeviceArray(int piAddress, unsigned short *piData, int piLength)
{
    for (int i = 0; i < piLength && ((iTail + 1) & 4095) != iHead; i++)
    {
        iFifo[iTail] = piData[i];
        iTail = (iTail + 1) & 4095;
    }
    return piAddress == 0xB010000 ? piLength : -1;
}
