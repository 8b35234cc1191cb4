/*
 * Reads one value located by RegistryValueArgs, or all values under a key given by
 * RegistryKeyArgs.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IRegistryServiceBase
    {
        RegistryGetValueResponse GetValue(RegistryValueArgs args);
        RegistryGetValuesResponse GetValues(RegistryKeyArgs args);
    }
}
