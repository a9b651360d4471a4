/*
 * RalvatoUtils: throw-away stand-ins (until their issues make them real) for the native functions of the
 * call log (issue 6) that the program already calls: they do nothing and
 * answer ERROR_SUCCESS, so that the first start and the data jobs run.
 */
#include "ralvato.h"

int tallenor_importPhoneLogIntoCallLog(uint32_t profileID, uint16_t mcc, uint16_t mnc, BOOL checkAgainstCallLog, int month, int year) { return ERROR_SUCCESS; }
int tallenor_duplicateCallLog(uint32_t profileIDFrom, uint32_t profileIDTo) { return ERROR_SUCCESS; }
int tallenor_writeCallLogToCSV(uint32_t profileID, const WCHAR *filename, int lang) { return ERROR_SUCCESS; }
