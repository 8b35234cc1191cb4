namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules
{
    /// <summary>
    /// Return codes of SDK calls: the SDK's own codes and those of the call across the process
    /// boundary (Timeout, BadRequest, NotImplemented, Other).
    /// </summary>
    public enum ReturnCode
    {
        SUCCESS = 0,
        GENERIC_FAILURE,
        ProductNotFound,
        WUC_CATEGORY_DOES_NOT_EXIST,
        ERR_NO_VENDOR_INSTALLER_AVAILABLE,
        ERR_INFP_UNRECOG_CATALOG,
        ERR_INST_PATCH_OR_SETUP_IN_USE,
        InternetConnectionIsNotAvailable,
        Timeout,
        BadRequest,
        NotImplemented,
        Other
    }
}
