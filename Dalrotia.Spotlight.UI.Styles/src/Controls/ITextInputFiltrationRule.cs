namespace Dalrotia.Spotlight.UI.Styles.Controls
{
    /// <summary>
    /// Turns typed or pasted text into the text a field accepts.
    /// </summary>
    public interface ITextInputFiltrationRule
    {
        string Filter(string input);
    }
}
