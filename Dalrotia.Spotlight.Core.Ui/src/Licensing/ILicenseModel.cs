/*
 * Publishes the current license as an observable feed of license values.
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.Licensing
{
    public interface ILicenseModel
    {
        IObservable<ILicense> LicenseFeed { get; }
    }
}
