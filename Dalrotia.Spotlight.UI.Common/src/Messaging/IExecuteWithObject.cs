/*
 * Contract for running an action with an untyped object parameter.
 */
namespace Dalrotia.Spotlight.UI.Common.Messaging
{
    public interface IExecuteWithObject
    {
        void ExecuteWithObject(object parameter);
    }
}
