/*
 * Lists form templates as rows with a title, an offline note, a bookmark icon and a card capture
 * icon. It reports row taps and bookmark taps through the handlers given to its constructor. The
 * strings come from IFormsStrings, resolved through the TinyIoC container when the adapter is
 * created. The GetBookmarkIcon callback picks the bookmark icon from the item's IsBookmarked flag.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using TinyIoC;

namespace Mobile.Core.Forms.Droid
{
    public class FormTemplateListAdapter : BaseCoreListAdapter<CommonFormManagerTemplate>
    {
        private Action<CommonFormManagerTemplate> OnItemClickHandler { get; set; }

        private Action<CommonFormManagerTemplate> OnBookmarkIconClickHandler { get; set; }

        private Func<bool, int> GetBookmarkIcon { get; set; }

        /// <summary>
        /// This is resolved in a field initializer, which runs before the constructor body, so
        /// IFormsStrings has to be resolvable from the container whenever an instance is made.
        /// </summary>
        private readonly IFormsStrings FormsStrings = TinyIoCContainer.Current.Resolve<IFormsStrings>();

        public FormTemplateListAdapter(Context context, Action<CommonFormManagerTemplate> onItemClick, Action<CommonFormManagerTemplate> onBookmarkIconClick, Func<bool, int> getBookmarkIcon) : base(context)
        {
            OnItemClickHandler = onItemClick;
            OnBookmarkIconClickHandler = onBookmarkIconClick;
            GetBookmarkIcon = getBookmarkIcon;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as FormTemplateItemViewHolder;
            var item = Items[position];
            vh.Title.Text = item.TemplateFormName;
            vh.Subtitle.Text = item.IsAvailableOffline ? FormsStrings.TemplateAvailableOffline : string.Empty;

            // Visibility follows the text, not the flag, so an offline template still hides the
            // subtitle if TemplateAvailableOffline is empty.
            if (!string.IsNullOrEmpty(vh.Subtitle.Text))
            {
                vh.Subtitle.Show();
            }
            else
            {
                vh.Subtitle.Hide();
            }

            // The icon is shown and re-imaged on every bind, so a recycled holder never keeps the
            // previous row's bookmark state.
            vh.Favorites.Show();
            vh.Favorites.SetImageResource(GetBookmarkIcon.Invoke(item.IsBookmarked));

            vh.ItemView.AddClickHandler(() => OnItemClick(position, holder), 1000);
            vh.Favorites.AddClickHandler(() => OnBookmarkIconClick(position, vh), 100);

            if (item.IsCardCaptureEnabled)
            {
                vh.CardCaptureIcon.Show();
            }
            else
            {
                vh.CardCaptureIcon.Hide();
            }
        }

        /// <summary>
        /// Flips IsBookmarked on the item itself and swaps the icon on this holder directly,
        /// without a redraw. It then passes the already updated item to the handler, so a
        /// bookmarked template, for example, is unbookmarked before the handler sees it.
        /// </summary>
        protected void OnBookmarkIconClick(int position, FormTemplateItemViewHolder viewHolder)
        {
            var item = Items[position];
            item.IsBookmarked = !item.IsBookmarked;
            viewHolder.Favorites.SetImageResource(GetBookmarkIcon.Invoke(item.IsBookmarked));
            OnBookmarkIconClickHandler?.Invoke(item);
        }

        /// <summary>
        /// Looks the template up by the position captured at bind time.
        /// </summary>
        protected void OnItemClick(int position, RecyclerView.ViewHolder holder)
        {
            var item = Items[position];
            OnItemClickHandler?.Invoke(item);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new FormTemplateItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FormTemplatesItem, parent, false));
        }
    }

    public class FormTemplateItemViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Favorites { get; private set; }

        public TextView Title { get; private set; }

        public TextView Subtitle { get; private set; }

        public ImageView CardCaptureIcon { get; private set; }

        public FormTemplateItemViewHolder(View itemView) : base(itemView)
        {
            Favorites = itemView.FindViewById<ImageView>(Resource.Id.FavoriteImage);
            Title = itemView.FindViewById<TextView>(Resource.Id.Title);
            Subtitle = itemView.FindViewById<TextView>(Resource.Id.SubTitle);
            CardCaptureIcon = itemView.FindViewById<ImageView>(Resource.Id.CardCapture);
        }
    }
}
