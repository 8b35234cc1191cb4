/*
 * Lists CPU architectures with explicit values starting at 1, so the default value 0 matches no
 * member.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    enum Architecture
    {
        X86 = 1,
        X64 = 2,
        ARM = 3,
        ARM64 = 4,
        MIPS = 5
    }
}
