/* Stand-in for the kernel32 functions that LorbeDex.MU declares, for running under Mono on Linux
 * (mapped by 003_EvnoBex/EvnoBex.dll.config). OutputDebugString writes the text to standard error;
 * GetPrivateProfileString and GetPrivateProfileInt read an INI file; LocalAlloc and LocalFree take
 * and give back memory. Mono passes the CharSet.Auto strings as UTF-8 here. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define LMEM_ZEROINIT 0x40

void OutputDebugString(const char *text)
{
    fprintf(stderr, "%s\n", text ? text : "");
    fflush(stderr);
}

static char *Trim(char *text)
{
    char *end;
    while (isspace((unsigned char)*text))
        text++;
    end = text + strlen(text);
    while (end > text && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return text;
}

/* Finds key in [section] of fileName; copies its value (trimmed, surrounding quotes taken off)
 * into value and returns 1, or returns 0 if the file, the section or the key is missing. */
static int ReadEntry(const char *section, const char *key, const char *fileName, char *value, size_t size)
{
    char line[4096];
    int inSection = 0;
    FILE *file = fileName ? fopen(fileName, "r") : NULL;
    if (!file)
        return 0;
    while (fgets(line, sizeof line, file))
    {
        char *text = Trim(line);
        char *equals;
        if (*text == '[')
        {
            char *close = strchr(text, ']');
            if (close)
                *close = '\0';
            inSection = strcasecmp(Trim(text + 1), section) == 0;
            continue;
        }
        if (!inSection || *text == ';' || !(equals = strchr(text, '=')))
            continue;
        *equals = '\0';
        if (strcasecmp(Trim(text), key) == 0)
        {
            char *found = Trim(equals + 1);
            size_t length = strlen(found);
            if (length >= 2 && (found[0] == '"' || found[0] == '\'') && found[length - 1] == found[0])
            {
                found[length - 1] = '\0';
                found++;
            }
            snprintf(value, size, "%s", found);
            fclose(file);
            return 1;
        }
    }
    fclose(file);
    return 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    char value[4096];
    const char *found = def ? def : "";
    int length;
    if (size <= 0)
        return 0;
    if (section && key && ReadEntry(section, key, filePath, value, sizeof value))
        found = value;
    length = (int)strlen(found);
    if (length > size - 1)
        length = size - 1;
    memcpy(retVal, found, length);
    retVal[length] = '\0';
    return length;
}

unsigned int GetPrivateProfileInt(const char *appName, const char *keyName, int nDefault, const char *fileName)
{
    char value[4096];
    long number;
    if (!appName || !keyName || !ReadEntry(appName, keyName, fileName, value, sizeof value))
        return (unsigned int)nDefault;
    number = strtol(value, NULL, 10);
    return number < 0 ? 0 : (unsigned int)number;
}

void *LocalAlloc(int flag, int size)
{
    return (flag & LMEM_ZEROINIT) ? calloc(1, size) : malloc(size);
}

void *LocalFree(void *p)
{
    free(p);
    return NULL;
}
