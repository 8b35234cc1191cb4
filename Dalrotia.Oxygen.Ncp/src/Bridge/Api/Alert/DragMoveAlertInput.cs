/*
 * Holds only the API name; dragMoveAlert forwards no arguments.
 */
namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Alert
{
    public class DragMoveAlertInput
    {
        public const string ApiName = "dragMoveAlert";
    }
}
