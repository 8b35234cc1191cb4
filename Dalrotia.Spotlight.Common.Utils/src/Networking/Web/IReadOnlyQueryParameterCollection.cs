using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    public interface IReadOnlyQueryParameterCollection : IReadOnlyCollection<(string key, string value)>
    {
    }
}
