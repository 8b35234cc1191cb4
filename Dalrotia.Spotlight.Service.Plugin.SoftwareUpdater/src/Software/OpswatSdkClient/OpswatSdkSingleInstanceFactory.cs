/*
 * Provides the single-instance guard for the SDK worker and the name of its global mutex. Both
 * come from the same fixed name, so the launcher can probe for a running worker by that mutex
 * name.
 */
#region

using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(IOpswatSdkSingleInstanceFactory))]
    internal class OpswatSdkSingleInstanceFactory : IOpswatSdkSingleInstanceFactory
    {
        private const string SingleInstanceName = nameof(OpswatSdkClient);

        public static string GlobalMutexName { get; } = GlobalSingleInstance.GetUniformName(SingleInstanceName);

        public ISingleInstance Create()
        {
            return new GlobalSingleInstance(SingleInstanceName);
        }
    }
}
