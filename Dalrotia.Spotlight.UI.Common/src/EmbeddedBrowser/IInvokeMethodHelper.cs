/*
 * Contract for invoking a target object with a variable list of arguments.
 */
namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    public interface IInvokeMethodHelper
    {
        void InvokeMethod(object target, params object[] args);
    }
}
