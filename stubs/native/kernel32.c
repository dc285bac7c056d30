/*
 * Stand-in for the four INI-file ("private profile") functions of Windows' kernel32, which Mono on
 * Linux lacks. Mono loads DllImport("kernel32") from this libkernel32.so beside the assembly and
 * passes strings as pointers to their UTF-16 characters. Section and key names match without
 * regard to case; a file that begins with a UTF-16LE byte order mark is read and written as
 * UTF-16LE, any other as 8-bit text.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wc;

typedef struct { wc *text; size_t len; } line_t;
typedef struct { line_t *lines; size_t count, cap; int unicode; } ini_t;

static size_t wlen(const wc *s) { size_t n = 0; while (s[n]) n++; return n; }
static wc lower(wc c) { return (c >= 'A' && c <= 'Z') ? (wc)(c + 32) : c; }
static int blank(wc c) { return c == ' ' || c == '\t' || c == '\r'; }

static int same(const wc *a, size_t alen, const wc *b)
{
    if (alen != wlen(b)) return 0;
    for (size_t i = 0; i < alen; i++)
        if (lower(a[i]) != lower(b[i])) return 0;
    return 1;
}

static void trim(const wc **s, size_t *n)
{
    while (*n && blank(**s)) { (*s)++; (*n)--; }
    while (*n && blank((*s)[*n - 1])) (*n)--;
}

static void insert_line(ini_t *ini, size_t at, const wc *text, size_t len)
{
    if (ini->count == ini->cap) {
        ini->cap = ini->cap ? ini->cap * 2 : 16;
        ini->lines = realloc(ini->lines, ini->cap * sizeof(line_t));
    }
    memmove(ini->lines + at + 1, ini->lines + at, (ini->count - at) * sizeof(line_t));
    line_t *l = &ini->lines[at];
    l->text = malloc((len + 1) * sizeof(wc));
    memcpy(l->text, text, len * sizeof(wc));
    l->text[len] = 0;
    l->len = len;
    ini->count++;
}

static void remove_lines(ini_t *ini, size_t from, size_t to)
{
    for (size_t i = from; i < to; i++) free(ini->lines[i].text);
    memmove(ini->lines + from, ini->lines + to, (ini->count - to) * sizeof(line_t));
    ini->count -= to - from;
}

static void release(ini_t *ini)
{
    remove_lines(ini, 0, ini->count);
    free(ini->lines);
}

/* UTF-16 file name to the UTF-8 that fopen takes. */
static char *path_of(const wc *file)
{
    size_t n = wlen(file);
    char *p = malloc(n * 3 + 1), *o = p;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = file[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (file[++i] - 0xDC00);
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | ((c >> 6) & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xF0 | c >> 18); *o++ = (char)(0x80 | ((c >> 12) & 0x3F)); *o++ = (char)(0x80 | ((c >> 6) & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return p;
}

/* Reads the file into lines; a missing file reads as empty. */
static void load(ini_t *ini, const wc *file)
{
    memset(ini, 0, sizeof(*ini));
    char *path = path_of(file);
    FILE *f = fopen(path, "rb");
    free(path);
    if (!f) return;
    size_t n = 0, cap = 4096;
    unsigned char *b = malloc(cap);
    for (size_t r; (r = fread(b + n, 1, cap - n, f)) > 0; ) {
        n += r;
        if (n == cap) b = realloc(b, cap *= 2);
    }
    fclose(f);
    ini->unicode = n >= 2 && b[0] == 0xFF && b[1] == 0xFE;
    size_t units = ini->unicode ? (n - 2) / 2 : n;
    wc *text = malloc((units + 1) * sizeof(wc));
    for (size_t i = 0; i < units; i++)
        text[i] = ini->unicode ? (wc)(b[2 + 2 * i] | b[3 + 2 * i] << 8) : b[i];
    free(b);
    size_t start = 0;
    for (size_t i = 0; i <= units; i++) {
        if (i == units || text[i] == '\n') {
            size_t len = i - start;
            if (len && text[start + len - 1] == '\r') len--;
            if (i < units || len) insert_line(ini, ini->count, text + start, len);
            start = i + 1;
        }
    }
    free(text);
}

/* Writes the lines back in the file's encoding; 0 with errno set when it can't be written. */
static int save(ini_t *ini, const wc *file)
{
    char *path = path_of(file);
    FILE *f = fopen(path, "wb");
    free(path);
    if (!f) { release(ini); return 0; }
    if (ini->unicode) fwrite("\xFF\xFE", 1, 2, f);
    for (size_t i = 0; i < ini->count; i++) {
        line_t *l = &ini->lines[i];
        for (size_t j = 0; j <= l->len + 1; j++) {
            wc c = j < l->len ? l->text[j] : (j == l->len ? '\r' : '\n');
            if (ini->unicode) { fputc(c & 0xFF, f); fputc(c >> 8, f); }
            else fputc(c < 0x100 ? c : '?', f);
        }
    }
    int ok = fclose(f) == 0;
    release(ini);
    return ok;
}

/* A section header: its trimmed name. */
static int section_of(const line_t *l, const wc **name, size_t *len)
{
    const wc *s = l->text;
    size_t n = l->len;
    trim(&s, &n);
    if (!n || s[0] != '[') return 0;
    size_t end = 1;
    while (end < n && s[end] != ']') end++;
    *name = s + 1;
    *len = end - 1;
    trim(name, len);
    return 1;
}

/* A "key=value" line: its trimmed key and value. */
static int key_of(const line_t *l, const wc **key, size_t *klen, const wc **val, size_t *vlen)
{
    const wc *s = l->text;
    size_t n = l->len;
    trim(&s, &n);
    if (!n || s[0] == ';' || s[0] == '#' || s[0] == '[') return 0;
    size_t eq = 0;
    while (eq < n && s[eq] != '=') eq++;
    if (eq == n) return 0;
    *key = s; *klen = eq; trim(key, klen);
    *val = s + eq + 1; *vlen = n - eq - 1; trim(val, vlen);
    return 1;
}

static long find_section(ini_t *ini, const wc *app)
{
    const wc *name; size_t len;
    for (size_t i = 0; i < ini->count; i++)
        if (section_of(&ini->lines[i], &name, &len) && same(name, len, app)) return (long)i;
    return -1;
}

static size_t section_end(ini_t *ini, size_t header)
{
    const wc *name; size_t len;
    size_t i = header + 1;
    while (i < ini->count && !section_of(&ini->lines[i], &name, &len)) i++;
    return i;
}

static long find_key(ini_t *ini, size_t header, const wc *key)
{
    const wc *k, *v; size_t kl, vl;
    for (size_t i = header + 1, end = section_end(ini, header); i < end; i++)
        if (key_of(&ini->lines[i], &k, &kl, &v, &vl) && same(k, kl, key)) return (long)i;
    return -1;
}

/* A growing buffer of NUL-separated strings. */
typedef struct { wc *data; size_t len, cap; } list_t;

static void append(list_t *list, const wc *s, size_t n, int nul)
{
    if (list->len + n + 1 > list->cap) {
        list->cap = (list->len + n + 1) * 2;
        list->data = realloc(list->data, list->cap * sizeof(wc));
    }
    memcpy(list->data + list->len, s, n * sizeof(wc));
    list->len += n;
    if (nul) list->data[list->len++] = 0;
}

/* Appends a "[app]" header; returns its line. */
static long add_section(ini_t *ini, const wc *app)
{
    list_t h = {0};
    append(&h, (const wc *)u"[", 1, 0);
    append(&h, app, wlen(app), 0);
    append(&h, (const wc *)u"]", 1, 0);
    insert_line(ini, ini->count, h.data, h.len);
    free(h.data);
    return (long)ini->count - 1;
}

/* Copies a list with one more NUL at its end; a list cut short returns size - 2. */
static int put_list(list_t *list, wc *ret, int size)
{
    int result;
    if (size < 2) { if (size == 1) ret[0] = 0; result = 0; }
    else if (list->len + 1 <= (size_t)size) {
        if (list->len) memcpy(ret, list->data, list->len * sizeof(wc));
        ret[list->len] = 0;
        if (!list->len) ret[1] = 0;
        result = (int)list->len;
    } else {
        memcpy(ret, list->data, (size - 2) * sizeof(wc));
        ret[size - 2] = ret[size - 1] = 0;
        result = size - 2;
    }
    free(list->data);
    return result;
}

int GetPrivateProfileStringW(const wc *app, const wc *key, const wc *def, wc *ret, int size, const wc *file)
{
    ini_t ini;
    load(&ini, file);
    if (!app || !key) {
        list_t list = {0};
        const wc *name, *val; size_t len, vlen;
        long header = app ? find_section(&ini, app) : -1;
        if (!app) {
            for (size_t i = 0; i < ini.count; i++)
                if (section_of(&ini.lines[i], &name, &len)) append(&list, name, len, 1);
        } else if (header >= 0) {
            for (size_t i = header + 1, end = section_end(&ini, header); i < end; i++)
                if (key_of(&ini.lines[i], &name, &len, &val, &vlen)) append(&list, name, len, 1);
        }
        release(&ini);
        return put_list(&list, ret, size);
    }
    const wc *val = def ? def : (const wc *)u"";
    size_t len = wlen(val);
    const wc *k; size_t kl;
    long header = find_section(&ini, app);
    long at = header >= 0 ? find_key(&ini, header, key) : -1;
    if (at >= 0) key_of(&ini.lines[at], &k, &kl, &val, &len);
    int result = 0;
    if (size > 0) {
        if (len + 1 > (size_t)size) len = size - 1;
        memcpy(ret, val, len * sizeof(wc));
        ret[len] = 0;
        result = (int)len;
    }
    release(&ini);
    return result;
}

int WritePrivateProfileStringW(const wc *app, const wc *key, const wc *val, const wc *file)
{
    if (!app) { errno = EINVAL; return 0; }
    ini_t ini;
    load(&ini, file);
    long header = find_section(&ini, app);
    if (!key) {
        if (header >= 0) remove_lines(&ini, header, section_end(&ini, header));
        return save(&ini, file);
    }
    long at = header >= 0 ? find_key(&ini, header, key) : -1;
    if (!val) {
        if (at >= 0) remove_lines(&ini, at, at + 1);
        return save(&ini, file);
    }
    if (header < 0) header = add_section(&ini, app);
    list_t entry = {0};
    append(&entry, key, wlen(key), 0);
    append(&entry, (const wc *)u"=", 1, 0);
    append(&entry, val, wlen(val), 0);
    if (at >= 0) {
        remove_lines(&ini, at, at + 1);
    } else {
        /* after the section's last line that is not blank */
        at = (long)section_end(&ini, header);
        while (at > header + 1 && ini.lines[at - 1].len == 0) at--;
    }
    insert_line(&ini, at, entry.data, entry.len);
    free(entry.data);
    return save(&ini, file);
}

int GetPrivateProfileSectionW(const wc *app, wc *ret, int size, const wc *file)
{
    ini_t ini;
    load(&ini, file);
    list_t list = {0};
    long header = find_section(&ini, app);
    if (header >= 0) {
        const wc *k, *v; size_t kl, vl;
        for (size_t i = header + 1, end = section_end(&ini, header); i < end; i++)
            if (key_of(&ini.lines[i], &k, &kl, &v, &vl)) {
                append(&list, k, kl, 0);
                append(&list, (const wc *)u"=", 1, 0);
                append(&list, v, vl, 1);
            } else {
                /* as Windows does, comments and lines without "=" come back whole */
                k = ini.lines[i].text; kl = ini.lines[i].len; trim(&k, &kl);
                if (kl) append(&list, k, kl, 1);
            }
    }
    release(&ini);
    return put_list(&list, ret, size);
}

int WritePrivateProfileSectionW(const wc *app, const wc *entries, const wc *file)
{
    ini_t ini;
    load(&ini, file);
    long header = find_section(&ini, app);
    if (header >= 0) {
        remove_lines(&ini, header + 1, section_end(&ini, header));
    } else {
        header = add_section(&ini, app);
    }
    size_t at = header + 1;
    for (const wc *e = entries; e && *e; e += wlen(e) + 1)
        insert_line(&ini, at++, e, wlen(e));
    return save(&ini, file);
}
