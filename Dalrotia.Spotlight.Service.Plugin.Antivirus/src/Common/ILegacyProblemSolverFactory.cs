/*
 * Factory whose Create returns an IProblemSolver instance on each call.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface ILegacyProblemSolverFactory
    {
        IProblemSolver Create();
    }
}
