/*
 * Stand-in for the Win32 calls the program makes that Mono lacks on Linux (kernel32, user32, gdi32),
 * mapped by <dllmap> in the app's .config: profile (.ini) files, LocalAlloc/LocalFree, HideCaret,
 * SendMessage, and the GDI calls of a window capture, where BitBlt from a window DC reads that
 * window's pixels from the X server (Control.Handle is an X11 window id under Mono; libX11 and the
 * Composite extension, see open_display).
 * Strings are UTF-16 (CharSet.Unicode); BOOL is a 4-byte int. Only the entry points the program's
 * DllImports name are exported.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <strings.h>
#include <pthread.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/extensions/Xcomposite.h>

#define API __attribute__((visibility("default")))
typedef uint16_t WCHAR;

/* ---- UTF-16 <-> UTF-8 ---- */

static char *to_utf8(const WCHAR *s)
{
    size_t n = 0, i = 0;
    while (s[n])
        n++;
    char *out = malloc(n * 3 + 1), *p = out;
    while (i < n)
    {
        uint32_t c = s[i++];
        if (c >= 0xD800 && c < 0xDC00 && i < n && s[i] >= 0xDC00 && s[i] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i++] - 0xDC00);
        if (c < 0x80)
            *p++ = c;
        else if (c < 0x800)
        {
            *p++ = 0xC0 | c >> 6;
            *p++ = 0x80 | (c & 0x3F);
        }
        else if (c < 0x10000)
        {
            *p++ = 0xE0 | c >> 12;
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
        else
        {
            *p++ = 0xF0 | c >> 18;
            *p++ = 0x80 | (c >> 12 & 0x3F);
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
    }
    *p = 0;
    return out;
}

/* Copies UTF-8 s into out (size units) as Win32 does: cut to size-1 units, NUL-terminated;
   returns the units copied. */
static int copy_utf16(const char *s, WCHAR *out, int size)
{
    const unsigned char *p = (const unsigned char *)s;
    int n = 0;
    if (size <= 0)
        return 0;
    while (*p)
    {
        uint32_t c = *p++;
        if (c >= 0xF0)
            c = (c & 0x07) << 18 | (p[0] & 0x3F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F), p += 3;
        else if (c >= 0xE0)
            c = (c & 0x0F) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F), p += 2;
        else if (c >= 0xC0)
            c = (c & 0x1F) << 6 | (p[0] & 0x3F), p += 1;
        if (c >= 0x10000)
        {
            if (n + 2 > size - 1)
                break;
            c -= 0x10000;
            out[n++] = 0xD800 + (c >> 10);
            out[n++] = 0xDC00 + (c & 0x3FF);
        }
        else
        {
            if (n + 1 > size - 1)
                break;
            out[n++] = c;
        }
    }
    out[n] = 0;
    return n;
}

/* ---- kernel32: profile files ---- */

static pthread_mutex_t ini_lock = PTHREAD_MUTEX_INITIALIZER;

typedef struct
{
    char **line;
    int count;
} Lines;

static char *file_path(const WCHAR *name)
{
    char *path = to_utf8(name), *p;
    for (p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    return path;
}

static Lines read_lines(const char *path)
{
    Lines l = { NULL, 0 };
    FILE *f = fopen(path, "rb");
    char *buf = NULL, *p, *e;
    long size;
    if (!f)
        return l;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(size + 1);
    size = fread(buf, 1, size, f);
    fclose(f);
    buf[size] = 0;
    p = buf;
    if (size >= 3 && memcmp(p, "\xEF\xBB\xBF", 3) == 0)
        p += 3;
    while (*p)
    {
        e = strchr(p, '\n');
        size_t n = e ? (size_t)(e - p) : strlen(p);
        l.line = realloc(l.line, (l.count + 1) * sizeof(char *));
        l.line[l.count] = strndup(p, n > 0 && p[n - 1] == '\r' ? n - 1 : n);
        l.count++;
        p += e ? n + 1 : n;
    }
    free(buf);
    return l;
}

static void free_lines(Lines *l)
{
    for (int i = 0; i < l->count; i++)
        free(l->line[i]);
    free(l->line);
}

/* Trims s in place (blanks at both ends) and returns its start. */
static char *trim(char *s)
{
    char *e = s + strlen(s);
    while (*s == ' ' || *s == '\t')
        s++;
    while (e > s && (e[-1] == ' ' || e[-1] == '\t'))
        *--e = 0;
    return s;
}

/* A "[name]" line's name; NULL for other lines. Returns malloc'd text. */
static char *section_of(const char *line)
{
    char *t = strdup(line), *s = trim(t), *e, *r = NULL;
    if (*s == '[' && (e = strchr(s, ']')))
    {
        *e = 0;
        r = strdup(trim(s + 1));
    }
    free(t);
    return r;
}

/* Whether a "key=value" line has this key (case-insensitive, as Win32); sets *value (malloc'd). */
static int key_is(const char *line, const char *key, char **value)
{
    char *t = strdup(line), *eq = strchr(t, '=');
    int hit = 0;
    if (eq)
    {
        *eq = 0;
        hit = strcasecmp(trim(t), key) == 0;
        if (hit && value)
        {
            char *v = trim(eq + 1);
            size_t n = strlen(v);
            if (n >= 2 && (v[0] == '"' || v[0] == '\'') && v[n - 1] == v[0])
            {
                v[n - 1] = 0;
                v++;
            }
            *value = strdup(v);
        }
    }
    free(t);
    return hit;
}

/* Finds section app: *start = line after its header, *end = next header (or count). */
static int find_section(const Lines *l, const char *app, int *start, int *end)
{
    int i, found = -1;
    for (i = 0; i < l->count; i++)
    {
        char *s = section_of(l->line[i]);
        if (s && found >= 0)
        {
            free(s);
            break;
        }
        if (s && strcasecmp(s, app) == 0)
            found = i;
        free(s);
    }
    if (found < 0)
        return 0;
    *start = found + 1;
    *end = i;
    return 1;
}

/* Listing names (NULL section or key) is not supported: the program always names both. */
API int GetPrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *def,
                                 WCHAR *ret, int size, const WCHAR *file)
{
    static const WCHAR empty[1] = { 0 };
    char *path = file_path(file), *a = app ? to_utf8(app) : NULL, *k = key ? to_utf8(key) : NULL;
    char *value = NULL;
    int start, end, n;
    pthread_mutex_lock(&ini_lock);
    Lines l = read_lines(path);
    if (a && k && find_section(&l, a, &start, &end))
        for (int i = start; i < end && !value; i++)
            key_is(l.line[i], k, &value);
    free_lines(&l);
    pthread_mutex_unlock(&ini_lock);
    if (value)
        n = copy_utf16(value, ret, size);
    else
    {
        char *d = to_utf8(def ? def : empty);
        n = copy_utf16(d, ret, size);
        free(d);
    }
    free(value);
    free(path);
    free(a);
    free(k);
    return n;
}

/* Sets key=val in section app, keeping the file's other lines and order.
   Creates the file when it does not exist. */
API int WritePrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *val,
                                   const WCHAR *file)
{
    char *path, *a, *k, *entry = NULL;
    int start, end, i, at = -1, ok = 1, changed = 1;
    if (!app || !file)
        return 0;
    path = file_path(file);
    a = to_utf8(app);
    k = key ? to_utf8(key) : NULL;
    if (k && val)
    {
        char *v = to_utf8(val);
        entry = malloc(strlen(k) + strlen(v) + 2);
        sprintf(entry, "%s=%s", k, v);
        free(v);
    }
    pthread_mutex_lock(&ini_lock);
    Lines l = read_lines(path);
    int has = find_section(&l, a, &start, &end);
    if (!has && entry)
    {
        l.line = realloc(l.line, (l.count + 2) * sizeof(char *));
        l.line[l.count] = malloc(strlen(a) + 3);
        sprintf(l.line[l.count], "[%s]", a);
        l.line[l.count + 1] = entry;
        l.count += 2;
        entry = NULL;
    }
    else if (!entry)
        changed = 0;
    else
    {
        for (i = start; i < end && at < 0; i++)
            if (key_is(l.line[i], k, NULL))
                at = i;
        if (at >= 0)
        {
            free(l.line[at]);
            l.line[at] = entry;
            entry = NULL;
        }
        else
        {
            /* after the section's last non-blank line */
            for (at = end; at > start && l.line[at - 1][strspn(l.line[at - 1], " \t")] == 0; at--)
                ;
            l.line = realloc(l.line, (l.count + 1) * sizeof(char *));
            memmove(l.line + at + 1, l.line + at, (l.count - at) * sizeof(char *));
            l.line[at] = entry;
            l.count++;
            entry = NULL;
        }
    }
    if (changed)
    {
        FILE *f = fopen(path, "wb");
        if (f)
        {
            for (i = 0; i < l.count; i++)
                fprintf(f, "%s\n", l.line[i]);
            ok = fclose(f) == 0;
        }
        else
            ok = 0;
    }
    free_lines(&l);
    pthread_mutex_unlock(&ini_lock);
    free(entry);
    free(path);
    free(a);
    free(k);
    return ok;
}

/* ---- kernel32: memory ---- */

API void *LocalAlloc(unsigned int flags, unsigned int bytes)
{
    return (flags & 0x40) ? calloc(1, bytes ? bytes : 1) : malloc(bytes ? bytes : 1);
}

API void *LocalFree(void *mem)
{
    free(mem);
    return NULL;
}

/* ---- user32 ---- */

/* Mono's text boxes draw their own caret; there is no system caret here to hide. */
API int HideCaret(void *hwnd)
{
    (void)hwnd;
    return 1;
}

/* Under Mono a P/Invoke message reaches no window, and no other process can be reached here:
   the message is not delivered, and 0 ("not handled") is returned. */
API intptr_t SendMessageW(void *hwnd, unsigned int msg, intptr_t wparam, void *lparam)
{
    (void)hwnd, (void)msg, (void)wparam, (void)lparam;
    return 0;
}

/* ---- user32/gdi32: device contexts and DIB sections ---- */

enum { WINDOW_DC = 0x5a564443, MEMORY_DC, DIB };

typedef struct Bitmap
{
    int type;
    int width, height, bpp, stride, topdown;
    unsigned char *bits;
    struct Dc *dc; /* the DC it is selected into */
} Bitmap;

typedef struct Dc
{
    int type;
    Window window;
    Bitmap *selected;
} Dc;

/* A new memory DC holds this 1x1 stock bitmap, as Win32's does; it is never deleted. */
static Bitmap stock_bitmap = { DIB, 1, 1, 32, 4, 1, NULL, NULL };

API void *GetWindowDC(void *hwnd)
{
    Dc *dc = calloc(1, sizeof(Dc));
    dc->type = WINDOW_DC;
    dc->window = (Window)hwnd;
    return dc;
}

API int ReleaseDC(void *hwnd, Dc *dc)
{
    (void)hwnd;
    if (!dc || dc->type != WINDOW_DC)
        return 0;
    dc->type = 0;
    free(dc);
    return 1;
}

API void *CreateCompatibleDC(void *hdc)
{
    (void)hdc;
    Dc *dc = calloc(1, sizeof(Dc));
    dc->type = MEMORY_DC;
    dc->selected = &stock_bitmap;
    return dc;
}

API int DeleteDC(Dc *dc)
{
    if (!dc || dc->type != MEMORY_DC)
        return 0;
    if (dc->selected)
        dc->selected->dc = NULL;
    dc->type = 0;
    free(dc);
    return 1;
}

typedef struct
{
    uint32_t biSize;
    int32_t biWidth, biHeight;
    uint16_t biPlanes, biBitCount;
    uint32_t biCompression, biSizeImage;
    int32_t biXPelsPerMeter, biYPelsPerMeter;
    uint32_t biClrUsed, biClrImportant;
} BitmapInfoHeader;

/* 24 or 32 bits per pixel, BI_RGB; rows 4-byte aligned, top-down when biHeight < 0. */
API void *CreateDIBSection(void *hdc, const BitmapInfoHeader *bmi, unsigned int usage, void **bits,
                           void *section, uint32_t offset)
{
    (void)hdc, (void)usage, (void)offset;
    if (bits)
        *bits = NULL;
    if (!bmi || section || bmi->biWidth <= 0 || bmi->biHeight == 0 || bmi->biCompression != 0 ||
        (bmi->biBitCount != 24 && bmi->biBitCount != 32))
        return NULL;
    Bitmap *b = calloc(1, sizeof(Bitmap));
    b->type = DIB;
    b->width = bmi->biWidth;
    b->topdown = bmi->biHeight < 0;
    b->height = b->topdown ? -bmi->biHeight : bmi->biHeight;
    b->bpp = bmi->biBitCount;
    b->stride = (b->width * b->bpp + 31) / 32 * 4;
    b->bits = calloc((size_t)b->stride * b->height, 1);
    if (!b->bits)
    {
        free(b);
        return NULL;
    }
    if (bits)
        *bits = b->bits;
    return b;
}

API void *SelectObject(Dc *dc, Bitmap *obj)
{
    if (!dc || dc->type != MEMORY_DC || !obj || obj->type != DIB || (obj->dc && obj->dc != dc))
        return NULL;
    Bitmap *old = dc->selected;
    old->dc = NULL;
    obj->dc = dc;
    dc->selected = obj;
    return old;
}

/* Fails, as Win32 does, for a bitmap still selected into a DC. */
API int DeleteObject(Bitmap *obj)
{
    if (obj == &stock_bitmap)
        return 1;
    if (!obj || obj->type != DIB || obj->dc)
        return 0;
    obj->type = 0;
    free(obj->bits);
    free(obj);
    return 1;
}

static unsigned char *pixel(Bitmap *b, int x, int y)
{
    int row = b->topdown ? y : b->height - 1 - y;
    return b->bits + (size_t)row * b->stride + (size_t)x * (b->bpp / 8);
}

/* ---- BitBlt: the X server reads ---- */

static Display *display;
static int x_failed;
static XErrorHandler previous_handler;

/* Records an error on this library's connection instead of letting Xlib end the process. */
static int on_x_error(Display *d, XErrorEvent *e)
{
    if (d == display)
    {
        x_failed = 1;
        return 0;
    }
    return previous_handler ? previous_handler(d, e) : 0;
}

/* Opens this library's X connection ($DISPLAY) as the library is loaded, before the program's
   windows are painted, and asks the server to keep each top-level window's contents in a pixmap
   of its own (Composite, automatic: the screen looks the same). XGetImage then reads a window's
   own pixels even where another window, such as a floating tool bar, covers it, as BitBlt from a
   window DC does on Windows. */
__attribute__((constructor)) static void open_display(void)
{
    int event, error;
    if (display || !(display = XOpenDisplay(NULL)))
        return;
    if (XCompositeQueryExtension(display, &event, &error))
    {
        previous_handler = XSetErrorHandler(on_x_error);
        XCompositeRedirectSubwindows(display, DefaultRootWindow(display), CompositeRedirectAutomatic);
        XSync(display, False);
        XSetErrorHandler(previous_handler);
    }
}

/* 8-bit channel value of a pixel under a visual's mask. */
static int channel(unsigned long p, unsigned long mask)
{
    int shift = 0, bits = 0;
    if (!mask)
        return 0;
    while (!(mask >> shift & 1))
        shift++;
    while (mask >> (shift + bits) & 1)
        bits++;
    unsigned long v = (p & mask) >> shift;
    return bits >= 8 ? (int)(v >> (bits - 8)) : (int)(v * 255 / ((1UL << bits) - 1));
}

static int intersect(int *x, int *y, int *w, int *h, int left, int top, int right, int bottom)
{
    int x2 = *x + *w < right ? *x + *w : right, y2 = *y + *h < bottom ? *y + *h : bottom;
    *x = *x > left ? *x : left;
    *y = *y > top ? *y : top;
    *w = x2 - *x;
    *h = y2 - *y;
    return *w > 0 && *h > 0;
}

/* Copies the window's rectangle (sx, sy, w, h) to (x, y) of dst; the part of the rectangle
   outside the window or the screen is left as it was. */
static int blt_from_window(Bitmap *dst, int x, int y, int w, int h, Window win, int sx, int sy)
{
    static pthread_mutex_t x_lock = PTHREAD_MUTEX_INITIALIZER;
    XWindowAttributes attr;
    XImage *img = NULL;
    Window child;
    int rx, ry, ok = 0;
    pthread_mutex_lock(&x_lock);
    open_display();
    if (!display)
    {
        pthread_mutex_unlock(&x_lock);
        return 0;
    }
    previous_handler = XSetErrorHandler(on_x_error);
    x_failed = 0;
    if (XGetWindowAttributes(display, win, &attr) && !x_failed && attr.map_state == IsViewable &&
        XTranslateCoordinates(display, win, attr.root, 0, 0, &rx, &ry, &child) && !x_failed)
    {
        int cx = sx, cy = sy, cw = w, ch = h;
        ok = 1;
        /* XGetImage wants a rectangle inside the window and on the screen */
        if (intersect(&cx, &cy, &cw, &ch, 0, 0, attr.width, attr.height) &&
            intersect(&cx, &cy, &cw, &ch, -rx, -ry, WidthOfScreen(attr.screen) - rx,
                      HeightOfScreen(attr.screen) - ry) &&
            intersect(&cx, &cy, &cw, &ch, sx - x, sy - y, sx - x + dst->width, sy - y + dst->height))
        {
            img = XGetImage(display, win, cx, cy, cw, ch, AllPlanes, ZPixmap);
            XSync(display, False);
            if (!img || x_failed)
                ok = 0;
            else
                for (int j = 0; j < ch; j++)
                    for (int i = 0; i < cw; i++)
                    {
                        unsigned long p = XGetPixel(img, i, j);
                        unsigned char *d = pixel(dst, x + cx - sx + i, y + cy - sy + j);
                        d[0] = channel(p, img->blue_mask);
                        d[1] = channel(p, img->green_mask);
                        d[2] = channel(p, img->red_mask);
                        if (dst->bpp == 32)
                            d[3] = 0xFF;
                    }
            if (img)
                XDestroyImage(img);
        }
    }
    XSync(display, False);
    XSetErrorHandler(previous_handler);
    pthread_mutex_unlock(&x_lock);
    return ok && !x_failed;
}

#define SRCCOPY 0x00CC0020

/* Only SRCCOPY (CAPTUREBLT / NOMIRRORBITMAP flags ignored), into a memory DC's DIB section. */
API int BitBlt(Dc *dest, int x, int y, int w, int h, Dc *src, int sx, int sy, uint32_t rop)
{
    if ((rop & 0x00FFFFFF) != SRCCOPY || !dest || dest->type != MEMORY_DC || !src ||
        dest->selected == &stock_bitmap)
        return 0;
    if (src->type == WINDOW_DC)
        return blt_from_window(dest->selected, x, y, w, h, src->window, sx, sy);
    return 0;
}
