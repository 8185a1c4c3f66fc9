/*
 * Stands in for the program's native helper library iMobileDevice.dylib (a Mac library that ships
 * inside the program's bundle), for the members the parts call:
 *  - GetBerryBackupPath: the folder where the BlackBerry desktop software keeps its backups. That
 *    software does not exist on this system, so there is no such folder: the path is none (a null
 *    BSTR) and the result is not 0. The program then lists the backup folders the user gave it.
 */
#include <stddef.h>

int GetBerryBackupPath(void **outPath)
{
    if (outPath != NULL)
        *outPath = NULL;
    return -1;
}
