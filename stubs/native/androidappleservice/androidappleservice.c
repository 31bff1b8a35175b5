/*
 * Stand-in for the native Apple USB service (a usbmuxd-style daemon) that AndroidAppleService
 * binds. It keeps what it is given: the lockdown folder and socket path of a running service,
 * and the devices added to it. A device is added by the file descriptor of its open device
 * node; the service keeps its own copy of the descriptor and reads the device's serial number
 * from the raw descriptors there (the stand-in's device node holds the string descriptors after
 * the device and configuration ones, in index order). A device is removed by its serial.
 * As usbmuxd tells its clients, the listener the iOS layer's stand-in (stubs/iPhone
 * DeviceListener) sets is told the serial of each device added and of each that goes: removed,
 * its node gone (the connection closed, as when its cable is pulled; looked at every 100 ms while
 * the service runs) or the service stopped.
 */
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define MAX_DEVICES 64
#define MAX_PATH 4096

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t stop_signal = PTHREAD_COND_INITIALIZER;
static int running, stop_requested, log_enabled = 1;
static char lockdown_path[MAX_PATH], socket_path[MAX_PATH];
static struct { int fd; char serial[256]; } devices[MAX_DEVICES];
static int device_count;
typedef void (*device_listener)(const char *serial);
static device_listener on_attached, on_detached;

static void log_line(const char *what, const char *serial)
{
    if (log_enabled)
        fprintf(stderr, "androidappleservice: %s %s\n", what, serial);
}

void setDeviceListener(device_listener attached, device_listener detached)
{
    pthread_mutex_lock(&lock);
    on_attached = attached;
    on_detached = detached;
    pthread_mutex_unlock(&lock);
}

/* Drops device i and tells the listener; called with the lock held, let go while it is told. */
static void drop(int i)
{
    char serial[256];
    device_listener detached = on_detached;

    snprintf(serial, sizeof serial, "%s", devices[i].serial);
    close(devices[i].fd);
    devices[i] = devices[--device_count];
    pthread_mutex_unlock(&lock);
    log_line("removed", serial);
    if (detached)
        detached(serial);
    pthread_mutex_lock(&lock);
}

/* Runs the service until stop(); -1 when it already runs. */
int start(const char *lockdownPath, const char *socketPath)
{
    pthread_mutex_lock(&lock);
    if (running) {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    snprintf(lockdown_path, sizeof lockdown_path, "%s", lockdownPath ? lockdownPath : "");
    snprintf(socket_path, sizeof socket_path, "%s", socketPath ? socketPath : "");
    running = 1;
    stop_requested = 0;
    log_line("listening on", socket_path);
    while (!stop_requested) {
        struct timespec until;
        struct stat node;
        clock_gettime(CLOCK_REALTIME, &until);
        until.tv_nsec += 100000000;
        if (until.tv_nsec >= 1000000000) {
            until.tv_sec++;
            until.tv_nsec -= 1000000000;
        }
        pthread_cond_timedwait(&stop_signal, &lock, &until);
        for (int i = device_count - 1; i >= 0; i--)
            if (i < device_count && fstat(devices[i].fd, &node) == 0 && node.st_nlink == 0)
                drop(i);
    }
    while (device_count > 0)
        drop(device_count - 1);
    running = 0;
    socket_path[0] = '\0';
    pthread_mutex_unlock(&lock);
    return 0;
}

void stop(void)
{
    pthread_mutex_lock(&lock);
    stop_requested = 1;
    pthread_cond_broadcast(&stop_signal);
    pthread_mutex_unlock(&lock);
}

void disableLog(void)
{
    log_enabled = 0;
}

/* The string descriptor at index in the raw descriptors, as UTF-8; 0 when there is none. */
static int read_string(const unsigned char *raw, ssize_t size, int index, char *out, size_t out_size)
{
    int seen = 0;
    ssize_t at = 0;
    size_t n = 0;
    while (at + 2 <= size && raw[at] >= 2 && at + raw[at] <= size) {
        if (raw[at + 1] == 3 && seen++ == index) {
            for (int i = at + 2; i + 1 < at + raw[at] && n + 4 < out_size; i += 2) {
                unsigned c = raw[i] | (raw[i + 1] << 8);
                if (c < 0x80) {
                    out[n++] = (char)c;
                } else if (c < 0x800) {
                    out[n++] = (char)(0xC0 | (c >> 6));
                    out[n++] = (char)(0x80 | (c & 0x3F));
                } else {
                    out[n++] = (char)(0xE0 | (c >> 12));
                    out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
                    out[n++] = (char)(0x80 | (c & 0x3F));
                }
            }
            out[n] = '\0';
            return 1;
        }
        at += raw[at];
    }
    return 0;
}

/* 0 when the device was added; -1 for a bad descriptor, -2 for a node with no device
   descriptor, -3 when the service is full. A device added again replaces its first entry. */
int addDevice(int fd)
{
    unsigned char raw[65536];
    char serial[256] = "";
    ssize_t size;
    int copy, i;
    device_listener attached;

    if (fcntl(fd, F_GETFD) == -1)
        return -1;
    size = pread(fd, raw, sizeof raw, 0);
    if (size < 18 || raw[0] != 18 || raw[1] != 1)
        return -2;
    if (raw[16] != 0)
        read_string(raw, size, raw[16], serial, sizeof serial);
    copy = dup(fd);
    if (copy == -1)
        return -1;

    pthread_mutex_lock(&lock);
    for (i = 0; i < device_count && strcmp(devices[i].serial, serial) != 0; i++)
        ;
    if (i == MAX_DEVICES) {
        pthread_mutex_unlock(&lock);
        close(copy);
        return -3;
    }
    if (i < device_count)
        close(devices[i].fd);
    else
        device_count++;
    devices[i].fd = copy;
    snprintf(devices[i].serial, sizeof devices[i].serial, "%s", serial);
    attached = on_attached;
    pthread_mutex_unlock(&lock);
    log_line("added", serial);
    if (attached)
        attached(serial);
    return 0;
}

void removeDevice(const char *uuid)
{
    pthread_mutex_lock(&lock);
    for (int i = device_count - 1; i >= 0; i--)
        if (i < device_count && uuid && strcmp(devices[i].serial, uuid) == 0)
            drop(i);
    pthread_mutex_unlock(&lock);
}
