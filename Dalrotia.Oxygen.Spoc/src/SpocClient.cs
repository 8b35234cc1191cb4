/*
 * Keeps a set of callback registrations and, while any exist, runs one HTTP long poll that posts
 * every registered entity and channel with its last stored revision. A one-shot timer delays each
 * connect by the current timeout. The POST's continuation looks at the outcome and starts the
 * timer again, so polling goes on as a chain of timer ticks and request completions. For a
 * successful body, entries whose revision differs from storage are saved and passed to each
 * matching callback with its cookie. Errors and status codes change the delay through the timeout
 * provider, and disconnects cancel the pending request and wait for it to finish.
 */
using Dalrotia.Oxygen.Common;
using DryIocAttributes;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using System.Timers;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Spoc
{
    /// <summary>
    /// The cookie is the id returned by Register, so one callback can tell its registrations apart.
    /// The payload is the string sent by the server, and it is null when the response entry has
    /// none.
    /// </summary>
    public delegate void SpocEventDelegate(string entity, int channel, int cookie, string optionalPayload);

    public interface ISpocClient : IDisposable
    {
        bool IsActive { get; }

        /// <summary>
        /// Returns a positive id that is both the key for Unregister and the cookie passed to the
        /// callback.
        /// </summary>
        int Register(SpocEventDelegate callback, string entity, int channel);
        void Unregister(int registeredTaskId);
        void UnregisterAll();
        void NotifyConnectivityChanged(bool isConnected);
    }


    /// <summary>
    /// Exported as a singleton, so every consumer shares one registration set and one long poll.
    /// </summary>
    [ExportEx(typeof(ISpocClient), IfAlreadyExported.Keep)]
    [SingletonReuse]
    public class SpocClient : ISpocClient
    {
        /// <summary>
        /// Stored by value and keyed by id; Cookie always equals that key.
        /// </summary>
        private struct SpocRegistration
        {
            public SpocEventDelegate Callback;
            public string Entity;
            public int Channel;
            public int Cookie;
        }

        private readonly IOxygenConfiguration _config;
        private IOxygenTimeouts _timeouts;
        private IOxygenHttpClient _httpClient;
        private ISpocStorage _spocStorage;
        private Task _longPollTask;

        /// <summary>
        /// Replaced on each connect, and set to null by Disconnect, so it is read through
        /// null-conditional access.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Concurrent because Register and Unregister may run on caller threads while timer and
        /// continuation threads enumerate it.
        /// </summary>
        private ConcurrentDictionary<int, SpocRegistration> _entities = new ConcurrentDictionary<int, SpocRegistration>();
        /// <summary>
        /// Incremented before use, so the first id is 1.
        /// </summary>
        private int _nextId = 0;
        private System.Timers.Timer _connectTimer;
        /// <summary>
        /// Delay before the next connect. Responses reset it from the timeout provider, and request
        /// exceptions raise it to ShortTimeout.
        /// </summary>
        private TimeSpan _currentTimeout = new TimeSpan(0, 0, 0);


        private volatile bool _disposed = false;
        private volatile bool _timeoutSet = false;
        /// <summary>
        /// Set when a request exception raised the delay to ShortTimeout; a connectivity-up
        /// notification uses it to restore a normal delay.
        /// </summary>
        private volatile bool _retryMode;
        /// <summary>
        /// Separates cancellation by Disconnect or WaitForPendingTask, which stays idle, from any
        /// other cancellation, which triggers a reconnect.
        /// </summary>
        private volatile bool _explicitCancel = false;

        public bool IsActive
        {
            get { return !_entities.IsEmpty; }
        }

        public SpocClient(IOxygenConfiguration oxygenConfiguration, IOxygenTimeouts timeouts, IOxygenHttpClient client, ISpocStorage storage)
        {
            _config = oxygenConfiguration;
            _timeouts = timeouts;
            _httpClient = client;
            _spocStorage = storage;

            // The timer fires once per Start (AutoReset is false) and stays disabled until
            // ScheduleConnect starts it.
            _connectTimer = new System.Timers.Timer();
            _currentTimeout = _timeouts.NominalTimeout;
            _connectTimer.Interval = _currentTimeout.TotalMilliseconds;
            _connectTimer.Enabled = false;
            _connectTimer.AutoReset = false;
            _connectTimer.Elapsed += OnConnectTimer;
        }

        /// <summary>
        /// Only the first call unregisters and cancels the poll; the http client reference is
        /// dropped afterwards.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                Logger.Verbose("SpocClient::Dispose");

                UnregisterAll();
                _httpClient = null;
                _disposed = true;
            }
        }

        public int Register(SpocEventDelegate callback, string entity, int channel)
        {
            // Atomic, so concurrent registrations never receive the same id.
            int id = Interlocked.Increment(ref _nextId);
            Logger.Debug("Register {Entity} {Channel} {RegisteredTaskId}", entity, channel, id);

            _entities[id] = new SpocRegistration
            {
                Callback = callback,
                Entity = entity,
                Channel = channel,
                Cookie = id
            };

            // Applies the configured client timeout once, before the first request is sent.
            SetTimeout();
            // Restarting the delay means a burst of registrations leads to a single connect that
            // posts all of them.
            ScheduleConnect();

            return id;
        }

        public void Unregister(int registerId)
        {
            SpocRegistration callback;
            // Rescheduling makes the next connect post the reduced set; if the map is now empty,
            // no connect is scheduled.
            if (_entities.TryRemove(registerId, out callback))
            {
                ScheduleConnect();
            }
        }

        public void UnregisterAll()
        {
            // Cleared first, so any ScheduleConnect reached during or after the disconnect finds
            // no entities and schedules nothing.
            _entities.Clear();
            _connectTimer.Stop();
            Disconnect();
        }

        public void NotifyConnectivityChanged(bool isConnected)
        {
            Logger.Information("SPOC: Network Connectivity Changed: Available = {IsAvailable}", isConnected);

            if (isConnected)
            {
                // Drops the raised retry delay, so reconnecting after the network returns is not
                // held at ShortTimeout.
                ClearRetryTimeout();
                ScheduleConnect();
                return;
            }

            // Losing connectivity cancels the pending poll but keeps the registrations, so a later
            // true notification reconnects them.
            Disconnect();
        }

        private void ScheduleConnect()
        {
            // Stopping first makes each call restart the full delay and discards any earlier
            // pending tick.
            _connectTimer.Stop();
            _connectTimer.Interval = _currentTimeout.TotalMilliseconds;

            if (_entities.Count > 0)
            {
                Logger.Debug("Schedule connect for {CurrentTimeout} ms", _currentTimeout);
                _connectTimer.Start();
            }
            else
            {
                Logger.Information("No entities registered, not scheduling connect");
            }
        }

        private void Disconnect()
        {
            // Set before cancelling, so the continuation sees an explicit cancel and does not
            // reschedule.
            _explicitCancel = true;

            _httpClient?.CancelPendingRequests();
            WaitForPendingTask();
            _cts = null;
        }

        private void Connect()
        {
            Logger.Debug("Connecting to SPOC for {Count} clients", _entities.Count);

            // Registrations may be removed between scheduling and the timer tick.
            if (_entities.Count < 1)
            {
                Logger.Debug("No entities available, not connecting to spoc");
                return;
            }


            var array = new RegistrationArray
            {
                Registration = new System.Collections.Generic.List<Registration>()
            };

            // Each entry carries the stored revision for its entity and channel, or 1 when none is
            // stored; two registrations for the same pair produce two entries.
            foreach (var e in _entities)
            {
                var registration = e.Value;
                var reg = new Registration
                {
                    Channel = registration.Channel,
                    Entity = registration.Entity
                };
                reg.Revision = _spocStorage.Read(reg);

                array.Registration.Add(reg);
            }

            // Example: {"registration":[{"entity":"e","channel":2,"revision":1,"payload":null}]}.
            string request = JsonConvert.SerializeObject(array);

            Logger.Verbose("request = {Request}", request);

            var payload = new StringContent(request);
            payload.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            payload.Headers.TryAddWithoutValidation("X-SYMC-Expect", "304 Not Modified");


            string spocUri = _config.GetSpocUrl().AbsoluteUri;
            Logger.Information("SPOC URI: {Uri}", spocUri);

            // Cancels and waits for any request still pending before replacing the token source,
            // so only one poll is in flight.
            WaitForPendingTask();
            _cts = new CancellationTokenSource();
            // Reset after the wait, because WaitForPendingTask sets it while cancelling the old
            // poll.
            _explicitCancel = false;

            Logger.Debug("Initiating SPOC Long Poll PostAsync {Uri}", spocUri);
            // _longPollTask is the continuation, so it completes only after the response has been
            // handled and the timer rearmed.
            _longPollTask = _httpClient.PostAsync(spocUri, payload, _cts.Token).ContinueWith(task => { OnPostAsyncComplete(task); });
        }

        private void OnPostAsyncComplete(Task<HttpResponseMessage> task)
        {
            try
            {
                if (task.Exception != null)
                {
                    Logger.Warning(task.Exception, "Exception observed in SpocClient::OnPostAsyncComplete");

                    // Only ever raises the delay: a delay already at or above ShortTimeout is
                    // kept, and retry mode marks the change for ClearRetryTimeout.
                    if (_currentTimeout < _timeouts.ShortTimeout)
                    {
                        Logger.Debug("increasing current timeout to {ShortTimeout}", _timeouts.ShortTimeout.ToString());
                        _currentTimeout = _timeouts.ShortTimeout;
                        _retryMode = true;
                    }

                    ScheduleConnect();

                    return;
                }

                Logger.Verbose("SPOC PostAsync completed : {@Task}", task);

                // Cancelled by Disconnect or WaitForPendingTask means stay idle; any other
                // cancellation reconnects after the current delay.
                if (task.IsCanceled)
                {
                    Logger.Debug("HTTP PostAsync was cancelled!");

                    if (!_explicitCancel)
                        ScheduleConnect();
                    else
                        Logger.Debug("Not scheduling connect because explicit cancel is true");
                }
                else if (task.IsCompleted && task.Result != null)
                {
                    // Reached only for tasks that are neither faulted nor cancelled, so reading
                    // Result does not throw here.
                    SendCallbacks(task.Result);
                }
            }

            catch (Exception e)
            {
                Logger.Warning(e, "Exception when procesing spoc response");
            }
        }

        private void SendCallbacks(HttpResponseMessage msg)
        {
            Logger.Debug("SendCallbacks result = {StatusCode}", msg.StatusCode);

            // 304 means no notification, so the delay is reset and the poll is sent again.
            if (msg.StatusCode == HttpStatusCode.NotModified)
            {
                Logger.Debug("Server responds with no notification, resuming long poll");
                _currentTimeout = _timeouts.ResetTimeout();
                ScheduleConnect();
                return;
            }

            if (msg.IsSuccessStatusCode)
            {
                // Blocks this continuation thread until the whole body has been read.
                string resultString = msg.Content.ReadAsStringAsync().Result;
                InvokeCallbacks(resultString);

                // The delay is reset only after every callback has run.
                _currentTimeout = _timeouts.ResetTimeout();
                ScheduleConnect();
                return;
            }

            Logger.Warning("Error: not rescheduling long poll connect because of bad status code {StatusCode}", msg.StatusCode);

            // Any other status waits for the provider's calculated delay before retrying.
            _currentTimeout = _timeouts.CalculateTimeout();
            ScheduleConnect();
        }

        private void InvokeCallbacks(string result)
        {
            try
            {
                // process new notifications in result

                var array = JsonConvert.DeserializeObject<RegistrationArray>(result);

                // A body consisting of JSON null deserializes to null and produces no callbacks.
                if (array == null)
                    return;

                // ConcurrentDictionary.Values is a snapshot, so registrations removed during this
                // loop still receive callbacks for this response.
                var registrations = _entities.Values;

                foreach (var r in array.Registration)
                {
                    int currentRevision = _spocStorage.Read(r);

                    // Any difference counts as a change. Example: stored 3 and received 4 is
                    // written and delivered; received 3 is skipped.
                    if (currentRevision == r.Revision)
                    {
                        Logger.Debug("No change in revision, ignoring SPOC message, revision = {Revision}", currentRevision);
                        continue;
                    }

                    // save the registration on disk so it persists across invocations
                    // we use this when initializing the poll
                    _spocStorage.Write(r);

                        // invoke application level callback:
                    foreach (var reg in registrations)
                    {
                        if (reg.Entity == r.Entity && reg.Channel == r.Channel)
                        {
                            Logger.Verbose("Invoking callback for ENTITY = {Entity} CHANNEL = {Channel} REVISION = {Revision}", reg.Entity, reg.Channel, r.Revision);
                            // Every registration with the same entity and channel is called with
                            // its own cookie. An exception from one callback ends processing of
                            // the rest of this response.
                            reg.Callback(r.Entity, r.Channel, reg.Cookie, r.Payload);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failure in InvokeCallbacks");
            }
        }

        private void SetTimeout()
        {
            try
            {
                // Once the flag is set, later Register calls skip this; if setting the timeout
                // throws, the flag stays false and the next Register tries again.
                if (!_timeoutSet)
                {
                    _httpClient.Timeout = _config.ClientTimeout;
                    _timeoutSet = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Set client Timeout failed");
            }
        }

        private void WaitForPendingTask()
        {
            try
            {
               if (_longPollTask != null)
                {
                    if (_longPollTask.Exception != null)
                    {
                        Logger.Warning(_longPollTask.Exception, "Observed: Previous SPOC request resulted in an exception");
                    }

                    // Skips the wait when running inside the pending task itself, where waiting
                    // would block forever.
                    if (!_longPollTask.IsCompleted && Task.CurrentId != _longPollTask.Id)
                    {
                        _explicitCancel = true;
                        Logger.Information("SPOC long poll task is not completed, canceling and waiting for it to complete");
                        _cts?.Cancel();
                        // Waits for the continuation as well, and any exception from Wait is
                        // logged by the catch below.
                        _longPollTask.Wait();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warning(e, "Exception: Previous SPOC request resulted in an exception");
            }
        }

        // ClearRetryTimeout:
        // resets the special timeout that is used for connectivity changes
        private void ClearRetryTimeout()
        {
            // Only acts after a request exception raised the delay. Example: a provider
            // CurrentTimeout of zero falls back to NominalTimeout.
            if (_retryMode)
            {
                _retryMode = false;

                // protect against CurrentTimeout being zero
                if (_timeouts.CurrentTimeout.TotalSeconds == 0)
                    _currentTimeout = _timeouts.NominalTimeout;
                else
                    _currentTimeout = _timeouts.CurrentTimeout;
            }
        }

        // connect timer delegate
        private void OnConnectTimer(object source, ElapsedEventArgs e)
        {
            // Nothing is rescheduled on failure, so after an exception the next connect waits for
            // another ScheduleConnect.
            try
            {
                Connect();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Connect failure");
            }
        }

        /// <summary>
        /// Read from configuration on every access.
        /// </summary>
        private ILogger Logger
        {
            get
            {
                return _config.Logger;
            }
        }

    }
}
