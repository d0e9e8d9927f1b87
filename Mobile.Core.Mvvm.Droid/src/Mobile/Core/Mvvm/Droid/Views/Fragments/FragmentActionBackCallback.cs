/*
 * Back-press callback that runs a given action and, unless told otherwise, disables itself after
 * the first press so that later presses reach other handlers or the default behaviour.
 */
using AndroidX.Activity;

namespace Mobile.Core.Mvvm.Droid.Views.Fragments
{
    public class FragmentActionBackCallback : OnBackPressedCallback
    {
        private readonly Action _callback;

        public bool DisableAfterFirstCall { get; }

        /// <summary>
        /// The two-argument form turns on disable-after-first-call.
        /// </summary>
        public FragmentActionBackCallback(bool enabled, Action callback) : this(enabled, callback, true)
        {
        }

        public FragmentActionBackCallback(bool enabled, Action callback, bool disableAfterCall) : base(enabled)
        {
            _callback = callback;
            DisableAfterFirstCall = disableAfterCall;
        }

        public override void HandleOnBackPressed()
        {
            _callback?.Invoke();
            if (DisableAfterFirstCall)
            {
                Enabled = false;
            }
        }
    }
}
