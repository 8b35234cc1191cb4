/*
 * Builds the password manager dashboard URI used for tile launches. The environment name is read
 * from the Backend value under the product registry key and defaults to PROD when that value is
 * absent. The name is mapped to a host, and the URI adds a spotlight-context=tile query.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    [ExportEx(typeof(IPasswordManagerUri))]
    internal sealed class PasswordManagerUri : IPasswordManagerUri
    {
        private readonly IRegistryServiceClient _registry;

        public PasswordManagerUri(IRegistryServiceClient registry)
        {
            _registry = registry;
        }

        public Uri GetDashboardUri()
        {
            var domain = GetDomain(GetEnvironment());

            return new Uri($"https://{domain}/?spotlight-context=tile");
        }

        private string GetEnvironment()
        {
            var regArgs = new RegistryValueArgs
            {
                Key = ProductDefinitions.RegKey,
                ValueName = "Backend"
            };

            var response = _registry.GetValue(regArgs);

            if (!response.ContainsValue)
            {
                return "PROD";
            }

            // A value that is present is cast directly to string.
            return (string) response.Data;
        }

        /// <summary>
        /// ToUpper makes the match case-insensitive. DEV and TEST share one host, ACC has its own,
        /// and PROD or any unknown name gets the default host.
        /// </summary>
        private static string GetDomain(string environment)
        {
            switch (environment.ToUpper())
            {
                case "DEV":
                    return "test.pwm.example";
                case "TEST":
                    return "test.pwm.example";
                case "ACC":
                    return "staging.pwm.example";
                default:
                    return "passwords.example";
            }
        }
    }
}
