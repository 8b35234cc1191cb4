using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.User
{
    /// <summary>
    /// Keeps the last profile fetched in the connect-services settings under Cache.Profile, beside
    /// the cached device and antivirus statuses.
    /// </summary>
    [ExportEx(typeof(IProfileCache))]
    internal class ProfileCache : IProfileCache
    {
        private const string CacheKey = "Cache.Profile";

        private readonly IGlobalSettings _settings;

        public ProfileCache(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public Maybe<Resource<ProfileInfoData>> TryRead()
        {
            return _settings.Read<Resource<ProfileInfoData>>(SettingsSections.ConnectServices, CacheKey);
        }

        public void Write(Resource<ProfileInfoData> profile)
        {
            _settings.Write(SettingsSections.ConnectServices, CacheKey, profile);
        }
    }
}
