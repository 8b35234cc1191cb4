/*
 * Persists the token container as a serialized DTO string in the registry value AuthToken, under
 * the product key's ConnectServices subkey. Reads fail soft and return None. Writes first make
 * sure the key exists and is protected.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using DryIocAttributes;
using Microsoft.Win32;
using System.IO;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(ISingleValueCache<OAuthTokenContainer>))]
    internal class TokenStorage : ISingleValueCache<OAuthTokenContainer>
    {
        private readonly IRegistry _registry;
        private readonly IOAuthTokenContainerConverter _converter;
        private readonly string _connectServicesKey = Path.Combine(ProductDefinitions.RegKey, "ConnectServices");

        public TokenStorage(IRegistry registry, IOAuthTokenContainerConverter converter)
        {
            _registry = registry;
            _converter = converter;
        }

        public Maybe<OAuthTokenContainer> Get()
        {
            // A missing value, or one that is not a string, reads as no token.
            var serialized = _registry.GetValue(_connectServicesKey, "AuthToken", null) as string;

            if (serialized == null)
                return Maybe.None<OAuthTokenContainer>();
            // Unparseable content yields null here and is reported as no token instead of
            // throwing.
            var dto = SettingsSerializer.TryDeserialize<OAuthTokenContainerDto>(serialized, null);
            if (dto == null)
                return Maybe.None<OAuthTokenContainer>();
            return _converter.FromDto(dto);
        }

        public void Put(OAuthTokenContainer value)
        {
            // Storing null is the same as Clear, so null never reaches the converter.
            if (value == null)
            {
                Clear();
                return;
            }

            var serialized = SettingsSerializer.Serialize(_converter.ToDto(value));
            SetValue(_connectServicesKey, "AuthToken", serialized, RegistryValueKind.String);
        }

        public void Clear()
        {
            _registry.DeleteValue(_connectServicesKey, "AuthToken");
        }

        private void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
        {
            // An existing key is protected again before each write, and a missing key is created
            // already protected, so the value is written only after protection is applied.
            if (_registry.ContainsKey(null, keyName))
            {
                _registry.ProtectKey(null, keyName);
            }
            else
            {
                _registry.CreateProtectedKey(null, keyName);
            }
            _registry.SetValue(keyName, valueName, value, valueKind);
        }
    }
}
