/*
 * Supplies the module type name strings that the bootstrapper turns into catalog entries.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Application.Base.Prism
{
    public interface IModuleProvider
    {
        IReadOnlyCollection<string> Modules { get; }
    }
}
