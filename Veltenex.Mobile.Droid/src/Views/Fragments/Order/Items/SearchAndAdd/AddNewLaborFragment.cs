/*
 * Builds the add-labor screen on top of the shared labor detail edit fragment, which owns the
 * labor fields. This class supplies its layout and points the inherited toolbar title at this
 * layout's toolbar. It also binds the add button's text and click to the view model and hands a
 * SearchAddDto navigation parameter to the view model as its Param.
 */
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Veltenex.Mobile.Droid.Extensions;
using Android.Widget;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd
{
    public class AddNewLaborFragment : BaseLaborItemDetailEditFragment<AddNewLaborViewModel>
    {
        private MaterialButton addButton;
        
        protected override int ResourceLayoutId => Resource.Layout.fragment_add_new_labor;

        protected override void InitView()
        {
            base.InitView();
            
            addButton = View.FindViewById<MaterialButton>(Resource.Id.AddNewItem_Add_Button);
        }

        protected override void InitToolbarContent()
        {
            // Fills the inherited toolbarTitleTextView before DoToolbarBind binds Title to it.
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.AddNewItemToolbar_Title);
        }
       

        protected override void DoToolbarBind(
            BaseBindingDescriptionSet<BaseFragment<AddNewLaborViewModel>, AddNewLaborViewModel> bindingSet
        )
        {
            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title);
        }

        protected override void DoBind(
            BaseBindingDescriptionSet<BaseFragment<AddNewLaborViewModel>, AddNewLaborViewModel> bindingSet
        )
        {
            // Keeps the base labor field bindings, then adds the button bindings.
            base.DoBind(bindingSet);
            
            bindingSet.Bind(addButton)
                .For(v => v.Text)
                .To(vm => vm.AddToWorkOrderString);

            // One-way, so button clicks invoke AddToOrderCommand.
            bindingSet.Bind(addButton)
                .For(v => v.BindClick())
                .To(vm => vm.AddToOrderCommand)
                .OneWay();
        }
        
        protected override void ResolveNavigationArguments()
        {
            // The qualified Droid.Extensions name makes the call resolve to
            // Veltenex.Mobile.Droid.Extensions even though Mobile.Core.Mvvm.Droid.Extensions is
            // also imported. Param is set only for a found, non-null value, and the interface cast
            // throws if the view model lacks IPageParameter<SearchAddDto>.
            if (Droid.Extensions.FragmentExtensions.TryGetNavigationParam(this, typeof(SearchAddDto), out var resolvedParam) && resolvedParam != null)
            {
                ((IPageParameter<SearchAddDto>)ViewModel).Param = resolvedParam as SearchAddDto;
            }
        }
    }
}
