using Dalrotia.Spotlight.Core.Foundation;

using Prism.Ioc;

namespace Dalrotia.Spotlight.Core.Ui.Foundation
{
    /// <summary>
    /// Factory creates an object based on the input type and (optionaly) any additional dependencies it may have.
    /// The goal is to make the final object as flexible re: future change as possible while limiting the amount of code changes needed.
    /// </summary>
    internal sealed class Factory<TOut> : IFactory<TOut>
    {
        private readonly IContainerProvider _container;

        public Factory(IContainerProvider container) => _container = container;

        public TOut Create() => _container.Resolve<TOut>();

        public TOut Create(string contractKey) => _container.Resolve<TOut>(contractKey);
    }

    internal sealed class Factory<TIn, TOut> : IFactory<TIn, TOut>
    {
        private readonly IContainerProvider _container;

        public Factory(IContainerProvider container) => _container = container;

        /// <summary>
        /// Passes the argument as a typed override, so the constructor parameter of type TIn gets
        /// this value instead of a container resolution.
        /// </summary>
        public TOut Create(TIn dependency) => _container.Resolve<TOut>((typeof(TIn), dependency));
    }

    internal sealed class Factory<TIn1, TIn2, TOut> : IFactory<TIn1, TIn2, TOut>
    {
        private readonly IContainerProvider _container;

        public Factory(IContainerProvider container) => _container = container;

        /// <summary>
        /// Each value is matched by its declared type, so two inputs of the same type cannot be
        /// told apart.
        /// </summary>
        public TOut Create(TIn1 dependency1, TIn2 dependency2) =>
            _container.Resolve<TOut>(
                (typeof(TIn1), dependency1),
                (typeof(TIn2), dependency2));
    }

    internal sealed class Factory<TIn1, TIn2, TIn3, TOut> : IFactory<TIn1, TIn2, TIn3, TOut>
    {
        private readonly IContainerProvider _container;

        public Factory(IContainerProvider container) => _container = container;

        public TOut Create(TIn1 dependency1, TIn2 dependency2, TIn3 dependency3) =>
            _container.Resolve<TOut>(
                (typeof(TIn1), dependency1),
                (typeof(TIn2), dependency2),
                (typeof(TIn3), dependency3));
    }
}
