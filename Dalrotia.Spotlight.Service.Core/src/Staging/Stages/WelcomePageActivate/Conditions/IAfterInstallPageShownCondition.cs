namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate.Conditions
{
    /// <summary>
    /// One requirement of a stage, registered under its own name.
    /// </summary>
    interface IAfterInstallPageShownCondition : ICondition
    {
    }
}
