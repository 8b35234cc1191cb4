/*
 * Converts OAuth token containers to and from their stored form, in which the expiration date is
 * kept as text. ToDto writes the date in the round-trip "O" format, and FromDto reads it back. An
 * empty, whitespace-only or unreadable date becomes DateTime.MaxValue, the latest possible
 * expiration.
 */
using System;
using System.Globalization;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IOAuthTokenContainerConverter))]
    internal class OAuthTokenContainerConverter : IOAuthTokenContainerConverter
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<OAuthTokenContainerConverter>();

        public OAuthTokenContainer FromDto(OAuthTokenContainerDto dto)
        {
            Guard.NotNull(dto, nameof(dto));
            
            // Blank text is never parsed, so it logs no warning, unlike text that fails to parse.
            var expirationDate = string.IsNullOrWhiteSpace(dto.ExpirationDate)
                ? DateTime.MaxValue
                : ParseExpirationDate(dto.ExpirationDate);

            return new OAuthTokenContainer(dto.Token, expirationDate);
        }

        public OAuthTokenContainerDto ToDto(OAuthTokenContainer container)
        {
            Guard.NotNull(container, nameof(container));
            
            return new OAuthTokenContainerDto
            {
                Token          = container.Token,
                ExpirationDate = container.ExpirationDate.ToString("O", CultureInfo.InvariantCulture)
            };
        }

        private DateTime ParseExpirationDate(string expirationDate)
        {
            try
            {
                // With DateTimeStyles.RoundtripKind an "O" string that carries Z is read back
                // as UTC, so the Kind written by ToDto is kept on the way back.
                if (DateTime.TryParse(expirationDate, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsedDate))
                {
                    return parsedDate;
                }

                // Falling back to MaxValue here and in the catch stops a bad date from failing the
                // whole conversion; the token itself is still kept.
                _logger.Warning("Unable to parse token expiration date");
                return DateTime.MaxValue;
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Unable to parse token expiration date");
                return DateTime.MaxValue;
            }
        }
    }
}
