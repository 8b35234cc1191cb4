using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Styles.Buttons
{
    /// <summary>
    /// One button of a button row: its caption, the command it runs and its automation id.
    /// </summary>
    public class ButtonItem
    {
        public ButtonItem(string text, ICommand command, string automationId)
        {
            Text = text;
            Command = command;
            AutomationId = automationId;
        }

        public string Text { get; }

        public ICommand Command { get; }

        public string AutomationId { get; }
    }
}
