/* LD_PRELOAD shim standing in for a serial port's modem-control lines: a pty (the link to a device
   stand-in) has no RTS/DTR, so Linux refuses TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC on it, and Mono's
   SerialPort.Open, RtsEnable and DtrEnable then throw. Where the real ioctl refuses these requests,
   the shim keeps the line bits itself and reports success; every other call is passed on unchanged.
   Built by `dotnet build` as libptyshim.so; use: LD_PRELOAD=/path/libptyshim.so mono Program.exe */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines = 0; /* TIOCM_* bits, as last set through the shim */

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = lines;
        else if (request == TIOCMSET)
            lines = *(int *)arg;
        else if (request == TIOCMBIS)
            lines |= *(int *)arg;
        else
            lines &= ~*(int *)arg;
        return 0;
    }
    return result;
}
