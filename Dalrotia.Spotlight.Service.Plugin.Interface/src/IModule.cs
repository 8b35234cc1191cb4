/*
 * Declares a module hook that registers its types into a DryIoc container.
 */
using DryIoc;

namespace Dalrotia.Spotlight.Service.Plugin.Interface
{
    public interface IModule
    {
        void RegisterTypes(IContainer container);
    }
}
