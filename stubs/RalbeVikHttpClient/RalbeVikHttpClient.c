/*
 * Stand-in for the native HTTP library RalbeVikHttpClient.dll, in C on libcurl: the functions that
 * SydaTia.RalbeVikHttpClientWrapper.UnsafeNativeMethods declares, with the meaning BaseService and
 * RalbeVikWebClient give them. Strings arrive as UTF-16 (CharSet.Unicode) and are sent as UTF-8.
 * Return codes are CURLcode values (0 = success); ErrorCodeToMessage gives curl's static text.
 * "Auto-detect proxy" means the system setting, i.e. curl's http_proxy/https_proxy/no_proxy environment.
 * Built as libRalbeVikHttpClient.so by RalbeVikHttpClient.targets (Mono maps "RalbeVikHttpClient.dll" to it).
 */
#include <curl/curl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

/* what a progress callback returns to let the transfer go on */
#define PROGRESS_CONTINUE 0x10000001

typedef uint32_t (*HttpWriteCallback)(void *data, uint32_t size, uint32_t memb, void *userData);
typedef int (*XferInfoCallback)(void *clientp, int64_t dltotal, int64_t dlnow, int64_t ultotal, int64_t ulnow);

struct sink { HttpWriteCallback cb; void *userData; };
struct progress { XferInfoCallback cb; void *userData; };

static char *log_folder;

/* UTF-16 (NUL-terminated) to a malloc'd UTF-8 string; NULL stays NULL */
static char *utf8(const uint16_t *s)
{
    size_t n = 0, i, o = 0;
    char *out;

    if (!s)
        return NULL;
    while (s[n])
        n++;
    if (!(out = malloc(n * 3 + 1)))
        return NULL;
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | c >> 6);
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | c >> 12);
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | c >> 18);
            out[o++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

/* failed transfers go to <APPDATA or HOME>/<log folder>/RalbeVikHttpClient.log once a folder is set */
static void log_error(const char *url, CURLcode rc)
{
    const char *base = getenv("APPDATA") ? getenv("APPDATA") : getenv("HOME");
    char path[4096];
    FILE *f;

    if (!log_folder || !base)
        return;
    snprintf(path, sizeof path, "%s/%s", base, log_folder);
    mkdir(path, 0755);
    snprintf(path, sizeof path, "%s/%s/RalbeVikHttpClient.log", base, log_folder);
    if ((f = fopen(path, "a"))) {
        fprintf(f, "%s: %d %s\n", url ? url : "", (int)rc, curl_easy_strerror(rc));
        fclose(f);
    }
}

static size_t on_write(char *data, size_t size, size_t memb, void *ctx)
{
    struct sink *s = ctx;
    return s->cb ? s->cb(data, (uint32_t)size, (uint32_t)memb, s->userData) : size * memb;
}

static int on_progress(void *ctx, curl_off_t dltotal, curl_off_t dlnow, curl_off_t ultotal, curl_off_t ulnow)
{
    struct progress *p = ctx;
    int r = p->cb(p->userData, dltotal, dlnow, ultotal, ulnow);
    return r == PROGRESS_CONTINUE || r == 0 ? 0 : 1;
}

/* common options, the transfer, the HTTP status; frees the handle and the header list */
static int perform(CURL *h, struct curl_slist *headers, const uint16_t *url, struct sink *sink, int *httpResponseCode,
                   int timeout, unsigned char isAutoDetectProxy, const uint16_t *proxyHost, int proxyPort)
{
    char *u = utf8(url), *proxy = utf8(proxyHost);
    long code = 0;
    CURLcode rc;

    headers = curl_slist_append(headers, "Expect:");
    curl_easy_setopt(h, CURLOPT_HTTPHEADER, headers);
    curl_easy_setopt(h, CURLOPT_URL, u ? u : "");
    curl_easy_setopt(h, CURLOPT_WRITEFUNCTION, on_write);
    curl_easy_setopt(h, CURLOPT_WRITEDATA, sink);
    curl_easy_setopt(h, CURLOPT_NOSIGNAL, 1L);
    if (timeout > 0)
        curl_easy_setopt(h, CURLOPT_TIMEOUT, (long)timeout);
    if (!isAutoDetectProxy) {
        /* "" means no proxy at all; else the user's host and port */
        curl_easy_setopt(h, CURLOPT_PROXY, proxy ? proxy : "");
        if (proxy && *proxy && proxyPort > 0)
            curl_easy_setopt(h, CURLOPT_PROXYPORT, (long)proxyPort);
    }

    rc = curl_easy_perform(h);
    curl_easy_getinfo(h, CURLINFO_RESPONSE_CODE, &code);
    if (httpResponseCode)
        *httpResponseCode = (int)code;
    if (rc != CURLE_OK)
        log_error(u, rc);

    curl_easy_cleanup(h);
    curl_slist_free_all(headers);
    free(u);
    free(proxy);
    return rc;
}

void SetHttpClientLogFolderName(const uint16_t *strLogFolderName)
{
    free(log_folder);
    log_folder = utf8(strLogFolderName);
}

int InitializeHttpClient(void)
{
    return curl_global_init(CURL_GLOBAL_DEFAULT);
}

void DeinitializeHttpClient(void)
{
    curl_global_cleanup();
}

/* POST of param (the JSON body) when isPost, else GET of url; the response body goes to writeCallback */
int Request(const uint16_t *url, const uint16_t *param, HttpWriteCallback writeCallback, void *userData1,
            XferInfoCallback xferInfoCallback, void *userData2, int *httpResponseCode, unsigned char isPost,
            int timeout, unsigned char isAutoDetectProxy, const uint16_t *proxyHost, int proxyPort)
{
    CURL *h = curl_easy_init();
    struct sink sink = { writeCallback, userData1 };
    struct progress progress = { xferInfoCallback, userData2 };
    struct curl_slist *headers = NULL;
    char *body = NULL;
    int rc;

    if (!h)
        return CURLE_FAILED_INIT;
    if (isPost) {
        body = utf8(param);
        headers = curl_slist_append(headers, "Content-Type: application/json; charset=utf-8");
        curl_easy_setopt(h, CURLOPT_POSTFIELDS, body ? body : "");
    }
    if (xferInfoCallback) {
        curl_easy_setopt(h, CURLOPT_XFERINFOFUNCTION, on_progress);
        curl_easy_setopt(h, CURLOPT_XFERINFODATA, &progress);
        curl_easy_setopt(h, CURLOPT_NOPROGRESS, 0L);
    }

    rc = perform(h, headers, url, &sink, httpResponseCode, timeout, isAutoDetectProxy, proxyHost, proxyPort);
    free(body);
    return rc;
}

/* multipart/form-data POST: fields loginName, token, timeStamp and the file part "file" (dataSize bytes at dataPtr) */
int Upload(const uint16_t *url, const uint16_t *userName, const uint16_t *token, const uint16_t *timestamp,
           const void *dataPtr, uint32_t dataSize, HttpWriteCallback writeCallback, void *userData,
           int *httpResponseCode, int timeout, unsigned char isAutoDetectProxy, const uint16_t *proxyHost, int proxyPort)
{
    static const char *names[3] = { "loginName", "token", "timeStamp" };
    CURL *h = curl_easy_init();
    struct sink sink = { writeCallback, userData };
    char *values[3] = { utf8(userName), utf8(token), utf8(timestamp) };
    curl_mime *mime;
    curl_mimepart *part;
    int i, rc = CURLE_FAILED_INIT;

    if (h) {
        mime = curl_mime_init(h);
        for (i = 0; i < 3; i++) {
            part = curl_mime_addpart(mime);
            curl_mime_name(part, names[i]);
            curl_mime_data(part, values[i] ? values[i] : "", CURL_ZERO_TERMINATED);
        }
        part = curl_mime_addpart(mime);
        curl_mime_name(part, "file");
        curl_mime_filename(part, "upload");
        curl_mime_type(part, "application/octet-stream");
        curl_mime_data(part, dataPtr, dataSize);
        curl_easy_setopt(h, CURLOPT_MIMEPOST, mime);

        rc = perform(h, NULL, url, &sink, httpResponseCode, timeout, isAutoDetectProxy, proxyHost, proxyPort);
        curl_mime_free(mime);
    }
    for (i = 0; i < 3; i++)
        free(values[i]);
    return rc;
}

const char *ErrorCodeToMessage(int errorCode)
{
    return curl_easy_strerror((CURLcode)errorCode);
}
