/* Stands in for the Nox2App USB dongle driver (Nox2App.dll) that RalnonoDog's Dog and Dog2 call.
 * It supports no dongle hardware, so a search finds no key: NoxFind reports zero keys and an
 * error, and every call on a key handle fails. Dog/Dog2.Verification therefore return false. */
#include <stdint.h>

#define NOX_OK 0
#define NOX_ERR_NO_KEY -1      /* no key with the asked application ID is attached */
#define NOX_ERR_BAD_HANDLE -2  /* the handle names no key found by NoxFind */

static int last_error = NOX_OK;

static int fail(int code) { last_error = code; return code; }

int NoxFind(uint32_t appID, int *keyHandle, int *keyNum)
{
    (void)appID; (void)keyHandle;
    if (keyNum) *keyNum = 0;
    return fail(NOX_ERR_NO_KEY);
}

int NoxGetLastError(void) { return last_error; }
int NoxGetUID(int keyHandle, char *uid) { (void)keyHandle; if (uid) uid[0] = 0; return fail(NOX_ERR_BAD_HANDLE); }
int NoxOpen(int keyHandle, const unsigned char *pwd) { (void)keyHandle; (void)pwd; return fail(NOX_ERR_BAD_HANDLE); }
int NoxClose(int keyHandle) { (void)keyHandle; return fail(NOX_ERR_BAD_HANDLE); }
int NoxWriteStorage(int keyHandle, int page, const unsigned char *data) { (void)keyHandle; (void)page; (void)data; return fail(NOX_ERR_BAD_HANDLE); }
int NoxReadStorage(int keyHandle, int page, unsigned char *data) { (void)keyHandle; (void)page; (void)data; return fail(NOX_ERR_BAD_HANDLE); }
