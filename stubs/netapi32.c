/*
 * Stand-in for Windows's netapi32.dll on Linux: exports the four calls that the NETAPI32 class
 * declares and answers them for this machine alone. The shares and the workgroup come from a
 * Samba config file (SMB_CONF_PATH, else /etc/samba/smb.conf); the name and version from the
 * host name and uname. It is not Windows's network services: no other server is known.
 * Mono, asked for "netapi32.dll", loads libnetapi32.so from the assembly's folder.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <unistd.h>
#include <sys/utsname.h>
#include "utf16.h"

#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_BAD_NETPATH 53
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_LEVEL 124
#define PLATFORM_ID_NT 500
#define STYPE_DISKTREE 0
#define STYPE_PRINTQ 1
#define STYPE_IPC 3
#define STYPE_SPECIAL 0x80000000u
/* SV_TYPE_WORKSTATION | SV_TYPE_SERVER | SV_TYPE_SERVER_UNIX */
#define SV_TYPE_THIS_MACHINE 0x00000803u

typedef struct { WCHAR *shi0_netname; } SHARE_INFO_0;
typedef struct { WCHAR *shi1_netname; unsigned int shi1_type; WCHAR *shi1_remark; } SHARE_INFO_1;
typedef struct { unsigned int sv100_platform_id; WCHAR *sv100_name; } SERVER_INFO_100;
typedef struct {
	unsigned int sv101_platform_id;
	WCHAR *sv101_name;
	unsigned int sv101_version_major, sv101_version_minor, sv101_type;
	WCHAR *sv101_comment;
} SERVER_INFO_101;
typedef struct {
	unsigned int wki100_platform_id;
	WCHAR *wki100_computername, *wki100_langroup;
	unsigned int wki100_ver_major, wki100_ver_minor;
} WKSTA_INFO_100;

typedef struct { char name[256], remark[256]; unsigned int type; } SHARE;
typedef struct { char workgroup[256]; int count; SHARE *shares; } CONF;

/* Every buffer handed out, so that NetApiBufferFree frees only those. */
struct block { struct block *next; void *align; };
static struct block *blocks;

static void *alloc_block(size_t size)
{
	struct block *b = calloc(1, sizeof *b + size);
	if (!b)
		return NULL;
	b->next = blocks;
	blocks = b;
	return b + 1;
}

/* Copies s as UTF-16 to *pos and moves *pos past it. */
static WCHAR *put(char **pos, const char *s)
{
	WCHAR *w = (WCHAR *)*pos;
	int n = to_utf16((const unsigned char *)s, 1, w, strlen(s));
	w[n] = 0;
	*pos += (n + 1) * sizeof(WCHAR);
	return w;
}

/* Room for s as UTF-16: never more units than UTF-8 bytes. */
static size_t room(const char *s)
{
	return (strlen(s) + 1) * sizeof(WCHAR);
}

static void narrow(const WCHAR *w, char *out, int max)
{
	int n = 0;
	for (; w && w[n] && n < max - 1; n++)
		out[n] = w[n] < 128 ? w[n] : '?';
	out[n] = 0;
}

static char *trim(char *s)
{
	char *end = s + strlen(s);
	while (isspace((unsigned char)*s)) s++;
	while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
	return s;
}

static void add_share(CONF *c, const char *name, unsigned int type, const char *remark)
{
	SHARE *s = realloc(c->shares, (c->count + 1) * sizeof *s);
	if (!s)
		return;
	c->shares = s;
	s += c->count++;
	snprintf(s->name, sizeof s->name, "%s", name);
	snprintf(s->remark, sizeof s->remark, "%s", remark);
	s->type = type;
}

/* The workgroup and the shares of the Samba config, in file order, then IPC$. */
static void read_conf(CONF *c)
{
	const char *path = getenv("SMB_CONF_PATH");
	char line[1024], *s, *value;
	SHARE *share = NULL;
	FILE *f = fopen(path ? path : "/etc/samba/smb.conf", "r");

	strcpy(c->workgroup, "WORKGROUP");
	c->count = 0;
	c->shares = NULL;
	while (f && fgets(line, sizeof line, f)) {
		s = trim(line);
		if (*s == '[' && (value = strchr(s, ']'))) {
			*value = 0;
			s = trim(s + 1);
			share = NULL;
			if (strcasecmp(s, "global") != 0) {
				add_share(c, s, strcasecmp(s, "printers") ? STYPE_DISKTREE : STYPE_PRINTQ, "");
				share = c->shares + c->count - 1;
			}
		} else if (*s != '#' && *s != ';' && (value = strchr(s, '='))) {
			*value = 0;
			s = trim(s);
			value = trim(value + 1);
			if (!share && !strcasecmp(s, "workgroup"))
				snprintf(c->workgroup, sizeof c->workgroup, "%s", value);
			else if (share && !strcasecmp(s, "comment"))
				snprintf(share->remark, sizeof share->remark, "%s", value);
			else if (share && !strcasecmp(s, "printable")
					&& (!strcasecmp(value, "yes") || !strcasecmp(value, "true") || !strcmp(value, "1")))
				share->type = STYPE_PRINTQ;
		}
	}
	if (f)
		fclose(f);
	add_share(c, "IPC$", STYPE_IPC | STYPE_SPECIAL, "IPC Service");
}

/* This host's name up to its first dot, in upper case. */
static void computer_name(char *name, int max)
{
	int n;
	gethostname(name, max);
	name[max - 1] = 0;
	name[strcspn(name, ".")] = 0;
	for (n = 0; name[n]; n++)
		name[n] = toupper((unsigned char)name[n]);
}

/* NULL, empty, this host's name or localhost, with or without a leading \\, is this machine. */
static int is_this_machine(const WCHAR *servername)
{
	char name[256], host[256];

	if (servername && servername[0] == '\\' && servername[1] == '\\')
		servername += 2;
	narrow(servername, name, sizeof name);
	gethostname(host, sizeof host);
	host[sizeof host - 1] = 0;
	if (!name[0] || !strcasecmp(name, "localhost") || !strcasecmp(name, host))
		return 1;
	computer_name(host, sizeof host);
	return !strcasecmp(name, host);
}

/* The kernel release's first two numbers. */
static void version(unsigned int *major, unsigned int *minor)
{
	struct utsname u;
	*major = *minor = 0;
	if (uname(&u) == 0)
		sscanf(u.release, "%u.%u", major, minor);
}

unsigned int NetWkstaGetInfo(const WCHAR *servername, unsigned int level, void **bufptr)
{
	CONF c;
	char name[256], *pos;
	WKSTA_INFO_100 *w;

	*bufptr = NULL;
	if (!is_this_machine(servername))
		return ERROR_BAD_NETPATH;
	if (level != 100)
		return ERROR_INVALID_LEVEL;
	read_conf(&c);
	free(c.shares);
	computer_name(name, sizeof name);
	if (!(w = alloc_block(sizeof *w + room(name) + room(c.workgroup))))
		return ERROR_NOT_ENOUGH_MEMORY;
	pos = (char *)(w + 1);
	w->wki100_platform_id = PLATFORM_ID_NT;
	w->wki100_computername = put(&pos, name);
	w->wki100_langroup = put(&pos, c.workgroup);
	version(&w->wki100_ver_major, &w->wki100_ver_minor);
	*bufptr = w;
	return 0;
}

unsigned int NetShareEnum(const WCHAR *servername, unsigned int level, void **bufptr, unsigned int prefmaxlen,
	unsigned int *entriesread, unsigned int *totalentries, unsigned int *resume_handle)
{
	CONF c;
	size_t size;
	char *pos;
	int i;
	SHARE_INFO_0 *info0;
	SHARE_INFO_1 *info1;

	*bufptr = NULL;
	*entriesread = *totalentries = 0;
	if (!is_this_machine(servername))
		return ERROR_BAD_NETPATH;
	if (level > 1)
		return ERROR_INVALID_LEVEL;
	read_conf(&c);
	size = c.count * (level ? sizeof *info1 : sizeof *info0);
	for (i = 0; i < c.count; i++)
		size += room(c.shares[i].name) + (level ? room(c.shares[i].remark) : 0);
	if (!(info0 = alloc_block(size))) {
		free(c.shares);
		return ERROR_NOT_ENOUGH_MEMORY;
	}
	info1 = (SHARE_INFO_1 *)info0;
	pos = level ? (char *)(info1 + c.count) : (char *)(info0 + c.count);
	for (i = 0; i < c.count; i++) {
		if (level == 0) {
			info0[i].shi0_netname = put(&pos, c.shares[i].name);
		} else {
			info1[i].shi1_netname = put(&pos, c.shares[i].name);
			info1[i].shi1_type = c.shares[i].type;
			info1[i].shi1_remark = put(&pos, c.shares[i].remark);
		}
	}
	*bufptr = info0;
	*entriesread = *totalentries = c.count;
	if (resume_handle)
		*resume_handle = 0;
	free(c.shares);
	return 0;
}

unsigned int NetServerEnum(const WCHAR *servername, unsigned int level, void **bufptr, unsigned int prefmaxlen,
	unsigned int *entriesread, unsigned int *totalentries, unsigned int servertype, const WCHAR *domain,
	unsigned int *resume_handle)
{
	CONF c;
	char name[256], asked[256], *pos;
	SERVER_INFO_101 *info101;
	SERVER_INFO_100 *info100;

	*bufptr = NULL;
	*entriesread = *totalentries = 0;
	if (!is_this_machine(servername))
		return ERROR_BAD_NETPATH;
	if (level != 100 && level != 101)
		return ERROR_INVALID_LEVEL;
	read_conf(&c);
	free(c.shares);
	narrow(domain, asked, sizeof asked);
	if (resume_handle)
		*resume_handle = 0;
	if (!(servertype & SV_TYPE_THIS_MACHINE) || (asked[0] && strcasecmp(asked, c.workgroup)))
		return 0;
	computer_name(name, sizeof name);
	if (level == 100) {
		if (!(info100 = alloc_block(sizeof *info100 + room(name))))
			return ERROR_NOT_ENOUGH_MEMORY;
		pos = (char *)(info100 + 1);
		info100->sv100_platform_id = PLATFORM_ID_NT;
		info100->sv100_name = put(&pos, name);
		*bufptr = info100;
	} else {
		if (!(info101 = alloc_block(sizeof *info101 + room(name) + room(""))))
			return ERROR_NOT_ENOUGH_MEMORY;
		pos = (char *)(info101 + 1);
		info101->sv101_platform_id = PLATFORM_ID_NT;
		info101->sv101_name = put(&pos, name);
		version(&info101->sv101_version_major, &info101->sv101_version_minor);
		info101->sv101_type = SV_TYPE_THIS_MACHINE;
		info101->sv101_comment = put(&pos, "");
		*bufptr = info101;
	}
	*entriesread = *totalentries = 1;
	return 0;
}

unsigned int NetApiBufferFree(void *Buffer)
{
	struct block **p, *b;

	if (!Buffer)
		return 0;
	for (p = &blocks; *p; p = &(*p)->next) {
		if ((void *)(*p + 1) == Buffer) {
			b = *p;
			*p = b->next;
			free(b);
			return 0;
		}
	}
	return ERROR_INVALID_PARAMETER;
}
