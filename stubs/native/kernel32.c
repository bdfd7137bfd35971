/* Stand-in for the kernel32.dll functions the programs declare (libkernel32.so): sleep requests and volume queries do nothing. */
#include <stdint.h>

unsigned int SetThreadExecutionState(unsigned int flags) { return 0; }
int GetVolumeInformation(const void *root, void *name, unsigned int nameSize, unsigned int *serial,
                         unsigned int *maxComponent, unsigned int *flags, void *fsName, unsigned int fsNameSize) { return 0; }
