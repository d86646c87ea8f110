/* Test-only LD_PRELOAD shim, not part of the product: lets Mono's SerialPort open a pseudo-terminal
 * (one end of a socat pty pair) as if it were a serial port. A pty has neither a parity bit nor modem
 * lines: tcsetattr with PARENB fails with EINVAL, so it is retried without parity; TIOCMGET, TIOCMSET,
 * TIOCMBIS and TIOCMBIC fail with ENOTTY, so they succeed doing nothing (TIOCMGET reports the lines set).
 * Built by stubs/TigerScale/shim.sh. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

int tcsetattr(int fd, int actions, const struct termios *t)
{
    static int (*real)(int, int, const struct termios *);
    if (!real)
        real = dlsym(RTLD_NEXT, "tcsetattr");
    int result = real(fd, actions, t);
    if (result == -1 && errno == EINVAL && (t->c_cflag & PARENB)) {
        struct termios plain = *t;
        plain.c_cflag &= ~(PARENB | PARODD);
        result = real(fd, actions, &plain);
    }
    return result;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
        return 0;
    }
    return result;
}
