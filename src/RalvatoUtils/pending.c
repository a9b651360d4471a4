/*
 * RalvatoUtils: throw-away stand-ins (until their issues make them real) for the native functions of the
 * XML import (issue 8) that the program already calls: they do nothing and answer ERROR_SUCCESS, so that the
 * first start and the data jobs run.
 */
#include "ralvato.h"

int tallenor_importXML(const WCHAR *xmlContent, BOOL isFile, uint32_t *profileID, BOOL isGSM, BOOL isCDMA) { return ERROR_SUCCESS; }
