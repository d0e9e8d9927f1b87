/*
 * Concrete swipe helper that reveals one button, with fixed text and a background colour resource,
 * under each row swiped left. When that button is tapped, it passes the row's adapter position to
 * a caller-supplied action.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace Mobile.Core.Mvvm.Droid.Utils
{
    public class SimpleSwipeHelper : SwipeHelper, IUnderlayButtonClickListener
    {
        private readonly Context context;
        private readonly string text;
        private readonly int bgColorRes;
        private readonly Action<int> clickAction;

        public SimpleSwipeHelper(Context context, RecyclerView recyclerView, string text, int bgColorRes,
            Action<int> clickAction) : base(recyclerView)
        {
            this.context = context;
            this.text = text;
            this.bgColorRes = bgColorRes;
            this.clickAction = clickAction;
        }

        public override List<UnderlayButton> InstantiateUnderlayButton(int position)
        {
            // The helper itself is the click listener, so UnderlayButton.Handle ends in OnClick
            // below; the text size of 14 is scaled by screen density inside the button.
            return new List<UnderlayButton>
            {
                new UnderlayButton(context, text, 14f, bgColorRes, position, this)
            };
        }

        public void OnClick(int position)
        {
            clickAction?.Invoke(position);
        }
    }
}
