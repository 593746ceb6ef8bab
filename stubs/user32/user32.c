/* Stand-in for user32.dll's keyboard injection (keybd_event) where there is no Windows.
   Mono loads it as libuser32.so for DllImport("user32.dll"). Each call writes one line,
   "down 0x11" or "up 0x11", to the file named by USER32_KEYLOG, or to standard output. */
#include <stdio.h>
#include <stdlib.h>

#define KEYEVENTF_KEYUP 0x0002

void keybd_event(unsigned char vk, unsigned char scan, unsigned int flags, void *extra)
{
    const char *path = getenv("USER32_KEYLOG");
    FILE *log = path != NULL ? fopen(path, "a") : stdout;

    if (log == NULL)
        return;
    fprintf(log, "%s 0x%02X\n", (flags & KEYEVENTF_KEYUP) ? "up" : "down", vk);
    if (log == stdout)
        fflush(log);
    else
        fclose(log);
}
