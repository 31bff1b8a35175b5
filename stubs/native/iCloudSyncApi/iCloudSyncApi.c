/*
 * Stand-in for the native iCloud sync library (iCloudSyncApi) that the iCloud download tasks bind. It
 * signs in to, counts, sizes and downloads an iCloud account kept in a folder: the same folder
 * the stand-in web services (stubs/Servers) serve, named by the environment variable
 * ICLOUD_STANDIN; the account is $ICLOUD_STANDIN/icloud/APPLEID/ (account.json, and one folder of
 * files per kind: contacts, calendar, photos, notes, reminders).
 *
 * A download of a kind copies the kind's files into DOWNLOAD/APPLEID/sync/WebSyncMedia (photos
 * into Photos/, the others into Documents/KIND/) and lists each in DOWNLOAD/APPLEID/sync/
 * WebSyncData.db: photos in table photos, the others in table documents. Type codes: 1 contacts,
 * 2 calendar, 4 photos, 8 notes, 16 reminders; the information codes 20, 21, 22, 25, 32 name the
 * same kinds. Work runs on one thread of the library's, one request at a time, and is reported
 * through the callbacks given to SetCallBackFunc: progress while files are copied, then the
 * result (0, or an error: 401 not signed in, 404 a chosen photo the account lacks, 710 the
 * download folder cannot be written, which stops everything).
 */
#include <dirent.h>
#include <errno.h>
#include <pthread.h>
#include <sqlite3.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

typedef void (*error_cb)(int reqType, int erro);
typedef void (*progress_cb)(int reqType, int iCurCount, int64_t iCurSize, int restTime);
typedef void (*info_cb)(int reqType, int minTime, int64_t totalSize);
typedef void (*dim_info_cb)(int reqType, int count, int64_t totalSize, int error, int64_t restTime);

#define BYTES_PER_SECOND (1024 * 1024)

struct job {
    int type;
    int report_only; /* only report the result */
    int result;
    unsigned generation;
    struct job *next;
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static struct job *queue;
static int worker_started;
static unsigned generations[5];
static error_cb on_error;
static progress_cb on_progress;
static info_cb on_info;
static char account_id[512];
static char account_folder[4096];
static char download_folder[4096];
static char **selected;
static int selected_count;

int ClearSelectedSet(void);

static int bit_index(int type)
{
    switch (type) {
    case 1: case 20: return 0;
    case 2: case 21: return 1;
    case 4: case 22: return 2;
    case 8: case 25: return 3;
    case 16: case 32: return 4;
    }
    return -1;
}

static const char *kind_name(int type)
{
    static const char *names[] = { "contacts", "calendar", "photos", "notes", "reminders" };
    int index = bit_index(type);
    return index < 0 ? NULL : names[index];
}

/* The string value of "key" in a flat JSON text, unescaped only for \" and \\; "" without it. */
static void json_string(const char *json, const char *key, char *out, size_t size)
{
    char pattern[128];
    const char *p;
    size_t n = 0;
    snprintf(pattern, sizeof pattern, "\"%s\"", key);
    out[0] = 0;
    if ((p = strstr(json, pattern)) == NULL)
        return;
    p += strlen(pattern);
    while (*p == ' ' || *p == '\t' || *p == '\n' || *p == '\r' || *p == ':')
        p++;
    if (*p++ != '"')
        return;
    while (*p && *p != '"' && n + 1 < size) {
        if (*p == '\\' && p[1])
            p++;
        out[n++] = *p++;
    }
    out[n] = 0;
}

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    long length;
    char *text;
    if (f == NULL)
        return NULL;
    fseek(f, 0, SEEK_END);
    length = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(length + 1);
    if (text != NULL)
        text[fread(text, 1, length, f)] = 0;
    fclose(f);
    return text;
}

static int make_dirs(const char *path)
{
    char buffer[16384];
    char *p;
    snprintf(buffer, sizeof buffer, "%s", path);
    for (p = buffer + 1; *p; p++) {
        if (*p == '/') {
            *p = 0;
            if (mkdir(buffer, 0755) != 0 && errno != EEXIST)
                return -1;
            *p = '/';
        }
    }
    return mkdir(buffer, 0755) != 0 && errno != EEXIST ? -1 : 0;
}

static int copy_file(const char *from, const char *to)
{
    char buffer[65536];
    size_t n;
    int ok = 1;
    FILE *in = fopen(from, "rb"), *out;
    if (in == NULL)
        return -1;
    if ((out = fopen(to, "wb")) == NULL) {
        fclose(in);
        return -1;
    }
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
        if (fwrite(buffer, 1, n, out) != n)
            ok = 0;
    fclose(in);
    return fclose(out) == 0 && ok ? 0 : -1;
}

static int is_selected(const char *name)
{
    int i;
    for (i = 0; i < selected_count; i++)
        if (strcmp(selected[i], name) == 0)
            return 1;
    return 0;
}

static int compare_names(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* The regular files of the account's folder of a kind, sorted by name; their count. */
static int list_files(const char *kind, char ***names, int64_t *total)
{
    char folder[8192], path[16384];
    struct dirent *entry;
    struct stat info;
    int count = 0;
    DIR *dir;
    *names = NULL;
    *total = 0;
    snprintf(folder, sizeof folder, "%s/%s", account_folder, kind);
    if ((dir = opendir(folder)) == NULL)
        return 0;
    while ((entry = readdir(dir)) != NULL) {
        snprintf(path, sizeof path, "%s/%s", folder, entry->d_name);
        if (stat(path, &info) != 0 || !S_ISREG(info.st_mode))
            continue;
        *names = realloc(*names, sizeof(char *) * (count + 1));
        (*names)[count++] = strdup(entry->d_name);
        *total += info.st_size;
    }
    closedir(dir);
    qsort(*names, count, sizeof(char *), compare_names);
    return count;
}

static void free_names(char **names, int count)
{
    while (count > 0)
        free(names[--count]);
    free(names);
}

static int stopped(const struct job *job)
{
    int index = bit_index(job->type);
    unsigned now;
    pthread_mutex_lock(&lock);
    now = generations[index];
    pthread_mutex_unlock(&lock);
    return now != job->generation;
}

static const char *create_tables =
    "CREATE TABLE IF NOT EXISTS documents (RowID INTEGER PRIMARY KEY AUTOINCREMENT, docwsid TEXT, dateCreated DATETIME,"
    " typeZone TEXT, name TEXT, extension TEXT, dateModified DATETIME, dateChanged DATETIME, filesize INTEGER, savepath TEXT);"
    "CREATE TABLE IF NOT EXISTS photos (RowID INTEGER PRIMARY KEY AUTOINCREMENT, file_name TEXT, file_created REAL,"
    " file_size INTEGER, is_video INTEGER, reserve INTEGER, recordName TEXT);";

static int add_row(sqlite3 *db, const char *kind, const char *name, const char *target, const struct stat *info)
{
    const char *ext = strrchr(name, '.');
    sqlite3_stmt *statement;
    int rc;
    if (strcmp(kind, "photos") == 0) {
        int video = ext && (strcasecmp(ext, ".mov") == 0 || strcasecmp(ext, ".mp4") == 0 || strcasecmp(ext, ".m4v") == 0);
        sqlite3_stmt *del;
        if (sqlite3_prepare_v2(db, "DELETE FROM photos WHERE recordName = ?1", -1, &del, NULL) == SQLITE_OK) {
            sqlite3_bind_text(del, 1, name, -1, SQLITE_TRANSIENT);
            sqlite3_step(del);
            sqlite3_finalize(del);
        }
        if (sqlite3_prepare_v2(db, "INSERT INTO photos (file_name, file_created, file_size, is_video, reserve, recordName)"
                " VALUES (?1, ?2, ?3, ?4, 0, ?1)", -1, &statement, NULL) != SQLITE_OK)
            return -1;
        sqlite3_bind_text(statement, 1, name, -1, SQLITE_TRANSIENT);
        sqlite3_bind_double(statement, 2, (double)info->st_mtime);
        sqlite3_bind_int64(statement, 3, info->st_size);
        sqlite3_bind_int(statement, 4, video);
    } else {
        char title[1024];
        sqlite3_stmt *del;
        snprintf(title, sizeof title, "%.*s", ext ? (int)(ext - name) : (int)strlen(name), name);
        if (sqlite3_prepare_v2(db, "DELETE FROM documents WHERE typeZone = ?1 AND docwsid = ?2", -1, &del, NULL) == SQLITE_OK) {
            sqlite3_bind_text(del, 1, kind, -1, SQLITE_TRANSIENT);
            sqlite3_bind_text(del, 2, name, -1, SQLITE_TRANSIENT);
            sqlite3_step(del);
            sqlite3_finalize(del);
        }
        if (sqlite3_prepare_v2(db, "INSERT INTO documents (docwsid, dateCreated, typeZone, name, extension, dateModified, dateChanged,"
                " filesize, savepath) VALUES (?1, datetime(?2, 'unixepoch', 'localtime'), ?3, ?4, ?5,"
                " datetime(?2, 'unixepoch', 'localtime'), datetime('now', 'localtime'), ?6, ?7)", -1, &statement, NULL) != SQLITE_OK)
            return -1;
        sqlite3_bind_text(statement, 1, name, -1, SQLITE_TRANSIENT);
        sqlite3_bind_int64(statement, 2, (sqlite3_int64)info->st_mtime);
        sqlite3_bind_text(statement, 3, kind, -1, SQLITE_TRANSIENT);
        sqlite3_bind_text(statement, 4, title, -1, SQLITE_TRANSIENT);
        sqlite3_bind_text(statement, 5, ext ? ext + 1 : "", -1, SQLITE_TRANSIENT);
        sqlite3_bind_int64(statement, 6, info->st_size);
        sqlite3_bind_text(statement, 7, target, -1, SQLITE_TRANSIENT);
    }
    rc = sqlite3_step(statement) == SQLITE_DONE ? 0 : -1;
    sqlite3_finalize(statement);
    return rc;
}

/* Downloads a kind's files; the result to report. */
static int download(const struct job *job)
{
    const char *kind = kind_name(job->type);
    char sync[8192], media[12288], source[16384], target[16384];
    char **names;
    int64_t total, done = 0;
    int count, i, copied = 0, result = 0;
    struct stat info;
    sqlite3 *db = NULL;
    count = list_files(kind, &names, &total);
    snprintf(sync, sizeof sync, "%s%s/sync", download_folder, account_id);
    if (strcmp(kind, "photos") == 0)
        snprintf(media, sizeof media, "%s/WebSyncMedia/Photos", sync);
    else
        snprintf(media, sizeof media, "%s/WebSyncMedia/Documents/%s", sync, kind);
    snprintf(target, sizeof target, "%s/WebSyncData.db", sync);
    if (make_dirs(media) != 0 || sqlite3_open(target, &db) != SQLITE_OK
            || sqlite3_exec(db, create_tables, NULL, NULL, NULL) != SQLITE_OK) {
        free_names(names, count);
        sqlite3_close(db);
        return 710;
    }
    if (strcmp(kind, "photos") == 0 && selected_count > 0)
        for (i = 0; i < selected_count; i++) {
            int found = 0, j;
            for (j = 0; j < count; j++)
                found |= strcmp(names[j], selected[i]) == 0;
            if (!found)
                result = 404;
        }
    for (i = 0; i < count && !stopped(job); i++) {
        if (strcmp(kind, "photos") == 0 && selected_count > 0 && !is_selected(names[i]))
            continue;
        snprintf(source, sizeof source, "%s/%s/%s", account_folder, kind, names[i]);
        snprintf(target, sizeof target, "%s/%s", media, names[i]);
        if (stat(source, &info) != 0 || copy_file(source, target) != 0 || add_row(db, kind, names[i], target, &info) != 0) {
            result = 710;
            break;
        }
        done += info.st_size;
        if (on_progress)
            on_progress(job->type, ++copied, done, (int)((total - done) / BYTES_PER_SECOND));
    }
    free_names(names, count);
    sqlite3_close(db);
    return result;
}

static void *worker(void *arg)
{
    (void)arg;
    for (;;) {
        struct job *job;
        int result;
        pthread_mutex_lock(&lock);
        while (queue == NULL)
            pthread_cond_wait(&wake, &lock);
        job = queue;
        queue = job->next;
        pthread_mutex_unlock(&lock);
        /* The time a request takes to reach the service. */
        usleep(100 * 1000);
        if (!stopped(job)) {
            result = job->report_only ? job->result : download(job);
            if (!stopped(job) && on_error)
                on_error(job->type, result);
        }
        free(job);
    }
    return NULL;
}

static void enqueue(int type, int report_only, int result)
{
    struct job *job = calloc(1, sizeof *job), **last;
    pthread_t thread;
    job->type = type;
    job->report_only = report_only;
    job->result = result;
    pthread_mutex_lock(&lock);
    job->generation = generations[bit_index(type)];
    for (last = &queue; *last; last = &(*last)->next)
        ;
    *last = job;
    if (!worker_started && pthread_create(&thread, NULL, worker, NULL) == 0) {
        pthread_detach(thread);
        worker_started = 1;
    }
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
}

/* Signs in: 0, or 401 for a wrong password or code, 404 for an account the folder lacks. */
int iCloudWebLogin(const char *accountId, const char *password, const char *verificationCode, int flags)
{
    const char *root = getenv("ICLOUD_STANDIN");
    char path[8192], value[1024];
    char *json;
    (void)flags;
    account_id[0] = 0;
    if (root == NULL || accountId == NULL || strchr(accountId, '/') != NULL)
        return 404;
    snprintf(path, sizeof path, "%s/icloud/%s/account.json", root, accountId);
    if ((json = read_file(path)) == NULL)
        return 404;
    json_string(json, "password", value, sizeof value);
    if (password == NULL || strcmp(value, password) != 0) {
        free(json);
        return 401;
    }
    json_string(json, "code", value, sizeof value);
    free(json);
    if (verificationCode != NULL && verificationCode[0] && strcmp(value, verificationCode) != 0)
        return 401;
    snprintf(account_id, sizeof account_id, "%s", accountId);
    snprintf(account_folder, sizeof account_folder, "%s/icloud/%s", root, accountId);
    return 0;
}

int SetDownloadFolderPath(const char *path)
{
    snprintf(download_folder, sizeof download_folder, "%s", path ? path : "");
    return 0;
}

void SetCallBackFunc(error_cb n, progress_cb c, info_cb r)
{
    on_error = n;
    on_progress = c;
    on_info = r;
}

/* Stops the requests of the types whose codes are set in types. */
void StopDown(int types)
{
    int i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < 5; i++)
        if (types & (1 << i))
            generations[i]++;
    pthread_mutex_unlock(&lock);
}

/* Counts and sizes a kind at once through dataInfoCallBack; its result follows as a request's. */
int GetiCloudDataInfo(int type, dim_info_cb dataInfoCallBack)
{
    char **names;
    int64_t total;
    int count;
    if (bit_index(type) < 0)
        return -1;
    if (account_id[0] == 0) {
        if (dataInfoCallBack)
            dataInfoCallBack(type, 0, 0, 401, 0);
        enqueue(type, 1, 401);
        return 401;
    }
    count = list_files(kind_name(type), &names, &total);
    free_names(names, count);
    if (dataInfoCallBack)
        dataInfoCallBack(type, count, total, 0, total / BYTES_PER_SECOND);
    if (on_info)
        on_info(type, (int)(total / BYTES_PER_SECOND / 60), total);
    enqueue(type, 1, 0);
    return 0;
}

int iCloudDownData(int type)
{
    if (bit_index(type) < 0 || type > 16)
        return -1;
    enqueue(type, account_id[0] == 0, 401);
    return account_id[0] == 0 ? 401 : 0;
}

/* Limits the next photo downloads to the photos of these record names (file names). */
int SetSelectedSet(char **data, int size)
{
    int i;
    ClearSelectedSet();
    selected = calloc(size, sizeof(char *));
    for (i = 0; i < size; i++)
        selected[i] = strdup(data[i]);
    selected_count = size;
    return 0;
}

int ClearSelectedSet(void)
{
    while (selected_count > 0)
        free(selected[--selected_count]);
    free(selected);
    selected = NULL;
    return 0;
}
