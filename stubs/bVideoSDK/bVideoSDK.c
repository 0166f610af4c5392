/*
 * Plain stand-in of the video SDK bVideoSDK.dll (a meeting engine and renderer that can't be had here), built as
 * libbVideoSDK.so for Mono: only the exports FenreVio.SafeNativeMethods declares (src/FenreVio/SafeNativeMethods.cs,
 * delegates in src/FenreVio/), with their parameter types. No meeting window, no media, no networking.
 *
 * Types: strings in are UTF-16 (CharSet.Unicode -> uint16_t*); [MarshalAs(I1)] bools are 1 byte (uint8_t); plain bools
 * (WantHandleLiveStreamClickedEvent, ref bool of CheckCanShare/IsShareDisabled) are 4-byte BOOLs; callbacks are Cdecl.
 * The returned IntPtr strings (GetH323Address/Password, GetInviteEmailTeamplate/Title) are static UTF-8 buffers owned
 * here: Meeting reads them with Marshal.PtrToStringAuto, which under Mono on Linux reads ANSI (UTF-8), not UTF-16.
 *
 * State: initialised, auth result, SDK login, meeting status/number/password, my user id, host, participants.
 * Values agree with SafeNativeMethods' constants and what its callers expect: 0 = success; refusals 2 = wrong usage (e.g. not in a
 * meeting, already in one), 3 = invalid parameter (e.g. empty or non-numeric meeting number), 7 = not initialised,
 * 8 = not authenticated. Auth result 0 = SDKAUTHRESULT_SUCCESS (-1 = none yet); login status 2 = SDK_LN_Logined,
 * 0 = SDK_LN_Unlogin; meeting status CONNECTING 1, INMEETING 3, ENDED 7 (reason 0 = left by self).
 *
 * Callbacks: each call changes the state at once and queues its notifications; one short-lived worker thread
 * (started when one is queued, ending when the queue is empty) delivers them in order, as a real SDK calls back later
 * from its own loop. They never run on the calling thread and may arrive before or after the call returns: wait for them.
 * Fired: auth result (AuthSdk), meeting status (Join/Start -> CONNECTING, INMEETING; LeaveMeeting -> ENDED),
 * login/logout result, phone call-out status, H.323 call-out status and pairing result. The other callbacks
 * belong to buttons of the SDK's meeting window or to recording and proxy prompts, which don't exist here:
 * they are accepted and never fired. ReleaseSdk resets the state but keeps the registered callbacks.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define OK 0
#define ERR_WRONG_USAGE 2
#define ERR_INVALID_PARAMETER 3
#define ERR_UNINITIALIZED 7
#define ERR_UNAUTHENTICATED 8

enum { ST_IDLE = 0, ST_CONNECTING = 1, ST_INMEETING = 3, ST_ENDED = 7 };
enum { EV_AUTH, EV_STATUS, EV_LOGIN, EV_LOGOUT, EV_PAIRING, EV_H323, EV_PHONE };

typedef void (*cb_int)(int);
typedef void (*cb_int2)(int, int);
typedef void (*cb_void)(void);

static const char *h323_addresses = "h323-1.selnovias.example;h323-2.selnovias.example";
static const char *countries = "CN,+86,China;FR,+33,France;DE,+49,Germany;HK,+852,Hong Kong;JP,+81,Japan;"
                               "SG,+65,Singapore;TW,+886,Taiwan;GB,+44,United Kingdom;US,+1,United States";

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int initialised, auth_result = -1, login_status, status = ST_IDLE, participants, call_me;
static uint32_t my_id, host_id, id_seq;
static uint64_t meeting_no;
static char brand[128], portal[256], meeting_psw[64], title_buf[512], template_buf[1024];

static cb_int on_auth, on_login, on_pairing, on_h323;
static cb_int2 on_status, on_phone;
static cb_void on_logout;

/* ---- notification queue, delivered in order by one short-lived worker thread ---- */
static struct { int kind, a, b; } queue[64];
static int q_head, q_tail, worker_running;

static void *worker(void *unused)
{
    (void)unused;
    pthread_mutex_lock(&lock);
    while (q_head != q_tail) {
        int kind = queue[q_head].kind, a = queue[q_head].a, b = queue[q_head].b;
        q_head = (q_head + 1) % 64;
        pthread_mutex_unlock(&lock); /* handlers may call back into the SDK */
        switch (kind) {
        case EV_AUTH: if (on_auth) on_auth(a); break;
        case EV_STATUS: if (on_status) on_status(a, b); break;
        case EV_LOGIN: if (on_login) on_login(a); break;
        case EV_LOGOUT: if (on_logout) on_logout(); break;
        case EV_PAIRING: if (on_pairing) on_pairing(a); break;
        case EV_H323: if (on_h323) on_h323(a); break;
        case EV_PHONE: if (on_phone) on_phone(a, b); break;
        }
        pthread_mutex_lock(&lock);
    }
    worker_running = 0;
    pthread_mutex_unlock(&lock);
    return NULL;
}

/* called with the lock held */
static void post(int kind, int a, int b)
{
    if ((q_tail + 1) % 64 == q_head)
        return; /* full: a real SDK would not queue 64 notifications unseen either */
    queue[q_tail].kind = kind;
    queue[q_tail].a = a;
    queue[q_tail].b = b;
    q_tail = (q_tail + 1) % 64;
    if (!worker_running) {
        pthread_t t;
        worker_running = pthread_create(&t, NULL, worker, NULL) == 0;
        if (worker_running)
            pthread_detach(t);
    }
}

/* ---- UTF-16 helpers ---- */
static size_t u16len(const uint16_t *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

/* 1 if s is 1..max decimal digits (after an optional leading '+' when plus is set) */
static int u16digits(const uint16_t *s, size_t max, int plus)
{
    size_t n = u16len(s), i = (plus && n && s[0] == '+') ? 1 : 0;
    if (n <= i || n - i > max)
        return 0;
    for (; i < n; i++)
        if (s[i] < '0' || s[i] > '9')
            return 0;
    return 1;
}

static uint64_t u16number(const uint16_t *s)
{
    uint64_t v = 0;
    for (; *s; s++)
        v = v * 10 + (uint64_t)(*s - '0');
    return v;
}

/* UTF-16 -> UTF-8, truncated to fit out (size n >= 1) */
static void u16to8(const uint16_t *s, char *out, size_t n)
{
    size_t o = 0;
    for (; s && *s; s++) {
        uint32_t c = *s;
        char b[4];
        size_t k;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) { b[0] = (char)c; k = 1; }
        else if (c < 0x800) { b[0] = (char)(0xC0 | c >> 6); b[1] = (char)(0x80 | (c & 0x3F)); k = 2; }
        else if (c < 0x10000) { b[0] = (char)(0xE0 | c >> 12); b[1] = (char)(0x80 | (c >> 6 & 0x3F)); b[2] = (char)(0x80 | (c & 0x3F)); k = 3; }
        else { b[0] = (char)(0xF0 | c >> 18); b[1] = (char)(0x80 | (c >> 12 & 0x3F)); b[2] = (char)(0x80 | (c >> 6 & 0x3F)); b[3] = (char)(0x80 | (c & 0x3F)); k = 4; }
        if (o + k >= n)
            break;
        memcpy(out + o, b, k);
        o += k;
    }
    out[o] = 0;
}

/* ---- set-up ---- */
int SetLogFolderName(const uint16_t *name) { (void)name; return OK; }

int SetWebPortalDomain(const uint16_t *domain)
{
    pthread_mutex_lock(&lock);
    u16to8(domain, portal, sizeof portal);
    pthread_mutex_unlock(&lock);
    return OK;
}

int InitializeSDK(void *hInstance, int iconBig, int iconSmall, const uint16_t *brandName, const uint16_t *supportUrl, int languageId)
{
    (void)hInstance; (void)iconBig; (void)iconSmall; (void)supportUrl; (void)languageId;
    pthread_mutex_lock(&lock);
    u16to8(brandName, brand, sizeof brand);
    initialised = 1;
    pthread_mutex_unlock(&lock);
    return OK;
}

void ReleaseSdk(void)
{
    pthread_mutex_lock(&lock);
    initialised = login_status = participants = call_me = 0;
    auth_result = -1;
    status = ST_IDLE;
    my_id = host_id = 0;
    meeting_no = 0;
    meeting_psw[0] = 0;
    q_head = q_tail; /* drop what is not delivered yet */
    pthread_mutex_unlock(&lock);
}

/* no network here: the proxy settings are accepted and unused */
void SetProxy(uint8_t autoDetect, const uint16_t *host, int port) { (void)autoDetect; (void)host; (void)port; }
void SetProxyAuthentication(const uint16_t *user, const uint16_t *password) { (void)user; (void)password; }

void SetAuthenticationReturn(cb_int fn) { on_auth = fn; }
void SetOnMeetingStatusChangedFunc(cb_int2 fn) { on_status = fn; }
void SetLoginCallback(cb_int fn) { on_login = fn; }
void SetLogoutCallback(cb_void fn) { on_logout = fn; }
void SetParingH323ResultFunc(cb_int fn) { on_pairing = fn; }
void SetCalloutStatusNotifyFunc(cb_int fn) { on_h323 = fn; }
void SetInviteCallOutUserStatus(cb_int2 fn) { on_phone = fn; }

/* callbacks of the meeting window's buttons, recording and proxy prompts: accepted, never fired */
void SetMeetingStatusEndFunc(void *fn) { (void)fn; }
void SetOnRecording2MP4Done(void *fn) { (void)fn; }
void SetOnRecording2MP4ProcessingFunc(void *fn) { (void)fn; }
void SetProxyUserFunc(void *fn) { (void)fn; }
void SetProxyNeedAuthInfoCallback(void *fn) { (void)fn; }
void SetOnInviteBtnClickedFunc(void *fn) { (void)fn; }
void SetShowCallStatusListCallback(void *fn) { (void)fn; }
void SetIncreaseDurationAndCapacityButtonClickCallback(void *fn) { (void)fn; }
void SetMeetingHostChangedCallback(void *fn) { (void)fn; }
void SetLiveStreamBtnClickedCallback(void *fn) { (void)fn; }
void SetAuthIndentityExpiredCallback(void *fn) { (void)fn; }
void SetShareStatusCallback(void *fn) { (void)fn; }

/* settings of the meeting window: accepted, nothing to show */
void EnableInviteButtonOnMeetingUI(uint8_t enable) { (void)enable; }
void SetVisibilityOfViewWebcastInfoButtons(uint8_t display) { (void)display; }
void SetAutoJoinVOIP(uint8_t autoJoin) { (void)autoJoin; }
void SetCallStatusListButtonVisibility(int show) { (void)show; }
void SetIncreaseDurationAndCapacityButtonVisibility(int show) { (void)show; }
void DisableMeetingTimeErrorPrompt(int disable) { (void)disable; }
void DisableViewerAnnotate(int disable) { (void)disable; }
void SetInfoButtonVisibility(uint8_t show) { (void)show; }
void WantHandleLiveStreamClickedEvent(int32_t wantHandle) { (void)wantHandle; }
void PresetWebinarRegisterInfo(const uint16_t *email, const uint16_t *name) { (void)email; (void)name; }

uint8_t SetRecordingPath(const uint16_t *path)
{
    return (uint8_t)(initialised && u16len(path) > 0);
}

int ShowSettingDlg(void *parent, int top, int left, uint8_t show)
{
    (void)parent; (void)top; (void)left; (void)show;
    return initialised ? OK : ERR_UNINITIALIZED;
}

uint32_t MessageBoxWnd(const uint16_t *title, const uint16_t *text)
{
    (void)title; (void)text;
    return 1; /* IDOK */
}

/* ---- authentication and SDK login ---- */
int AuthSdk(const uint16_t *channelId, const uint16_t *key)
{
    int ret = OK;
    pthread_mutex_lock(&lock);
    if (!initialised)
        ret = ERR_UNINITIALIZED;
    else if (!u16len(channelId) || !u16len(key))
        ret = ERR_INVALID_PARAMETER;
    else
        post(EV_AUTH, auth_result = 0, 0);
    pthread_mutex_unlock(&lock);
    return ret;
}

int LogIn(const uint16_t *accountName, const uint16_t *accountPswd)
{
    int ret = OK;
    pthread_mutex_lock(&lock);
    if (auth_result != 0)
        ret = ERR_UNAUTHENTICATED;
    else if (!u16len(accountName) || !u16len(accountPswd))
        ret = ERR_INVALID_PARAMETER;
    else
        post(EV_LOGIN, login_status = 2, 0);
    pthread_mutex_unlock(&lock);
    return ret;
}

int LogOut(void)
{
    int ret = OK;
    pthread_mutex_lock(&lock);
    if (login_status != 2)
        ret = ERR_WRONG_USAGE;
    else {
        login_status = 0;
        post(EV_LOGOUT, 0, 0);
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

/* ---- meetings ---- */
static int enter_meeting(const uint16_t *meetingNo, int asHost, int needLogin, const uint16_t *password)
{
    int ret = OK;
    pthread_mutex_lock(&lock);
    if (auth_result != 0 || (needLogin && login_status != 2))
        ret = ERR_UNAUTHENTICATED;
    else if (!u16digits(meetingNo, 19, 0))
        ret = ERR_INVALID_PARAMETER;
    else if (status != ST_IDLE && status != ST_ENDED)
        ret = ERR_WRONG_USAGE;
    else {
        meeting_no = u16number(meetingNo);
        u16to8(password, meeting_psw, sizeof meeting_psw);
        my_id = 16778241 + id_seq++;
        host_id = asHost ? my_id : 16778240;
        participants = 1;
        call_me = 0;
        post(EV_STATUS, status = ST_CONNECTING, 0);
        post(EV_STATUS, status = ST_INMEETING, 0);
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

int StartMeeting(const uint16_t *userId, const uint16_t *userName, const uint16_t *userToken, const uint16_t *meetingNo,
                 const uint16_t *cuid, const uint16_t *zak)
{
    (void)userId; (void)userName; (void)userToken; (void)cuid; (void)zak;
    return enter_meeting(meetingNo, 1, 0, NULL);
}

int LoggedInUserStartMeeting2(const uint16_t *meetingNo, const uint16_t *cuid, const uint16_t *name)
{
    (void)cuid; (void)name;
    return enter_meeting(meetingNo, 1, 1, NULL);
}

int JoinMeeting(const uint16_t *userName, const uint16_t *meetingNo, const uint16_t *uid, const uint16_t *cuid,
                const uint16_t *password, const uint16_t *webinarToken)
{
    (void)userName; (void)uid; (void)cuid; (void)webinarToken;
    return enter_meeting(meetingNo, 0, 0, password);
}

int JoinMeeting2(const uint16_t *userName, const uint16_t *meetingNo, uint8_t turnOffVideo, uint8_t turnOffAudio,
                 const uint16_t *uid, const uint16_t *cuid, const uint16_t *password, const uint16_t *webinarToken)
{
    (void)turnOffVideo; (void)turnOffAudio;
    return JoinMeeting(userName, meetingNo, uid, cuid, password, webinarToken);
}

/* cmd: 0 = leave, 1 = end the meeting (host only); true if done */
uint8_t LeaveMeeting(int cmd)
{
    uint8_t done = 0;
    pthread_mutex_lock(&lock);
    if (status == ST_INMEETING && (cmd == 0 || (cmd == 1 && host_id == my_id))) {
        my_id = host_id = 0;
        participants = call_me = 0;
        meeting_psw[0] = 0;
        post(EV_STATUS, status = ST_ENDED, 0);
        done = 1;
    }
    pthread_mutex_unlock(&lock);
    return done;
}

int GetMeetingStatus(void) { return status; }
uint32_t GetMyID(void) { return my_id; }
uint8_t IsHost(uint32_t userId) { return (uint8_t)(userId != 0 && userId == host_id); }
int GetParticipantCount(void) { return participants; }

/* sharing: nobody shares here; the select window "opens" when in a meeting */
int CheckCanShare(int32_t *canShare)
{
    *canShare = status == ST_INMEETING;
    return status == ST_INMEETING ? OK : ERR_WRONG_USAGE;
}

int IsShareDisabled(int32_t *disabled)
{
    *disabled = 0;
    return status == ST_INMEETING ? OK : ERR_WRONG_USAGE;
}

int ShowShareContentSelectWindow(void) { return status == ST_INMEETING ? OK : ERR_WRONG_USAGE; }

int StartPushLiveStream(const uint16_t *streamingUrl, const uint16_t *streamingKey, const uint16_t *broadcastUrl)
{
    (void)broadcastUrl;
    if (status != ST_INMEETING)
        return ERR_WRONG_USAGE;
    return u16len(streamingUrl) && u16len(streamingKey) ? OK : ERR_INVALID_PARAMETER;
}

/* ---- invitation texts and room systems (UTF-8, see the header) ---- */
const char *GetInviteEmailTitle(void)
{
    pthread_mutex_lock(&lock);
    if (status == ST_INMEETING)
        snprintf(title_buf, sizeof title_buf, "Please join %s meeting %llu", brand, (unsigned long long)meeting_no);
    else
        title_buf[0] = 0;
    pthread_mutex_unlock(&lock);
    return title_buf;
}

const char *GetInviteEmailTeamplate(void)
{
    pthread_mutex_lock(&lock);
    if (status == ST_INMEETING)
        snprintf(template_buf, sizeof template_buf, "You are invited to a %s meeting.\r\nMeeting number: %llu\r\nJoin: %s/j/%llu\r\n",
                 brand, (unsigned long long)meeting_no, portal, (unsigned long long)meeting_no);
    else
        template_buf[0] = 0;
    pthread_mutex_unlock(&lock);
    return template_buf;
}

const char *GetH323Address(void) { return status == ST_INMEETING ? h323_addresses : ""; }
const char *GetH323Password(void) { return status == ST_INMEETING ? meeting_psw : ""; }

/* pairing result: 1 success, 2 meeting not found, 3 pairing code not found */
int SendMeetingParingCode(uint64_t meetingNum, const uint16_t *code)
{
    int ret = OK;
    pthread_mutex_lock(&lock);
    if (auth_result != 0)
        ret = ERR_UNAUTHENTICATED;
    else if (!u16len(code))
        ret = ERR_INVALID_PARAMETER;
    else
        post(EV_PAIRING, status != ST_INMEETING || meetingNum != meeting_no ? 2 : u16digits(code, 32, 0) ? 1 : 3, 0);
    pthread_mutex_unlock(&lock);
    return ret;
}

/* H.323/SIP call-out (type 1 = H.323, 2 = SIP): ring (2), then the device answers (1 success) */
int CallOutH323(const uint16_t *name, const uint16_t *ipOrE164, const uint16_t *e164num, int type)
{
    int ret = OK;
    (void)name; (void)e164num;
    pthread_mutex_lock(&lock);
    if (status != ST_INMEETING)
        ret = ERR_WRONG_USAGE;
    else if (!u16len(ipOrE164) || (type != 1 && type != 2))
        ret = ERR_INVALID_PARAMETER;
    else {
        participants++;
        post(EV_H323, 2, 0);
        post(EV_H323, 1, 0);
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

/* a call-out is answered at once, so there is never one left to cancel */
int CancelCallOutH323(void) { return status == ST_INMEETING ? OK : ERR_WRONG_USAGE; }
int CancelCallOut(void) { return status == ST_INMEETING ? OK : ERR_WRONG_USAGE; }

/* phone call-out: calling (1), ringing (2), accepted (3), success (4); a number that can't be dialled (not digits,
   or a country code that is not "+digits") fails: 5 with reason 2 (not available) */
int InviteCallOutUser(const uint16_t *countryCode, const uint16_t *phoneNumber, const uint16_t *name)
{
    int ret = OK;
    (void)name;
    pthread_mutex_lock(&lock);
    if (status != ST_INMEETING)
        ret = ERR_WRONG_USAGE;
    else if (!u16len(countryCode) || !u16len(phoneNumber))
        ret = ERR_INVALID_PARAMETER;
    else {
        post(EV_PHONE, 1, 0);
        if (countryCode[0] == '+' && u16digits(countryCode, 4, 1) && u16digits(phoneNumber, 15, 0)) {
            participants++;
            post(EV_PHONE, 2, 0);
            post(EV_PHONE, 3, 0);
            post(EV_PHONE, 4, 0);
        } else
            post(EV_PHONE, 5, 2);
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

/* "call me": the SDK phones the user's own number for audio; no status callback is registered for it */
int CallMe(const uint16_t *countryCode, const uint16_t *phoneNumber)
{
    int ret = OK;
    pthread_mutex_lock(&lock);
    if (status != ST_INMEETING)
        ret = ERR_WRONG_USAGE;
    else if (!u16digits(countryCode, 4, 1) || !u16digits(phoneNumber, 15, 0))
        ret = ERR_INVALID_PARAMETER;
    else
        call_me = 1;
    pthread_mutex_unlock(&lock);
    return ret;
}

int Hangup(void)
{
    int ret = OK;
    pthread_mutex_lock(&lock);
    if (!call_me)
        ret = ERR_WRONG_USAGE;
    call_me = 0;
    pthread_mutex_unlock(&lock);
    return ret;
}

uint8_t IsSupportPhoneFeature(void) { return 1; }

/* Win32 style: *count in = room in chars (without the NUL), out = chars needed; 234 = ERROR_MORE_DATA */
uint32_t GetSupportedCalloutCountry(uint16_t *list, int *count)
{
    int i, n = (int)strlen(countries);
    if (!list || *count < n) {
        *count = n;
        return 234;
    }
    for (i = 0; i <= n; i++)
        list[i] = (uint16_t)(unsigned char)countries[i];
    *count = n;
    return 0;
}
