/*
 * Persists trade-compliance data in the secure persistent store under one table. It keeps the
 * overall status and a comma-joined list of the names of verifiers that have already reported an
 * embargo.
 */
using DryIocAttributes;

using TradeComplianceStatus = Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.TradeComplianceStatus;

using Dalrotia.Spotlight.Service.Database.PersistentData;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(ITradeComplianceReportStorage))]
    [ExportEx(typeof(ITradeComplianceStatusStorage))]
    internal class TradeComplianceStorage : ITradeComplianceReportStorage, ITradeComplianceStatusStorage
    {
        private const string TradeComplianceTable = "TradeCompliance";
        private const string StatusEntry = "Status";
        private const string ReportedVerifiersEntry = "ReportedVerifiersEntry";

        private readonly IPersistentData _persistentData;

        public TradeComplianceStorage(ISecurePersistentData securePersistentData)
        {
            _persistentData = securePersistentData;
        }

        public void SetStatus(TradeComplianceStatus status)
        {
            _persistentData.Write(TradeComplianceTable, StatusEntry, status);
        }

        public TradeComplianceStatus GetStatus()
        {
            // Falls back to Ok when no status has been stored yet, and that value becomes the
            // starting value of the overall status property.
            return _persistentData.Read<TradeComplianceStatus>(TradeComplianceTable, StatusEntry, TradeComplianceStatus.Ok);
        }

        public bool WasReported(string verifierName)
        {
            var reportedVerifiers = _persistentData.Read<string>(TradeComplianceTable, ReportedVerifiersEntry, string.Empty);
            // Checks whether the name occurs anywhere in the stored comma-joined text.
            return reportedVerifiers.Contains(verifierName);
        }

        public void SetReported(string verifierName)
        {
            var reportedVerifiers = _persistentData.Read<string>(TradeComplianceTable, ReportedVerifiersEntry, string.Empty);

            // Appends without a duplicate check: an empty list becomes "A", and adding B then
            // gives "A,B". The verifier base calls WasReported before it adds a name.
            var newVerifiers = string.IsNullOrEmpty(reportedVerifiers)
                ? verifierName
                : reportedVerifiers + "," + verifierName;

            _persistentData.Write(TradeComplianceTable, ReportedVerifiersEntry, newVerifiers);
        }

        public void Clear()
        {
            // Deletes only the reported list; the stored status stays.
            _persistentData.Delete(TradeComplianceTable, ReportedVerifiersEntry);
        }
    }
}
