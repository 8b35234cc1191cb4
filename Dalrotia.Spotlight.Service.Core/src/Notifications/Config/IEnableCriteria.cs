/*
 * Declares the boolean Evaluate that IConfigurationBuilder.WithCriteria receives.
 */
namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    public interface IEnableCriteria
    {
        bool Evaluate();
    }
}
