/*
 * Holds an alert's screen anchor and size, replacing any width or height under 100 with a default
 * and marking the result invalid.
 */
#nullable enable

using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
    public class NcpAlertPosition
    {
        public bool Valid { get; } = true;

        public NcpAlertPosition(NcpAlertApiEnums.Position position, double width, double height)
        {
            Position = position;
            Width = width;
            Height = height;

            // For example, width 50 and height 400 become 300 by 400 with Valid false; a dimension
            // of exactly 100 is kept.
            if(Width < 100)
            {
                Width = 300;
                Valid = false;
            }

            if(Height < 100)
            {
                Height = 500;
                Valid = false;
            }
        }

        public NcpAlertApiEnums.Position Position { get; }

        public double Width { get; }

        public double Height { get; }

        /// <summary>
        /// Serializes Valid, Position, Width and Height as JSON, so log lines that include a
        /// position show these values.
        /// </summary>
        public override string? ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
