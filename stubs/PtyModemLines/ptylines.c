/*
 * Stand-in for the modem-control lines of a serial device, on a pseudo-terminal (the serial test host,
 * tests/hosts/serial): a pty has no DTR/RTS lines, and Mono's SerialPort sets them when it opens a port, so the
 * line requests (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) that a pty refuses with ENOTTY succeed with no line set.
 * Loaded with LD_PRELOAD by the program that opens the pty as its serial port.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, ...);
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);
    if (!next)
        next = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = next(fd, request, argument);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)argument = 0;
        return 0;
    }
    return result;
}
