/* Stand-in for the four Windows kernel32 functions that the library calls through P/Invoke:
 * QueryPerformanceCounter and QueryPerformanceFrequency (ChaTime), _lopen and CloseHandle
 * (FileFuns.IsFileOpen). Built by src/LorveRel.csproj into libkernel32.so beside LorveRel.dll. */
#include <fcntl.h>
#include <stdint.h>
#include <time.h>
#include <unistd.h>

/* A monotonic counter in nanoseconds. */
int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

/* Opens the file for reading and writing; -1 (HFILE_ERROR) when it can't. */
intptr_t _lopen(const char *path, int mode)
{
    (void)mode;
    return open(path, O_RDWR);
}

int CloseHandle(intptr_t handle)
{
    return close((int)handle) == 0;
}
