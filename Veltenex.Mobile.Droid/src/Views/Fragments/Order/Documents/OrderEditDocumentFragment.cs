/*
 * Shows the edit screen for a document. InitView finds the toolbar title, thumbnail, warning card,
 * file name and type inputs, save button and the two system-link panels, and stores them in
 * fields. DoBind connects those fields to view model properties and commands, so the views must be
 * found before binding runs. Navigation passes every route to the base class first. The route for
 * attaching a system additionally opens a system picker as a closable fragment.
 */
using Android.Widget;
using AndroidX.CardView.Widget;
using Google.Android.Material.TextField;
using ImageView = Android.Widget.ImageView;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Converters;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Documents
{
    public class OrderEditDocumentFragment : SMBaseClosableFragment<OrderEditDocumentViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_edit_document;

        private TextView toolbarTitleTextView;
        private ImageView documentTypeImageView;
        private CardView warningCardView;
        private TextView warningTextView;
        private TextInputLayout fileNameInputLayout;
        private TextInputLayout documentTypeInputLayout;
        private AutoCompleteTextView documentTypeDropdownTextView;
        private Button saveOrAttachButton;
        private DropdownItemsAdapter documentTypeDropdownItemsAdapter;
        private LinearLayout linkSystemLayout;
        private TextView linkSystemTitleTextView;
        private TextView linkSystemDescriptionTextView;
        private Button viewSystemsButton;
        private LinearLayout linkedSystemLayout;
        private TextView linkedSystemTitleTextView;
        private TextView linkedSystemDescriptionTextView;
        private Button removeSystemButton;

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            // The base class sees every route before the switch does, unlike the order creation
            // fragments, which forward only the scanner route.
            base.OnNavigateRequested(navigationRoute, navigationParam);

            switch (navigationRoute)
            {
                case NavigationRoutes.AttachSystemToDocumentPopup:
                    var fragmentNavigateTo = new OrderDocumentSystemPickerFragment();
                    NavigateToClosableFragment(fragmentNavigateTo, navigationParam);
                    break;
            }
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderEditDocumentViewModel>, OrderEditDocumentViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(toolbarTitleTextView)
               .For(v => v.Text).To(vm => vm.Title);
            
            bindingSet.Bind(documentTypeImageView)
               .For(v => v.BindBitmap()).To(vm => vm.Type).WithConversion(new DocumentTypeToThumbnailConverter(), ViewModel.Param.NewFileLocalPath);

            // The warning card is shown only while HasError is true. Its text comes from
            // ErrorText.
            bindingSet.Bind(warningCardView)
               .For(v => v.BindVisible()).To(vm => vm.HasError);

            bindingSet.Bind(warningTextView)
               .For(v => v.Text).To(vm => vm.ErrorText);

            bindingSet.Bind(fileNameInputLayout)
               .For(v => v.Hint).To(vm => vm.FileNameTitle);
            
            // This binding is two-way, so text typed into the file name field is written back to
            // FileName.
            bindingSet.Bind(fileNameInputLayout)
               .For(v => v.EditText.Text).To(vm => vm.FileName).TwoWay();

            bindingSet.Bind(documentTypeInputLayout)
               .For(v => v.Hint).To(vm => vm.DocumentTypeTitle);

            // The type field only displays the dropdown's SelectedOption. A choice is made through
            // the adapter's SelectionChangedCommand bound below.
            bindingSet.Bind(documentTypeInputLayout)
               .For(v => v.EditText.Text).To(vm => vm.DocumentTypesDropdown.SelectedOption);

            bindingSet.Bind(saveOrAttachButton)
               .For(v => v.Text).To(vm => vm.SaveButtonTitle);

            bindingSet.Bind(saveOrAttachButton)
               .For(v => v.BindClick()).To(vm => vm.SaveButtonCommand);

            // The adapter's items come from the dropdown model one way. Changes made in the
            // adapter are not pushed back.
            bindingSet.Bind(documentTypeDropdownItemsAdapter)
               .For(v => v.Items).To(vm => vm.DocumentTypesDropdown).OneWay();

            bindingSet.Bind(documentTypeDropdownItemsAdapter)
               .For(v => v.SelectionChangedCommand).To(vm => vm.DocumentTypesDropdown.SelectionChangedCommand);

            // Both panels are driven by IsSystemLinked, one through BindHidden and the other
            // through BindVisible. The prompt to link a system and the linked-system details
            // therefore switch together when the flag changes.
            bindingSet.Bind(linkSystemLayout)
               .For(v => v.BindHidden()).To(vm => vm.IsSystemLinked);

            bindingSet.Bind(linkSystemTitleTextView)
               .For(v => v.Text).To(vm => vm.LinkSystemTitle);

            bindingSet.Bind(linkSystemDescriptionTextView)
               .For(v => v.Text).To(vm => vm.LinkSystemDescription);

            // View Systems and Remove System each run a view model command. Their labels are bound
            // separately, so the button text can change independently.
            bindingSet.Bind(viewSystemsButton)
               .For(v => v.BindClick()).To(vm => vm.ViewSystemsCommand);

            bindingSet.Bind(viewSystemsButton)
               .For(v => v.Text).To(vm => vm.ViewSystemsButtonText);

            bindingSet.Bind(linkedSystemLayout)
               .For(v => v.BindVisible()).To(vm => vm.IsSystemLinked);

            bindingSet.Bind(linkedSystemTitleTextView)
               .For(v => v.Text).To(vm => vm.SystemLinkedTitle);

            bindingSet.Bind(linkedSystemDescriptionTextView)
               .For(v => v.Text).To(vm => vm.LinkedSystemDescription);

            bindingSet.Bind(removeSystemButton)
               .For(v => v.BindClick()).To(vm => vm.RemoveSystemCommand);

            bindingSet.Bind(removeSystemButton)
               .For(v => v.Text).To(vm => vm.RemoveSystemButtonText);
        }

        protected override void InitView()
        {
            // The base view setup runs first, then the toolbar title and the content views are
            // found.
            base.InitView();

            InitToolbarContent();
            InitViewContent();
        }

        /// <summary>
        /// Finds the thumbnail, warning and file name views and the save button here. The document
        /// type input and the system-link panels are handled by their own helpers.
        /// </summary>
        private void InitViewContent()
        {
            documentTypeImageView = View.FindViewById<ImageView>(Resource.Id.fragment_edit_file_image_view);
            warningCardView = View.FindViewById<CardView>(Resource.Id.alert_card_view);
            warningTextView = View.FindViewById<TextView>(Resource.Id.alert_text_view);
            fileNameInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.fragment_edit_file_name_input_layout);
            saveOrAttachButton = View.FindViewById<Button>(Resource.Id.fragment_save_or_attach_button);

            InitDocumentTypeInputLayout();
            InitLinkSystemLayout();
        }

        private void InitLinkSystemLayout()
        {
            linkSystemLayout = View.FindViewById<LinearLayout>(Resource.Id.link_system_add_warning_main_layout);
            linkSystemTitleTextView = View.FindViewById<TextView>(Resource.Id.link_system_add_warning_title_text_view);
            linkSystemDescriptionTextView = View.FindViewById<TextView>(Resource.Id.link_system_add_warning_description_text_view);
            viewSystemsButton = View.FindViewById<Button>(Resource.Id.fragment_view_systems_button);
            linkedSystemLayout = View.FindViewById<LinearLayout>(Resource.Id.system_linked_to_document_main_layout);
            linkedSystemTitleTextView = View.FindViewById<TextView>(Resource.Id.system_linked_to_document_title_text_view);
            linkedSystemDescriptionTextView = View.FindViewById<TextView>(Resource.Id.system_linked_to_document_description_text_view);
            removeSystemButton = View.FindViewById<Button>(Resource.Id.fragment_remove_system_button);
        }

        private void InitDocumentTypeInputLayout()
        {
            documentTypeInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.input_edit_document_type);
            documentTypeDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.autocomplete_txt);
            // The adapter is taken from the AutoCompleteTextView itself, so the item and selection
            // bindings above drive that view's dropdown list.
            documentTypeDropdownItemsAdapter = documentTypeDropdownTextView.GetDropdownItemsAdapter();
        }

        private void InitToolbarContent()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_text_view);
        }
    }
}
