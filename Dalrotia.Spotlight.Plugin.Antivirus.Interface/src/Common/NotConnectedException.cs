/*
 * Exception with only a parameterless constructor, so it carries no message.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public class NotConnectedException : Exception
    {
        public NotConnectedException()
        {
        }
    }
}
