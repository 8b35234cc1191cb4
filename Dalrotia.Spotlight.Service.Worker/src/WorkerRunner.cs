/*
 * Runs one worker task, chosen by the first command-line argument, in its own process. Run parses
 * that argument into a WorkerTaskId, builds a DI container for that task and resolves the task
 * keyed by the id. It then runs the task with the remaining arguments and returns the task's exit
 * code. For tasks in the console-dependent list, it first arranges for Ctrl+C or a line on
 * standard input to cancel the task. The container stays in a field so Dispose can release it
 * after Run, and process-wide handlers log unhandled and unobserved exceptions and exit on the
 * unhandled ones.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIoc;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker
{
    internal sealed class WorkerRunner : IDisposable
    {
        /// <summary>
        /// The runner's own failure codes: -3 for a missing task id, -4 for a task that cannot be
        /// parsed or resolved, -5 for an exception during Run, and -1 from the unhandled-exception
        /// handler.
        /// </summary>
        private const int NotEnoughArguments = -3;
        private const int UnknownTask = -4;

        private readonly WorkerTaskId[] _consoleDependedTaskIds;
        private readonly ILogger _logger;
        private  IContainer _container;
        /// <summary>
        /// Holds 0 or 1 and is swapped atomically, so Dispose does its work only once.
        /// </summary>
        private int _disposed;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AllocConsole();

        /// <summary>
        /// The console-dependent tasks are the ones that a line on their input cancels: the service
        /// writes "cancel" to the scanners and cleaners it started.
        /// </summary>
        public WorkerRunner()
        {
            _logger = LoggerFactory.GetLogger<WorkerRunner>();
            _consoleDependedTaskIds = new[]
            {
                WorkerTaskId.JunkScanner,
                WorkerTaskId.RegistryScanner,
                WorkerTaskId.SystemSpeedupCookiesScan,
                WorkerTaskId.DuplicateFileScanner,
                WorkerTaskId.SystemSpeedupCleaner
            };

            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        public int Run(string[] args)
        {
            ServicePointManagerSetup.EnforceTls12OrHigherSupport();
            try
            {
                // MainModule can be null, hence the ?. operator; a missing version is logged as
                // null.
                _logger.Information("Service Helper Worker: {Process}", Process.GetCurrentProcess().MainModule?.FileVersionInfo.FileVersion);
                
                UpdateThreadPoolSize();

                if (args.Length == 0)
                {
                    _logger.Error("Invalid number of arguments");
                    return NotEnoughArguments;
                }

                var taskIdArg = args[0];

                // Enum.TryParse also accepts numeric strings, so an undefined number passes
                // parsing and then fails at resolution; both paths end as UnknownTask.
                return GetTask(taskIdArg)
                    .Match(
                        tuple => Run(tuple.taskId, tuple.task, args),
                        () =>
                        {
                            _logger.Error("Unknown task {Task}", taskIdArg);
                            return UnknownTask;
                        });
            }
            catch (Exception e)
            {
                _logger.Fatal(e, "Unhandled Exception");
                const int internalError = -5;
                // Environment.Exit ends the process with -5 even if foreground threads are still
                // running.
                Environment.Exit(internalError);
                return internalError;
            }
        }

        /// <summary>
        /// see: https://support.microsoft.com/en-us/help/821268/contention-poor-performance-and-deadlocks-when-you-make-web-service-requests-by-using-the-httpwebrequest-class
        /// </summary>
        private static void UpdateThreadPoolSize()
        {
            ThreadPool.GetMinThreads(out var min, out var completionPortThreads);
            // Raises only the worker-thread minimum, by 50 above its current value (for example 8
            // becomes 58), and leaves I/O completion threads unchanged.
            ThreadPool.SetMinThreads(min + 50, completionPortThreads);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so any other object is wrapped using its
            // text so that it can be logged.
            var exception = e.ExceptionObject as Exception ?? new Exception(e.ExceptionObject.ToString());

            _logger.Fatal(exception, "Unhandled Exception");
            Environment.Exit(-1);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            _logger.Fatal(e.Exception, "Unobserved Task Exception");
            // Marking the exception observed after logging keeps the runtime from escalating it.
            e.SetObserved();
        }

        public void Dispose()
        {
            // Second and later calls, from any thread, return here.
            if (Interlocked.Exchange(ref _disposed, 1) == 1)
            {
                return;
            }

            _container?.Dispose();
        }

        private Maybe<(WorkerTaskId taskId, IWorkerProcessTask task)> GetTask(string name)
        {
            if (!Enum.TryParse(name, out WorkerTaskId taskId))
            {
                return Maybe.None;
            }

            // Stored before resolution, so Dispose still releases the container when resolving
            // fails.
            _container = new WorkerContainerFactory(_logger).CreateContainer(taskId);

            try
            {
                // Resolved with the task id as the service key; a missing or failing registration
                // is logged and reported as an unknown task.
                var task = _container.Resolve<IWorkerProcessTask>(taskId);

                return (taskId, task);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to resolve worker process task for {TaskId}", taskId);
                return Maybe.None;
            }
        }

        private int Run(WorkerTaskId taskId, IWorkerProcessTask task, string[] args)
        {
            // The result of AllocConsole is ignored, so a process that already has a console
            // simply continues; setting Cancel to true in the Ctrl+C handler stops the process
            // from being terminated, so the task can stop itself.
            if (_consoleDependedTaskIds.Contains(taskId))
            {
                // There are some scenarios when the worker starts without a console attached (e.g scheduled task startup).
                // For commands that are not expected to be interactive, console cancel handling is not needed.
                AllocConsole();

                // We need to attach a handler for when the user presses CTRL+C.
                Console.CancelKeyPress += (sender, eventArgs) => { eventArgs.Cancel = true; task.Cancel(); };

                // Any line ends the wait, and so does the end of standard input, where ReadLine
                // returns null; this thread reads one line only, then cancels the task.
                _container.Resolve<ITaskRunner>().StartOnThreadPoolThread(() =>
                {
                    var input = Console.In.ReadLine();
                    _logger.Information("received {Input} -> cancelling running command", input);
                    task.Cancel();
                });
            }

            // run

            _logger.Information("Running task {TaskId}", taskId);

            // The task id is dropped, so for example "JunkScanner a b" passes only "a" and "b".
            var exitCode = task.Run(args.Skip(1).ToArray());

            // The task is disposed here, before the container, which Dispose releases later.
            if (task is IDisposable disposable)
            {
                disposable.Dispose();
            }

            return exitCode;
        }
    }
}
