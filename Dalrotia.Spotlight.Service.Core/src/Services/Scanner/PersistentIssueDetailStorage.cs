/*
 * Keeps the latest scan's issue details in a database collection so they can be read back by issue
 * type later. The constructor subscribes to the scanner's ScanFinished event. Each time a scan
 * ends, PersistDetails asks the scanner for the details of every issue type found, turns them into
 * storable DTOs through the injected converters and writes the collection anew. GetDetails reads
 * one issue type's stored DTOs and converts them back with the same converters, so a detail comes
 * back only if some converter handles both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Management;
using LiteDB;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Database;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(IManagedService))]
    [ExportEx(typeof(IPersistentIssueDetailStorage))]
    internal sealed class PersistentIssueDetailStorage : IPersistentIssueDetailStorage, IManagedService
    {
        private const string DbCollectionName = "SmartScanResults";
        private readonly ISmartScanner _scanner;
        private readonly IDatabaseService _database;
        private readonly IReadOnlyCollection<IIssueDetailToDatabaseDtoConverter> _converters;

        public PersistentIssueDetailStorage(ISmartScanner scanner, IDatabaseService database, IReadOnlyCollection<IIssueDetailToDatabaseDtoConverter> converters)
        {
            _scanner = scanner;
            _database = database;
            _converters = converters;

            _scanner.ScanFinished += PersistDetails;
        }

        public IReadOnlyCollection<IIssueDetail> GetDetails(IssueType issueType)
        {
            // Because IssueType is the document id, at most one document matches, and its details
            // are flattened into one array. An issue type that was never stored yields an empty
            // array.
            return _database.GetCollection<DatabaseDto>(DbCollectionName)
                            .Where(x => x.IssueType == issueType)
                            .SelectMany(x => ConvertToDomain(x.IssueDetails))
                            .ToArray();
        }

        private void PersistDetails(object sender, ScanFinishedEventArgs args)
        {
            // Duplicate issue types are collapsed first: findings of types A, A and B give two
            // documents, A and B, each holding every detail the scanner reports for that type.
            var databaseItems = args.Findings.Select(f => f.IssueType)
                                             .ToHashSet()
                                             .Select(it => (it, _scanner.GetDetails(it)))
                                             .Select(item => (item.it, ConvertToDto(item.Item2)))
                                             .Select(item => new DatabaseDto { IssueType = item.Item1, IssueDetails = item.Item2.ToList() });

            // The query is lazy, so the scanner and the converters are only called while the
            // database service enumerates it.
            _database.CreateOrRewriteCollection(DbCollectionName, databaseItems);
        }

        private IEnumerable<IIssueDetailDatabaseDto> ConvertToDto(IEnumerable<IIssueDetail> issueDetails)
        {
            // For each detail, the converter results are reduced to the first one with a value.
            // Details that no converter accepts are left out rather than failing the save.
            return issueDetails.Select(d => _converters.Select(c => c.Convert(d))
                                                       .GetItemsWithValue()
                                                       .FirstOrNone())
                               .GetItemsWithValue();
        }

        private IEnumerable<IIssueDetail> ConvertToDomain(IEnumerable<IIssueDetailDatabaseDto> databaseItems)
        {
            // Same pattern in the reverse direction: stored DTOs that no converter turns back into
            // a detail are dropped from the result.
            return databaseItems.Select(d => _converters.Select(c => c.Convert(d))
                                                        .GetItemsWithValue()
                                                        .FirstOrNone())
                                .GetItemsWithValue();
        }

        internal class DatabaseDto
        {
            [BsonId]
            public IssueType IssueType { get; set; }

            public List<IIssueDetailDatabaseDto> IssueDetails { get; set; } = new List<IIssueDetailDatabaseDto>();
        }
    }
}
