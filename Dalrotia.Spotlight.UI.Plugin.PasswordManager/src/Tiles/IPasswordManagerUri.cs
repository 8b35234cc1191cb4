/*
 * Supplies the URI of the password manager dashboard.
 */
using System;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    internal interface IPasswordManagerUri
    {
        Uri GetDashboardUri();
    }
}
