/*
 * Runs an interactive console loop that drives the service host and a smart scanner from typed
 * commands. Run resolves and starts the ServiceHost and prints the command table. It then reads
 * lines, matches the first word against the registered command names and passes the remaining
 * words as arguments, until "q" sets the stop flag and the host is stopped. A scan stores the
 * requested issue types in a field that the later "resolve" and "details" commands reuse, so those
 * act on whatever the last scan asked for. Scanner progress and completion events redraw the
 * console, and ConsoleScope restores the text colour after coloured output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using DryIoc;
using ConsoleColor = System.ConsoleColor;

namespace Dalrotia.Spotlight.Service
{
    public class ConsoleApplicationContext : IApplicationContext
    {
        private readonly IContainer _container;
        /// <summary>
        /// Command table in the order "help" lists it; Run takes the first entry whose name matches
        /// the typed word.
        /// </summary>
        private readonly List<ConsoleCommand> _supportedCommands;
        /// <summary>
        /// Set only by the "q" command and checked once per loop pass, so the loop ends right after
        /// that command runs.
        /// </summary>
        private bool _stop = false;
        private Finding[] _findings;
        /// <summary>
        /// Null until the first scan; "details" treats null as no types, while "resolve" passes the
        /// field to the scanner as it is.
        /// </summary>
        private IssueType[] _issueTypes;

        public ConsoleApplicationContext(IContainer container)
        {
            _container = container;
            // Each lambda reads _issueTypes when the command runs, not when the table is built, so
            // later scans change what "resolve" and "details" act on.
            _supportedCommands = new List<ConsoleCommand> {new ConsoleCommand("help", "Prints all commands.", s => { PrintCommands();}),
                new ConsoleCommand("scan", "Starts a smartscan. \n" +
                                                            "\t\t'scan' -> start scan for all threats\n" +
                                                            "\t\t'scan Malware' -> start scan for Malware\n" +
                                                            "\t\t'scan Malware JunkFiles' -> start scan for Malware and JunkFiles\n" +
                                                            "\t\t...", ScanForIssues),
                new ConsoleCommand("resolve", "Resolves found issues.", s =>
                {
                    ResolveIssues(_issueTypes);
                }),
                new ConsoleCommand("details", "Printes details.", s => { PrintDetails(_issueTypes);}),
                new ConsoleCommand("q", "Quit", s => _stop = true)
            };
        }

        public void Run()
        {
            var host = _container.Resolve<ServiceHost>();
            host.StartServices();

            PrintCommands();

            while (!_stop)
            {
                // Splitting on single spaces turns a double space into an empty word, which
                // Enum.TryParse rejects, so the scan ignores it.
                var commandLine = Console.ReadLine().Split(' ');
                if (commandLine.Length <= 0)
                {
                    continue;
                }
                // The match is exact and case-sensitive; an unknown word is skipped without
                // clearing the screen.
                var command = _supportedCommands.FirstOrDefault(c => commandLine[0] == c.Command);
                if (command == null)
                {
                    continue;
                }

                var args = commandLine.Skip(1);
                // Clearing first leaves the command's one-line heading on row 0, so progress
                // handlers that jump to row 2 draw beneath it.
                Console.Clear();
                command.Execute(args.ToArray());
            }
            // Reached only after "q", because no other path leaves the loop.
            host.StopServices();
        }

        private void PrintCommands()
        {
            _supportedCommands.ForEach(c => Console.WriteLine($"{c.Command}:\t {c.Description}"));
            Console.WriteLine();
        }

        /// <summary>
        /// Arguments that are not IssueType names are dropped; for example "scan Malware Foo" scans
        /// only Malware, and if nothing parses every enum value is scanned.
        /// </summary>
        private void ScanForIssues(string[] args)
        {
            // Stays hidden until OnScanFinished makes the cursor visible again.
            Console.CursorVisible = false;
            var issueTypes = new List<IssueType>();
            args.ForEach(a =>
            {
                if (Enum.TryParse(a, out IssueType type))
                {
                    issueTypes.Add(type);
                }
            });

            if (!issueTypes.Any())
            {
                issueTypes = Enum.GetValues(typeof(IssueType)).Cast<IssueType>().ToList();
            }

            _issueTypes = issueTypes.ToArray();

            Console.WriteLine($"Scanning for issues: {issueTypes.Aggregate(string.Empty, (type, s) => $"{s}, {type.ToString()}")}");

            var smartScanner = _container.Resolve<ISmartScanner>();
            // The handlers are attached on every call, to whatever scanner instance the container
            // returns.
            smartScanner.ScanFinished += OnScanFinished;
            smartScanner.ScanProgressChanged += OnScanProgressChanged;
            // Async mode, so the command loop goes on reading input while the progress events
            // redraw the screen; the session id is that of this process.
            smartScanner.StartScan(Process.GetCurrentProcess().SessionId, issueTypes, ScanContext.Full, ExecutionMode.Async);
        }

        private void ResolveIssues(IEnumerable<IssueType> issueTypes)
        {
            Console.CursorVisible = false;
            Console.WriteLine($"Resolving issues...");

            var smartScanner = _container.Resolve<ISmartScanner>();
            smartScanner.ResolveFinished += OnResolveFinished;
            smartScanner.ResolveProgressChanged += OnResolveProgressChanged;

            // Uses the issue types of the last scan and passes no specific details, in Sync mode,
            // unlike the asynchronous scan.
            smartScanner.StartResolve(Process.GetCurrentProcess().SessionId, issueTypes, Enumerable.Empty<IIssueDetail>(), ExecutionMode.Sync);
        }

        /// <summary>
        /// Prints one block per detail the scanner returns, with the issue type heading repeated
        /// before each detail.
        /// </summary>
        private void PrintDetails(IEnumerable<IssueType> issueTypes)
        {
            var smartScanner = _container.Resolve<ISmartScanner>();
            foreach (var issueType in issueTypes ?? Enumerable.Empty<IssueType>())
            {
                var issues = smartScanner.GetDetails(issueType);
                foreach (var issue in issues)
                {
                    Console.WriteLine($"\t{issueType}");
                    PrintDetail(issue);
                }
            }
        }

        private void PrintDetail(IIssueDetail detail)
        {
            using (ConsoleScope.WithColor(ConsoleColor.DarkGray))
            {
                // Reflection over the detail's public properties, all printed except Id and State.
                var propInfos = detail.GetType().GetProperties().Where(p => p.Name != "Id" && p.Name != "State");
                foreach (var propInfo in propInfos)
                {
                    var value = propInfo.GetValue(detail).ToString();
                    // Values are cut to their first 40 characters; a 55-character path prints only
                    // its first 40.
                    Console.WriteLine(@"		" + propInfo.Name + @" = " + value.Substring(0, Math.Min(40, value.Length)));
                }
            }
        }

        private void OnResolveProgressChanged(object sender, ResolveProgressEventArgs e)
        {
            // Plain mean of the Percent values; for example entries at 50 and 100 give "Total:
            // 75.00%".
            var average = e.Progress.Average(p => p.Value.Percent);

            // Redrawing from row 2 on every event makes each update overwrite the previous one in
            // place.
            Console.SetCursorPosition(0, 2);

            e.Progress.ForEach(p => Console.WriteLine($"\t{p.Key} {p.Value:0.##}%"));

            Console.WriteLine($"\tTotal: {average:0.00}%");
        }

        private void OnResolveFinished(object sender, ResolveFinishedEventArgs e)
        {
            Console.WriteLine();
            Console.WriteLine($"Resolving {e.OperationResult.ToString().ToLower()}.");

            // Resolved findings are listed first, then unresolved ones, each sorted by severity.
            PrintResolvedIssues(e.ResolvedItems);
            PrintUnresolvedIssues(e.UnresolvedItems);

            Console.WriteLine();
            Console.WriteLine("Enter 'details' to see all details");
            Console.CursorVisible = true;
        }

        private static void PrintResolvedIssues(IEnumerable<Finding> issues)
        {
            Console.WriteLine("Issues resolved:");

            // With no findings, "None." is printed and no colour scope is opened.
            if (!issues.Any())
            {
                Console.WriteLine("\tNone.");
                return;
            }

            using (ConsoleScope.WithColor(ConsoleColor.DarkGreen))
            {
                foreach (var issue in issues.OrderByDescending(f => f.Severity))
                {
                    Console.WriteLine($"\t{issue.IssueType}: {issue.Value}");
                }
            }
        }

        private static void PrintUnresolvedIssues(IEnumerable<Finding> issues)
        {
            // Only findings whose Value is nonzero count as unresolved.
            var unresolved = issues.Where(i => i.Value != 0);

            Console.WriteLine("Issues unresolved:");

            if (!unresolved.Any())
            {
                Console.WriteLine("\tNone.");
                return;
            }

            using (ConsoleScope.WithColor(ConsoleColor.Red))
            {
                foreach (var issueType in unresolved.OrderByDescending(f => f.Severity))
                {
                    Console.WriteLine($"\t{issueType.IssueType}: {issueType.Value}");
                }
            }
        }

        private void OnScanFinished(object sender, ScanFinishedEventArgs e)
        {
            Console.WriteLine();
            Console.WriteLine($"Scan {e.OperationResult.ToString().ToLower()}.");
            Console.WriteLine("Issues found:");

            if (e.Findings.Any())
            {
                foreach (var issueType in e.Findings.OrderByDescending(f => f.Severity))
                {
                    // Critical findings print in red; every other severity prints in yellow.
                    using (ConsoleScope.WithColor(issueType.Severity == Severity.Critical ? ConsoleColor.Red : ConsoleColor.Yellow))
                    {
                        Console.WriteLine($"\t{issueType.IssueType}: {issueType.Value}");
                    }
                }
            }
            else
            {
                Console.WriteLine("\tNone.");
            }

            // Snapshot of the last scan's findings, taken after they are printed.
            _findings = e.Findings.ToArray();

            Console.WriteLine();
            Console.WriteLine("Enter 'resolve' or 'details' to see all details");
            Console.CursorVisible = true;
        }

        private void OnScanProgressChanged(object sender, ScanProgressEventArgs e)
        {
            var average = e.Progress.Average(p => p.Value.Percent);

            Console.SetCursorPosition(0, 2);

            e.Progress.ForEach(p => Console.WriteLine($"\t{p.Key} {p.Value:0.##}%"));

            Console.WriteLine($"\tTotal: {average:0.00}%");
        }

        /// <summary>
        /// Saves the current foreground colour, sets a new one, and restores the saved colour on
        /// Dispose, so nested scopes unwind in reverse order.
        /// </summary>
        private class ConsoleScope : IDisposable
        {
            private readonly ConsoleColor _initialForegroundColor;

            private ConsoleScope(ConsoleColor foregroundColor)
            {
                _initialForegroundColor = Console.ForegroundColor;
                Console.ForegroundColor = foregroundColor;
            }

            public static IDisposable WithColor(ConsoleColor foregroundColor)
            {
                return new ConsoleScope(foregroundColor);
            }

            public void Dispose()
            {
                Console.ForegroundColor = _initialForegroundColor;
            }
        }

        /// <summary>
        /// Holds a command's name and help text, and forwards the argument words to its action.
        /// </summary>
        private class ConsoleCommand
        {
            private readonly Action<string[]> _args;

            public ConsoleCommand(string command, string description, Action<string[]> commandAction)
            {
                Command = command;
                Description = description;
                _args = commandAction;
            }

            public string Command { get; }
            public string Description { get; }

            public void Execute(string[] args)
            {
                _args.Invoke(args);
            }
        }
    }
}
