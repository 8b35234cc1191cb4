using System.IO;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.Common.Utils;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Spotlight.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// The logger secures its log folder when it first starts; that check resolves links through
        /// Windows calls and logs their failure through the logger being made. A fresh machine has no
        /// log folder, so each test run starts without the one an earlier run left.
        /// </summary>
        [ModuleInitializer]
        internal static void RemoveEarlierLogFolder()
        {
            if (Directory.Exists(ProductDefinitions.LogFilePath))
            {
                Directory.Delete(ProductDefinitions.LogFilePath, true);
            }
        }
    }
}
