using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Logging.Sensitive
{
    /// <summary>
    /// Masks the credentials and personal data of the connect-services payloads (tokens, login code,
    /// mail address and names) and authorization values before they are logged, through the
    /// product's mask helper.
    /// </summary>
    [ExportEx(typeof(ISensitiveDataMaskHelper))]
    public class SensitiveDataMaskHelper : ISensitiveDataMaskHelper
    {
        private static readonly string[] SensitiveJsonKeys =
        {
            "access_token",
            "refresh_token",
            "token",
            "code",
            "email",
            "first_name",
            "last_name"
        };

        private readonly IMaskHelper _maskHelper;

        public SensitiveDataMaskHelper(IMaskHelper maskHelper)
        {
            _maskHelper = maskHelper;
        }

        public string MaskJsonPayload(string jsonString)
        {
            return _maskHelper.MaskJsonValue(jsonString, SensitiveJsonKeys);
        }

        public string MaskAuthorizationHeader(string value)
        {
            return _maskHelper.Mask(value);
        }
    }
}
