/*
 * Module provider for this app that reports no modules, as an empty read-only collection.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.UI.Application.Base.Prism;

namespace Dalrotia.Spotlight.UI.Application.Messaging;

internal sealed class ModuleProvider : IModuleProvider
{
    public IReadOnlyCollection<string> Modules { get; } = Array.Empty<string>();
}
