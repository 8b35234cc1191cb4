/*
 * Serves registry reads to remote callers by checking whether a value or key exists, reading it
 * through the injected IRegistry and wrapping the result in a response. Each path, including a
 * missing value or key, returns Success. Absence is reported through ContainsValue or an empty
 * list rather than as an error.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IRegistryServiceBase), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IRegistryServiceHost), IfAlreadyExported.AppendNotKeyed)]
    public class HostRegistryService : HostBaseService, IRegistryServiceHost
    {
        private readonly IRegistry _registry;

        public HostRegistryService(
            IRegistry registry,
            IHostCommunicationService communicationService
        ) : base(communicationService)
        {
            _registry = registry;
        }

        public RegistryGetValueResponse GetValue(RegistryValueArgs args)
        {
            // A missing value still returns Success. ContainsValue false tells the caller the
            // value is absent, which is distinct from a value that exists and has null data.
            if (!_registry.ContainsValue(args.Key, args.ValueName))
            {
                return new RegistryGetValueResponse
                {
                    Response = EResponse.Success,
                    Data = null,
                    ContainsValue = false
                };
            }

            // The null default only matters if the value disappears between the existence check
            // and this read. In that case Data is null but ContainsValue is still true.
            var data = _registry.GetValue(args.Key, args.ValueName, defaultValue: null);

            return new RegistryGetValueResponse
            {
                Response = EResponse.Success,
                Data = data,
                ContainsValue = true
            };
        }

        public RegistryGetValuesResponse GetValues(RegistryKeyArgs args)
        {
            // A key that does not exist yields an empty Values list with Success, so callers never
            // receive a null list.
            if (!_registry.ContainsKey(null, args.Key, false))
            {
                return new RegistryGetValuesResponse
                {
                    Response = EResponse.Success,
                    Values = new()
                };
            }

            var valueNames = _registry.GetValueNames(null, args.Key, false);

            // Each listed name is read again and converted to text with ToString. Null data stays
            // null through the ?. operator. Select is lazy, so these reads happen when ToList runs
            // below. A value removed between listing and reading ends up with null Data.
            var values = valueNames.Select(valueName => new RegistryValue
            {
                Name = valueName,
                Data = _registry.GetValue(args.Key, valueName, defaultValue: null)?.ToString()
            });

            return new RegistryGetValuesResponse
            {
                Response = EResponse.Success,
                Values = values.ToList()
            };
        }

        protected override System.Type ClientServiceType { get; } = typeof(IRegistryServiceClient);
    }
}
