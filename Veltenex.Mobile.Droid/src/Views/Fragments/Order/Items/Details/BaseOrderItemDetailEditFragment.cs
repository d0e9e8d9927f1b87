/*
 * Binds an order item edit screen's save and delete toolbar buttons and its system and job
 * dropdowns to a BaseOrderItemDetailEditViewModel, on top of the bindings of the short-detail base
 * fragment. DoBind runs the base bindings first, then DoToolbarBind, then the system and job
 * dropdown bindings. InitToolbarContent looks the buttons up in the toolbar and has to run before
 * DoToolbarBind for the button bindings to have a target.
 */
using Android.Widget;
using CommunityToolkit.Mvvm.Input;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details
{
    public abstract class BaseOrderItemDetailEditFragment<T>: BaseOrderItemShortDetailEditFragment<T> where T: BaseOrderItemDetailEditViewModel
    {
        /// <summary>
        /// Both buttons start null and are set only by InitToolbarContent.
        /// </summary>
        protected MaterialButton? saveButton = null;
        protected ImageButton? deleteButton = null;
        
        /// <summary>
        /// For each dropdown, the layout shows the hint and the chosen text, while the adapter
        /// supplies the options and reports what the user picks.
        /// </summary>
        protected TextInputLayout? systemInputLayout = null;
        protected AutoCompleteTextView? systemDropdownTextView = null;
        protected DropdownItemsAdapter? systemDropdownItemsAdapter = null;
        
        protected TextInputLayout? jobInputLayout = null;
        protected AutoCompleteTextView? jobDropdownTextView = null;
        protected DropdownItemsAdapter? jobDropdownItemsAdapter = null;
        
        protected override void DoBind(
            global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<BaseFragment<T>, T> bindingSet)
        {
            base.DoBind(bindingSet);

            DoToolbarBind(bindingSet);
            
            // System
            bindingSet.Bind(systemInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.SystemString);
            
            // EditText! assumes the layout wraps an edit text, whose text follows
            // SystemDropdown.SelectedOption.
            bindingSet.Bind(systemInputLayout)
                .For(v => v.EditText!.Text)
                .To(vm => vm.SystemDropdown.SelectedOption);
            
            // OneWay means options flow only from the view model into the adapter; the user's pick
            // goes back through SelectionChangedCommand.
            bindingSet.Bind(systemDropdownItemsAdapter)
                .For(v => v.Items)
                .To(vm => vm.SystemDropdown)
                .OneWay();
            
            bindingSet.Bind(systemDropdownItemsAdapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.SystemDropdown.SelectionChangedCommand);
            
            // Jobs
            bindingSet.Bind(jobInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.JobsSting);
            
            bindingSet.Bind(jobInputLayout)
                .For(v => v.EditText!.Text)
                .To(vm => vm.JobDropdown.SelectedOption);
            
            bindingSet.Bind(jobDropdownItemsAdapter)
                .For(v => v.Items)
                .To(vm => vm.JobDropdown)
                .OneWay();
            
            bindingSet.Bind(jobDropdownItemsAdapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.JobDropdown.SelectionChangedCommand);
            
         }

        /// <summary>
        /// Virtual so a subclass with a different toolbar can replace these three bindings; DoBind
        /// calls it before the dropdown bindings.
        /// </summary>
        protected virtual void DoToolbarBind(
            global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<BaseFragment<T>, T> bindingSet)
        {
            bindingSet
                .Bind(saveButton)
                .For(v => v.BindClick())
                .To(vm => vm.SaveCommand);
            
            bindingSet
                .Bind(saveButton)
                .For(v => v.Text)
                .To(vm => vm.SaveString);
            
            bindingSet
                .Bind(deleteButton)
                .For(v => v.BindClick())
                .To(vm => vm.DeleteItemCommand);
        }
        
        
        
        /// <summary>
        /// With no toolbar, Toolbar?. leaves both buttons null.
        /// </summary>
        protected virtual void InitToolbarContent()
        {
            saveButton = Toolbar?.FindViewById<MaterialButton>(Resource.Id.save_action);
            deleteButton = Toolbar?.FindViewById<ImageButton>(Resource.Id.delete_action);
         }
        
    }
}
