/*
 * Reports which screen edge the taskbar is on, using the nested TaskBarEdge type.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface ITaskBar
    {
        TaskBar.NativeTaskBar.TaskBarEdge GetTaskBarEdge();
    }
}
