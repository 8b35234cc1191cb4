using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    /// <summary>
    /// Tells whether this machine can verify an installer signed through Azure code signing, which
    /// decides between the signed and the "noacs" installer build.
    /// </summary>
    internal interface IAzureCodeSigning
    {
        /// <summary>
        /// notificationTime bounds how long the check may take; a check that does not finish in
        /// time counts as not supported.
        /// </summary>
        bool IsSupported(TimeSpan notificationTime);
    }
}
