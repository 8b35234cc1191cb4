/*
 * Generic shortcuts that register one singleton of TTo under two or three service types; the
 * constraints make the compiler check that TTo implements each of them, and all the service types
 * resolve to the same instance.
 */
using Prism.Ioc;

namespace Dalrotia.Spotlight.Core.Ui.Foundation
{
    public static class ContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterManySingleton<TFrom1, TFrom2, TTo> (this IContainerRegistry container)
            where TTo:TFrom1, TFrom2 =>
            container.RegisterManySingleton (typeof (TTo), typeof (TFrom1), typeof (TFrom2));

        public static IContainerRegistry RegisterManySingleton<TFrom1, TFrom2, TFrom3, TTo>
            (this IContainerRegistry container)
            where TTo: TFrom1, TFrom2, TFrom3 =>
            container.RegisterManySingleton (typeof (TTo), typeof (TFrom1), typeof (TFrom2),
                typeof (TFrom3));
    }
}
