/*
 * Contract with one operation that asks the implementer to keep its connection open.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IAcpActionExecutor
    {
        void KeepConnectionOpen();
    }
}
