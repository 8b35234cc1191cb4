/*
 * Decides whether the program should move to a given new version.
 */
using System;

namespace Dalrotia.Spotlight.Common.Updater.Installers;

public interface IVersionChecker
{
    bool ShouldUpdateTo(Version newVersion);
}
