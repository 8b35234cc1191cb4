/*
 * An alert request: Type picks the action and Arguments carries its data as one string; the
 * constructor fixes Id, and the reply type is Bridge.Api Status.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class AlertApiMessage : MessageBase
    {
        [Serializable]
        public enum AlertApiType
        {
            /// <summary>
            /// Values run from Initialize 0 through Minimize 4; the aliases below reuse 1 and 2, so
            /// turning 1 back into text may give either Close or CloseAlert.
            /// </summary>
            Initialize,
            Close,
            Display,
            DragMove,
            Minimize,

            // The names the main window's alert handlers read.
            CloseAlert = Close,
            DisplayAlert = Display
        }

        public static readonly Guid MessageId = new Guid("{82F6F761-59BD-4673-9C1D-493E821A086D}");

        public static Type ReturnType => typeof(Bridge.Api.Status);

        public AlertApiMessage()
        {
            Id = MessageId;
        }

        public AlertApiType Type { get; set; }

        public string Arguments { get; set; }
    }
}
