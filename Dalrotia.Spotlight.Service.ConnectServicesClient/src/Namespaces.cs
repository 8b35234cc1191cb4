// Namespaces of this part that its own files (JsonApi/OAuthApiService.cs,
// Authentication/Strategies/IAuthenticationStrategyFactory.cs) import without using a type from them;
// each holds only an internal mark that makes the namespace exist.
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Extensions
{
    internal static class NamespaceMark
    {
    }
}

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.CondtionAggregation
{
    internal static class NamespaceMark
    {
    }
}
