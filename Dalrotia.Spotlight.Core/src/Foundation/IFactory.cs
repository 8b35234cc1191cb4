namespace Dalrotia.Spotlight.Core.Foundation
{
    /// <summary>
    /// Creates a new TOut on each call; the container behind it supplies the dependencies.
    /// </summary>
    public interface IFactory<TOut>
    {
        TOut Create();

        /// <summary>
        /// Creates the TOut registered under the given contract key.
        /// </summary>
        TOut Create(string contractKey);
    }

    /// <summary>
    /// Creates a TOut from one value the caller supplies; other dependencies come from the
    /// container.
    /// </summary>
    public interface IFactory<TIn, TOut>
    {
        TOut Create(TIn dependency);
    }

    public interface IFactory<TIn1, TIn2, TOut>
    {
        TOut Create(TIn1 dependency1, TIn2 dependency2);
    }

    public interface IFactory<TIn1, TIn2, TIn3, TOut>
    {
        TOut Create(TIn1 dependency1, TIn2 dependency2, TIn3 dependency3);
    }
}
