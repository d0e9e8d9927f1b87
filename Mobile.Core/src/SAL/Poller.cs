using System;
using System.Threading.Tasks;

using Mobile.Core.Utilities;

namespace Mobile.Core.SAL
{
	/// <summary>
	/// Runs Action repeatedly on a background task, waiting the interval Action returns between
	/// runs; Stop takes effect only after the current run finishes.
	/// </summary>
	public class Poller
	{
		/// <summary>
		/// Static, so every Poller instance shares one lock for state changes.
		/// </summary>
		private static readonly object locker = new object();
		private volatile PollerState State;
		protected readonly int PollingInterval = 1000 * 60;
		protected readonly int MaxPollingInterval = 1000 * 20 * 60;
		public static ILogger Logger { get; set; }
		public Func<int> Action { get; private set; }
		public Task Task { get; private set; }
		public string Name { get; private set; }


		public Poller(string pollerName, Func<int> action, int pollingInterval, ILogger logger)
		{
			this.Name = pollerName;
			this.Action = action;
			this.PollingInterval = pollingInterval;
			// Default maximum is twice the polling interval; the second constructor overrides it.
			this.MaxPollingInterval = PollingInterval * 2;
			this.Task = new Task(Poll);
			Logger = logger;
		}

		public Poller(string pollerName, Func<int> action, int pollingInterval, int maxPollingInterval, ILogger logger) : this(pollerName, action, pollingInterval, logger)
		{
			this.MaxPollingInterval = maxPollingInterval;
			Logger = logger;
		}

		public void Start()
		{
			lock (locker)
			{
				// Calling Start again while started does nothing, so two loops never run at once.
				if (State == PollerState.StopRequested)
				{
					// The previous loop has not exited yet; withdrawing the stop request keeps it running.
					State = PollerState.Started;
				}
				else if (State != PollerState.StartRequested && State != PollerState.Started)
				{
					State = PollerState.Started;

					// A task that has already been started cannot be started again, so a fresh one is
					// created for a restart.
					if (Task.Status != TaskStatus.Created)
					{
						this.Task = new Task(Poll);
					}

					Task.Start();
				}
			}
		}

		public void Stop()
		{
			lock (locker)
			{
				// Only a running loop is asked to stop; Start reads a stop request as a live loop.
				if (State == PollerState.Started)
				{
					State = PollerState.StopRequested;
				}
			}
		}

		private async void Poll()
		{
			int interval = PollingInterval;
			PollerState state;
			lock (locker)
			{
				state = State;
				if (state == PollerState.StopRequested)
				{
					State = PollerState.Stopped;
				}
			}
			// The loop keeps its own copy of the state and refreshes it only when a stop request
			// is seen under the lock.
			while (state == PollerState.Started)
			{
				await Task.Delay(interval).ConfigureAwait(false);

				try
				{
					// The return value of Action is the next delay in milliseconds; after an
					// exception the previous interval is reused.
					interval = Action.Invoke();
				}
				catch (Exception ex)
				{
					Logger.Error($"{Name} failed.", ex);
				}
				finally
				{
					lock (locker)
					{
						if (State == PollerState.StopRequested)
						{
							State = PollerState.Stopped;
							state = PollerState.Stopped;
						}
					}
				}
			}
		}
	}
}
