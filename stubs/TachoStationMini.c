/* Stand-in for the maker's card library TachoStationMini.dll, built as libTachoStationMini.so, with the
 * card readers and cards that it drives. The readers are the subfolders of the folder named by the
 * environment variable TACHOSTATION_READERS; a folder's name is the reader's name. A reader holds a card
 * while its folder has a file named "card": its first line is the card's ATR, its second line
 * "Surname|Firstname|Version", and the whole file is the card's data.
 * Every string handed back is malloc'd, since GKReader frees it with Marshal.FreeHGlobal. */
#include <dirent.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define BLOCK_SIZE 4096
#define MAX_READERS 64

static char **asMessages = NULL, **asErrors = NULL;
static int iMessages = 0, iErrors = 0;
static char *pCardData = NULL;
static long lCardSize = 0;
static char sCardInfo[256] = "";
static char sFileInfo[4200] = "|||";

static char *Format(const char *sFormat, ...)
{
    char sText[4200];
    va_list args;
    va_start(args, sFormat);
    vsnprintf(sText, sizeof sText, sFormat, args);
    va_end(args);
    return strdup(sText);
}

static void AddTo(char ***pasList, int *piCount, char *sText)
{
    *pasList = realloc(*pasList, (*piCount + 1) * sizeof(char *));
    (*pasList)[(*piCount)++] = sText;
}

static void ClearList(char ***pasList, int *piCount)
{
    for (int i = 0; i < *piCount; i++) free((*pasList)[i]);
    free(*pasList);
    *pasList = NULL;
    *piCount = 0;
}

static void Append(char *sList, size_t nSize, const char *sItem)
{
    size_t nLen = strlen(sList);
    snprintf(sList + nLen, nSize - nLen, "%s%s", nLen ? ";" : "", sItem);
}

/* the whole card file of the reader, NUL-terminated; NULL when the reader holds no card */
static char *ReadCardFile(const char *sReader, long *plSize)
{
    const char *sRoot = getenv("TACHOSTATION_READERS");
    char sPath[4096];
    FILE *pFile;
    char *pData;
    if (!sRoot || !sReader) return NULL;
    snprintf(sPath, sizeof sPath, "%s/%s/card", sRoot, sReader);
    if (!(pFile = fopen(sPath, "rb"))) return NULL;
    fseek(pFile, 0, SEEK_END);
    *plSize = ftell(pFile);
    rewind(pFile);
    pData = malloc(*plSize + 1);
    *plSize = (long)fread(pData, 1, *plSize, pFile);
    pData[*plSize] = 0;
    fclose(pFile);
    return pData;
}

static int CompareNames(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

int GetReaders(char **hMessages, char **hReaders, char **hTypeReaders)
{
    const char *sRoot = getenv("TACHOSTATION_READERS");
    char sReaders[4096] = "", sTypes[4096] = "", sPath[4096], *asNames[MAX_READERS];
    int iCount = 0;
    struct dirent *pEntry;
    struct stat st;
    DIR *pDir = sRoot ? opendir(sRoot) : NULL;
    while (pDir && iCount < MAX_READERS && (pEntry = readdir(pDir)))
    {
        if (pEntry->d_name[0] == '.') continue;
        snprintf(sPath, sizeof sPath, "%s/%s", sRoot, pEntry->d_name);
        if (stat(sPath, &st) == 0 && S_ISDIR(st.st_mode)) asNames[iCount++] = strdup(pEntry->d_name);
    }
    if (pDir) closedir(pDir);
    qsort(asNames, iCount, sizeof(char *), CompareNames);
    for (int i = 0; i < iCount; i++)
    {
        Append(sReaders, sizeof sReaders, asNames[i]);
        Append(sTypes, sizeof sTypes, "PCSC");
        free(asNames[i]);
    }
    *hReaders = strdup(sReaders);
    *hTypeReaders = strdup(sTypes);
    *hMessages = Format("%d reader(s) found in %s", iCount, sRoot ? sRoot : "(TACHOSTATION_READERS not set)");
    return iCount;
}

int GetATR(const char *sReader, char **hATR)
{
    long lSize = 0;
    char *pData = ReadCardFile(sReader, &lSize);
    *hATR = pData;
    if (!pData) return -1;
    pData[strcspn(pData, "\r\n")] = 0;
    return 0;
}

static int Read(const char *sReader, const char *sKind)
{
    long lSize = 0;
    char *pData = ReadCardFile(sReader, &lSize), *pLine;
    if (!pData)
    {
        AddTo(&asErrors, &iErrors, Format("%s: no card in reader %s", sKind, sReader));
        return -1;
    }
    free(pCardData);
    pCardData = pData;
    lCardSize = lSize;
    pLine = pData + strcspn(pData, "\n");
    if (*pLine) pLine++;
    snprintf(sCardInfo, sizeof sCardInfo, "%.*s", (int)strcspn(pLine, "\r\n"), pLine);
    AddTo(&asMessages, &iMessages, Format("%s: card %s read in reader %s, %ld bytes", sKind, sCardInfo, sReader, lSize));
    return 0;
}

int ReadCard(const char *sReader) { return Read(sReader, "ReadCard"); }
int ReadCard_G1(const char *sReader) { return Read(sReader, "ReadCard_G1"); }
int ReadCard_G2(const char *sReader) { return Read(sReader, "ReadCard_G2"); }
int ReadMaster(const char *sReader) { return Read(sReader, "ReadMaster"); }

int GetCardCounter(void)
{
    return (int)((lCardSize + BLOCK_SIZE - 1) / BLOCK_SIZE);
}

int GetCardData(int nIndex, char **hData, int *nSize)
{
    *hData = NULL;
    *nSize = 0;
    if (nIndex < 0 || nIndex >= GetCardCounter()) return -1;
    long lStart = (long)nIndex * BLOCK_SIZE;
    *nSize = (int)(lCardSize - lStart < BLOCK_SIZE ? lCardSize - lStart : BLOCK_SIZE);
    *hData = malloc(*nSize);
    memcpy(*hData, pCardData + lStart, *nSize);
    return 0;
}

int GetCardInfo(char **hOutput)
{
    *hOutput = strdup(sCardInfo);
    return pCardData ? 0 : -1;
}

int MakeDDD(int iType, const char *sFolder, char **hMessage)
{
    char sName[256], sTime[32], sPath[4096], *pBar;
    time_t tNow = time(NULL);
    FILE *pFile;
    if (!pCardData)
    {
        *hMessage = Format("MakeDDD: no card read");
        AddTo(&asErrors, &iErrors, strdup(*hMessage));
        return -1;
    }
    /* Surname_Firstname from "Surname|Firstname|Version" */
    snprintf(sName, sizeof sName, "%s", sCardInfo);
    if ((pBar = strchr(sName, '|')) != NULL)
    {
        *pBar = '_';
        if ((pBar = strchr(pBar, '|')) != NULL) *pBar = 0;
    }
    strftime(sTime, sizeof sTime, "%Y%m%d_%H%M%S", localtime(&tNow));
    snprintf(sPath, sizeof sPath, "%s/%s_%s.DDD", sFolder, sName, sTime);
    pFile = fopen(sPath, "wb");
    if (!pFile || fwrite(pCardData, 1, lCardSize, pFile) != (size_t)lCardSize || fclose(pFile) != 0)
    {
        *hMessage = Format("MakeDDD: cannot write %s", sPath);
        AddTo(&asErrors, &iErrors, strdup(*hMessage));
        return -2;
    }
    snprintf(sFileInfo, sizeof sFileInfo, "|%s||%s", sFolder, strrchr(sPath, '/') + 1);
    AddTo(&asMessages, &iMessages, Format("DDD file written: %s", sPath));
    *hMessage = strdup(sPath);
    return 0;
}

int GetFiledInfo(char **hOutput)
{
    *hOutput = strdup(sFileInfo);
    return 0;
}

int SetQUAVENOR(const char *sInfo)
{
    AddTo(&asMessages, &iMessages, Format("SetQUAVENOR: %s", sInfo));
    return 0;
}

int ClearAllInfos(void)
{
    ClearList(&asMessages, &iMessages);
    ClearList(&asErrors, &iErrors);
    free(pCardData);
    pCardData = NULL;
    lCardSize = 0;
    sCardInfo[0] = 0;
    return 0;
}

static int GetListData(char **asList, int iCount, int nIndex, char **hMessage, int *nSize)
{
    *hMessage = NULL;
    *nSize = 0;
    if (nIndex < 0 || nIndex >= iCount) return -1;
    *hMessage = strdup(asList[nIndex]);
    *nSize = (int)strlen(*hMessage);
    return 0;
}

int GetMessageCounter(void) { return iMessages; }
int GetErrorCounter(void) { return iErrors; }
int GetMessageData(int nIndex, char **hMessage, int *nSize) { return GetListData(asMessages, iMessages, nIndex, hMessage, nSize); }
int GetErrorData(int nIndex, char **hMessage, int *nSize) { return GetListData(asErrors, iErrors, nIndex, hMessage, nSize); }
