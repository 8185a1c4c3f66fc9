/*
 * Stands in for the MTP phone (a Windows phone) behind libmtp, at the libmtp functions that part
 * 019's PlatformAdapter calls to read a phone, built as one library (libMTP.so) that part 019's
 * .dll.config maps libmtp's name to. Each phone is a folder of its own, made known by the launcher
 * when a Windows phone is plugged (StandIn_PlugPhone: its USB numbers, serial number, maker, model
 * and folder) and forgotten when it is unplugged; every read is answered from what that folder
 * holds at the time:
 *   storage/             the phone's one storage ("Phone"): its subfolders are the MTP folders,
 *                        its files the MTP files; without it the phone is locked (no storage)
 *   storage/.../X.pla    playlist X, one track a line: its path in storage/ (e.g. Music/x.mp3)
 *   name, version        the phone's friendly name and device version (first line; optional)
 * The folders and files of storage/ are objects 1, 2, ... in a walk of it sorted by name.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <time.h>
#include <unistd.h>

#define STORAGE_ID 0x00010001
#define ALL_STORAGE 0xFFFFFFFF
#define ERROR_NONE 0
#define ERROR_NO_DEVICE_ATTACHED 5
#define FILETYPE_UNKNOWN 44   /* LIBMTP_FILETYPE_UNKNOWN of part 019's LIBMTP_filetype_t */

/* ---- the structures of libmtp (see part 019's LIBMTP_*_struct types) ---- */

typedef struct { char *vendor; uint16_t vendor_id; char *product; uint16_t product_id; uint32_t device_flags; } LIBMTP_device_entry_t;
typedef struct { LIBMTP_device_entry_t device_entry; uint32_t bus_location; uint8_t devnum; } LIBMTP_raw_device_t;
typedef struct LIBMTP_devicestorage_struct {
    uint32_t id; uint16_t StorageType, FilesystemType, AccessCapability;
    uint64_t MaxCapacity, FreeSpaceInBytes, FreeSpaceInObjects;
    char *StorageDescription, *VolumeIdentifier;
    struct LIBMTP_devicestorage_struct *next, *prev;
} LIBMTP_devicestorage_t;
typedef struct {
    uint8_t object_bitsize; void *params, *usbinfo; LIBMTP_devicestorage_t *storage; void *errorstack;
    uint8_t maximum_battery_level; uint32_t default_folders[8];
    void *cd, *extensions; int cached; void *next;
} LIBMTP_mtpdevice_t;
typedef struct LIBMTP_file_struct {
    uint32_t item_id, parent_id, storage_id; char *filename; uint64_t filesize; time_t modificationdate;
    int filetype; struct LIBMTP_file_struct *next;
} LIBMTP_file_t;
typedef struct LIBMTP_folder_struct { uint32_t folder_id, parent_id, storage_id; char *name; struct LIBMTP_folder_struct *sibling, *child; } LIBMTP_folder_t;
typedef struct LIBMTP_playlist_struct {
    uint32_t playlist_id, parent_id, storage_id; char *name; uint32_t *tracks; uint32_t no_tracks;
    struct LIBMTP_playlist_struct *next;
} LIBMTP_playlist_t;
typedef int (*LIBMTP_progressfunc_t)(uint64_t sent, uint64_t total, void const *data);

/* ---- phones, opened devices ---- */

typedef struct { int vendor, product, devnum; uint32_t bus; char serial[128], maker[128], model[128], dir[2048]; unsigned plug; } Phone;   /* plug: 0 once unplugged */
typedef struct { LIBMTP_mtpdevice_t device; int phone; unsigned plug; } Opened;   /* device.params points to it */

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Phone phones[16];
static int phoneCount;
static unsigned plugs;

#define LOCK pthread_mutex_lock(&lock)
#define UNLOCK pthread_mutex_unlock(&lock)

int StandIn_PlugPhone(int vendor, int product, uint32_t bus, int devnum, const char *serial, const char *maker, const char *model, const char *folder)
{
    LOCK;
    int i = 0;
    while (i < phoneCount && strcmp(phones[i].serial, serial) != 0) i++;
    if (i == 16) { UNLOCK; return -1; }
    if (i == phoneCount) phoneCount++;
    Phone *p = &phones[i];
    p->vendor = vendor; p->product = product; p->bus = bus; p->devnum = devnum;
    snprintf(p->serial, sizeof p->serial, "%s", serial);
    snprintf(p->maker, sizeof p->maker, "%s", maker ? maker : "");
    snprintf(p->model, sizeof p->model, "%s", model ? model : "");
    snprintf(p->dir, sizeof p->dir, "%s", folder);
    p->plug = ++plugs;
    UNLOCK;
    return 0;
}

int StandIn_UnplugPhone(const char *serial)
{
    int r = -1;
    LOCK;
    for (int i = 0; i < phoneCount; i++)
        if (phones[i].plug && strcmp(phones[i].serial, serial) == 0) { phones[i].plug = 0; r = 0; }
    UNLOCK;
    return r;
}

/* The phone of a device record (the caller's copy of it, found by its params), still plugged in
 * as it was when the record was opened; NULL otherwise. Under the lock. */
static Phone *phoneOf(LIBMTP_mtpdevice_t *device)
{
    Opened *o = device ? device->params : NULL;
    return o && phones[o->phone].plug == o->plug ? &phones[o->phone] : NULL;
}

/* The path of a file in the device's phone folder (name "" for the folder); -1 when gone. */
static int pathOf(LIBMTP_mtpdevice_t *device, const char *name, char *path, size_t size)
{
    LOCK;
    Phone *p = phoneOf(device);
    if (p) snprintf(path, size, "%s/%s", p->dir, name);
    UNLOCK;
    return p ? 0 : -1;
}

static char *text(LIBMTP_mtpdevice_t *device, size_t field)
{
    LOCK;
    Phone *p = phoneOf(device);
    char *r = p ? strdup((char *)p + field) : NULL;
    UNLOCK;
    return r;
}

/* The first line of a file of the phone folder, NULL when there is none. */
static char *firstLine(LIBMTP_mtpdevice_t *device, const char *name)
{
    char path[2200], *line = NULL;
    size_t size = 0;
    FILE *in = pathOf(device, name, path, sizeof path) == 0 ? fopen(path, "r") : NULL;
    if (!in) return NULL;
    if (getline(&line, &size, in) < 0) { free(line); line = NULL; }
    else line[strcspn(line, "\r\n")] = 0;
    fclose(in);
    return line;
}

/* ---- the objects of the storage ---- */

typedef struct { uint32_t parent; int folder; char *path; const char *name; uint64_t size; time_t time; } Object;
typedef struct { Object *o; int n; size_t root; } Objects;   /* root: the length of storage/'s path */

static int notDots(const struct dirent *e) { return strcmp(e->d_name, ".") != 0 && strcmp(e->d_name, "..") != 0; }
static int byName(const struct dirent **a, const struct dirent **b) { return strcmp((*a)->d_name, (*b)->d_name); }

static void walk(Objects *all, const char *dir, uint32_t parent)
{
    struct dirent **list;
    int n = scandir(dir, &list, notDots, byName);
    for (int i = 0; i < n; i++) {
        char *path;
        struct stat st;
        if (asprintf(&path, "%s/%s", dir, list[i]->d_name) >= 0 && stat(path, &st) == 0) {
            all->o = realloc(all->o, (all->n + 1) * sizeof(Object));
            all->o[all->n] = (Object){ parent, S_ISDIR(st.st_mode), path, strrchr(path, '/') + 1, st.st_size, st.st_mtime };
            all->n++;
            if (S_ISDIR(st.st_mode)) walk(all, path, all->n);
        } else free(path);
        free(list[i]);
    }
    if (n >= 0) free(list);
}

/* The path of the device's storage folder; -1 when the phone is gone or has no storage. */
static int storageOf(LIBMTP_mtpdevice_t *device, char *path, size_t size)
{
    struct stat st;
    return pathOf(device, "storage", path, size) == 0 && stat(path, &st) == 0 && S_ISDIR(st.st_mode) ? 0 : -1;
}

static int objects(LIBMTP_mtpdevice_t *device, Objects *all)
{
    char dir[2200];
    *all = (Objects){ NULL, 0, 0 };
    if (storageOf(device, dir, sizeof dir) != 0) return -1;
    all->root = strlen(dir);
    walk(all, dir, 0);
    return 0;
}

static void freeObjects(Objects *all)
{
    for (int i = 0; i < all->n; i++) free(all->o[i].path);
    free(all->o);
}

/* Object i as a playlist when it is a .pla file, with the ids of the tracks it lists. */
static LIBMTP_playlist_t *playlist(Objects *all, int i)
{
    Object *o = &all->o[i];
    size_t length = strlen(o->name);
    FILE *in;
    if (o->folder || length < 4 || strcmp(o->name + length - 4, ".pla") != 0 || !(in = fopen(o->path, "r"))) return NULL;
    LIBMTP_playlist_t *p = malloc(sizeof *p);
    *p = (LIBMTP_playlist_t){ i + 1, o->parent, STORAGE_ID, strndup(o->name, length - 4) };
    char *line = NULL;
    size_t size = 0;
    while (getline(&line, &size, in) >= 0) {
        line[strcspn(line, "\r\n")] = 0;
        for (int t = 0; t < all->n; t++)
            if (!all->o[t].folder && strcmp(all->o[t].path + all->root + 1, line) == 0) {
                p->tracks = realloc(p->tracks, (p->no_tracks + 1) * sizeof(uint32_t));
                p->tracks[p->no_tracks++] = t + 1;
                break;
            }
    }
    free(line);
    fclose(in);
    return p;
}

/* ---- libmtp ---- */

void LIBMTP_Init(void) { }

void LIBMTP_Clear_Errorstack(LIBMTP_mtpdevice_t *device) { }

int LIBMTP_Detect_Raw_Devices(LIBMTP_raw_device_t **devices, int *numdevs)
{
    LOCK;
    *devices = malloc(16 * sizeof(LIBMTP_raw_device_t));
    *numdevs = 0;
    for (int i = 0; i < phoneCount; i++)
        if (phones[i].plug)
            (*devices)[(*numdevs)++] = (LIBMTP_raw_device_t){ { phones[i].maker, phones[i].vendor, phones[i].model, phones[i].product, 0 }, phones[i].bus, phones[i].devnum };
    UNLOCK;
    if (*numdevs > 0) return ERROR_NONE;
    free(*devices);
    *devices = NULL;
    return ERROR_NO_DEVICE_ATTACHED;
}

int LIBMTP_Get_Storage(LIBMTP_mtpdevice_t *device, int sortby);

static LIBMTP_mtpdevice_t *openDevice(LIBMTP_raw_device_t *raw, int cached)
{
    Opened *o = NULL;
    LOCK;
    for (int i = 0; i < phoneCount && !o; i++)
        if (phones[i].plug && phones[i].vendor == raw->device_entry.vendor_id && phones[i].product == raw->device_entry.product_id && phones[i].devnum == raw->devnum) {
            o = malloc(sizeof *o);
            *o = (Opened){ .phone = i, .plug = phones[i].plug };
        }
    UNLOCK;
    if (!o) return NULL;
    o->device.object_bitsize = 32;
    o->device.params = o;
    o->device.maximum_battery_level = 100;
    o->device.cached = cached;
    LIBMTP_Get_Storage(&o->device, 0);
    return &o->device;
}

LIBMTP_mtpdevice_t *LIBMTP_Open_Raw_Device(LIBMTP_raw_device_t *raw) { return openDevice(raw, 1); }
LIBMTP_mtpdevice_t *LIBMTP_Open_Raw_Device_Uncached(LIBMTP_raw_device_t *raw) { return openDevice(raw, 0); }

static void freeStorage(LIBMTP_mtpdevice_t *device)
{
    for (LIBMTP_devicestorage_t *s = device->storage, *next; s; s = next) {
        next = s->next;
        free(s->StorageDescription);
        free(s->VolumeIdentifier);
        free(s);
    }
    device->storage = NULL;
}

void LIBMTP_Release_Device(LIBMTP_mtpdevice_t *device)
{
    freeStorage(device);
    free(device->params);
    device->params = NULL;
}

char *LIBMTP_Get_Serialnumber(LIBMTP_mtpdevice_t *device) { return text(device, offsetof(Phone, serial)); }
char *LIBMTP_Get_Manufacturername(LIBMTP_mtpdevice_t *device) { return text(device, offsetof(Phone, maker)); }
char *LIBMTP_Get_Modelname(LIBMTP_mtpdevice_t *device) { return text(device, offsetof(Phone, model)); }
char *LIBMTP_Get_Friendlyname(LIBMTP_mtpdevice_t *device) { return firstLine(device, "name"); }
char *LIBMTP_Get_Deviceversion(LIBMTP_mtpdevice_t *device) { return firstLine(device, "version"); }

int LIBMTP_Get_Storage(LIBMTP_mtpdevice_t *device, int sortby)
{
    char dir[2200];
    struct statvfs fs;
    freeStorage(device);
    if (storageOf(device, dir, sizeof dir) != 0 || statvfs(dir, &fs) != 0) return -1;
    LIBMTP_devicestorage_t *s = malloc(sizeof *s);
    *s = (LIBMTP_devicestorage_t){ STORAGE_ID, 3, 2, 0, (uint64_t)fs.f_blocks * fs.f_frsize, (uint64_t)fs.f_bavail * fs.f_frsize, 0xFFFFFFFF, strdup("Phone") };
    device->storage = s;
    return 0;
}

LIBMTP_folder_t *LIBMTP_Get_Folder_List_For_Storage(LIBMTP_mtpdevice_t *device, uint32_t storage)
{
    Objects all;
    LIBMTP_folder_t *first = NULL;
    if ((storage != STORAGE_ID && storage != ALL_STORAGE) || objects(device, &all) != 0) return NULL;
    LIBMTP_folder_t **made = calloc(all.n + 1, sizeof *made);
    for (int i = 0; i < all.n; i++)
        if (all.o[i].folder) {
            made[i] = malloc(sizeof **made);
            *made[i] = (LIBMTP_folder_t){ i + 1, all.o[i].parent, STORAGE_ID, strdup(all.o[i].name) };
        }
    /* backwards, so that each folder goes before its later siblings */
    for (int i = all.n - 1; i >= 0; i--)
        if (made[i]) {
            LIBMTP_folder_t **list = all.o[i].parent ? &made[all.o[i].parent - 1]->child : &first;
            made[i]->sibling = *list;
            *list = made[i];
        }
    free(made);
    freeObjects(&all);
    return first;
}

LIBMTP_file_t *LIBMTP_Get_Filelisting_With_Callback(LIBMTP_mtpdevice_t *device, LIBMTP_progressfunc_t callback, void const *data)
{
    Objects all;
    LIBMTP_file_t *first = NULL, **last = &first;
    if (objects(device, &all) != 0) return NULL;
    for (int i = 0; i < all.n; i++) {
        if (all.o[i].folder) continue;
        *last = malloc(sizeof **last);
        **last = (LIBMTP_file_t){ i + 1, all.o[i].parent, STORAGE_ID, strdup(all.o[i].name), all.o[i].size, all.o[i].time, FILETYPE_UNKNOWN };
        last = &(*last)->next;
    }
    freeObjects(&all);
    return first;
}

LIBMTP_playlist_t *LIBMTP_Get_Playlist_List(LIBMTP_mtpdevice_t *device)
{
    Objects all;
    LIBMTP_playlist_t *first = NULL, **last = &first;
    if (objects(device, &all) != 0) return NULL;
    for (int i = 0; i < all.n; i++)
        if ((*last = playlist(&all, i))) last = &(*last)->next;
    freeObjects(&all);
    return first;
}

LIBMTP_playlist_t *LIBMTP_Get_Playlist(LIBMTP_mtpdevice_t *device, uint32_t id)
{
    Objects all;
    if (objects(device, &all) != 0) return NULL;
    LIBMTP_playlist_t *p = id >= 1 && id <= (uint32_t)all.n ? playlist(&all, id - 1) : NULL;
    freeObjects(&all);
    return p;
}

int LIBMTP_Get_File_To_File(LIBMTP_mtpdevice_t *device, uint32_t id, const char *path, LIBMTP_progressfunc_t callback, void const *data)
{
    Objects all;
    int r = -1;
    if (objects(device, &all) != 0) return -1;
    FILE *in = id >= 1 && id <= (uint32_t)all.n && !all.o[id - 1].folder ? fopen(all.o[id - 1].path, "rb") : NULL;
    FILE *out = in ? fopen(path, "wb") : NULL;
    if (out) {
        char buffer[65536];
        size_t n;
        r = 0;
        while (r == 0 && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
            if (fwrite(buffer, 1, n, out) != n) r = -1;
        if (fclose(out) != 0 || ferror(in)) r = -1;
        if (r != 0) unlink(path);
    }
    if (in) fclose(in);
    freeObjects(&all);
    return r;
}
