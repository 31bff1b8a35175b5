/*
 * Stand-in for the native iOS backup tools that BackupThirdTask binds. It knows the stand-in
 * iPhones that are attached (the iPhone stand-in's DeviceListener tells it, as usbmuxd would) and
 * backs one up from its folder: the manifest files at the top of the phone's Backup folder
 * (Manifest.db, Manifest.plist, Status.plist, Info.plist) are copied into the backup folder as
 * they are; then each file under Backup/<domain>/<relative path> is offered to the filter callback
 * with its path on the phone and its backup id, the SHA-1 of "domain-relative path". A file the
 * filter takes (1) is copied to <backup folder>/<id> (from iOS 10 to <first two of id>/<id>); 0
 * skips it; -1 ends the backup there. Progress goes to the progress callback in percent.
 * cancelBackUp stops a running backup before its next file.
 */
#include <dirent.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define MAX_DEVICES 64
#define MAX_PATH 4096

typedef int (*filter_cb)(const char *devpath, const char *backuphashname);
typedef void (*progress_cb)(double progress);
typedef void (*steperror_cb)(int steperror);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct { char udid[128]; char folder[MAX_PATH]; } devices[MAX_DEVICES];
static int device_count;
static volatile int cancelled;

void AttachDevice(const char *udid, const char *folder)
{
    pthread_mutex_lock(&lock);
    int i;
    for (i = 0; i < device_count && strcmp(devices[i].udid, udid) != 0; i++)
        ;
    if (i < MAX_DEVICES) {
        snprintf(devices[i].udid, sizeof devices[i].udid, "%s", udid);
        snprintf(devices[i].folder, sizeof devices[i].folder, "%s", folder);
        if (i == device_count)
            device_count++;
    }
    pthread_mutex_unlock(&lock);
}

void DetachDevice(const char *udid)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < device_count; i++) {
        if (strcmp(devices[i].udid, udid) == 0) {
            devices[i] = devices[--device_count];
            break;
        }
    }
    pthread_mutex_unlock(&lock);
}

/* SHA-1 (FIPS 180-1) of a short text, as 40 lower-case hex digits. */
static uint32_t rol(uint32_t x, int n) { return (x << n) | (x >> (32 - n)); }

static void sha1_block(uint32_t h[5], const unsigned char *p)
{
    uint32_t w[80], a = h[0], b = h[1], c = h[2], d = h[3], e = h[4];
    for (int i = 0; i < 16; i++)
        w[i] = (uint32_t)p[4 * i] << 24 | (uint32_t)p[4 * i + 1] << 16 | (uint32_t)p[4 * i + 2] << 8 | p[4 * i + 3];
    for (int i = 16; i < 80; i++)
        w[i] = rol(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16], 1);
    for (int i = 0; i < 80; i++) {
        uint32_t f, k;
        if (i < 20) { f = (b & c) | (~b & d); k = 0x5A827999; }
        else if (i < 40) { f = b ^ c ^ d; k = 0x6ED9EBA1; }
        else if (i < 60) { f = (b & c) | (b & d) | (c & d); k = 0x8F1BBCDC; }
        else { f = b ^ c ^ d; k = 0xCA62C1D6; }
        uint32_t t = rol(a, 5) + f + e + k + w[i];
        e = d; d = c; c = rol(b, 30); b = a; a = t;
    }
    h[0] += a; h[1] += b; h[2] += c; h[3] += d; h[4] += e;
}

static void sha1_hex(const char *text, char out[41])
{
    uint32_t h[5] = { 0x67452301, 0xEFCDAB89, 0x98BADCFE, 0x10325476, 0xC3D2E1F0 };
    size_t len = strlen(text), i;
    unsigned char block[64];
    for (i = 0; i + 64 <= len; i += 64)
        sha1_block(h, (const unsigned char *)text + i);
    size_t rest = len - i;
    memset(block, 0, 64);
    memcpy(block, text + i, rest);
    block[rest] = 0x80;
    if (rest >= 56) {
        sha1_block(h, block);
        memset(block, 0, 64);
    }
    uint64_t bits = (uint64_t)len * 8;
    for (int j = 0; j < 8; j++)
        block[63 - j] = (unsigned char)(bits >> (8 * j));
    sha1_block(h, block);
    for (int j = 0; j < 20; j++)
        sprintf(out + 2 * j, "%02x", (h[j / 4] >> (24 - 8 * (j % 4))) & 0xFF);
}

static int make_dirs(const char *path)
{
    char buf[MAX_PATH];
    snprintf(buf, sizeof buf, "%s", path);
    for (char *p = buf + 1; *p; p++) {
        if (*p == '/') {
            *p = 0;
            mkdir(buf, 0755);
            *p = '/';
        }
    }
    return mkdir(buf, 0755) == 0 || errno == EEXIST ? 0 : -1;
}

static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
    char buf[65536];
    size_t n;
    int ok = in && out;
    while (ok && (n = fread(buf, 1, sizeof buf, in)) > 0)
        ok = fwrite(buf, 1, n, out) == n;
    if (in) fclose(in);
    if (out && fclose(out) != 0) ok = 0;
    return ok ? 0 : -1;
}

/* The path on the phone of a domain's file. */
static void device_path(const char *domain, const char *rel, char *out, size_t size)
{
    if (!strcmp(domain, "HomeDomain") || !strcmp(domain, "MediaDomain") || !strcmp(domain, "CameraRollDomain"))
        snprintf(out, size, "/var/mobile/%s", rel);
    else if (!strncmp(domain, "AppDomainGroup-", 15))
        snprintf(out, size, "/var/mobile/Containers/Shared/AppGroup/%s/%s", domain + 15, rel);
    else if (!strncmp(domain, "AppDomain-", 10))
        snprintf(out, size, "/var/mobile/Containers/Data/Application/%s/%s", domain + 10, rel);
    else
        snprintf(out, size, "/var/%s/%s", domain, rel);
}

struct backup {
    const char *dest;
    int two_level;
    filter_cb filter;
    progress_cb progress;
    int total, done, stop, failed;
};

/* Walks dir (domain/rel) and counts its files, or offers them to the filter when b->filter. */
static void walk(struct backup *b, const char *root, const char *domain, const char *rel)
{
    char dir[MAX_PATH];
    snprintf(dir, sizeof dir, "%s/%s%s%s", root, domain, *rel ? "/" : "", rel);
    DIR *d = opendir(dir);
    struct dirent *e;
    while (d && !b->stop && !b->failed && (e = readdir(d)) != NULL) {
        if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
            continue;
        char child[MAX_PATH], path[MAX_PATH];
        struct stat st;
        snprintf(child, sizeof child, "%s%s%s", rel, *rel ? "/" : "", e->d_name);
        snprintf(path, sizeof path, "%s/%s", dir, e->d_name);
        if (stat(path, &st) != 0)
            continue;
        if (S_ISDIR(st.st_mode)) {
            walk(b, root, domain, child);
            continue;
        }
        if (!b->filter) {
            b->total++;
            continue;
        }
        if (cancelled) {
            b->stop = 2;
            break;
        }
        char key[MAX_PATH], id[41], devpath[MAX_PATH], out[MAX_PATH];
        snprintf(key, sizeof key, "%s-%s", domain, child);
        sha1_hex(key, id);
        device_path(domain, child, devpath, sizeof devpath);
        int take = b->filter(devpath, id);
        if (take < 0) {
            b->stop = 1;
            break;
        }
        if (take > 0) {
            if (b->two_level) {
                snprintf(out, sizeof out, "%s/%.2s", b->dest, id);
                make_dirs(out);
                snprintf(out, sizeof out, "%s/%.2s/%s", b->dest, id, id);
            } else {
                snprintf(out, sizeof out, "%s/%s", b->dest, id);
            }
            if (copy_file(path, out) != 0)
                b->failed = 1;
        }
        b->done++;
        if (b->progress)
            b->progress(100.0 * b->done / b->total);
    }
    if (d)
        closedir(d);
}

static void set_error(char **error_des, const char *text)
{
    if (error_des)
        *error_des = strdup(text);
}

int doFilterBackup(const char *backup_dir, const char *uuid, float vermajor, const char *password,
                   filter_cb filter, progress_cb progress, steperror_cb steperror, char **error_des)
{
    char root[MAX_PATH] = "";
    (void)password;
    (void)steperror;
    cancelled = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < device_count; i++)
        if (!strcasecmp(devices[i].udid, uuid))
            snprintf(root, sizeof root, "%s/Backup", devices[i].folder);
    pthread_mutex_unlock(&lock);
    if (!*root) {
        set_error(error_des, "No device found");
        return -1;
    }
    if (make_dirs(backup_dir) != 0) {
        set_error(error_des, "Cannot create the backup folder");
        return -2;
    }

    struct backup b = { backup_dir, vermajor >= 10, NULL, progress, 0, 0, 0, 0 };
    DIR *d = opendir(root);
    struct dirent *e;
    int copied = 0;
    while (d && (e = readdir(d)) != NULL) {
        char path[MAX_PATH], out[MAX_PATH];
        struct stat st;
        if (e->d_name[0] == '.')
            continue;
        snprintf(path, sizeof path, "%s/%s", root, e->d_name);
        if (stat(path, &st) != 0)
            continue;
        if (S_ISDIR(st.st_mode)) {
            walk(&b, root, e->d_name, "");
        } else {
            snprintf(out, sizeof out, "%s/%s", backup_dir, e->d_name);
            if (copy_file(path, out) != 0)
                b.failed = 1;
            copied++;
        }
    }
    if (d)
        rewinddir(d);
    b.filter = filter;
    while (d && !b.stop && !b.failed && (e = readdir(d)) != NULL) {
        char path[MAX_PATH];
        struct stat st;
        snprintf(path, sizeof path, "%s/%s", root, e->d_name);
        if (e->d_name[0] != '.' && stat(path, &st) == 0 && S_ISDIR(st.st_mode))
            walk(&b, root, e->d_name, "");
    }
    if (d)
        closedir(d);
    if (b.stop == 2) {
        set_error(error_des, "Backup canceled");
        return 5000;
    }
    if (b.failed || !d || copied == 0) {
        set_error(error_des, !d || copied == 0 ? "The device has no backup" : "Cannot write the backup");
        return -3;
    }
    if (progress)
        progress(100.0);
    return 0;
}

int cancelBackUp(void)
{
    cancelled = 1;
    return 1;
}
