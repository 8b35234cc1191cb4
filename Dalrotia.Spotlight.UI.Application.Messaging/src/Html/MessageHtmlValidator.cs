/*
 * Treats an HTML document as valid message content only if at least one div element has the class
 * token ipm, matched case-insensitively. Any exception raised during the element scan is logged,
 * and the document is then reported invalid.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dalrotia.Spotlight.Common.Utils.Logging;
using System.Text.RegularExpressions;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Html
{
    [ExportEx(typeof(IMessageHtmlValidator))]
    public class MessageHtmlValidator : IMessageHtmlValidator
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<MessageHtmlValidator>(Component.HipsNotifications);
        /// <summary>
        /// The token must be bounded by whitespace or by the string edges: "card IPM" and "ipm"
        /// match, while "ipmx" or "my-ipm" do not.
        /// </summary>
        private readonly Regex _ipmRegex = new Regex(@"(\s+|^)ipm(\s+|$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private const string IpmClass = "ipm";

        public bool IsValid(HtmlDocument document)
        {
            try
            {
                return document.GetElementsByTagName("div")
                    .Cast<HtmlElement>()
                    .Any(ContainsIpmClass);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed validating html document");
                // A failure while reading the document counts as invalid rather than letting the
                // exception reach the caller.
                return false;
            }
        }

        private bool ContainsIpmClass(HtmlElement element)
        {
            // WinForms HtmlElement exposes the HTML class attribute under the DOM property name
            // className.
            string attribute = element.GetAttribute("className");
            return _ipmRegex.IsMatch(attribute);
        }
    }
}
