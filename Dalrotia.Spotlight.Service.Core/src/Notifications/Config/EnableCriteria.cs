/*
 * Fixed enable criteria that always answer the same value. A private constructor limits them to
 * the two shared instances.
 */
namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    internal sealed class EnableCriteria : IEnableCriteria
    {
        /// <summary>
        /// Because only these two instances exist, reference comparison in Configuration.Equals
        /// treats all static-enabled configurations as matching.
        /// </summary>
        public static readonly IEnableCriteria AlwaysEnabled = new EnableCriteria(true);
        public static readonly IEnableCriteria AlwaysDisabled = new EnableCriteria(false);

        private readonly bool _isEnabled;

        public bool Evaluate()
        {
            return _isEnabled;
        }

        private EnableCriteria(bool isEnabled)
        {
            _isEnabled = isEnabled;
        }
    }
}
