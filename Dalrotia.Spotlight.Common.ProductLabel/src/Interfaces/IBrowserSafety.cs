/*
 * Supplies one extension Uri for each of Chrome, Firefox, Opera and Edge, plus a website Uri.
 */
using System;

namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces
{
    public interface IBrowserSafety
    {
        Uri ChromeExtensionUrl { get; }
        Uri FirefoxExtensionUrl { get; }
        Uri OperaExtensionUrl { get; }
        Uri EdgeExtensionUrl { get; }
        Uri WebsiteUrl { get; }
    }
}
