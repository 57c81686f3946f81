/* Stand-in for the Windows API (kernel32 part): the entries the program declares, doing their
   work on this machine where a job's result passes through them. Built into libwinapi.so by
   src/WiiMouse.csproj; WiiMouse's .config maps the Windows DLL names onto it (Mono dllmap). */
#include <string.h>

void RtlZeroMemory(void *destination, int length)
{
  memset(destination, 0, (size_t)length);
}
