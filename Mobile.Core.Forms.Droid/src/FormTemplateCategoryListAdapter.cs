/*
 * Shows form templates grouped by category. The adapter's own items are category names, and each
 * row holds a header above a nested list of that category's templates. Every bind builds a fresh
 * FormTemplateListAdapter, passes it the click, bookmark and icon callbacks this class was given,
 * and fills it by filtering the shared Templates list by the row's name. Tapping the header folds
 * or unfolds the nested list. UpdateTempalatesList swaps in a new template list, which the next
 * bind reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Common.Droid.Decoration;
using Mobile.Core.Forms.Common;

namespace Mobile.Core.Forms.Droid
{
    public class FormTemplateCategoryListAdapter : BaseCoreListAdapter<string>
    {
        private List<CommonFormManagerTemplate> Templates { get; set; }

        private Action<CommonFormManagerTemplate> OnItemClickHandler { get; set; }

        private Action<CommonFormManagerTemplate> OnBookmarkIconClickHandler { get; set; }

        /// <summary>
        /// Maps a bookmarked flag to a drawable resource id; this class only passes it on to the
        /// nested adapters.
        /// </summary>
        private Func<bool, int> GetBookmarkIcon { get; set; }

        public FormTemplateCategoryListAdapter(Context context, List<CommonFormManagerTemplate> templates, Action<CommonFormManagerTemplate> onItemClick, Action<CommonFormManagerTemplate> onBookmarkIconClick, Func<bool, int> getBookmarkIcon) : base(context)
        {
            Templates = templates;
            OnItemClickHandler = onItemClick;
            OnBookmarkIconClickHandler = onBookmarkIconClick;
            GetBookmarkIcon = getBookmarkIcon;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as FormTemplateCategoryItemViewHolder;
            var item = Items[position];
            vh.Title.Text = item;
            vh.Header.AddClickHandler(() => HandleHeaderOnClick(vh.Recycler, vh.HeaderImage), 0);

            // A new layout manager and child adapter are made on each bind, so a recycled row
            // drops its previous category's list entirely.
            var layoutManager = new LinearLayoutManager(Context);
            vh.Recycler.SetLayoutManager(layoutManager);

            var templateListAdapter = new FormTemplateListAdapter(Context, OnItemClickHandler, OnBookmarkIconClickHandler, GetBookmarkIcon);
            // A divider decoration is added only when the nested list has none, so a recycled
            // row keeps a single one.
            if (vh.Recycler.ItemDecorationCount == 0)
                vh.Recycler.AddItemDecoration(new RecyclerViewDividerItemDecoration(Context, 1, true));
            vh.Recycler.SetAdapter(templateListAdapter);

            // Strings compare by value. For example, with templates in categories A, A and B, the
            // row named A lists the two A templates in their Templates order. A category with no
            // templates gets an empty list.
            var templatesHeader = Templates.Where(c => c.Category == item);
            templateListAdapter.SetItems(templatesHeader, x => x.TemplateFormName);
            templateListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// This only replaces the reference; nothing is redrawn until the caller notifies the
        /// adapter.
        /// </summary>
        public void UpdateTempalatesList(List<CommonFormManagerTemplate> templates)
        {
            Templates = templates;
        }

        private void HandleHeaderOnClick(RecyclerView recyclerView, AppCompatImageView imageView)
        {
            // Only Gone counts as folded, so any other visibility leads to hiding, and the arrow
            // turns down when opening and up when closing. Binding does not reset this state, so a
            // recycled row keeps the fold and arrow it had before.
            if (recyclerView.Visibility.Equals(ViewStates.Gone))
            {
                recyclerView.Visible(true);
                imageView.SetImageResource(Resource.Drawable.ic_section_arrow_down);
            }
            else
            {
                recyclerView.Visible(false);
                imageView.SetImageResource(Resource.Drawable.ic_section_arrow_up);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new FormTemplateCategoryItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FormTemplatesCategoryItem, parent, false));
        }
    }

    public class FormTemplateCategoryItemViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout Header { get; private set; }

        public AppCompatImageView HeaderImage { get; private set; }

        public TextView Title { get; private set; }

        public RecyclerView Recycler { get; private set; }

        public FormTemplateCategoryItemViewHolder(View itemView) : base(itemView)
        {
            Header = itemView.FindViewById<LinearLayout>(Resource.Id.customTemplatesHeader);
            HeaderImage = itemView.FindViewById<AppCompatImageView>(Resource.Id.customHeaderTemplatesImageView);
            Title = itemView.FindViewById<TextView>(Resource.Id.customHeaderTitle);
            Recycler = itemView.FindViewById<RecyclerView>(Resource.Id.CustomForms);
        }
    }
}
