/*
 * Stand-in for the Windows CE and board DLLs that the firmware calls through DllImport
 * (coredll, iphlpapi, ntlmssp, TdxAllLibrariesDll, TdxHwUtility), mapped onto this library with
 * dllmap lines in GarlaTia.exe.config.
 * - SetLocalTime / SetSystemTime accept the time but leave this machine's clock alone.
 * - KernelIoControl(IOCTL_HAL_REBOOT) ends the process at once with exit code 3, on which the
 *   board's start command starts the firmware again.
 * - GetAdaptersInfo reports this machine's MAC address in the 32-bit IP_ADAPTER_INFO layout
 *   (address length at offset 400, address at 404).
 * - NTLMSetUserInfo stores the OS FTP user's password in the file "ftp.user" ("user:password")
 *   in the working folder, where the FTP service stand-in reads it.
 * - Cop_GetSoc reports the board's iMX6 Solo; its SoC temperature is read from this machine's
 *   first thermal zone, or 0 where it shows none.
 */
#include <dirent.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define ADAPTER_INFO_SIZE 640

int SetLocalTime(const void *time) { return 1; }
int SetSystemTime(const void *time) { return 1; }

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
