/*
 * Answers questions about the secure browser from the list of installed browsers and from the
 * environment. The constructor subscribes to the country info feed and keeps the latest value for
 * the availability check. The subscription is held in a composite disposable and ends on Dispose.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;
using DryIocAttributes;
using System;
using System.Reactive.Disposables;
using System.Linq;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Services
{
    public interface ISecureBrowserService
    {
        bool AreOtherSecureBrowsersInstalled();

        bool IsBrowserInstalled();

        bool IsFeatureAvailable();

        string GetBrowserPath();
    }
    
    [ExportEx(typeof(ISecureBrowserService))]
    class SecureBrowserService : ISecureBrowserService, IDisposable
    {
        readonly IEnvironment _env;
        readonly IInstalledBrowsers _installedBrowsers;
        readonly IFileSystemBackend _fileSystemBackend;
        readonly CompositeDisposable _disposables;

        Maybe<ICountryInfo>             _countryInfo = Maybe.None;

        public SecureBrowserService(IEnvironment env, ICountryInfoProvider countryInfo, IInstalledBrowsers installedBrowsers, IFileSystemBackend fileSystemBackend)
        {
            _env = env;
            _installedBrowsers = installedBrowsers;
            _fileSystemBackend = fileSystemBackend;

            _disposables = new CompositeDisposable
            {
                countryInfo.CurrentCountryInfoFeed.Subscribe(OnCountryInfoUpdated)
            };
        }

        public bool IsFeatureAvailable()
        {
            // Example: a major OS version of 6 gives false whatever the country; before the feed
            // delivers any country info, the session counts as not French.
            var osIsSupported = _env.OsVersion.Version.Major >= 10;
            var isFrenchSession = _countryInfo.MatchOrDefault(ci => ci.Region.TwoLetterISORegionName == "FR", false );

            return osIsSupported && !isFrenchSession;
        }

        public string GetBrowserPath()
        {
            // The first installed browser whose data has the SecureBrowser type supplies the path;
            // browsers with no data fail the type test through the null-conditional and are
            // skipped.
            return _installedBrowsers.FirstOrDefault(b => b.GetBrowserData(_fileSystemBackend)?.Type == BrowserType.SecureBrowser)?.Path ?? string.Empty;
        }

        public bool IsBrowserInstalled()
        {
            return _installedBrowsers.Any(b => b.GetBrowserData(_fileSystemBackend)?.Type == BrowserType.SecureBrowser);
        }

        public bool AreOtherSecureBrowsersInstalled()
        {
            // The SecureBrowser type is included, so this is also true when only a
            // SecureBrowser-type browser is installed; browser data is fetched again for each type
            // compared.
            return _installedBrowsers.Any(b =>    b.GetBrowserData(_fileSystemBackend)?.Type == BrowserType.SecureBrowser
                                               || b.GetBrowserData(_fileSystemBackend)?.Type == BrowserType.OperaGxSecureBrowser
                                               || b.GetBrowserData(_fileSystemBackend)?.Type == BrowserType.TopazBrowser
                                               || b.GetBrowserData(_fileSystemBackend)?.Type == BrowserType.SophosSecureBrowser
                                               || b.GetBrowserData(_fileSystemBackend)?.Type == BrowserType.SurfautomaticSecureBrowser);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        void OnCountryInfoUpdated(Maybe<ICountryInfo> maybeCountryInfo)
        {
            // The feed may deliver None, which puts the check back to treating the session as not
            // French.
            _countryInfo = maybeCountryInfo;
        }
    }
}
