namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings
{
    /// <summary>
    /// One path of a settings list. Built-in entries are not editable. Two items are equal when
    /// they hold the same path, so lists rebuilt from the settings can be compared.
    /// </summary>
    public class EditableListItemViewModel
    {
        public EditableListItemViewModel(string item)
        {
            Item = item;
        }

        public string Item { get; }

        public bool IsEditable { get; set; } = true;

        public override bool Equals(object obj) => obj is EditableListItemViewModel other && string.Equals(Item, other.Item);

        public override int GetHashCode() => Item?.GetHashCode() ?? 0;
    }
}
