/*
 * Shows one order note for creating or editing it, and ties the layout's widgets to
 * CreateOrEditOrderNoteViewModel. InitView looks up each widget and stores it in a field. DoBind
 * then binds those fields, so the bindings depend on the lookups having filled them. CanEditNote
 * switches between two sets of controls: the save button, the status dropdown and the enabled note
 * field and checkbox when it is true, or read-only status buttons when it is false. The status
 * dropdown's adapter gets its options from StatusDropdown and reports the user's pick back through
 * its selection command.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Notes;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Notes;

public class CreateOrEditOrderNoteFragment : Abstract.SMBaseClosableFragment<CreateOrEditOrderNoteViewModel>
{
    private TextView? toolbarTitleTextView;
    
    private MaterialButton? saveButton;
    private ImageButton? deleteImageButton;
    private MaterialButton? indicateHistoricalViewStatusButton;
    
    private TextView? dateTextView;
    private TextInputLayout? changeStatusInputLayout;
    private AutoCompleteTextView? changeStatusTextView;
    private MaterialButton? changeStatusHistoricalButton;
    private DropdownItemsAdapter? changeStatusDropdownItemsAdapter;
    
    private EditText? noteEditText;
    private CheckBox? printToOrderCheckBox;

    protected override int ResourceLayoutId => Resource.Layout.Order_CreateOrEditNote;

    protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<BaseFragment<CreateOrEditOrderNoteViewModel>, CreateOrEditOrderNoteViewModel> bindingSet)
    {
        base.DoBind(bindingSet);
        
        bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
        
        bindingSet.Bind(saveButton).For(v => v.BindClick()).To(vm => vm.SaveCommand);
        bindingSet.Bind(saveButton).For(v => v.Text).To(vm => vm.SaveTitle);
        // BindVisible and BindHidden on the same CanEditNote flag make controls swap. With
        // CanEditNote false, the save button and dropdown disappear, and the status buttons bound
        // with BindHidden show instead.
        bindingSet.Bind(saveButton).For(v => v.BindVisible()).To(vm => vm.CanEditNote);
        
        bindingSet.Bind(deleteImageButton).For(v => v.BindClick()).To(vm => vm.DeleteCommand);
        bindingSet.Bind(deleteImageButton).For(v => v.BindVisible()).To(vm => vm.CanDeleteNote);
        
        // This is the opposite of the save button: it is hidden while the note is editable, so the
        // plain Status text appears only for a note that cannot be edited.
        bindingSet.Bind(indicateHistoricalViewStatusButton).For(v => v.BindHidden()).To(vm => vm.CanEditNote);
        bindingSet.Bind(indicateHistoricalViewStatusButton).For(v => v.Text).To(vm => vm.Status);

        bindingSet.Bind(changeStatusInputLayout).For(v => v.BindVisible()).To(vm => vm.CanEditNote);
        // The editable and the read-only status views both show StatusDropdown.SelectedOption, and
        // CanEditNote decides which one is visible.
        bindingSet.Bind(changeStatusTextView).For(v => v.Text).To(vm => vm.StatusDropdown.SelectedOption);
        bindingSet.Bind(changeStatusTextView).For(v => v.BindVisible()).To(vm => vm.CanEditNote);
        bindingSet.Bind(changeStatusHistoricalButton).For(v => v.Text).To(vm => vm.StatusDropdown.SelectedOption);
        bindingSet.Bind(changeStatusHistoricalButton).For(v => v.BindHidden()).To(vm => vm.CanEditNote);

        // The binding is two-way, so typed text is written back to Text. The Enabled binding below
        // locks the field when the note cannot be edited.
        bindingSet.Bind(noteEditText).For(v => v.Text).To(vm => vm.Text).TwoWay();
        bindingSet.Bind(noteEditText).For(v => v.Enabled).To(vm => vm.CanEditNote);
        bindingSet.Bind(noteEditText).For(v => v.Hint).To(vm => vm.NotePlaceholderText);
        
        bindingSet.Bind(dateTextView).For(v => v.Text).To(vm => vm.Date);

        // The binding is two-way, so toggling the box updates PrintNoteInOrder. The box is
        // disabled with the other inputs when editing is not allowed.
        bindingSet.Bind(printToOrderCheckBox).For(v => v.Checked).To(vm => vm.PrintNoteInOrder).TwoWay();
        bindingSet.Bind(printToOrderCheckBox).For(v => v.Text).To(vm => vm.PrintNoteTitle);
        bindingSet.Bind(printToOrderCheckBox).For(v => v.Enabled).To(vm => vm.CanEditNote);
        
        // Options flow one way, from StatusDropdown into the adapter. User picks go back only
        // through SelectionChangedCommand.
        bindingSet.Bind(changeStatusDropdownItemsAdapter).For(v => v.Items).To(vm => vm.StatusDropdown).OneWay();
        bindingSet.Bind(changeStatusDropdownItemsAdapter).For(v => v.SelectionChangedCommand).To(vm => vm.StatusDropdown.SelectionChangedCommand);
    }

    protected override void InitView()
    {
        base.InitView();
        
        // The three lookups fill separate fields, so their order among themselves does not matter.
        InitToolbarContent();
        InitViewContent();
        InitChangeStatusTextView();
    }
    
    private void InitViewContent()
    {
        dateTextView = View.FindViewById<TextView>(Resource.Id.createOrEditOrderNoteDateTextView);

        noteEditText = View.FindViewById<EditText>(Resource.Id.noteEditText);
        // The raw input type ClassText lacks the multi-line flag, so the keyboard can offer the
        // Done action set here instead of an Enter key. SetRawInputType leaves the view's own
        // display settings unchanged.
        noteEditText!.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
        noteEditText!.SetRawInputType(Android.Text.InputTypes.ClassText);

        printToOrderCheckBox = View.FindViewById<CheckBox>(Resource.Id.printOnOrderCheck);
    }
    
    private void InitToolbarContent()
    {
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.titleBarText);
        
        // The save button is searched in the toolbar, not the fragment view. The null-conditional
        // leaves it null when Toolbar is null.
        saveButton = Toolbar?.FindViewById<MaterialButton>(Resource.Id.titleSaveButton);
        deleteImageButton = View.FindViewById<ImageButton>(Resource.Id.createOrEditOrderNoteDeleteImageButton);
        indicateHistoricalViewStatusButton =
            View.FindViewById<MaterialButton>(Resource.Id.createOrEditOrderNoteStatusHistoricalMaterialButton);
    }

    private void InitChangeStatusTextView()
    {
        changeStatusInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.createOrEditOrderNoteStatusMaterialTextInputLayout);
        changeStatusTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.createOrEditOrderNoteStatusAutoCompleteTextView);
        
        // The adapter comes from the auto-complete view itself, so the Items and
        // SelectionChangedCommand bindings in DoBind drive the list this view shows. The ! assumes
        // the view exists in the layout.
        changeStatusDropdownItemsAdapter = changeStatusTextView!.GetDropdownItemsAdapter();
        
        changeStatusHistoricalButton = 
            View.FindViewById<MaterialButton>(Resource.Id.createOrEditOrderNoteStatusSelectionMaterialButton);
    }
}
