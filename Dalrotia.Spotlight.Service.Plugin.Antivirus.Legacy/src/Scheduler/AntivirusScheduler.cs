/*
 * ACP client for the antivirus host's /scheduler-jobs resource, registered as IAntivirusScheduler.
 * Reading turns the broker callback into a Task through a TaskCompletionSource. Updating sends a
 * PUT without waiting. A non-success status code is only logged and never reaches the caller as an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scheduler
{
    [ExportEx(typeof(IAntivirusScheduler))]
    public class AntivirusScheduler : AntivirusAcpClientBase, IAntivirusScheduler
    {
        const string Host = "antivirus";

        const string Path = "/scheduler-jobs";

        private readonly IExtendedAcpMessageBroker _acpMessageBrokerEx;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusScheduler>(Component.Plugin);

        public AntivirusScheduler(IExtendedAcpMessageBroker acpMessageBroker) : base(acpMessageBroker)
        {
            _acpMessageBrokerEx = acpMessageBroker;
        }

        /// <inheritdoc />
        public async Task<List<SchedulerJob>> GetSchedulerJobsAsync()
        {
            // The source is completed inside the response callback, so the task finishes only when
            // the broker delivers a response; the importer bounds this with its own timeout.
            var tcs = new TaskCompletionSource<List<SchedulerJob>>();
            var request = Request.Create("GET", Host, Path);
            _acpMessageBrokerEx.DispatchRequest(request, ResourceNotFoundStrategy.DefaultHandler, response =>
                {
                    var jobs = new List<SchedulerJob>();
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        jobs = JsonConvert.DeserializeObject<List<SchedulerJob>>(response.PayloadData.Child("data"));
                    }
                    else
                    {
                        _logger.Error("Cannot get scheduler jobs from {Host} {Path}", Host, Path);
                    }

                    // Any status other than 200 OK completes the task with an empty list, so
                    // callers see no jobs rather than an error.
                    tcs.SetResult(jobs);
                }
            );

            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context, which matters because the importer blocks on this task with Wait.
            return await tcs.Task.ConfigureAwait(false);
        }

        /// <inheritdoc />
        public void UpdateSchedulerJob(SchedulerJob schedulerJob)
        {
            // Wraps the job under "data" and returns without waiting. Only 201 Created counts as
            // success; any other status is logged with the whole response, and the caller is never
            // told.
            var jobPayload = new SchedulerJobPayload { SchedulerJob = schedulerJob };
            var request = Request.Create("PUT", Host, Path, jobPayload);
            DispatchRequestAsync(request, response =>
                {
                    if (response.StatusCode != HttpStatusCode.Created)
                    {
                        _logger.Error("Cannot update scheduler job in {Host} {Path}: " +
                                      "{@Response}", Host, Path, response);
                    }
                }
            );
        }
    }
}
