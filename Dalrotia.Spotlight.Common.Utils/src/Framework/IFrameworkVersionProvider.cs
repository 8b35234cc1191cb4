using System;

namespace Dalrotia.Spotlight.Common.Utils.Framework
{
    /// <summary>
    /// Interface for querying the installed .NET framework version.
    /// </summary>
    public interface IFrameworkVersionProvider
    {
        /// <summary>
        /// Gets the installed dot net version.
        /// </summary>
        /// <returns>The dot net version.</returns>
        Version GetInstalledVersion();

        /// <summary>
        /// Gets the currently loaded .net framework version.
        /// </summary>
        /// <returns>The dot net version.</returns>
        Version GetCurrentVersion();
    }
}
