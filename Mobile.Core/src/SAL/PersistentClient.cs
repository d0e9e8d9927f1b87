/*
 * Keeps an ordered queue of outgoing HTTP messages, mirrored in a persistent cache
 * (RestDatabaseProxy) so queued requests outlive the process, and sends them one at a time through
 * an injected REST client. Queuing writes to the cache, enqueues in memory and starts a background
 * flush. The flush peeks at the head, sends it, and on success removes it from both queue and
 * cache. Failed messages are either deleted or stamped with failure details and saved, after which
 * the in-memory queue is rebuilt from the cache. One lock serialises flush runs and another
 * serialises inserts and rebuilds, while a shared cancellation source ends the flush loop, its
 * waits and the follow-up flush.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Bus;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace Mobile.Core.SAL {
    public class PersistentClient {
        #region Properties

        /// <summary>
        /// Seconds between connectivity checks after a network failure while the device reports no
        /// connection. While connected the wait is CONNECTED_RETRY_SECONDS instead.
        /// </summary>
        public int ConnectionRetryInterval { get; set; } = 60;

        private IRestClient RestClient { get; set; } = null;
        private ILogger Logger { get; set; } = null;
        private IConnectivityStatus ConnectivityStatus { get; set; } = null;
        /// <summary>
        /// Start and StartAndFlushMessages replace this source. A flush recreates it when it is
        /// null, and disposes and nulls it after a cancelled run, so readers outside the flush must
        /// allow for null.
        /// </summary>
        private CancellationTokenSource CancellationToken { get; set; }
        protected BusManager BusManager { get; set; }

        /// <summary>
        /// Whether a flush of the message queue is currently running.
        /// </summary>
        public volatile BusStatus BusStatus;

        // Number of messages in this.MessageQueue right now.
        public int QueueCount { get { return this.MessageQueue.Count; } }

        /// <summary>
        /// asyncLocker serialises whole flush runs. messageLocker guards cache inserts and queue
        /// rebuilds, so a rebuild never interleaves with an enqueue.
        /// </summary>
        private readonly Utilities.AsyncLock asyncLocker = new();
        private readonly Utilities.AsyncLock messageLocker = new();

        /// <summary>
        /// The request queue. Messages that must be sent are put into this queue.
        /// </summary>
        private readonly ConcurrentQueue<QueuableHttpMessage> MessageQueue;

        /// <summary>
        /// Every queued message stays here until it is sent or discarded, which lets ReloadCache
        /// rebuild the queue at any time.
        /// </summary>
        private readonly RestDatabaseProxy Cache;

        /// <summary>
        /// A message whose first failure is at least this many hours old is deleted instead of
        /// being requeued.
        /// </summary>
        private const int FAILURE_PURGE_HOURS = 72;
        /// <summary>
        /// A head message attempted more recently than this stops the flush. It is also the pause
        /// before the follow-up flush.
        /// </summary>
        private const int MINIMUM_RETRY_ATTEMPT_SECONDS = 60;
        /// <summary>
        /// Pause after a network failure while the device reports a connection.
        /// </summary>
        private const int CONNECTED_RETRY_SECONDS = 5;

        /// <summary>
        /// Logout-session messages are left out of these counts, but PendingMessages includes them.
        /// </summary>
        public bool HasPendingMessages => this.MessageQueue.Any(m => !this.IsPendingLogoutMessage(m));
        public int PendingMessagesCount => this.MessageQueue.Count(m => !this.IsPendingLogoutMessage(m));
        /// <summary>
        /// LastAttemptTime is set only when a failure is recorded, so this is true while some
        /// non-logout message has never failed.
        /// </summary>
        public bool HasUnattemptedPendingMessages => this.MessageQueue.Any(m => !this.IsPendingLogoutMessage(m) && !m.LastAttemptTime.HasValue);
        public IEnumerable<QueuableHttpMessage> PendingMessages => this.MessageQueue;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Blocks on ReloadCache, so the queue already holds the persisted messages when the
        /// constructor returns.
        /// </summary>
        public PersistentClient(IPathUtility pathUtility, IRestClient restClient, ILogger logger, IConnectivityStatus connectivityStatus, BusManager busManager) {
            this.Cache = new RestDatabaseProxy(pathUtility);
            this.MessageQueue = new ConcurrentQueue<QueuableHttpMessage>();
            this.RestClient = restClient;
            this.Logger = logger;
            this.ConnectivityStatus = connectivityStatus;
            CancellationToken = new CancellationTokenSource();
            this.BusManager = busManager;
            try {
                Task.Run(async () => await ReloadCache()).GetAwaiter().GetResult();
            } catch (AggregateException ex) {
                // Each inner exception is logged, and the first is rethrown from the Handle
                // callback, so construction fails.
                ex.Handle(x => { Logger.Error(x); throw x; });
            }
        }

        /// <summary>
        /// Rebuilds the in-memory queue from the cache under messageLocker.
        /// </summary>
        private async Task ReloadCache() {
            using (await this.messageLocker.LockAsync()) {
                // Ordering by a bool puts false first, so never-failed messages come ahead of
                // failed ones, each group in TimeStamp order. For example, fresh messages at 10:05
                // and 10:01 and a failed one from 09:00 reload as 10:01, 10:05, 09:00.
                IOrderedEnumerable<QueuableHttpMessage> items = this.Cache.All().OrderBy(m => m.OriginalFailureTime.HasValue).ThenBy(m => m.TimeStamp);
                // The queue is emptied before refilling so reloaded messages are not duplicated.
                while (this.MessageQueue.TryDequeue(out _)) {
                    // just dequeue
                }
                foreach (var item in items) {
                    this.MessageQueue.Enqueue(item);
                }
            }
        }

        /// <summary>
        /// Deletes every cached message, then rebuilds the queue from whatever the cache now holds.
        /// </summary>
        public async Task PurgeAsync() {
            await this.Cache.DeleteAllAsync().ConfigureAwait(false);
            await this.ReloadCache();
        }

        /// <summary>
        /// Enqueues a message to be sent to the server
        /// </summary>
        /// <param name="message">the message</param>
        public async Task QueueRequestAsync(QueuableHttpMessage message) {
            if (message == null) throw new ArgumentNullException("message is null");
            using (await this.messageLocker.LockAsync()) {
                // The cache is written before the in-memory enqueue, and both happen under the
                // same lock, so a rebuild sees either both changes or neither.
                await this.Cache.InsertAsync(message);
                this.MessageQueue.Enqueue(message);
            }
            // Replaces the cancellation source and flushes in the background. If a flush is
            // already running, the new one returns at once.
            this.Start();
        }

        /// <summary>
        /// Sends the queued messages in order.
        /// </summary>
        /// <param name="throwOnError">Throw exceptions if they occur. Exceptions usually happens when you are offline or we can't authenticate you.
        /// At times you will want to throw (when called from a manual action) but usually we just want to ignore and return.</param>
        public async Task FlushMessagesAsync(bool throwOnError = false, bool attemptRetries = true) {
            // Callers do not wait for a flush that is already running.
            if (BusStatus == BusStatus.Running) return;
            // Set when a message left the in-memory queue but is still cached, so the queue must
            // be rebuilt after the loop.
            var reload = false;

            using (await this.asyncLocker.LockAsync()) {
                this.BusStatus = BusStatus.Running;
                // Recreates the source that a previous cancelled run nulled.
                this.CancellationToken ??= new CancellationTokenSource();
                QueuableHttpMessage message = null;
                while (!MessageQueue.IsEmpty) {

                    // The message is peeked rather than dequeued, so it stays at the head until
                    // its outcome is known.
                    if (this.MessageQueue.TryPeek(out message)) {
                        // Since order is kept, a head message attempted, for example, 45 seconds
                        // ago ends the loop and everything behind it waits as well.
                        if (message.LastAttemptTime.HasValue
                            && DateTime.UtcNow.Subtract(message.LastAttemptTime.Value).TotalSeconds < MINIMUM_RETRY_ATTEMPT_SECONDS) {
                            break;
                        }

                        this.Logger.Info($"Attempting: {message.Url}");
                        this.Logger.Info($"Body: {message.Body}");

                        try {
                            using HttpRequestMessage request = message.Build();
                            // Media messages are sent with a three-minute timeout only when
                            // throwOnError is false. With throwOnError they leave memory but stay
                            // cached, and the reload brings them back.
                            if (!message.HasMediaData()) {
                                await this.RestClient.RequestAsync(request);
                            } else if (throwOnError) {
                                // media messages are left for a later flush
                                this.MessageQueue.TryDequeue(out _);
                                reload = true;
                                continue;
                            } else {
                                await this.RestClient.RequestAsync(request, TimeSpan.FromMinutes(3));
                            }

                            // successful - remove from disk
                            this.MessageQueue.TryDequeue(out _);
                            // On success the message is removed from both queue and cache.
                            await this.Cache.DeleteAsync(message);

                            this.Logger.Info($"Successful request");
                        } catch (OAuthException exAuth) {
                            // Logout messages that fail authentication are dropped entirely. Other
                            // auth failures end the loop with the message still at the head, and
                            // stop and rethrow when throwOnError is set.
                            if (IsPendingLogoutMessage(message)) {
                                // Do not allow to reattempt a previous session, and avoid expired token exception.
                                this.MessageQueue.TryDequeue(out _);
                                await this.Cache.DeleteAsync(message);
                            } else {
                                this.Logger.Error("OAuth Exception", exAuth);
                                if (throwOnError) {
                                    this.BusStatus = BusStatus.Stopped;
                                    if (exAuth is not Exception exc) throw exAuth;
                                    else exc.CaptureAndThrow();
                                }
                                break;
                            }

                        } catch (Exception ex) {
                            this.Logger.Error(ex);
                            #region handle specific exceptions
                            // A server error always removes the message from memory. Listed status
                            // codes, or RetryOnFailure set to false, also delete it from the
                            // cache; any other code records the failure so the reload requeues it.
                            if (ex is ServerException) {
                                var exSe = ex as ServerException;
                                this.MessageQueue.TryDequeue(out _);
                                var nonRetryCodes = new List<HttpStatusCode>{
                                    HttpStatusCode.NotFound, HttpStatusCode.NotModified, HttpStatusCode.MethodNotAllowed, HttpStatusCode.BadRequest, HttpStatusCode.Forbidden, HttpStatusCode.RequestEntityTooLarge
                                };
                                // A bad request publishes an event carrying the message and error
                                // text before the message is deleted.
                                if (exSe.StatusCode == HttpStatusCode.BadRequest) {
                                    var errorInfo = new BadRequestServerErrorData { ErrorMessage = exSe.Message, Request = message };
                                    BusManager.Publish(new BadRequestServerError(this, errorInfo));
                                }
                                if (nonRetryCodes.Any(x => x == exSe.StatusCode) || message.RetryOnFailure == false) {
                                    await this.Cache.DeleteAsync(message);
                                } else {
                                    // Returns false only when the message was purged for being
                                    // older than FAILURE_PURGE_HOURS, so no reload is needed for
                                    // it.
                                    var processWasSuccessful = await this.ProcessMessageWithException(message, exSe);
                                    if (processWasSuccessful) {
                                        reload = true;
                                    }
                                }
                            } else if (ex is ArgumentNullException) {
                                // invalid message, just get the message out of here
                                this.MessageQueue.TryDequeue(out _);
                                // The message is treated as malformed and discarded from queue and
                                // cache.
                                await this.Cache.DeleteAsync(message);
                            } else if (ex.InnerException is TimeoutException || ex.InnerException is TaskCanceledException || ex.InnerException is WebException) {
                                #region handle timeout
                                // dequeue and requeue at the end
                                this.MessageQueue.TryDequeue(out _);
                                // Timeout-like inner exceptions are recorded. Because the reload
                                // sorts failed messages last, the message moves behind any
                                // never-failed ones.
                                var processWasSuccessful = await this.ProcessMessageWithException(message, ex);
                                if (processWasSuccessful) {
                                    reload = true;
                                }
                                #endregion handle timeout
                            } else if (ex is NetworkException) {
                                // network
                                if (throwOnError) {
                                    // Without throwOnError the message stays at the head with no
                                    // failure recorded, so after the wait it is retried with no
                                    // 60-second gate.
                                    this.BusStatus = BusStatus.Stopped;
                                    if (ex is not Exception exc) throw ex;
                                    else exc.CaptureAndThrow();
                                } else {
                                    // wait until connectivity returns; while connected, wait a few seconds before the retry
                                    while (true) {
                                        if (CancellationToken.Token.IsCancellationRequested) break;
                                        try {
                                            await Task.Delay(TimeSpan.FromSeconds(this.ConnectivityStatus.IsConnected() ? CONNECTED_RETRY_SECONDS : this.ConnectionRetryInterval), this.CancellationToken.Token);
                                        } catch (Exception) { break; }
                                        if (this.ConnectivityStatus.IsConnected()) break;
                                    }
                                }
                            } else {
                                // all other exceptions: record the failure and requeue it for a later attempt
                                this.MessageQueue.TryDequeue(out _);
                                // Other exceptions are recorded and requeued via reload. With
                                // throwOnError the flush is marked stopped and the exception is
                                // rethrown after the failure is saved.
                                var processWasSuccessful = await this.ProcessMessageWithException(message, ex);
                                if (processWasSuccessful) {
                                    reload = true;
                                }
                                if (throwOnError) {
                                    this.BusStatus = BusStatus.Stopped;
                                    if (ex is not Exception exc) throw ex;
                                    else exc.CaptureAndThrow();
                                }
                            }
                            #endregion handle specific exceptions
                        }
                    } else {
                        // TryPeek fails when another thread emptied the queue. The loop then goes
                        // back to its IsEmpty check.
                        reload = true;
                        continue;
                    }

                    // Cancellation is checked once per message, so Stop takes effect between
                    // sends.
                    if (CancellationToken.Token.IsCancellationRequested) break;

                    message = null;
                }
                // The cancelled source is disposed and nulled, and the next flush creates a fresh
                // one.
                if (CancellationToken.Token.IsCancellationRequested) {
                    this.CancellationToken.Dispose();
                    this.CancellationToken = null;
                }
                this.BusStatus = BusStatus.Stopped;
            }
            // The reload runs after the flush lock is released.
            if (reload) {
                await this.ReloadCache();
                // After a reload, a flush that allows retries waits MINIMUM_RETRY_ATTEMPT_SECONDS and flushes again.
                // That flush passes the default attemptRetries of true, so retries can keep
                // repeating while messages keep failing and are requeued.
                if (attemptRetries && CancellationToken != null && !CancellationToken.Token.IsCancellationRequested) {
                    this.Logger.Info("Reloading messagequeue cache and processing previous messages from server errors");
                    // A cancelled wait is swallowed here.
                    try { await Task.Delay(TimeSpan.FromSeconds(MINIMUM_RETRY_ATTEMPT_SECONDS), this.CancellationToken.Token); } catch (Exception) { }
                    await Task.Run(async () => await this.FlushMessagesAsync(), this.CancellationToken.Token);
                }
            }
        }

        /// <summary>
        /// When the first failure is at least 72 hours old, deletes the message and returns false.
        /// Otherwise it stamps the first-failure time once, stores the error text, stack trace and
        /// attempt time in the cache, and returns true. For example, a first failure 73 hours ago
        /// means deletion, while 10 hours means an update. LastAttemptTime then drives the
        /// 60-second gate in the flush.
        /// </summary>
        private async Task<bool> ProcessMessageWithException(QueuableHttpMessage message, Exception ex) {
            bool needsRetry = false;
            if (message.OriginalFailureTime.HasValue) {
                var diff = DateTime.UtcNow.Subtract(message.OriginalFailureTime.Value);
                if (diff.TotalHours >= FAILURE_PURGE_HOURS) {
                    // purge it (do not requeue it)
                    await this.Cache.DeleteAsync(message);
                    return needsRetry;
                }
            }
            if (!message.OriginalFailureTime.HasValue) {
                message.OriginalFailureTime = DateTime.UtcNow;
            }
            message.ErrorData = ex.FullMessage();
            message.ErrorStackTrace = ex.StackTrace;
            needsRetry = true;
            message.LastAttemptTime = DateTime.UtcNow;
            await this.Cache.UpdateAsync(message);
            return needsRetry;
        }

        /// <summary>
        /// Deletes logout-session messages from the cache only, then rebuilds the queue so they
        /// also vanish from memory. ElementAt walks the queue from its start on every iteration.
        /// </summary>
        private async Task PurgePendingLogoutMessages() {
            bool reload = false;
            for (int i = 0; i < this.MessageQueue.Count; i++) {
                QueuableHttpMessage message = this.MessageQueue.ElementAt(i);
                if (IsPendingLogoutMessage(message)) {
                    await this.Cache.DeleteAsync(message);
                    reload = true;
                }
            }
            if (reload) {
                await this.ReloadCache();
            }
        }

        public void Start() {
            // Replaces the source without cancelling the previous one. The flush task is not
            // awaited.
            this.CancellationToken = new CancellationTokenSource();
            _ = Task.Run(() => this.FlushMessagesAsync(), this.CancellationToken.Token);
        }

        /// <summary>
        /// Polls until any running flush stops, installs a new source and drops logout messages. It
        /// then flushes with throwOnError true and attemptRetries false, so errors reach the
        /// caller, no follow-up flush is scheduled, and media messages are held back.
        /// </summary>
        public async Task StartAndFlushMessages() {
            await this.CheckAndWaitBusStatus();
            this.CancellationToken = new CancellationTokenSource();
            await this.PurgePendingLogoutMessages();    // Do not attempt to replay an unfinished session, delete pending messages until user reauthenticate.
            await this.FlushMessagesAsync(true, false);
        }
        public bool IsFirstMessage(QueuableHttpMessage message) {
            // Compares by reference. First throws InvalidOperationException when the queue is
            // empty.
            return this.MessageQueue.First() == message;
        }
        public async Task DeleteMessage(QueuableHttpMessage message) {
            // The argument is overwritten by whatever is dequeued, so the head message is removed
            // from queue and cache whichever message was passed.
            this.MessageQueue.TryDequeue(out message);
            await this.Cache.DeleteAsync(message);
        }

        /// <summary>
        /// Polls once a second with no timeout.
        /// </summary>
        public async Task CheckAndWaitBusStatus() {
            while (this.BusStatus == BusStatus.Running) {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }
        /// <summary>
        /// A running flush stops after its current message, or during a connectivity wait or the
        /// pre-retry delay.
        /// </summary>
        public void Stop() {
            this.CancellationToken?.Cancel();
        }

        /// <summary>
        /// Only 200, 201 and 202 count as success.
        /// </summary>
        private bool IsSuccessStatusCode(HttpStatusCode statusCode) {
            switch (statusCode) {
                case HttpStatusCode.OK:
                case HttpStatusCode.Accepted:
                case HttpStatusCode.Created:
                    return true;
                default:
                    return false;
            }
        }

        private bool IsPendingLogoutMessage(QueuableHttpMessage message) {
            // A plain substring test on the URL.
            return message.Url.Contains("logout/clearSession");
        }

        public string GetDatabasePath() {
            // Returns the path reported by the cache proxy.
            return Cache?.DatabasePath;
        }

        #endregion Methods
    }
}
