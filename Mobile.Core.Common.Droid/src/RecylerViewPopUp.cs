/*
 * Shows a RecyclerView backed by the caller's adapter in a PopupWindow that drops down under an
 * anchor view. The constructor reads the anchor's side margins and builds the popup at once, so
 * later calls only show, hide or resize it. Width is always the screen width minus those margins;
 * height wraps the content.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;

namespace Mobile.Core.Common.Droid
{
    public class RecylerViewPopUp<T>
    {
        RecyclerView RecyclerViewPopup;
        private Context Context { get; set; }
        public PopupWindow RVPopupWindow { get; private set; }
        BaseCoreListAdapter<T> BaseGenericRecyclerViewAdapter { get; set; }
        private View AnchorView { get; set; }

        private int PopupWindowWidthMargins { get; set; }

        public RecylerViewPopUp(Context context, View anchorView, BaseCoreListAdapter<T> baseGenericRecyclerViewAdapter)
        {
            Context = context;
            AnchorView = anchorView;
            BaseGenericRecyclerViewAdapter = baseGenericRecyclerViewAdapter;

            // The anchor must use margin layout parameters, or this cast throws.
            ViewGroup.MarginLayoutParams typeListButtonMargins = (ViewGroup.MarginLayoutParams)AnchorView.LayoutParameters;
            // For an anchor with 16 px margins on each side this is 32, giving a popup 1048 px
            // wide on a 1080 px screen.
            PopupWindowWidthMargins = typeListButtonMargins.LeftMargin + typeListButtonMargins.RightMargin;
            SetUpPopUpWindow();
        }

        public void SetUpPopUpWindow()
        {
            RecyclerViewPopup = new RecyclerView(Context)
            {
                LayoutParameters = new RecyclerView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            };

            // Padding values are raw pixels, not density-independent units.
            RecyclerViewPopup.SetPadding(5, 0, 5, 0);

            RecyclerViewPopup.SetLayoutManager(new LinearLayoutManager(Context));

            RecyclerViewPopup.SetBackgroundResource(Resource.Drawable.popup_rv_background);

            var width = Context.Resources.DisplayMetrics.WidthPixels - PopupWindowWidthMargins;

            RVPopupWindow = new PopupWindow(RecyclerViewPopup, width, ViewGroup.LayoutParams.WrapContent);
            RVPopupWindow.SoftInputMode = SoftInput.AdjustResize;
            // Input method is Needed so the popup can coexist with the soft keyboard, and the
            // resize mode lets the window adjust around it.
            RVPopupWindow.InputMethodMode = InputMethod.Needed;

            RecyclerViewPopup.SetAdapter(BaseGenericRecyclerViewAdapter);
        }

        public void DisplayPopupWindow()
        {
            if (!RVPopupWindow.IsShowing)
            {
                // Anchored directly below the anchor view with zero offsets and gravity 0.
                PopupWindowCompat.ShowAsDropDown(RVPopupWindow, AnchorView, 0, 0, 0);
                RecyclerViewPopup.Show();
            }
        }

        public bool DismissPopupWindow()
        {
            // The list is hidden even when the popup is not showing.
            RecyclerViewPopup.Hide();
            if (RVPopupWindow != null && RVPopupWindow.IsShowing)
            {
                RVPopupWindow.Dismiss();
                // True only when a visible popup was actually closed.
                return true;
            }
            return false;
        }


        public void UpdatePopupWindowDimension(bool adjustHeight = false)
        {
            var displayMetrics = Context.Resources.DisplayMetrics;

            var height = WindowManagerLayoutParams.WrapContent;

            // Width is recomputed from the current screen width, e.g. after rotation; nothing
            // changes when the popup is hidden.
            if (RVPopupWindow.IsShowing)
            {
                RVPopupWindow.Update(displayMetrics.WidthPixels - PopupWindowWidthMargins, height);
            }
        }
    }
}
