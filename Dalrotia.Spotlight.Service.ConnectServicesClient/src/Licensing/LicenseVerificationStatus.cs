/*
 * Exported mutable holder for a single LoginFailed flag.
 */
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing
{
   [Export]
   internal class LicenseVerificationStatus
   {
      public bool LoginFailed { get; set; }
   }
}
