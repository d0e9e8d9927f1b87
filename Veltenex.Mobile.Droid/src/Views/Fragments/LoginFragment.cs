/*
 * Drives the login screen: it looks up its views, binds them to LoginViewModel, and keeps the
 * login button reachable when the soft keyboard shrinks the layout. InitView fills the view fields
 * and wires the privacy text and the password Go action, so it must run before DoBind and
 * SubscribeForLayoutEvents, which dereference those fields. While LoginCommand runs, the inputs
 * and the forgot and info buttons are disabled and the progress overlay is shown. A global layout
 * listener on the scroll root feeds OnKeyboardHeightChanged, which compares heights across layout
 * passes and scrolls to the login button after a large shrink.
 */
using System;
using System.Drawing;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.TextField;
using Java.Lang;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Mvvm.Common.Bindings;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Login;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Listeners;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;
using Android.Graphics;
using Android.OS;
using Android.Transitions;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    public class LoginFragment : SMBaseBaseFragment<LoginViewModel>
    {
        /// <summary>
        /// Held in a field so UnsubscribeForLayoutEvents removes the same instance that was added;
        /// a new instance would not match.
        /// </summary>
        GlobalLayoutListener keyboardLayoutListener;
        /// <summary>
        /// Measured height of the scroll root at the last layout pass that changed; compared
        /// against the root's Bottom to skip unchanged passes.
        /// </summary>
        int rootViewHeight;
        /// <summary>
        /// Height recorded on the previous changed pass; it starts at 0, so the first pass never
        /// triggers a scroll.
        /// </summary>
        int lastContentHeight;

        ConstraintLayout loginButtonLayout;
        Button loginButton;
        View progressView;
        TextInputLayout emailEditText;
        TextInputLayout passwordInputLayout;
        TextInputLayout companyEditText;
        EditText passwordEditText;
        TextView privacyText;
        ImageButton infoButton;
        ConstraintLayout errorLayout;
        TextView errorText;
        ImageView logoImageView;
        ImageButton closeImageButton;
        Button forgotButton;
        ScrollView scrollableLayoutRoot;

        protected override int ResourceLayoutId => Droid.Resource.Layout.Login_Fragment;

        protected override void SubscribeForLayoutEvents()
        {
            base.SubscribeForLayoutEvents();

            // The listener calls OnKeyboardHeightChanged on every global layout pass of the scroll
            // root's view tree; scrollableLayoutRoot must already be set by InitView.
            keyboardLayoutListener = new GlobalLayoutListener(OnKeyboardHeightChanged);
            scrollableLayoutRoot.ViewTreeObserver?.AddOnGlobalLayoutListener(keyboardLayoutListener);
        }

        protected override void UnsubscribeForLayoutEvents()
        {
            base.UnsubscribeForLayoutEvents();
            // Removes the listener added in SubscribeForLayoutEvents so later layout passes no
            // longer reach this fragment.
            scrollableLayoutRoot.ViewTreeObserver?.RemoveOnGlobalLayoutListener(keyboardLayoutListener);
        }

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            // Only entering main app mode is handled; every other route is ignored here.
            if (navigationRoute == NavigationRoutes.MainAppModeEntered)
            {
                MainActivity.Instance.OpenDashboard();
            }
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<LoginViewModel>, LoginViewModel> bindingSet)
        {
            // Base bindings go first; the binding below shows the progress overlay only while
            // LoginCommand.IsRunning is true.
            base.DoBind(bindingSet);

            // Loader Spinner
            bindingSet.Bind(progressView)
                .For(v => v.BindVisible())
                .To(vm => vm.LoginCommand.IsRunning);

            //Login Button
            bindingSet.Bind(loginButton)
                .For(v => v.Text)
                .To(vm => vm.LoginString);
            // Tapping the button runs LoginCommand; the password field's Go action reaches the
            // same command through InitControls.
            bindingSet.Bind(loginButton)
                .For(v => v.BindClick())
                .To(vm => vm.LoginCommand);

            // Input Layouts
            bindingSet.Bind(emailEditText)
                .For(v => v.Enabled)
                .To(vm => vm.LoginCommand.IsRunning)
                .WithConversion<InvertBoolConverter>();
            bindingSet.Bind(emailEditText)
                    .For(v => v.Hint)
                    .To(vm => vm.EmployeeIdString);
            // Two-way, so typing updates EmployeeId and view-model changes rewrite the field's
            // text.
            bindingSet.Bind(emailEditText)
                    .For(v => v.EditText.Text)
                    .To(vm => vm.EmployeeId)
                    .TwoWay();

            // InvertBoolConverter makes Enabled the negation of IsRunning: true while idle, false
            // while a login is in progress, so inputs cannot change mid-request.
            bindingSet.Bind(passwordInputLayout)
                .For(v => v.Enabled)
                .To(vm => vm.LoginCommand.IsRunning)
                .WithConversion<InvertBoolConverter>();
            bindingSet.Bind(passwordInputLayout)
                    .For(v => v.Hint)
                    .To(vm => vm.PasswordString);
            bindingSet.Bind(passwordInputLayout)
                    .For(v => v.EditText.Text)
                    .To(vm => vm.Password)
                    .TwoWay();

            bindingSet.Bind(companyEditText)
                .For(v => v.Enabled)
                .To(vm => vm.LoginCommand.IsRunning)
                .WithConversion<InvertBoolConverter>();
            bindingSet.Bind(companyEditText)
                    .For(v => v.Hint)
                    .To(vm => vm.CompanyIdString);
            bindingSet.Bind(companyEditText)
                    .For(v => v.EditText.Text)
                    .To(vm => vm.CompanyId)
                    .TwoWay();

            // Forgot Button
            bindingSet.Bind(forgotButton)
                .For(v => v.Enabled)
                .To(vm => vm.LoginCommand.IsRunning)
                .WithConversion<InvertBoolConverter>();
            bindingSet.Bind(forgotButton)
                .For(v => v.Text)
                .To(vm => vm.ForgotString);
            // Forgot and info buttons run their own commands on click, and both are disabled while
            // a login runs.
            bindingSet.Bind(forgotButton)
                .For(v => v.BindClick())
                .To(vm => vm.ForgotButtonCommand);

            // Info button
            bindingSet.Bind(infoButton)
                .For(v => v.BindClick())
                .To(vm => vm.InfoButtonCommand);
            bindingSet.Bind(infoButton)
                .For(v => v.Enabled)
                .To(vm => vm.LoginCommand.IsRunning)
                .WithConversion<InvertBoolConverter>();

            // Error layout and banner
            bindingSet.Bind(closeImageButton)
                .For(v => v.BindClick())
                .To(vm => vm.RemoveFailedLoginBannerCommand);

            // The banner's visibility follows IsBannerShown; RemoveFailedLoginBannerCommand on the
            // close button is the view-side way to dismiss it.
            bindingSet.Bind(errorLayout)
                .For(v => v.BindVisible())
                .To(vm => vm.IsBannerShown);
            bindingSet.Bind(errorText)
                .For(v => v.Text)
                .To(vm => vm.ErrorText);

            // Change environment
            bindingSet.Bind(logoImageView)
                .For(v => v.BindLongClick())
                .To(vm => vm.EnvironmentSelectCommand);
        }

        protected override void InitView()
        {
            // The scroll root is looked up first; the layout listener and ScrollToBottom both
            // depend on it.
            scrollableLayoutRoot = View.FindViewById<ScrollView>(Droid.Resource.Id.login_scrollable_root);
            loginButtonLayout = View.FindViewById<ConstraintLayout>(Droid.Resource.Id.login_button_layout);
            // The login button and progress overlay are searched inside loginButtonLayout rather
            // than the whole fragment view.
            loginButton = loginButtonLayout.FindViewById<Button>(Droid.Resource.Id.login_button);
            progressView = loginButtonLayout.FindViewById<View>(Droid.Resource.Id.progress_overlay);
            emailEditText = View.FindViewById<TextInputLayout>(Droid.Resource.Id.email_edit_text);
            passwordInputLayout = View.FindViewById<TextInputLayout>(Droid.Resource.Id.password_input_layout);
            passwordEditText = View.FindViewById<EditText>(Droid.Resource.Id.passwordEntry);
            companyEditText = View.FindViewById<TextInputLayout>(Droid.Resource.Id.company_edit_text);
            privacyText = View.FindViewById<TextView>(Droid.Resource.Id.privacyText);
            infoButton = View.FindViewById<ImageButton>(Droid.Resource.Id.infoImageButton);
            errorLayout = View.FindViewById<ConstraintLayout>(Droid.Resource.Id.error_banner_layout);
            errorText = View.FindViewById<TextView>(Droid.Resource.Id.error_banner_text);
            closeImageButton = View.FindViewById<ImageButton>(Droid.Resource.Id.closeImageButton);
            logoImageView = View.FindViewById<ImageView>(Droid.Resource.Id.logoImageView);
            forgotButton = View.FindViewById<Button>(Droid.Resource.Id.forgotButton);

            // Runs after all lookups because InitControls uses privacyText and passwordEditText.
            InitControls();
        }

        void InitControls()
        {
            // ContextCompat.GetColor returns the resource color as a packed ARGB int, wrapped into
            // a Color for AddLinkedText; this reads ViewModel.PrivacyText, so the view model must
            // be available during InitView.
            var privacyColor = ContextCompat.GetColor(RequireContext(), Droid.Resource.Color.smgray);
            privacyText.AddLinkedText(ViewModel.PrivacyText, new Android.Graphics.Color(privacyColor));

            passwordEditText.EditorAction += (s, e) =>
            {
                e.Handled = false;
                // Only the IME Go action logs in: it hides the keyboard and runs LoginCommand just
                // when CanExecuteLoginCommand is true; other actions do nothing here.
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Go)
                {
                    HiddenKeyboard(passwordEditText);

                    if (ViewModel.CanExecuteLoginCommand)
                    {
                        ViewModel.LoginCommand.Execute(null);
                    }
                }
                // Whatever the action, the event ends marked handled.
                e.Handled = true;
            };
        }

        void OnKeyboardHeightChanged()
        {
            // A pass where the root's Bottom still equals the stored height is treated as no
            // change and skipped.
            if (scrollableLayoutRoot.Bottom == rootViewHeight)
            {
                return;
            }

            rootViewHeight = scrollableLayoutRoot.MeasuredHeight;
            // Ends any running transitions on the scroll root before the resize is acted on.
            TransitionManager.EndTransitions(scrollableLayoutRoot);

            // Scrolls only when the height dropped by more than 100 pixels since the last change,
            // e.g. 1800 to 1100 (1800 > 1200) when the keyboard opens; growing back from 1100 to
            // 1800 fails the check (1100 > 1900 is false), so closing the keyboard does not
            // scroll.
            if (lastContentHeight > rootViewHeight + 100)
            {
                ScrollToBottom();
            }

            // Stores this height as the baseline for the next pass, then requests a new layout of
            // the scroll root.
            lastContentHeight = rootViewHeight;
            scrollableLayoutRoot.RequestLayout();
        }

        void ScrollToBottom()
        {
            // Posted with a 25 ms delay (TimeSpan.FromMilliseconds(25).Milliseconds is 25), so the
            // scroll runs later on the view's thread rather than inside the layout callback.
            scrollableLayoutRoot.PostDelayed(new Runnable(() =>
            {
                // ScrollView.ScrollToDescendant exists from API 29 (Q); older versions fall back
                // to scrolling vertically to the login button's Bottom edge.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
#pragma warning disable CA1416
                    // CA1416 is the platform-compatibility analyzer warning; the surrounding SDK
                    // check already guards this call.
                    scrollableLayoutRoot.ScrollToDescendant(loginButton);
#pragma warning restore CA1416
                }
                else
                {
                    scrollableLayoutRoot.ScrollTo(0, loginButton.Bottom);
                }
            }), TimeSpan.FromMilliseconds(25).Milliseconds);
        }
    }
}
