/*
 * Fluent builder for starting a process: each option method returns the builder so calls can be
 * chained, and TryStart ends the chain with an optional process handle.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Functional;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Updater.Utils;

internal interface IProcessStartBuilder
{
    IProcessStartBuilder WithArguments(string args);
    IProcessStartBuilder WithRedirectedOutput();
    IProcessStartBuilder WithEnvironmentVariables(IDictionary<string, string> envVariables);
    IProcessStartBuilder WithCreateNoWindow();
    Maybe<IProcess> TryStart();
}
