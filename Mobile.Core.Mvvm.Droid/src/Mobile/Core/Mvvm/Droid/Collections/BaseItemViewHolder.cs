/*
 * Base RecyclerView row that owns a binding context. The typed ViewModel is a view of
 * BindingContext, rebinding replaces the whole binding set, and taps on the row go to the
 * adapter's actions along with the current view model.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Droid.Bindings;

namespace Mobile.Core.Mvvm.Droid.Collections
{
    /// <summary>
    /// Row holder bound to an item view model. The adapter sets BindingContext and then calls
    /// BindingContextChanged, which rebinds the row (the previous binding set is disposed).
    /// </summary>
    public abstract class BaseItemViewHolder<TViewModel> : RecyclerView.ViewHolder, IBaseMvvmViewHolder, IBindingContextOwner<TViewModel>
        where TViewModel : class
    {
        private BindingDescriptionSet<BaseItemViewHolder<TViewModel>, TViewModel> bindingDescriptionSet;

        protected BaseItemViewHolder(View itemView) : base(itemView)
        {
        }

        public IBindingContext BindingContext { get; set; }

        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            // A view model that does not implement IBindingContext is stored as null, and reading
            // ViewModel gives null when the context is not a TViewModel.
            set => BindingContext = value as IBindingContext;
        }

        public Action<object> ClickAction { get; set; }

        public Action<object> LongClickAction { get; set; }

        public void BindingContextChanged()
        {
            bindingDescriptionSet?.Dispose();
            // ViewModelCreated runs after the old bindings are gone and before the new ones are
            // declared, so derived holders can prepare for the new view model there.
            ViewModelCreated();
            bindingDescriptionSet = new BindingDescriptionSet<BaseItemViewHolder<TViewModel>, TViewModel>(this);
            DoBind(bindingDescriptionSet);
            // Apply runs only after DoBind has filled the set.
            bindingDescriptionSet.Apply();
        }

        /// <summary>
        /// Click and long click on the row run ClickAction / LongClickAction with the view model.
        /// </summary>
        public virtual void SubscribeForLayoutEvents()
        {
            // Pair each call with UnsubscribeForLayoutEvents, which removes these same two
            // handlers.
            ItemView.Click += OnItemViewClick;
            ItemView.LongClick += OnItemViewLongClick;
        }

        public virtual void UnsubscribeForLayoutEvents()
        {
            ItemView.Click -= OnItemViewClick;
            ItemView.LongClick -= OnItemViewLongClick;
        }

        protected virtual void ViewModelCreated()
        {
        }

        protected virtual void DoBind(BindingDescriptionSet<BaseItemViewHolder<TViewModel>, TViewModel> bindingSet)
        {
        }

        private void OnItemViewClick(object sender, EventArgs e)
        {
            ClickAction?.Invoke(ViewModel);
        }

        private void OnItemViewLongClick(object sender, View.LongClickEventArgs e)
        {
            // The long press is marked handled only when an action is set; without one it counts
            // as unhandled.
            e.Handled = LongClickAction != null;
            LongClickAction?.Invoke(ViewModel);
        }
    }
}
