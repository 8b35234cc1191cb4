/*
 * Passes each Resolve<T> call straight to the DryIoc container given at construction, exposing
 * only that one operation through IContainerWrapper.
 */
using Dalrotia.Spotlight.Common.Utils.Container;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Container
{
    [ExportEx(typeof(IContainerWrapper))]
    public class ContainerWrapper : IContainerWrapper
    {
        private readonly IContainer _container;

        public ContainerWrapper(IContainer container)
        {
            _container = container;
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }
    }
}
