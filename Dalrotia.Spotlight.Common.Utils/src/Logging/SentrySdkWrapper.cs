using System;
using Sentry;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// Starts the error-reporting SDK once per process (the logging sink does not start it) and
    /// stops it on Dispose.
    /// </summary>
    public sealed class SentrySdkWrapper : IDisposable
    {
        private readonly IDisposable _sdk;

        internal SentrySdkWrapper(SentryDataHelper sentryDataHelper)
        {
            _sdk = SentrySdk.Init(options =>
            {
                options.Dsn = sentryDataHelper.Dsn;
                options.Release = sentryDataHelper.Release;
                options.AttachStacktrace = true;
            });
            var sentryId = sentryDataHelper.SentryId;
            SentrySdk.ConfigureScope(scope => scope.User = new SentryUser { Id = sentryId });
        }

        public void Dispose()
        {
            _sdk.Dispose();
        }
    }
}
