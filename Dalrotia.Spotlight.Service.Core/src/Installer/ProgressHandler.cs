/*
 * Holds the current installation progress, a step and a value, and forwards each change that moves
 * forward to a callback, ignoring values or steps that do not advance. TryLockStep lets a caller
 * hold progress at its current step: later ApplyStepAsync calls then wait on a shared
 * TaskCompletionSource until Unlock releases them or their token cancels. All state is guarded by
 * one lock, while the callback and the release of waiters run outside it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.Service.Core.Installer
{
    public class ProgressHandler
    {
        private readonly Action<InstallationProgress> _handler;

        private InstallationProgress _progress;

        private bool _blockNextStep;

        private TaskCompletionSource<bool> _applyNextStepTaskSource;

        private readonly object _locker = new object();

        public ProgressHandler(Action<InstallationProgress> handler)
        {
            _handler = handler;
        }

        public bool TryLockStep(InstallationProgressStep step)
        {
            lock (_locker)
            {
                // Locking succeeds only while the handler is already at the requested step.
                if (_progress.Step != step)
                {
                    return false;
                }

                _blockNextStep = true;

                return true;
            }
        }

        public void Unlock()
        {
            TaskCompletionSource<bool> tcs;

            lock (_locker)
            {
                if (!_blockNextStep)
                {
                    return;
                }

                _blockNextStep = false;
                tcs = _applyNextStepTaskSource;
                _applyNextStepTaskSource = null;
            }

            // Completed outside the lock so continuations of waiting ApplyStepAsync calls do not
            // run while it is held; null when nobody was waiting.
            tcs?.SetResult(true);
        }

        public void ApplyValue(int progress)
        {
            InstallationProgress newProgress;

            lock (_locker)
            {
                // Values only increase: applying 40 after 50 is dropped and the callback is not
                // invoked.
                if (progress <= _progress.Value)
                {
                    return;
                }

                newProgress = _progress = _progress.WithProgress(progress);
            }
            
            _handler?.Invoke(newProgress);
        }
        
        public async Task ApplyStepAsync(InstallationProgressStep step, CancellationToken cancellationToken)
        {
            // The wait comes before the step comparison, so even a step that would be ignored
            // waits while the lock is held.
            await WaitForNextStepAvailableAsync(cancellationToken);

            InstallationProgress newProgress;
            lock (_locker)
            {
                if (step <= _progress.Step)
                {
                    return;
                }
            
                newProgress = _progress = _progress.WithStep(step);
            }
            
            _handler?.Invoke(newProgress);
        }

        private async Task WaitForNextStepAvailableAsync(CancellationToken cancellationToken)
        {
            TaskCompletionSource<bool> tcs;

            lock (_locker)
            {
                if (!_blockNextStep)
                {
                    return;
                }

                // All waiters share the one source created by the first of them, and one Unlock
                // releases them together.
                tcs = _applyNextStepTaskSource ?? (_applyNextStepTaskSource = new TaskCompletionSource<bool>());
            }

            // Cancellation completes the shared source as cancelled, so the await below throws a
            // TaskCanceledException.
            using (cancellationToken.Register(() => tcs.SetCanceled()))
            {
                await tcs.Task;
            }
        }
    }
}
