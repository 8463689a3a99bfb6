/* Stand-in for the two functions of Windows' kernel32 that the toolkit calls through
   DllImport("kernel32.dll"). The build compiles it on Linux as kernel32.dll.so, the file name
   .NET loads there for "kernel32.dll". */
#define _GNU_SOURCE
#include <stdio.h>
#include <unistd.h>
#include <sys/syscall.h>

int GetCurrentThreadId(void)
{
    return (int)syscall(SYS_gettid);
}

void OutputDebugString(const char *message)
{
    fprintf(stderr, "%s\n", message);
}
