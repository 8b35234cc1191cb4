/*
 * Serializable argument carrying the password string to be checked.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class IsPasswordCorrectArgs : DefaultArgs
    {
        public string Password { get; set; }
    }
}
