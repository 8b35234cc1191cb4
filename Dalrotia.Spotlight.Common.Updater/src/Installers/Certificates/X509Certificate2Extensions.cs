/*
 * Reads a certificate's subject, returning null instead of throwing when the read fails, so
 * callers can substitute a placeholder.
 */
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Certificates;

public static class X509Certificate2Extensions
{
    public static string TryGetSubject(this X509Certificate2 certificate)
    {
        try
        {
            return certificate.Subject;
        }
        catch
        {
            return null;
        }
    }
}
