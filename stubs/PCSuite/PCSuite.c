/*
 * Stands in for the PC Suite connectivity API of Nokia phones (the libraries ConnAPI: device
 * management and file system, and DAAPI: content access), the phone's side of what part 028's
 * bindings call, built as one library (libPCSuite.so) that part 028's .dll.config maps both names
 * to. Each phone is a folder of its own, made known by the launcher when a Nokia phone is plugged
 * (StandIn_PlugPhone: its serial number, its name and its folder) and forgotten when it is
 * unplugged; every read is answered from what that folder holds and what is written stays there:
 *   version              the phone's software version (one line, e.g. 22.14)
 *   C:/ E:/ ...          the drives of the phone's file system (C: is the phone memory "DEV",
 *                        the others the memory card "MMC"); a file is a file of the phone
 *   contacts/N           contact N, one field a line: "type subtype value" (value: text; a date
 *                        "YYYY-MM-DD hh:mm:ss" for subtypes 9 and 19 of type 1; the picture's bytes
 *                        in hex for 1 10; a postal address's seven parts, tab separated, for
 *                        3 256-258); \n, \t and \\ stand for a line end, a tab and a backslash
 *   messages/F/N, mms/F/N  text message (or multimedia message) N of folder F (inbox, sent,
 *                        drafts, outbox), one "key value" a line: status (4 unread, 5 read,
 *                        7 sent ...), time (YYYY-MM-DD hh:mm:ss, UTC), number (one line each),
 *                        text (a text message's body) or data (a multimedia message in hex)
 * Content writes and deletes are held in their operation until it is committed.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <unistd.h>

typedef uint16_t wchar16;

#define OK 0
#define ERR_FAILED ((int)0x80000001)
#define ERR_NOT_FOUND ((int)0x80400004)
#define ERR_NO_MORE ((int)0x80300000)

/* ---- the structures of the API (see part 028's bindings) ---- */

typedef struct { int iDeviceID, iMedia; wchar16 *pstrDeviceName, *pstrAddress; int iState; } CONAPI_CONNECTION_INFO;
typedef struct { wchar16 *pstrSerialNumber, *pstrFriendlyName, *pstrModel, *pstrManufacturer; int iNumberOfItems; CONAPI_CONNECTION_INFO *pItems; } CONAPI_DEVICE;
typedef struct { int iSize, iType; wchar16 *pstrTypeName, *pstrSWVersion, *pstrUsedLanguage; int iSyncSupport, iFileSystemSupport; } CONAPI_DEVICE_GEN_INFO;
typedef struct { uint32_t dwLowDateTime, dwHighDateTime; } FILETIME;
typedef struct { int iSize, iAttributes; FILETIME tFileTime; int iFileSize; wchar16 *pstrName, *pstrMIMEType; } CONAPI_FILE_INFO;
typedef struct { int iSize, iAttributes; FILETIME tFolderTime; wchar16 *pstrName, *pstrLabel, *pstrMemoryType; } CONAPI_FOLDER_INFO;
typedef struct { int iSize; wchar16 *pstrName, *pstrLabel, *pstrMemoryType, *pstrID; int64_t lTotalSize; int iNumberOfFiles, iNumberOfSubFolderContent; void *pFileInfo, *pSubFolderContent, *pParent; } CONAPI_FOLDER_CONTENT;
typedef int (*DeviceNotify)(int status, const wchar16 *serial);
typedef int (*FileDataCallback)(int function, int *state, int bufferSize, int *length, unsigned char *block);

typedef struct { int iSize, iFolderId, iTemporaryID, iUidLen; unsigned char *pbUid; int iStatus; } CA_ITEM_ID;
typedef struct CA_FOLDER_INFO2 { int iSize, iFolderId, iOptions; wchar16 *pstrName, *pstrPath; int iSubFolderCount; struct CA_FOLDER_INFO2 *pSubFolders, *pParent; } CA_FOLDER_INFO2;
typedef struct { int iSize, iFolderId, iOptions, iUIDCount; CA_ITEM_ID *pUIDs; } CA_ID_LIST;
typedef struct { int iSize, iFieldId, iFieldType, iFieldSubType; void *pCustomData; } CA_DATA_ITEM;
typedef struct { int iSize; uint16_t wYear; uint8_t bMonth, bDay, bHour, bMinute, bSecond; int lTimeZoneBias, lBias; } CA_DATA_DATE;
typedef struct { int iSize; wchar16 *pstrFileName; int iDataLen; unsigned char *pbData; } CA_DATA_PICTURE;
typedef struct { int iSize; wchar16 *parts[7]; } CA_DATA_POSTAL_ADDRESS;
typedef struct { int iSize; uint8_t bPICount; CA_DATA_ITEM *pPIFields; uint8_t bNumberCount; CA_DATA_ITEM *pNumberFields; uint8_t bAddressCount; CA_DATA_ITEM *pAddressFields; uint8_t bGeneralCount; CA_DATA_ITEM *pGeneralFields; } CA_DATA_CONTACT;
typedef struct { int iSize, iAddressInfo; wchar16 *pstrAddress; } CA_DATA_ADDRESS;
typedef struct { int iSize, iInfoField, iDataLength; unsigned char *pbData; uint8_t bAddressCount; CA_DATA_ADDRESS *pAddress; CA_DATA_DATE messageDate; } CA_DATA_MSG;
typedef struct { int iSize, iInfoField; uint8_t bAddressCount; CA_DATA_ADDRESS *pAddress; CA_DATA_DATE messageDate; int iDataLength; unsigned char *pbData; } CA_MMS_DATA;
typedef int (*CANotify)(void *ca, int reason, int param, CA_ITEM_ID *item);

/* ---- phones, handles ---- */

typedef struct { char serial[128], name[256], dir[2048]; int plugged; } Phone;
typedef struct Op { int remove, folder, id; char *text; struct Op *next; } Op;
enum { H_FREE, H_DM, H_FS, H_FIND, H_CA, H_OP };
typedef struct {
    int kind, phone, target, ca;   /* ca: the content session of an operation */
    CANotify notify;
    char *path, **names; int count, files, nextFile, nextFolder;   /* a search: files first */
    Op *ops;
} Handle;

static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static Phone phones[16];
static int phoneCount;
static Handle handles[1024];
static DeviceNotify deviceNotify;

#define LOCK pthread_mutex_lock(&lock)
#define UNLOCK pthread_mutex_unlock(&lock)

static char *u8(const wchar16 *s)
{
    size_t n = 0, o = 0;
    if (!s) return NULL;
    while (s[n]) n++;
    char *r = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) r[o++] = c;
        else if (c < 0x800) { r[o++] = 0xC0 | c >> 6; r[o++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { r[o++] = 0xE0 | c >> 12; r[o++] = 0x80 | (c >> 6 & 63); r[o++] = 0x80 | (c & 63); }
        else { r[o++] = 0xF0 | c >> 18; r[o++] = 0x80 | (c >> 12 & 63); r[o++] = 0x80 | (c >> 6 & 63); r[o++] = 0x80 | (c & 63); }
    }
    r[o] = 0;
    return r;
}

/* UTF-8 to UTF-16, its length in characters in *length */
static wchar16 *u16n(const char *s, int *length)
{
    if (!s) return NULL;
    const unsigned char *p = (const unsigned char *)s;
    wchar16 *r = malloc((strlen(s) + 1) * 2);
    int o = 0;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = (c & 7) << 18; c |= (*p++ & 63) << 12; c |= (*p++ & 63) << 6; c |= *p++ & 63; }
        else if (c >= 0xE0) { c = (c & 15) << 12; c |= (*p++ & 63) << 6; c |= *p++ & 63; }
        else if (c >= 0xC0) { c = (c & 31) << 6; c |= *p++ & 63; }
        if (c >= 0x10000) { r[o++] = 0xD800 + ((c - 0x10000) >> 10); r[o++] = 0xDC00 + ((c - 0x10000) & 1023); }
        else r[o++] = c;
    }
    r[o] = 0;
    if (length) *length = o;
    return r;
}

static wchar16 *u16(const char *s) { return u16n(s, NULL); }

/* A handle's slot, also once its phone is unplugged (to close it). */
static Handle *slot(void *h, int kind)
{
    intptr_t i = (intptr_t)h - 1;
    return i >= 0 && i < 1024 && handles[i].kind == kind ? &handles[i] : NULL;
}

/* A handle of a phone still plugged in. */
static Handle *handle(void *h, int kind)
{
    Handle *r = slot(h, kind);
    return r && (kind == H_DM || phones[r->phone].plugged) ? r : NULL;
}

/* Closes a handle of the given kind. */
static int freeHandle(void *h, int kind)
{
    LOCK;
    Handle *r = slot(h, kind);
    if (r) r->kind = H_FREE;
    UNLOCK;
    return r ? OK : ERR_FAILED;
}

static void *newHandle(int kind, int phone)
{
    for (int i = 0; i < 1024; i++)
        if (handles[i].kind == H_FREE) {
            memset(&handles[i], 0, sizeof(Handle));
            handles[i].kind = kind;
            handles[i].phone = phone;
            return (void *)(intptr_t)(i + 1);
        }
    return NULL;
}

static int findPhone(const wchar16 *serial)
{
    char *s = u8(serial);
    int found = -1;
    for (int i = 0; s && i < phoneCount; i++)
        if (phones[i].plugged && strcmp(phones[i].serial, s) == 0) found = i;
    free(s);
    return found;
}

static void notifyDevice(int status, const char *serial)
{
    DeviceNotify notify = deviceNotify;
    wchar16 *s = u16(serial);
    UNLOCK;
    if (notify) notify(status, s);
    free(s);
}

/* The launcher plugs a Nokia phone in (its serial number, its name, its folder) and unplugs it. */
int StandIn_PlugPhone(const char *serial, const char *name, const char *folder)
{
    LOCK;
    int i = 0;
    while (i < phoneCount && strcmp(phones[i].serial, serial) != 0) i++;
    if (i == 16) { UNLOCK; return ERR_FAILED; }
    if (i == phoneCount) phoneCount++;
    snprintf(phones[i].serial, sizeof phones[i].serial, "%s", serial);
    snprintf(phones[i].name, sizeof phones[i].name, "%s", name ? name : serial);
    snprintf(phones[i].dir, sizeof phones[i].dir, "%s", folder);
    phones[i].plugged = 1;
    notifyDevice(0x10010001, serial);
    return OK;
}

int StandIn_UnplugPhone(const char *serial)
{
    LOCK;
    for (int i = 0; i < phoneCount; i++)
        if (phones[i].plugged && strcmp(phones[i].serial, serial) == 0) {
            phones[i].plugged = 0;
            notifyDevice(32, serial);
            return OK;
        }
    UNLOCK;
    return ERR_NOT_FOUND;
}

/* ---- start and end of the libraries ---- */

int DMAPI_Initialize(int version, int reserved) { return OK; }
int DMAPI_Terminate(int reserved) { return OK; }
int DMAPI_GetAPIVersion(void) { return 32; }
int CFAPI_Initialize(int version, void *instance) { return OK; }
int CFAPI_Terminate(void *reserved) { return OK; }
int FSAPI_GetAPIVersion(void) { return 32; }
int FSAPI_Initialize(int version, void *reserved) { return OK; }
int FSAPI_Terminate(void *reserved) { return OK; }
int CAGetAPIVersion(void) { return 32; }
int CAAPI_Initialize(int version, int reserved) { return OK; }
int CAAPI_Terminate(int reserved) { return OK; }

/* ---- device management ---- */

int CONAOpenDM(void **dm)
{
    LOCK;
    *dm = newHandle(H_DM, 0);
    UNLOCK;
    return *dm ? OK : ERR_FAILED;
}

int CONACloseDM(void *dm) { return freeHandle(dm, H_DM); }

int CONARefreshDeviceList(void *dm, int options) { return OK; }

int CONARegisterNotifyCallback(void *dm, int state, DeviceNotify callback)
{
    LOCK;
    if (state == 16) deviceNotify = callback;
    else if (deviceNotify == callback) deviceNotify = NULL;
    UNLOCK;
    return OK;
}

int CONAGetDeviceCount(void *dm, int *count)
{
    LOCK;
    *count = 0;
    for (int i = 0; i < phoneCount; i++) *count += phones[i].plugged;
    UNLOCK;
    return OK;
}

static void fillDevice(CONAPI_DEVICE *d, int i)
{
    d->pstrSerialNumber = u16(phones[i].serial);
    d->pstrFriendlyName = u16(phones[i].name);
    d->pstrModel = u16(phones[i].name);
    d->pstrManufacturer = u16("Nokia");
    d->iNumberOfItems = 1;
    d->pItems = calloc(1, sizeof(CONAPI_CONNECTION_INFO));
    d->pItems->iDeviceID = i + 1;
    d->pItems->iMedia = 1;
    d->pItems->pstrDeviceName = u16(phones[i].name);
    d->pItems->pstrAddress = u16(phones[i].serial);
}

int CONAGetDevices(void *dm, int *count, CONAPI_DEVICE *devices)
{
    LOCK;
    int n = 0;
    for (int i = 0; i < phoneCount && n < *count; i++)
        if (phones[i].plugged) fillDevice(&devices[n++], i);
    *count = n;
    UNLOCK;
    return OK;
}

int CONAGetDevice(void *dm, const wchar16 *serial, CONAPI_DEVICE *device)
{
    LOCK;
    int i = findPhone(serial);
    if (i >= 0) fillDevice(device, i);
    UNLOCK;
    return i >= 0 ? OK : ERR_NOT_FOUND;
}

int CONAFreeDeviceStructure(int count, CONAPI_DEVICE *devices)
{
    for (int i = 0; i < count; i++) {
        CONAPI_DEVICE *d = &devices[i];
        free(d->pstrSerialNumber); free(d->pstrFriendlyName); free(d->pstrModel); free(d->pstrManufacturer);
        for (int j = 0; j < d->iNumberOfItems; j++) { free(d->pItems[j].pstrDeviceName); free(d->pItems[j].pstrAddress); }
        free(d->pItems);
        memset(d, 0, sizeof *d);
    }
    return OK;
}

static char *readText(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *r = malloc(n + 1);
    r[fread(r, 1, n, f)] = 0;
    fclose(f);
    return r;
}

/* The general information (type 0x00010000): the phone's name and its software version. */
int CONAGetDeviceInfo(void *dm, const wchar16 *serial, int type, CONAPI_DEVICE_GEN_INFO **info)
{
    LOCK;
    int i = findPhone(serial);
    char path[2100], *version = NULL;
    if (i >= 0 && type == 0x00010000) {
        snprintf(path, sizeof path, "%s/version", phones[i].dir);
        version = readText(path);
    }
    if (version) {
        version[strcspn(version, "\r\n")] = 0;
        CONAPI_DEVICE_GEN_INFO *g = calloc(1, sizeof *g);
        g->iSize = sizeof *g;
        g->iType = type;
        g->pstrTypeName = u16(phones[i].name);
        g->pstrSWVersion = u16(version);
        g->iFileSystemSupport = 1;
        *info = g;
        free(version);
    }
    UNLOCK;
    return version ? OK : ERR_NOT_FOUND;
}

int CONAFreeDeviceInfoStructure(int type, CONAPI_DEVICE_GEN_INFO *info)
{
    if (info) { free(info->pstrTypeName); free(info->pstrSWVersion); free(info->pstrUsedLanguage); free(info); }
    return OK;
}

/* ---- file system: a phone path "\\C:\Data\x" is the file C:/Data/x of the phone's folder ---- */

int CONAOpenFS(const wchar16 *serial, int *media, void **fs, int *deviceId)
{
    LOCK;
    int i = findPhone(serial);
    *fs = i >= 0 ? newHandle(H_FS, i) : NULL;
    if (*fs && deviceId) *deviceId = i + 1;
    UNLOCK;
    return *fs ? OK : ERR_NOT_FOUND;
}

int CONACloseFS(void *fs) { return freeHandle(fs, H_FS); }

static char *localPath(int phone, const wchar16 *folder, const wchar16 *name)
{
    char *f = u8(folder), *n = u8(name), *p = f ? f : "";
    while (*p == '\\') p++;
    for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
    char *r = malloc(strlen(phones[phone].dir) + strlen(p) + (n ? strlen(n) : 0) + 3);
    sprintf(r, "%s/%s%s%s", phones[phone].dir, p, n && *p && p[strlen(p) - 1] != '/' ? "/" : "", n ? n : "");
    free(f); free(n);
    return r;
}

static FILETIME fileTime(time_t t)
{
    uint64_t v = ((uint64_t)t + 11644473600ULL) * 10000000ULL;
    FILETIME r = { (uint32_t)v, (uint32_t)(v >> 32) };
    return r;
}

static int fillFileInfo(CONAPI_FILE_INFO *info, const char *path, const char *name)
{
    struct stat st;
    memset(info, 0, sizeof *info);
    if (stat(path, &st) != 0 || !S_ISREG(st.st_mode)) return ERR_NOT_FOUND;
    info->iSize = sizeof *info;
    info->iAttributes = access(path, R_OK) == 0 ? 256 : 0;
    info->tFileTime = fileTime(st.st_mtime);
    info->iFileSize = (int)st.st_size;
    info->pstrName = u16(name);
    return OK;
}

int CONAGetFileInfo(void *fs, const wchar16 *fileName, CONAPI_FILE_INFO *info, const wchar16 *targetPath)
{
    LOCK;
    Handle *h = handle(fs, H_FS);
    int r = ERR_FAILED;
    if (h) {
        char *path = localPath(h->phone, targetPath, fileName), *name = u8(fileName);
        r = fillFileInfo(info, path, name);
        free(path); free(name);
    } else memset(info, 0, sizeof *info);
    UNLOCK;
    return r;
}

int CONAFreeFileInfoStructure(CONAPI_FILE_INFO *info)
{
    free(info->pstrName); free(info->pstrMIMEType);
    info->pstrName = info->pstrMIMEType = NULL;
    return OK;
}

static int isDrive(const char *name) { size_t n = strlen(name); return n > 0 && name[n - 1] == ':'; }

static int byName(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

/* A search lists a folder's files, then its folders; the root holds the drives only. */
int CONAFindBegin(void *fs, int options, void **find, const wchar16 *targetPath)
{
    LOCK;
    Handle *h = handle(fs, H_FS);
    char *path = h ? localPath(h->phone, targetPath, NULL) : NULL;
    DIR *d = path ? opendir(path) : NULL;
    int root = h && strcmp(path + strlen(phones[h->phone].dir), "/") == 0;
    if (d) {
        char **files = NULL, **folders = NULL;
        int nf = 0, nd = 0;
        struct dirent *e;
        struct stat st;
        while ((e = readdir(d))) {
            if (e->d_name[0] == '.') continue;
            char *full = malloc(strlen(path) + strlen(e->d_name) + 2);
            sprintf(full, "%s/%s", path, e->d_name);
            if (stat(full, &st) == 0 && S_ISDIR(st.st_mode) && (!root || isDrive(e->d_name))) {
                folders = realloc(folders, ++nd * sizeof(char *)); folders[nd - 1] = strdup(e->d_name);
            } else if (stat(full, &st) == 0 && S_ISREG(st.st_mode) && !root) {
                files = realloc(files, ++nf * sizeof(char *)); files[nf - 1] = strdup(e->d_name);
            }
            free(full);
        }
        closedir(d);
        if (nf) qsort(files, nf, sizeof(char *), byName);
        if (nd) qsort(folders, nd, sizeof(char *), byName);
        *find = newHandle(H_FIND, h->phone);
        Handle *f = handle(*find, H_FIND);
        char **names = malloc((nf + nd + 1) * sizeof(char *));
        if (nf) memcpy(names, files, nf * sizeof(char *));
        if (nd) memcpy(names + nf, folders, nd * sizeof(char *));
        if (f) {
            f->path = path;
            f->names = names;
            f->count = nf + nd;
            f->files = f->nextFolder = nf;
        } else {   /* no handle left */
            for (int i = 0; i < nf + nd; i++) free(names[i]);
            free(names); free(path);
            d = NULL;
        }
        free(files); free(folders);
    } else free(path);
    UNLOCK;
    return d ? OK : ERR_NOT_FOUND;
}

int CONAFindNextFile(int find, CONAPI_FILE_INFO *info)
{
    LOCK;
    Handle *f = handle((void *)(intptr_t)find, H_FIND);
    int r = ERR_NO_MORE;
    memset(info, 0, sizeof *info);
    while (f && r != OK && f->nextFile < f->files) {
        const char *name = f->names[f->nextFile++];
        char *full = malloc(strlen(f->path) + strlen(name) + 2);
        sprintf(full, "%s/%s", f->path, name);
        r = fillFileInfo(info, full, name) == OK ? OK : ERR_NO_MORE;
        free(full);
    }
    UNLOCK;
    return r;
}

/* The memory a folder lies on: the phone's ("DEV") for drive C:, the card's ("MMC") otherwise. */
static const char *memoryType(const char *drive) { return strncmp(drive, "C:", 2) == 0 ? "DEV" : "MMC"; }

int CONAFindNextFolder(void *find, CONAPI_FOLDER_INFO *info)
{
    LOCK;
    Handle *f = handle(find, H_FIND);
    int r = ERR_NO_MORE;
    memset(info, 0, sizeof *info);
    if (f && f->nextFolder < f->count) {
        const char *name = f->names[f->nextFolder++];
        char *full = malloc(strlen(f->path) + strlen(name) + 2), *drive;
        struct stat st;
        sprintf(full, "%s/%s", f->path, name);
        stat(full, &st);
        drive = full + strlen(phones[f->phone].dir) + 1;
        while (*drive == '/') drive++;
        info->iSize = sizeof *info;
        info->iAttributes = 256;
        info->tFolderTime = fileTime(st.st_mtime);
        info->pstrName = u16(name);
        info->pstrMemoryType = u16(memoryType(drive));
        free(full);
        r = OK;
    }
    UNLOCK;
    return r;
}

int CONAFreeFolderInfoStructure(CONAPI_FOLDER_INFO *info)
{
    free(info->pstrName); free(info->pstrLabel); free(info->pstrMemoryType);
    info->pstrName = info->pstrLabel = info->pstrMemoryType = NULL;
    return OK;
}

int CONAFindEnd(void *find)
{
    LOCK;
    Handle *f = slot(find, H_FIND);
    for (int j = 0; f && j < f->count; j++) free(f->names[j]);
    if (f) { free(f->names); free(f->path); f->kind = H_FREE; }
    UNLOCK;
    return f ? OK : ERR_FAILED;
}

/* What a folder holds: the number of its files and folders and the size of its files. */
int CONAGetFolderInfo(void *fs, int options, const wchar16 *folderName, const wchar16 *targetPath, CONAPI_FOLDER_CONTENT *content, void *callback)
{
    LOCK;
    Handle *h = handle(fs, H_FS);
    char *path = h ? localPath(h->phone, targetPath, folderName) : NULL;
    DIR *d = path ? opendir(path) : NULL;
    if (d) {
        struct dirent *e;
        struct stat st;
        content->iNumberOfFiles = content->iNumberOfSubFolderContent = 0;
        content->lTotalSize = 0;
        while ((e = readdir(d))) {
            if (e->d_name[0] == '.') continue;
            char *full = malloc(strlen(path) + strlen(e->d_name) + 2);
            sprintf(full, "%s/%s", path, e->d_name);
            if (stat(full, &st) == 0 && S_ISDIR(st.st_mode)) content->iNumberOfSubFolderContent++;
            else if (S_ISREG(st.st_mode)) { content->iNumberOfFiles++; content->lTotalSize += st.st_size; }
            free(full);
        }
        closedir(d);
    }
    free(path);
    UNLOCK;
    return d ? OK : ERR_NOT_FOUND;
}

int CONAFreeFolderContentStructure(CONAPI_FOLDER_CONTENT *content) { return OK; }

int CONARefreshDeviceMemoryValues(void *fs) { return handle(fs, H_FS) ? OK : ERR_FAILED; }

/* A memory's figures are those of the disk its drive folder lies on; a missing drive has none. */
int CONAGetMemoryValues(void *fs, const wchar16 *memory, int64_t *freeBytes, int64_t *totalBytes, int64_t *usedBytes)
{
    LOCK;
    Handle *h = handle(fs, H_FS);
    char *type = u8(memory), path[2100];
    int r = ERR_NOT_FOUND;
    DIR *d = h ? opendir(phones[h->phone].dir) : NULL;
    struct dirent *e;
    struct statvfs v;
    while (d && r != OK && (e = readdir(d))) {
        snprintf(path, sizeof path, "%s/%s", phones[h->phone].dir, e->d_name);
        if (isDrive(e->d_name) && strcmp(memoryType(e->d_name), type) == 0 && statvfs(path, &v) == 0) {
            *totalBytes = (int64_t)v.f_blocks * v.f_frsize;
            *freeBytes = (int64_t)v.f_bavail * v.f_frsize;
            *usedBytes = *totalBytes - *freeBytes;
            r = OK;
        }
    }
    if (d) closedir(d);
    free(type);
    UNLOCK;
    return r;
}

static unsigned char *readFile(int phone, const wchar16 *folder, const wchar16 *name, long *length)
{
    char *path = localPath(phone, folder, name);
    FILE *f = fopen(path, "rb");
    unsigned char *data = NULL;
    free(path);
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    *length = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(*length + 1);
    *length = fread(data, 1, *length, f);
    fclose(f);
    return data;
}

int CONAReadFile(void *fs, CONAPI_FILE_INFO *info, unsigned char **data, int options, const wchar16 *targetPath)
{
    LOCK;
    Handle *h = handle(fs, H_FS);
    long n;
    *data = h ? readFile(h->phone, targetPath, info->pstrName, &n) : NULL;
    UNLOCK;
    return *data ? OK : ERR_NOT_FOUND;
}

int CONAFreeFileDataMemory(unsigned char *data) { free(data); return OK; }

int CONAReadFileInBlocks(void *fs, CONAPI_FILE_INFO *info, int options, FileDataCallback callback, int blockSize, const wchar16 *targetPath)
{
    LOCK;
    Handle *h = handle(fs, H_FS);
    long n = 0;
    unsigned char *data = h ? readFile(h->phone, targetPath, info->pstrName, &n) : NULL;
    UNLOCK;
    if (!data) return ERR_NOT_FOUND;
    int r = OK, state = 0;
    for (long at = 0; r == OK && at < n; at += blockSize) {
        int length = n - at < blockSize ? (int)(n - at) : blockSize;
        state = (int)((at + length) * 100 / n);
        r = callback(0, &state, blockSize, &length, data + at);
    }
    free(data);
    return r;
}

/* Writes info->iFileSize bytes as the file info->pstrName of targetPath; 0x100 writes over. */
int CONAWriteFile(void *fs, int options, CONAPI_FILE_INFO *info, const unsigned char *data, const wchar16 *targetPath)
{
    LOCK;
    Handle *h = handle(fs, H_FS);
    char *path = h ? localPath(h->phone, targetPath, info->pstrName) : NULL;
    int r = ERR_FAILED;
    if (path && (options & 0x100 || access(path, F_OK) != 0)) {
        FILE *f = fopen(path, "wb");
        if (f) { r = fwrite(data, 1, info->iFileSize, f) == (size_t)info->iFileSize ? OK : ERR_FAILED; fclose(f); }
        else r = ERR_NOT_FOUND;
    }
    free(path);
    UNLOCK;
    return r;
}

/* ---- content access: contacts (target 1), text messages (4), multimedia messages (5) ---- */

static const struct { int id; const char *dir, *name; } messageFolders[] = {
    { 1, "inbox", "predefinbox" }, { 3, "sent", "predefsent" }, { 4, "drafts", "predefdrafts" }, { 5, "outbox", "predefoutbox" } };

static const char *tree(int target) { return target == 1 ? "contacts" : target == 4 ? "messages" : "mms"; }

/* The folder of a target's folder id: the target's own folder for 0, a message folder else. */
static char *folderPath(int phone, int target, int folder)
{
    char *r = malloc(strlen(phones[phone].dir) + 32);
    sprintf(r, "%s/%s", phones[phone].dir, tree(target));
    for (int i = 0; target != 1 && folder && i < 4; i++)
        if (messageFolders[i].id == folder) { strcat(r, "/"); strcat(r, messageFolders[i].dir); return r; }
    if (folder) { free(r); return NULL; }
    return r;
}

static char *itemPath(int phone, int target, int folder, int id)
{
    char *dir = folderPath(phone, target, folder), *r = NULL;
    if (dir) { r = malloc(strlen(dir) + 16); sprintf(r, "%s/%d", dir, id); free(dir); }
    return r;
}

static int itemNumber(const char *name)
{
    int n = 0;
    for (const char *c = name; *c; c++) { if (*c < '0' || *c > '9') return 0; n = n * 10 + *c - '0'; }
    return n;
}

int DAOpenCA(const wchar16 *serial, int *media, int target, void **ca)
{
    LOCK;
    int i = findPhone(serial);
    *ca = i >= 0 && (target == 1 || target == 4 || target == 5) ? newHandle(H_CA, i) : NULL;
    if (*ca) handle(*ca, H_CA)->target = target;
    UNLOCK;
    return *ca ? OK : ERR_NOT_FOUND;
}

int DACloseCA(void *ca) { return freeHandle(ca, H_CA); }

int CARegisterNotifyCallback(void *ca, int state, CANotify callback)
{
    LOCK;
    Handle *h = handle(ca, H_CA);
    if (h) h->notify = state == 16 ? callback : NULL;
    UNLOCK;
    return h ? OK : ERR_FAILED;
}

/* The root folder (id 0); the message targets have the message folders below it. */
int CAGetFolderInfo(void *ca, CA_FOLDER_INFO2 *root)
{
    LOCK;
    Handle *h = handle(ca, H_CA);
    if (h) {
        root->iFolderId = 0;
        root->pstrName = u16(tree(h->target));
        root->pstrPath = u16("\\");
        root->iSubFolderCount = h->target == 1 ? 0 : 4;
        root->pSubFolders = h->target == 1 ? NULL : calloc(4, sizeof(CA_FOLDER_INFO2));
        for (int i = 0; i < root->iSubFolderCount; i++) {
            CA_FOLDER_INFO2 *f = &root->pSubFolders[i];
            char path[32];
            snprintf(path, sizeof path, "\\%s", messageFolders[i].name);
            f->iSize = sizeof *f;
            f->iFolderId = messageFolders[i].id;
            f->pstrName = u16(messageFolders[i].name);
            f->pstrPath = u16(path);
            f->pParent = root;
        }
    }
    UNLOCK;
    return h ? OK : ERR_FAILED;
}

int CAFreeFolderInfoStructure(CA_FOLDER_INFO2 *folder)
{
    for (int i = 0; i < folder->iSubFolderCount; i++) CAFreeFolderInfoStructure(&folder->pSubFolders[i]);
    free(folder->pstrName); free(folder->pstrPath); free(folder->pSubFolders);
    folder->pstrName = folder->pstrPath = NULL;
    folder->pSubFolders = NULL;
    folder->iSubFolderCount = 0;
    return OK;
}

static void setUid(CA_ITEM_ID *item, int folder, int id)
{
    item->iSize = sizeof *item;
    item->iFolderId = folder;
    item->iTemporaryID = id;
    item->pbUid = malloc(16);
    item->iUidLen = sprintf((char *)item->pbUid, "%d", id);
    item->iStatus = 0;
}

static int byNumber(const void *a, const void *b) { return *(const int *)a - *(const int *)b; }

int CAGetIDList(void *ca, int folder, int options, CA_ID_LIST *list)
{
    LOCK;
    Handle *h = handle(ca, H_CA);
    char *dir = h ? folderPath(h->phone, h->target, folder) : NULL;
    int r = dir ? OK : ERR_NOT_FOUND, *ids = NULL, n = 0;
    DIR *d = dir ? opendir(dir) : NULL;
    struct dirent *e;
    while (d && (e = readdir(d)))
        if (itemNumber(e->d_name) > 0) { ids = realloc(ids, (n + 1) * sizeof(int)); ids[n++] = itemNumber(e->d_name); }
    if (d) closedir(d);
    if (n) qsort(ids, n, sizeof(int), byNumber);
    list->iFolderId = folder;
    list->iUIDCount = n;
    list->pUIDs = n ? calloc(n, sizeof(CA_ITEM_ID)) : NULL;
    for (int i = 0; i < n; i++) setUid(&list->pUIDs[i], folder, ids[i]);
    free(ids); free(dir);
    UNLOCK;
    return r;
}

int CAFreeIdListStructure(CA_ID_LIST *list)
{
    for (int i = 0; i < list->iUIDCount; i++) free(list->pUIDs[i].pbUid);
    free(list->pUIDs);
    list->pUIDs = NULL;
    list->iUIDCount = 0;
    return OK;
}

/* text in the item files: \n, \t, \r and \\ escaped */
static char *escape(const char *s)
{
    char *r = malloc(strlen(s) * 2 + 1), *o = r;
    for (; *s; s++) {
        char c = *s == '\n' ? 'n' : *s == '\t' ? 't' : *s == '\r' ? 'r' : *s == '\\' ? '\\' : 0;
        if (c) { *o++ = '\\'; *o++ = c; } else *o++ = *s;
    }
    *o = 0;
    return r;
}

static void unescape(char *s)
{
    char *o = s;
    for (; *s; s++) {
        if (*s == '\\' && s[1]) { s++; *o++ = *s == 'n' ? '\n' : *s == 't' ? '\t' : *s == 'r' ? '\r' : *s; }
        else *o++ = *s;
    }
    *o = 0;
}

static char *hex(const unsigned char *data, int length)
{
    char *r = malloc(length * 2 + 1);
    for (int i = 0; i < length; i++) sprintf(r + i * 2, "%02x", data[i]);
    r[length * 2] = 0;
    return r;
}

static unsigned char *unhex(const char *s, int *length)
{
    *length = strlen(s) / 2;
    unsigned char *r = malloc(*length + 1);
    for (int i = 0; i < *length; i++) { unsigned v; sscanf(s + i * 2, "%2x", &v); r[i] = v; }
    return r;
}

static void parseDate(const char *s, CA_DATA_DATE *d)
{
    int y = 0, mo = 0, da = 0, h = 0, mi = 0, se = 0;
    sscanf(s, "%d-%d-%d %d:%d:%d", &y, &mo, &da, &h, &mi, &se);
    memset(d, 0, sizeof *d);
    d->iSize = sizeof *d;
    d->wYear = y; d->bMonth = mo; d->bDay = da; d->bHour = h; d->bMinute = mi; d->bSecond = se;
}

static char *formatDate(const CA_DATA_DATE *d)
{
    char *r = malloc(32);
    snprintf(r, 32, "%04d-%02d-%02d %02d:%02d:%02d", d->wYear, d->bMonth, d->bDay, d->bHour, d->bMinute, d->bSecond);
    return r;
}

/* The kind of a contact field's data, after its type and subtype. */
enum { TEXT, DATE, PICTURE, POSTAL };
static int fieldKind(int type, int subType)
{
    if (type == 1 && (subType == 9 || subType == 19)) return DATE;
    if (type == 1 && subType == 10) return PICTURE;
    if (type == 3 && subType >= 0x100 && subType <= 0x102) return POSTAL;
    return TEXT;
}

static void *fieldData(int kind, char *value)
{
    if (kind == DATE) { CA_DATA_DATE *d = malloc(sizeof *d); parseDate(value, d); return d; }
    if (kind == PICTURE) {
        CA_DATA_PICTURE *p = calloc(1, sizeof *p);
        p->iSize = sizeof *p;
        p->pbData = unhex(value, &p->iDataLen);
        return p;
    }
    if (kind == POSTAL) {
        CA_DATA_POSTAL_ADDRESS *a = calloc(1, sizeof *a);
        char *part = value;
        a->iSize = sizeof *a;
        for (int i = 0; i < 7 && part; i++) {
            char *next = strchr(part, '\t');
            if (next) *next++ = 0;
            unescape(part);
            a->parts[i] = u16(part);
            part = next;
        }
        return a;
    }
    unescape(value);
    return u16(value);
}

static char *fieldText(int kind, void *data)
{
    if (!data) return strdup("");
    if (kind == DATE) return formatDate(data);
    if (kind == PICTURE) { CA_DATA_PICTURE *p = data; return hex(p->pbData, p->pbData ? p->iDataLen : 0); }
    if (kind == POSTAL) {
        CA_DATA_POSTAL_ADDRESS *a = data;
        size_t n = 8;
        char *parts[7];
        for (int i = 0; i < 7; i++) {
            char *p = u8(a->parts[i]);
            parts[i] = escape(p ? p : "");
            n += strlen(parts[i]) + 1;
            free(p);
        }
        char *r = malloc(n);
        r[0] = 0;
        for (int i = 0; i < 7; i++) { if (i) strcat(r, "\t"); strcat(r, parts[i]); free(parts[i]); }
        return r;
    }
    char *s = u8(data), *r = escape(s ? s : "");
    free(s);
    return r;
}

static void freeField(CA_DATA_ITEM *f)
{
    int kind = fieldKind(f->iFieldType, f->iFieldSubType);
    if (kind == PICTURE && f->pCustomData) { CA_DATA_PICTURE *p = f->pCustomData; free(p->pstrFileName); free(p->pbData); }
    if (kind == POSTAL && f->pCustomData) for (int i = 0; i < 7; i++) free(((CA_DATA_POSTAL_ADDRESS *)f->pCustomData)->parts[i]);
    free(f->pCustomData);
}

/* Appends "line\n" to a growing text. */
static void append(char **text, const char *line)
{
    size_t n = *text ? strlen(*text) : 0;
    *text = realloc(*text, n + strlen(line) + 2);
    strcpy(*text + n, line);
    strcat(*text + n, "\n");
}

static char *contactText(const CA_DATA_CONTACT *c)
{
    const CA_DATA_ITEM *arrays[4] = { c->pPIFields, c->pNumberFields, c->pAddressFields, c->pGeneralFields };
    int counts[4] = { c->bPICount, c->bNumberCount, c->bAddressCount, c->bGeneralCount };
    char *text = strdup("");
    for (int a = 0; a < 4; a++)
        for (int i = 0; i < counts[a] && arrays[a]; i++) {
            const CA_DATA_ITEM *f = &arrays[a][i];
            char *value = fieldText(fieldKind(f->iFieldType, f->iFieldSubType), f->pCustomData);
            char *line = malloc(strlen(value) + 32);
            sprintf(line, "%d %d %s", f->iFieldType, f->iFieldSubType, value);
            append(&text, line);
            free(line); free(value);
        }
    return text;
}

static void addresses(char *text, uint8_t *count, CA_DATA_ADDRESS **list)
{
    *count = 0;
    *list = NULL;
    for (char *line = text; line && *line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL)
        if (strncmp(line, "number ", 7) == 0) {
            char *value = strndup(line + 7, strcspn(line + 7, "\n"));
            unescape(value);
            *list = realloc(*list, (*count + 1) * sizeof(CA_DATA_ADDRESS));
            (*list)[*count].iSize = sizeof(CA_DATA_ADDRESS);
            (*list)[*count].iAddressInfo = 1;
            (*list)[(*count)++].pstrAddress = u16(value);
            free(value);
        }
}

static char *valueOf(char *text, const char *key)
{
    size_t n = strlen(key);
    for (char *line = text; line && *line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL)
        if (strncmp(line, key, n) == 0 && line[n] == ' ') {
            char *v = strndup(line + n + 1, strcspn(line + n + 1, "\n"));
            unescape(v);
            return v;
        }
    return NULL;
}

static void messageLines(char **text, int info, const CA_DATA_DATE *date, int count, const CA_DATA_ADDRESS *list)
{
    char line[64], *time = formatDate(date);
    sprintf(line, "status %d", (info >> 8) & 15);
    append(text, line);
    sprintf(line, "time %s", time);
    append(text, line);
    free(time);
    for (int i = 0; i < count && list; i++) {
        char *number = u8(list[i].pstrAddress), *escaped = escape(number ? number : ""), *l = malloc(strlen(escaped) + 8);
        sprintf(l, "number %s", escaped);
        append(text, l);
        free(number); free(escaped); free(l);
    }
}

int CAReadItem(void *operation, CA_ITEM_ID *item, int options, int dataType, void *data)
{
    LOCK;
    Handle *o = handle(operation, H_OP), *h = o ? handle((void *)(intptr_t)o->ca, H_CA) : NULL;
    char *path = h ? itemPath(h->phone, h->target, item->iFolderId, item->iTemporaryID) : NULL;
    char *text = path ? readText(path) : NULL, *v;
    if (text && h->target == 1) {
        CA_DATA_CONTACT *c = data;
        CA_DATA_ITEM *arrays[4] = { 0 };
        int counts[4] = { 0 }, field = 0;
        for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
            int type, subType, at = 0;
            if (sscanf(line, "%d %d %n", &type, &subType, &at) < 2 || type < 1 || type > 5) continue;
            int a = type == 5 ? 3 : type - 1;
            arrays[a] = realloc(arrays[a], (counts[a] + 1) * sizeof(CA_DATA_ITEM));
            CA_DATA_ITEM *f = &arrays[a][counts[a]++];
            f->iSize = sizeof *f;
            f->iFieldId = ++field;
            f->iFieldType = type;
            f->iFieldSubType = subType;
            f->pCustomData = fieldData(fieldKind(type, subType), line + at);
        }
        c->bPICount = counts[0]; c->pPIFields = arrays[0];
        c->bNumberCount = counts[1]; c->pNumberFields = arrays[1];
        c->bAddressCount = counts[2]; c->pAddressFields = arrays[2];
        c->bGeneralCount = counts[3]; c->pGeneralFields = arrays[3];
    } else if (text && h->target == 4) {
        CA_DATA_MSG *m = data;
        int length = 0;
        v = valueOf(text, "status");
        m->iInfoField = 1 | (v ? atoi(v) & 15 : 0) << 8;
        free(v);
        v = valueOf(text, "time");
        parseDate(v ? v : "", &m->messageDate);
        free(v);
        addresses(text, &m->bAddressCount, &m->pAddress);
        v = valueOf(text, "text");
        m->pbData = (unsigned char *)u16n(v ? v : "", &length);
        m->iDataLength = length * 2;
        free(v);
    } else if (text) {
        CA_MMS_DATA *m = data;
        v = valueOf(text, "status");
        m->iInfoField = 1 | (v ? atoi(v) & 15 : 0) << 8;
        free(v);
        v = valueOf(text, "time");
        parseDate(v ? v : "", &m->messageDate);
        free(v);
        addresses(text, &m->bAddressCount, &m->pAddress);
        v = valueOf(text, "data");
        m->pbData = unhex(v ? v : "", &m->iDataLength);
        free(v);
    }
    free(text); free(path);
    UNLOCK;
    return text ? OK : ERR_NOT_FOUND;
}

int CAFreeItemData(void *ca, int dataType, void *data)
{
    LOCK;
    Handle *h = handle(ca, H_CA);
    if (h && h->target == 1) {
        CA_DATA_CONTACT *c = data;
        CA_DATA_ITEM *arrays[4] = { c->pPIFields, c->pNumberFields, c->pAddressFields, c->pGeneralFields };
        int counts[4] = { c->bPICount, c->bNumberCount, c->bAddressCount, c->bGeneralCount };
        for (int a = 0; a < 4; a++) {
            for (int i = 0; i < counts[a] && arrays[a]; i++) freeField(&arrays[a][i]);
            free(arrays[a]);
        }
        c->bPICount = c->bNumberCount = c->bAddressCount = c->bGeneralCount = 0;
        c->pPIFields = c->pNumberFields = c->pAddressFields = c->pGeneralFields = NULL;
    } else if (h) {
        uint8_t *count = h->target == 4 ? &((CA_DATA_MSG *)data)->bAddressCount : &((CA_MMS_DATA *)data)->bAddressCount;
        CA_DATA_ADDRESS **list = h->target == 4 ? &((CA_DATA_MSG *)data)->pAddress : &((CA_MMS_DATA *)data)->pAddress;
        unsigned char **bytes = h->target == 4 ? &((CA_DATA_MSG *)data)->pbData : &((CA_MMS_DATA *)data)->pbData;
        for (int i = 0; i < *count && *list; i++) free((*list)[i].pstrAddress);
        free(*list); free(*bytes);
        *count = 0; *list = NULL; *bytes = NULL;
    }
    UNLOCK;
    return h ? OK : ERR_FAILED;
}

int CABeginOperation(void *ca, int options, void **operation)
{
    LOCK;
    Handle *h = handle(ca, H_CA);
    *operation = h ? newHandle(H_OP, h->phone) : NULL;
    if (*operation) handle(*operation, H_OP)->ca = (int)(intptr_t)ca;
    UNLOCK;
    return *operation ? OK : ERR_FAILED;
}

static int queue(void *operation, int remove, const CA_ITEM_ID *item, char *text)
{
    LOCK;
    Handle *o = handle(operation, H_OP);
    if (o) {
        Op *op = calloc(1, sizeof *op), **last = &o->ops;
        op->remove = remove; op->folder = item->iFolderId; op->id = item->iTemporaryID; op->text = text;
        while (*last) last = &(*last)->next;
        *last = op;
    } else free(text);
    UNLOCK;
    return o ? OK : ERR_FAILED;
}

/* A write with item id 0 adds a new item to the item's folder; else it replaces that item. */
int CAWriteItem(void *operation, CA_ITEM_ID *item, int options, int dataType, void *data)
{
    LOCK;
    Handle *o = handle(operation, H_OP), *h = o ? handle((void *)(intptr_t)o->ca, H_CA) : NULL;
    char *text = NULL;
    if (h && h->target == 1) text = contactText(data);
    else if (h && h->target == 4) {
        CA_DATA_MSG *m = data;
        int length = m->iDataLength / 2;
        wchar16 *body = calloc(length + 1, 2);
        if (m->pbData) memcpy(body, m->pbData, length * 2);
        char *s = u8(body), *escaped = escape(s), *line = malloc(strlen(escaped) + 8);
        messageLines(&text, m->iInfoField, &m->messageDate, m->bAddressCount, m->pAddress);
        sprintf(line, "text %s", escaped);
        append(&text, line);
        free(body); free(s); free(escaped); free(line);
    } else if (h) {
        CA_MMS_DATA *m = data;
        char *bytes = hex(m->pbData, m->pbData ? m->iDataLength : 0), *line = malloc(strlen(bytes) + 8);
        messageLines(&text, m->iInfoField, &m->messageDate, m->bAddressCount, m->pAddress);
        sprintf(line, "data %s", bytes);
        append(&text, line);
        free(bytes); free(line);
    }
    int r = text ? queue(operation, 0, item, text) : ERR_FAILED;
    UNLOCK;
    return r;
}

int CADeleteItem(void *operation, CA_ITEM_ID *item, int options)
{
    return queue(operation, 1, item, NULL);
}

/* Carries out what the operation holds, in order, and tells the content session of each item. */
int CACommitOperations(void *operation, void *results)
{
    LOCK;
    Handle *o = handle(operation, H_OP), *h = o ? handle((void *)(intptr_t)o->ca, H_CA) : NULL;
    int r = h ? OK : ERR_FAILED;
    while (h && o->ops) {
        Op *op = o->ops;
        int id = op->id, reason = op->remove ? 3 : op->id ? 4 : 2;
        char *dir = folderPath(h->phone, h->target, op->folder), *path = NULL;
        o->ops = op->next;
        if (dir && id == 0) {
            DIR *d = opendir(dir);
            struct dirent *e;
            if (!d) { char *parent = folderPath(h->phone, h->target, 0); mkdir(parent, 0755); mkdir(dir, 0755); free(parent); }
            for (int n = 1; n <= 5; n++) {   /* ids go on from the highest of the target's folders */
                char *other = folderPath(h->phone, h->target, n == 1 ? 0 : messageFolders[n - 2].id);
                DIR *od = other ? opendir(other) : NULL;
                while (od && (e = readdir(od))) if (itemNumber(e->d_name) > id) id = itemNumber(e->d_name);
                if (od) closedir(od);
                free(other);
            }
            if (d) closedir(d);
            id++;
        }
        path = dir ? itemPath(h->phone, h->target, op->folder, id) : NULL;
        int done = 0;
        if (path && op->remove) done = unlink(path) == 0;
        else if (path) {
            FILE *f = fopen(path, "wb");
            if (f) { done = fputs(op->text, f) >= 0; fclose(f); }
        }
        if (!done) r = ERR_FAILED;
        CANotify notify = h->notify;
        if (done && notify) {
            CA_ITEM_ID item;
            void *ca = (void *)(intptr_t)o->ca;
            setUid(&item, op->folder, id);
            UNLOCK;
            notify(ca, reason, 0, &item);
            LOCK;
            free(item.pbUid);
        }
        free(dir); free(path); free(op->text); free(op);
        o = handle(operation, H_OP);
        h = o ? handle((void *)(intptr_t)o->ca, H_CA) : NULL;
    }
    UNLOCK;
    return r;
}

int CAEndOperation(void *operation)
{
    LOCK;
    Handle *o = slot(operation, H_OP);
    while (o && o->ops) { Op *op = o->ops; o->ops = op->next; free(op->text); free(op); }
    if (o) o->kind = H_FREE;
    UNLOCK;
    return o ? OK : ERR_FAILED;
}
