/*
 * Builds and shows a banner view inside a container of an activity. Fluent setters only record
 * settings. Show removes any earlier banner, inflates the layout into the parent container, and
 * applies the icon, message, bold text, close button and background. After layout it starts a
 * timer. Either the timer or the close button calls Close, which stops the timer and removes the
 * notification view on the UI thread, with an optional fade. The activity is held weakly, so calls
 * that use it need the activity still alive.
 */
using System;
using System.Timers;
using Android.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace Mobile.Core.Common.Droid
{
    public class InAppNotification
    {
        /// <summary>
        /// A weak reference keeps the notification from holding a finished activity in memory;
        /// Activity returns null once the activity is collected.
        /// </summary>
        private WeakReference _activity;

        private int ParentLayoutResourceId { get; set; }
        private int? IconDrawableResourceId { get; set; }
        private int? CloseIconDrawableResourceId { get; set; }
        private int? BackgroundColorResourceId { get; set; }
        private bool IsPersistent { get; set; }
        private string MessageText { get; set; }
        private string BoldedText { get; set; }
        /// <summary>
        /// -1 equals AppearTimeSeconds.Default, which makes StartTimer derive the duration from the
        /// message's line count.
        /// </summary>
        private int AppearTimeInSec { get; set; } = -1;
        private ImageView Icon { get; set; }
        private TextView Message { get; set; }
        private ImageButton CloseIcon { get; set; }
        private LinearLayout Notification { get; set; }
        private Timer Timer { get; set; }

        /// <summary>
        /// Values are seconds; Default or any value of zero or less selects line-count timing, and
        /// Infinite is used as milliseconds without conversion.
        /// </summary>
        public enum AppearTimeSeconds
        {
            Default = -1,
            Small = 2,
            Medium = 3,
            Long = 4,
            Infinite = int.MaxValue
        }

        /// <summary>
        /// Default layout and view IDs; SetCustomLayout replaces all five at once.
        /// </summary>
        private int _layoutResourceId = Resource.Layout.InAppNotification;
        private int _iconResourceId = Resource.Id.Icon;
        private int _messageResourceId = Resource.Id.Message;
        private int _closeIconResourceId = Resource.Id.CloseIcon;
        private int _notificationResourceId = Resource.Id.Notification;


        public InAppNotification(Activity activity, int parentLayoutResourceId)
        {
            _activity = new WeakReference(activity);
            ParentLayoutResourceId = parentLayoutResourceId;
        }

        protected Activity Activity => _activity == null || !_activity.IsAlive ? null : _activity.Target as Activity;

        public InAppNotification SetIcon(int resourceId)
        {
            IconDrawableResourceId = resourceId;
            return this;
        }

        /// <summary>
        /// The string is resolved through the activity, so this needs the activity alive.
        /// </summary>
        public InAppNotification SetMessage(int resourceId)
        {
            return SetMessage(Activity.GetString(resourceId));
        }

        public InAppNotification SetMessage(string message)
        {
            MessageText = message;
            return this;
        }

        [Obsolete]
        public InAppNotification SetMessage(int resourceId, params object[] args)
        {
            return SetMessage(Activity.GetString(resourceId), args);
        }

        /// <summary>
        /// string.Format throws FormatException if the message references more arguments than are
        /// supplied.
        /// </summary>
        public InAppNotification SetMessage(string message, params object[] args)
        {
            MessageText = string.Format(message, args);
            return this;
        }

        public InAppNotification SetCloseIcon(int resourceId)
        {
            CloseIconDrawableResourceId = resourceId;
            return this;
        }

        public InAppNotification SetBackgroundColor(int resourceId)
        {
            BackgroundColorResourceId = resourceId;
            return this;
        }

        public InAppNotification SetBoldedText(string textToBeBolded)
        {
            BoldedText = textToBeBolded;
            return this;
        }

        public InAppNotification SetAppearTimeout(AppearTimeSeconds AppearTime)
        {
            AppearTimeInSec = (int)AppearTime;
            return this;
        }

        /// <summary>
        /// A value of zero or less behaves like AppearTimeSeconds.Default.
        /// </summary>
        public InAppNotification SetAppearTimeout(int appearTimeSeconds)
        {
            AppearTimeInSec = appearTimeSeconds;
            return this;
        }

        public InAppNotification SetIsPersistent(bool isPersistent)
        {
            IsPersistent = isPersistent;
            return this;
        }

        /// <summary>
        /// Show looks up the four views by these IDs, and Close finds the view to remove by the
        /// container ID.
        /// </summary>
        public InAppNotification SetCustomLayout(int layoutId, int containerLinearLayoutResourceId, int iconImageViewResourceId, int messageTextViewResourceId, int closeIconImageButtonResourceId)
        {
            _layoutResourceId = layoutId;
            _notificationResourceId = containerLinearLayoutResourceId;
            _iconResourceId = iconImageViewResourceId;
            _messageResourceId = messageTextViewResourceId;
            _closeIconResourceId = closeIconImageButtonResourceId;
            return this;
        }

        public View Show()
        {
            // Stops any earlier timer and removes a banner already showing, so repeated Show calls
            // do not stack views.
            Close(false);

            var container = Activity.FindViewById<ViewGroup>(ParentLayoutResourceId);
            container.Visible(true);

            // Inflate with a root attaches the layout to container and returns container itself,
            // so the lookups below search the whole container.
            View view = ((LayoutInflater)Activity.GetSystemService(global::Android.Content.Context.LayoutInflaterService))?.Inflate(_layoutResourceId, container);

            Icon = view.FindViewById<ImageView>(_iconResourceId);
            Message = view.FindViewById<TextView>(_messageResourceId);
            CloseIcon = view.FindViewById<ImageButton>(_closeIconResourceId);
            Notification = view.FindViewById<LinearLayout>(_notificationResourceId);

            if (IconDrawableResourceId.HasValue)
                Icon.SetImageResource(IconDrawableResourceId.Value);

            Message.Text = MessageText;
            if (!BoldedText.IsEmpty())
            {
                Message.Bold(BoldedText);
            }

            // A persistent banner hides its close button but is still closed by the timer.
            if (IsPersistent)
            {
                CloseIcon.Visible(false);
            }
            else
            {
                // Without a close icon resource, the button keeps the layout's own image and gets
                // no click handler.
                if (CloseIconDrawableResourceId.HasValue)
                {
                    ((ImageView)CloseIcon).SetImageResource(CloseIconDrawableResourceId.Value);

                    CloseIcon.AddClickHandler(() => { Close(animate: true); });
                }
            }

            if (BackgroundColorResourceId.HasValue)
                ((View)Notification).SetBackgroundResource(BackgroundColorResourceId.Value);

            // Posting defers the timer until the message is laid out, so Message.LineCount
            // reflects the wrapped text.
            Message.Post(() =>
            {
                StartTimer(container, view);
            });

            // Returns the notification LinearLayout, not the inflated root.
            return Notification;
        }

        public void Close(bool animate)
        {
            // The handler is detached before stopping so that a pending tick cannot call Close
            // again.
            if (Timer != null)
            {
                Timer.Elapsed -= TimerOnElapsed;
                Timer.Stop();
                Timer.Dispose();
            }

            // Timer ticks run off the UI thread, so all view work is posted to it.
            Activity.RunOnUiThread(() =>
            {
                var container = Activity.FindViewById<ViewGroup>(ParentLayoutResourceId);

                // The search covers the whole activity by ID, so it removes the first matching
                // view found.
                var notification = Activity.FindViewById(_notificationResourceId);

                if (notification != null)
                {
                    if (animate)
                    {
                        // With a fade, the view is removed only when the animation ends.
                        var animation = AnimationUtils.LoadAnimation(notification.Context, Android.Resource.Animation.FadeOut);

                        animation?.SetAnimationListener(new AnimationListener
                        {
                            OnEnd = a =>
                            {
                                container?.RemoveView(notification);
                            }
                        });

                        notification.StartAnimation(animation);
                    }
                    else
                    {
                        container?.RemoveView(notification);
                    }
                }
            });
        }

        /// <summary>
        /// If No Notification Timer Defined - start based on Lines in Message
        /// </summary>
        private void StartTimer(ViewGroup container, View view)
        {
            // A two-line message with the default timeout gets 2 + 1.2 = 3.2 seconds; an explicit
            // 3 gets 3 seconds.
            var babbleTime = AppearTimeInSec <= 0 ?
                (Message.LineCount + 1.2) //just a minor bit longer than a line
                : AppearTimeInSec;

            // 3.2 seconds becomes 3200 ms, while Infinite passes int.MaxValue milliseconds
            // directly, about 24.8 days.
            Timer = new Timer(babbleTime != (int)AppearTimeSeconds.Infinite ?
                TimeSpan.FromSeconds(babbleTime).TotalMilliseconds
                : babbleTime);

            Timer.Elapsed += TimerOnElapsed;
            Timer.Start();
        }

        /// <summary>
        /// Runs on a timer thread; Close moves the view removal onto the UI thread.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            Close(animate: true);
        }
    }
}
