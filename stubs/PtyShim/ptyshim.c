/* Stand-in for the modem lines of a real serial port, for running the flash jobs on a pseudo-terminal
 * (a pty pair made by socat). Mono's SerialPort sets DTR/RTS (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC)
 * and, for rates such as 1.5 Mbaud, a custom divisor (TIOCGSERIAL/TIOCSSERIAL); a pty refuses both.
 * Preloaded (LD_PRELOAD), this answers those requests when the real ioctl refuses them: the lines
 * are kept here, the divisor is accepted. Every other request goes through unchanged.
 * Build: gcc -shared -fPIC -o libptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

static int lines = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    r = real_ioctl(fd, request, arg);
    if (r == 0 || (errno != ENOTTY && errno != EINVAL))
        return r;
    switch (request) {
    case TIOCMGET:
        *(int *)arg = lines;
        return 0;
    case TIOCMSET:
        lines = *(int *)arg;
        return 0;
    case TIOCMBIS:
        lines |= *(int *)arg;
        return 0;
    case TIOCMBIC:
        lines &= ~*(int *)arg;
        return 0;
    case TIOCGSERIAL:
        memset(arg, 0, sizeof(struct serial_struct));
        ((struct serial_struct *)arg)->baud_base = 24000000;
        return 0;
    case TIOCSSERIAL:
        return 0;
    }
    return r;
}
