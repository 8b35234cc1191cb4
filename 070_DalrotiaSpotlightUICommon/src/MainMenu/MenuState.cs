namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    public enum MenuState
    {
        Normal,
        Small,
        Collapsed
    }
}
