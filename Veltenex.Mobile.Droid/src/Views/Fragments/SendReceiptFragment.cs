/*
 * Lets the user build a list of e-mail receivers and send a receipt. InitView looks up the views,
 * then DoBind ties them to SendReceiptViewModel, which owns the entered address, the validation
 * state, the list contents and both commands. The recycler view and the empty-state text both
 * follow IsEmpty, one hidden and the other shown, so they swap as the list empties or fills. The
 * add button has both the bound AddToListCommand and a plain Click handler that only hides the
 * keyboard, and that handler is attached and detached in the layout event overrides.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Views.Abstract;
using Mobile.Core.Mvvm.Common.Commands;
using Veltenex.Mobile.Core.ViewModels.Order.Receipt;
using Mobile.Core.Mvvm.Common.Collections;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    public class SendReceiptFragment : SMBaseClosableFragment<SendReceiptViewModel>
    {
        TextView toolbarTitleTextView;
        TextInputLayout additionalEmailInputLayout;
        Button addToListButton;
        TextView infoTextView;
        RecyclerView emailsRecyclerView;
        /// <summary>
        /// Built in InitRecyclerView from ViewModel.ItemsCollection, and DoBind later binds its
        /// Items to that same property one way.
        /// </summary>
        OrderReceiptReceiverItemsAdapter adapter;
        Button sendButton;
        TextView emailsEmptyTextView;
     
        protected override int ResourceLayoutId => Resource.Layout.fragment_send_receipt;

        protected override void SubscribeForLayoutEvents ()
        {
            // addToListButton must already be looked up here, since the handler is attached
            // straight to it.
            base.SubscribeForLayoutEvents();

            addToListButton.Click += AddToListButtonOnClick;
        }

        private void AddToListButtonOnClick (object sender, EventArgs e)
        {
            // This only dismisses the soft keyboard; adding the typed address to the list is left
            // to the AddToListCommand bound in DoBind.
            HiddenKeyboard(View);
        }

        protected override void UnsubscribeForLayoutEvents ()
        {
            base.UnsubscribeForLayoutEvents();

            // Removes the exact handler added in SubscribeForLayoutEvents, so repeated subscribe
            // and unsubscribe cycles never stack handlers.
            addToListButton.Click -= AddToListButtonOnClick;
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<SendReceiptViewModel>, SendReceiptViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
            bindingSet.Bind(additionalEmailInputLayout).For(v => v.PlaceholderText).To(vm => vm.AdditionalEmailPlaceholder);
            bindingSet.Bind(additionalEmailInputLayout).For(v => v.Hint).To(vm => vm.AdditionalEmailTitle);
            // Two-way, so typing in the EditText writes AdditionalEmail back to the view model,
            // and changes made by the view model refill the field.
            bindingSet.Bind(additionalEmailInputLayout).For(v => v.EditText.Text).To(vm => vm.AdditionalEmail).TwoWay();
            // The layout's error state follows HasValidationError, while the shown message follows
            // ValidationErrorMessage on the next line.
            bindingSet.Bind(additionalEmailInputLayout).For(v => v.ErrorEnabled).To(vm => vm.HasValidationError);
            bindingSet.Bind(additionalEmailInputLayout).For(v => v.Error).To(vm => vm.ValidationErrorMessage);
            bindingSet.Bind(addToListButton).For(v => v.BindClick()).To(vm => vm.AddToListCommand);
            bindingSet.Bind(addToListButton).For(v => v.Text).To(vm => vm.AddToListButtonTitle);

            bindingSet.Bind(infoTextView).For(v => v.Text).To(vm => vm.AddToListHintMessage);
            // IsEmpty hides the list here and shows emailsEmptyTextView below, so only one of the
            // two is on screen for a given value.
            bindingSet.Bind(emailsRecyclerView).For(v => v.BindHidden()).To(vm => vm.IsEmpty);

            bindingSet.Bind(sendButton).For(v => v.BindClick()).To(vm => vm.SendReceiptCommand);
            bindingSet.Bind(sendButton).For(v => v.Text).To(vm => vm.SendReceiptButtonTitle);

            bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
            bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);

            bindingSet.Bind(emailsEmptyTextView).For(v => v.Text).To(vm => vm.EmptyViewTitle);
            bindingSet.Bind(emailsEmptyTextView).For(v => v.BindVisible()).To(vm => vm.IsEmpty);
        }

        protected override void InitView()
        {
            // The order matters: InitRecyclerView reads ViewModel.ItemsCollection, so the view
            // model must already be set, and every lookup has to finish before DoBind uses the
            // fields.
            base.InitView();

            InitToolbarContent();
            InitRecyclerView();
            InitViewContent();
        }

        private void InitRecyclerView ()
        {
            emailsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.emailsRecyclerView);
            emailsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
            // The adapter starts with the current collection instance; the binding in DoBind then
            // keeps its Items in step with the view model.
            adapter = new OrderReceiptReceiverItemsAdapter(ViewModel.ItemsCollection);
            emailsRecyclerView.SetAdapter(adapter);
        }

        private void InitViewContent ()
        {
            additionalEmailInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.additional_email_input_layout);
            addToListButton = View.FindViewById<Button>(Resource.Id.add_to_list_button);
            infoTextView = View.FindViewById<TextView>(Resource.Id.infoTextView);
            emailsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.emailsRecyclerView);
            emailsEmptyTextView = View.FindViewById<TextView>(Resource.Id.emailsEmptyTextView);
            sendButton = View.FindViewById<Button>(Resource.Id.send_button);
        }

        private void InitToolbarContent ()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_text_view);
        }
    }
}
