using System.IO;
using Microsoft.Win32.TaskScheduler;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    /// <summary>
    /// Represents a scheduled task.
    /// </summary>
    public interface IScheduledTask
    {
        /// <summary>
        /// The name of the task. Can be used to uniquely identify the task.
        /// Does not include the "path" part of the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The path of the task folder.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// The publisher of the task.
        /// </summary>
        string Publisher { get; }

        /// <summary>
        /// The description of the task.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The path of the target file.
        /// </summary>
        string TargetFileName { get; }

        /// <summary>
        /// The command line arguments of the target.
        /// </summary>
        string TargetArgs { get; }

        /// <summary>
        /// The Windows.TaskScheduler task definition object, should be
        /// accessed only within this library.
        /// </summary>
        TaskDefinition Definition { get; }

        /// <summary>
        /// Is the task a Windows System task.
        /// </summary>
        bool IsSystem { get; }

        /// <summary>
        /// Is the task supported, not too new for the OS.
        /// </summary>
        bool IsSupported { get; }

        /// <summary>
        /// The current state of the task.
        /// </summary>
        ScheduledTaskState CurrentState { get; set; }

        /// <summary>
        /// The task XML as written to disk.
        /// </summary>
        string Xml { get; }

        /// <summary>
        /// Terminates the task.
        /// </summary>
        void Stop();

        /// <summary>
        /// Delay the task start by a given amount of minutes.
        /// </summary>
        void Delay(double minutes);

        /// <summary>
        /// Enables/disables the task.
        /// </summary>
        void Enable(bool value);
    }

    /// <summary>
    /// Gets the id of a session that has become ready for use.
    /// </summary>
    public delegate void SessionReadyHandler(int sessionId);
    /// <summary>
    /// Gets the id of the session that is now current.
    /// </summary>
    public delegate void SessionChangedHandler(int sessionId);

    /// <summary>
    /// Delayed is a state of its own, separate from Enabled and Disabled.
    /// </summary>
    public enum ScheduledTaskState
    {
        Enabled,
        Disabled,
        Delayed
    }
}
