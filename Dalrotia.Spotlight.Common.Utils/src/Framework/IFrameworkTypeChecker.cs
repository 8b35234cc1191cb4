namespace Dalrotia.Spotlight.Common.Utils.Framework
{
    /// <summary>
    /// Encapsulates Type.GetType() so external code can be tested more effectively
    /// </summary>
    public interface IFrameworkTypeChecker
    {
        /// <summary>
        /// Determines whether a type exists or not
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="typeName">Name of the type.</param>
        /// <returns></returns>
        bool DoesTypeExist(string assemblyName, string typeName);
    }
}
