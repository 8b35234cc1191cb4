/*
 * Converts outdated-software issue details between the domain type and two outside shapes: the
 * updater DTO, in both directions, and ExtendedProduct, inbound only. On the domain side icons are
 * optional bytes; on the DTO they are PNG data-URI strings. Unreadable icon text is logged and
 * becomes an absent icon. Product state and severity are mapped through fixed rules, and severity
 * is the only mapping that can throw.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    /// <summary>
    /// Registered for DryIoc attribute-based composition as the IOutdatedSoftwareIssueConverter
    /// implementation.
    /// </summary>
    [ExportEx(typeof(IOutdatedSoftwareIssueConverter))]
    internal sealed class OutdatedSoftwareIssueConverter : IOutdatedSoftwareIssueConverter
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<OutdatedSoftwareIssueConverter>();
        /// <summary>
        /// Prefix of a PNG data URI; ConvertImageBack adds it and ConvertImage strips it, so the
        /// two round-trip.
        /// </summary>
        private const string ImageHead = "data:image/png;base64,";

        /// <summary>
        /// UpdateSeverity is not set here, so it keeps whatever default the domain type gives it.
        /// </summary>
        public OutdatedSoftwareIssueDetail ToDomain(OutdatedSoftwareUpdaterIssueDetail dto)
        {
            return new OutdatedSoftwareIssueDetail
            {
                CurrentVersion = dto.CurrentVersion,
                DisplayName = dto.DisplayName,
                Icon = ConvertImage(dto.Icon),
                Id = dto.Id,
                NewVersion = dto.NewVersion,
                State = dto.State,
            };
        }

        /// <summary>
        /// Null sub-objects leave the matching fields null instead of throwing; an unknown severity
        /// still throws from ConvertSeverity.
        /// </summary>
        public OutdatedSoftwareIssueDetail ToDomain(ExtendedProduct dto)
        {
            return new OutdatedSoftwareIssueDetail
            {
                CurrentVersion = dto.ProductVersion?.DisplayVersion,
                DisplayName = dto.Name,
                Icon = dto.ProductIcon?.BitmapData,
                Id = dto.Id?.ToString(),
                NewVersion = dto.AvailableProductVersion?.DisplayVersion,
                State = ToIssueState(dto.State),
                UpdateSeverity = ConvertSeverity(dto.ProductUpdateSeverity),
            };

        }

        /// <summary>
        /// UpdateSeverity is not copied to the DTO, so a round trip through the DTO does not keep
        /// it.
        /// </summary>
        public OutdatedSoftwareUpdaterIssueDetail ToDto(OutdatedSoftwareIssueDetail issue)
        {
            return new OutdatedSoftwareUpdaterIssueDetail
            {
                CurrentVersion = issue.CurrentVersion,
                DisplayName = issue.DisplayName,
                Icon = ConvertImageBack(issue.Icon),
                Id = issue.Id,
                NewVersion = issue.NewVersion,
                State = issue.State,
            };
        }

        private Maybe<byte[]> ConvertImage(string data)
        {

            // Every failure lands in the catch, including null data when IndexOf is called and
            // text that is not valid base64.
            try
            {
                // If the prefix is absent, IndexOf gives -1 and the start becomes 21, so the first
                // 21 characters are skipped rather than decoded.
                int printSizePosition = data.IndexOf(ImageHead, StringComparison.Ordinal) + ImageHead.Length;
                return Convert.FromBase64String(data.Substring(printSizePosition));
            }
            catch
            {
                // The whole input string goes into the log.
                _logger.Warning("Bad Icon: {Data}", data);
                return Maybe.None;
            }
        }

        private string ConvertImageBack(Maybe<byte[]> icon)
        {
            // An absent icon becomes an empty string. Converting that back gives Substring(21) on
            // an empty string, which throws, so it returns None after logging a warning.
            return icon.Match(
                x => ImageHead + Convert.ToBase64String(x),
                () => string.Empty);
        }

        /// <summary>
        /// Detected only when the workflow state reports outdated.
        /// </summary>
        private Common.Interface.Issues.State ToIssueState(AppWorkflowState state)
        {
            // Every state that is not outdated counts as solved.
            return state.IsOutdated()
                ? Common.Interface.Issues.State.Detected
                : Common.Interface.Issues.State.Resolved;
        }

        private static UpdateSeverity ConvertSeverity(ProductUpdateSeverity severity)
        {
            // Each of the five known values maps to a fixed target. Any other value, such as an
            // undefined integer cast to the enum, falls through to the throw.
            switch (severity)
            {
                case ProductUpdateSeverity.Unknown:     return UpdateSeverity.None;
                case ProductUpdateSeverity.Info:        return UpdateSeverity.Low;
                case ProductUpdateSeverity.Recommended: return UpdateSeverity.Moderate;
                case ProductUpdateSeverity.Critical:    return UpdateSeverity.Critical;
                case ProductUpdateSeverity.Fatal:       return UpdateSeverity.Important;
            }

            throw new ArgumentOutOfRangeException(nameof(severity), "Encountered unknown ProductUpdateSeverity value");
        }
    }
}
