/* Stand-in for the kernel32 functions that LorbeDex.MU declares, for running under Mono on Linux
 * (mapped by 003_EvnoBex/EvnoBex.dll.config). OutputDebugString writes the text to standard error;
 * GetPrivateProfileString and GetPrivateProfileInt read an INI file; LocalAlloc and LocalFree take
 * and give back memory. Mono passes the CharSet.Auto strings as UTF-8 here.
 * The user32 functions (FindWindow, SendMessage, mapped by the same file) reach a window of another
 * program on this machine: such a program listens on a unix socket named after its window title in
 * /tmp/win32-windows-<uid>/ (stubs/AVCDownloader does). FindWindow gives a handle to a title whose
 * socket answers; SendMessage with WM_COPYDATA writes dwData (8 bytes), cbData (4 bytes) and the
 * data to that socket and returns the one byte the window answers. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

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

#define WM_COPYDATA 0x004A
#define MAX_WINDOWS 64

typedef struct
{
    intptr_t dwData;
    int cbData;
    void *lpData;
} COPYDATASTRUCT;

static char windowTitles[MAX_WINDOWS][100];
static int windowCount;

/* Connects to the socket of the window with this title; returns the socket or -1. */
static int ConnectWindow(const char *title)
{
    struct sockaddr_un address;
    int sock = socket(AF_UNIX, SOCK_STREAM, 0);
    if (sock < 0)
        return -1;
    memset(&address, 0, sizeof address);
    address.sun_family = AF_UNIX;
    snprintf(address.sun_path, sizeof address.sun_path, "/tmp/win32-windows-%u/%s", (unsigned)getuid(), title);
    if (connect(sock, (struct sockaddr *)&address, sizeof address) != 0)
    {
        close(sock);
        return -1;
    }
    return sock;
}

/* The handle is the title's place in windowTitles plus one; 0 when no such window answers. */
intptr_t FindWindow(const char *className, const char *windowName)
{
    int i, sock;
    (void)className;
    if (!windowName || strlen(windowName) >= sizeof windowTitles[0] || (sock = ConnectWindow(windowName)) < 0)
        return 0;
    close(sock);
    for (i = 0; i < windowCount; i++)
        if (strcmp(windowTitles[i], windowName) == 0)
            return i + 1;
    if (windowCount == MAX_WINDOWS)
        return 0;
    strcpy(windowTitles[windowCount], windowName);
    return ++windowCount;
}

intptr_t SendMessage(intptr_t hWnd, int msg, intptr_t wParam, void *lParam)
{
    const COPYDATASTRUCT *data = lParam;
    char answer = 0;
    int64_t dwData;
    int32_t cbData;
    int sock;
    (void)wParam;
    if (msg != WM_COPYDATA || !data || hWnd < 1 || hWnd > windowCount || (sock = ConnectWindow(windowTitles[hWnd - 1])) < 0)
        return 0;
    dwData = data->dwData;
    cbData = data->cbData;
    if (write(sock, &dwData, sizeof dwData) == sizeof dwData && write(sock, &cbData, sizeof cbData) == sizeof cbData &&
        write(sock, data->lpData, cbData) == cbData)
        if (read(sock, &answer, 1) != 1)
            answer = 0;
    close(sock);
    return answer;
}
