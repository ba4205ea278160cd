/* Stand-in for the maker's licence monitor MFC_IF_LicMonitor.dll, built as libMFC_IF_LicMonitor.so.
 * It is a licence server that always refuses: Lic_CheckModul returns 99 ("no modul found")
 * and a malloc'd message that names the module. No key, setting or variable makes it pass. */
#include <stdio.h>
#include <stdlib.h>

int Lic_CheckModul(int iModulNr, char **hMessage)
{
    *hMessage = malloc(64);
    snprintf(*hMessage, 64, "Modul %d: no modul found, no licence", iModulNr);
    return 99;
}
