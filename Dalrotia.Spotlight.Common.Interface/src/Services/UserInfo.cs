/*
 * Serializable user details holding an email as Maybe<string>.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    [Serializable]
    public class UserInfo
    {
        public Maybe<string> Email { get; set; }
    }
}
