/*
 * Immutable key and value pair, both guarded against blank text, that EnabledExperimentModel
 * copies into its JSON payload.
 */
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal class UrlParameterModel : IUrlParameterModel
    {
        public UrlParameterModel(string key, string value)
        {
            Key = key.NotNullOrWhitespace();
            Value = value.NotNullOrWhitespace();
        }

        public string Key { get; }

        public string Value { get; }
    }
}
