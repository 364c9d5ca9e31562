/* Stand-in for Windows CE's coredll.dll, built as libcoredll.so for Mono's DllImport("coredll.dll").
   Only the functions the project imports. None of them touches this machine: a reboot request is
   reported and answered with success, and so is a request to set the clock. */
#include <stdio.h>
#include <stdint.h>

#define IOCTL_HAL_REBOOT 0x0101003C

int KernelIoControl(int code, void *in, int inSize, void *out, int outSize, int *returned)
{
    if (returned)
        *returned = 0;
    if (code == IOCTL_HAL_REBOOT)
        printf("coredll stand-in: reboot requested\n");
    else
        printf("coredll stand-in: KernelIoControl 0x%08X\n", (unsigned)code);
    fflush(stdout);
    return 1;
}

uint32_t RegFlushKey(uint32_t hKey)
{
    return 0; /* ERROR_SUCCESS */
}

int SystemParametersInfo(uint32_t action, uint32_t param, void *pv, uint32_t winIni)
{
    return 1;
}

int AddFontResource(const void *fileName)
{
    return 1;
}

/* SYSTEMTIME: year, month, day of week, day, hour, minute, second, milliseconds. */
int SetLocalTime(const uint16_t *time)
{
    printf("coredll stand-in: set local time %04u-%02u-%02u %02u:%02u:%02u requested\n",
        time[0], time[1], time[3], time[4], time[5], time[6]);
    fflush(stdout);
    return 1;
}
