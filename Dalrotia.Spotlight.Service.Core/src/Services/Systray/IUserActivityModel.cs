using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    /// <summary>
    /// Keeps user activity and gives back the configuration derived from it.
    /// </summary>
    public interface IUserActivityModel
    {
        /// <summary>
        /// Updates the model with provided <paramref name="info"/>.
        /// </summary>        
        void Update(UserActivityInfo info);

        /// <summary>
        /// Gets the current <see cref="UserActivityConfiguration"/>, if one is available.
        /// </summary>
        Maybe<UserActivityConfiguration> GetConfiguration();
    }
}
