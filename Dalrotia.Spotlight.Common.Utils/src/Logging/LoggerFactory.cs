/*
 * Builds and hands out the application's Serilog loggers. A lazily created root logger feeds
 * MixpanelSink at Fatal, an in-memory sink at Debug and above, rolling log files whose level comes
 * from the registry, and, when error upload is on, Sentry for errors. GetLogger returns a
 * LazyLogger cached per component and type, which on first use adds category and component
 * enrichers to the root logger. ReleaseAllLoggers disposes the root and swaps in a fresh lazy one,
 * and Reset also empties the cache and rereads the file level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.FileSystem;
using DryIoc;
using Microsoft.Win32;
using Sentry.Serilog;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    public static class LoggerFactory
    {
        /// <summary>
        /// The {component} and {category} tokens come from the per-logger enrichers. {ProcessId}
        /// and {ThreadId} come from the enrichers added in CreateRootLogger.
        /// </summary>
        public const string FileOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] [{ProcessId}] [{ThreadId}] [{component}] [{category}] {Message:lj}{NewLine}{Exception}";

        public const string SentryOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] [{ProcessId}] [{ThreadId}] [{component}] [{category}] {Message:lj}{NewLine}{Exception}";

        /// <summary>
        /// Together with rollOnFileSizeLimit, this starts a new file once one reaches 10,485,760
        /// bytes; at most 10 files are kept.
        /// </summary>
        private const int FileSizeLimitBytes = 10 * 1024 * 1024;  // 10MB

        /// <summary>
        /// The key pairs component with type, so one type used under two components gets two
        /// loggers. The Dictionary is not thread-safe, so every access locks on the dictionary
        /// itself.
        /// </summary>
        private static readonly IDictionary<(Component, Type), ILogger> Cache = new Dictionary<(Component, Type), ILogger>();

        /// <summary>
        /// These sink instances are created once and passed into every root logger CreateRootLogger
        /// builds, so they outlive Reset and ReleaseAllLoggers.
        /// </summary>
        private static readonly MemorySink SentryMemorySink = new MemorySink();
        private static readonly MixpanelSink MixpanelSink = new MixpanelSink();

        /// <summary>
        /// One switch is shared by every file sink. Setting MinimumFileLogLevel changes the level
        /// of the live file sinks without rebuilding the root logger.
        /// </summary>
        private static LoggingLevelSwitch _fileLoggingLevelSwitch;

        /// <summary>
        /// The root logger is first built when something reads Value, which usually happens the
        /// first time a LazyLogger from GetLogger is used.
        /// </summary>
        private static System.Lazy<ILogger> _rootLogger = new System.Lazy<ILogger>(CreateRootLogger);

        /// <summary>
        /// The Sentry wrapper is created at most once, the first time a root logger is built with
        /// error upload on. Later rebuilds reuse it.
        /// </summary>
        private static SentrySdkWrapper _sentrySdk;

        /// <summary>
        /// The static constructor runs before any member of the class is used, so the file level
        /// switch exists before the first logger is built.
        /// </summary>
        static LoggerFactory()
        {
            InitLogLevel();
            SentryDataHelper.TryCreateSentryIdAndWriteToRegistry();
        }

        private static void InitLogLevel()
        {
            _fileLoggingLevelSwitch = GetLogLevel(ProductDefinitions.RegKey);
        }

        private static LoggingLevelSwitch GetLogLevel(string registryKey)
        {
            // A missing registry value yields null or an empty string, and a non-string value
            // becomes null through the cast; either fails to parse and falls back to Information.
            // Parsing ignores case and also accepts numeric strings, so "warning" gives Warning.
            if (!Enum.TryParse(Registry.GetValue(registryKey, "LogFileLevel", string.Empty) as string, true, out LogEventLevel minLogLevel))
            {
                minLogLevel = LogEventLevel.Information;
            }

            return new LoggingLevelSwitch(minLogLevel);
        }

        public static List<string> AdditionalLogFilesPath { get; } = new List<string>();

        public static IContainer Container
        {
            get => MixpanelSink.Container;
            // The Sentry wrapper is registered only if it already exists when Container is set. A
            // root logger built afterwards creates the wrapper without registering it here.
            set
            {
                MixpanelSink.Container = value;
                if (_sentrySdk != null)
                {
                    value.RegisterInstance(_sentrySdk);
                }
            }
        }

        public static LogEventLevel MinimumFileLogLevel
        {
            get => _fileLoggingLevelSwitch.MinimumLevel;
            set => _fileLoggingLevelSwitch.MinimumLevel = value;
        }

        public static void Reset()
        {
            // Disposing comes first so the old root logger's file sinks are closed before a new
            // level switch and root are prepared.
            ReleaseAllLoggers();

            lock (Cache)
            {
                // Emptying the cache makes later GetLogger calls return new wrappers bound to the
                // new root. Wrappers handed out earlier keep whatever inner logger they already
                // built.
                Cache.Clear();
            }

            InitLogLevel();

            _rootLogger = new System.Lazy<ILogger>(CreateRootLogger);
        }

        public static void ReleaseAllLoggers()
        {
            // Reading Value builds the root logger if it had not been built yet, only for it to be
            // disposed.
            if (_rootLogger.Value is IDisposable d)
            {
                d.Dispose();
            }

            _rootLogger = new System.Lazy<ILogger>(CreateRootLogger);

            lock (Cache)
            {
                // The disposed wrappers stay in the cache; only Reset removes them.
                foreach (var logger in Cache.Values.OfType<IDisposable>())
                {
                    logger.Dispose();
                }
            }
        }

        public static ILogger GetLogger<T>(Component component = Component.Default)
        {
            return GetOrCreateLogger(typeof(T), component);
        }

        public static ILogger GetLogger(Type type, Component component = Component.Default)
        {
            return GetOrCreateLogger(type, component);
        }

        private static ILogger GetOrCreateLogger(Type category, Component component)
        {
            lock (Cache)
            {
                // Calling GetLogger<T>() twice with the same T and component returns the same
                // instance.
                if (!Cache.TryGetValue((component, category), out ILogger logger))
                {
                    logger = new LazyLogger(() =>
                    {
                        var enrichers = new List<ILogEventEnricher>
                        {
                            CategoryEnricher.Get(category.Name),
                            ComponentEnricher.Get(component),
                        };
                        return _rootLogger.Value.ForContext(enrichers);
                    });
                    Cache[(component, category)] = logger;
                }

                return logger;
            }
        }

        private static ILogger CreateRootLogger()
        {
            // The root minimum is Verbose so every event reaches the sinks, and each sink applies
            // its own limit: Fatal for MixpanelSink, Debug for the memory sink, and the level
            // switch for files.
            var config = new LoggerConfiguration()
              .MinimumLevel.Verbose()
              .Enrich.With(new ProcessDetailsEnricher())
              .Enrich.With(new ThreadIdEnricher())
              .Enrich.With(new CommandLineArgumentsEnricher())
              .WriteTo.Sink(MixpanelSink, LogEventLevel.Fatal)
              .WriteTo.Sink(SentryMemorySink, LogEventLevel.Debug);

            // The main file is named after the running process, for example LogFilePath\App.log
            // for a process called App.
            var mainLogFile = Path.Combine(ProductDefinitions.LogFilePath, Process.GetCurrentProcess().ProcessName + ".log");

            // Paths are compared case-insensitively, so an extra path that differs from the main
            // file only in case gets no second sink. Paths added to AdditionalLogFilesPath after
            // the root is built apply only after the root is rebuilt.
            new[] { mainLogFile }.Concat(AdditionalLogFilesPath).Distinct(StringComparer.CurrentCultureIgnoreCase)
                                                                .ForEach(file => config.
                                                                                  WriteTo.
                                                                                  File(@file, outputTemplate: FileOutputTemplate, levelSwitch: _fileLoggingLevelSwitch, fileSizeLimitBytes: FileSizeLimitBytes, rollOnFileSizeLimit: true, retainedFileCountLimit: 10));

            // Error upload stays on only when the registry read throws, or when the key exists but
            // the value is missing. A missing key yields null, a non-string value becomes null,
            // and the comparison below is case-sensitive, so each of these, like "True", turns
            // upload off.
            string sendErrors = "true";

            try
            {
                sendErrors = Registry.GetValue(ProductDefinitions.RegKey, "UploadErrorReports", "true") as string;
            }
            catch (Exception)
            {
                // Logger is not initialized at this point and cannot trace it
            }

            if (sendErrors == "true")
            {
                var fileVersionInfoFactory = new FileVersionInfoFactory();
                var sentryDataHelper = new SentryDataHelper(fileVersionInfoFactory);

                if (_sentrySdk == null)
                {
                    _sentrySdk = new SentrySdkWrapper(sentryDataHelper);
                }

                // The Sentry sink sits in a sub-logger, so the exclusion filter drops events only
                // on the Sentry path; files and the other sinks still receive them.
                config.WriteTo.Logger(lc =>
                {
                    lc
                    .Filter.ByExcluding(evt =>
                    {
                        return !SentryFilter.Value.ShouldSendEvent(evt);
                    })
                    .WriteTo.Sentry(o =>
                                    {
                                        // Only Error and Fatal events become Sentry events or
                                        // breadcrumbs. InitializeSdk = false leaves setting up the
                                        // Sentry SDK to other code.
                                        o.MinimumBreadcrumbLevel = LogEventLevel.Error;
                                        o.MinimumEventLevel = LogEventLevel.Error;
                                        // The formatter is given the shared memory sink, which
                                        // collects Debug and higher events from the same root
                                        // logger.
                                        o.TextFormatter = new SentryTextFormatter(SentryMemorySink, sentryDataHelper);
                                        o.AttachStacktrace = true;
                                        o.ReportAssembliesMode = Sentry.ReportAssembliesMode.Version;
                                        o.InitializeSdk = false;
                                    });
                });
            }

            // This runs on every root build. The pattern covers the main log file and any file
            // whose name starts with the process name and ends in .log.
            FileSystemSecurityHelper.SecurePath(ProductDefinitions.LogFilePath, Process.GetCurrentProcess().ProcessName + "*.log");

            return config.CreateLogger();
        }
    }
}
