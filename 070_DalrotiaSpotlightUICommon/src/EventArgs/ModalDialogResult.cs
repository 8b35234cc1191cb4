namespace Dalrotia.Spotlight.UI.Common.EventArgs
{
    public enum ModalDialogResult
    {
        Ok,
        Cancel,
        Yes,
        No,
        Skip,
        Retry
    }
}
