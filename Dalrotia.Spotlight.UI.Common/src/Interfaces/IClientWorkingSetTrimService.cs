/*
 * Contract to start working-set trimming and to request one trim on demand.
 */
namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IClientWorkingSetTrimService
    {
        void Start();
        void ManualTrim();
    }
}
