using System;
using System.IO;
using System.Reflection;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Framework
{
    /// <summary>
    /// Looks the type up in the framework assembly of the given full name; an assembly the
    /// runtime does not have counts as a missing type.
    /// </summary>
    [ExportEx(typeof(IFrameworkTypeChecker))]
    public sealed class FrameworkTypeChecker : IFrameworkTypeChecker
    {
        public bool DoesTypeExist(string assemblyName, string typeName)
        {
            try
            {
                return Assembly.Load(assemblyName).GetType(typeName, false) != null;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }
    }
}
