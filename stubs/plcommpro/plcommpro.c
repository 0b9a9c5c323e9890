/*
 * Stand-in for plcommpro, the PULL SDK of ZK access-control panels, with the functions that
 * PLCommPro declares. It is not a panel and does no networking: a panel is a folder named by its
 * IP address under $BIOMETRIC_TERMINALS (default /tmp/bridetor-terminals). Each table is kept
 * there as <table>.txt, one comma-separated row a line in the table's field order; the file
 * "device" holds the panel's "MAC=..,IP=..,SN=..,Device=..,Ver=.." record for SearchDevice.
 * Built with gcc into libplcommpro.so, which Mono loads for [DllImport("plcommpro.dll")].
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define ERR_PARAMETER -11
#define ERR_TABLE -100
#define ERR_FIELD -101
#define ERR_BUFFER_TOO_SMALL -112
#define ERR_CONNECT -307
#define MAX_FIELDS 64
#define MAX_ROWS 20000
#define SEARCH_BUFFER 65536

typedef struct {
	char dir[4096];
} Conn;

typedef struct {
	char *names[MAX_FIELDS];
	int nfields;
	char *rows[MAX_ROWS];
	int nrows;
	char path[4200];
} Table;

static int last_error = 0;

static const char *tables[][2] = {
	{ "user", "Pin,CardNo,Password,Group,StartTime,EndTime" },
	{ "userauthorize", "Pin,AuthorizeTimezoneId,AuthorizeDoorId" },
	{ "holiday", "Holiday,HolidayType,Loop" },
	{ "timezone", "TimezoneId,SunTime1,SunTime2,SunTime3,MonTime1,MonTime2,MonTime3,TueTime1,TueTime2,TueTime3,"
		"WedTime1,WedTime2,WedTime3,ThuTime1,ThuTime2,ThuTime3,FriTime1,FriTime2,FriTime3,SatTime1,SatTime2,SatTime3,"
		"Hol1Time1,Hol1Time2,Hol1Time3,Hol2Time1,Hol2Time2,Hol2Time3,Hol3Time1,Hol3Time2,Hol3Time3" },
	{ "transaction", "Cardno,Pin,Verified,DoorID,EventType,InOutState,Time_second" },
	{ "firstcard", "Pin,DoorID,TimezoneID" },
	{ "multicard", "Index,DoorId,Group1,Group2,Group3,Group4,Group5" },
	{ "inoutfun", "Index,EventType,InAddr,OutType,OutAddr,OutTime,Reserved" },
	{ "templatev10", "Size,UID,Pin,FingerID,Valid,Template,Resverd,EndTag" },
};

static const char *terminals_dir(void)
{
	const char *dir = getenv("BIOMETRIC_TERMINALS");
	return dir && *dir ? dir : "/tmp/bridetor-terminals";
}

/* Splits s in place at each sep; returns the number of parts. */
static int split(char *s, char sep, char **parts, int max)
{
	int n = 0;
	parts[n++] = s;
	for (; *s && n < max; s++)
		if (*s == sep) {
			*s = '\0';
			parts[n++] = s + 1;
		}
	return n;
}

static int field_index(Table *t, const char *name, size_t len)
{
	for (int i = 0; i < t->nfields; i++)
		if (strlen(t->names[i]) == len && strncasecmp(t->names[i], name, len) == 0)
			return i;
	return -1;
}

/* The n-th comma-separated value of a row, copied into out. */
static void row_value(const char *row, int n, char *out, size_t size)
{
	while (n-- > 0 && (row = strchr(row, ',')) != NULL)
		row++;
	size_t len = row ? strcspn(row, ",") : 0;
	if (len >= size)
		len = size - 1;
	memcpy(out, row ? row : "", len);
	out[len] = '\0';
}

static void free_table(Table *t)
{
	free(t->names[0]);
	for (int i = 0; i < t->nrows; i++)
		free(t->rows[i]);
}

static int load_table(Conn *c, const char *name, Table *t)
{
	memset(t, 0, sizeof(*t));
	if (c == NULL || name == NULL)
		return ERR_PARAMETER;
	const char *fields = NULL;
	for (size_t i = 0; i < sizeof(tables) / sizeof(tables[0]); i++)
		if (strcasecmp(tables[i][0], name) == 0)
			fields = tables[i][1];
	if (fields == NULL)
		return ERR_TABLE;
	t->nfields = split(strdup(fields), ',', t->names, MAX_FIELDS);
	snprintf(t->path, sizeof(t->path), "%s/%s.txt", c->dir, name);

	FILE *f = fopen(t->path, "r");
	if (f == NULL)
		return 0;
	char line[8192];
	while (t->nrows < MAX_ROWS && fgets(line, sizeof(line), f)) {
		line[strcspn(line, "\r\n")] = '\0';
		if (*line)
			t->rows[t->nrows++] = strdup(line);
	}
	fclose(f);
	return 0;
}

static void save_table(Table *t)
{
	FILE *f = fopen(t->path, "w");
	if (f == NULL)
		return;
	for (int i = 0; i < t->nrows; i++)
		fprintf(f, "%s\n", t->rows[i]);
	fclose(f);
}

/* parameters: "protocol=TCP,ipaddress=...,port=...,timeout=...,passwd=" */
void *Connect(const char *parameters)
{
	const char *ip = parameters ? strstr(parameters, "ipaddress=") : NULL;
	Conn *c = calloc(1, sizeof(Conn));
	struct stat st;
	if (ip != NULL) {
		ip += strlen("ipaddress=");
		snprintf(c->dir, sizeof(c->dir), "%s/%.*s", terminals_dir(), (int)strcspn(ip, ","), ip);
	}
	if (ip == NULL || stat(c->dir, &st) != 0 || !S_ISDIR(st.st_mode)) {
		free(c);
		last_error = ERR_CONNECT;
		return NULL;
	}
	return c;
}

void *Disconnect(void *handle)
{
	free(handle);
	return NULL;
}

int PullLastError(void)
{
	return last_error;
}

int GetDeviceDataCount(void *handle, const char *tableName, const char *filter, const char *options)
{
	Table t;
	int res = load_table(handle, tableName, &t);
	if (res == 0)
		res = t.nrows;
	free_table(&t);
	return res;
}

/* Writes the field-name line and then the rows, each CRLF-ended, NUL-terminated. */
int GetDeviceData(void *handle, char *buffer, int bufferSize, const char *tableName, const char *fields,
	const char *filter, const char *options)
{
	Table t;
	int res = load_table(handle, tableName, &t);
	if (res < 0)
		return res;
	int len = 0;
	for (int i = 0; i < t.nfields; i++)
		len += snprintf(buffer + len, bufferSize > len ? bufferSize - len : 0, "%s%s", i ? "," : "", t.names[i]);
	len += snprintf(buffer + len, bufferSize > len ? bufferSize - len : 0, "\r\n");
	for (int i = 0; i < t.nrows; i++)
		len += snprintf(buffer + len, bufferSize > len ? bufferSize - len : 0, "%s\r\n", t.rows[i]);
	res = len < bufferSize ? t.nrows : ERR_BUFFER_TOO_SMALL;
	free_table(&t);
	return res;
}

/* data: rows of "Field=value<TAB>Field=value..." separated by CRLF; each row replaces the row that
 * has the same value in the row's first field, or is added. */
int SetDeviceData(void *handle, const char *tableName, const char *data, const char *options)
{
	Table t;
	int res = load_table(handle, tableName, &t);
	if (res < 0)
		return res;
	char *copy = strdup(data ? data : "");
	char *line = copy, *next;
	for (; line != NULL && res == 0; line = next) {
		next = strstr(line, "\r\n");
		if (next != NULL) {
			*next = '\0';
			next += 2;
		}
		char *pairs[MAX_FIELDS], *values[MAX_FIELDS] = { 0 };
		int npairs = *line ? split(line, '\t', pairs, MAX_FIELDS) : 0, key = -1;
		for (int i = 0; i < npairs && res == 0; i++) {
			char *eq = strchr(pairs[i], '=');
			if (*pairs[i] == '\0')
				continue;
			int idx = eq ? field_index(&t, pairs[i], eq - pairs[i]) : -1;
			if (idx < 0)
				res = ERR_FIELD;
			else {
				values[idx] = eq + 1;
				if (key < 0)
					key = idx;
			}
		}
		if (key < 0 || res < 0)
			continue;

		size_t size = 1;
		for (int i = 0; i < t.nfields; i++)
			size += (values[i] ? strlen(values[i]) : 0) + 1;
		char *row = calloc(1, size), value[1024];
		for (int i = 0; i < t.nfields; i++) {
			if (i)
				strcat(row, ",");
			strcat(row, values[i] ? values[i] : "");
		}
		int found = -1;
		for (int r = 0; r < t.nrows && found < 0; r++) {
			row_value(t.rows[r], key, value, sizeof(value));
			if (strcmp(value, values[key]) == 0)
				found = r;
		}
		if (found >= 0) {
			free(t.rows[found]);
			t.rows[found] = row;
		} else if (t.nrows < MAX_ROWS)
			t.rows[t.nrows++] = row;
		else
			free(row);
	}
	if (res == 0)
		save_table(&t);
	free(copy);
	free_table(&t);
	return res;
}

/* data: "Field=value"; removes every row with that value in that field. */
int DeleteDeviceData(void *handle, const char *tableName, const char *data, const char *options)
{
	Table t;
	int res = load_table(handle, tableName, &t);
	if (res < 0)
		return res;
	const char *eq = data ? strchr(data, '=') : NULL;
	int idx = eq ? field_index(&t, data, eq - data) : -1;
	if (idx < 0)
		res = eq ? ERR_FIELD : ERR_PARAMETER;
	else {
		char value[1024], wanted[1024];
		snprintf(wanted, sizeof(wanted), "%.*s", (int)strcspn(eq + 1, "\r\n"), eq + 1);
		int kept = 0;
		for (int r = 0; r < t.nrows; r++) {
			row_value(t.rows[r], idx, value, sizeof(value));
			if (strcmp(value, wanted) == 0)
				free(t.rows[r]);
			else
				t.rows[kept++] = t.rows[r];
		}
		t.nrows = kept;
		save_table(&t);
	}
	free_table(&t);
	return res;
}

/* Lists the "device" record of every panel folder, each CRLF-ended, NUL-terminated. */
int SearchDevice(const char *commType, const char *address, char *buffer)
{
	DIR *d = opendir(terminals_dir());
	int len = 0, count = 0;
	buffer[0] = '\0';
	if (d == NULL)
		return 0;
	struct dirent *e;
	while ((e = readdir(d)) != NULL) {
		char path[4600], line[1024];
		snprintf(path, sizeof(path), "%s/%s/device", terminals_dir(), e->d_name);
		FILE *f = e->d_name[0] != '.' ? fopen(path, "r") : NULL;
		if (f == NULL)
			continue;
		if (fgets(line, sizeof(line), f)) {
			line[strcspn(line, "\r\n")] = '\0';
			if (len + strlen(line) + 3 < SEARCH_BUFFER) {
				len += sprintf(buffer + len, "%s\r\n", line);
				count++;
			}
		}
		fclose(f);
	}
	closedir(d);
	return count;
}
