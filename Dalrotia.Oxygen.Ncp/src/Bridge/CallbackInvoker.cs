/*
 * Declares a delegate taking a callback object and a result string.
 */
namespace Dalrotia.Oxygen.Ncp.Bridge
{
    public delegate void CallbackInvoker(object callback, string result);
}
