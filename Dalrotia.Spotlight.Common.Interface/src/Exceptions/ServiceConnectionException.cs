using System;

namespace Dalrotia.Spotlight.Common.Interface.Exceptions
{
    /// <summary>
    /// The UI could not connect to the service.
    /// </summary>
    [Serializable]
    public class ServiceConnectionException : Exception
    {
    }
}
