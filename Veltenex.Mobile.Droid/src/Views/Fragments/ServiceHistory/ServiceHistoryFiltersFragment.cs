/*
 * Builds the service history filter screen and wires its views to ServiceHistoryFiltersViewModel.
 * InitView looks up the toolbar title, the four selector rows, the date fields, the switches and
 * the buttons. DoBind then binds each view to a caption, a value, a visibility flag or a command
 * on the view model. DoBind reads the fields that the lookups set, so those lookups have to run
 * first. When the view model requests the filter option list, OnNavigateRequested pushes a
 * FilterOptionsListFragment and passes along the parameter it received.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.SwitchMaterial;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.ServiceHistory
{
    /// <summary>
    /// Closable fragment whose view model supplies every caption, value and command the screen
    /// shows.
    /// </summary>
    public class ServiceHistoryFiltersFragment : SMBaseClosableFragment<ServiceHistoryFiltersViewModel>
    {
        #region can fields

        private TextView toolbarTitleTextView;

        private LinearLayout orderTypeLayout;
        private TextView orderTypeTitleTextView;
        private TextView orderTypeTextView;

        private LinearLayout departmentLayout;
        private TextView departmentTitleTextView;
        private TextView departmentTextView;

        private LinearLayout workTypeLayout;
        private TextView workTypeTitleTextView;
        private TextView workTypeTextView;

        private LinearLayout statusLayout;
        private TextView statusTitleTextView;
        private TextView statusTextView;

        private TextView dateRangeTitleTextView;
        private TextInputLayout dateFromInputLayout;
        private TextInputLayout dateToInputLayout;
        private View dateFromLayout;
        private View dateToLayout;

        private SwitchMaterial assignedToMeSwitch;
        private SwitchMaterial servicingSameSystemsOnlySwitch;
        private SwitchMaterial servicingSameContractOnlySwitch;

        private Button clearAllButton;
        private Button applyFiltersButton;

        #endregion


        /// <summary>
        /// Layout resource for the screen; all the resource ids used in the lookups below are
        /// searched for in this layout.
        /// </summary>
        protected override int ResourceLayoutId => Resource.Layout.fragment_service_history_filters_constraint;


        /// <summary>
        /// Runs the base handling first, then reacts to one route only; any other route gets no
        /// extra action in this override.
        /// </summary>
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);

            switch (navigationRoute)
            {
                case NavigationRoutes.OpenFilterOptionsTable:
                    var filterOptionsListFragment = new FilterOptionsListFragment();
                    // navigationParam is handed over unchanged and can be null, since that is the
                    // parameter's default.
                    NavigateToClosableFragment(filterOptionsListFragment, navigationParam);
                    break;
            }
        }


		/// <summary>
		/// Fills the view fields in three steps; the fields stay null until InitView has run, so
		/// any binding made earlier would refer to null views.
		/// </summary>
		protected override void InitView()
		{
			base.InitView();

            InitToolbarContent();
            InitContent();
            InitSelectors();
		}
		

		/// <summary>
		/// The four rows share the inner ids selector_title and selector_label, so each lookup is
		/// made inside its own row to pick that row's copy. If a row id were missing from the
		/// layout, the next lookup on the null row would throw a NullReferenceException.
		/// </summary>
		private void InitSelectors()
		{
			orderTypeLayout = View.FindViewById<LinearLayout>(Resource.Id.layout_order_type);
			orderTypeTitleTextView = orderTypeLayout.FindViewById<TextView>(Resource.Id.selector_title);
			orderTypeTextView = orderTypeLayout.FindViewById<TextView>(Resource.Id.selector_label);


			departmentLayout = View.FindViewById<LinearLayout>(Resource.Id.layout_department);
			departmentTitleTextView = departmentLayout.FindViewById<TextView>(Resource.Id.selector_title);
			departmentTextView = departmentLayout.FindViewById<TextView>(Resource.Id.selector_label);


			workTypeLayout = View.FindViewById<LinearLayout>(Resource.Id.layout_work_type);
			workTypeTitleTextView = workTypeLayout.FindViewById<TextView>(Resource.Id.selector_title);
			workTypeTextView = workTypeLayout.FindViewById<TextView>(Resource.Id.selector_label);


			statusLayout = View.FindViewById<LinearLayout>(Resource.Id.layout_status);
			statusTitleTextView = statusLayout.FindViewById<TextView>(Resource.Id.selector_title);
			statusTextView = statusLayout.FindViewById<TextView>(Resource.Id.selector_label);
			
		}

		private void InitContent()
		{
			// Looks up the date range heading, the two text input layouts and the tappable frames
			// used to pick the from and to dates.
			dateRangeTitleTextView = View.FindViewById<TextView>(Resource.Id.tvDateRangeTitle);			
			dateFromInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.etFrom);
			dateToInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.etTo);
			// Each frame is found as a FrameLayout but stored as a plain View, because only a
			// click binding is made on it.
			dateFromLayout = View.FindViewById<FrameLayout>(Resource.Id.calendarFromLayout);
			dateToLayout = View.FindViewById<FrameLayout>(Resource.Id.calendarToLayout);

			assignedToMeSwitch = View.FindViewById<SwitchMaterial>(Resource.Id.swAssignedToME);
			servicingSameSystemsOnlySwitch = View.FindViewById<SwitchMaterial>(Resource.Id.swSameSystemsServices);
			servicingSameContractOnlySwitch = View.FindViewById<SwitchMaterial>(Resource.Id.swSameContractServices);

			clearAllButton = View.FindViewById<Button>(Resource.Id.btnClearAll);
			applyFiltersButton = View.FindViewById<Button>(Resource.Id.btnApply);
		}

		protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<ServiceHistoryFiltersViewModel>, ServiceHistoryFiltersViewModel> bindingSet)
		{
			base.DoBind(bindingSet);

			// The toolbar title comes from the view model instead of from the layout.
			bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);


            // Each selector row gets the same four bindings: a tap on the row runs its select
            // command, the title shows its caption, the label shows the chosen value, and the
            // label is shown only while the matching Has flag is true.
            bindingSet.Bind(orderTypeLayout).For(v => v.BindClick()).To(vm => vm.SelectOrderTypeCommand);
            bindingSet.Bind(orderTypeTitleTextView).For(v => v.Text).To(vm => vm.OrderTypeTitle);
			// Only the order type label is marked TwoWay; the department, work type and status
			// labels use the binding's default mode.
			bindingSet.Bind(orderTypeTextView).For(v => v.Text).To(vm => vm.OrderType).TwoWay();
            bindingSet.Bind(orderTypeTextView).For(v => v.BindVisible()).To(vm => vm.HasOrderType);

            bindingSet.Bind(departmentLayout).For(v => v.BindClick()).To(vm => vm.SelectDepartmentCommand);
            bindingSet.Bind(departmentTitleTextView).For(v => v.Text).To(vm => vm.DepartmentTitle);
			bindingSet.Bind(departmentTextView).For(v => v.Text).To(vm => vm.Department);
            bindingSet.Bind(departmentTextView).For(v => v.BindVisible()).To(vm => vm.HasDepartment);

            bindingSet.Bind(workTypeLayout).For(v => v.BindClick()).To(vm => vm.SelectWorkTypeCommand);
            bindingSet.Bind(workTypeTitleTextView).For(v => v.Text).To(vm => vm.WorkTypeTitle);
			bindingSet.Bind(workTypeTextView).For(v => v.Text).To(vm => vm.WorkType);
            bindingSet.Bind(workTypeTextView).For(v => v.BindVisible()).To(vm => vm.HasWorkType);

            bindingSet.Bind(statusLayout).For(v => v.BindClick()).To(vm => vm.SelectStatusCommand);
            bindingSet.Bind(statusTitleTextView).For(v => v.Text).To(vm => vm.StatusTitle);
			bindingSet.Bind(statusTextView).For(v => v.Text).To(vm => vm.Status);
            bindingSet.Bind(statusTextView).For(v => v.BindVisible()).To(vm => vm.HasStatus);


			

			bindingSet.Bind(dateRangeTitleTextView).For(v => v.Text).To(vm => vm.DateRangeTitle);			
			bindingSet.Bind(dateFromInputLayout).For(v => v.Hint).To(vm => vm.DateFromTitle);
			// The text inside each date field is bound TwoWay to DateFrom or DateTo, and the frame
			// next to it runs the matching pick command when tapped.
			bindingSet.Bind(dateFromInputLayout).For(v => v.EditText.Text).To(vm => vm.DateFrom).TwoWay();
			bindingSet.Bind(dateFromLayout).For(v => v.BindClick()).To(vm => vm.PickFromDateCommand).TwoWay();
			bindingSet.Bind(dateToInputLayout).For(v => v.Hint).To(vm => vm.DateToTitle);
			bindingSet.Bind(dateToInputLayout).For(v => v.EditText.Text).To(vm => vm.DateTo).TwoWay();
			bindingSet.Bind(dateToLayout).For(v => v.BindClick()).To(vm => vm.PickToDateCommand).TwoWay();

			bindingSet.Bind(assignedToMeSwitch).For(v => v.Text).To(vm => vm.AssignedToMeOnlyTitle);
			// Checked is bound OneWay, so the switch only shows the view model value; a tap is
			// reported through the toggle command instead of being written to the property by the
			// binding.
			bindingSet.Bind(assignedToMeSwitch).For(v => v.Checked).To(vm => vm.AssignedToMe).OneWay();
            bindingSet.Bind(assignedToMeSwitch).For(v => v.BindClick()).To(vm => vm.ToggleAssignedToMeCommand);
			bindingSet.Bind(servicingSameSystemsOnlySwitch).For(v => v.Text).To(vm => vm.ServicingSameSystemsTitle);
			bindingSet.Bind(servicingSameSystemsOnlySwitch).For(v => v.Checked).To(vm => vm.ServicingSameSystems).OneWay();
            bindingSet.Bind(servicingSameSystemsOnlySwitch).For(v => v.BindClick()).To(vm => vm.ToggleServicingSameSystemsCommand);
            bindingSet.Bind(servicingSameContractOnlySwitch).For(v => v.Text).To(vm => vm.ServicingSameContractTitle);
            bindingSet.Bind(servicingSameContractOnlySwitch).For(v => v.Checked).To(vm => vm.ServicingSameContracts).OneWay();
            bindingSet.Bind(servicingSameContractOnlySwitch).For(v => v.BindClick()).To(vm => vm.ToggleServicingContractsCommand);

            // Both buttons take their captions from the view model and run ClearAllCommand and
            // ApplyFiltersCommand when tapped.
            bindingSet.Bind(clearAllButton).For(v => v.Text).To(vm => vm.ClearAllTitle);
            bindingSet.Bind(clearAllButton).For(v => v.BindClick()).To(vm => vm.ClearAllCommand);

            bindingSet.Bind(applyFiltersButton).For(v => v.Text).To(vm => vm.ApplyFiltersTitle);
            bindingSet.Bind(applyFiltersButton).For(v => v.BindClick()).To(vm => vm.ApplyFiltersCommand);
        }

		/// <summary>
		/// Looks up the title view in the screen's own view, which the toolbar title binding in
		/// DoBind depends on.
		/// </summary>
		private void InitToolbarContent()
		{
			toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.barTitleTextView);
		}
	}
}
