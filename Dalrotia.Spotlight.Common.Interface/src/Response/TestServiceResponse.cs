/*
 * Response carrying one string, ReturnData, alongside the base status.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    [System.Serializable]
    public class TestServiceResponse : DefaultResponse
    {
        public string ReturnData { get; set; }
    }
}
