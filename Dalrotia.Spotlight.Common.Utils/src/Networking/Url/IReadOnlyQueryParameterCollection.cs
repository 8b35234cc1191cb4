using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Url
{
    public interface IReadOnlyQueryParameterCollection : IReadOnlyCollection<(string Key, string Value)>
    {
    }
}
