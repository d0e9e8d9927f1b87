/*
 * Debounces searches: each Search call restarts one timer, so searchAction runs once with the
 * latest terms after the interval passes with no further calls. With 300 ms and calls at 0, 100
 * and 200 ms, it runs near 500 ms with the third term.
 */
using System;
using System.Timers;

namespace Mobile.Core.Common.Droid
{
    public class DelayedSearcher : IDisposable
    {
        private string SearchTerms { get; set; }
        private Timer Timer { get; set; }

        public DelayedSearcher(int milliseconds, Action<string> searchAction)
        {
            Initialize(milliseconds, searchAction);
        }

        public DelayedSearcher(TimeSpan interval, Action<string> searchAction)
        {
            Initialize((int)interval.TotalMilliseconds, searchAction);
        }

        private void Initialize(int milliseconds, Action<string> searchAction)
        {
            Timer = new Timer();
            Timer.Interval = milliseconds;
            Timer.Elapsed += (sender, e) =>
            {
                // Stopping here makes the timer fire once per Search; the action runs on the
                // timer's thread-pool thread.
                Timer.Stop();
                searchAction(SearchTerms);
            };
        }

        public void Search(string searchTerms)
        {
            Timer.Stop();
            SearchTerms = searchTerms;
            Timer.Start();
        }

        public void Dispose()
        {
            Timer.Dispose();
        }
    }
}
