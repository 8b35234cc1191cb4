/*
 * Injects and runs a script in a WinForms HtmlDocument to test that JavaScript works. The script
 * defines a function that calls a named method on window.external, is appended to the document
 * head, and is then invoked. Both names are checked with regular expressions before being put into
 * the script text. TryExecutePingbackScript turns every exception into a logged false result.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DryIocAttributes;
using Serilog;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IJavaScriptHelper))]
    public class JavaScriptHelper: IJavaScriptHelper
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<JavaScriptHelper>();

        public bool TryExecutePingbackScript(HtmlDocument document, string pingbackFunctionName)
        {
            try
            {
                return ExecutePingbackScript(document, pingbackFunctionName);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Cannot inject pingback script");
                return false;
            }
        }

        // Creation and insertion of <script> tag into browser control was inspired by: https://stackoverflow.com/questions/5059195/how-to-inject-java-script-in-to-web-browser-control-and-invoke-the-method
        public static string CreatePingbackFunction(string functionName, string pingbackFunctionName)
        {
            // Null or empty names are rejected by the guard before the pattern checks.
            Guard.NotNullOrEmpty(functionName, nameof(functionName));
            Guard.NotNullOrEmpty(pingbackFunctionName, nameof(pingbackFunctionName));

            // The name must have a JavaScript identifier shape. "__spotlightExecutePingback"
            // passes, while "a-b" or "1x" throws.
            if (!Regex.IsMatch(functionName, "^[A-Za-z_$][A-Za-z0-9_$]*$"))
            {
                throw new ArgumentException("Invalid javascript function name", nameof(functionName));
            }

            // Letters only, at least two characters: "Ping" passes, while "P" and "ping1" throw.
            if (!Regex.IsMatch(pingbackFunctionName, "^[A-Za-z][a-zA-Z]+$"))
            {
                throw new ArgumentException("Invalid pingback function name", nameof(pingbackFunctionName));
            }

            // Example: ("f", "Ping") produces "function f(){window.external.Ping();}".
            return new StringBuilder("function ")
                .Append(functionName)
                .Append("(){window.external.")
                .Append(pingbackFunctionName)
                .Append("();}")
                .ToString();
        }

        private static bool ExecutePingbackScript(HtmlDocument document, string pingbackFunctionName)
        {
            // A missing document, head or script element yields false without injecting anything.
            if (document == null)
            {
                return false;
            }

            HtmlElementCollection headElements = document.GetElementsByTagName("head");

            if (headElements.Count <= 0)
            {
                return false;
            }

            HtmlElement headElement = headElements[0];
            HtmlElement scriptElement = document.CreateElement("script");

            if (scriptElement == null)
            {
                return false;
            }

            // Setting the "text" attribute supplies the script body. The function must be defined
            // before the invocation below, so the element is appended first.
            scriptElement.SetAttribute("text", CreatePingbackFunction("__spotlightExecutePingback", pingbackFunctionName));
            headElement.AppendChild(scriptElement);
            document.InvokeScript("__spotlightExecutePingback");

            // True only means the script was invoked; whether the pingback actually arrived is
            // checked by the caller's event wait.
            return true;
        }
    }
}
