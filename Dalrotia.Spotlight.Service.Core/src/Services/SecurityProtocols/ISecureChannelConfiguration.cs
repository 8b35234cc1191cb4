/*
 * Both flags are nullable, so each one can stay unset instead of being true or false. IsEmpty
 * checks the configuration as a whole.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.SecurityProtocols
{
    interface ISecureChannelConfiguration
    {
        bool? DisabledByDefault { get; set; }
        bool? Enabled { get; set; }

        bool IsEmpty();
    }
}
