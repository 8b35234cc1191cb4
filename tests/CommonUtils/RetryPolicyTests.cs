using System;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Xunit;

namespace Spotlight.Tests.CommonUtils
{
    public class RetryPolicyTests
    {
        [Fact]
        public void Retry_RunsAgainUntilSuccess_AndTellsTheHandlerTheAttempt()
        {
            var calls = 0;
            var seen = "";
            var result = new RetryPolicyFactory().Create(3)
                .Handle<TimeoutException>((ex, attempt, max) =>
                {
                    seen += $"{attempt}/{max} ";
                    return ExceptionHandlingOutcome.Retry;
                })
                .Run(() => ++calls < 3 ? throw new TimeoutException() : "done");

            Assert.Equal("done", result.ValueOr("none"));
            Assert.Equal("1/3 2/3 ", seen);
        }

        [Fact]
        public void UnhandledOrFailedException_EndsWithNone_AndRetriesRunOutWithAnError()
        {
            var policy = new RetryPolicy(3).Handle<TimeoutException>(_ => ExceptionHandlingOutcome.Fail);
            Assert.False(policy.Run<int>(() => throw new TimeoutException()).HasValue());
            Assert.False(policy.Run<int>(() => throw new InvalidCastException()).HasValue());

            var calls = 0;
            var retrying = new RetryPolicy(2).Handle<Exception>(_ => ExceptionHandlingOutcome.Retry);
            Assert.Throws<InvalidOperationException>(() => retrying.Run<int>(() => { calls++; throw new Exception(); }));
            Assert.Equal(2, calls);
            Assert.Throws<ArgumentException>(() => new RetryPolicy(0));
        }
    }
}
