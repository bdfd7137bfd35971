/* Stand-in for the user32.dll functions the programs declare (libuser32.so): no window messages between programs here; every call does nothing and returns a neutral value. */
#include <stdint.h>

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
int SetForegroundWindow(intptr_t hwnd) { return 0; }
int MessageBeep(unsigned int type) { return 1; }
int SetClipboardViewer(int hwnd) { return 0; }
intptr_t MonitorFromWindow(intptr_t hwnd, unsigned int flags) { return 0; }
int GetMonitorInfo(intptr_t monitor, void *info) { return 0; }
/* A shutdown or restart request ends here: this machine is never shut down. */
int ExitWindowsEx(unsigned int flags, unsigned int reason) { return 0; }
