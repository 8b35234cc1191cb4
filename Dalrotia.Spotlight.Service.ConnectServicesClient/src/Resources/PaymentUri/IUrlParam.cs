/*
 * Marks a URL parameter; its text form is whatever its ToString returns.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    public interface IUrlParam
    {
        string ToString();
    }
}
