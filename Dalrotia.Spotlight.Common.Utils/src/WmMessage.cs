namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Window message numbers (WM_*) that message filters compare against.
    /// </summary>
    public enum WmMessage
    {
        KeyDown = 0x0100,
        KeyUp = 0x0101,
        LButtonDown = 0x0201
    }
}
