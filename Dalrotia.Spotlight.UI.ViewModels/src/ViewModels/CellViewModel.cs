namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels
{
    using System;
    using Dalrotia.Spotlight.Common.Interface.Issues;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;

    /// <summary>
    /// One row of a result details list: the issue detail it shows and the issue type it belongs
    /// to. The translator comes from the view model container, so cells can be created with new.
    /// </summary>
    public abstract class CellViewModel : ViewModel, IScanIssueDetail
    {
        /// <summary>
        /// No icon bytes: the view shows its own default image.
        /// </summary>
        protected static readonly byte[] DefaultIcon = null;

        protected CellViewModel(IIssueDetail issueDetail, IssueType issueType)
        {
            IssueDetail = issueDetail;
            IssueType = issueType;
        }

        public IIssueDetail IssueDetail { get; }

        public IssueType IssueType { get; }

        public string Id => IssueDetail.Id;

        public ulong Size { get; protected set; }

        public virtual ulong Count => Size;

        /// <summary>
        /// Icons of issue details travel as base64 text; an empty one gives the default icon.
        /// </summary>
        protected static byte[] StringToImage(string icon)
        {
            return string.IsNullOrEmpty(icon) ? DefaultIcon : Convert.FromBase64String(icon);
        }
    }
}
