/*
 * Event data that pairs a command name with its parameters as a JSON object.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public class ExecutedHtmlEventArgs: EventArgs
    {
        public string Command { get; set; }
        public JObject Parameters { get; set; }
    }
}
