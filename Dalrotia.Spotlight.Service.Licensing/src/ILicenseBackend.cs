/*
 * Fetches the current license mappings from the license backend, asynchronously.
 */
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Licensing
{
	public interface ILicenseBackend
	{
		Task<LicenseMapping[]> GetLicenseMappingsAsync();
	}
}
