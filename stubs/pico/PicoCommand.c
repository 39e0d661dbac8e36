/* Stands in for the Pico card's PicoCommand: "/c <name> <file>" stores the bit file on the card as
   <name>, "/w <file>" writes it as the image the card boots. The card is the folder it is started
   from (/pico/bin, where PicoInvoke's CreatePicoXface("c:\pico\bin\") looks); "image" names the
   image. A program, not a script: its callers wait while a process named PicoCommand runs. */
#include <stdio.h>
#include <string.h>
#include <libgen.h>
#include <sys/auxv.h>

static char sPath[1024], sFile[1024], sTo[2100];
static const char *psCard;

static int Copy(const char *psFrom, const char *psName)
{
    char sBuffer[65536];
    size_t iCount;
    FILE *oFrom = fopen(psFrom, "rb"), *oTo;
    if (!oFrom) { perror(psFrom); return 1; }
    snprintf(sTo, sizeof sTo, "%s/%s", psCard, psName);
    if (!(oTo = fopen(sTo, "wb"))) { perror(sTo); fclose(oFrom); return 1; }
    while ((iCount = fread(sBuffer, 1, sizeof sBuffer, oFrom)) > 0) fwrite(sBuffer, 1, iCount, oTo);
    fclose(oFrom);
    return fclose(oTo) != 0;
}

int main(int argc, char **argv)
{
    FILE *oImage;
    const char *psName;
    /* the path it was started by, not the file a link leads to */
    strncpy(sPath, (const char *)getauxval(AT_EXECFN), sizeof sPath - 1);
    psCard = dirname(sPath);
    if (argc > 3 && strcmp(argv[1], "/c") == 0) return Copy(argv[3], argv[2]);
    if (argc > 2 && strcmp(argv[1], "/w") == 0)
    {
        strncpy(sFile, argv[2], sizeof sFile - 1);
        psName = basename(sFile);
        if (Copy(argv[2], psName)) return 1;
        snprintf(sTo, sizeof sTo, "%s/image", psCard);
        if (!(oImage = fopen(sTo, "w"))) return 1;
        fputs(psName, oImage);
        return fclose(oImage) != 0;
    }
    return 0;
}
