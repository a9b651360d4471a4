/*
 * RalvatoUtils: the app folder and the phone. The app folder is the folder of this library (beside
 * CymeLin.exe); the phone is device.txt there: KEY=value lines (format in the header of stubs/device/device.txt).
 * The SIM's MCC and MNC are read off its IMSI as the first 3 and the next 2 digits; the current network is
 * NETWORK=mcc mnc. getDeviceInfo sets errorCode bit 1 when the serial number is missing and bit 16 when the
 * device type (TYPE=GSM, CDMA or both) is missing.
 */
#define _GNU_SOURCE
#include "ralvato.h"
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

void app_path(char *buf, size_t len)
{
	Dl_info info;
	snprintf(buf, len, "./");
	if (dladdr((void *)app_path, &info) && info.dli_fname && strrchr(info.dli_fname, '/')) {
		snprintf(buf, len, "%s", info.dli_fname);
		strrchr(buf, '/')[1] = 0;
	}
}

/* the value of a KEY=value line of device.txt, as a new UTF-16 string, or NULL */
static WCHAR *device_value(const char *key)
{
	char path[1100], line[1024];
	WCHAR *value = NULL;
	app_path(path, sizeof path);
	strncat(path, "device.txt", sizeof path - strlen(path) - 1);
	FILE *f = fopen(path, "r");
	size_t k = strlen(key);
	while (f && !value && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (!strncasecmp(line, key, k) && line[k] == '=') value = utf8_to_wcs(line + k + 1);
	}
	if (f) fclose(f);
	return value;
}

static int device_digits(const char *key, const char *format, uint16_t *a, uint16_t *b)
{
	char text[64] = "";
	WCHAR *w = device_value(key);
	for (int i = 0; w && w[i] && i < 63; i++) text[i] = (char)w[i];
	free(w);
	return sscanf(text, format, a, b) == 2;
}

int tallenor_getAppPath(WCHAR **appPath)
{
	static WCHAR *path;
	char dir[1024];
	if (!path) {
		app_path(dir, sizeof dir);
		path = utf8_to_wcs(dir);
	}
	*appPath = path;
	return ERROR_SUCCESS;
}

BOOL tallenor_getDeviceInfo(DeviceInfo *info)
{
	static WCHAR *operatorName, *serialNumber;
	WCHAR *type = device_value("TYPE");
	char text[16] = "";
	for (int i = 0; type && type[i] && i < 15; i++) text[i] = (char)type[i];
	free(operatorName);
	free(serialNumber);
	free(type);
	memset(info, 0, sizeof *info);
	info->operatorName = operatorName = device_value("OPERATOR");
	info->serialNumber = serialNumber = device_value("SERIAL");
	info->isGSM = strstr(text, "GSM") != NULL;
	info->isCDMA = strstr(text, "CDMA") != NULL;
	info->errorCode = (serialNumber ? 0 : 1) | (type ? 0 : 16);
	return TRUE;
}

BOOL tallenor_getSimIMSI(WCHAR **imsi)
{
	static WCHAR *value;
	free(value);
	*imsi = value = device_value("IMSI");
	return value != NULL;
}

BOOL tallenor_getSimMCCMNC(uint16_t *mcc, uint16_t *mnc)
{
	return device_digits("IMSI", "%3hu%2hu", mcc, mnc);
}

BOOL tallenor_readCurrentMCCMNC(uint16_t *mcc, uint16_t *mnc)
{
	return device_digits("NETWORK", "%hu %hu", mcc, mnc);
}
