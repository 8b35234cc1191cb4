using System;

namespace Dalrotia.Spotlight.Common.Interface.Exceptions
{
    /// <summary>
    /// An error reported by the script of an embedded web page, logged as an exception.
    /// </summary>
    [Serializable]
    public class HtmlException : Exception
    {
        public HtmlException(string message)
            : base(message)
        {
        }
    }
}
