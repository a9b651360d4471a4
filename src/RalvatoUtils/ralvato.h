/*
 * RalvatoUtils: CymeLin's own native library (RalvatoUtils.dll of src/DbConn.cs, built as
 * libRalvatoUtils.so beside CymeLin.exe). This header holds what its .c files share: the constants (their
 * values must match those DbConn's static constructor gives in src/DbConn.Data.cs), the record
 * structs mirroring src/Definitions.cs exactly (bool is a 4-byte BOOL, strings are UTF-16 pointers, enums
 * int32) and the table storage helpers of db.c (the storage format is described at the top of db.c).
 */
#ifndef RALVATO_H
#define RALVATO_H

#include <stddef.h>
#include <stdint.h>

typedef int32_t BOOL;
typedef uint16_t WCHAR;
#define TRUE 1
#define FALSE 0

/* ---- constants shared with DbConn (must match src/DbConn.Data.cs) ---- */
enum { CHECKDB_SUCCESS, CHECKDB_ERRORVERSION, CHECKDB_ERRORSTRUCTURE };
enum {
	SORTBY_DATETIME_ASC, SORTBY_DATETIME_DESC, SORTBY_TYPE_DATETIME_ASC, SORTBY_TYPE_DATETIME_DESC,
	SORTBY_ISCALCULATED_DESC, SORTBY_NUMBER, DEST_SORTBY_LOC_ACT, NUMBERPATTERN_SORTBY_FKID,
	NUMBERPATTERN_SORTBY_NAME, NUMBERPATTERN_SORTBY_LOCDIR, LOCATION_SORTBY_NAME, LOCNETWORK_SORTBY_FKID,
	LOCNETWORK_SORTBY_MCCMNC, LOCDATA_SORTBY_FKID, LOCHOLIDAY_SORTBY_FKID, LOCPEAK_SORTBY_FKID, ROLLOVER_SORTBY_YMD
};
enum {
	TABLEID_PROFILES, TABLEID_CALLLOG, TABLEID_DESTINATION, TABLEID_NUMBERPATTERN, TABLEID_LOCATION,
	TABLEID_LOCNETWORK, TABLEID_LOCDATA, TABLEID_LOCHOLIDAY, TABLEID_LOCPEAK, TABLEID_ROLLOVER,
	TABLEID_PERIODVALUES, TABLEID_PERIODDATAVALUES, TABLE_COUNT
};
/* Win32 error codes */
#define ERROR_SUCCESS 0
#define ERROR_TOO_MANY_OPEN_FILES 4
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_OUTOFMEMORY 14
#define ERROR_SEEK 25
#define ERROR_SHARING_VIOLATION 32
#define ERROR_HANDLE_DISK_FULL 39
#define ERROR_INVALID_PARAMETER 87
#define ERROR_NO_MORE_ITEMS 259
#define INVALID_HANDLE_VALUE ((void *)-1)

/* ---- enums and records of src/Definitions.cs ---- */
typedef enum { connectionUnknown, connectionGPRS, connectionCSD, connectionWLAN, connectionCDMA, connectionBluetooth } DataConnectionType;
typedef enum { directionAll, directionIn, directionOut, directionMissed } LogDirectionType;
typedef enum { logRecordAll, logRecordVoice, logRecordSms, logRecordMms, logRecordData, logRecordVoip } LogRecordType;

typedef struct { int32_t year, month, day, hour, minute, second; } TallenorDateTimeType;

typedef struct {
	uint32_t id;
	WCHAR *name;
	uint32_t incrementFirst, incrementNext, voicePeak, voiceOffpeak, voiceWeekend;
	BOOL weekendEnabled;
	uint32_t sms, mms;
	BOOL firstMinuteFree, chargeDeductIncl, useIncluded;
	uint32_t incrementFirstHZ, incrementNextHZ, voicePeakHZ, voiceOffpeakHZ, voiceWeekendHZ;
	BOOL weekendEnabledHZ;
	uint32_t smsHZ, mmsHZ;
	BOOL firstMinuteFreeHZ, chargeDeductInclHZ, useIncludedHZ;
	LogDirectionType direction;
	BOOL isDefault;
	uint32_t fk_locationID;
} DestinationRecord;

typedef struct {
	uint32_t id;
	WCHAR *name;
	DataConnectionType type;
	uint32_t increment, month, dayorsession;
	BOOL isPerDay;
	uint32_t costPerIncrement;
	BOOL billingByTime;
	uint32_t includedData;
	BOOL unlimitedData, isDefault;
	uint32_t fk_locationID;
} LocationDataRecord;

typedef struct {
	uint32_t id;
	WCHAR *name;
	TallenorDateTimeType holiday;
	uint32_t fk_locationID;
} LocationHolidayRecord;

typedef struct {
	uint32_t id;
	uint16_t mcc, mnc;
	WCHAR *name;
	uint32_t fk_locationID;
} LocationNetworkRecord;

typedef struct {
	uint32_t id;
	uint32_t monthuStart, monthuEnd, friStart, friEnd, satStart, satEnd, sunStart, sunEnd;
	uint32_t weekendStartDay, weekendStart, weekendEndDay, weekendEnd;
	uint32_t fk_locationID;
} LocationPeaktimesRecord;

typedef struct {
	uint32_t id;
	BOOL isHome, holidayIsOffpeak, allCallsFree;
	WCHAR *name, *prefix, *intprefix;
} LocationRecord;

typedef struct {
	uint32_t id;
	TallenorDateTimeType datetime;
	int16_t timezone;
	LogRecordType type;
	uint32_t cost;
	uint16_t mcc, mnc;
	BOOL roaming, homezone, isCalculated;
	uint32_t fk_billingbaseID;
	WCHAR *number;
} RecordTypeAll;

typedef struct {
	BOOL firstRecordInDay, firstRecordInMonth;
	uint32_t duration, durationBilled, bytesIn, bytesOut, bytesBilled, ipAdress;
	int32_t signalStrength;
	DataConnectionType connection;
	WCHAR *apn, *networkInterface, *application;
} RecordTypeData;

typedef struct {
	uint32_t bytes, bytesBilled;
	LogDirectionType direction;
	WCHAR *apn, *contact;
} RecordTypeMms;

typedef struct {
	uint32_t parts, partsBilled;
	LogDirectionType direction;
	WCHAR *contact;
} RecordTypeSms;

typedef struct {
	uint32_t duration, durationBilled;
	LogDirectionType direction;
	WCHAR *contact;
	int32_t signalStrength;
	BOOL dropped, missed;
} RecordTypeVoice;

typedef struct {
	uint32_t duration, durationBilled, bytesIn, bytesOut, bytesBilled, ipAdress;
	int32_t signalStrength;
	LogDirectionType direction;
	WCHAR *contact;
} RecordTypeVoip;

/* a call-log record: the common part, then the part of its type (C# declares the union as its largest
   member, RecordTypeData) */
typedef struct {
	RecordTypeAll all;
	union { RecordTypeVoice voice; RecordTypeSms sms; RecordTypeMms mms; RecordTypeData data; RecordTypeVoip voip; } lun;
} LogRecord;

typedef struct {
	uint32_t id;
	WCHAR *pattern;
	BOOL isPattern;
	LogDirectionType direction;
	uint32_t fk_destinationID, fk_locationID;
} NumberPatternRecord;

typedef struct {
	uint32_t id, year, month;
	uint32_t quantityData, quantityVoice, quantitySms, quantityMms, quantityVoip;
	uint32_t durationVoice, durationVoiceBilled, partsSms, partsSmsBilled;
	uint32_t costVoice, costSms, costMms, costData, costVoip, costTotal, costEstimated;
	uint32_t includedMinPeakUsed, includedMinOffpeakUsed, includedMinWeekendUsed, includedMinAnytimeUsed;
	uint32_t includedMinRollover, includedSmsUsed, includedMmsUsed;
	uint32_t displayIncVoice, displayIncSms, displayIncData, displayTotalVoice, displayTotalSms, displayTotalData;
	uint32_t displayRemVoice, displayRemSms, displayRemData;
} PeriodRecord;

typedef struct {
	uint32_t id;
	WCHAR *imsi, *name, *currency;
	int32_t decimals;
	uint32_t billingPeriodStart, monthlyFee, minTurnover, rebate;
	uint32_t includedVoiceAnyTime, includedMinPeak, includedMinOffpeak, includedMinWeekend, includedMinMonth;
	uint32_t inclusiveSms, inclusiveMms, inclusiveDataVolume, inclusiveDataTime;
	BOOL useHomezone, isActive, unlimitedAnyTime, useAnyTime, unlimitedPeak, unlimitedOffPeak, unlimitedWeekend;
	BOOL unlimitedSms, unlimitedMms, useRollover, unlimitedDataGPRS, dirtyFlag;
} ProfileRecord;

typedef struct {
	uint32_t id, year, month;
	BOOL manualEntered;
	uint32_t value;
} RolloverRecord;

/* DbConn.DeviceInfo */
typedef struct {
	WCHAR *lineState, *registerState, *GPRSClass, *systemType, *operatorName, *operatorShortName;
	WCHAR *model, *revision, *serialNumber, *manufacturer, *subscriberNumber;
	int32_t signalLevel, signalDbm;
	BOOL isGSM, isCDMA;
	int64_t errorCode;
} DeviceInfo;

/* ---- table storage (db.c): all records of one table of one profile (the profiles table: profile 0) ---- */
typedef struct {
	int table;
	uint32_t nextid;	/* the id the next added record gets */
	int n, cap;
	char *recs;		/* n records of the table's struct, strings malloc'd */
} Table;

int tbl_load(uint32_t profileID, int tableID, Table *t);	/* a missing file is an empty table */
int tbl_save(uint32_t profileID, Table *t);			/* nonzero on success */
void tbl_free(Table *t);
char *tbl_rec(Table *t, int i);
char *tbl_find(Table *t, uint32_t id);
char *tbl_add(Table *t, const void *rec);			/* copies rec (and its strings) under a new id */
void tbl_remove(Table *t, int i);
void rec_copy(int tableID, void *dst, const void *src);	/* copies the strings too */
void rec_free(int tableID, void *rec);				/* frees the strings */
void db_path(char *buf, size_t len, uint32_t profileID, int tableID);
void *tallenor_open(uint32_t profileID, int tableID);
Table *handle_table(void *hDataBase);		/* the records a handle holds */

/* strings (NULL counts as "") */
size_t wcs_len(const WCHAR *s);
int wcs_cmp(const WCHAR *a, const WCHAR *b);
WCHAR *wcs_dup(const WCHAR *s);
WCHAR *utf8_to_wcs(const char *s);		/* malloc'd */
char *wcs_to_utf8(const WCHAR *s);		/* malloc'd, surrogate pairs joined */
WCHAR *std_number(const WCHAR *number);	/* malloc'd: what tallenor_standardizeNumber returns */

/* db.c functions other files call */
int tallenor_getLocation(uint32_t profileID, uint16_t mcc, uint16_t mnc, LocationRecord *precord);
int tallenor_getDestinationIDByNumber(uint32_t *destinationID, uint32_t profileID, uint32_t locationID, uint32_t direction, const WCHAR *number);
int tallenor_getDataConnectionIDByType(uint32_t *connectionID, uint32_t profileID, uint32_t locationID, DataConnectionType type);
int tallenor_setDirtyFlag(uint32_t profileID, BOOL flag);

/* device.c */
void app_path(char *buf, size_t len);	/* the folder of this library, with a trailing '/' */

/* calllog.c */
int tallenor_duplicateCallLog(uint32_t profileIDFrom, uint32_t profileIDTo);

#endif
