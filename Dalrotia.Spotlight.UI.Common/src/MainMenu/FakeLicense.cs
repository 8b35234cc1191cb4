/*
 * Implements the license queries from six flags fixed in the constructor, so no external license
 * data is read and the answers never change after creation. The static factories give preset
 * combinations, and IsFree and IsPaid both come from the pro flag, so they are always opposites.
 */
using Dalrotia.Spotlight.Core.Ui.Licensing;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    public sealed class FakeLicense : IFakeLicense, ILicense
    {
        private readonly bool _isPro;
        private readonly bool _isAdFree;
        private readonly bool _isAvPro;
        private readonly bool _isIsec;
        private readonly bool _isAos;
        private readonly bool _isTotalSecurity;

        public string DisplayText => string.Empty;

        public static ILicense CreateFree()
        {
            // All flags are false, so IsFree is true and every other query returns false.
            return new FakeLicense(false, false, false, false, false, false);
        }

        public static ILicense CreateAdFree()
        {
            // Ad-free also sets the pro flag, so IsPaid is true, while IsPrime is false because
            // the ad-free flag is set.
            return new FakeLicense(true, true, false, false, false, false);
        }

        public static ILicense CreatePrime()
        {
            return new FakeLicense(true, false, false, false, false, false);
        }

        public static ILicense CreateAvPro()
        {
            return new FakeLicense(true, false, true, false, false, false);
        }

        public FakeLicense(bool isPro, bool isAdFree, bool isAvPro, bool isIsec, bool isAos, bool isTotalSecurity)
        {
            _isPro = isPro;
            _isAdFree = isAdFree;
            _isAvPro = isAvPro;
            _isIsec = isIsec;
            _isAos = isAos;
            _isTotalSecurity = isTotalSecurity;
        }

        public bool IsFree()
        {
            return !_isPro;
        }

        public bool IsPaid()
        {
            return _isPro;
        }

        public bool IsAdFree()
        {
            return _isAdFree;
        }

        public bool IsPrime()
        {
            // True only when the pro flag is set and none of the ad-free, AvPro, Isec or Aos flags
            // is. For example, CreatePrime gives true and CreateAvPro gives false because of its
            // AvPro flag.
            return _isPro && !_isAdFree && !_isAvPro && !_isIsec && !_isAos;
        }

        public bool IsAvPro()
        {
            return _isAvPro;
        }

        public bool IsIsec()
        {
            return _isIsec;
        }

        public bool IsAos()
        {
            return _isAos;
        }

        public bool IsTotalSecurity()
        {
            return _isTotalSecurity;
        }
    }
}
