/* Stand-in for Windows' WinInet (wininet.dll): the nine FTP entry points that
 * GARLAVEX.RetailFramework/src/FTPClient.cs declares through DllImport, done with libcurl.
 * Strings come in as UTF-16 (CharSet.Unicode) and go to libcurl as UTF-8. The last error is left
 * in errno, which Mono reads for SetLastError=true imports (Marshal.GetLastWin32Error).
 * Remote names may be Windows-style ('\' becomes '/'); local file names are used as given. */
#include <curl/curl.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#if defined(__i386__)
#define API __attribute__((visibility("default"), stdcall))
#else
#define API __attribute__((visibility("default")))
#endif

typedef uint16_t WCHAR;
typedef uint32_t DWORD;
typedef int BOOL;

/* WinInet / Win32 error codes handed back through errno */
enum { ERR_FILE_NOT_FOUND = 2, ERR_ACCESS_DENIED = 5, ERR_INVALID_HANDLE = 6, ERR_NOT_ENOUGH_MEMORY = 8,
       ERR_WRITE_FAULT = 29, ERR_FILE_EXISTS = 80, ERR_INVALID_PARAMETER = 87,
       ERR_INTERNET_TIMEOUT = 12002, ERR_INTERNET_EXTENDED_ERROR = 12003, ERR_INTERNET_NAME_NOT_RESOLVED = 12007,
       ERR_INTERNET_INCORRECT_PASSWORD = 12014, ERR_INTERNET_CANNOT_CONNECT = 12029,
       ERR_INTERNET_CONNECTION_ABORTED = 12030 };
#define FTP_TRANSFER_TYPE_ASCII 1
#define INTERNET_OPEN_TYPE_DIRECT 1
#define INTERNET_SERVICE_FTP 1
#define INTERNET_FLAG_PASSIVE 0x08000000
#define GENERIC_READ 0x80000000u

enum { K_SESSION = 0x5E5510, K_CONNECT, K_FILE };
typedef struct { int kind; int direct; char *agent; } Session;
typedef struct { int kind; Session *s; CURL *curl; char *host, *user, *pass, *dir; unsigned port; int passive; } Conn;
typedef struct { int kind; Conn *c; curl_off_t size; } File;

/* last server reply of this thread, for InternetGetLastResponseInfoW */
static __thread char last[1024], lasterr[1024], reply[1024];
static __thread DWORD last_code, lasterr_code;
static __thread int reply_done = 1;

static void *fail(int err) { errno = err; return NULL; }

static char *utf8(const WCHAR *w)
{
    if (!w) return NULL;
    size_t n = 0;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1), *p = s;
    if (!s) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 63); *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
    }
    *p = 0;
    return s;
}

/* remote name: '\' -> '/' (the central server's paths are Windows-style) */
static char *path_of(const WCHAR *w)
{
    char *s = utf8(w);
    if (s) for (char *p = s; *p; p++) if (*p == '\\') *p = '/';
    return s;
}

/* remote path (relative to the connection's current directory) -> ftp URL */
static char *url_of(Conn *c, const char *rel, int is_dir)
{
    char full[4096];
    if (rel[0] == '/' || !c->dir[0]) snprintf(full, sizeof full, "%s", rel);
    else snprintf(full, sizeof full, "%s/%s", c->dir, rel);
    size_t n = strlen(full);
    char *u = malloc(strlen(c->host) + 3 * n + 40), *p = u;
    if (!u) return NULL;
    p += sprintf(p, "ftp://%s:%u/", c->host, c->port);
    const char *f = full;
    if (*f == '/') { p += sprintf(p, "%%2F"); while (*f == '/') f++; }   /* absolute: from the root */
    for (; *f; f++) {
        unsigned char ch = *f;
        if (ch == '/' || (ch >= '0' && ch <= '9') || ((ch | 32) >= 'a' && (ch | 32) <= 'z') || strchr("-._~", ch)) *p++ = ch;
        else p += sprintf(p, "%%%02X", ch);
    }
    if (is_dir && p[-1] != '/') *p++ = '/';
    *p = 0;
    return u;
}

/* FTP server replies arrive through the header callback, one line at a time */
static size_t on_reply(char *b, size_t size, size_t n, void *u)
{
    size_t len = size * n, k = strlen(reply);
    (void)u;
    if (reply_done && !(len >= 4 && b[0] >= '1' && b[0] <= '5')) return len;   /* not a reply: libcurl's own header lines */
    if (reply_done) { reply[0] = 0; k = 0; }
    snprintf(reply + k, sizeof reply - k, "%.*s", (int)len, b);
    reply_done = len >= 4 && b[0] >= '1' && b[0] <= '5' && b[3] == ' ';
    if (reply_done) {
        DWORD code = atoi(b);
        snprintf(last, sizeof last, "%s", reply), last_code = code;
        if (code >= 400) snprintf(lasterr, sizeof lasterr, "%s", reply), lasterr_code = code;
    }
    return len;
}

static size_t discard(char *b, size_t size, size_t n, void *u) { (void)b, (void)u; return size * n; }

/* prepare the connection's curl handle for one request (the FTP session itself stays open) */
static void setup(Conn *c, const char *url)
{
    CURL *h = c->curl;
    curl_easy_reset(h);
    curl_easy_setopt(h, CURLOPT_URL, url);
    curl_easy_setopt(h, CURLOPT_NOSIGNAL, 1L);
    if (c->user) curl_easy_setopt(h, CURLOPT_USERNAME, c->user);
    if (c->pass) curl_easy_setopt(h, CURLOPT_PASSWORD, c->pass);
    if (c->s->direct) curl_easy_setopt(h, CURLOPT_PROXY, "");
    if (c->s->agent) curl_easy_setopt(h, CURLOPT_USERAGENT, c->s->agent);
    if (!c->passive) curl_easy_setopt(h, CURLOPT_FTPPORT, "-");
    curl_easy_setopt(h, CURLOPT_CONNECTTIMEOUT, 60L);
    curl_easy_setopt(h, CURLOPT_SERVER_RESPONSE_TIMEOUT, 60L);
    curl_easy_setopt(h, CURLOPT_LOW_SPEED_LIMIT, 1L);
    curl_easy_setopt(h, CURLOPT_LOW_SPEED_TIME, 120L);
    curl_easy_setopt(h, CURLOPT_HEADERFUNCTION, on_reply);
    curl_easy_setopt(h, CURLOPT_WRITEFUNCTION, discard);
    last[0] = lasterr[0] = reply[0] = 0, last_code = lasterr_code = 0, reply_done = 1;
}

/* run the request; on failure leave a WinInet error in errno and the failing reply for InternetGetLastResponseInfo */
static int run(Conn *c)
{
    char eb[CURL_ERROR_SIZE] = "";
    curl_easy_setopt(c->curl, CURLOPT_ERRORBUFFER, eb);
    CURLcode r = curl_easy_perform(c->curl);
    curl_easy_setopt(c->curl, CURLOPT_ERRORBUFFER, NULL);
    if (r == CURLE_OK) return 1;
    if (lasterr[0]) snprintf(last, sizeof last, "%s", lasterr), last_code = lasterr_code;
    else snprintf(last, sizeof last, "%s", eb[0] ? eb : curl_easy_strerror(r)), last_code = r;
    switch (r) {
    case CURLE_COULDNT_RESOLVE_HOST: errno = ERR_INTERNET_NAME_NOT_RESOLVED; break;
    case CURLE_COULDNT_CONNECT: errno = ERR_INTERNET_CANNOT_CONNECT; break;
    case CURLE_OPERATION_TIMEDOUT: errno = ERR_INTERNET_TIMEOUT; break;
    case CURLE_LOGIN_DENIED: errno = ERR_INTERNET_INCORRECT_PASSWORD; break;
    case CURLE_WRITE_ERROR: errno = ERR_WRITE_FAULT; break;
    default: errno = lasterr[0] ? ERR_INTERNET_EXTENDED_ERROR : ERR_INTERNET_CONNECTION_ABORTED;
    }
    return 0;
}

static void *handle(void *h, int kind) { return h && *(int *)h == kind ? h : fail(ERR_INVALID_HANDLE); }

__attribute__((constructor)) static void init(void) { curl_global_init(CURL_GLOBAL_DEFAULT); }

API void *InternetOpenW(const WCHAR *agent, DWORD access, const WCHAR *proxy, const WCHAR *bypass, DWORD flags)
{
    (void)proxy, (void)bypass, (void)flags;
    Session *s = calloc(1, sizeof *s);
    if (!s) return fail(ERR_NOT_ENOUGH_MEMORY);
    s->kind = K_SESSION, s->direct = access == INTERNET_OPEN_TYPE_DIRECT, s->agent = utf8(agent);
    errno = 0;
    return s;
}

static void free_conn(Conn *c)
{
    if (c->curl) curl_easy_cleanup(c->curl);
    free(c->host), free(c->user), free(c->pass), free(c->dir);
    c->kind = 0;
    free(c);
}

/* connects and logs in, as WinInet does for FTP, so a bad server or login fails here */
API void *InternetConnectW(void *session, const WCHAR *server, unsigned short port, const WCHAR *user,
                           const WCHAR *password, DWORD service, DWORD flags, uintptr_t context)
{
    (void)context;
    Session *s = handle(session, K_SESSION);
    if (!s) return NULL;
    if (service != INTERNET_SERVICE_FTP || !server || !server[0]) return fail(ERR_INVALID_PARAMETER);
    Conn *c = calloc(1, sizeof *c);
    if (!c) return fail(ERR_NOT_ENOUGH_MEMORY);
    c->kind = K_CONNECT, c->s = s, c->port = port ? port : 21, c->passive = !!(flags & INTERNET_FLAG_PASSIVE);
    c->host = utf8(server), c->user = utf8(user), c->pass = utf8(password), c->dir = strdup("");
    c->curl = curl_easy_init();
    char *url = c->curl && c->host && c->dir ? url_of(c, "", 1) : NULL;
    if (!url) { free_conn(c); return fail(ERR_NOT_ENOUGH_MEMORY); }
    setup(c, url);
    curl_easy_setopt(c->curl, CURLOPT_NOBODY, 1L);
    int ok = run(c);
    free(url);
    if (!ok) { int e = errno; free_conn(c); return fail(e); }
    errno = 0;
    return c;
}

API BOOL FtpSetCurrentDirectoryW(void *conn, const WCHAR *directory)
{
    Conn *c = handle(conn, K_CONNECT);
    if (!c) return 0;
    char *d = path_of(directory), *url = d ? url_of(c, d, 1) : NULL, *nd = NULL;
    int ok = 0;
    if (!url) errno = directory ? ERR_NOT_ENOUGH_MEMORY : ERR_INVALID_PARAMETER;
    else {
        setup(c, url);
        curl_easy_setopt(c->curl, CURLOPT_NOBODY, 1L);   /* CWDs into it, so a missing folder fails */
        if ((ok = run(c))) {
            size_t n = strlen(c->dir) + strlen(d) + 2;
            if ((nd = malloc(n))) {
                if (d[0] == '/' || !c->dir[0]) snprintf(nd, n, "%s", d);
                else snprintf(nd, n, "%s/%s", c->dir, d);
                free(c->dir), c->dir = nd, errno = 0;
            } else ok = 0, errno = ERR_NOT_ENOUGH_MEMORY;
        }
    }
    free(d), free(url);
    return ok;
}

/* local file for a download, created when the first bytes arrive so a failed transfer leaves it alone */
typedef struct { const char *path; FILE *fp; } Sink;
static size_t on_data(char *b, size_t size, size_t n, void *u)
{
    Sink *k = u;
    if (!k->fp && !(k->fp = fopen(k->path, "wb"))) return 0;
    return fwrite(b, size, n, k->fp) * size;
}

API BOOL FtpGetFileW(void *conn, const WCHAR *remote, const WCHAR *local, BOOL failIfExists,
                     DWORD attributes, DWORD flags, uintptr_t context)
{
    (void)attributes, (void)context;
    Conn *c = handle(conn, K_CONNECT);
    if (!c) return 0;
    char *r = path_of(remote), *l = utf8(local), *url = r ? url_of(c, r, 0) : NULL;
    int ok = 0;
    if (!url || !l) errno = remote && local ? ERR_NOT_ENOUGH_MEMORY : ERR_INVALID_PARAMETER;
    else if (failIfExists && access(l, F_OK) == 0) errno = ERR_FILE_EXISTS;
    else {
        Sink k = { l, NULL };
        setup(c, url);
        curl_easy_setopt(c->curl, CURLOPT_TRANSFERTEXT, (long)((flags & 3) == FTP_TRANSFER_TYPE_ASCII));
        curl_easy_setopt(c->curl, CURLOPT_WRITEFUNCTION, on_data);
        curl_easy_setopt(c->curl, CURLOPT_WRITEDATA, &k);
        ok = run(c);
        if (ok && !k.fp && !(k.fp = fopen(l, "wb"))) ok = 0, errno = ERR_ACCESS_DENIED;   /* empty file */
        if (k.fp && fclose(k.fp) != 0 && ok) ok = 0, errno = ERR_WRITE_FAULT;
        if (!ok && k.fp) { int e = errno; unlink(l); errno = e; }
        if (ok) errno = 0;
    }
    free(r), free(l), free(url);
    return ok;
}

API BOOL FtpPutFileW(void *conn, const WCHAR *local, const WCHAR *remote, DWORD flags, uintptr_t context)
{
    (void)context;
    Conn *c = handle(conn, K_CONNECT);
    if (!c) return 0;
    char *r = path_of(remote), *l = utf8(local), *url = r ? url_of(c, r, 0) : NULL;
    FILE *fp = NULL;
    struct stat st;
    int ok = 0;
    if (!url || !l) errno = remote && local ? ERR_NOT_ENOUGH_MEMORY : ERR_INVALID_PARAMETER;
    else if (!(fp = fopen(l, "rb")) || fstat(fileno(fp), &st) != 0) errno = ERR_FILE_NOT_FOUND;
    else {
        setup(c, url);
        curl_easy_setopt(c->curl, CURLOPT_UPLOAD, 1L);
        curl_easy_setopt(c->curl, CURLOPT_READDATA, fp);
        curl_easy_setopt(c->curl, CURLOPT_INFILESIZE_LARGE, (curl_off_t)st.st_size);
        curl_easy_setopt(c->curl, CURLOPT_TRANSFERTEXT, (long)((flags & 3) == FTP_TRANSFER_TYPE_ASCII));
        if ((ok = run(c))) errno = 0;
    }
    if (fp) fclose(fp);
    free(r), free(l), free(url);
    return ok;
}

/* opens a remote file for reading; the handle carries its size (SIZE) for FtpGetFileSize */
API void *FtpOpenFileW(void *conn, const WCHAR *name, DWORD access, DWORD flags, uintptr_t context)
{
    (void)context;
    Conn *c = handle(conn, K_CONNECT);
    if (!c) return NULL;
    if (!(access & GENERIC_READ)) return fail(ERR_INVALID_PARAMETER);   /* no InternetWriteFile to write with */
    char *r = path_of(name), *url = r ? url_of(c, r, 0) : NULL;
    File *f = NULL;
    curl_off_t size = -1;
    if (!url) errno = name ? ERR_NOT_ENOUGH_MEMORY : ERR_INVALID_PARAMETER;
    else {
        setup(c, url);
        curl_easy_setopt(c->curl, CURLOPT_NOBODY, 1L);
        curl_easy_setopt(c->curl, CURLOPT_TRANSFERTEXT, (long)((flags & 3) == FTP_TRANSFER_TYPE_ASCII));
        if (run(c)) {
            curl_easy_getinfo(c->curl, CURLINFO_CONTENT_LENGTH_DOWNLOAD_T, &size);
            if (size < 0) {   /* SIZE was refused: no such file */
                if (lasterr[0]) snprintf(last, sizeof last, "%s", lasterr), last_code = lasterr_code;
                errno = ERR_INTERNET_EXTENDED_ERROR;
            } else if (!(f = calloc(1, sizeof *f))) errno = ERR_NOT_ENOUGH_MEMORY;
            else f->kind = K_FILE, f->c = c, f->size = size, errno = 0;
        }
    }
    free(r), free(url);
    return f;
}

/* as FTPClient declares it: TRUE, with the file's size (its low 32 bits) in *size */
API BOOL FtpGetFileSize(void *file, DWORD *size)
{
    File *f = handle(file, K_FILE);
    if (!f || !size) { if (f) errno = ERR_INVALID_PARAMETER; return 0; }
    *size = (DWORD)f->size;
    errno = 0;
    return 1;
}

/* the thread's last server reply (or libcurl's message when there was none), truncated to the buffer */
API BOOL InternetGetLastResponseInfoW(DWORD *error, WCHAR *buffer, DWORD *length)
{
    if (!error || !length) { errno = ERR_INVALID_PARAMETER; return 0; }
    *error = last_code;
    size_t n = strlen(last);
    while (n && (last[n - 1] == '\r' || last[n - 1] == '\n')) n--;
    if (!buffer || !*length) { *length = n + 1; errno = 122; return 0; }   /* ERROR_INSUFFICIENT_BUFFER */
    DWORD o = 0;
    for (size_t i = 0; i < n && o + 2 < *length;) {
        unsigned char b = last[i];
        uint32_t ch = b;
        int extra = b >= 0xF0 ? 3 : b >= 0xE0 ? 2 : b >= 0xC0 ? 1 : 0;
        if (extra) ch = b & (0x3F >> extra);
        for (i++; extra-- && i < n; i++) ch = ch << 6 | (last[i] & 63);
        if (ch >= 0x10000) { ch -= 0x10000; buffer[o++] = 0xD800 | ch >> 10; ch = 0xDC00 | (ch & 0x3FF); }
        buffer[o++] = ch;
    }
    buffer[o] = 0;
    *length = o;
    errno = 0;
    return 1;
}

API BOOL InternetCloseHandle(void *h)
{
    if (!h) { errno = ERR_INVALID_HANDLE; return 0; }
    switch (*(int *)h) {
    case K_SESSION: free(((Session *)h)->agent); break;
    case K_CONNECT: free_conn(h); errno = 0; return 1;
    case K_FILE: break;
    default: errno = ERR_INVALID_HANDLE; return 0;
    }
    *(int *)h = 0;
    free(h);
    errno = 0;
    return 1;
}
