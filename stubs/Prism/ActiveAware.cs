// Replaces Prism.Core's IActiveAware (namespace Prism): a view or view model told by its region when it becomes (in)active.
using System;

namespace Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
