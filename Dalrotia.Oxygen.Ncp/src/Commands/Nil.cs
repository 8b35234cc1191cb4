using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    /// <summary>
    /// Payload type of the commands whose reply carries nothing but Result.
    /// </summary>
    [Serializable]
    public sealed class Nil
    {
    }
}
