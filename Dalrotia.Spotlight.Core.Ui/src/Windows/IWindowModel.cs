/*
 * Contract for a window model that can be asked to close its window.
 */
namespace Dalrotia.Spotlight.Core.Ui.Windows
{
    public interface IWindowModel
    {
        void Close();
    }
}
