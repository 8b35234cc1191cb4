/*
 * Decides whether a given System.Diagnostics Process is authorized.
 */
using System.Diagnostics;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    public interface IProcessAuthorizationService
    {
        bool IsProcessAuthorized(Process process);
    }
}
