/*
 * RalvatoUtils: the call log (table TABLEID_CALLLOG of db.c, one LogRecord a call, SMS or data session).
 * The phone's log is the CALL / SMS / DATA lines of device.txt (format in the header of stubs/device/device.txt),
 * dates in local time as written; a line without mcc mnc was made in the network the import is given (the SIM's).
 * A record is roaming when its network is not that one. A missed call is incoming (directionIn) with missed set;
 * a record's contact is the name of its number's CONTACT line. The import leaves cost, the billed amounts,
 * fk_billingbaseID, homezone and isCalculated 0 (the rating fills them). Without checkAgainstCallLog the import
 * replaces the call log's records of the month; with it, a record of the same type, date and time and number as
 * one already there is not added again. openSorted_CallLog: the records from the date cdtt (a period's first
 * day) to the same day a month later, all of them when cdtt.year < 0; only those of a type (logRecordAll: every
 * type), only the calculated ones (isCalculated), only those of a number (number not empty); sorted by sortBy.
 * The CSV export: one line a record, oldest first: date, time, type (CALL, SMS, DATA), direction (IN, OUT,
 * MISSED), number, name, seconds, parts, bytes in, bytes out, cost; lang 1 separates with ';' and a decimal comma.
 */
#include "ralvato.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int64_t dt_key(const TallenorDateTimeType *t)
{
	return ((((t->year * 13LL + t->month) * 32 + t->day) * 24 + t->hour) * 60 + t->minute) * 60 + t->second;
}

static int g_sortBy;

static int compare(const void *pa, const void *pb)
{
	const RecordTypeAll *a = pa, *b = pb;
	int64_t c = g_sortBy == SORTBY_NUMBER ? wcs_cmp(a->number, b->number)
		: g_sortBy == SORTBY_ISCALCULATED_DESC ? b->isCalculated - a->isCalculated
		: g_sortBy == SORTBY_TYPE_DATETIME_ASC || g_sortBy == SORTBY_TYPE_DATETIME_DESC ? (int)a->type - (int)b->type : 0;
	if (!c) c = dt_key(&a->datetime) - dt_key(&b->datetime);
	if (g_sortBy == SORTBY_DATETIME_DESC || g_sortBy == SORTBY_TYPE_DATETIME_DESC) c = -c;
	return c > 0 ? 1 : c < 0 ? -1 : 0;
}

static void select_sort(Table *t, int sortBy, int type, const TallenorDateTimeType *cdtt, BOOL isCalculated, const WCHAR *number)
{
	TallenorDateTimeType end = *cdtt;
	end.year += end.month / 12;
	end.month = end.month % 12 + 1;
	WCHAR *num = std_number(number);
	for (int i = t->n - 1; i >= 0; i--) {
		RecordTypeAll *r = (RecordTypeAll *)tbl_rec(t, i);
		WCHAR *rnum = std_number(r->number);
		if ((cdtt->year >= 0 && (dt_key(&r->datetime) < dt_key(cdtt) || dt_key(&r->datetime) >= dt_key(&end)))
		    || (type != logRecordAll && r->type != (LogRecordType)type) || (isCalculated && !r->isCalculated)
		    || (*num && wcs_cmp(num, rnum)))
			tbl_remove(t, i);
		free(rnum);
	}
	free(num);
	g_sortBy = sortBy;
	qsort(t->recs, t->n, sizeof(LogRecord), compare);
}

void *tallenor_openSorted_CallLog(uint32_t profileID, int sortBy, int type, TallenorDateTimeType *cdtt, BOOL isCalculated, const WCHAR *number)
{
	void *h = tallenor_open(profileID, TABLEID_CALLLOG);
	select_sort(handle_table(h), sortBy, type, cdtt, isCalculated, number);
	return h;
}

int tallenor_duplicateCallLog(uint32_t profileIDFrom, uint32_t profileIDTo)
{
	Table t;
	tbl_load(profileIDFrom, TABLEID_CALLLOG, &t);
	int ok = tbl_save(profileIDTo, &t);
	tbl_free(&t);
	return ok ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}

/* the phone's log: the CALL, SMS and DATA lines of device.txt */
int tallenor_importPhoneLogIntoCallLog(uint32_t profileID, uint16_t mcc, uint16_t mnc, BOOL checkAgainstCallLog, int month, int year)
{
	char path[1100], *line = NULL, kind[8], text[64], number[64];
	size_t cap = 0;
	int ncontacts = 0;
	WCHAR **contacts = NULL;	/* standardized number, name, ... */
	Table t;
	app_path(path, sizeof path);
	strncat(path, "device.txt", sizeof path - strlen(path) - 1);
	FILE *f = fopen(path, "r");
	while (f && getline(&line, &cap, f) > 0) {
		int pos = (int)strlen(line);
		line[strcspn(line, "\r\n")] = 0;
		if (sscanf(line, "CONTACT %63s %n", number, &pos) < 1) continue;
		contacts = realloc(contacts, (ncontacts + 1) * 2 * sizeof *contacts);
		WCHAR *w = utf8_to_wcs(number);
		contacts[2 * ncontacts] = std_number(w);
		contacts[2 * ncontacts++ + 1] = utf8_to_wcs(line + pos);
		free(w);
	}
	tbl_load(profileID, TABLEID_CALLLOG, &t);
	for (int i = t.n - 1; i >= 0 && !checkAgainstCallLog; i--) {
		RecordTypeAll *r = (RecordTypeAll *)tbl_rec(&t, i);
		if (r->datetime.year == year && r->datetime.month == month) tbl_remove(&t, i);
	}
	if (f) rewind(f);
	while (f && getline(&line, &cap, f) > 0) {
		LogRecord rec;
		TallenorDateTimeType *d = &rec.all.datetime;
		uint32_t a = 0, b = 0, c = 0;
		memset(&rec, 0, sizeof rec);
		rec.all.mcc = mcc;
		rec.all.mnc = mnc;
		if (sscanf(line, "%7s", kind) < 1) continue;
		int data = !strcmp(kind, "DATA"), n = data
			? sscanf(line, "%*s %d-%d-%d %d:%d:%d %63s %u %u %u %hu %hu", &d->year, &d->month, &d->day,
				 &d->hour, &d->minute, &d->second, text, &a, &b, &c, &rec.all.mcc, &rec.all.mnc)
			: sscanf(line, "%*s %d-%d-%d %d:%d:%d %63s %63s %u %hu %hu", &d->year, &d->month, &d->day,
				 &d->hour, &d->minute, &d->second, text, number, &a, &rec.all.mcc, &rec.all.mnc);
		if (n < (data ? 10 : 9) || d->year != year || d->month != month) continue;
		rec.all.roaming = rec.all.mcc != mcc || rec.all.mnc != mnc;
		LogDirectionType dir = !strcmp(text, "OUT") ? directionOut : directionIn;
		if (!strcmp(kind, "CALL")) {
			rec.all.type = logRecordVoice;
			rec.lun.voice = (RecordTypeVoice){ .duration = a, .direction = dir, .missed = !strcmp(text, "MISSED") };
		} else if (!strcmp(kind, "SMS")) {
			rec.all.type = logRecordSms;
			rec.lun.sms = (RecordTypeSms){ .parts = a, .direction = dir };
		} else if (data) {
			rec.all.type = logRecordData;
			rec.lun.data = (RecordTypeData){ .bytesIn = a, .bytesOut = b, .duration = c,
				.connection = !strcmp(text, "CSD") ? connectionCSD : connectionGPRS };
		} else continue;
		if (!data) rec.all.number = utf8_to_wcs(number);
		WCHAR *num = std_number(rec.all.number), *contact = NULL;
		for (int i = 0; i < ncontacts && !contact && *num; i++)
			if (!wcs_cmp(num, contacts[2 * i])) contact = contacts[2 * i + 1];
		if (rec.all.type == logRecordVoice) rec.lun.voice.contact = contact;
		if (rec.all.type == logRecordSms) rec.lun.sms.contact = contact;
		int there = 0;
		for (int i = 0; i < t.n && checkAgainstCallLog && !there; i++) {
			RecordTypeAll *r = (RecordTypeAll *)tbl_rec(&t, i);
			there = r->type == rec.all.type && dt_key(&r->datetime) == dt_key(d) && !wcs_cmp(r->number, rec.all.number);
		}
		if (!there) tbl_add(&t, &rec);
		free(rec.all.number);
		free(num);
	}
	int ok = tbl_save(profileID, &t);
	tbl_free(&t);
	for (int i = 0; i < 2 * ncontacts; i++) free(contacts[i]);
	free(contacts);
	free(line);
	if (f) fclose(f);
	return ok ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}

int tallenor_writeCallLogToCSV(uint32_t profileID, const WCHAR *filename, int lang)
{
	static const char *types[] = { "", "CALL", "SMS", "MMS", "DATA", "VOIP" }, *dirs[] = { "", "IN", "OUT", "MISSED" };
	static const TallenorDateTimeType all = { -1 };
	char sep = lang == 1 ? ';' : ',', *path = wcs_to_utf8(filename);
	uint32_t scale = 1;
	Table t;
	tbl_load(0, TABLEID_PROFILES, &t);
	ProfileRecord *p = (ProfileRecord *)tbl_find(&t, profileID);
	int decimals = p ? p->decimals : 0;
	tbl_free(&t);
	for (int i = 0; i < decimals; i++) scale *= 10;
	FILE *f = fopen(path, "w");
	free(path);
	if (!f) return ERROR_ACCESS_DENIED;
	tbl_load(profileID, TABLEID_CALLLOG, &t);
	select_sort(&t, SORTBY_DATETIME_ASC, logRecordAll, &all, FALSE, NULL);
	for (int i = 0; i < t.n; i++) {
		LogRecord *r = (LogRecord *)tbl_rec(&t, i);
		const TallenorDateTimeType *d = &r->all.datetime;
		uint32_t secs = 0, parts = 0, in = 0, out = 0, dir = 0;
		WCHAR *contact = NULL;
		if (r->all.type == logRecordVoice) {
			secs = r->lun.voice.duration;
			dir = r->lun.voice.missed ? directionMissed : r->lun.voice.direction;
			contact = r->lun.voice.contact;
		} else if (r->all.type == logRecordSms) {
			parts = r->lun.sms.parts;
			dir = r->lun.sms.direction;
			contact = r->lun.sms.contact;
		} else if (r->all.type == logRecordData) {
			secs = r->lun.data.duration;
			in = r->lun.data.bytesIn;
			out = r->lun.data.bytesOut;
		}
		char *number = wcs_to_utf8(r->all.number), *name = wcs_to_utf8(contact);
		fprintf(f, "%04d-%02d-%02d%c%02d:%02d:%02d%c%s%c%s%c%s%c\"", d->year, d->month, d->day, sep, d->hour, d->minute,
			d->second, sep, types[r->all.type], sep, dirs[dir], sep, number, sep);
		for (char *c = name; *c; c++) {
			if (*c == '"') fputc('"', f);
			fputc(*c, f);
		}
		fprintf(f, "\"%c%u%c%u%c%u%c%u%c%u", sep, secs, sep, parts, sep, in, sep, out, sep, r->all.cost / scale);
		if (decimals > 0) fprintf(f, "%c%0*u", lang == 1 ? ',' : '.', decimals, r->all.cost % scale);
		fputc('\n', f);
		free(number);
		free(name);
	}
	tbl_free(&t);
	return fclose(f) == 0 ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}
