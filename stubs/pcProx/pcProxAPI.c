/* Stand-in for the pcProx reader library (pcProxAPI): only the five functions the kiosk's
 * PcProxPlus imports. Its reader is found when the environment variable PCPROX_BADGE_FILE is
 * set; the card on it is the badge number (decimal) that file holds, and an empty or missing
 * file means no card. getActiveID_byte gives the number's bytes, least significant first (7
 * bytes, 56 bits at most). A poll takes 10 ms, as a poll of the USB reader takes time. */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

#define ID_BYTES 7

/* The bytes of the card read by the last getActiveID. */
static unsigned char activeId[ID_BYTES];

/* Closes the reader. */
unsigned short USBDisconnect(void)
{
    return 1;
}

/* Opens the reader: 1 when found. */
unsigned short usbConnect(void)
{
    return getenv("PCPROX_BADGE_FILE") != NULL ? 1 : 0;
}

/* Reads the card on the reader: the number of bits of its ID, or 0 with no card. */
short getActiveID(short wBufMaxSz)
{
    const char *path = getenv("PCPROX_BADGE_FILE");
    FILE *file = path != NULL ? fopen(path, "r") : NULL;
    unsigned long long badge = 0;
    int found = file != NULL && fscanf(file, "%llu", &badge) == 1;
    int index;

    if (file != NULL)
    {
        fclose(file);
    }
    usleep(10000);
    for (index = 0; index < ID_BYTES; index++)
    {
        activeId[index] = found ? (unsigned char)(badge >> (8 * index)) : 0;
    }
    (void)wBufMaxSz;
    return found ? ID_BYTES * 8 : 0;
}

/* One byte of the ID read by the last getActiveID, least significant first. */
unsigned char getActiveID_byte(short index)
{
    return index >= 0 && index < ID_BYTES ? activeId[index] : 0;
}

/* Beeps count times; long beeps when Int32Beep is set. */
unsigned short BeepNow(unsigned char count, unsigned short Int32Beep)
{
    (void)count;
    (void)Int32Beep;
    return 1;
}
