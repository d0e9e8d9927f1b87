/*
 * Builds the generic add-item screen on top of the shared item-detail edit fragment, adding only
 * its own toolbar title, add button and navigation input. The base class handles the editable
 * fields. This class points the inherited toolbarTitleTextView at its own layout's toolbar, binds
 * the button text and click to the view model, and passes a SearchAddDto navigation parameter into
 * the view model when one is present.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using View = Android.Views.View;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd
{
    public class AddNewItemFragment : BaseItemDetailEditFragment<AddNewItemViewModel>
    {
        private MaterialButton addButton;
        
        protected override int ResourceLayoutId => Resource.Layout.fragment_add_new_item;

        protected override void InitView()
        {
            base.InitView();
            
            addButton = View.FindViewById<MaterialButton>(Resource.Id.AddNewItem_Add_Button);
        }

        /// <summary>
        /// Assigns the inherited toolbarTitleTextView from this layout's toolbar id, which
        /// DoToolbarBind then binds.
        /// </summary>
        protected override void InitToolbarContent()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.AddNewItemToolbar_Title);
        }
       

        protected override void DoToolbarBind(
            BaseBindingDescriptionSet<BaseFragment<AddNewItemViewModel>, AddNewItemViewModel> bindingSet
        )
        {
            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title);
        }

        protected override void DoBind(
            BaseBindingDescriptionSet<BaseFragment<AddNewItemViewModel>, AddNewItemViewModel> bindingSet
        )
        {
            // The base binds the detail fields first, and the button bindings are added after
            // them.
            base.DoBind(bindingSet);
            
            bindingSet.Bind(addButton)
                .For(v => v.Text)
                .To(vm => vm.AddToWorkOrderString)
                .OneWay();

            bindingSet.Bind(addButton)
                .For(v => v.BindClick())
                .To(vm => vm.AddToOrderCommand)
                .OneWay();
        }
        
        /// <summary>
        /// Runs only when a non-null SearchAddDto parameter was found, and otherwise leaves the
        /// view model's Param untouched. The cast to IPageParameter&lt;SearchAddDto&gt; throws if
        /// the view model does not implement it. The `as` gives null for a value of another type.
        /// </summary>
        protected override void ResolveNavigationArguments()
        {
            if (FragmentExtensions.TryGetNavigationParam(this, typeof(SearchAddDto), out var resolvedParam) && resolvedParam != null)
            {
                ((IPageParameter<SearchAddDto>)ViewModel).Param = resolvedParam as SearchAddDto;
            }
        }
    }
}
