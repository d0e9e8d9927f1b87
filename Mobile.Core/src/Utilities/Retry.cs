/*
 * Retries a synchronous or asynchronous operation a fixed number of times, with a constant pause
 * between attempts, and collects each failure. The non-generic Do wraps its action in a
 * Func<object> that returns null, so the generic Do holds the only synchronous loop. The two
 * DoAsync overloads repeat that loop with awaited delays instead of a blocking sleep. Each attempt
 * and each failure is reported through the private Log helper. The first success returns at once
 * and drops the collected exceptions; only after the last attempt fails is an AggregateException
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// Runs work up to maxAttemptCount times, sleeping retryInterval before each attempt after the
    /// first, then throws an AggregateException holding every failure.
    /// </summary>
    public static class Retry
    {
        public static void Do(Action action, TimeSpan retryInterval, int maxAttemptCount = 3, ILogger logger = null)
        {
            // Checked before wrapping because a lambda around a null action is itself non-null: it
            // would throw NullReferenceException inside every attempt and be retried instead of
            // rejected.
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            Do<object>(() =>
            {
                action();
                // The null result is thrown away; it only lets the action fit Func<object>.
                return null;
            }, retryInterval, maxAttemptCount, logger);
        }

        public static T Do<T>(Func<T> action, TimeSpan retryInterval, int maxAttemptCount = 3, ILogger logger = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            // Holds one exception per failed attempt, in attempt order, which is the order the
            // AggregateException lists them.
            var exceptions = new List<Exception>();

            // With maxAttemptCount of 0 or less the action never runs and an empty
            // AggregateException is thrown.
            for (var attempted = 0; attempted < maxAttemptCount; attempted++)
            {
                try
                {
                    Log(logger, "Retrying attempt #" + (attempted + 1));
                    // Three attempts at 2 seconds wait 4 seconds in all; there is no wait before
                    // the first attempt.
                    if (attempted > 0)
                    {
                        Thread.Sleep(retryInterval);
                    }

                    // An exception of any type from action is caught below and counts as a failed
                    // attempt.
                    return action();
                }
                catch (Exception ex)
                {
                    Log(logger, $"Failed attempt {attempted + 1}/{maxAttemptCount}");
                    exceptions.Add(ex);
                }
            }

            // Reached only when every attempt threw; for example, maxAttemptCount 3 gives an
            // AggregateException with three inner exceptions.
            throw new AggregateException(exceptions);
        }

        public static async Task<T> DoAsync<T>(Func<Task<T>> action, TimeSpan retryInterval, int maxAttemptCount = 3, ILogger logger = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var exceptions = new List<Exception>();

            for (int attempted = 0; attempted < maxAttemptCount; attempted++)
            {
                try
                {
                    Log(logger, "Retrying attempt #" + (attempted + 1));
                    if (attempted > 0)
                    {
                        // The awaited delay waits without blocking the calling thread.
                        await Task.Delay(retryInterval);
                    }

                    // The await sits inside try, so both a faulted task and an exception thrown
                    // while action builds its task reach the catch and are retried.
                    return await action();
                }
                catch (Exception ex)
                {
                    Log(logger, $"Failed attempt {attempted + 1}/{maxAttemptCount}");
                    exceptions.Add(ex);
                }
            }

            throw new AggregateException(exceptions);
        }

        public static async Task DoAsync(Func<Task> action, TimeSpan retryInterval, int maxAttemptCount = 3, ILogger logger = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var exceptions = new List<Exception>();

            for (int attempted = 0; attempted < maxAttemptCount; attempted++)
            {
                try
                {
                    Log(logger, "Retrying attempt #" + (attempted + 1));
                    if (attempted > 0)
                    {
                        await Task.Delay(retryInterval);
                    }

                    // Awaiting a null task throws NullReferenceException, which is caught and
                    // counted like any other failure.
                    await action();
                    // Without this return, a successful attempt would fall through to the next
                    // iteration and run the action again.
                    return;
                }
                catch (Exception ex)
                {
                    Log(logger, $"Failed attempt {attempted + 1}/{maxAttemptCount}");
                    exceptions.Add(ex);
                }
            }

            throw new AggregateException(exceptions);
        }

        /// <summary>
        /// Writes to the console only when no logger is given.
        /// </summary>
        private static void Log(ILogger logger, string text)
        {
            logger?.Info(text);

            if (logger == null)
            {
                Console.WriteLine(text);
            }
        }
    }
}
