/*
 * Contract for sending a string message.
 */
namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    public interface IWindowMessageSender
    {
        void Send(string message);
    }
}
