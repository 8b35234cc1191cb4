using System.Security.AccessControl;

namespace Dalrotia.Spotlight.Common.Utils.Mutexes
{
    /// <summary>
    /// Encapsulates some static method of class <see cref="System.Threading.Mutex" />. Meaning that it will work similar to the original Mutex.
    /// </summary>
    public interface IMutexHelper
    {
        /// <summary>
        /// Mutexes exists.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// if found true otherwise false
        /// </returns>
        bool Exists(string name);

        /// <summary>
        /// Mutexes try open existing.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="rights">The rights.</param>
        /// <param name="result">The result.</param>
        /// <returns>
        /// True if opening was successful and result is not null.
        /// </returns>
        bool TryOpenExisting(string name, MutexRights rights, out IMutex result);
    }
}
