/*
 * Shows a full-screen, non-cancelable dialog with a looping Lottie animation and a message,
 * optionally leaving the toolbar area uncovered. FullScreenAnimatedDialog builds and shows the
 * dialog, fills in the animation and text, then starts playback; Dismiss stops the animation,
 * closes the dialog and drops it. Under the toolbar, CustomAnimatedDialog forwards touches above
 * ToolbarOffset to the hosting activity. It dismisses itself when that activity's fragment back
 * stack changes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Com.Airbnb.Lottie;
using _Microsoft.Android.Resource.Designer;

namespace Mobile.Core.Common.Droid.Views
{
    public class CustomAnimatedDialog : Dialog, AndroidX.Fragment.App.FragmentManager.IOnBackStackChangedListener
    {
        private Activity ParentActivity;
        private FragmentActivity TopFragmentActivity;
        /// <summary>
        /// Set by AdjustForUnderToolbarAppearance; the default of -1 keeps every touch with a
        /// non-negative Y inside the dialog.
        /// </summary>
        public int ToolbarOffset = -1;

        public CustomAnimatedDialog(Context context) : base(context)
        {
        }

        public CustomAnimatedDialog(Context context, int themeResId) : base(context, themeResId)
        {
        }

        protected CustomAnimatedDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected CustomAnimatedDialog(Context context, bool cancelable, EventHandler cancelHandler) : base(context, cancelable, cancelHandler)
        {
        }

        protected CustomAnimatedDialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : base(context, cancelable, cancelListener)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Resolved once so that HandleFallthroughTouchEvents can forward touches to the
            // hosting activity.
            this.ParentActivity = this.GetActivity(this.Context);
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Forwarding happens before the dialog's own dispatch, so a touch in the toolbar band
            // reaches both the activity and the dialog.
            this.HandleFallthroughTouchEvents(ev);

            return base.DispatchTouchEvent(ev);
        }

        /// <summary>
        /// Runs when a forwarded touch changes the fragment back stack; the listener is removed
        /// before dismissing so this runs once.
        /// </summary>
        public void OnBackStackChanged()
        {
            this.TopFragmentActivity?.SupportFragmentManager.RemoveOnBackStackChangedListener(this);
            this.TopFragmentActivity = null;

            this.Dismiss();
        }

        /// <summary>
        /// Detaches the back-stack listener when the dialog stops, so the activity no longer holds
        /// this dialog as a listener.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            this.TopFragmentActivity?.SupportFragmentManager.RemoveOnBackStackChangedListener(this);
            this.TopFragmentActivity = null;
        }

        /// <summary>
        /// Unwraps ContextWrapper layers recursively until it finds an Activity, and returns null
        /// if the chain ends without one.
        /// </summary>
        private Activity GetActivity(Context context)
        {
            if (context == null)
                return null;

            if (context is Activity activity)
                return activity;

            if (context is ContextWrapper wrapper)
                return this.GetActivity(wrapper.BaseContext);

            return null;
        }

        private void HandleFallthroughTouchEvents(MotionEvent ev)
        {
            if (ev.GetY() < this.ToolbarOffset && this.ParentActivity != null)
            {
                // Registers the back-stack listener only on the first forwarded touch; a non-null
                // TopFragmentActivity marks it as registered.
                if (this.TopFragmentActivity == null && this.ParentActivity is FragmentActivity fragmentActivity)
                {
                    this.TopFragmentActivity = fragmentActivity;
                    this.TopFragmentActivity.SupportFragmentManager.AddOnBackStackChangedListener(this);
                }

                this.ParentActivity.DispatchTouchEvent(ev);
            }
        }
    }

    /// <summary>
    /// Owns one CustomAnimatedDialog at a time. DisplayFullScreenAnimatedDialog must run before
    /// Dismiss, because Dismiss uses AnimationView.
    /// </summary>
    public class FullScreenAnimatedDialog : IDisposable
    {
        public FullScreenAnimatedDialog(Context context)
        {
            this.Context = context;
        }

        private CustomAnimatedDialog Dialog { get; set; }
        private LottieAnimationView AnimationView { get; set; }
        private Context Context { get; set; }

        /// <summary>
        /// Order matters: the dialog must be shown with its content view set before its inner views
        /// can be found, and the text and size are applied before playback. A width and height of 0
        /// keep the layout's own size.
        /// </summary>
        public void DisplayFullScreenAnimatedDialog(string message, int color, bool underToolbar, string animationName = "", float width = 0, float height = 0)
        {
            this.BuildAndShowDialog(underToolbar);
            this.SetupAnimationView(animationName, width, height);
            this.SetupDialogText(message, color);
            this.PlayAnimationView();
        }

        private void BuildAndShowDialog(bool underToolbar)
        {
            this.Dialog = new CustomAnimatedDialog(this.Context, Resource.Style.FullScreenAnimatedDialog);

            // Android requires window features to be requested before SetContentView.
            this.Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            this.Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            this.Dialog.SetCancelable(false);

            this.Dialog.SetContentView(Resource.Layout.FullScreenAnimatedDialog);
            this.Dialog.Window.Attributes.Width = ViewGroup.LayoutParams.MatchParent;
            this.Dialog.Window.Attributes.Height = ViewGroup.LayoutParams.MatchParent;
            this.Dialog.Window.Attributes.Gravity = GravityFlags.Bottom;
            this.Dialog.Show();

            if (underToolbar)
            {
                this.AdjustForUnderToolbarAppearance();
            }
        }

        /// <summary>
        /// Pads the content down by the action bar height and sets ToolbarOffset to that height
        /// plus the status bar height. For example, a 56-pixel bar and a 24-pixel status bar give
        /// padding 56 and offset 80. If the theme has no action bar size, nothing changes.
        /// </summary>
        private void AdjustForUnderToolbarAppearance()
        {
            var actionbarSizeTypedValue = new TypedValue();
            // An identifier of 0 means the platform has no such dimension, and the status bar then
            // adds nothing.
            var statusBarHeight = this.Context.Resources.GetIdentifier("status_bar_height", "dimen", "android");

            if (!this.Context.Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, actionbarSizeTypedValue, true)) return;

            var traceItemTopMargin = TypedValue.ComplexToDimensionPixelSize(actionbarSizeTypedValue.Data, this.Context.Resources.DisplayMetrics);

            this.Dialog.FindViewById<RelativeLayout>(Resource.Id.BackgroundContainer).SetPadding(0, traceItemTopMargin, 0, 0);
            this.Dialog.ToolbarOffset = traceItemTopMargin;
            this.Dialog.ToolbarOffset += statusBarHeight > 0 ? this.Context.Resources.GetDimensionPixelSize(statusBarHeight) : 0;
        }

        private void SetupAnimationView(string animationName, float width, float height)
        {
            this.AnimationView = this.Dialog.FindViewById<LottieAnimationView>(Resource.Id.lottieAnimation_animationView);
            this.SetAnimation(animationName);
            // int.MaxValue repeats keep the animation running until Dismiss cancels it.
            this.AnimationView.RepeatCount = int.MaxValue;
            this.ResizeAnimationView(width, height);
        }

        private void SetAnimation(string animationName)
        {
            // A null or empty name falls back to the bundled raw animation resource.
            if (string.IsNullOrEmpty(animationName))
            {
                this.AnimationView.SetAnimation(Resource.Raw.loading_wave);
                return;
            }

            this.AnimationView.SetAnimation(animationName);
        }

        /// <summary>
        /// Sizes are pixels cast to int; the layout's size is kept only when both are 0, so a
        /// single 0 sets that side to 0.
        /// </summary>
        private void ResizeAnimationView(float width, float height)
        {
            if (width == 0 && height == 0)
                return;

            this.AnimationView.LayoutParameters.Width = (int)width;
            this.AnimationView.LayoutParameters.Height = (int)height;
        }

        private void SetupDialogText(string message, int color)
        {
            var textView = this.Dialog.FindViewById<TextView>(Resource.Id.textView_displayText);
            textView.Text = message;
            textView.SetTextColor(this.GetColor(color));
        }

        /// <summary>
        /// The id is a colour resource, resolved against the context's theme by ContextCompat.
        /// </summary>
        private Color GetColor(int id)
        {
            return new Color(ContextCompat.GetColor(this.Context, id));
        }

        private void PlayAnimationView()
        {
            this.AnimationView.Progress = 0f;
            this.AnimationView.PlayAnimation();
        }

        /// <summary>
        /// The dialog is disposed after dismissing, so the instance needs
        /// DisplayFullScreenAnimatedDialog again before it can be reused.
        /// </summary>
        public void Dismiss()
        {
            this.AnimationView.CancelAnimation();
            this.Dialog?.Dismiss();
            this.Dispose();
        }

        /// <summary>
        /// Clearing the reference makes later Dialog?. calls skip the old dialog.
        /// </summary>
        public void Dispose()
        {
            this.Dialog?.Dispose();
            this.Dialog = null;
        }
    }
}
