/*
 * Shows chosen employees with checkboxes and lets the user uncheck and recheck them without
 * removing the rows. AddNewItem appends an employee once and selects it. Checkbox and row taps
 * update SelectedItems and report through OnCollectionChangedAction. ClearItems empties the
 * selection before the rows.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common;

namespace Mobile.Core.Forms.Droid
{
    public class EmployeeSelectedAdapter : BaseCoreListAdapter<CommonFormEmployee>
    {
        public Action OnCollectionChangedAction { get; }

        public IList<CommonFormEmployee> SelectedItems { get; }

        /// <summary>
        /// Creates Items on first use and skips an employee already in Items. A repeat add
        /// therefore neither duplicates the row nor re-selects an employee the user unchecked. It
        /// does not call OnCollectionChangedAction.
        /// </summary>
        public void AddNewItem(CommonFormEmployee item)
        {
            if (Items == null)
            {
                Items = new List<CommonFormEmployee>();
            }

            if (!Items.Contains(item))
            {
                Items.Add(item);
                SelectedItems.Add(item);
                NotifyDataSetChanged();
            }

        }

        public EmployeeSelectedAdapter(Context context, Action onCollectionChangedAction) : base(context)
        {
            OnCollectionChangedAction = onCollectionChangedAction;
            SelectedItems = new List<CommonFormEmployee>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ContactSelectorItemViewHolder;
            var item = Items[position];
            vh.Name.Text = item.Name;
            vh.ContactEmail.Text = item.Email;
            vh.ContactSelect.Checked = SelectedItems.Contains(item);
            vh.ItemView.AddClickHandler(() => OnItemClick(vh), 100);
            vh.ContactSelect.AddClickHandler(() => OnContactSelectClick(vh), 100);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ContactSelectorItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FormCompleteEmailItem, parent, false));
        }

        /// <summary>
        /// No redraw is requested here, because the tapped checkbox already shows the new state
        /// that decides add or remove.
        /// </summary>
        private void OnContactSelectClick(ContactSelectorItemViewHolder viewHolder)
        {
            var item = Items[viewHolder.BindingAdapterPosition];
            if (viewHolder.ContactSelect.Checked)
            {
                SelectedItems.Add(item);
            }
            else
            {
                SelectedItems.Remove(item);
            }
            OnCollectionChangedAction?.Invoke();
        }

        /// <summary>
        /// A row tap flips the checkbox first so that OnContactSelectClick sees the new state.
        /// </summary>
        private void OnItemClick(ContactSelectorItemViewHolder viewHolder)
        {
            viewHolder.ContactSelect.Checked = !viewHolder.ContactSelect.Checked;
            OnContactSelectClick(viewHolder);
        }

        /// <summary>
        /// The selection is cleared before the base class clears the rows, so no selected entries
        /// outlive their rows.
        /// </summary>
        public override void ClearItems()
        {
            ClearSelection();
            base.ClearItems();
        }

        public void ClearSelection()
        {
            SelectedItems.Clear();
            NotifyDataSetChanged();
        }
    }
}
