/*
 * Shows a checkable list of name-and-email rows and keeps the checked ones in SelectedItems. Rows
 * enter through AddNewItem, which checks them by default. Each bind draws the checkbox from
 * membership in SelectedItems. A checkbox tap and a row tap both go through OnClick, which updates
 * the list, fires the parameterless callback and redraws. ResetEmailList unchecks everything but
 * keeps the rows.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;

namespace Mobile.Core.Forms.Droid
{
    public class ContactEmailViewModel
    {
        public string Name;

        public string Email;
    }

    public class EmailSelectionAdapter : BaseCoreListAdapter<ContactEmailViewModel>
    {
        /// <summary>
        /// Membership is tested with List.Contains, and ContactEmailViewModel does not override
        /// Equals, so an entry counts as selected only when it is the same instance as the row's
        /// item. An entry with an equal name and email does not count.
        /// </summary>
        public List<ContactEmailViewModel> SelectedItems { get; set; }

        private Action OnItemClick { get; set; }

        public EmailSelectionAdapter(Context context, Action onItemClick) : base(context)
        {
            SelectedItems = new List<ContactEmailViewModel>();
            OnItemClick = onItemClick;
        }

        /// <summary>
        /// There is no duplicate check: passing the same instance twice gives two rows and two
        /// entries in SelectedItems. With selected true, the callback fires before the redraw.
        /// </summary>
        public void AddNewItem(ContactEmailViewModel item, bool selected = true)
        {
            Items.Add(item);
            if (selected)
            {
                SelectedItems.Add(item);
                OnItemClick?.Invoke();
            }
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ContactSelectorItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FormCompleteEmailItem, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ContactSelectorItemViewHolder;
            var item = Items[position];
            var selected = SelectedItems.Contains(item);

            // The else branch is needed because a recycled holder may still show a previous row's
            // name.
            if (!item.Name.IsEmpty())
            {
                vh.Name.Text = item.Name;
                vh.Name.Visible(true);
            }
            else
            {
                vh.Name.Visible(false);
            }

            vh.ContactEmail.Text = item.Email;
            vh.ContactSelect.Checked = selected;
            vh.ContactSelect.AddClickHandler(() => OnClick(vh), 1000);
            vh.ItemView.AddClickHandler(() => OnRowClick(vh), 100);
        }

        /// <summary>
        /// The checkbox is flipped first because OnClick decides between add and remove from its
        /// new Checked state.
        /// </summary>
        private void OnRowClick(ContactSelectorItemViewHolder holder)
        {
            holder.ContactSelect.Checked = !holder.ContactSelect.Checked;
            OnClick(holder);
        }

        private void OnClick(ContactSelectorItemViewHolder holder)
        {
            if (holder.ContactSelect.Checked)
            {
                // BindingAdapterPosition is read at click time, so the item matches the row's
                // current place rather than the place it had when bound.
                SelectedItems.Add(Items[holder.BindingAdapterPosition]);
            }
            else
            {
                // Remove drops only the first occurrence of the instance, which matters when
                // AddNewItem was given the same instance twice.
                SelectedItems.Remove(Items[holder.BindingAdapterPosition]);
            }
            OnItemClick?.Invoke();
            NotifyDataSetChanged();
        }

        public void ResetEmailList()
        {
            SelectedItems.Clear();
            NotifyDataSetChanged();
        }
    }

    public class ContactSelectorItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView Name { get; private set; }

        public TextView ContactEmail { get; private set; }

        public CheckBox ContactSelect { get; private set; }

        public ContactSelectorItemViewHolder(View itemView) : base(itemView)
        {
            Name = itemView.FindViewById<TextView>(Resource.Id.ContactName);
            ContactEmail = itemView.FindViewById<TextView>(Resource.Id.ContactEmail);
            ContactSelect = itemView.FindViewById<CheckBox>(Resource.Id.ContactSelect);
        }
    }
}
