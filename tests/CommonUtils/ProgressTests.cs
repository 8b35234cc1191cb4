using System;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Progress;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Moq;
using Xunit;

namespace Spotlight.Tests.CommonUtils
{
    // The smart scan's smoothed progress bar, its timer ticked by hand.
    public class ProgressTests
    {
        [Fact]
        public void MultiStepFakeProgress_DoesNotClimbPastRealProgress()
        {
            var timer = new Mock<IPeriodicTimer>();
            var progress = new MultiStepFakeProgress(timer.Object, new Clock());
            progress.Start(new MultiStepFakeProgressOptions
            {
                StepsCount = 1,
                UpdateInterval = TimeSpan.FromMilliseconds(100),
                StepTimeConstant = TimeSpan.FromSeconds(10),
                FastForwardStepTime = TimeSpan.FromSeconds(5),
            });
            progress.UpdateRealProgress(40);

            for (var tick = 0; tick < 200; tick++)
            {
                timer.Raise(t => t.Elapsed += null, EventArgs.Empty);
            }

            Assert.Equal(40, progress.Progress, 6);
        }
    }
}
