/* Stand-in for the phone's OS version: loaded with LD_PRELOAD, uname() reports PHONE_OS_VERSION
   as the release when it is set, so Environment.OSVersion gives the phone's build. */
#define _GNU_SOURCE
#include <stdlib.h>
#include <string.h>
#include <sys/syscall.h>
#include <sys/utsname.h>
#include <unistd.h>

int uname(struct utsname *buf)
{
    int result = syscall(SYS_uname, buf);
    const char *version = getenv("PHONE_OS_VERSION");
    if (result == 0 && version != NULL)
    {
        strncpy(buf->release, version, sizeof(buf->release) - 1);
        buf->release[sizeof(buf->release) - 1] = '\0';
    }
    return result;
}
