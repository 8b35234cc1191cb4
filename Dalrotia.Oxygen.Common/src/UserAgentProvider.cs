/*
 * Formats the User-Agent string from the product settings in the shared configuration and the OS
 * version.
 */
using DryIocAttributes;
using System;

namespace Dalrotia.Oxygen.Common
{
    [ExportEx(typeof(IUserAgentProvider))]
    public class UserAgentProvider : IUserAgentProvider
    {
        private readonly IOxygenConfiguration _config;

        public UserAgentProvider(IOxygenConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// Read on every access. For example, "App", "1.2" on OS version 10.0.19041.0 gives
        /// "App/1.2/Win/10.0.19041.0".
        /// </summary>
        public string UserAgent => $"{_config.ProductName}/{_config.ProductVersion}/Win/{Environment.OSVersion.Version}";
    }
}
