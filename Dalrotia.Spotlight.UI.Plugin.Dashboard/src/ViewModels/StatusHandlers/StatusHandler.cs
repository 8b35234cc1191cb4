/*
 * Base of a chain of responsibility that picks the dashboard status bar. Each handler's Handle
 * either returns itself or forwards to Next. When no earlier handler claims the status, the last
 * handler in the chain returns itself.
 */
using System;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers
{
    internal abstract class StatusHandler
    {
        public virtual StatusBarStyle Style { get; }
        public virtual string Title { get; set; } = string.Empty;
        public virtual string SubTitle { get; set; } = string.Empty;
        public virtual string ButtonText { get; set; } = string.Empty;

        public virtual string LinkButtonText { get; set; } = string.Empty;

        public virtual Func<Task> FixAction { get; set; }
        public virtual Func<Task> LinkAction { get; set; }

        protected StatusHandler Next { get; private set; }

        public virtual StatusHandler Handle(CombinedStatus status)
        {
            if (Next == null)
            {
                return this;
            }
            return Next.Handle(status);
        }

        /// <summary>
        /// Appends to the tail by walking Next recursively, and returns this so calls can be
        /// chained from the head; for example, a.AddNext(b).AddNext(c) links a, then b, then c.
        /// </summary>
        public StatusHandler AddNext(StatusHandler next)
        {
            if (Next == null)
            {
                Next = next;
            }
            else
            {
                Next.AddNext(next);
            }
            return this;
        }
    }
}
