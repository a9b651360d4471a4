/*
 * RalvatoUtils: the bill. tallenor_calculatePeriod rates every call-log record of a billing period by the profile's
 * rate plan, writes the costs back into the call log and stores the period's PeriodRecord
 * in the PERIODVALUES table (one record per year and month, the month the period is named after: the month of
 * its end); tallenor_getPeriodByDate reads that record back.
 * Where the rules say nothing, this file chooses:
 * - Records are rated in the order of their start; included minutes, SMS and data go to the earlier ones.
 * - Stored tariffs: INCREMENTFIRST/INCREMENTNEXT are seconds x 10^DECIMALS (the form edits them as tariffs); an
 *   increment of 0 is 1 s. A voice cost is rounded to the nearest money unit (seconds x price / 60).
 * - Included minutes are seconds (the forms store minutes x 60). FIRSTMINUTEFREE: the free minute is neither
 *   charged nor taken from the included minutes. A weekend call of a destination without WEEKENDENABLED is
 *   priced and counted as off-peak. Rollover: the period's rollover VALUE is used after the record's own pool; the
 *   unused included minutes of a period (rollover included) become the VALUE of the next period's rollover record
 *   unless that one is MANUALENTERED. UNLIMITED* pools count as none in the display* values.
 * - Included SMS are taken by outgoing SMS only; PARTSBILLED is PARTS. ALLCALLSFREE frees incoming voice calls,
 *   which then have no billed duration. A record's ROAMING is set when its location is not the home location.
 * - Data: the amount is BYTESIN + BYTESOUT, or the duration when billed by time (then DURATIONBILLED, else
 *   BYTESBILLED, holds the amount rounded up to whole INCREMENTs). Included data is per data connection and
 *   period; charged blocks are rounded up. DAYORSESSION is charged with UNLIMITEDDATA too (a flat rate per day);
 *   once per calendar day of the connection (ISPERDAY), else per session. The profile's data and MMS allowances
 *   and the data connection's MONTH are not used (no form edits them); MMS and VoIP records cost 0.
 * - Display: voice total is the billed duration, SMS total the parts, data total the bytes; included data is that
 *   of the connections billed by data. costEstimated = MONTHLYFEE + usage costs x days of the period / days
 *   elapsed (today counted; a past period: all) - REBATE, at least MINTURNOVER, as costTotal is.
 * - A calculation while the profile is dirty also marks the records of other periods not calculated and drops
 *   the other periods' stored PeriodRecords, as their costs no longer hold.
 */
#include "ralvato.h"
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define UNLIMITED 0xFFFFFFFFu
enum { ANYTIME, PEAK, OFFPEAK, WEEKEND };

/* the part of a DestinationRecord that its _HZ part repeats */
typedef struct {
	uint32_t incrementFirst, incrementNext, voicePeak, voiceOffpeak, voiceWeekend;
	BOOL weekendEnabled;
	uint32_t sms, mms;
	BOOL firstMinuteFree, chargeDeductIncl, useIncluded;
} Tariff;

/* days since 1970-01-01 (a Thursday) */
static long days(int y, int m, int d)
{
	y -= m <= 2;
	int yoe = y % 400, doy = (153 * (m > 2 ? m - 3 : m + 9) + 2) / 5 + d - 1;
	return (long)(y / 400) * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy - 719468;
}

static long long when(const TallenorDateTimeType *t)
{
	return days(t->year, t->month, t->day) * 86400LL + t->hour * 3600 + t->minute * 60 + t->second;
}

/* takes up to want from a pool; returns what it took */
static uint32_t take(uint32_t *pool, uint32_t want)
{
	uint32_t n = *pool < want ? *pool : want;
	if (*pool != UNLIMITED) *pool -= n;
	return *pool == UNLIMITED ? want : n;
}

static int within(uint32_t t, uint32_t start, uint32_t end)
{
	return start <= end ? t >= start && t < end : t >= start || t < end;
}

/* the time class of a start in a location: holiday, weekend window, else the peak window of its weekday */
static int time_class(Table *hol, Table *peak, const LocationRecord *l, const TallenorDateTimeType *t)
{
	uint32_t sec = t->hour * 3600 + t->minute * 60 + t->second, wd = (days(t->year, t->month, t->day) + 4) % 7;
	for (int i = 0; i < hol->n; i++) {
		LocationHolidayRecord *h = (LocationHolidayRecord *)tbl_rec(hol, i);
		if (h->fk_locationID == l->id && h->holiday.year == t->year && h->holiday.month == t->month && h->holiday.day == t->day)
			return l->holidayIsOffpeak ? OFFPEAK : WEEKEND;
	}
	for (int i = 0; i < peak->n; i++) {
		LocationPeaktimesRecord *p = (LocationPeaktimesRecord *)tbl_rec(peak, i);
		if (p->fk_locationID != l->id) continue;
		if (p->weekendStartDay * 86400 + p->weekendStart != p->weekendEndDay * 86400 + p->weekendEnd
		    && within(wd * 86400 + sec, p->weekendStartDay * 86400 + p->weekendStart, p->weekendEndDay * 86400 + p->weekendEnd))
			return WEEKEND;
		uint32_t *w = wd == 0 ? &p->sunStart : wd == 6 ? &p->satStart : wd == 5 ? &p->friStart : &p->monthuStart;
		return within(sec, w[0], w[1]) ? PEAK : OFFPEAK;
	}
	return OFFPEAK;
}

static int by_start(const void *a, const void *b)
{
	long long x = when(&(*(LogRecord **)a)->all.datetime), y = when(&(*(LogRecord **)b)->all.datetime);
	return (x > y) - (x < y);
}

int tallenor_calculatePeriod(uint32_t profileID, TallenorDateTimeType *start, TallenorDateTimeType *end, PeriodRecord *prec)
{
	Table profiles, log, dest, data, hol, peak, roll, periods;
	tbl_load(0, TABLEID_PROFILES, &profiles);
	ProfileRecord *p = (ProfileRecord *)tbl_find(&profiles, profileID);
	if (!p) { tbl_free(&profiles); return ERROR_INVALID_PARAMETER; }
	tbl_load(profileID, TABLEID_CALLLOG, &log);
	tbl_load(profileID, TABLEID_DESTINATION, &dest);
	tbl_load(profileID, TABLEID_LOCDATA, &data);
	tbl_load(profileID, TABLEID_LOCHOLIDAY, &hol);
	tbl_load(profileID, TABLEID_LOCPEAK, &peak);
	tbl_load(profileID, TABLEID_ROLLOVER, &roll);
	tbl_load(profileID, TABLEID_PERIODVALUES, &periods);

	PeriodRecord pr = { 0, end->year, end->month };
	uint32_t factor = 1, roverIn = 0, rover, smsLeft = p->unlimitedSms ? UNLIMITED : p->inclusiveSms;
	for (int i = 0; i < p->decimals; i++) factor *= 10;
	for (int i = 0; i < roll.n; i++) {
		RolloverRecord *r = (RolloverRecord *)tbl_rec(&roll, i);
		if (p->useRollover && r->year == pr.year && r->month == pr.month) roverIn = r->value;
	}
	rover = roverIn;
	uint32_t incl[4] = { p->unlimitedAnyTime ? UNLIMITED : p->includedVoiceAnyTime, p->unlimitedPeak ? UNLIMITED : p->includedMinPeak,
		p->unlimitedOffPeak ? UNLIMITED : p->includedMinOffpeak, p->unlimitedWeekend ? UNLIMITED : p->includedMinWeekend }, left[4];
	uint32_t *used[4] = { &pr.includedMinAnytimeUsed, &pr.includedMinPeakUsed, &pr.includedMinOffpeakUsed, &pr.includedMinWeekendUsed };
	memcpy(left, incl, sizeof left);
	uint32_t *dataLeft = calloc(data.n + 1, sizeof *dataLeft);
	long *lastDay = calloc(data.n + 1, sizeof *lastDay);
	for (int i = 0; i < data.n; i++) dataLeft[i] = ((LocationDataRecord *)tbl_rec(&data, i))->includedData;

	/* the records of the period, by start; those of other periods are no longer calculated when the profile is dirty */
	LogRecord **recs = calloc(log.n + 1, sizeof *recs);
	int n = 0;
	long long from = when(start), to = when(end);
	for (int i = 0; i < log.n; i++) {
		LogRecord *r = (LogRecord *)tbl_rec(&log, i);
		if (when(&r->all.datetime) >= from && when(&r->all.datetime) <= to) recs[n++] = r;
		else if (p->dirtyFlag) r->all.isCalculated = FALSE;
	}
	qsort(recs, n, sizeof *recs, by_start);

	for (int i = 0; i < n; i++) {
		LogRecord *r = recs[i];
		LocationRecord loc = { 0 };
		uint32_t destID = 0, cost = 0;
		tallenor_getLocation(profileID, r->all.mcc, r->all.mnc, &loc);
		r->all.roaming = !loc.isHome;
		if (r->all.type == logRecordVoice || r->all.type == logRecordSms) {
			LogDirectionType dir = r->all.type == logRecordVoice ? r->lun.voice.direction : r->lun.sms.direction;
			tallenor_getDestinationIDByNumber(&destID, profileID, loc.id, dir, r->all.number);
		}
		DestinationRecord *d = (DestinationRecord *)tbl_find(&dest, destID);
		Tariff tf = { 0 };
		if (d) memcpy(&tf, r->all.homezone && p->useHomezone && loc.isHome ? &d->incrementFirstHZ : &d->incrementFirst, sizeof tf);

		if (r->all.type == logRecordVoice) {
			RecordTypeVoice *v = &r->lun.voice;
			uint32_t billed = 0, f = tf.incrementFirst / factor, nx = tf.incrementNext / factor;
			if (!v->missed && v->direction != directionMissed) {
				pr.quantityVoice++;
				pr.durationVoice += v->duration;
			}
			if (v->duration && !v->missed && v->direction != directionMissed && !(v->direction == directionIn && loc.allCallsFree)) {
				if (!f) f = 1;
				if (!nx) nx = 1;
				billed = v->duration <= f ? f : f + (v->duration - f + nx - 1) / nx * nx;
				uint32_t charged = !tf.firstMinuteFree ? billed : billed > 60 ? billed - 60 : 0, fromIncl = 0;
				int cls = time_class(&hol, &peak, &loc, &r->all.datetime);
				if (cls == WEEKEND && !tf.weekendEnabled) cls = OFFPEAK;
				if (tf.useIncluded) {
					int pool = p->useAnyTime ? ANYTIME : cls;
					fromIncl = take(&left[pool], charged);
					*used[pool] += fromIncl;
					fromIncl += take(&rover, charged - fromIncl);
				}
				uint32_t price = cls == PEAK ? tf.voicePeak : cls == OFFPEAK ? tf.voiceOffpeak : tf.voiceWeekend;
				cost = (uint32_t)(((uint64_t)(tf.chargeDeductIncl ? charged : charged - fromIncl) * price + 30) / 60);
			}
			v->durationBilled = billed;
			pr.durationVoiceBilled += billed;
			pr.costVoice += cost;
		} else if (r->all.type == logRecordSms) {
			RecordTypeSms *s = &r->lun.sms;
			uint32_t fromIncl = s->direction == directionOut ? take(&smsLeft, s->parts) : 0;
			cost = (s->parts - fromIncl) * tf.sms;
			s->partsBilled = s->parts;
			pr.quantitySms++;
			pr.partsSms += s->parts;
			pr.partsSmsBilled += s->parts;
			pr.includedSmsUsed += fromIncl;
			pr.costSms += cost;
		} else if (r->all.type == logRecordData) {
			RecordTypeData *dt = &r->lun.data;
			uint32_t connID = 0;
			LocationDataRecord *c = tallenor_getDataConnectionIDByType(&connID, profileID, loc.id, dt->connection) ? NULL
				: (LocationDataRecord *)tbl_find(&data, connID);
			dt->durationBilled = dt->bytesBilled = 0;
			if (c) {
				int k = (int)(((char *)c - data.recs) / sizeof *c);
				uint64_t amount = c->billingByTime ? dt->duration : (uint64_t)dt->bytesIn + dt->bytesOut, inc = c->increment ? c->increment : 1;
				uint64_t billed = (amount + inc - 1) / inc * inc, rest = billed - (c->unlimitedData ? billed : take(&dataLeft[k], billed));
				long day = days(r->all.datetime.year, r->all.datetime.month, r->all.datetime.day) + 1;
				cost = (uint32_t)((rest + inc - 1) / inc * c->costPerIncrement);
				if (!c->isPerDay || lastDay[k] != day) cost += c->dayorsession;
				lastDay[k] = day;
				*(c->billingByTime ? &dt->durationBilled : &dt->bytesBilled) = (uint32_t)billed;
			}
			pr.quantityData++;
			pr.displayTotalData += dt->bytesIn + dt->bytesOut;
			pr.costData += cost;
		} else if (r->all.type == logRecordMms) pr.quantityMms++;
		else if (r->all.type == logRecordVoip) pr.quantityVoip++;
		r->all.cost = cost;
		r->all.isCalculated = TRUE;
	}

	/* the period's values */
	uint32_t usage = pr.costVoice + pr.costSms + pr.costData;
	time_t now = time(NULL);
	struct tm *today = localtime(&now);
	long first = days(start->year, start->month, start->day), total = days(end->year, end->month, end->day) - first + 1;
	long elapsed = days(today->tm_year + 1900, today->tm_mon + 1, today->tm_mday) - first + 1;
	if (elapsed > total) elapsed = total;
	if (elapsed < 1) elapsed = 1;
	long long sum = (long long)p->monthlyFee + usage - p->rebate, est = p->monthlyFee + (long long)usage * total / elapsed - p->rebate;
	pr.costTotal = sum < p->minTurnover ? p->minTurnover : (uint32_t)sum;
	pr.costEstimated = est < p->minTurnover ? p->minTurnover : (uint32_t)est;
	pr.includedMinRollover = roverIn;
	for (int k = p->useAnyTime ? ANYTIME : PEAK; k <= (p->useAnyTime ? ANYTIME : WEEKEND); k++)
		if (incl[k] != UNLIMITED) {
			pr.displayIncVoice += incl[k];
			pr.displayRemVoice += left[k];
		}
	pr.displayIncVoice += roverIn;
	pr.displayRemVoice += rover;
	pr.displayTotalVoice = pr.durationVoiceBilled;
	pr.displayIncSms = p->unlimitedSms ? 0 : p->inclusiveSms;
	pr.displayRemSms = p->unlimitedSms ? 0 : smsLeft;
	pr.displayTotalSms = pr.partsSms;
	for (int k = 0; k < data.n; k++) {
		LocationDataRecord *c = (LocationDataRecord *)tbl_rec(&data, k);
		if (!c->billingByTime && !c->unlimitedData) {
			pr.displayIncData += c->includedData;
			pr.displayRemData += dataLeft[k];
		}
	}

	/* stored: the call log, the period (the only one left when the profile was dirty), the next rollover */
	for (int i = periods.n - 1; i >= 0; i--) {
		PeriodRecord *o = (PeriodRecord *)tbl_rec(&periods, i);
		if ((o->year == pr.year && o->month == pr.month) || p->dirtyFlag) tbl_remove(&periods, i);
	}
	tbl_add(&periods, &pr);
	if (p->useRollover) {
		RolloverRecord next = { 0, pr.month == 12 ? pr.year + 1 : pr.year, pr.month % 12 + 1, FALSE, pr.displayRemVoice }, *r = NULL;
		for (int i = 0; i < roll.n && !r; i++)
			if (((RolloverRecord *)tbl_rec(&roll, i))->year == next.year && ((RolloverRecord *)tbl_rec(&roll, i))->month == next.month)
				r = (RolloverRecord *)tbl_rec(&roll, i);
		if (!r) tbl_add(&roll, &next);
		else if (!r->manualEntered) r->value = next.value;
		tbl_save(profileID, &roll);
	}
	int ok = tbl_save(profileID, &log) && tbl_save(profileID, &periods) && tallenor_setDirtyFlag(profileID, FALSE) == ERROR_SUCCESS;
	if (prec) *prec = *(PeriodRecord *)tbl_rec(&periods, periods.n - 1);
	free(recs); free(dataLeft); free(lastDay);
	tbl_free(&profiles); tbl_free(&log); tbl_free(&dest); tbl_free(&data);
	tbl_free(&hol); tbl_free(&peak); tbl_free(&roll); tbl_free(&periods);
	return ok ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}

int tallenor_getPeriodByDate(uint32_t profileID, uint32_t month, uint32_t year, PeriodRecord *prec)
{
	Table periods;
	int ret = ERROR_NO_MORE_ITEMS;
	tbl_load(profileID, TABLEID_PERIODVALUES, &periods);
	for (int i = 0; i < periods.n && ret; i++) {
		PeriodRecord *o = (PeriodRecord *)tbl_rec(&periods, i);
		if (o->year == year && o->month == month) { *prec = *o; ret = ERROR_SUCCESS; }
	}
	tbl_free(&periods);
	return ret;
}
