/*
 * RalvatoUtils: tallenor_importXML, a downloaded rate plan (the tariff document of XmlTariff.Tariff, or a file
 * when isFile) becomes a new profile; its id goes to *profileID. The profile is neither active nor tied to a SIM
 * (the caller does that). Parsed with libxml2.
 *
 * The document: the root <profile version="1.0"> (another version or an unreadable document: nothing is
 * imported, ERROR_INVALID_PARAMETER), in it <location>s, in these <locationNetwork>, <locationPeaktimes>,
 * <locationHoliday>, <locationData> and <destination>s with their <numberPattern>s (the element names are the
 * record structs' of src/Definitions.cs without "Record", the attribute names their fields). Values as stored
 * (ralvato.h), but: money and the destinations' increments in currency units ("0.29"), stored x 10^decimals
 * of the profile (decimals="4" if absent); peak times "hh:mm"; a holiday "yyyy-mm-dd"; booleans true/false or
 * 1/0; enums and weekdays (0 = Sunday ... 6 = Saturday) as numbers. A number pattern has the direction of its
 * destination. A GPRS or CSD data connection is imported on a GSM device only, a CDMA one on a CDMA device only.
 */
#include "ralvato.h"
#include <libxml/parser.h>
#include <libxml/tree.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { const char *name; char kind; unsigned short off; } Attr;	/* kind: u h b s m(oney) t(ime) d(ate) */
#define A(T, m, k) { #m, k, offsetof(T, m) }
#define N(a) a, (int)(sizeof a / sizeof a[0])

static const Attr a_profile[] = {
	A(ProfileRecord, name, 's'), A(ProfileRecord, currency, 's'), A(ProfileRecord, decimals, 'u'),
	A(ProfileRecord, billingPeriodStart, 'u'), A(ProfileRecord, monthlyFee, 'm'), A(ProfileRecord, minTurnover, 'm'),
	A(ProfileRecord, rebate, 'm'), A(ProfileRecord, includedVoiceAnyTime, 'u'), A(ProfileRecord, includedMinPeak, 'u'),
	A(ProfileRecord, includedMinOffpeak, 'u'), A(ProfileRecord, includedMinWeekend, 'u'),
	A(ProfileRecord, includedMinMonth, 'u'), A(ProfileRecord, inclusiveSms, 'u'), A(ProfileRecord, inclusiveMms, 'u'),
	A(ProfileRecord, inclusiveDataVolume, 'u'), A(ProfileRecord, inclusiveDataTime, 'u'),
	A(ProfileRecord, useHomezone, 'b'), A(ProfileRecord, unlimitedAnyTime, 'b'), A(ProfileRecord, useAnyTime, 'b'),
	A(ProfileRecord, unlimitedPeak, 'b'), A(ProfileRecord, unlimitedOffPeak, 'b'), A(ProfileRecord, unlimitedWeekend, 'b'),
	A(ProfileRecord, unlimitedSms, 'b'), A(ProfileRecord, unlimitedMms, 'b'), A(ProfileRecord, useRollover, 'b'),
	A(ProfileRecord, unlimitedDataGPRS, 'b') };
static const Attr a_location[] = {
	A(LocationRecord, isHome, 'b'), A(LocationRecord, holidayIsOffpeak, 'b'), A(LocationRecord, allCallsFree, 'b'),
	A(LocationRecord, name, 's'), A(LocationRecord, prefix, 's'), A(LocationRecord, intprefix, 's') };
static const Attr a_network[] = {
	A(LocationNetworkRecord, mcc, 'h'), A(LocationNetworkRecord, mnc, 'h'), A(LocationNetworkRecord, name, 's') };
static const Attr a_peak[] = {
	A(LocationPeaktimesRecord, monthuStart, 't'), A(LocationPeaktimesRecord, monthuEnd, 't'),
	A(LocationPeaktimesRecord, friStart, 't'), A(LocationPeaktimesRecord, friEnd, 't'),
	A(LocationPeaktimesRecord, satStart, 't'), A(LocationPeaktimesRecord, satEnd, 't'),
	A(LocationPeaktimesRecord, sunStart, 't'), A(LocationPeaktimesRecord, sunEnd, 't'),
	A(LocationPeaktimesRecord, weekendStartDay, 'u'), A(LocationPeaktimesRecord, weekendStart, 't'),
	A(LocationPeaktimesRecord, weekendEndDay, 'u'), A(LocationPeaktimesRecord, weekendEnd, 't') };
static const Attr a_holiday[] = { A(LocationHolidayRecord, name, 's'), A(LocationHolidayRecord, holiday, 'd') };
static const Attr a_data[] = {
	A(LocationDataRecord, name, 's'), A(LocationDataRecord, type, 'u'), A(LocationDataRecord, increment, 'u'),
	A(LocationDataRecord, month, 'm'), A(LocationDataRecord, dayorsession, 'm'), A(LocationDataRecord, isPerDay, 'b'),
	A(LocationDataRecord, costPerIncrement, 'm'), A(LocationDataRecord, billingByTime, 'b'),
	A(LocationDataRecord, includedData, 'u'), A(LocationDataRecord, unlimitedData, 'b'), A(LocationDataRecord, isDefault, 'b') };
static const Attr a_destination[] = {
	A(DestinationRecord, name, 's'), A(DestinationRecord, incrementFirst, 'm'), A(DestinationRecord, incrementNext, 'm'),
	A(DestinationRecord, voicePeak, 'm'), A(DestinationRecord, voiceOffpeak, 'm'), A(DestinationRecord, voiceWeekend, 'm'),
	A(DestinationRecord, weekendEnabled, 'b'), A(DestinationRecord, sms, 'm'), A(DestinationRecord, mms, 'm'),
	A(DestinationRecord, firstMinuteFree, 'b'), A(DestinationRecord, chargeDeductIncl, 'b'), A(DestinationRecord, useIncluded, 'b'),
	A(DestinationRecord, incrementFirstHZ, 'm'), A(DestinationRecord, incrementNextHZ, 'm'), A(DestinationRecord, voicePeakHZ, 'm'),
	A(DestinationRecord, voiceOffpeakHZ, 'm'), A(DestinationRecord, voiceWeekendHZ, 'm'), A(DestinationRecord, weekendEnabledHZ, 'b'),
	A(DestinationRecord, smsHZ, 'm'), A(DestinationRecord, mmsHZ, 'm'), A(DestinationRecord, firstMinuteFreeHZ, 'b'),
	A(DestinationRecord, chargeDeductInclHZ, 'b'), A(DestinationRecord, useIncludedHZ, 'b'), A(DestinationRecord, direction, 'u'),
	A(DestinationRecord, isDefault, 'b') };
static const Attr a_pattern[] = { A(NumberPatternRecord, pattern, 's'), A(NumberPatternRecord, isPattern, 'b') };
static const Attr a_decimals = A(ProfileRecord, decimals, 'u'), a_type = A(LocationDataRecord, type, 'u');

/* the elements inside a location: their table, attributes and fk_locationID */
static const struct { const char *name; int table; const Attr *a; int n; size_t loc; } inside[] = {
	{ "locationNetwork", TABLEID_LOCNETWORK, N(a_network), offsetof(LocationNetworkRecord, fk_locationID) },
	{ "locationPeaktimes", TABLEID_LOCPEAK, N(a_peak), offsetof(LocationPeaktimesRecord, fk_locationID) },
	{ "locationHoliday", TABLEID_LOCHOLIDAY, N(a_holiday), offsetof(LocationHolidayRecord, fk_locationID) },
	{ "locationData", TABLEID_LOCDATA, N(a_data), offsetof(LocationDataRecord, fk_locationID) },
	{ "destination", TABLEID_DESTINATION, N(a_destination), offsetof(DestinationRecord, fk_locationID) } };

/* "12.345" in units of 10^-decimals (digits beyond them are cut off) */
static uint32_t money(const char *s, int decimals)
{
	uint64_t v = 0;
	int d = -1;	/* digits after the point so far */
	for (; *s && d < decimals; s++)
		if (*s == '.') d = 0;
		else if (*s >= '0' && *s <= '9') { v = v * 10 + (*s - '0'); if (d >= 0) d++; }
	for (d = d < 0 ? 0 : d; d < decimals; d++) v *= 10;
	return (uint32_t)v;
}

/* fills the record from the element's attributes */
static void read_attrs(xmlNode *n, const Attr *a, int na, void *rec, int decimals)
{
	for (int i = 0; i < na; i++) {
		char *s = (char *)xmlGetProp(n, (const xmlChar *)a[i].name);
		void *at = (char *)rec + a[i].off;
		unsigned h = 0, m = 0;
		TallenorDateTimeType *d = at;
		if (!s) continue;
		switch (a[i].kind) {
		case 's': *(WCHAR **)at = utf8_to_wcs(s); break;
		case 'h': *(uint16_t *)at = strtoul(s, NULL, 10); break;
		case 'b': *(BOOL *)at = !strcmp(s, "true") || !strcmp(s, "1"); break;
		case 'm': *(uint32_t *)at = money(s, decimals); break;
		case 't': sscanf(s, "%u:%u", &h, &m); *(uint32_t *)at = h * 3600 + m * 60; break;
		case 'd': sscanf(s, "%d-%d-%d", &d->year, &d->month, &d->day); break;
		default: *(uint32_t *)at = strtoul(s, NULL, 10);
		}
		xmlFree(s);
	}
}

/* adds the element as a record of the table (its other fields as rec holds them); returns its id */
static uint32_t add(Table *t, xmlNode *n, const Attr *a, int na, void *rec, int decimals)
{
	read_attrs(n, a, na, rec, decimals);
	uint32_t id = *(uint32_t *)tbl_add(t, rec);
	rec_free(t->table, rec);
	return id;
}

static int is(xmlNode *n, const char *name) { return n->type == XML_ELEMENT_NODE && !strcmp((const char *)n->name, name); }

int tallenor_importXML(const WCHAR *xmlContent, BOOL isFile, uint32_t *profileID, BOOL isGSM, BOOL isCDMA)
{
	char *text = wcs_to_utf8(xmlContent);
	xmlDoc *doc = isFile ? xmlReadFile(text, NULL, XML_PARSE_NONET) : xmlReadMemory(text, (int)strlen(text), NULL, "UTF-8", XML_PARSE_NONET);
	free(text);
	xmlNode *root = doc ? xmlDocGetRootElement(doc) : NULL;
	char *version = root && is(root, "profile") ? (char *)xmlGetProp(root, (const xmlChar *)"version") : NULL;
	int ok = version && !strcmp(version, "1.0");
	xmlFree(version);
	if (!ok) { xmlFreeDoc(doc); return ERROR_INVALID_PARAMETER; }

	union { ProfileRecord p; LocationRecord l; DestinationRecord d; NumberPatternRecord np; LocationDataRecord ld; char c[256]; } rec = { { 0 } };
	Table t[TABLE_COUNT];
	rec.p.decimals = 4;
	read_attrs(root, &a_decimals, 1, &rec, 0);	/* first: the money depends on them */
	int decimals = rec.p.decimals;
	tbl_load(0, TABLEID_PROFILES, &t[0]);
	uint32_t id = add(&t[0], root, N(a_profile), &rec, decimals);
	ok = tbl_save(0, &t[0]);
	tbl_free(&t[0]);
	for (int i = TABLEID_DESTINATION; i <= TABLEID_LOCPEAK; i++) tbl_load(id, i, &t[i]);

	for (xmlNode *l = root->children; l; l = l->next) {
		if (!is(l, "location")) continue;
		memset(&rec, 0, sizeof rec);
		uint32_t locationID = add(&t[TABLEID_LOCATION], l, N(a_location), &rec, decimals);
		for (xmlNode *e = l->children; e; e = e->next)
			for (int i = 0; i < (int)(sizeof inside / sizeof inside[0]); i++) {
				if (!is(e, inside[i].name)) continue;
				memset(&rec, 0, sizeof rec);
				*(uint32_t *)(rec.c + inside[i].loc) = locationID;
				if (inside[i].table == TABLEID_LOCDATA) {
					read_attrs(e, &a_type, 1, &rec, decimals);
					if ((rec.ld.type == connectionCDMA && !isCDMA) || ((rec.ld.type == connectionGPRS || rec.ld.type == connectionCSD) && !isGSM)) continue;
				}
				uint32_t recID = add(&t[inside[i].table], e, inside[i].a, inside[i].n, &rec, decimals);
				LogDirectionType direction = rec.d.direction;
				for (xmlNode *p = e->children; inside[i].table == TABLEID_DESTINATION && p; p = p->next) {
					if (!is(p, "numberPattern")) continue;
					memset(&rec, 0, sizeof rec);
					rec.np.direction = direction;
					rec.np.fk_destinationID = recID;
					rec.np.fk_locationID = locationID;
					add(&t[TABLEID_NUMBERPATTERN], p, N(a_pattern), &rec, decimals);
				}
			}
	}
	for (int i = TABLEID_DESTINATION; i <= TABLEID_LOCPEAK; i++) {
		ok &= tbl_save(id, &t[i]);
		tbl_free(&t[i]);
	}
	xmlFreeDoc(doc);
	*profileID = id;
	return ok ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}
