/*
 * Reports licensing errors with component, message, exception and optional application state, and
 * reports license changes by section name.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.Service.Licensing.Tracking
{
    public interface ILicensingEventTracker
    {
        void Error(string component, string message, Exception exception, ApplicationState? appState = null);

        void LicenseChanged(string section);
    }
}
