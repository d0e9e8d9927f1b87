/*
 * Adds swipe-to-reveal buttons to a RecyclerView: rows can only be swiped left, and while a row
 * slides, its buttons are drawn in the space it uncovers. Buttons are built lazily for each
 * adapter position and cached in buttonsBuffer. OnSwiped records which row is open, and the next
 * touch on the list is passed to that row's buttons, after which the row is closed. Closing a row
 * means queueing its position and having the adapter redraw it, which RecoverSwipedItem does for
 * every queued position.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Math = System.Math;

namespace Mobile.Core.Mvvm.Droid.Utils
{
    public abstract class
        SwipeHelper : ItemTouchHelper.SimpleCallback, View.IOnTouchListener
    {
        /// <summary>
        /// Cache of buttons by adapter position, filled on the first swipe draw for that position
        /// and never cleared here.
        /// </summary>
        private readonly Dictionary<int, List<UnderlayButton>> buttonsBuffer;
        private readonly LinkedList<int> recoverQueue;
        private readonly RecyclerView recyclerView;
        /// <summary>
        /// Adapter position of the open row, or -1 when no row is open.
        /// </summary>
        private int swipedPosition;

        public SwipeHelper(RecyclerView recyclerView) : base(0, ItemTouchHelper.Left)
        {
            this.recyclerView = recyclerView;
            buttonsBuffer = new Dictionary<int, List<UnderlayButton>>();
            recoverQueue = new LinkedList<int>();
            swipedPosition = -1;
            // Takes over the list's touch listener so that taps can reach the drawn buttons.
            this.recyclerView.SetOnTouchListener(this);
        }

        public abstract List<UnderlayButton> InstantiateUnderlayButton(int position);

        bool View.IOnTouchListener.OnTouch(View v, MotionEvent e)
        {
            if (swipedPosition < 0)
                return false;
            buttonsBuffer[swipedPosition].ForEach(ub => { ub.Handle(e); });
            if (!recoverQueue.Contains(swipedPosition))
                recoverQueue.AddLast(swipedPosition);
            swipedPosition = -1;
            RecoverSwipedItem();
            // Returning true consumes the event once a row was open, so the list does not also
            // handle it.
            return true;
        }

        private void RecoverSwipedItem()
        {
            while (recoverQueue.Count != 0)
            {
                int pos = recoverQueue.First.Value;
                recoverQueue.RemoveFirst();
                recyclerView.GetAdapter()?.NotifyItemChanged(pos);
            }
        }

        private void DrawButtons(Canvas canvas, List<UnderlayButton> buttons, View itemView, float dX)
        {
            int right = itemView.Right;
            double totalIntrinsicWidth = 0;
            buttons.ForEach(b => { totalIntrinsicWidth += b.IntrinsicWidth; });
            buttons.ForEach(button =>
            {
                // Each button gets a share of the revealed width in proportion to its intrinsic
                // width, laid out right to left: with widths 120 and 80 and dX -100, the first
                // spans the rightmost 60 pixels and the second the 40 pixels before it.
                double width = button.IntrinsicWidth / totalIntrinsicWidth * Math.Abs(dX);
                double left = right - width;
                button.Draw(canvas, new RectF((float) left, itemView.Top, right, itemView.Bottom));
                right = (int) left;
            });
        }

        public override void OnChildDraw(Canvas c, RecyclerView recyclerView,
            RecyclerView.ViewHolder viewHolder, float dX, float dY,
            int actionState, bool isCurrentlyActive)
        {
            int pos = viewHolder.BindingAdapterPosition;
            float dXCrossFade = dX;
            View itemView = viewHolder.ItemView;
            if (actionState == ItemTouchHelper.ActionStateSwipe)
            {
                if (dX < 0)
                {
                    if (!buttonsBuffer.ContainsKey(pos))
                    {
                        buttonsBuffer[pos] = InstantiateUnderlayButton(pos);
                    }

                    if (buttonsBuffer[pos] == null)
                        return;
                    List<UnderlayButton> buttons = buttonsBuffer[pos];
                    if (!buttons.Any())
                        return;
                    float totalIntrinsicWidth = 0;
                    buttons.ForEach(b => { totalIntrinsicWidth += b.IntrinsicWidth; });

                    // Clamps the slide so the row stops once all buttons are fully shown: with a
                    // total width of 200, a dX of -300 becomes -200.
                    dXCrossFade = Math.Max(-totalIntrinsicWidth, dX);
                    DrawButtons(c, buttons, itemView, dXCrossFade);
                }
            }

            base.OnChildDraw(c, recyclerView, viewHolder, dXCrossFade, dY, actionState, isCurrentlyActive);
        }

        public override bool OnMove(RecyclerView p0, RecyclerView.ViewHolder p1, RecyclerView.ViewHolder p2)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder p0, int p1)
        {
            int pos = p0.BindingAdapterPosition;

            if (swipedPosition != pos)
                recoverQueue.AddLast(swipedPosition);
            swipedPosition = pos;
            RecoverSwipedItem();
        }
    }
}
