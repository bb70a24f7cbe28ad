/* Stand-in for Windows kernel32's GetSystemInfo, for Mono on Linux: fills the SYSTEM_INFO
   struct in Windows' layout (address fields and processor mask pointer-sized, as Compressor
   (PDFDietEasy.classes) declares them), with this machine's page size and processor count. */
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef struct
{
    uint32_t dwOemId;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress;
    void *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors;
    uint32_t dwProcessorType;
    uint32_t dwAllocationGranularity;
    uint16_t wProcessorLevel;
    uint16_t wProcessorRevision;
} SYSTEM_INFO;

void GetSystemInfo(SYSTEM_INFO *info)
{
    long n = sysconf(_SC_NPROCESSORS_ONLN);
    if (n < 1) n = 1;
    memset(info, 0, sizeof(SYSTEM_INFO));
    info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->dwNumberOfProcessors = (uint32_t)n;
    info->dwActiveProcessorMask = n >= (long)(8 * sizeof(uintptr_t)) ? ~(uintptr_t)0 : (((uintptr_t)1 << n) - 1);
    info->dwAllocationGranularity = 65536;
}
