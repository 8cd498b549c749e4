/* Stand-in for the two Windows named-pipe calls of PipeServer (kernel32.dll). This host has no
   named pipes, so CreateNamedPipe refuses with an invalid handle and the listen loop ends. */
#include <stdint.h>

intptr_t CreateNamedPipe(const char *name, uint32_t openMode, uint32_t pipeMode, uint32_t maxInstances,
                         uint32_t outSize, uint32_t inSize, uint32_t timeOut, void *security)
{
    return -1;
}

int ConnectNamedPipe(intptr_t pipe, void *overlapped)
{
    return 0;
}
