/*
 * Stand-in for Windows CE's coredll.dll, built as libcoredll.so beside CymeLin.exe.
 * - Registry: the values the program keeps are held in the text file registry.txt beside this library, so they
 *   persist between runs and can be edited by hand:  [HKEY_CURRENT_USER\Software\Ralvato\CymeLin]  then lines
 *   "AcdCommand"=dword:00000004  or  "Language"=hex(1):65,00,6e,00,00,00  (type number, then the bytes).
 * - Window and GDI calls: there is no renderer behind them here; they are plain no-ops that succeed.
 * - CreateProcess / ShellExecuteEx: start the named program when it stands beside CymeLin.exe, else fail;
 *   ShellExecuteEx opens a web address with the browser stand-in IEXPLORE.EXE.
 *   They return no handles: CloseHandle has nothing to close.
 * - SHGetSpecialFolderPath: the folder that holds the program's folder.
 * Strings of the program's string parameters arrive as UTF-8 (Mono), those inside ShellExecuteEx's record as UTF-16.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <sys/stat.h>
#include <sys/wait.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234
#define REG_DWORD 4

typedef int BOOL;

/* ---- the program's folder ---- */
static void app_folder(char *buf, size_t len)
{
	Dl_info info;
	buf[0] = 0;
	if (dladdr((void *)app_folder, &info) && info.dli_fname) {
		snprintf(buf, len, "%s", info.dli_fname);
		char *slash = strrchr(buf, '/');
		if (slash) slash[1] = 0; else strcpy(buf, "./");
	}
}

/* ---- registry ---- */
#define MAX_KEYS 64
#define MAX_VALUES 256
typedef struct { char key[256]; char name[128]; uint32_t type; uint32_t size; unsigned char data[1024]; } RegValue;

static char g_keys[MAX_KEYS][256];   /* open handles: index + 1 */

static void reg_file(char *buf, size_t len)
{
	char dir[1024];
	app_folder(dir, sizeof dir);
	snprintf(buf, len, "%sregistry.txt", dir);
}

static int reg_load(RegValue *v, int max)
{
	char path[1100], line[4096], key[256] = "";
	int n = 0;
	reg_file(path, sizeof path);
	FILE *f = fopen(path, "r");
	if (!f) return 0;
	while (n < max && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == '[') {
			char *end = strchr(line, ']');
			if (end) { *end = 0; snprintf(key, sizeof key, "%s", line + 1); }
		} else if (line[0] == '"') {
			char *q = strchr(line + 1, '"');
			if (!q || q[1] != '=') continue;
			*q = 0;
			RegValue *r = &v[n];
			memset(r, 0, sizeof *r);
			snprintf(r->key, sizeof r->key, "%s", key);
			snprintf(r->name, sizeof r->name, "%s", line + 1);
			char *val = q + 2;
			if (strncmp(val, "dword:", 6) == 0) {
				uint32_t d = (uint32_t)strtoul(val + 6, NULL, 16);
				r->type = REG_DWORD; r->size = 4; memcpy(r->data, &d, 4);
			} else if (strncmp(val, "hex(", 4) == 0) {
				char *p = val + 4;
				r->type = (uint32_t)strtoul(p, &p, 10);
				p = strchr(p, ':');
				while (p && *++p && r->size < sizeof r->data) {
					r->data[r->size++] = (unsigned char)strtoul(p, &p, 16);
					if (*p != ',') break;
				}
			} else continue;
			n++;
		}
	}
	fclose(f);
	return n;
}

static void reg_save(RegValue *v, int n)
{
	char path[1100];
	reg_file(path, sizeof path);
	FILE *f = fopen(path, "w");
	if (!f) return;
	const char *last = NULL;
	for (int i = 0; i < n; i++) {
		if (!last || strcasecmp(last, v[i].key) != 0) { fprintf(f, "[%s]\n", v[i].key); last = v[i].key; }
		if (v[i].type == REG_DWORD) {
			uint32_t d; memcpy(&d, v[i].data, 4);
			fprintf(f, "\"%s\"=dword:%08x\n", v[i].name, d);
		} else {
			fprintf(f, "\"%s\"=hex(%u):", v[i].name, v[i].type);
			for (uint32_t b = 0; b < v[i].size; b++) fprintf(f, b ? ",%02x" : "%02x", v[i].data[b]);
			fprintf(f, "\n");
		}
	}
	fclose(f);
}

static const char *root_name(uint32_t hKey)
{
	switch (hKey) {
	case 0x80000000u: return "HKEY_CLASSES_ROOT";
	case 0x80000001u: return "HKEY_CURRENT_USER";
	case 0x80000002u: return "HKEY_LOCAL_MACHINE";
	case 0x80000003u: return "HKEY_USERS";
	}
	return NULL;
}

static const char *key_of(uint32_t hKey)
{
	const char *root = root_name(hKey);
	if (root) return root;
	if (hKey >= 1 && hKey <= MAX_KEYS && g_keys[hKey - 1][0]) return g_keys[hKey - 1];
	return NULL;
}

uint32_t RegCreateKeyEx(uint32_t hKey, const char *subKey, uint32_t reserved, const char *cls, uint32_t options,
                        uint32_t sam, uint32_t security, uint32_t *result, uint32_t *disposition)
{
	const char *parent = key_of(hKey);
	if (!parent) return ERROR_INVALID_HANDLE;
	while (subKey && *subKey == '\\') subKey++;
	for (int i = 0; i < MAX_KEYS; i++) {
		if (!g_keys[i][0]) {
			if (subKey && *subKey) snprintf(g_keys[i], sizeof g_keys[i], "%s\\%s", parent, subKey);
			else snprintf(g_keys[i], sizeof g_keys[i], "%s", parent);
			*result = (uint32_t)(i + 1);
			if (disposition) *disposition = 2; /* REG_OPENED_EXISTING_KEY */
			return ERROR_SUCCESS;
		}
	}
	return 1450; /* ERROR_NO_SYSTEM_RESOURCES */
}

uint32_t RegOpenKeyEx(uint32_t hKey, const char *subKey, uint32_t options, uint32_t sam, uint32_t *result)
{
	uint32_t disposition;
	return RegCreateKeyEx(hKey, subKey, 0, NULL, options, sam, 0, result, &disposition);
}

uint32_t RegCloseKey(uint32_t hKey)
{
	if (hKey < 1 || hKey > MAX_KEYS) return ERROR_INVALID_HANDLE;
	g_keys[hKey - 1][0] = 0;
	return ERROR_SUCCESS;
}

uint32_t RegQueryValueEx(uint32_t hKey, const char *name, uint32_t reserved, uint32_t *type, unsigned char *data, uint32_t *size)
{
	static RegValue v[MAX_VALUES];
	const char *key = key_of(hKey);
	if (!key) return ERROR_INVALID_HANDLE;
	int n = reg_load(v, MAX_VALUES);
	for (int i = 0; i < n; i++) {
		if (strcasecmp(v[i].key, key) == 0 && strcasecmp(v[i].name, name) == 0) {
			if (type) *type = v[i].type;
			if (data) {
				if (*size < v[i].size) { *size = v[i].size; return ERROR_MORE_DATA; }
				memcpy(data, v[i].data, v[i].size);
			}
			*size = v[i].size;
			return ERROR_SUCCESS;
		}
	}
	return ERROR_FILE_NOT_FOUND;
}

uint32_t RegSetValueEx(uint32_t hKey, const char *name, uint32_t reserved, uint32_t type, const unsigned char *data, uint32_t size)
{
	static RegValue v[MAX_VALUES + 1];
	const char *key = key_of(hKey);
	if (!key) return ERROR_INVALID_HANDLE;
	if (size > sizeof v[0].data) return 87; /* ERROR_INVALID_PARAMETER */
	int n = reg_load(v, MAX_VALUES), i;
	for (i = 0; i < n; i++)
		if (strcasecmp(v[i].key, key) == 0 && strcasecmp(v[i].name, name) == 0) break;
	if (i == n) {
		/* keep the values of one key together: insert after the key's last value */
		int at = n;
		for (int j = 0; j < n; j++) if (strcasecmp(v[j].key, key) == 0) at = j + 1;
		memmove(&v[at + 1], &v[at], (size_t)(n - at) * sizeof v[0]);
		i = at; n++;
		snprintf(v[i].key, sizeof v[i].key, "%s", key);
		snprintf(v[i].name, sizeof v[i].name, "%s", name);
	}
	v[i].type = type; v[i].size = size;
	memcpy(v[i].data, data, size);
	reg_save(v, n);
	return ERROR_SUCCESS;
}

/* ---- window and GDI calls: no renderer here ---- */
void *GetDC(void *hWnd) { return (void *)1; }
int ReleaseDC(void *hWnd, void *hDC) { return 1; }
void *SelectObject(void *hDC, void *obj) { return (void *)1; }
void *DeleteObject(void *obj) { return (void *)1; }
void *CreatePen(int style, int width, int color) { return (void *)1; }
void *CreateSolidBrush(int color) { return (void *)1; }
BOOL RoundRect(void *hdc, int l, int t, int r, int b, int w, int h) { return 1; }
BOOL Rectangle(void *hdc, int l, int t, int r, int b) { return 1; }
BOOL MoveWindow(void *hWnd, int x, int y, int w, int h, BOOL repaint) { return 1; }
uint32_t SetWindowLong(void *hWnd, int index, uint32_t value) { return 0; }
void *SetParent(void *child, void *parent) { return NULL; }
BOOL ShowWindow(void *hWnd, int cmd) { return 1; }
int DestroyWindow(void *hWnd) { return 1; }
void *SetFocus(void *hWnd) { return NULL; }
void *GetCapture(void) { return NULL; }
void *SetCapture(void *hWnd) { return NULL; }

/* ---- programs ---- */
/* the file name without quotes and without any Windows or Unix folder */
static int program_path(const char *file, char *path, size_t len)
{
	char name[512], dir[1024];
	snprintf(name, sizeof name, "%s", file);
	char *s = name, *e;
	while (*s == '"') s++;
	if ((e = strchr(s, '"'))) *e = 0;
	char *base = s;
	for (char *p = s; *p; p++) if (*p == '\\' || *p == '/') base = p + 1;
	app_folder(dir, sizeof dir);
	snprintf(path, len, "%s%s", dir, base);
	struct stat st;
	return *base && stat(path, &st) == 0 && (st.st_mode & S_IXUSR);
}

static BOOL start(const char *file, const char *args)
{
	char path[1600];
	if (!program_path(file, path, sizeof path)) return 0;
	/* started twice over, so that the program is not left waiting for it */
	pid_t pid = fork();
	if (pid < 0) return 0;
	if (pid == 0) {
		if (fork() == 0) {
			execl(path, path, args ? args : "", (char *)NULL);
			_exit(127);
		}
		_exit(0);
	}
	waitpid(pid, NULL, 0);
	return 1;
}

BOOL CreateProcess(const char *image, const char *cmdLine, void *psaProcess, void *psaThread, int inherit,
                   int flags, void *env, void *curDir, void *startInfo, void *processInfo)
{
	return start(image, cmdLine);
}

BOOL CloseHandle(void *handle) { return 1; }

typedef struct {
	uint32_t cbSize, fMask;
	void *hwnd;
	const uint16_t *lpVerb, *lpFile, *lpParameters, *lpDirectory;
	int32_t nShow;
	void *hInstApp, *lpIDList, *lpClass, *hkeyClass;
	uint32_t dwHotKey;
	void *hIcon, *hProcess;
} SHELLEXECUTEINFO;

static void utf16_to_utf8(const uint16_t *s, char *out, size_t len)
{
	size_t o = 0;
	for (; s && *s && o + 4 < len; s++) {
		uint32_t c = *s;
		if (c < 0x80) out[o++] = (char)c;
		else if (c < 0x800) { out[o++] = (char)(0xC0 | c >> 6); out[o++] = (char)(0x80 | (c & 0x3F)); }
		else { out[o++] = (char)(0xE0 | c >> 12); out[o++] = (char)(0x80 | (c >> 6 & 0x3F)); out[o++] = (char)(0x80 | (c & 0x3F)); }
	}
	out[o] = 0;
}

BOOL ShellExecuteEx(SHELLEXECUTEINFO *info)
{
	char file[512], args[4096];
	if (!info || !info->lpFile) return 0;
	utf16_to_utf8(info->lpFile, file, sizeof file);
	utf16_to_utf8(info->lpParameters, args, sizeof args);
	if (strstr(file, "://")) {                        /* a web address opens in the browser */
		char *url = file + (file[0] == '"');
		url[strcspn(url, "\"")] = 0;
		return start("IEXPLORE.EXE", url);
	}
	return start(file, args);
}

BOOL SHGetSpecialFolderPath(void *hwnd, char *path, int folder, BOOL create)
{
	char dir[1024];
	app_folder(dir, sizeof dir);
	size_t n = strlen(dir);
	if (n > 1) dir[n - 1] = 0;                       /* the program's folder */
	char *slash = strrchr(dir, '/');
	if (slash && slash != dir) *slash = 0;           /* the folder holding it */
	snprintf(path, 260, "%s", dir);
	return 1;
}
