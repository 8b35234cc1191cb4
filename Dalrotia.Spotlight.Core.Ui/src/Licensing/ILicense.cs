/*
 * Tells which license tier or product a license belongs to, and supplies text to display for it.
 */
namespace Dalrotia.Spotlight.Core.Ui.Licensing
{
    public interface ILicense
    {
        bool IsFree();
        bool IsPaid();
        bool IsAdFree();
        bool IsPrime();
        bool IsAvPro();
        bool IsIsec();
        bool IsAos();
        bool IsTotalSecurity();
        string DisplayText { get; }
    }
}
