/*
 * Looks up resources in the current WPF application's resource tree, passing Application.Current
 * through Guard.NotNull on every access.
 */
namespace Dalrotia.Spotlight.Core.Ui.Resources
{
    using Dalrotia.Common.Guards;

    internal sealed class AppResources : IAppResources
    {
#pragma warning disable SA1630
        private static System.Windows.Application App => Guard.NotNull<System.Windows.Application>(System.Windows.Application.Current, nameof(App));
#pragma warning restore SA1630

        public string TryFind(string resourceKey)
        {
            // Null when the key is missing; otherwise the resource's ToString text.
            return App.TryFindResource(resourceKey)?.ToString();
        }

        public T TryFindOrDefault<T>(string resourceKey)
        {
            var resource = App.TryFindResource(resourceKey);

            if (resource != null && resource is T casted)
            {
                return casted;
            }

            // A missing key and a resource of another type both yield default(T), for example 0
            // for int.
            return default;
        }

        public string Find(string resourceKey)
        {
            // FindResource throws when the key is missing instead of returning null.
            return App.FindResource(resourceKey)?.ToString();
        }
    }
}
