/* Stand-in for coredll.dll, the Windows CE system library: the two functions
   of it that mToolbox calls. */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/file.h>

#define ERROR_ALREADY_EXISTS 183

/* A named mutex that spans processes: a lock on a file named after it in the
   temporary folder, kept for the life of the process. */
void *CreateMutex(void *attributes, int initialOwner, const char *name)
{
    char path[4096];
    const char *tmp = getenv("TMPDIR");
    int fd;

    snprintf(path, sizeof path, "%s/%s.mutex", tmp && *tmp ? tmp : "/tmp", name);
    fd = open(path, O_RDWR | O_CREAT, 0666);
    if (fd < 0)
        return 0;
    errno = flock(fd, LOCK_EX | LOCK_NB) == 0 ? 0 : ERROR_ALREADY_EXISTS;
    return (void *)((intptr_t)fd + 1);
}

/* Mono's device contexts are no GDI ones: report success and draw nothing. */
int AlphaBlend(void *hdcDest, int xDest, int yDest, int cxDest, int cyDest,
               void *hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc,
               uint32_t blendFunction)
{
    return 1;
}
