/*
 * Builds two namespace strings from one private IntegratedUi base by appending ".DataContracts" or
 * ".BusinessLayer". Const values are copied into callers at compile time, so callers must be
 * rebuilt after a change.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    public static class Namespaces
    {
        public const string DataContracts =
            IntegratedUiNamespace + "." + "DataContracts";

        public const string BusinessLayer =
            IntegratedUiNamespace + "." + "BusinessLayer";

        private const string IntegratedUiNamespace =
            "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight" + "." + "IntegratedUi";
    }
}
