/*
 * Stand-in for the Windows CE and board DLLs that the firmware calls through DllImport
 * (coredll, iphlpapi, ntlmssp, TdxAllLibrariesDll, TdxHwUtility), mapped onto this library with
 * dllmap lines in GarlaTia.exe.config.
 * - SetLocalTime / SetSystemTime set the board's clock and leave this machine's clock alone: they write
 *   the offset of the new time from this machine's time (e.g. "+3600s") to the file that
 *   FAKETIME_TIMESTAMP_FILE names, for libfaketime, under which the start command runs the firmware.
 * - clock_nanosleep: preloaded by the start command ahead of libfaketime, it passes the sleeps on the
 *   monotonic clocks, which libfaketime is told to leave alone, to the kernel (libfaketime turns their
 *   absolute deadlines into invalid ones, on which Mono aborts).
 * - KernelIoControl(IOCTL_HAL_REBOOT) ends the process at once with exit code 3, on which the
 *   board's start command starts the firmware again.
 * - GetAdaptersInfo reports this machine's MAC address in the 32-bit IP_ADAPTER_INFO layout
 *   (address length at offset 400, address at 404).
 * - NTLMSetUserInfo stores the OS FTP user's password in the file "ftp.user" ("user:password")
 *   in the working folder, where the FTP service stand-in reads it.
 * - Cop_GetSoc reports the board's iMX6 Solo; its SoC temperature is read from this machine's
 *   first thermal zone, or 0 where it shows none.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>

#define ADAPTER_INFO_SIZE 640

typedef struct { unsigned short year, month, day_of_week, day, hour, minute, second, milliseconds; } SYSTEMTIME;

/* This machine's time is read with the system call itself, which libfaketime does not intercept;
   the file is replaced whole, as libfaketime reads it again at each reading of the clock. */
static int set_clock(const SYSTEMTIME *st, time_t (*to_time)(struct tm *))
{
    struct tm tm = { .tm_year = st->year - 1900, .tm_mon = st->month - 1, .tm_mday = st->day,
                     .tm_hour = st->hour, .tm_min = st->minute, .tm_sec = st->second, .tm_isdst = -1 };
    const char *file = getenv("FAKETIME_TIMESTAMP_FILE");
    char tmp[4096];
    struct timespec now;
    time_t t = to_time(&tm);
    FILE *f;
    if (file == NULL || t == (time_t)-1 || syscall(SYS_clock_gettime, CLOCK_REALTIME, &now) != 0)
        return 0;
    snprintf(tmp, sizeof tmp, "%s.new", file);
    if ((f = fopen(tmp, "w")) == NULL)
        return 0;
    fprintf(f, "%+llds\n", (long long)(t - now.tv_sec));
    return (fclose(f) == 0) && (rename(tmp, file) == 0);
}

int SetLocalTime(const SYSTEMTIME *time) { return set_clock(time, mktime); }
int SetSystemTime(const SYSTEMTIME *time) { return set_clock(time, timegm); }

int clock_nanosleep(clockid_t clock, int flags, const struct timespec *req, struct timespec *rem)
{
    static int (*next)(clockid_t, int, const struct timespec *, struct timespec *);
    if (clock != CLOCK_REALTIME)
        return syscall(SYS_clock_nanosleep, clock, flags, req, rem) == 0 ? 0 : errno;
    if (next == NULL)
        next = (int (*)(clockid_t, int, const struct timespec *, struct timespec *))dlsym(RTLD_NEXT, "clock_nanosleep");
    return next(clock, flags, req, rem);
}

#define IOCTL_HAL_REBOOT 0x0101003C

int KernelIoControl(unsigned int code, void *in, unsigned int in_size, void *out, unsigned int out_size, unsigned int *returned)
{
    if (code != IOCTL_HAL_REBOOT)
        return 0;
    fflush(NULL);
    _exit(3);
}

/* The MAC address of the interface with the lowest name, so that the choice is the same at each start. */
static int read_mac(unsigned char mac[6])
{
    DIR *d = opendir("/sys/class/net");
    struct dirent *e;
    char best[256] = "";
    if (!d)
        return 0;
    while ((e = readdir(d)) != NULL) {
        char path[300];
        FILE *f;
        unsigned int b[6];
        if (e->d_name[0] == '.' || strcmp(e->d_name, "lo") == 0 || (best[0] && strcmp(e->d_name, best) > 0))
            continue;
        snprintf(path, sizeof path, "/sys/class/net/%s/address", e->d_name);
        if ((f = fopen(path, "r")) == NULL)
            continue;
        if (fscanf(f, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) == 6
            && (b[0] | b[1] | b[2] | b[3] | b[4] | b[5]) != 0) {
            for (int i = 0; i < 6; i++)
                mac[i] = (unsigned char)b[i];
            snprintf(best, sizeof best, "%s", e->d_name);
        }
        fclose(f);
    }
    closedir(d);
    return best[0] != 0;
}

int GetAdaptersInfo(unsigned char *info, unsigned int *size)
{
    unsigned char mac[6];
    if (!read_mac(mac))
        return 232; /* ERROR_NO_DATA */
    if (info == NULL || *size < ADAPTER_INFO_SIZE) {
        *size = ADAPTER_INFO_SIZE;
        return 111; /* ERROR_BUFFER_OVERFLOW */
    }
    memset(info, 0, ADAPTER_INFO_SIZE);
    info[400] = 6;
    memcpy(info + 404, mac, 6);
    return 0;
}

int NTLMSetUserInfo(const char *user, const char *pwd)
{
    FILE *f = fopen("ftp.user", "w");
    if (!f)
        return 0;
    fprintf(f, "%s:%s\n", user, pwd);
    fclose(f);
    return 1;
}

int Cop_GetSoc(void) { return 0x00000200; /* Soc_IMX6S */ }

unsigned int iMX6_GetSocTemp(void)
{
    int milli = 0;
    FILE *f = fopen("/sys/class/thermal/thermal_zone0/temp", "r");
    if (f) {
        if (fscanf(f, "%d", &milli) != 1)
            milli = 0;
        fclose(f);
    }
    return milli > 0 ? (unsigned int)(milli / 1000) : 0;
}

unsigned int Vybrid_GetSocTemp(void) { return iMX6_GetSocTemp(); }
