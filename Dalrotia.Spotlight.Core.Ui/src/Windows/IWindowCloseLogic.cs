/*
 * Contract for pushing and popping the strategies used to close a window.
 */
namespace Dalrotia.Spotlight.Core.Ui.Windows
{
    public interface IWindowCloseLogic
    {
        void PopCloseStrategy(IWindowCloseStrategy strategy);

        void PushCloseStrategy(IWindowCloseStrategy strategy);
    }
}
