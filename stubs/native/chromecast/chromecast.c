/*
 * Stand-in for the maker's native library Zenvitor.LibChromecastWrapper: the AirPlay/Chromecast
 * receiver, its SDL renderer and its H264 decoder. That device-side program is not rebuilt here.
 * This plain C library keeps what the program hands it and plays the phone from a loopback
 * control channel (TCP 127.0.0.1, one text command per line):
 *   mirror <ip>             -> connect as mirror (CONNECTING, CONNECTED)   answer "ok <id>" / "refused"
 *   play <ip>               -> connect as play (CONNECTED)                  answer "ok <id>" / "refused"
 *   window <w> <h> [status] -> window change of the current session         answer "ok <id>"
 *   disconnect              -> the current session ends (DISCONNECTED)      answer "ok <id>"
 * Errors answer "error <reason>". Settings (read by StartAirplayEx): ZV_AIRPLAY_CONTROL_PORT
 * (default 47000), ZV_AIRPLAY_START_RESULT (default 0). Nothing is drawn and nothing is decoded
 * into pixels: the H264 entry points read the picture size from the stream's SPS and hand out
 * gray pictures of that size.
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* Layouts as the C# side declares them (LayoutKind.Sequential). */
typedef struct { int eWindowStatus; uint32_t iScreenW; uint32_t iScreenH; } WindowShowStruct;
typedef struct { int iConnectType; int eConnectStatus; const uint16_t *pIP; } ConnectStatusStruct;

typedef struct
{
    void (*window)(WindowShowStruct *ws, uint64_t id);
    void (*bmp)(void *data, int size, uint64_t id);        /* the program passes null */
    int (*connect)(ConnectStatusStruct *cs, uint64_t id);
    int (*pixel)(void);                                      /* 0 TYPE_720P, 1 TYPE_1080P */
    void (*frame)(void *frame, int size, uint64_t id);     /* the program passes null */
    int (*black)(void);
    int (*parent)(uint64_t id);
    int (*exists)(uint64_t id);
} Callbacks;

enum { CST_CONNECTING = 1, CST_CONNECTED = 2, CST_DISCONNECTED = 3 };

/* A receiver session (type 0 play, 1 mirror) or a renderer context (type -1, InitSDLContextEx). */
typedef struct { int used, type, connected, w, h, recording; uint64_t id; char ip[64]; } Session;

static pthread_mutex_t state_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_mutex_t sdl_lock = PTHREAD_MUTEX_INITIALIZER;  /* LockSDLEx / UnLockSDLEx */
static Callbacks cb;
static Session sessions[16];
static uint64_t next_id, current_id;                         /* ids start at 1; 0 = none */
static int listen_fd = -1, display_mode;
static volatile int stop_flag;
static pthread_t control_thread;
static void *parent_handle;

static Session *find_session(uint64_t id, int create)
{
    Session *free_slot = NULL;
    for (int i = 0; i < 16; i++)
    {
        if (sessions[i].used && sessions[i].id == id)
            return &sessions[i];
        if (!sessions[i].used && !free_slot)
            free_slot = &sessions[i];
    }
    if (!create || !free_slot)
        return NULL;
    memset(free_slot, 0, sizeof *free_slot);
    free_slot->used = 1;
    free_slot->id = id;
    free_slot->type = -1;
    return free_slot;
}

static int report_connect(Callbacks *c, int type, int status, const char *ip, uint64_t id)
{
    uint16_t wip[64];
    size_t i = 0;
    for (; ip[i] && i < 63; i++)
        wip[i] = (unsigned char)ip[i];   /* IP addresses are ASCII: widen to UTF-16 */
    wip[i] = 0;
    ConnectStatusStruct cs = { type, status, wip };
    return c->connect ? c->connect(&cs, id) : 1;
}

/* Ends a connected session and reports CST_DISCONNECTED (callbacks run outside the lock). */
static int end_session(uint64_t id)
{
    pthread_mutex_lock(&state_lock);
    Session *s = find_session(id, 0);
    if (!s || !s->connected)
    {
        pthread_mutex_unlock(&state_lock);
        return 0;
    }
    Session copy = *s;
    s->used = 0;
    if (current_id == id)
        current_id = 0;
    Callbacks c = cb;
    pthread_mutex_unlock(&state_lock);
    report_connect(&c, copy.type, CST_DISCONNECTED, copy.ip, id);
    return 1;
}

/* mirror/play: asks the program as a receiver would, then keeps the session. */
static void cmd_connect(int type, const char *ip, char *out, size_t n)
{
    pthread_mutex_lock(&state_lock);
    uint64_t id = ++next_id;
    Callbacks c = cb;
    pthread_mutex_unlock(&state_lock);

    if (type == 1 && !report_connect(&c, type, CST_CONNECTING, ip, id))
    {
        snprintf(out, n, "refused");
        return;
    }
    int pixel = c.pixel ? c.pixel() : 0;
    if (c.black)
        c.black();
    if (c.parent)
        c.parent(id);
    if (c.exists && !c.exists(id))
    {
        if (type == 1)
            report_connect(&c, type, CST_DISCONNECTED, ip, id);
        snprintf(out, n, "error no window");
        return;
    }
    if (!report_connect(&c, type, CST_CONNECTED, ip, id))
    {
        snprintf(out, n, "refused");
        return;
    }
    pthread_mutex_lock(&state_lock);
    Session *s = find_session(id, 1);
    if (s)
    {
        s->type = type;
        s->connected = 1;
        s->w = pixel == 1 ? 1920 : 1280;   /* the default size follows the program's view quality */
        s->h = pixel == 1 ? 1080 : 720;
        snprintf(s->ip, sizeof s->ip, "%s", ip);
        current_id = id;
    }
    pthread_mutex_unlock(&state_lock);
    snprintf(out, n, s ? "ok %llu" : "error too many sessions", (unsigned long long)id);
}

static void handle_line(char *line, char *out, size_t n)
{
    char cmd[16] = "", arg[64] = "";
    unsigned w = 0, h = 0;
    int status = -1;
    line[strcspn(line, "\r")] = 0;
    int k = sscanf(line, "%15s %63s", cmd, arg);
    if (k == 2 && (!strcmp(cmd, "mirror") || !strcmp(cmd, "play")))
    {
        cmd_connect(cmd[0] == 'm' ? 1 : 0, arg, out, n);
        return;
    }
    pthread_mutex_lock(&state_lock);
    uint64_t id = current_id;
    Callbacks c = cb;
    Session *s = id ? find_session(id, 0) : NULL;
    if (!strcmp(cmd, "window") && sscanf(line, "%*s %u %u %d", &w, &h, &status) >= 2 && w && h)
    {
        if (s)
        {
            s->w = (int)w;
            s->h = (int)h;
        }
        pthread_mutex_unlock(&state_lock);
        if (!s)
        {
            snprintf(out, n, "error no session");
            return;
        }
        WindowShowStruct ws = { status >= 0 ? status : (w > h ? 0 : 1), w, h };
        if (c.window)
            c.window(&ws, id);
        snprintf(out, n, "ok %llu", (unsigned long long)id);
        return;
    }
    pthread_mutex_unlock(&state_lock);
    if (!strcmp(cmd, "disconnect"))
        snprintf(out, n, end_session(id) ? "ok %llu" : "error no session", (unsigned long long)id);
    else if (!strcmp(cmd, "mirror") || !strcmp(cmd, "play") || !strcmp(cmd, "window"))
        snprintf(out, n, "error usage: mirror <ip> | play <ip> | window <w> <h> [status]");
    else
        snprintf(out, n, "error unknown command");
}

/* The control thread: one client at a time (a new one replaces the old), polled so that
   StopAirplayEx can end it. The program's callbacks are called from this thread. */
static void *control_main(void *arg)
{
    (void)arg;
    int client = -1;
    char buf[512], reply[128];
    size_t len = 0;
    while (!stop_flag)
    {
        struct pollfd p[2] = { { listen_fd, POLLIN, 0 }, { client, POLLIN, 0 } };
        if (poll(p, 2, 100) <= 0)
            continue;
        if (p[0].revents & POLLIN)
        {
            int fd = accept(listen_fd, NULL, NULL);
            if (fd >= 0)
            {
                if (client >= 0)
                    close(client);
                client = fd;
                len = 0;
            }
            continue;
        }
        if (client < 0 || !p[1].revents)
            continue;
        ssize_t got = recv(client, buf + len, sizeof buf - 1 - len, 0);
        if (got <= 0)
        {
            close(client);
            client = -1;
            continue;
        }
        len += (size_t)got;
        char *nl;
        while ((nl = memchr(buf, '\n', len)) != NULL)
        {
            *nl = 0;
            if (strspn(buf, " \t\r") != strlen(buf))   /* blank lines get no answer */
            {
                handle_line(buf, reply, sizeof reply - 1);
                strcat(reply, "\n");
                send(client, reply, strlen(reply), MSG_NOSIGNAL);
            }
            len -= (size_t)(nl + 1 - buf);
            memmove(buf, nl + 1, len);
        }
        if (len == sizeof buf - 1)
            len = 0;   /* an over-long line is dropped */
    }
    if (client >= 0)
        close(client);
    return NULL;
}

/* Keeps the callbacks; returns ZV_AIRPLAY_START_RESULT when set (1 = Bonjour not running),
   else starts the control channel: 0, or 3 (airplay server failed) when the port cannot be had.
   The app and log names are not used. */
EXPORT int StartAirplayEx(const uint16_t *appName, const uint16_t *logName,
    void *window, void *bmp, void *connect, void *pixel, void *frame, void *black, void *parent, void *exists)
{
    (void)appName;
    (void)logName;
    pthread_mutex_lock(&state_lock);
    cb.window = window;
    cb.bmp = bmp;
    cb.connect = connect;
    cb.pixel = pixel;
    cb.frame = frame;
    cb.black = black;
    cb.parent = parent;
    cb.exists = exists;
    pthread_mutex_unlock(&state_lock);

    const char *env = getenv("ZV_AIRPLAY_START_RESULT");
    int result = env && *env ? atoi(env) : 0;
    if (result != 0 || listen_fd >= 0)
        return result;
    env = getenv("ZV_AIRPLAY_CONTROL_PORT");
    int port = env && *env ? atoi(env) : 47000;
    struct sockaddr_in addr = { 0 };
    addr.sin_family = AF_INET;
    addr.sin_port = htons((uint16_t)port);
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    int one = 1, fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd >= 0)
        setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (fd < 0 || bind(fd, (struct sockaddr *)&addr, sizeof addr) || listen(fd, 4))
    {
        fprintf(stderr, "chromecast stand-in: cannot listen on 127.0.0.1:%d\n", port);
        if (fd >= 0)
            close(fd);
        return 3;
    }
    listen_fd = fd;
    stop_flag = 0;
    pthread_create(&control_thread, NULL, control_main, NULL);
    fprintf(stderr, "chromecast stand-in: control channel on 127.0.0.1:%d\n", port);
    return 0;
}

/* Stops the control channel, forgets the receiver sessions and the callbacks. Safe when never started. */
EXPORT void StopAirplayEx(void)
{
    if (listen_fd >= 0)
    {
        stop_flag = 1;
        pthread_join(control_thread, NULL);
        close(listen_fd);
        listen_fd = -1;
    }
    pthread_mutex_lock(&state_lock);
    for (int i = 0; i < 16; i++)
        if (sessions[i].type >= 0)
            sessions[i].used = 0;
    current_id = 0;
    memset(&cb, 0, sizeof cb);
    pthread_mutex_unlock(&state_lock);
}

/* Ends every connected play (picture) session, reporting CST_DISCONNECTED for each. */
EXPORT void DisconnectAirplayEx(void)
{
    for (int i = 0; i < 16; i++)
    {
        pthread_mutex_lock(&state_lock);
        int hit = sessions[i].used && sessions[i].connected && sessions[i].type == 0;
        uint64_t id = sessions[i].id;
        pthread_mutex_unlock(&state_lock);
        if (hit)
            end_session(id);
    }
}

/* Ends that session (reporting CST_DISCONNECTED); unknown ids are ignored. */
EXPORT void DisconnectAirplayMirrorEx(uint64_t id) { end_session(id); }

EXPORT void SetWindowsParentHandleEx(void *handle) { parent_handle = handle; }
EXPORT void SetDisplayModeEx(int mode) { display_mode = mode; }
EXPORT void LockSDLEx(void) { pthread_mutex_lock(&sdl_lock); }
EXPORT void UnLockSDLEx(void) { pthread_mutex_unlock(&sdl_lock); }

EXPORT void SetRecordingEx(int status, uint64_t id)
{
    pthread_mutex_lock(&state_lock);
    Session *s = find_session(id, 0);
    if (s)
        s->recording = status;
    pthread_mutex_unlock(&state_lock);
}

/* The renderer is not rebuilt, so there is no picture to save: always false (0). */
EXPORT int GetCurrentWindowsPictureEx(const uint16_t *path) { (void)path; return 0; }

static int session_size(uint64_t id, int height)
{
    pthread_mutex_lock(&state_lock);
    Session *s = find_session(id, 0);
    int v = s ? (height ? s->h : s->w) : 0;
    pthread_mutex_unlock(&state_lock);
    return v;
}

/* The session's size from window reports, the view quality or InitSDLContextEx; 0 when unknown. */
EXPORT int GetRecordWidthEx(uint64_t id) { return session_size(id, 0); }
EXPORT int GetRecordHeightEx(uint64_t id) { return session_size(id, 1); }

/* pData is the H264 unit that WebConnect copied (the program frees it); only the size is kept. */
EXPORT void InitSDLContextEx(int w, int h, void *data, int size, uint64_t id)
{
    (void)data;
    (void)size;
    pthread_mutex_lock(&sdl_lock);
    pthread_mutex_lock(&state_lock);
    Session *s = find_session(id, 1);
    if (s)
    {
        s->w = w;
        s->h = h;
    }
    pthread_mutex_unlock(&state_lock);
    pthread_mutex_unlock(&sdl_lock);
}

/* Nothing is drawn. */
EXPORT void UpdateSDLWindowEx(void *data, int size, uint64_t id) { (void)data; (void)size; (void)id; }

/* Forgets the size of a renderer context (a receiver session keeps its own until it ends). */
EXPORT void QuitSDLContextEx(uint64_t id)
{
    pthread_mutex_lock(&sdl_lock);
    pthread_mutex_lock(&state_lock);
    Session *s = find_session(id, 0);
    if (s && s->type < 0)
        s->used = 0;
    pthread_mutex_unlock(&state_lock);
    pthread_mutex_unlock(&sdl_lock);
}

/* ---- H264: the picture size from the sequence parameter set (ITU-T H.264 7.3.2.1.1) ---- */

typedef struct { const uint8_t *p; size_t bits, pos; int err; } Bits;

static uint32_t u(Bits *b, int k)
{
    uint32_t v = 0;
    while (k-- > 0)
    {
        if (b->pos >= b->bits)
        {
            b->err = 1;
            return 0;
        }
        v = v << 1 | ((b->p[b->pos >> 3] >> (7 - (b->pos & 7))) & 1);
        b->pos++;
    }
    return v;
}

static uint32_t ue(Bits *b)
{
    int zeros = 0;
    while (!u(b, 1))
        if (b->err || ++zeros > 31)
        {
            b->err = 1;
            return 0;
        }
    return (uint32_t)((1ull << zeros) - 1 + u(b, zeros));
}

static int32_t se(Bits *b)
{
    uint32_t k = ue(b);
    return k & 1 ? (int32_t)((k + 1) / 2) : -(int32_t)(k / 2);
}

/* s/n: the SPS payload after the NAL header byte. Returns 1 and the cropped size, or 0. */
static int parse_sps(const uint8_t *s, size_t n, int *pw, int *ph)
{
    uint8_t r[1024];
    size_t m = 0;
    int zeros = 0;
    for (size_t i = 0; i < n && m < sizeof r; i++)
    {
        if (zeros >= 2 && s[i] == 3)   /* emulation prevention: 00 00 03 -> 00 00 */
        {
            zeros = 0;
            continue;
        }
        zeros = s[i] ? 0 : zeros + 1;
        r[m++] = s[i];
    }
    Bits b = { r, m * 8, 0, 0 };
    uint32_t profile = u(&b, 8), chroma = 1, separate = 0;
    u(&b, 16);   /* constraint flags, level_idc */
    ue(&b);      /* seq_parameter_set_id */
    if (profile == 100 || profile == 110 || profile == 122 || profile == 244 || profile == 44 || profile == 83 ||
        profile == 86 || profile == 118 || profile == 128 || profile == 138 || profile == 139 || profile == 134 ||
        profile == 135 || profile == 144)   /* 144: the old High 4:4:4 */
    {
        chroma = ue(&b);
        if (chroma == 3)
            separate = u(&b, 1);
        ue(&b);      /* bit_depth_luma_minus8 */
        ue(&b);      /* bit_depth_chroma_minus8 */
        u(&b, 1);    /* qpprime_y_zero_transform_bypass_flag */
        if (u(&b, 1))   /* seq_scaling_matrix_present_flag */
            for (int i = 0; i < (chroma != 3 ? 8 : 12) && !b.err; i++)
                if (u(&b, 1))
                    for (int j = 0, last = 8, next = 8; j < (i < 6 ? 16 : 64) && !b.err; j++)
                    {
                        if (next)
                            next = (last + se(&b) + 256) % 256;
                        last = next ? next : last;
                    }
    }
    ue(&b);   /* log2_max_frame_num_minus4 */
    uint32_t poc_type = ue(&b);
    if (poc_type == 0)
        ue(&b);   /* log2_max_pic_order_cnt_lsb_minus4 */
    else if (poc_type == 1)
    {
        u(&b, 1);   /* delta_pic_order_always_zero_flag */
        se(&b);     /* offset_for_non_ref_pic */
        se(&b);     /* offset_for_top_to_bottom_field */
        uint32_t cycle = ue(&b);
        for (uint32_t i = 0; i < cycle && i < 256 && !b.err; i++)
            se(&b);
    }
    ue(&b);     /* max_num_ref_frames */
    u(&b, 1);   /* gaps_in_frame_num_value_allowed_flag */
    uint64_t wmbs = (uint64_t)ue(&b) + 1, hmaps = (uint64_t)ue(&b) + 1;
    uint32_t frame_mbs_only = u(&b, 1), cl = 0, cr = 0, ct = 0, cbm = 0;
    if (!frame_mbs_only)
        u(&b, 1);   /* mb_adaptive_frame_field_flag */
    u(&b, 1);       /* direct_8x8_inference_flag */
    if (u(&b, 1))   /* frame_cropping_flag */
    {
        cl = ue(&b);
        cr = ue(&b);
        ct = ue(&b);
        cbm = ue(&b);
    }
    if (b.err || chroma > 3)
        return 0;
    int array_type = separate ? 0 : (int)chroma;
    int64_t unit_x = array_type == 0 || chroma == 3 ? 1 : 2;
    int64_t unit_y = (array_type == 1 ? 2 : 1) * (2 - (int64_t)frame_mbs_only);
    int64_t w = (int64_t)wmbs * 16 - unit_x * ((int64_t)cl + cr);
    int64_t h = (2 - (int64_t)frame_mbs_only) * (int64_t)hmaps * 16 - unit_y * ((int64_t)ct + cbm);
    if (w <= 0 || h <= 0 || w > 16384 || h > 16384)
        return 0;
    *pw = (int)w;
    *ph = (int)h;
    return 1;
}

/* Finds the SPS units (NAL type 7) after Annex B start codes and takes the size of the last. */
static void scan_sps(const uint8_t *p, size_t n, int *w, int *h)
{
    for (size_t i = 0; i + 3 < n; i++)
    {
        if (p[i] || p[i + 1] || p[i + 2] != 1)
            continue;
        size_t start = i + 3, end = start;
        while (end + 2 < n && (p[end] || p[end + 1] || p[end + 2] > 1))
            end++;
        if (end + 2 >= n)
            end = n;
        if ((p[start] & 0x1f) == 7)
            parse_sps(p + start + 1, end - start - 1, w, h);
        i = end - 1;
    }
}

/* A decoder session: the size from its last SPS and the gray I420 frame handed out for it. */
typedef struct { int used, id, w, h; uint8_t *frame; } Decoder;
static Decoder decoders[16];
static pthread_mutex_t decoder_lock = PTHREAD_MUTEX_INITIALIZER;

static Decoder *find_decoder(int id, int create)
{
    for (int i = 0; i < 16; i++)
        if (decoders[i].used && decoders[i].id == id)
            return &decoders[i];
    for (int i = 0; create && i < 16; i++)
        if (!decoders[i].used)
        {
            memset(&decoders[i], 0, sizeof decoders[i]);
            decoders[i].used = 1;
            decoders[i].id = id;
            return &decoders[i];
        }
    return NULL;
}

static void drop_decoder(Decoder *d)
{
    free(d->frame);
    memset(d, 0, sizeof *d);
}

/* Nothing to set up without a decoder library: 0. */
EXPORT int InitializeAll(void) { return 0; }

/* Drops every decoder session. */
EXPORT void UnInitializeAll(void)
{
    pthread_mutex_lock(&decoder_lock);
    for (int i = 0; i < 16; i++)
        if (decoders[i].used)
            drop_decoder(&decoders[i]);
    pthread_mutex_unlock(&decoder_lock);
}

/* Opens a decoder session for that id: 0, or -1 when 16 are open. */
EXPORT int InitializeSession(int id)
{
    pthread_mutex_lock(&decoder_lock);
    Decoder *d = find_decoder(id, 1);
    pthread_mutex_unlock(&decoder_lock);
    return d ? 0 : -1;
}

/* Closes it and frees its frame. */
EXPORT void UnInitializeSession(int id)
{
    pthread_mutex_lock(&decoder_lock);
    Decoder *d = find_decoder(id, 0);
    if (d)
        drop_decoder(d);
    pthread_mutex_unlock(&decoder_lock);
}

/* Reads any SPS in the unit; once the session knows its size, hands out a gray I420 picture of
   that size (w*h*3/2 bytes; no pixels are decoded) with w/h and returns 0, else null/0/0 and -1.
   The frame stays owned by the session (valid until the size changes or UnInitializeSession):
   WebConnect drops the pointer and copies the H264 unit itself into AllocHGlobal memory, which is
   what MainForm later frees with Marshal.FreeHGlobal (free() under Mono on Linux). */
EXPORT int DecodeToFrameData(int id, const uint8_t *in, int len, uint8_t **out, int *w, int *h)
{
    *out = NULL;
    *w = *h = 0;
    pthread_mutex_lock(&decoder_lock);
    Decoder *d = find_decoder(id, 0);
    int ow = d ? d->w : 0, oh = d ? d->h : 0;
    if (d && in && len > 0)
        scan_sps(in, (size_t)len, &d->w, &d->h);
    if (d && d->w > 0 && (!d->frame || d->w != ow || d->h != oh))
    {
        size_t size = (size_t)d->w * d->h * 3 / 2;
        free(d->frame);
        d->frame = malloc(size);
        if (d->frame)
            memset(d->frame, 128, size);
    }
    if (d && d->frame)
    {
        *out = d->frame;
        *w = d->w;
        *h = d->h;
    }
    pthread_mutex_unlock(&decoder_lock);
    return *out ? 0 : -1;
}

/* The session owns its frame, so there is nothing to release. */
EXPORT void ReleaseFrameData(void *p) { (void)p; }

/* Like DecodeToFrameData, but hands out a 24-bit BMP file in memory (gray, of the stream's size),
   malloc'd for the caller, who gives it back with ReleaseBmpData: 0, or null/0 and -1. */
EXPORT int DecodeToBmpData(int id, const uint8_t *in, int len, uint8_t **out, int *out_len)
{
    *out = NULL;
    *out_len = 0;
    pthread_mutex_lock(&decoder_lock);
    Decoder *d = find_decoder(id, 0);
    if (d && in && len > 0)
        scan_sps(in, (size_t)len, &d->w, &d->h);
    int w = d ? d->w : 0, h = d ? d->h : 0;
    pthread_mutex_unlock(&decoder_lock);
    if (w <= 0)
        return -1;
    uint32_t row = ((uint32_t)w * 3 + 3) & ~3u, image = row * (uint32_t)h, size = 54 + image;
    uint8_t *bmp = malloc(size);
    if (!bmp)
        return -1;
    memset(bmp, 0, 54);
    memset(bmp + 54, 128, image);
    uint32_t fields[][2] = { { 2, size }, { 10, 54 }, { 14, 40 }, { 18, (uint32_t)w }, { 22, (uint32_t)h },
        { 26, 1 | 24 << 16 }, { 34, image }, { 38, 2835 }, { 42, 2835 } };
    bmp[0] = 'B';
    bmp[1] = 'M';
    for (size_t i = 0; i < sizeof fields / sizeof fields[0]; i++)
        for (int k = 0; k < 4; k++)
            bmp[fields[i][0] + k] = (uint8_t)(fields[i][1] >> (8 * k));
    *out = bmp;
    *out_len = (int)size;
    return 0;
}

EXPORT void ReleaseBmpData(void *p) { free(p); }
