/*
 * Builds a collapsible search bar as a LinearLayout: an inflated text field, a search toggle, and
 * clear and microphone buttons, plus a RecyclerView hosted in a PopupWindow that drops down under
 * SearchContainer. Every text change first goes to the optional SearchAdapter for filtering, then
 * to OnTextChangeAction and OnSearchResultsAction. The search button switches between
 * ShowSearchBar and HideSearchBar, and the visibility of SearchText serves as the open state. A
 * long press on the microphone starts a speech-recognition activity. Its result returns through
 * the hosting context's OnActivityResultEvent and is written into SearchText, which runs the same
 * text-change path. Initialize creates the popup and finds the child views, so the other members
 * depend on it having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Speech;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Interfaces;

namespace Mobile.Core.Common.Droid
{
    public class SearchSlideBarOverlay : LinearLayout
    {
        public EditText SearchText;
        private ImageView ClearTextSearchButton;
        /// <summary>
        /// Raw pixel value, with no density conversion. It is the popup's horizontal drop-down
        /// offset and is subtracted once per side from the screen width, so a 1080 px wide screen
        /// gives a 1030 px popup.
        /// </summary>
        private int PopupWindowWidthMargins => 25;
        /// <summary>
        /// Passed to ShowAsDropDown as the vertical offset below SearchContainer.
        /// </summary>
        private int PopupWindowHeightMargins => 15; // Bottom + Top of the popup
        /// <summary>
        /// Captured straight after inflation; ShowSearchBar restores it, and HideSearchBar reuses
        /// its height.
        /// </summary>
        private ViewGroup.LayoutParams OriginalSearchContainerParams;
        /// <summary>
        /// Tags the speech-recognition request so that only its result is handled in
        /// OnActivityResultEvent.
        /// </summary>
        private int MicroPhoneRequestCode => 41030;
        private RecyclerView RecyclerViewPopup;
        private BaseSearchAdapter _SearchAdapter;
        /// <summary>
        /// Resolved from the TinyIoC container when the instance is created, before Initialize
        /// runs.
        /// </summary>
        public ICommonStrings CommonStrings = TinyIoC.TinyIoCContainer.Current.Resolve<ICommonStrings>();

        public string SearchTextHint { get; set; }
        public string SearchTextMicrophoneHint { get; set; }
        public ImageView MicrophoneButton { get; private set; }
        public ImageView SearchButton { get; private set; }
        public LinearLayout SearchContainer { get; private set; }
        public PopupWindow RVPopupWindow { get; private set; }
        public Func<string, IEnumerable<ISearchModel>> Search;

        /// <summary>
        /// The bar counts as open exactly when the text field is visible.
        /// </summary>
        private bool ToggleOn => SearchText.Visibility == ViewStates.Visible;
        
        public Action<string> OnTextChangeAction { get; set; }
        public Action<string, IEnumerable<ISearchModel>> OnSearchResultsAction { get; set; }


        public BaseSearchAdapter SearchAdapter
        {
            get => _SearchAdapter;
            set
            {
                _SearchAdapter = value;
                // The setter also attaches the adapter to the popup list, so it needs
                // RecyclerViewPopup to exist, which only holds after Initialize.
                RecyclerViewPopup.SetAdapter(value);
            }
        }

        public SearchSlideBarOverlay(Context context)
            : base(context)
        {
            Initialize(context, null);
        }

        public SearchSlideBarOverlay(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public SearchSlideBarOverlay(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        public SearchSlideBarOverlay(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.SearchSlideBarOverlay, this, true);
            // Reads the hint and microphoneHint XML attributes; with null attrs the strings come
            // back null.
            var typedArray = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.SearchSlideBarOverlay, 0, 0);
            SearchTextHint = typedArray.GetString(Resource.Styleable.SearchSlideBarOverlay_hint);
            SearchTextMicrophoneHint = typedArray.GetString(Resource.Styleable.SearchSlideBarOverlay_microphoneHint);
            SearchContainer = FindViewById<LinearLayout>(Resource.Id.SearchContainer);
            SearchButton = FindViewById<ImageView>(Resource.Id.SearchButton);
            MicrophoneButton = FindViewById<ImageView>(Resource.Id.MicrophoneButton);
            ClearTextSearchButton = FindViewById<ImageView>(Resource.Id.ClearTextSearchButton);
            SearchText = FindViewById<EditText>(Resource.Id.SearchText);
            // Must be captured before HideSearchBar below, which replaces SearchContainer's layout
            // parameters.
            OriginalSearchContainerParams = SearchContainer.LayoutParameters;

            //Make Done button work properly, because `android:inputType="text"` messes it up.
            var imeOptions = SearchText.ImeOptions;
            // ORs the no-extract-UI flag into the existing IME options, which keeps the current
            // action bits. The cast is needed because ImeOptions is typed as ImeAction.
            SearchText.ImeOptions = imeOptions | (ImeAction)ImeFlags.NoExtractUi;
            // The popup must exist before HideSearchBar, which hides RecyclerViewPopup.
            SetUpPopUpWindow();
            SetUpListeners();
            // The bar always starts collapsed.
            HideSearchBar();
        }

        /// <summary>
        /// Use this call when the search bar is not tight to any list on the page
        /// </summary>
        /// <param name="searchHint"></param>
        /// <param name="microphoneHint"></param>
        /// <param name="textChanged">This call back is needed to rebind the source on the calling parent</param>
        public void InitSearchBarInExternalList(string searchHint, string microphoneHint, Action<string> textChanged)
        {
            // Hints are only stored here; SearchTextHint reaches the EditText on the next
            // ShowSearchBar or tap on the field.
            SearchTextHint = searchHint;
            SearchTextMicrophoneHint = microphoneHint;
            OnTextChangeAction = textChanged;
            // The caller's own list shows the results, so the drop-down is closed. Text changes
            // then reach the caller only through OnTextChangeAction.
            SearchBarPopupDismiss();
        }
        /// <summary>
        /// Use this call when the search bar is tied to a popup list
        /// </summary>
        /// <param name="searchHint"></param>
        /// <param name="microphoneHint"></param>
        /// <param name="baseSearchAdapter"></param>
        public void InitSearchBarWitPopUpList(string searchHint, string microphoneHint, BaseSearchAdapter baseSearchAdapter)
        {
            SearchTextHint = searchHint;
            SearchTextMicrophoneHint = microphoneHint;
            // From here on, each text change filters through this adapter, and its items fill the
            // popup list.
            SearchAdapter = baseSearchAdapter;
        }

        public void ShowSearchBar()
        {
            SearchText.Hint = SearchTextHint;

            SearchText.Show();
            MicrophoneButton.Show();
            SearchText.RequestFocus();
            SearchText.FocusableInTouchMode = true;
            Context.ShowKeyboard(SearchText);

            // Undoes the wrap-content width that HideSearchBar applied.
            SearchContainer.LayoutParameters = OriginalSearchContainerParams;

            // The clear button is shown only for existing text, because its own handler runs only
            // when the text changes.
            if (SearchText.Text.Count() != 0)
            {
                ClearTextSearchButton.Show();
            }
            // The drop-down is shown from the end action of an otherwise empty animation on
            // SearchContainer, which defers it rather than opening it within this call.
            var runnable = new global::Java.Lang.Runnable(() =>
            {
                PopupWindowCompat.ShowAsDropDown(RVPopupWindow, SearchContainer, PopupWindowWidthMargins, PopupWindowHeightMargins, 0);
                RecyclerViewPopup.Show();
            });
            SearchContainer.Animate().WithEndAction(runnable).Start();
        }

        public void HideSearchBar()
        {
            SearchText.Hide();
            MicrophoneButton.Hide();
            ClearTextSearchButton.Hide();
            Context.HideKeyboard(SearchText);
            // Shrinks the container to its content width while keeping its original height. The
            // popup window itself is not dismissed; only its list view is hidden.
            SearchContainer.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, OriginalSearchContainerParams.Height);
            RecyclerViewPopup.Hide();
        }

        public void SearchBarPopupDismiss()
        {
            RVPopupWindow.Dismiss();
        }

        public void SearchBarPopupShow()
        {
            // Guards against showing twice; ShowAsDropDown is only called when the popup is
            // closed.
            if (RVPopupWindow != null && !RVPopupWindow.IsShowing)
            {
                PopupWindowCompat.ShowAsDropDown(RVPopupWindow, SearchContainer, PopupWindowWidthMargins, PopupWindowHeightMargins, 0);
            }
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Recomputes the popup width from the new screen width, for example after rotation,
            // using the same width minus 2 × 25 rule as SetUpPopUpWindow.
            var displayMetrics = Resources.DisplayMetrics;
            if (RVPopupWindow.IsShowing)
            {
                // A popup that is already showing is resized in place; otherwise its size is only
                // stored and applies on the next show.
                RVPopupWindow.Update(displayMetrics.WidthPixels - PopupWindowWidthMargins * 2, ViewGroup.LayoutParams.WrapContent);
            }
            else
            {
                RVPopupWindow.Width = displayMetrics.WidthPixels - PopupWindowWidthMargins * 2;
                RVPopupWindow.Height = ViewGroup.LayoutParams.WrapContent;
            }
        }

        private void SetUpPopUpWindow()
        {
            RecyclerViewPopup = new RecyclerView(Context)
            {
                LayoutParameters = new RecyclerView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
            };
            // The LinearLayoutManager gives a vertical, scrolling result list.
            RecyclerViewPopup.SetLayoutManager(new LinearLayoutManager(Context));
            RecyclerViewPopup.SetBackgroundResource(Resource.Drawable.SlideBarBorderBlack);
            var displayMetrics = Resources.DisplayMetrics;
            RVPopupWindow = new PopupWindow(RecyclerViewPopup, displayMetrics.WidthPixels - PopupWindowWidthMargins * 2, ViewGroup.LayoutParams.WrapContent)
            {
                SoftInputMode = SoftInput.AdjustResize,
                InputMethodMode = InputMethod.Needed
            };
        }

        private void SetUpListeners()
        {
            SearchText.Click += (_, args) => //we have to set hint again since it would be cleared by the list we use in  SearchBarPopupDismiss
            {
                SearchText.Hint = SearchTextHint;
            };
            SearchText.TextChanged += (object s, TextChangedEventArgs text) =>
            {
                // Shows the clear button only while there is text.
                ClearTextSearchButton.Visible(text.Text.Count() != 0);
            };
            SearchText.TextChanged += (object s, TextChangedEventArgs text) =>
            {
                // Joins the changed character sequence into a plain string.
                var searchString = string.Concat(text.Text);
                // This is null when no adapter is set, and OnSearchResultsAction then receives
                // null results. The adapter filters before both callbacks run.
                var filteredItems = SearchAdapter?.SetSearchTermsAndSearch(searchString);
                OnTextChangeAction?.Invoke(searchString);
                OnSearchResultsAction?.Invoke(searchString, filteredItems);
            };
            ClearTextSearchButton.Click += (object e, EventArgs args) =>
            {
                // Clearing fires TextChanged, which hides the clear button and reruns the search
                // with an empty string.
                SearchText.Text = string.Empty;
            };
            SearchButton.Click += (object e, EventArgs a) =>
            {
                if (ToggleOn)
                {
                    HideSearchBar();
                }
                else
                {
                    ShowSearchBar();
                }
            };
            
            // Speech results are only received when the context raises activity-result events;
            // otherwise recognition output is dropped.
            if (Context is IActivityLifeCycleEvents lifecycle)
            {
                lifecycle.OnActivityResultEvent += (_, args) =>
                {
                    if (args.RequestCode == MicroPhoneRequestCode)
                    {
                        // Cancelled or failed recognitions leave the text unchanged.
                        if (args.ResultCode == Result.Ok)
                        {
                            var matches = args.Data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                            // Takes the first recognition match; an empty list yields null.
                            // Assigning Text triggers the normal search path.
                            SearchText.Text = matches.FirstOrDefault();
                        }
                    }
                };
            }

            MicrophoneButton.AddClickHandler(() =>
            {
                // A short tap only replaces the hint, since recognition starts on long press.
                SearchText.Hint = CommonStrings.TapAndHold;
            }, delayMs: 1000);
            MicrophoneButton.AddLongClickHandler(() => //Will not work on some emulators
            {
                var activities = Context.PackageManager.QueryIntentActivities(new Intent(RecognizerIntent.ActionRecognizeSpeech), 0);
                // When no installed activity handles speech recognition, the microphone is
                // disabled with an explanatory hint and no intent is sent.
                if (activities.Count == 0)
                {
                    SearchText.Hint = CommonStrings.RecognizerNotPresent;
                    MicrophoneButton.Enable(false, 0.3f);
                    MicrophoneButton.Clickable = false;
                    return;
                }
                var speech = new Intent(RecognizerIntent.ActionRecognizeSpeech);
                // free_form is the free-form language model value of RecognizerIntent.
                speech.PutExtra(RecognizerIntent.ExtraLanguageModel, "free_form");
                speech.PutExtra(RecognizerIntent.ExtraPrompt, SearchTextMicrophoneHint);
                // Launched only from an Activity context; the result returns through the lifecycle
                // event registered above.
                if (Context is Activity activity)
                {
                    activity.StartActivityForResult(speech, MicroPhoneRequestCode);
                }
            });
        }

    }
}
