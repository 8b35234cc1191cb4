/*
 * Supplies the internal tamper blacklist, or no value when it cannot be read.
 */
using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings
{
    internal interface IInternalTamperListProvider
    {
        Maybe<ISet<string>> Get();
    }
}
