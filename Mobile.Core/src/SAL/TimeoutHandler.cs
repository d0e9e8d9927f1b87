/*
 * Enforces a per-request timeout inside the HTTP handler chain. Each request gets its own timeout,
 * or 30 seconds by default, through a token source linked to the caller's token; when only that
 * timeout fires, the cancellation is reported as a TimeoutException instead.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Mobile.Core.SAL
{
	public class TimeoutHandler : DelegatingHandler
	{
		public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(30);

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			using (var cts = GetCancellationTokenSource(request, cancellationToken))
			{
				try
				{
					return await base.SendAsync(request, cts?.Token ?? cancellationToken);
				}
				catch (Exception ex)
				{
					// The linked source was cancelled but the caller's token was not, so the timer
					// fired: a caller-requested cancellation keeps its original exception, while a
					// timeout becomes TimeoutException.
					if (cts != null && cts.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
					{
						throw new TimeoutException();
					}
					else
					{
						throw ex;
					}    
				}
			}
		}

		CancellationTokenSource GetCancellationTokenSource(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// A request with no timeout of its own uses DefaultTimeout, e.g. 30 seconds, after
			// which the linked source cancels the send.
			var timeout = request.GetTimeout() ?? DefaultTimeout;
			if (timeout == Timeout.InfiniteTimeSpan)
			{
				// No need to create a CTS if there's no timeout
				return null;
			}
			else
			{
				var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
				cts.CancelAfter(timeout);
				return cts;
			}
		}
	}
}
