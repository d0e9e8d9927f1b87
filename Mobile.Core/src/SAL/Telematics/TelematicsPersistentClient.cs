/*
 * Keeps outgoing telematics HTTP messages in two places: a database cache, so they outlast the
 * process, and an in-memory ConcurrentQueue that drives sending. QueueRequestAsync writes to both
 * and starts a background flush; FlushMessagesAsync sends the queue head one message at a time,
 * removing it on success and sorting failures into purge, retry-later or wait-for-network.
 * Retryable failures stay only in the cache until SquashUploadsAsync rebuilds the queue from it,
 * merging messages older than ten minutes into batches. asyncLocker serializes flushes and token
 * rewrites, messageLocker guards joint cache-and-queue changes, and BusStatus plus the shared
 * CancellationToken tell running work to stop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Mobile.Core.Bus;
using Mobile.Core.DL;
using Mobile.Core.DL.Telematics;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.Telematics;

using Newtonsoft.Json;

namespace Mobile.Core.SAL.Telematics
{
	public class TelematicsPersistentClient
	{
		/// <summary>
		/// Set to Running while a flush or token rewrite is in progress; FlushMessagesAsync returns
		/// at once when it sees Running, and CheckAndWaitBusStatusAsync polls it.
		/// </summary>
		protected volatile BusStatus BusStatus;
		protected readonly AsyncLock asyncLocker = new AsyncLock();
		protected readonly AsyncLock messageLocker = new AsyncLock();
		protected const int FAILURE_PURGE_HOURS = 72;
		protected const int MINIMUM_RETRY_ATTEMPT_SECONDS = 60;
		/// <summary>
		/// A cached message becomes eligible for merging once its TimeStamp is at least 600 seconds
		/// (ten minutes) old.
		/// </summary>
		protected const int SQUASH_AFTER_SECONDS = 600;
		protected const int MAXIMUM_POINTS_PER_SQUASHED_UPLOAD = 100;
		protected ITelematicsRestClient RestClient { get; set; }
		protected readonly ConcurrentQueue<QueuableHttpMessage> MessageQueue;
		private readonly TelematicsRestDatabaseProxy Cache;
		protected ILogger Logger { get; set; }
		protected IConnectivityStatus ConnectivityStatus { get; set; }
		protected CancellationTokenSource CancellationToken { get; set; }
		protected BusManager BusManager { get; set; }

		public bool HasPendingMessages => MessageQueue.Any();
		public int QueueCount => MessageQueue.Count;

		public TelematicsPersistentClient(IPathUtility pathUtility, ITelematicsRestClient restClient, ILogger logger, IConnectivityStatus connectivityStatus, BusManager busManager)
		{
			this.Cache = new TelematicsRestDatabaseProxy(pathUtility);
			this.MessageQueue = new ConcurrentQueue<QueuableHttpMessage>();
			this.RestClient = restClient;
			this.Logger = logger;
			this.ConnectivityStatus = connectivityStatus;
			this.BusManager = busManager;
			this.CancellationToken = new CancellationTokenSource();

			try
			{
				// Blocks until the cache has been loaded and squashed into the queue, so messages
				// left from an earlier run are queued before the constructor returns.
				Task.Run(SquashUploadsAsync).GetAwaiter().GetResult();
			}
			catch (AggregateException ex)
			{
				// The predicate logs the inner exception and rethrows it, so the failure escapes
				// the constructor instead of being marked handled.
				ex.Handle((x) =>
				{
					Logger.Error(x);
					throw x;
				});
			}
		}

		public async Task QueueRequestAsync(QueuableHttpMessage message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message is null");
			}

			// The cache insert comes before the enqueue, and both happen under messageLocker so a
			// concurrent squash cannot clear the queue between them.
			using (await messageLocker.LockAsync())
			{
				await Cache.InsertAsync(message);
				this.MessageQueue.Enqueue(message);
			}

			// Every queued message starts a new background flush; if one is already running, the
			// new one returns at once.
			this.Start();
		}

		public async Task FlushMessagesAsync(bool throwOnError = false, bool attemptRetries = true)
		{
			if (this.BusStatus == BusStatus.Running)
			{
				return;
			}

			bool needsRetry = false;
			using (await asyncLocker.LockAsync())
			{
				BusStatus = BusStatus.Running;
				// Recreates the token source when an earlier cancelled flush disposed it and set
				// it to null.
				this.CancellationToken ??= new CancellationTokenSource();

				while (!MessageQueue.IsEmpty)
				{
					QueuableHttpMessage message;
					if (!MessageQueue.TryPeek(out message))
					{
						// Peeking fails only if the queue emptied after the IsEmpty check; the
						// flag asks for a squash-and-retry pass after the loop.
						needsRetry = true;
						continue;
					}

					// A message tried less than 60 seconds ago is not dequeued; the loop keeps
					// peeking the same head until the gap reaches 60 seconds or cancellation is
					// requested. A last attempt 20 seconds ago means about 40 more seconds of
					// looping.
					if (message.LastAttemptTime.HasValue)
					{
						var timeSinceLastAttempt = DateTime.UtcNow;
						if (timeSinceLastAttempt.Subtract(message.LastAttemptTime.Value).TotalSeconds < MINIMUM_RETRY_ATTEMPT_SECONDS)
						{
							if (CancellationToken.Token.IsCancellationRequested)
							{
								break;
							}
							continue;
						}
					}

					Logger.Info("Attempting: " + message.Url);
					// Logs how many times each event name occurs in the body, as a rough count of
					// the events the message carries.
					Logger.Info($"StopStart: {Regex.Matches(message.Body, "StopStart").Count}, StopEnd: {Regex.Matches(message.Body, "StopEnd").Count}, LocationChanged: {Regex.Matches(message.Body, "LocationChanged").Count }");
					try
					{
						using (HttpRequestMessage request = message.Build())
						{
							await RestClient.RequestAsync(request);

							// The message is dequeued only after the send succeeds, so any
							// exception leaves it at the queue head for the handlers below.
							MessageQueue.TryDequeue(out message);

							await Cache.DeleteAsync(message);
						}
						Logger.Info($"Successful request");
					}
					catch (OAuthException)
					{
						// On an OAuth failure the message is neither dequeued nor deleted; sending
						// stops and the token-invalidated event is published, and
						// UpdateQueuedMessageTenantIDAsync can later rewrite the queued bodies and
						// restart.
						Stop();

						this.BusStatus = BusStatus.Stopped;

						BusManager.Publish<TelematicsTokenInvalidatedEvent>(new TelematicsTokenInvalidatedEvent(this));
						break;
					}
					catch (Exception ex)
					{
						Logger.Error(ex);

						if (ex is ServerException)
						{
							var exception = ex as ServerException;

							MessageQueue.TryDequeue(out message);
							// Listed status codes, or a message that does not allow retry, are
							// purged from the cache. Any other server error goes to
							// ProcessMessageWithExceptionAsync, which keeps it in the cache, so it
							// returns to the queue only when a later squash reloads the cache.
							if (new List<HttpStatusCode>
							{
								HttpStatusCode.NotFound,
								HttpStatusCode.NotModified,
								HttpStatusCode.MethodNotAllowed,
								HttpStatusCode.BadRequest,
								HttpStatusCode.Forbidden,
								HttpStatusCode.RequestEntityTooLarge
							}.Any(x => x == exception.StatusCode)
															 || !message.RetryOnFailure)
							{
								// not recoverable, dump from cache - we want to limit the number of errors we report on
								await Cache.DeleteAsync(message);
							}
							else
							{
								if (await ProcessMessageWithExceptionAsync(message, exception))
								{
									needsRetry = true;
								}
							}
						}
						else if (ex is ArgumentNullException)
						{
							// Null parameters may compromise data integrity, so these messages are purged
							MessageQueue.TryDequeue(out message);
							await Cache.DeleteAsync(message);
						}
						else if (ex.InnerException is TimeoutException || ex.InnerException is TaskCanceledException || ex.InnerException is WebException)
						{
							// Timeout or request canceled
							MessageQueue.TryDequeue(out message);
							if (await ProcessMessageWithExceptionAsync(message, ex))
							{
								needsRetry = true;
							}
						}
						else if (ex is NetworkException)
						{
							if (throwOnError)
							{
								// BusStatus is reset before rethrowing because the reset at the
								// end of the lock block is skipped when an exception escapes.
								this.BusStatus = BusStatus.Stopped;
								throw;
							}

							// Waits at least one 60-second step, then keeps waiting while offline;
							// the message is not dequeued, so it is sent again once connected.
							do
							{
								try
								{
									// A cancelled delay throws, and the catch ends the wait so the
									// cancellation check below can stop the flush.
									await Task.Delay(TimeSpan.FromSeconds(MINIMUM_RETRY_ATTEMPT_SECONDS), this.CancellationToken.Token);
								}
								catch (Exception)
								{
									break;
								}
							} while (!CancellationToken.Token.IsCancellationRequested && !ConnectivityStatus.IsConnected());
						}
						else
						{
							MessageQueue.TryDequeue(out message);

							if (await ProcessMessageWithExceptionAsync(message, ex))
							{
								needsRetry = true;
							}

							if (throwOnError)
							{
								this.BusStatus = BusStatus.Stopped;
								throw;
							}
						}
					}

					// Cancellation is checked after each message, so Stop takes effect once the
					// current message is finished.
					if (CancellationToken.Token.IsCancellationRequested)
					{
						break;
					}
				}

				// The cancelled source is disposed and nulled so the next flush makes a fresh one,
				// and the retry below is skipped because it needs a non-null token.
				if (this.CancellationToken.Token.IsCancellationRequested)
				{
					this.CancellationToken.Dispose();
					this.CancellationToken = null;
				}
				this.BusStatus = BusStatus.Stopped;
			}

			if (needsRetry)
			{
				using (await asyncLocker.LockAsync())
				{
					// Rebuilds the queue from the cache, so messages kept there after retryable
					// failures are queued again, some merged into batches.
					await SquashUploadsAsync();
				}
			}

			// A pass that left retryable failures schedules another flush after 30 seconds; a
			// cancelled wait is swallowed by the empty catch.
			if (needsRetry && attemptRetries && this.CancellationToken != null && !this.CancellationToken.Token.IsCancellationRequested)
			{
				Logger.Info("Reloading messagequeue cache and processing previous messages from server errors");

				try
				{
					await Task.Delay(TimeSpan.FromSeconds(30), this.CancellationToken.Token);
				}
				catch (Exception)
				{
				}

				await Task.Run(() =>
							   {
								   return this.FlushMessagesAsync(throwOnError: false, attemptRetries: true);
							   }, this.CancellationToken.Token);

			}
		}

		public void Start()
		{
			// Each Start replaces the shared token source; the flush runs in the background and is
			// not awaited.
			this.CancellationToken = new CancellationTokenSource();
			Task.Run(() =>
					 {
						 return this.FlushMessagesAsync(throwOnError: false, attemptRetries: true);
					 }, this.CancellationToken.Token);
		}

		public void Stop()
		{
			CancellationToken?.Cancel();
		}

		public async Task CheckAndWaitBusStatusAsync()
		{
			// waiting running process to finish
			while (this.BusStatus == BusStatus.Running)
			{
				// Polls once a second; the wait ends as soon as BusStatus is no longer Running.
				await Task.Delay(TimeSpan.FromSeconds(1));
			}

		}
		/// <summary>
		/// Only acts when sending is cancelled or its token source was cleared, such as after an
		/// OAuth failure; it then writes the given token into every position of every queued
		/// message and restarts sending.
		/// </summary>
		public async Task UpdateQueuedMessageTenantIDAsync(string token)
		{
			// waiting running process to finish
			await CheckAndWaitBusStatusAsync();

			// if cancelled, update queued messages
			if (this.CancellationToken == null || this.CancellationToken.Token.IsCancellationRequested)
			{
				using (await asyncLocker.LockAsync())
				{
					var tempQueue = new ConcurrentQueue<QueuableHttpMessage>();

					// locking
					this.BusStatus = BusStatus.Running;
					while (!this.MessageQueue.IsEmpty)
					{
						QueuableHttpMessage message;
						if (this.MessageQueue.TryDequeue(out message))
						{
							// Each body must be a JSON array of positions; the queue is drained
							// into a temporary queue and refilled so all messages keep their
							// order.
							var positions = JsonConvert.DeserializeObject<IEnumerable<TelematicsPosition>>(message.Body);
							foreach (var position in positions)
							{
								position.TelematicsBearerToken = token;
							}
							message.Body = JsonConvert.SerializeObject(positions);
							tempQueue.Enqueue(message);
						}
					}

					if (tempQueue.Count > 0)
					{
						while (!tempQueue.IsEmpty)
						{
							QueuableHttpMessage message;
							if (tempQueue.TryDequeue(out message))
							{
								this.MessageQueue.Enqueue(message);
							}
						}
					}

					// unlocking
					this.RestClient.UpdateTelematicsConfigurationResponse();
					this.BusStatus = BusStatus.Stopped;
				}

				// Start runs outside the lock, since the flush it begins takes asyncLocker itself.
				Start();
			}
		}

		/// <summary>
		/// Returns true when the message should be retried. If its first failure was 72 or more
		/// hours ago it is deleted from the cache and false is returned: a first failure at 10:00
		/// on one day and a new failure at 10:00 three days later gives exactly 72 hours, so it is
		/// purged. Otherwise the first failure time is set if missing, the error text, stack trace
		/// and attempt time are recorded, and the cache row is updated.
		/// </summary>
		protected async Task<bool> ProcessMessageWithExceptionAsync(QueuableHttpMessage message, Exception ex)
		{
			var needsRetry = false;

			// First check: Is the original failure time greater than 72 hours? If so, purge
			if (message.OriginalFailureTime.HasValue)
			{
				var timeSinceDate = DateTime.UtcNow;
				if (timeSinceDate.Subtract(message.OriginalFailureTime.Value).TotalHours >= FAILURE_PURGE_HOURS)
				{
					// Too late now, remove from cache and don't retry
					await Cache.DeleteAsync(message);
					return needsRetry;
				}
			}

			// Second check: If this is the first service failure assign a failure time
			if (!message.OriginalFailureTime.HasValue)
			{
				message.OriginalFailureTime = DateTime.UtcNow;
			}

			// Other items to update in db...
			message.ErrorData = ex.FullMessage();
			message.ErrorStackTrace = ex.StackTrace;

			needsRetry = true;
			message.LastAttemptTime = DateTime.UtcNow;

			await Cache.UpdateAsync(message);

			return needsRetry;
		}

		protected async Task SquashUploadsAsync()
		{
			using (await messageLocker.LockAsync())
			{
				// Ordering by a bool puts messages that never failed (false) before ones that
				// failed, each group then oldest TimeStamp first.
				var allMessages = Cache.All()
										.OrderBy(m => m.OriginalFailureTime.HasValue)
										.ThenBy(m => m.TimeStamp);

				var now = DateTime.UtcNow;

				// Clear the queue for processing the logic
				QueuableHttpMessage outQueue;
				while (this.MessageQueue.TryDequeue(out outQueue));

				// Instantiate the clear squash list
				var squashed = new List<QueuableHttpMessage>();
				QueuableHttpMessage aggregate = null;

				foreach (var msg in allMessages)
				{
					// Is eligible? If so process the squash logic
					if ((now - msg.TimeStamp).TotalSeconds >= SQUASH_AFTER_SECONDS)
					{
						if (aggregate == null)
						{
							aggregate = msg;
							continue;
						}

						var messageObj = JsonConvert.DeserializeObject<IEnumerable<TelematicsPosition>>(msg.Body);
						var aggregateObj = JsonConvert.DeserializeObject<IEnumerable<TelematicsPosition>>(aggregate.Body);

						// Combined points above 100 close the current aggregate and start a new
						// one. With 60 points aggregated, a 30-point message merges to 90; a
						// 20-point message after that would make 110, so the 90-point aggregate is
						// queued and the 20-point message becomes the next aggregate.
						if (messageObj != null && aggregateObj != null && messageObj.Count() + aggregateObj.Count() > MAXIMUM_POINTS_PER_SQUASHED_UPLOAD)
						{
							squashed.Add(aggregate);
							aggregate = msg;
							continue;
						}

						if (messageObj != null && aggregateObj != null && aggregateObj.Count() > 0)
						{
							var squashedList = aggregateObj.ToList();
							squashedList.AddRange(messageObj);

							// The aggregate's new body is saved; merged-in messages are removed
							// from the cache and are not queued again.
							aggregate.Body = JsonConvert.SerializeObject(squashedList);
							await Cache.UpdateAsync(aggregate);
							await Cache.DeleteAsync(msg);
						}
					}
					else
					{
						squashed.Add(msg);
					}
				}

				// The last open aggregate is queued after the loop.
				if (aggregate != null)
				{
					squashed.Add(aggregate);
				}

				// Now take the messages that were squashed and stuff it into the transactional queue for retry
				foreach (var item in squashed)
				{
					this.MessageQueue.Enqueue(item);
				}
			}
		}

		/// <summary>
		/// After every cached message is deleted, the reload leaves the in-memory queue empty as
		/// well.
		/// </summary>
		public async Task PurgeAsync()
		{
			await this.Cache.DeleteAllAsync().ConfigureAwait(false);

			await this.ReloadCache();
		}

		/// <summary>
		/// Rebuilds the queue from the cache in the same order as SquashUploadsAsync, but without
		/// merging anything.
		/// </summary>
		private async Task ReloadCache()
		{
			using (await messageLocker.LockAsync())
			{
				var allMessages = Cache.All()
										.OrderBy(m => m.OriginalFailureTime.HasValue)
										.ThenBy(m => m.TimeStamp);

				// Clear the queue for processing the logic
				QueuableHttpMessage outQueue;
				while (this.MessageQueue.TryDequeue(out outQueue)) ;

				foreach (var message in allMessages)
				{
					this.MessageQueue.Enqueue(message);
				}
			}
		}
	}
}
