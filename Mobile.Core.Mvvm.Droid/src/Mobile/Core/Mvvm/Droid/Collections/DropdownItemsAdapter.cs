/*
 * Keeps the ArrayAdapter's strings in step with a DropdownItemsCollection. Setting Items moves the
 * CollectionChanged subscription to the new collection and refills the list at once, and each
 * later change clears and refills it. GetView tags every row with its position, so one click
 * handler can pass that position to SelectionChangedCommand before the dismiss callback closes the
 * dropdown.
 */
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Common.Collections;

namespace Mobile.Core.Mvvm.Droid.Collections
{
    /// <summary>
    /// Shows the options of a dropdown collection in an AutoCompleteTextView. A tap on a row runs
    /// SelectionChangedCommand with its position and closes the dropdown.
    /// </summary>
    public class DropdownItemsAdapter : ArrayAdapter<string>
    {
        private readonly Action dismissDropDown;
        private DropdownItemsCollection items;

        public DropdownItemsAdapter(Context context, int itemLayoutResId, Action dismissDropDown)
            : base(context, itemLayoutResId, new List<string>())
        {
            this.dismissDropDown = dismissDropDown;
        }

        public ICommand SelectionChangedCommand { get; set; }

        public DropdownItemsCollection Items
        {
            get => items;
            set
            {
                if (items != null)
                {
                    items.CollectionChanged -= OnItemsChanged;
                }

                items = value;
                if (items != null)
                {
                    items.CollectionChanged += OnItemsChanged;
                }

                // Passes null arguments, which OnItemsChanged ignores; it rebuilds from the new
                // items, or leaves the list empty when they are null.
                OnItemsChanged(null, null);
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            // A recycled row already has the handler, so it is removed first. This keeps one
            // subscription per view and runs the command once per tap.
            view.Click -= OnRowClick;
            view.Click += OnRowClick;
            // The tag is rewritten on every bind because a recycled view may now show another
            // position.
            view.Tag = position;
            return view;
        }

        private void OnRowClick(object sender, EventArgs e)
        {
            var position = (int)((View)sender).Tag;
            if (SelectionChangedCommand?.CanExecute(position) == true)
            {
                SelectionChangedCommand.Execute(position);
            }

            dismissDropDown?.Invoke();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Clear();
            if (items != null)
            {
                AddAll(items.ToList());
            }
        }
    }
}
