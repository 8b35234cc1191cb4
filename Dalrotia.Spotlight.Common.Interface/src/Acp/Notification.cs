/*
 * Serializable message wrapper holding one text body, set by the constructor and changeable
 * afterwards.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Acp
{
    [Serializable]
    public class Notification
    {
        public Notification(string body)
        {
            Body = body;
        }

        public string Body { get; set; }
    }
}
