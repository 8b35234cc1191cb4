/*
 * Holds only the API name; minimizeAlert forwards no arguments.
 */
namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Alert
{
    public class MinimizeAlertInput
    {
        public const string ApiName = "minimizeAlert";
    }
}
