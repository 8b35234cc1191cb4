using System;

namespace Dalrotia.Spotlight.Common.Utils.Progress
{
    /// <summary>
    /// Progress stays within 0..100 across all steps. UpdateRealProgress caps the simulation, so
    /// with real progress at 40 the simulated value may approach 40 but not pass it. Reset puts
    /// every step back to 0, while Complete jumps straight to 100.
    /// </summary>
    public interface IMultiStepFakeProgress
    {
        /// <summary>
        /// Event triggered when progress changes
        /// </summary>
        event EventHandler<double> Changed;

        /// <summary>
        /// Total progress (0..100) across all steps
        /// </summary>
        double Progress { get; }

        /// <summary>
        /// Indicates if the current step is completed
        /// </summary>
        bool IsCurrentStepCompleted { get; }

        /// <summary>
        /// Indicates that all steps are completed.
        /// </summary>
        bool IsCompleted { get; }

        /// <summary>
        /// Indicates if the last step is still in progress.
        /// </summary>
        bool IsFinalizingStep { get; }

        /// <summary>
        /// Start / restarts progress simulation with the provided list of multistep progress steps.
        /// <see cref="MultiStepFakeProgressOptions"/>
        /// </summary>
        void Start(MultiStepFakeProgressOptions options);

        /// <summary>
        /// Stops progress simulation on the current step and starts
        /// a new one.
        /// </summary>
        void StartNextStep();
       
        /// <summary>
        /// Skips any progress simulation for remaining steps and sets
        /// progress to 100.
        /// </summary>
        void Complete();

        /// <summary>
        /// Resets progress simulation and all progress steps to 0.
        /// </summary>
        void Reset();

        /// <summary>
        /// Slows down the progress of the last step.
        /// </summary>
        void FinalizeStep();

        /// <summary>
        /// Fast-forwards progress across all steps.
        /// </summary>
        void FastForwardAllSteps();

        /// <summary>
        /// Sets real progress, so progress simulation will not go beyond
        /// real progress.
        /// </summary>
        void UpdateRealProgress(double progress);
    }
}
