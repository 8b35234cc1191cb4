namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    // The page view models as their views take them.
    public interface IAvMigrationNotificationPageViewModel
    {
    }

    public interface IIdentityAssistantNotificationPageViewModel
    {
    }

    public interface ILightModeNotificationPageViewModel
    {
    }

    public interface ILoginToReactivateLicensePageViewModel
    {
    }

    public interface IOnboardingUpsellPageViewModel
    {
    }

    public interface ISha2UpdateNotificationPageViewModel
    {
    }

    public interface IUpdateNotificationPageViewModel
    {
    }
}
