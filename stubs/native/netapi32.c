/*
 * Stand-in for the two functions of Windows' netapi32 that WinGroupsUsers calls, which Mono on
 * Linux lacks. NetWkstaGetInfo at level 100 answers with this machine's host name and its domain
 * name (getdomainname); where the machine has none, it fails, as on a computer in no domain.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define PLATFORM_ID_NT 500
#define ERROR_INVALID_LEVEL 124
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_NO_SUCH_DOMAIN 1355

typedef struct {
    uint32_t wki100_platform_id;
    uint16_t *wki100_computername;
    uint16_t *wki100_langroup;
    uint32_t wki100_ver_major;
    uint32_t wki100_ver_minor;
} WKSTA_INFO_100;

/* Copies 8-bit text to UTF-16 at out; returns the first unit after its NUL. */
static uint16_t *widen(const char *s, uint16_t *out)
{
    while (*s) *out++ = (unsigned char)*s++;
    *out++ = 0;
    return out;
}

int NetWkstaGetInfo(const void *server, uint32_t level, void **info)
{
    char host[256] = "", domain[256] = "";
    (void)server;
    *info = NULL;
    if (level != 100) return ERROR_INVALID_LEVEL;
    gethostname(host, sizeof host - 1);
    if (getdomainname(domain, sizeof domain - 1) != 0 || !domain[0] || strcmp(domain, "(none)") == 0)
        return ERROR_NO_SUCH_DOMAIN;
    WKSTA_INFO_100 *w = calloc(1, sizeof *w + (strlen(host) + strlen(domain) + 2) * sizeof(uint16_t));
    if (!w) return ERROR_NOT_ENOUGH_MEMORY;
    w->wki100_platform_id = PLATFORM_ID_NT;
    w->wki100_computername = (uint16_t *)(w + 1);
    w->wki100_langroup = widen(host, w->wki100_computername);
    widen(domain, w->wki100_langroup);
    *info = w;
    return 0;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}
