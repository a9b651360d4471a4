/*
 * Plain value structs that lay out stored records for destinations and their rates, locations with
 * their networks, holidays, peak times and data tariffs, number patterns, billing periods,
 * profiles, rollovers and call and data log entries, plus the enums they use. Each struct holds
 * only public fields and has no methods, so any reading, writing or checking happens in the code
 * that uses them. Text-like fields such as name, prefix, pattern, number and apn are IntPtr rather
 * than string, so a record carries only the address and the memory behind it lives outside the
 * struct. A new record starts with all numbers zero, all bools false and every IntPtr equal to
 * IntPtr.Zero.
 */
using System;

namespace tallenor
{
    /// <summary>
    /// Rates for one destination. The first block of fields is repeated below with an HZ suffix,
    /// giving a second full set of increments, voice, SMS and MMS rates and flags.
    /// </summary>
    public struct DestinationRecord
    {
        public uint id;
        public IntPtr name;
        public uint incrementFirst;
        public uint incrementNext;
        public uint voicePeak;
        public uint voiceOffpeak;
        public uint voiceWeekend;
        public bool weekendEnabled;
        public uint sms;
        public uint mms;
        public bool firstMinuteFree;
        public bool chargeDeductIncl;
        public bool useIncluded;
        /// <summary>
        /// HZ copy of the fields above, one for one and in the same order; a change to one set
        /// usually needs the matching change in the other.
        /// </summary>
        public uint incrementFirstHZ;
        public uint incrementNextHZ;
        public uint voicePeakHZ;
        public uint voiceOffpeakHZ;
        public uint voiceWeekendHZ;
        public bool weekendEnabledHZ;
        public uint smsHZ;
        public uint mmsHZ;
        public bool firstMinuteFreeHZ;
        public bool chargeDeductInclHZ;
        public bool useIncludedHZ;
        public LogDirectionType direction;
        public bool isDefault;
        public uint fk_locationID;
    };
    
    /// <summary>
    /// Data tariff for a location, with a connection type, billing increment, a cost per increment
    /// and included or unlimited volume.
    /// </summary>
    public struct LocationDataRecord
    {
        public uint id;
        public IntPtr name;
        public DataConnectionType type;
        public uint increment;
        public uint month;
        public uint dayorsession;
        public bool isPerDay;
        public uint costPerIncrement;
        public bool billingByTime;
        public uint includedData;
        public bool unlimitedData;
        public bool isDefault;
        public uint fk_locationID;
    };
    
    /// <summary>
    /// Names a holiday date for a location; the date uses the TallenorDateTimeType from
    /// TallenorDateTime.
    /// </summary>
    public struct LocationHolidayRecord
    {
        public uint id;
       	public IntPtr name;   
        public TallenorDateTime.TallenorDateTimeType holiday;
        public uint fk_locationID;
    };
    
    /// <summary>
    /// A network is identified by its mcc and mnc pair, the same two fields that RecordTypeAll
    /// stores for each log entry.
    /// </summary>
    public struct LocationNetworkRecord
    {
        public uint id;
       
        public ushort mcc;
        public ushort mnc;
        public IntPtr name;
        public uint fk_locationID;
    };

    public struct LocationPeaktimesRecord
    {
        public uint id;
        public uint monthuStart;
        public uint monthuEnd;
        public uint friStart;
        public uint friEnd;
        public uint satStart;
        public uint satEnd;
        public uint sunStart;
        public uint sunEnd;
        public uint weekendStartDay;
        public uint weekendStart;
        public uint weekendEndDay;
        public uint weekendEnd;
        public uint fk_locationID;
    };

    /// <summary>
    /// Home flag, holiday and free-call switches, and three IntPtr text fields for a location's
    /// name and dialling prefixes.
    /// </summary>
    public struct LocationRecord
    {
        public uint id;
        public bool isHome;
        public bool holidayIsOffpeak;
        public bool allCallsFree;
        public IntPtr name;
        public IntPtr prefix;
        public IntPtr intprefix;
    };

    /// <summary>
    /// Pairs the header fields shared by every log entry (all) with data-connection detail (lun);
    /// it has no field for the voice, SMS, MMS or VoIP structs below.
    /// </summary>
    public struct LogRecord
    {
        public RecordTypeAll all;
        public RecordTypeData lun;
    };

    /// <summary>
    /// isPattern tells whether the pattern field is matched as a pattern; the record links to a
    /// destination and a location by id.
    /// </summary>
    public struct NumberPatternRecord
    {
        public uint id;
        public IntPtr pattern;
        public bool isPattern;
        public LogDirectionType direction;
        public uint fk_destinationID;
        public uint fk_locationID;
    };

    /// <summary>
    /// One billing period, keyed by year and month, holding counts, durations, costs and
    /// included-allowance usage as unsigned values, so none can go below zero.
    /// </summary>
    public struct PeriodRecord
    {
        public uint id;
        public uint year;
        public uint month;
        public uint quantityData;
        public uint quantityVoice;
        public uint quantitySms;
        public uint quantityMms;
        public uint quantityVoip;
        public uint durationVoice;
        public uint durationVoiceBilled;
        public uint partsSms;
        public uint partsSmsBilled;
        public uint costVoice;
        public uint costSms;
        public uint costMms;
        public uint costData;
        public uint costVoip;
        public uint costTotal;
        public uint costEstimated;
        public uint includedMinPeakUsed;
        public uint includedMinOffpeakUsed;
        public uint includedMinWeekendUsed;
        public uint includedMinAnytimeUsed;
        public uint includedMinRollover;
        public uint includedSmsUsed;
        public uint includedMmsUsed;
        public uint displayIncVoice;
        public uint displayIncSms;
        public uint displayIncData;
        public uint displayTotalVoice;
        public uint displayTotalSms;
        public uint displayTotalData;
        public uint displayRemVoice;
        public uint displayRemSms;
        public uint displayRemData;
    };

    public struct ProfileRecord
    {
        public uint id;
        public IntPtr imsi;
        public IntPtr name;     
        public IntPtr currency;
        public Int32 decimals;
        public uint billingPeriodStart;
        public uint monthlyFee;
        public uint minTurnover;
        public uint rebate;
        public uint includedVoiceAnyTime;
        public uint includedMinPeak;
        public uint includedMinOffpeak;
        public uint includedMinWeekend;
        public uint includedMinMonth;
        public uint inclusiveSms;
        public uint inclusiveMms;
        public uint inclusiveDataVolume;
        public uint inclusiveDataTime;
        public bool useHomezone;
        public bool isActive;
	    public bool unlimitedAnyTime;
        public bool useAnyTime;
        public bool unlimitedPeak;
        public bool unlimitedOffPeak;
        public bool unlimitedWeekend;
        public bool unlimitedSms;
        public bool unlimitedMms;
        public bool useRollover;
        public bool unlimitedDataGPRS;
        public bool dirtyFlag;
    };

    /// <summary>
    /// timezone is a signed short, so it can hold offsets on either side of zero, unlike most
    /// fields here.
    /// </summary>
    public struct RecordTypeAll
    {
        public uint id;
        public TallenorDateTime.TallenorDateTimeType datetime;
        public short timezone;
        public LogRecordType type;
        public uint cost;
        public ushort mcc;
        public ushort mnc;
        public bool roaming;
        public bool homezone;
        public bool isCalculated;
        public uint fk_billingbaseID;
        public IntPtr number;
    };

    public struct RecordTypeData
    {
        public bool firstRecordInDay;
        public bool firstRecordInMonth;
        public uint duration;
        public uint durationBilled;
        public uint bytesIn;
        public uint bytesOut;
        public uint bytesBilled;
        public uint ipAdress;
        public Int32 signalStrength;
        public DataConnectionType connection;
        public IntPtr apn;
        public IntPtr networkInterface;
        public IntPtr application;
    };

    /// <summary>
    /// The MMS, SMS, voice and VoIP structs hold per-type detail; each has a LogDirectionType
    /// direction and an IntPtr contact.
    /// </summary>
    public struct RecordTypeMms
    {
        public uint bytes;
        public uint bytesBilled;
        public LogDirectionType direction;
        public IntPtr apn;
        public IntPtr contact;
    };

    public struct RecordTypeSms
    {
        public uint parts;
        public uint partsBilled;
        public LogDirectionType direction;
        public IntPtr contact;
    };

    public struct RecordTypeVoice
    {
        public uint duration;
        public uint durationBilled;
        public LogDirectionType direction;
        public IntPtr contact;
        public Int32 signalStrength;
        public bool dropped;
        public bool missed;
    };

    public struct RecordTypeVoip
    {
        public uint duration;
        public uint durationBilled;
        public uint bytesIn;
        public uint bytesOut;
        public uint bytesBilled;
        public uint ipAdress;
        public Int32 signalStrength;
        public LogDirectionType direction;
        public IntPtr contact;
    };

    public struct RolloverRecord
    {
        public uint id;
        public uint year;
        public uint month;
        public bool manualEntered;
        public uint value;
    };

    /// <summary>
    /// Every enum here gives each member an explicit number, and 0 is the unknown or all value, so
    /// a freshly created record reads as connectionUnknown, directionAll or logRecordAll. Integers
    /// stored elsewhere keep their meaning only while these numbers stay fixed.
    /// </summary>
    public enum DataConnectionType
    {
        connectionUnknown = 0,
        connectionGPRS = 1,
        connectionCSD = 2,
        connectionWLAN = 3,
        connectionCDMA = 4,
        connectionBluetooth = 5
    };

    public enum LogDirectionType
    {
        directionAll = 0,
        directionIn = 1,
        directionOut = 2,
        directionMissed = 3
    };

    public enum LogRecordType
    {
        logRecordAll = 0,
        logRecordVoice = 1,
        logRecordSms = 2,
        logRecordMms = 3,
        logRecordData = 4,
        logRecordVoip = 5
    };
}
