/*
 * Generic response with a Data payload; the parameterless constructor keeps the base Error status,
 * while passing data marks it Ok.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    [System.Serializable]
    public class DefaultResponse<T> : DefaultResponse
    {
        public T Data { get; set; }

        public DefaultResponse()
        {
        }

        public DefaultResponse(T data)
        {
            this.Response = EResponse.Ok;
            this.Data = data;
        }
    }
}
