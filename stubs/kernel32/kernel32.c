/* Stand-in for Windows kernel32's GetSystemInfo, for Mono on Linux: fills the SYSTEM_INFO
   struct as Compressor (PDFDietEasy.classes) declares it, ten 32-bit fields, with this
   machine's page size and processor count. */
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef struct
{
    uint32_t dwOemId;
    uint32_t dwPageSize;
    uint32_t lpMinimumApplicationAddress;
    uint32_t lpMaximumApplicationAddress;
    uint32_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors;
    uint32_t dwProcessorType;
    uint32_t dwAllocationGranularity;
    uint32_t dwProcessorLevel;
    uint32_t dwProcessorRevision;
} SYSTEM_INFO;

void GetSystemInfo(SYSTEM_INFO *info)
{
    long n = sysconf(_SC_NPROCESSORS_ONLN);
    if (n < 1) n = 1;
    memset(info, 0, sizeof(SYSTEM_INFO));
    info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->dwNumberOfProcessors = (uint32_t)n;
    info->dwActiveProcessorMask = n >= 32 ? 0xFFFFFFFFu : ((1u << n) - 1u);
    info->dwAllocationGranularity = 65536;
}
