/*
 * Stand-in for the SOMA ad library SomaLibrary.dll (an ad service), built as libSomaLibrary.so beside
 * CymeLin.exe. It opens without error, reports version 1.3.0 and draws no ad.
 */
#include <stdint.h>

typedef struct { int32_t nFVer, nMVer, nLVer; } SomaLauncherVersion;

static int g_context;

uint32_t GetVersion(SomaLauncherVersion *version, SomaLauncherVersion *versionMin)
{
	SomaLauncherVersion v = { 1, 3, 0 };
	if (version) *version = v;
	if (versionMin) *versionMin = v;
	return 0;
}

uint32_t SomaOpen(void **context, uint32_t applicationID, void *somaVersion, const uint8_t *fileName,
                  const uint32_t *adSpaceIDs, uint32_t countAdSpaceIDs)
{
	*context = &g_context;
	return 0;
}

uint32_t SomaClose(void *context) { return 0; }
uint32_t UnregisterApplication(void *context, uint32_t appID) { return 0; }
uint32_t SetBannerArea(void *context, void *hWnd, uint32_t adSpaceID) { return 0; }
uint32_t DrawBanner(void *context, int refreshBanner) { return 0; }
uint32_t ShowFullScreen(void *context) { return 0; }
int ProcessSystemMessage(void *context, void *hWnd, uint16_t msg, uint16_t wParam, int32_t lParam, int32_t *result) { return 0; }
