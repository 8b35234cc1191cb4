/*
 * Supplies the key/value pairs that arguments may append as a query string.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Utils.CommandLine
{
    public interface IAdditionalParametersProvider
    {
        IReadOnlyDictionary<string, string> GetAdditionalParameters();
    }
}
