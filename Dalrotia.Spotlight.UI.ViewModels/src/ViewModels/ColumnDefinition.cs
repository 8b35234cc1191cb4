using System.Collections.Generic;
using System.Windows;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels
{
    /// <summary>
    /// One column of a result details list: its header text key (ResultHeader_...), the cell
    /// property it shows and sorts by, and the templates of its header and cells, which the views
    /// provide under the keys ColumnHeaderTemplate / SelectAllColumnHeaderTemplate and
    /// {SortProp}CellTemplate.
    /// </summary>
    public class ColumnDefinition
    {
        /// <summary>
        /// The columns of each issue type's details, filled from the cell properties that
        /// SmartScanCellViewModel sets for that type's details.
        /// </summary>
        public static readonly IReadOnlyDictionary<IssueType, ColumnDefinition[]> IssueColumnDefinitions =
            new Dictionary<IssueType, ColumnDefinition[]>
            {
                [IssueType.BrowserCookies] = new[] { First("Category", "Name"), Next("Count", "Number1") },
                [IssueType.JunkFiles] = new[] { First("Category", "Name"), Next("Count", "Number1"), Next("Size", "Number2") },
                [IssueType.Malware] = new[] { First("ThreatName", "Name", selectAll: false), Next("Path", "Text1"), Next("FileName", "Text2") },
                [IssueType.OutdatedSoftware] = new[] { First("Name", "Name"), Next("CurrentVersion", "Text1"), Next("NewVersion", "Text2") },
                [IssueType.PrivacySettings] = new[] { First("Setting", "Name"), Next("Description", "Text1") },
                [IssueType.RegistryIssues] = new[] { First("Category", "Name"), Next("Count", "Number1") },
                [IssueType.StartupIssues] = new[] { First("Name", "Name"), Next("CurrentState", "Text1"), Next("NewState", "Text2") },
                [IssueType.UnsecureWifi] = new[] { First("Network", "Name", selectAll: false) },
                [IssueType.BrowserCredentials] = new[] { First("Name", "Name"), Next("Count", "Number1") },
                [IssueType.IdentityAssistantInactive] = new[] { First("Description", "Text1") }
            };

        public string LocId { get; set; }

        public string SortProp { get; set; }

        public Thickness HeaderMargin { get; set; }

        public bool SelectAll { get; set; }

        public string HeaderTemplate { get; set; }

        public string CellTemplate { get; set; }

        public double Width { get; set; } = double.NaN;

        public bool Stretch { get; set; }

        /// <summary>
        /// The first column stretches and, where the rows have check boxes, carries the select-all
        /// box in its header.
        /// </summary>
        private static ColumnDefinition First(string header, string property, bool selectAll = true) =>
            new ColumnDefinition
            {
                LocId = "ResultHeader_" + header,
                SortProp = property,
                SelectAll = selectAll,
                HeaderTemplate = selectAll ? "SelectAllColumnHeaderTemplate" : "ColumnHeaderTemplate",
                CellTemplate = property + "CellTemplate",
                Stretch = true
            };

        private static ColumnDefinition Next(string header, string property) =>
            new ColumnDefinition
            {
                LocId = "ResultHeader_" + header,
                SortProp = property,
                HeaderTemplate = "ColumnHeaderTemplate",
                CellTemplate = property + "CellTemplate"
            };
    }
}
