/* Stands in for Kernel32.dll's performance counter, which RapidHDL.Timer imports (built as
   libKernel32.so beside RapidHDL.exe, mapped by RapidHDL.exe.config): ticks are nanoseconds of
   the monotonic clock. */
#include <time.h>

int QueryPerformanceFrequency(long long *plFrequency)
{
    *plFrequency = 1000000000LL;
    return 1;
}

int QueryPerformanceCounter(long long *plCount)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    *plCount = t.tv_sec * 1000000000LL + t.tv_nsec;
    return 1;
}
