/*
 * Base response holding an EResponse status that starts as Error unless set otherwise; IsSuccess
 * is true only for Ok.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using System.Runtime.Serialization;

    [System.Serializable]
    public class DefaultResponse : DefaultMessage
    {
        public DefaultResponse() : this(EResponse.Error)
        {
        }

        public DefaultResponse(EResponse response)
        {
            this.Response = response;
        }

        public EResponse Response { get; set; }

        public bool IsSuccess()
        {
            return this.Response == EResponse.Ok;
        }

        /// <summary>
        /// Each read builds a new instance, so changing one never affects later reads of Ok or
        /// Error.
        /// </summary>
        public static DefaultResponse Ok => new DefaultResponse(EResponse.Ok);

        public static DefaultResponse Error => new DefaultResponse(EResponse.Error);
    }
}
