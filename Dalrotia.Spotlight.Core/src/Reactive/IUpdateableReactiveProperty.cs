namespace Dalrotia.Spotlight.Core.Reactive
{
    /// <summary>
    /// Reactive property whose owner sets the value; subscribers hear only of real changes.
    /// </summary>
    public interface IUpdateableReactiveProperty<T> : IReactiveProperty<T>
    {
        void Update(T value);
    }
}
