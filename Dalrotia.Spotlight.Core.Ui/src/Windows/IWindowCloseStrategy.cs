/*
 * One way of closing a window, carried out through its single Close method.
 */
namespace Dalrotia.Spotlight.Core.Ui.Windows
{
    public interface IWindowCloseStrategy
    {
        void Close();
    }
}
