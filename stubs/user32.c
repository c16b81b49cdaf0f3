/* Stand-in for the Windows user32 library, which this host lacks: the one call the program
   makes, GetClassName, writes a class name made from the window handle as UTF-16, cut to
   max-1 characters, and returns its length. Built as libUser32.so, found through
   LD_LIBRARY_PATH. */
#include <stdint.h>
#include <stdio.h>

int GetClassName(void *hWnd, uint16_t *buffer, int max)
{
    char name[64];
    int length = snprintf(name, sizeof name, "Window.%lx", (unsigned long) (uintptr_t) hWnd);
    if (max <= 0) {
        return 0;
    }
    if (length > max - 1) {
        length = max - 1;
    }
    for (int i = 0; i < length; i++) {
        buffer[i] = (uint16_t) name[i];
    }
    buffer[length] = 0;
    return length;
}
