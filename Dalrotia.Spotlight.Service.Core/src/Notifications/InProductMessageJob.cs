using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    /// <summary>
    /// Pairs a message with its configuration. The inserter orders the queue by that
    /// configuration's schedule type.
    /// </summary>
    public class InProductMessageJob
    {
        public InProductMessageJob(InProductMessage message, Config.Configuration configuration)
        {
            Message = message;
            Configuration = configuration;
        }

        public InProductMessage Message { get; }

        public Config.Configuration Configuration { get; }

        /// <summary>
        /// Gets or sets a value indicating whether job is ready to be shown. Usefull in situations where checks
        /// that can only be done before starting to show message need to be made and some time has to pass before
        /// launching. In such cases, when the resources are finally available a Ready flag can be set to true.
        /// In situations where Ready property is not needed, it's value does not matter.
        /// Queue will always launch jobs that are first in queue, but have should skip it until the state is
        /// reached. If Ready flag will be reverted to false, job will be executing normally and it will effect
        /// the decision to show other launch jobs.
        /// </summary>
        public bool Ready { get; set; }
    }
}
