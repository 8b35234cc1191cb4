namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    /// <summary>
    /// The smart scan page a trial offer is made from.
    /// </summary>
    public enum TrialOfferSource
    {
        Results,
        ScanResult = Results,
        PartialFix
    }

    /// <summary>
    /// How a trial offer ended. The offer itself answers TrialSkipped (the dialog was declined,
    /// so the page goes on: Proceed, Declined), TrialEnabled (the upsell changed the licence and
    /// took over: Redirect) or TrialCancelled (the upsell ended without a new licence).
    /// </summary>
    public enum TrialOfferResult
    {
        TrialSkipped,
        Proceed = TrialSkipped,
        Declined = TrialSkipped,
        TrialEnabled,
        Redirect = TrialEnabled,
        TrialCancelled
    }
}
