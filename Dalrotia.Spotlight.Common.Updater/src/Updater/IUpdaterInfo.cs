/*
 * Exposes the updater's version, which may be absent.
 */
using Dalrotia.Functional;
using System;

namespace Dalrotia.Spotlight.Common.Updater.Updater;

public interface IUpdaterInfo
{
    Maybe<Version> Version { get; }
}
