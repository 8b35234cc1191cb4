/*
 * Adapts a LicenseInformation value to the ILicense queries by forwarding each check to it, except
 * IsFree, which is the negation of IsPaid.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    internal class License : ILicense
    {
        private readonly LicenseInformation _license;

        /// <summary>
        /// Falls back to an empty string when the license has no App part or its text is null, so
        /// this property never returns null.
        /// </summary>
        public string DisplayText => _license.App?.DisplayText ?? string.Empty;

        public License(LicenseInformation license)
        {
            // The argument goes through Guard.NotNull before it is stored, and every query below
            // dereferences _license with no check of its own.
            _license = Guard.NotNull(license, nameof(license));
        }

        public bool IsFree()
        {
            return !IsPaid();
        }

        public bool IsPaid()
        {
            return _license.IsPro();
        }

        public bool IsAdFree()
        {
            return _license.IsAdFree();
        }

        public bool IsPrime()
        {
            return _license.IsPrime();
        }

        public bool IsAvPro()
        {
            return _license.IsAvPro();
        }

        public bool IsIsec()
        {
            return _license.IsIsec();

        }

        public bool IsAos()
        {
            return _license.IsAos();
        }

        public bool IsTotalSecurity()
        {
            return _license.IsTotalSecurity();
        }
    }
}
