/*
 * Fills an event's property dictionary from every registered provider of one kind (T), writing
 * each provider's pairs in turn. Failures are recorded instead of thrown. The failing type's name
 * is appended to a "FailedPropertyProviders" list kept inside the dictionary, and "Incomplete" is
 * set to true, so the event can still be sent but is marked. A key that is already present is
 * logged as a duplicate and overwritten, so the last writer wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Telemetry
{
    public interface IPropertiesContributor<T> where T: IPropertiesProvider
    {
        void Contribute(IDictionary<string, object> properties);
    }

    public interface IPropertiesProvider
    {
        IEnumerable<KeyValuePair<string, object>> GetProperties();
    }

    [ExportEx(typeof(IPropertiesContributor<>))]
    internal class PropertiesContributor<T> : IPropertiesContributor<T> where T : IPropertiesProvider
    {
        /// <summary>
        /// DryIoc's lazy collection, enumerated on every Contribute call, so providers are resolved
        /// while properties are being contributed.
        /// </summary>
        private readonly LazyEnumerable<T> _propertiesProviders;
        private readonly ILogger _logger = LoggerFactory.GetLogger<PropertiesContributor<T>>(Component.Telemetry);

        public PropertiesContributor(LazyEnumerable<T> propertiesProviders)
        {
            _propertiesProviders = propertiesProviders;
        }

        public void Contribute(IDictionary<string, object> properties)
        {
            try
            {
                // The outer catch covers failures during enumeration or resolution of the
                // providers themselves. No provider is known at that point, so this contributor's
                // own type name is recorded.
                _propertiesProviders.ForEach(provider => Contribute(provider, properties));
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Unable to add event properties");
                AddFailedProvider(GetType().ToString(), properties);
            }
        }

        private void Contribute(IPropertiesProvider provider, IDictionary<string, object> properties)
        {
            try
            {
                // If a provider throws part-way through, the pairs it already wrote stay in the
                // dictionary.
                foreach (var pair in provider.GetProperties()) 
                {
                    if (properties.ContainsKey(pair.Key))
                    {
                        _logger.Error("Duplicate property {Key}.", pair.Key);
                    }

                    properties[pair.Key] = pair.Value;
                }
            }
            catch (Exception exception)
            {
                // A null provider records a null type name in the failed list.
                var type = provider?.GetType().ToString();
                _logger.Error(exception, "Failed to get properties from property provider {Type}", type);
                AddFailedProvider(type, properties);
            }
        }

        private static void AddFailedProvider(string providerType, IDictionary<string, object> properties)
        {
            GetFailedPropertyProvidersList(properties).Add(providerType);
            properties["Incomplete"] = true;
        }

        private static List<string> GetFailedPropertyProvidersList(IDictionary<string, object> properties)
        {
            // Reuses an existing List<string>. A missing key or a value of any other type is
            // replaced by a new empty list.
            if (properties.TryGetValue("FailedPropertyProviders", out var propertyValue)
                && propertyValue is List<string> list)
            {
                return list;
            }
            var resultList = new List<string>();
            properties["FailedPropertyProviders"] = resultList;
            return resultList;
        }
    }
}
