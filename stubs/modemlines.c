/*
 * Stand-in for a serial adapter's modem lines, preloaded (LD_PRELOAD) into the program.
 * A pty has no modem lines: where the kernel answers TIOCMGET, TIOCMSET, TIOCMBIS or TIOCMBIC
 * with ENOTTY, this answers "no lines set" so that Mono's SerialPort can open a pty.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...) {
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl) {
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }

    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY) {
        switch (request) {
        case TIOCMGET:
            *(int *)arg = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return result;
}
