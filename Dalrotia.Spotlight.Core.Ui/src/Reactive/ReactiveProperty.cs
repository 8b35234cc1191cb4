/*
 * Factory helpers: CreateUpdateable makes a property whose value is set through Update, and
 * MakeFreezable wraps such a property in a FreezableReactiveProperty whose Source is that
 * property.
 */
namespace Dalrotia.Spotlight.Core.Ui.Reactive
{
    using Core.Reactive;

    public static class ReactiveProperty
    {
        public static IUpdateableReactiveProperty<T> CreateUpdateable<T>(T initialValue = default)
        {
            return new UpdatableObservableProperty<T>(initialValue);
        }

        public static IFreezableReactiveProperty<T, IUpdateableReactiveProperty<T>> MakeFreezable<T>(this IUpdateableReactiveProperty<T> source)
        {
            return source.MakeFreezable<T, IUpdateableReactiveProperty<T>>();
        }

        /// <summary>
        /// Generic overload that fixes TProperty, so the wrapper's Source keeps the updatable
        /// interface type.
        /// </summary>
        private static IFreezableReactiveProperty<T, TProperty> MakeFreezable<T, TProperty>(this TProperty source)
            where TProperty : IReactiveProperty<T>
        {
            return new FreezableReactiveProperty<T, TProperty>(source);
        }
    }
}
