/*
 * Holds the outcome of comparing two license mapping sets: arrays of new paid, new free, kept,
 * overwriting and cached paid mappings no longer used, plus a flag about bound accounts. Each
 * array getter returns an empty array when its field is null, so readers need no null checks, even
 * when a setter was never called or was given null.
 */
using System;

namespace Dalrotia.Spotlight.Service.Licensing.Tracking
{
    internal class LicenseUpdateInfo
    {
        private LicenseMapping[] _newPaid;
        private LicenseMapping[] _keep;
        private LicenseMapping[] _overwrite;
        private LicenseMapping[] _cachedPaidNoLongerUsed;
        private LicenseMapping[] _newFree;

        public LicenseMapping[] NewPaid
        {
            get => _newPaid ?? Array.Empty<LicenseMapping>();
            set => _newPaid = value;
        }

        public LicenseMapping[] NewFree
        {
            get => _newFree ?? Array.Empty<LicenseMapping>();
            set => _newFree = value;
        }

        public LicenseMapping[] Keep
        {
            get => _keep ?? Array.Empty<LicenseMapping>();
            set => _keep = value;
        }

        public LicenseMapping[] Overwrite
        {
            get => _overwrite ?? Array.Empty<LicenseMapping>();
            set => _overwrite = value;
        }

        public LicenseMapping[] CachedPaidNoLongerUsed
        {
            get => _cachedPaidNoLongerUsed ?? Array.Empty<LicenseMapping>();
            set => _cachedPaidNoLongerUsed = value;
        }

        public bool DidUpdateAccounts { get; set; }
    }
}
