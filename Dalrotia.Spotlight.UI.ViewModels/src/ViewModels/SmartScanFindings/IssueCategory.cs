namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    /// <summary>
    /// The group a finding is listed under. Security, Privacy and Performance are the result
    /// page's sections (their names end the SmartscanResultsTitle keys); the others group the
    /// issue types of the newer scanners.
    /// </summary>
    public enum IssueCategory
    {
        Unknown,
        Security,
        Privacy,
        Performance,
        Threats,
        UnsafeSettings,
        Cleanup,
        Speedups,
        PerformanceImpact
    }
}
