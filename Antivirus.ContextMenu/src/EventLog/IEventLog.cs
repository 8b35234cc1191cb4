/*
 * Error logging the menu uses when building or clicking fails.
 */
using System;

namespace Antivirus.ContextMenu.EventLog
{
    public interface IEventLog
    {
        void LogError(Exception ex, string error);
    }
}
