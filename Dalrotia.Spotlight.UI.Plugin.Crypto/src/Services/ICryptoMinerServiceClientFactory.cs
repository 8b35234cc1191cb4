using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.Crypto.Services
{
	/// <summary>
	/// Gives the client the property provider reads once in its constructor and keeps.
	/// </summary>
	public interface ICryptoMinerServiceClientFactory
	{
		ICryptoMinerServiceClient GetService { get; }
	}
}
