/*
 * RalvatoUtils: CymeLin's own native library (RalvatoUtils.dll of src/DbConn.cs). This file: the
 * database, its tables and handles, and what the program asks of it (profiles, locations, destinations,
 * number lookup ...). device.c answers the app folder and the phone, calllog.c the call log.
 *
 * Storage: one text file per table and profile in the app folder (tallenor_getAppPath), named
 * db_<profileID>_<table>.txt (the profiles table: db_0_profiles.txt), so the data survives a restart. Its first
 * line is "NEXTID<tab><n>" (ids are never reused), then one line per record: the fields of the record struct
 * (ralvato.h) in their order, tab-separated; numbers in decimal, strings in UTF-8 with \\ \t \n \r escaped. A
 * call-log line holds RecordTypeAll's fields, then those of its type's part (voice, SMS, MMS, data, VoIP).
 * A missing file is an empty table. Every change reads the file, changes it and writes it back whole.
 * Handles (tallenor_open and the filtered opens) hold the table as read at opening; getNextRecord and
 * getRecordByID hand out its strings, valid until the next call on the same handle. updateRecord never
 * clears a profile's dirty flag: only tallenor_setDirtyFlag does. Duplicating a location copies what hangs off
 * it but its networks (a network belongs to one location of a profile) and the copy is no home location; a
 * duplicated profile is neither active nor tied to a SIM, and gets a dirty flag.
 */
#include "ralvato.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define FIELD(rec, off) (*(uint32_t *)((char *)(rec) + (off)))
#define NONE -1

typedef struct { char type; unsigned short off; } Field;	/* 'u' 32 bits, 'h' 16 bits, 's' string */
#define U(T, m) { 'u', offsetof(T, m) }
#define H(T, m) { 'h', offsetof(T, m) }
#define S(T, m) { 's', offsetof(T, m) }
#define DT(T, m) U(T, m.year), U(T, m.month), U(T, m.day), U(T, m.hour), U(T, m.minute), U(T, m.second)
#define N(a) a, (int)(sizeof a / sizeof a[0])

static const Field f_profile[] = {
	U(ProfileRecord, id), S(ProfileRecord, imsi), S(ProfileRecord, name), S(ProfileRecord, currency),
	U(ProfileRecord, decimals), U(ProfileRecord, billingPeriodStart), U(ProfileRecord, monthlyFee),
	U(ProfileRecord, minTurnover), U(ProfileRecord, rebate), U(ProfileRecord, includedVoiceAnyTime),
	U(ProfileRecord, includedMinPeak), U(ProfileRecord, includedMinOffpeak), U(ProfileRecord, includedMinWeekend),
	U(ProfileRecord, includedMinMonth), U(ProfileRecord, inclusiveSms), U(ProfileRecord, inclusiveMms),
	U(ProfileRecord, inclusiveDataVolume), U(ProfileRecord, inclusiveDataTime), U(ProfileRecord, useHomezone),
	U(ProfileRecord, isActive), U(ProfileRecord, unlimitedAnyTime), U(ProfileRecord, useAnyTime),
	U(ProfileRecord, unlimitedPeak), U(ProfileRecord, unlimitedOffPeak), U(ProfileRecord, unlimitedWeekend),
	U(ProfileRecord, unlimitedSms), U(ProfileRecord, unlimitedMms), U(ProfileRecord, useRollover),
	U(ProfileRecord, unlimitedDataGPRS), U(ProfileRecord, dirtyFlag) };
static const Field f_logall[] = {
	U(LogRecord, all.id), DT(LogRecord, all.datetime), H(LogRecord, all.timezone), U(LogRecord, all.type),
	U(LogRecord, all.cost), H(LogRecord, all.mcc), H(LogRecord, all.mnc), U(LogRecord, all.roaming),
	U(LogRecord, all.homezone), U(LogRecord, all.isCalculated), U(LogRecord, all.fk_billingbaseID),
	S(LogRecord, all.number) };
static const Field f_voice[] = {
	U(LogRecord, lun.voice.duration), U(LogRecord, lun.voice.durationBilled), U(LogRecord, lun.voice.direction),
	S(LogRecord, lun.voice.contact), U(LogRecord, lun.voice.signalStrength), U(LogRecord, lun.voice.dropped),
	U(LogRecord, lun.voice.missed) };
static const Field f_sms[] = {
	U(LogRecord, lun.sms.parts), U(LogRecord, lun.sms.partsBilled), U(LogRecord, lun.sms.direction),
	S(LogRecord, lun.sms.contact) };
static const Field f_mms[] = {
	U(LogRecord, lun.mms.bytes), U(LogRecord, lun.mms.bytesBilled), U(LogRecord, lun.mms.direction),
	S(LogRecord, lun.mms.apn), S(LogRecord, lun.mms.contact) };
static const Field f_data[] = {
	U(LogRecord, lun.data.firstRecordInDay), U(LogRecord, lun.data.firstRecordInMonth), U(LogRecord, lun.data.duration),
	U(LogRecord, lun.data.durationBilled), U(LogRecord, lun.data.bytesIn), U(LogRecord, lun.data.bytesOut),
	U(LogRecord, lun.data.bytesBilled), U(LogRecord, lun.data.ipAdress), U(LogRecord, lun.data.signalStrength),
	U(LogRecord, lun.data.connection), S(LogRecord, lun.data.apn), S(LogRecord, lun.data.networkInterface),
	S(LogRecord, lun.data.application) };
static const Field f_voip[] = {
	U(LogRecord, lun.voip.duration), U(LogRecord, lun.voip.durationBilled), U(LogRecord, lun.voip.bytesIn),
	U(LogRecord, lun.voip.bytesOut), U(LogRecord, lun.voip.bytesBilled), U(LogRecord, lun.voip.ipAdress),
	U(LogRecord, lun.voip.signalStrength), U(LogRecord, lun.voip.direction), S(LogRecord, lun.voip.contact) };
static const struct { const Field *f; int n; } f_lun[] = {
	[logRecordVoice] = { N(f_voice) }, [logRecordSms] = { N(f_sms) }, [logRecordMms] = { N(f_mms) },
	[logRecordData] = { N(f_data) }, [logRecordVoip] = { N(f_voip) } };
static const Field f_destination[] = {
	U(DestinationRecord, id), S(DestinationRecord, name), U(DestinationRecord, incrementFirst),
	U(DestinationRecord, incrementNext), U(DestinationRecord, voicePeak), U(DestinationRecord, voiceOffpeak),
	U(DestinationRecord, voiceWeekend), U(DestinationRecord, weekendEnabled), U(DestinationRecord, sms),
	U(DestinationRecord, mms), U(DestinationRecord, firstMinuteFree), U(DestinationRecord, chargeDeductIncl),
	U(DestinationRecord, useIncluded), U(DestinationRecord, incrementFirstHZ), U(DestinationRecord, incrementNextHZ),
	U(DestinationRecord, voicePeakHZ), U(DestinationRecord, voiceOffpeakHZ), U(DestinationRecord, voiceWeekendHZ),
	U(DestinationRecord, weekendEnabledHZ), U(DestinationRecord, smsHZ), U(DestinationRecord, mmsHZ),
	U(DestinationRecord, firstMinuteFreeHZ), U(DestinationRecord, chargeDeductInclHZ),
	U(DestinationRecord, useIncludedHZ), U(DestinationRecord, direction), U(DestinationRecord, isDefault),
	U(DestinationRecord, fk_locationID) };
static const Field f_numberpattern[] = {
	U(NumberPatternRecord, id), S(NumberPatternRecord, pattern), U(NumberPatternRecord, isPattern),
	U(NumberPatternRecord, direction), U(NumberPatternRecord, fk_destinationID), U(NumberPatternRecord, fk_locationID) };
static const Field f_location[] = {
	U(LocationRecord, id), U(LocationRecord, isHome), U(LocationRecord, holidayIsOffpeak),
	U(LocationRecord, allCallsFree), S(LocationRecord, name), S(LocationRecord, prefix), S(LocationRecord, intprefix) };
static const Field f_locnetwork[] = {
	U(LocationNetworkRecord, id), H(LocationNetworkRecord, mcc), H(LocationNetworkRecord, mnc),
	S(LocationNetworkRecord, name), U(LocationNetworkRecord, fk_locationID) };
static const Field f_locdata[] = {
	U(LocationDataRecord, id), S(LocationDataRecord, name), U(LocationDataRecord, type),
	U(LocationDataRecord, increment), U(LocationDataRecord, month), U(LocationDataRecord, dayorsession),
	U(LocationDataRecord, isPerDay), U(LocationDataRecord, costPerIncrement), U(LocationDataRecord, billingByTime),
	U(LocationDataRecord, includedData), U(LocationDataRecord, unlimitedData), U(LocationDataRecord, isDefault),
	U(LocationDataRecord, fk_locationID) };
static const Field f_locholiday[] = {
	U(LocationHolidayRecord, id), S(LocationHolidayRecord, name), DT(LocationHolidayRecord, holiday),
	U(LocationHolidayRecord, fk_locationID) };
static const Field f_locpeak[] = {
	U(LocationPeaktimesRecord, id), U(LocationPeaktimesRecord, monthuStart), U(LocationPeaktimesRecord, monthuEnd),
	U(LocationPeaktimesRecord, friStart), U(LocationPeaktimesRecord, friEnd), U(LocationPeaktimesRecord, satStart),
	U(LocationPeaktimesRecord, satEnd), U(LocationPeaktimesRecord, sunStart), U(LocationPeaktimesRecord, sunEnd),
	U(LocationPeaktimesRecord, weekendStartDay), U(LocationPeaktimesRecord, weekendStart),
	U(LocationPeaktimesRecord, weekendEndDay), U(LocationPeaktimesRecord, weekendEnd),
	U(LocationPeaktimesRecord, fk_locationID) };
static const Field f_rollover[] = {
	U(RolloverRecord, id), U(RolloverRecord, year), U(RolloverRecord, month), U(RolloverRecord, manualEntered),
	U(RolloverRecord, value) };
static const Field f_period[] = {
	U(PeriodRecord, id), U(PeriodRecord, year), U(PeriodRecord, month), U(PeriodRecord, quantityData),
	U(PeriodRecord, quantityVoice), U(PeriodRecord, quantitySms), U(PeriodRecord, quantityMms),
	U(PeriodRecord, quantityVoip), U(PeriodRecord, durationVoice), U(PeriodRecord, durationVoiceBilled),
	U(PeriodRecord, partsSms), U(PeriodRecord, partsSmsBilled), U(PeriodRecord, costVoice), U(PeriodRecord, costSms),
	U(PeriodRecord, costMms), U(PeriodRecord, costData), U(PeriodRecord, costVoip), U(PeriodRecord, costTotal),
	U(PeriodRecord, costEstimated), U(PeriodRecord, includedMinPeakUsed), U(PeriodRecord, includedMinOffpeakUsed),
	U(PeriodRecord, includedMinWeekendUsed), U(PeriodRecord, includedMinAnytimeUsed),
	U(PeriodRecord, includedMinRollover), U(PeriodRecord, includedSmsUsed), U(PeriodRecord, includedMmsUsed),
	U(PeriodRecord, displayIncVoice), U(PeriodRecord, displayIncSms), U(PeriodRecord, displayIncData),
	U(PeriodRecord, displayTotalVoice), U(PeriodRecord, displayTotalSms), U(PeriodRecord, displayTotalData),
	U(PeriodRecord, displayRemVoice), U(PeriodRecord, displayRemSms), U(PeriodRecord, displayRemData) };

/* the tables: file name, record, fields, and the offsets of fk_locationID, direction, fk_destinationID */
static const struct { const char *name; size_t size; const Field *f; int n; int loc, dir, dest; } spec[TABLE_COUNT] = {
	[TABLEID_PROFILES] = { "profiles", sizeof(ProfileRecord), N(f_profile), NONE, NONE, NONE },
	[TABLEID_CALLLOG] = { "calllog", sizeof(LogRecord), N(f_logall), NONE, NONE, NONE },
	[TABLEID_DESTINATION] = { "destination", sizeof(DestinationRecord), N(f_destination),
		offsetof(DestinationRecord, fk_locationID), offsetof(DestinationRecord, direction), NONE },
	[TABLEID_NUMBERPATTERN] = { "numberpattern", sizeof(NumberPatternRecord), N(f_numberpattern),
		offsetof(NumberPatternRecord, fk_locationID), offsetof(NumberPatternRecord, direction),
		offsetof(NumberPatternRecord, fk_destinationID) },
	[TABLEID_LOCATION] = { "location", sizeof(LocationRecord), N(f_location), NONE, NONE, NONE },
	[TABLEID_LOCNETWORK] = { "locnetwork", sizeof(LocationNetworkRecord), N(f_locnetwork),
		offsetof(LocationNetworkRecord, fk_locationID), NONE, NONE },
	[TABLEID_LOCDATA] = { "locdata", sizeof(LocationDataRecord), N(f_locdata),
		offsetof(LocationDataRecord, fk_locationID), NONE, NONE },
	[TABLEID_LOCHOLIDAY] = { "locholiday", sizeof(LocationHolidayRecord), N(f_locholiday),
		offsetof(LocationHolidayRecord, fk_locationID), NONE, NONE },
	[TABLEID_LOCPEAK] = { "locpeak", sizeof(LocationPeaktimesRecord), N(f_locpeak),
		offsetof(LocationPeaktimesRecord, fk_locationID), NONE, NONE },
	[TABLEID_ROLLOVER] = { "rollover", sizeof(RolloverRecord), N(f_rollover), NONE, NONE, NONE },
	[TABLEID_PERIODVALUES] = { "periodvalues", sizeof(PeriodRecord), N(f_period), NONE, NONE, NONE },
};

static int valid_table(int table) { return table >= 0 && table < TABLE_COUNT && spec[table].name; }

/* the fields of a record: pass 0 the table's, pass 1 (call log only) those of the record's type */
static const Field *fields(int table, const void *rec, int pass, int *n)
{
	int type = pass && table == TABLEID_CALLLOG ? ((const LogRecord *)rec)->all.type : 0;
	*n = pass ? (type > 0 && type <= logRecordVoip ? f_lun[type].n : 0) : spec[table].n;
	return pass ? (*n ? f_lun[type].f : NULL) : spec[table].f;
}
#define FOR_FIELDS(table, rec, fp) \
	for (int pass_ = 0, n_; pass_ < 2; pass_++) \
		for (const Field *fp = fields(table, rec, pass_, &n_), *end_ = fp + n_; fp < end_; fp++)

/* ---- strings ---- */
size_t wcs_len(const WCHAR *s) { size_t n = 0; while (s && s[n]) n++; return n; }

int wcs_cmp(const WCHAR *a, const WCHAR *b)
{
	static const WCHAR empty = 0;
	if (!a) a = &empty;
	if (!b) b = &empty;
	while (*a && *a == *b) a++, b++;
	return (int)*a - (int)*b;
}

WCHAR *wcs_dup(const WCHAR *s)
{
	if (!s) return NULL;
	size_t n = (wcs_len(s) + 1) * sizeof(WCHAR);
	return memcpy(malloc(n), s, n);
}

WCHAR *utf8_to_wcs(const char *s)
{
	const unsigned char *p = (const unsigned char *)s;
	WCHAR *w = malloc((strlen(s) + 1) * sizeof(WCHAR)), *o = w;
	while (*p) {
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
		while (more-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 0x3F);
		if (c >= 0x10000) { c -= 0x10000; *o++ = 0xD800 + (c >> 10); c = 0xDC00 + (c & 0x3FF); }
		*o++ = c;
	}
	*o = 0;
	return w;
}

char *wcs_to_utf8(const WCHAR *s)
{
	char *u = malloc(wcs_len(s) * 3 + 1), *o = u;
	for (; s && *s; s++) {
		uint32_t c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
		if (c < 0x80) *o++ = c;
		else if (c < 0x800) o += sprintf(o, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
		else if (c < 0x10000) o += sprintf(o, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
		else o += sprintf(o, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
	}
	*o = 0;
	return u;
}

static void put_str(FILE *f, const WCHAR *s)
{
	char *u = wcs_to_utf8(s), *p = u;
	for (; *p; p++)
		if (*p == '\\' || *p == '\t' || *p == '\n' || *p == '\r') fprintf(f, "\\%c", *p == '\t' ? 't' : *p == '\n' ? 'n' : *p == '\r' ? 'r' : '\\');
		else fputc(*p, f);
	free(u);
}

static char *unescape(char *s)
{
	char *o = s, *p = s;
	for (; *p; p++) *o++ = *p != '\\' || !p[1] ? *p : *++p == 't' ? '\t' : *p == 'n' ? '\n' : *p == 'r' ? '\r' : *p;
	*o = 0;
	return s;
}

/* a number as it is compared: digits, '*' and '#' only; a leading '+' becomes "00" */
WCHAR *std_number(const WCHAR *number)
{
	WCHAR *w = malloc((wcs_len(number) + 2) * sizeof(WCHAR)), *o = w;
	for (const WCHAR *p = number; p && *p; p++) {
		if (*p == '+' && o == w) { *o++ = '0'; *o++ = '0'; }
		else if ((*p >= '0' && *p <= '9') || *p == '*' || *p == '#') *o++ = *p;
	}
	*o = 0;
	return w;
}

static int same_number(const WCHAR *a, const WCHAR *b)
{
	WCHAR *sa = std_number(a), *sb = std_number(b);
	int same = !wcs_cmp(sa, sb);
	free(sa); free(sb);
	return same;
}

/* ---- records and tables ---- */
void rec_copy(int table, void *dst, const void *src)
{
	memcpy(dst, src, spec[table].size);
	FOR_FIELDS(table, dst, fp)
		if (fp->type == 's') *(WCHAR **)((char *)dst + fp->off) = wcs_dup(*(WCHAR **)((char *)src + fp->off));
}

void rec_free(int table, void *rec)
{
	FOR_FIELDS(table, rec, fp)
		if (fp->type == 's') free(*(WCHAR **)((char *)rec + fp->off));
}

void db_path(char *buf, size_t len, uint32_t profileID, int table)
{
	char dir[1024];
	app_path(dir, sizeof dir);
	snprintf(buf, len, "%sdb_%u_%s.txt", dir, profileID, spec[table].name);
}

char *tbl_rec(Table *t, int i) { return t->recs + (size_t)i * spec[t->table].size; }

static char *tbl_append(Table *t)
{
	if (t->n == t->cap) {
		t->cap = t->cap ? t->cap * 2 : 16;
		t->recs = realloc(t->recs, t->cap * spec[t->table].size);
	}
	char *r = tbl_rec(t, t->n++);
	memset(r, 0, spec[t->table].size);
	return r;
}

int tbl_load(uint32_t profileID, int table, Table *t)
{
	char path[1200], *line = NULL;
	size_t cap = 0;
	memset(t, 0, sizeof *t);
	t->table = table;
	t->nextid = 1;
	db_path(path, sizeof path, profileID, table);
	FILE *f = fopen(path, "r");
	if (!f) return 1;
	if (getline(&line, &cap, f) > 0) sscanf(line, "NEXTID\t%u", &t->nextid);
	while (getline(&line, &cap, f) > 0) {
		char *rec = tbl_append(t), *p = line;
		line[strcspn(line, "\r\n")] = 0;
		FOR_FIELDS(table, rec, fp) {
			char *end = p + strcspn(p, "\t"), more = *end;
			void *at = rec + fp->off;
			*end = 0;
			if (fp->type == 'u') *(uint32_t *)at = strtoul(p, NULL, 10);
			else if (fp->type == 'h') *(uint16_t *)at = strtoul(p, NULL, 10);
			else *(WCHAR **)at = utf8_to_wcs(unescape(p));
			p = more ? end + 1 : end;
		}
	}
	free(line);
	fclose(f);
	return 1;
}

int tbl_save(uint32_t profileID, Table *t)
{
	char path[1200], tmp[1210];
	db_path(path, sizeof path, profileID, t->table);
	snprintf(tmp, sizeof tmp, "%s.new", path);
	FILE *f = fopen(tmp, "w");
	if (!f) return 0;
	fprintf(f, "NEXTID\t%u\n", t->nextid);
	for (int i = 0; i < t->n; i++) {
		char *rec = tbl_rec(t, i), *sep = "";
		FOR_FIELDS(t->table, rec, fp) {
			void *at = rec + fp->off;
			fputs(sep, f);
			sep = "\t";
			if (fp->type == 'u') fprintf(f, "%u", *(uint32_t *)at);
			else if (fp->type == 'h') fprintf(f, "%u", *(uint16_t *)at);
			else put_str(f, *(WCHAR **)at);
		}
		fputc('\n', f);
	}
	return (fclose(f) == 0) & (rename(tmp, path) == 0);
}

void tbl_free(Table *t)
{
	for (int i = 0; i < t->n; i++) rec_free(t->table, tbl_rec(t, i));
	free(t->recs);
	t->recs = NULL;
	t->n = t->cap = 0;
}

char *tbl_find(Table *t, uint32_t id)
{
	for (int i = 0; i < t->n; i++)
		if (FIELD(tbl_rec(t, i), 0) == id) return tbl_rec(t, i);
	return NULL;
}

char *tbl_add(Table *t, const void *rec)
{
	char *r = tbl_append(t);
	rec_copy(t->table, r, rec);
	FIELD(r, 0) = t->nextid++;
	return r;
}

void tbl_remove(Table *t, int i)
{
	rec_free(t->table, tbl_rec(t, i));
	memmove(tbl_rec(t, i), tbl_rec(t, i + 1), (t->n - i - 1) * spec[t->table].size);
	t->n--;
}

/* ---- handles ---- */
typedef struct {
	uint32_t profile;
	int table, pos, nf;
	int off[2];		/* the fields the filtered opens compare, and their values */
	uint32_t val[2];
	Table t;
} Handle;

static void *open_filtered(uint32_t profileID, int table, int nf, int off0, uint32_t val0, int off1, uint32_t val1)
{
	if (!valid_table(table) || (nf > 0 && off0 == NONE) || (nf > 1 && off1 == NONE)) return INVALID_HANDLE_VALUE;
	Handle *h = calloc(1, sizeof *h);
	h->profile = profileID;
	h->table = table;
	h->nf = nf;
	h->off[0] = off0; h->val[0] = val0;
	h->off[1] = off1; h->val[1] = val1;
	tbl_load(profileID, table, &h->t);
	return h;
}

static int bad(void *h) { return h == NULL || h == INVALID_HANDLE_VALUE; }

Table *handle_table(void *hDataBase) { return &((Handle *)hDataBase)->t; }

void *tallenor_open(uint32_t profileID, int tableID)
{
	return open_filtered(profileID, tableID, 0, 0, 0, 0, 0);
}

void *tallenor_openSortedByLocationID(uint32_t profileID, int tableID, uint32_t locationID)
{
	return valid_table(tableID) ? open_filtered(profileID, tableID, 1, spec[tableID].loc, locationID, 0, 0) : INVALID_HANDLE_VALUE;
}

void *tallenor_openSortedByLocIDDirection(uint32_t profileID, int tableID, uint32_t locationID, uint32_t direction)
{
	return valid_table(tableID) ? open_filtered(profileID, tableID, 2, spec[tableID].loc, locationID, spec[tableID].dir, direction) : INVALID_HANDLE_VALUE;
}

void *tallenor_openSortedByLocIDDestID(uint32_t profileID, int tableID, uint32_t locationID, uint32_t destinationID)
{
	return valid_table(tableID) ? open_filtered(profileID, tableID, 2, spec[tableID].loc, locationID, spec[tableID].dest, destinationID) : INVALID_HANDLE_VALUE;
}

int tallenor_getNextRecord(void *hDataBase, int tableID, void *precord)
{
	Handle *h = hDataBase;
	if (bad(h)) return ERROR_INVALID_HANDLE;
	while (h->pos < h->t.n) {
		char *rec = tbl_rec(&h->t, h->pos++);
		int match = 1;
		for (int i = 0; i < h->nf; i++) match &= FIELD(rec, h->off[i]) == h->val[i];
		if (match) {
			memcpy(precord, rec, spec[h->table].size);
			return ERROR_SUCCESS;
		}
	}
	return ERROR_NO_MORE_ITEMS;
}

int tallenor_getRecordByID(void *hDataBase, int tableID, void *precord, uint32_t recID)
{
	Handle *h = hDataBase;
	if (bad(h)) return ERROR_INVALID_HANDLE;
	char *rec = tbl_find(&h->t, recID);
	if (!rec) return ERROR_NO_MORE_ITEMS;
	memcpy(precord, rec, spec[h->table].size);
	return ERROR_SUCCESS;
}

/* a change through a handle: the table is read again, changed and written back */
static int change(Handle *h, void *precord, uint32_t recID, char op)
{
	tbl_free(&h->t);
	tbl_load(h->profile, h->table, &h->t);
	char *rec = tbl_find(&h->t, recID);
	if (op == 'a') FIELD(precord, 0) = FIELD(tbl_add(&h->t, precord), 0);
	else if (!rec) return ERROR_INVALID_PARAMETER;
	else if (op == 'd') tbl_remove(&h->t, (int)((rec - h->t.recs) / spec[h->table].size));
	else {
		BOOL dirty = h->table == TABLEID_PROFILES && ((ProfileRecord *)rec)->dirtyFlag;
		rec_free(h->table, rec);
		rec_copy(h->table, rec, precord);
		if (dirty) ((ProfileRecord *)rec)->dirtyFlag = TRUE;
	}
	return tbl_save(h->profile, &h->t) ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}

int tallenor_addRecord(void *hDataBase, int tableID, void *precord)
{
	return bad(hDataBase) ? ERROR_INVALID_HANDLE : change(hDataBase, precord, 0, 'a');
}

int tallenor_updateRecord(void *hDataBase, int tableID, void *precord)
{
	return bad(hDataBase) ? ERROR_INVALID_HANDLE : change(hDataBase, precord, FIELD(precord, 0), 'u');
}

int tallenor_deleteRecord(void *hDataBase, int tableID, uint32_t recID)
{
	return bad(hDataBase) ? ERROR_INVALID_HANDLE : change(hDataBase, NULL, recID, 'd');
}

int tallenor_close(void *hDataBase, int tableID)
{
	Handle *h = hDataBase;
	if (bad(h)) return ERROR_INVALID_HANDLE;
	tbl_free(&h->t);
	free(h);
	return ERROR_SUCCESS;
}

BOOL tallenor_unmount(uint32_t profileID)
{
	return TRUE;	/* nothing of a profile is held open between calls */
}

/* ---- profiles ---- */
static Table g_found;	/* holds the strings of the record the handle-less look-ups return, until the next one */

int tallenor_getActiveProfile(ProfileRecord *precord)
{
	tbl_free(&g_found);
	tbl_load(0, TABLEID_PROFILES, &g_found);
	for (int i = 0; i < g_found.n; i++) {
		ProfileRecord *p = (ProfileRecord *)tbl_rec(&g_found, i);
		if (p->isActive) { *precord = *p; return ERROR_SUCCESS; }
	}
	return ERROR_NO_MORE_ITEMS;
}

int tallenor_getProfileByIMSI(const WCHAR *imsi, ProfileRecord *precord)
{
	tbl_free(&g_found);
	tbl_load(0, TABLEID_PROFILES, &g_found);
	for (int i = 0; i < g_found.n && wcs_len(imsi); i++) {
		ProfileRecord *p = (ProfileRecord *)tbl_rec(&g_found, i);
		if (!wcs_cmp(p->imsi, imsi)) { *precord = *p; return ERROR_SUCCESS; }
	}
	return ERROR_NO_MORE_ITEMS;
}

static int dirty_flag(uint32_t profileID, BOOL *flag, int set)
{
	Table t;
	tbl_load(0, TABLEID_PROFILES, &t);
	ProfileRecord *p = (ProfileRecord *)tbl_find(&t, profileID);
	int ret = p ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
	if (p && set) {
		p->dirtyFlag = *flag;
		if (!tbl_save(0, &t)) ret = ERROR_ACCESS_DENIED;
	}
	if (p && !set) *flag = p->dirtyFlag;
	tbl_free(&t);
	return ret;
}

int tallenor_setDirtyFlag(uint32_t profileID, BOOL flag) { return dirty_flag(profileID, &flag, 1); }

int tallenor_getDirtyFlag(uint32_t profileID, BOOL *flag) { return dirty_flag(profileID, flag, 0); }

/* removes the records of a table whose field at off is val */
static void remove_where(uint32_t profileID, int table, int off, uint32_t val)
{
	Table t;
	tbl_load(profileID, table, &t);
	int before = t.n;
	for (int i = t.n - 1; i >= 0; i--)
		if (FIELD(tbl_rec(&t, i), off) == val) tbl_remove(&t, i);
	if (t.n != before) tbl_save(profileID, &t);
	tbl_free(&t);
}

int tallenor_deleteProfile(uint32_t profileID)
{
	char path[1200];
	remove_where(0, TABLEID_PROFILES, 0, profileID);
	for (int table = TABLEID_PROFILES + 1; table < TABLE_COUNT; table++) {
		if (!valid_table(table)) continue;
		db_path(path, sizeof path, profileID, table);
		unlink(path);
	}
	return ERROR_SUCCESS;
}

int tallenor_duplicateProfile(uint32_t *profileID)
{
	char from[1200], to[1200], buf[8192];
	Table t;
	tbl_load(0, TABLEID_PROFILES, &t);
	ProfileRecord *p = (ProfileRecord *)tbl_find(&t, *profileID), copy;
	if (!p) { tbl_free(&t); return ERROR_INVALID_PARAMETER; }
	copy = *p;
	copy.imsi = NULL;
	copy.isActive = FALSE;
	copy.dirtyFlag = TRUE;
	uint32_t newID = FIELD(tbl_add(&t, &copy), 0);
	int ok = tbl_save(0, &t);
	tbl_free(&t);
	for (int table = TABLEID_PROFILES + 1; ok && table < TABLE_COUNT; table++) {
		if (!valid_table(table) || table == TABLEID_CALLLOG) continue;
		db_path(from, sizeof from, *profileID, table);
		db_path(to, sizeof to, newID, table);
		FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
		for (size_t n; out && (n = fread(buf, 1, sizeof buf, in)) > 0;) fwrite(buf, 1, n, out);
		if (out) ok = fclose(out) == 0;
		if (in) fclose(in);
	}
	if (!ok) return ERROR_ACCESS_DENIED;
	tallenor_duplicateCallLog(*profileID, newID);
	*profileID = newID;
	return ERROR_SUCCESS;
}

/* ---- locations ---- */
int tallenor_getLocation(uint32_t profileID, uint16_t mcc, uint16_t mnc, LocationRecord *precord)
{
	uint32_t locationID = 0;
	Table t;
	tbl_load(profileID, TABLEID_LOCNETWORK, &t);
	for (int i = 0; i < t.n && !locationID; i++) {
		LocationNetworkRecord *n = (LocationNetworkRecord *)tbl_rec(&t, i);
		if (n->mcc == mcc && n->mnc == mnc) locationID = n->fk_locationID;
	}
	tbl_free(&t);
	tbl_free(&g_found);
	tbl_load(profileID, TABLEID_LOCATION, &g_found);
	LocationRecord *l = (LocationRecord *)tbl_find(&g_found, locationID);
	for (int i = 0; i < g_found.n && !l; i++)
		if (((LocationRecord *)tbl_rec(&g_found, i))->isHome) l = (LocationRecord *)tbl_rec(&g_found, i);
	if (!l) return ERROR_NO_MORE_ITEMS;
	*precord = *l;
	return ERROR_SUCCESS;
}

int tallenor_deleteLocation(uint32_t profileID, uint32_t locationID)
{
	remove_where(profileID, TABLEID_LOCATION, 0, locationID);
	for (int table = 0; table < TABLE_COUNT; table++)
		if (valid_table(table) && spec[table].loc != NONE) remove_where(profileID, table, spec[table].loc, locationID);
	return ERROR_SUCCESS;
}

/* copies the records of a location to another; the destinations' new ids go into map (old, new pairs) */
static void copy_location(uint32_t profileID, int table, uint32_t from, uint32_t to, uint32_t **map, int *nmap)
{
	union { char c[256]; uint64_t align; } buf;
	Table t;
	tbl_load(profileID, table, &t);
	for (int i = 0, n = t.n; i < n; i++) {
		memcpy(buf.c, tbl_rec(&t, i), spec[table].size);
		if (FIELD(buf.c, spec[table].loc) != from) continue;
		FIELD(buf.c, spec[table].loc) = to;
		for (int m = 0; table == TABLEID_NUMBERPATTERN && m < *nmap; m++)
			if ((*map)[2 * m] == FIELD(buf.c, spec[table].dest)) { FIELD(buf.c, spec[table].dest) = (*map)[2 * m + 1]; break; }
		uint32_t newID = FIELD(tbl_add(&t, buf.c), 0);
		if (table == TABLEID_DESTINATION) {
			*map = realloc(*map, (*nmap + 1) * 2 * sizeof **map);
			(*map)[2 * *nmap] = FIELD(buf.c, 0);
			(*map)[2 * (*nmap)++ + 1] = newID;
		}
	}
	tbl_save(profileID, &t);
	tbl_free(&t);
}

int tallenor_duplicateLocation(uint32_t profileID, uint32_t *locationID)
{
	static const int tables[] = { TABLEID_DESTINATION, TABLEID_NUMBERPATTERN, TABLEID_LOCDATA, TABLEID_LOCHOLIDAY, TABLEID_LOCPEAK };
	uint32_t *map = NULL;
	int nmap = 0;
	Table t;
	tbl_load(profileID, TABLEID_LOCATION, &t);
	LocationRecord *l = (LocationRecord *)tbl_find(&t, *locationID), copy;
	if (!l) { tbl_free(&t); return ERROR_INVALID_PARAMETER; }
	copy = *l;
	copy.isHome = FALSE;
	uint32_t newID = FIELD(tbl_add(&t, &copy), 0);
	int ok = tbl_save(profileID, &t);
	tbl_free(&t);
	if (!ok) return ERROR_ACCESS_DENIED;
	for (int i = 0; i < (int)(sizeof tables / sizeof tables[0]); i++)
		copy_location(profileID, tables[i], *locationID, newID, &map, &nmap);
	free(map);
	*locationID = newID;
	return ERROR_SUCCESS;
}

int tallenor_getDataConnectionIDByType(uint32_t *connectionID, uint32_t profileID, uint32_t locationID, DataConnectionType type)
{
	int ret = ERROR_NO_MORE_ITEMS;
	Table t;
	tbl_load(profileID, TABLEID_LOCDATA, &t);
	for (int i = 0; i < t.n && ret; i++) {
		LocationDataRecord *d = (LocationDataRecord *)tbl_rec(&t, i);
		if (d->fk_locationID == locationID && d->type == type) { *connectionID = d->id; ret = ERROR_SUCCESS; }
	}
	tbl_free(&t);
	return ret;
}

/* ---- destinations and number patterns ---- */
int tallenor_deleteDestination(uint32_t profileID, uint32_t locationID, uint32_t destinationID)
{
	remove_where(profileID, TABLEID_DESTINATION, 0, destinationID);
	remove_where(profileID, TABLEID_NUMBERPATTERN, spec[TABLEID_NUMBERPATTERN].dest, destinationID);
	return ERROR_SUCCESS;
}

/* the destination of a number: its exact number, else the longest pattern it starts with, else the default */
int tallenor_getDestinationIDByNumber(uint32_t *destinationID, uint32_t profileID, uint32_t locationID, uint32_t direction, const WCHAR *number)
{
	uint32_t exact = 0, pattern = 0;
	size_t longest = 0;
	WCHAR *num = std_number(number);
	Table t;
	tbl_load(profileID, TABLEID_NUMBERPATTERN, &t);
	for (int i = 0; i < t.n && !exact; i++) {
		NumberPatternRecord *r = (NumberPatternRecord *)tbl_rec(&t, i);
		if (r->fk_locationID != locationID || r->direction != direction) continue;
		WCHAR *pat = std_number(r->pattern);
		size_t len = wcs_len(pat);
		if (!r->isPattern && !wcs_cmp(pat, num)) exact = r->fk_destinationID;
		else if (r->isPattern && (!pattern || len > longest) && len <= wcs_len(num) && !memcmp(pat, num, len * sizeof(WCHAR))) {
			pattern = r->fk_destinationID;
			longest = len;
		}
		free(pat);
	}
	tbl_free(&t);
	free(num);
	*destinationID = exact ? exact : pattern;
	if (*destinationID) return ERROR_SUCCESS;
	tbl_load(profileID, TABLEID_DESTINATION, &t);
	for (int i = 0; i < t.n && !*destinationID; i++) {
		DestinationRecord *d = (DestinationRecord *)tbl_rec(&t, i);
		if (d->fk_locationID == locationID && d->direction == direction && d->isDefault) *destinationID = d->id;
	}
	tbl_free(&t);
	return *destinationID ? ERROR_SUCCESS : ERROR_NO_MORE_ITEMS;
}

/* a number or pattern of the same location and direction that another record holds already */
int tallenor_isDuplicateNumberPattern(BOOL *isDuplicate, uint32_t *dupDestID, uint32_t profileID, const NumberPatternRecord *precord)
{
	Table t;
	*isDuplicate = FALSE;
	tbl_load(profileID, TABLEID_NUMBERPATTERN, &t);
	for (int i = 0; i < t.n && !*isDuplicate; i++) {
		NumberPatternRecord *r = (NumberPatternRecord *)tbl_rec(&t, i);
		if (r->id != precord->id && r->fk_locationID == precord->fk_locationID && r->direction == precord->direction
		    && !r->isPattern == !precord->isPattern && same_number(r->pattern, precord->pattern)) {
			*isDuplicate = TRUE;
			*dupDestID = r->fk_destinationID;
		}
	}
	tbl_free(&t);
	return ERROR_SUCCESS;
}

/* the number or pattern leaves its destination(s) of the location and direction and goes to destinationIDNew */
int tallenor_moveNumberPattern(uint32_t profileID, uint32_t locationID, uint32_t direction, uint32_t destinationIDNew, BOOL isPattern, const WCHAR *number)
{
	NumberPatternRecord moved = { 0, (WCHAR *)number, isPattern, direction, destinationIDNew, locationID };
	Table t;
	tbl_load(profileID, TABLEID_NUMBERPATTERN, &t);
	for (int i = t.n - 1; i >= 0; i--) {
		NumberPatternRecord *r = (NumberPatternRecord *)tbl_rec(&t, i);
		if (r->fk_locationID == locationID && r->direction == direction && !r->isPattern == !isPattern && same_number(r->pattern, number))
			tbl_remove(&t, i);
	}
	tbl_add(&t, &moved);
	int ok = tbl_save(profileID, &t);
	tbl_free(&t);
	return ok ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}

BOOL tallenor_standardizeNumber(WCHAR **stdNumber, const WCHAR *number)
{
	static WCHAR *result;
	free(result);
	*stdNumber = result = std_number(number);
	return TRUE;
}
