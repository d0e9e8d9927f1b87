/*
 * Base for pages that create a new order from the existing work order whose id is Param.
 * Initialization loads that work order and its lookup lists, preselects its work type and
 * department in the dropdowns, and turns its non-labor items into selectable view models. Derived
 * classes supply the titles and CreateAsync. CreateCommand enables CreateAsync only while both
 * dropdowns have a selection and Request is non-empty. Dropdown changes and the Request setter
 * refresh that state. Item selections and the IncludeAllItems toggle keep each other and the
 * selected-count title in step. A schedule can be added for the logged employee or cleared.
 */
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Abstract
{
    public abstract class OrderCreateViewModel : SMBaseFeedViewModel<ComponentItemViewModel>, IPageParameter<Guid>
    {
        /// <summary>
        /// Suffix appended to the department, work type and request labels to mark them as
        /// required.
        /// </summary>
        private const string Required = " * ";
        
        private string RequestValue;
        private bool copySystemsFromOrderValue;
        private bool shouldDisplayCopySystems;
        private bool _includeAllItems;
        private Employee CurrentEmployee;
        private List<Employee> Employees;
        protected Schedule CurrentSchedule;
        protected List<WorkType> WorkTypes;
        protected List<Department> Departments;
        
        public abstract string Title { get; }
        public abstract string CreateButtonTitle { get; }

        protected abstract Task CreateAsync();

        [Inject] public ITextModalSheet TextModalSheet {get; set;}

        [Inject] public ILookUpManager LookUpManager { get; set; }

        [Inject] public IItemsManager ItemsManager { get; set; }

        [Inject] public IWorkOrderManager WorkOrderManager { get; set; }

        [Inject] public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }
        public Guid Param { get; set; }
        public string DepartmentTitle => AppStrings.Department + Required;
        public string WorkTypeTitle => AppStrings.WorkType + Required;
        public string RequestPlaceholder => AppStrings.Request + Required;
        public string CopySystemsFromOrderTitle => AppStrings.CopySystemsFromOrder;
        public string ScheduleTitle => AppStrings.Schedule;
        public string AddScheduleButtonTitle => AppStrings.Add;
        public string ClearScheduleButtonText => AppStrings.ClearTitle;
        public string IncludeItemsTitle => AppStrings.IncludeItems;

        public DropdownItemsCollection DepartmentDropdown { get; }
        public DropdownItemsCollection WorkTypeDropdown { get; }
        public AsyncRelayCommand CreateCommand { get; }
        
        public bool CopySystemsFromOrder
        {
            get => copySystemsFromOrderValue;
            set => SetProperty(ref copySystemsFromOrderValue, value);
        }
        /// <summary>
        /// Get-only or privately set state properties such as this one and HasSchedule raise
        /// PropertyChanged by hand after they are assigned.
        /// </summary>
        public bool ShouldDisplayCopySystems { get; private set; }
        public IAsyncRelayCommand<DateTime> AddScheduleDateCommand { get; }
        public IRelayCommand ClearScheduleDateCommand { get; }
        public IAsyncRelayCommand ShowFullDescriptionCommand { get; }

        public bool HasSchedule { get; private set; }
        public bool IsScheduleEmpty { get; private set; }
        public string Schedule { get; private set; }
        public bool HasIncludedItems { get; private set; }

        public bool IncludeAllItems
        {
            get => _includeAllItems;
            set
            {
                if (SetProperty(ref _includeAllItems, value))
                {
                    // Items are rewritten only when the toggle disagrees with them: it was
                    // switched on while some item is unselected, or switched off while all are
                    // selected. When a single deselection turns the toggle off, the other items
                    // keep their state.
                    if ((_includeAllItems && ItemsCollection.Any(item => !item.IsSelected))
                        || (!_includeAllItems && ItemsCollection.All(item => item.IsSelected)))
                    {
                        foreach (var i in ItemsCollection)
                        {
                            // The handler is detached while each item is set, so the loop does not
                            // recount once per item. One recount follows the loop.
                            i.SelectionChanged -= OnComponentItemVmSelectionChanged;
                            i.IsSelected = _includeAllItems;
                            i.SelectionChanged += OnComponentItemVmSelectionChanged;
                        }
                    }

                    // The recount assigns IncludeAllItems again. Because the value now matches,
                    // SetProperty returns false and the recursion stops.
                    CalculateIncludedItems(ItemsCollection.ToArray());
                }
            }
        }
        public string IncludedSelectedItemsCountTitle { get; private set; }

        public string Request
        {
            get => RequestValue;
            set => SetPropertyAndUpdateSaveButton(ref RequestValue, value);
        }

        public event EventHandler TextModalSheetDismissed;

        protected OrderCreateViewModel()
        {
            AddScheduleDateCommand = new AsyncRelayCommand<DateTime>(AddSchedule);
            ClearScheduleDateCommand = new RelayCommand(ClearSchedule);
            // CanSave is evaluated again whenever UpdateSaveButtonState calls
            // NotifyCanExecuteChanged.
            CreateCommand = new AsyncRelayCommand(CreateAsync, CanSave);
            ShowFullDescriptionCommand = new AsyncRelayCommand(ShowFullDescription);
            DepartmentDropdown = new DropdownItemsCollection();
            WorkTypeDropdown = new DropdownItemsCollection();
            DepartmentDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
            WorkTypeDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadDataAsync(CancellationToken.None);
        }
        protected virtual void UpdateSaveButtonState()
        {
            CreateCommand.NotifyCanExecuteChanged();
        }
        
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            
            if (isDisposing)
            {
                DepartmentDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
                WorkTypeDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
                
                // Items were subscribed in LoadDataAsync and are detached here so that they stop
                // calling back into a disposed view model.
                ItemsCollection.ForEach(item => { item.SelectionChanged -= OnComponentItemVmSelectionChanged; });
            }
        }

        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);
            
            // The work order is fetched first because its WorkTypeDesc and DeptDesc pick the
            // initial dropdown selections. Param is also the id used to load the items.
            var workOrder = await WorkOrderManager.GetWorkOrderAsync(Param);
            CurrentEmployee = await LookUpManager.GetLoggedEmployeesAsync();
            Employees = await LookUpManager.GetEmployeesAsync();
            WorkTypes = await LookUpManager.GetWorkTypesAsync();
            var workTypeArray = WorkTypes.Select(p => p.Desc).ToArray();
            // Dropdown entries are work type descriptions, so the work order is matched by
            // description text, not by id.
            WorkTypeDropdown.TryInitWithSelectedValue(workTypeArray, workOrder.WorkTypeDesc);
            Departments = await LookUpManager.GetDepartmentsAsync();
            var departmentsArray = Departments.Select(p => p.Desc).ToArray();
            DepartmentDropdown.TryInitWithSelectedValue(departmentsArray, workOrder.DeptDesc);
            // A work order with zero systems hides the copy-systems option.
            ShouldDisplayCopySystems = workOrder.Systems.Count > 0;
            OnPropertyChanged(nameof(ShouldDisplayCopySystems));
            // Labor items are left out. The container fills each item view model's injected
            // properties before it is subscribed to selection changes.
            var nonLaborItems = (await ItemsManager.GetItemsAsync(Param)).Where(d => !d.IsLabor()).Select(d =>
            {
                var vm = new ComponentItemViewModel(d);
                TinyIoCContainer.Current.BuildUp(vm);
                vm.SelectionChanged += OnComponentItemVmSelectionChanged;
                return vm;
            }).ToArray();
            HasIncludedItems = nonLaborItems.Length > 0;
            OnPropertyChanged(nameof(HasIncludedItems));
            // Counts are taken from the new array because ItemsCollection still holds the previous
            // items until the next line runs.
            CalculateIncludedItems(nonLaborItems);
            ItemsCollection.ReplaceWith(nonLaborItems);
            UpdateSchedule();
        }

        private void OnComponentItemVmSelectionChanged(object sender, bool e)
        {
            CalculateIncludedItems(ItemsCollection.ToArray());
        }
        
        private void CalculateIncludedItems(ComponentItemViewModel[] nonLaborItems)
        {
            var count = nonLaborItems.Count(item => item.IsSelected);
            // Example: with 3 items and 2 selected, the title is "2 " plus SelectedTitle and
            // IncludeAllItems becomes false. With zero items, 0 == 0 makes it true, so switching
            // the toggle off with no items makes it switch back on.
            IncludeAllItems = count == nonLaborItems.Length;
            IncludedSelectedItemsCountTitle = $"{count} {AppStrings.SelectedTitle}";
            OnPropertyChanged(nameof(IncludedSelectedItemsCountTitle));
        }

        private void ClearSchedule()
        {
            CurrentSchedule = null;
            UpdateSchedule();
        }

        private async Task AddSchedule(DateTime arg)
        {
            // The date part is taken after conversion to UTC. A local 23:30 at UTC−5 becomes 04:30
            // UTC, so ScheduleDate is the next calendar day.
            var dateTimeUtc = arg.ToUniversalTime();
            CurrentSchedule = new Schedule
            {
                Id = Guid.NewGuid(),
                ScheduleDate = dateTimeUtc.Date,
                StartTime = dateTimeUtc,
                EmployeeId = CurrentEmployee.EmpId,
                Duration = 1
            };
            
            UpdateSchedule();
        }

        private async Task ShowFullDescription()
        {
            OptionalResult<string> stringOptionalResult =
                await TextModalSheet.ShowItemsEditEditableTextSheetAsync(RequestValue, RequestPlaceholder);
            // Request changes only when the sheet returns a result, and its setter refreshes the
            // create button. The dismissed event is raised whether or not there is a result.
            if (stringOptionalResult.HasResult)
            {
                Request = stringOptionalResult.Result;
            }
            TextModalSheetDismissed?.Invoke(this, EventArgs.Empty);
        }

        
        /// <summary>
        /// Returns SetProperty's result and refreshes the create button only when the value
        /// actually changed.
        /// </summary>
        private bool SetPropertyAndUpdateSaveButton<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            var propertyChanged = SetProperty(ref field, newValue, propertyName);
            if (propertyChanged)
            {
                UpdateSaveButtonState();
            }
            return propertyChanged;
        }

        private bool CanSave()
        {
            // IsNullOrEmpty allows a request made only of whitespace.
            return DepartmentDropdown.HasSelection() && WorkTypeDropdown.HasSelection() && !string.IsNullOrEmpty(Request);
        }
        
        private void UpdateSchedule()
        {
            // HasSchedule follows CurrentSchedule, while IsScheduleEmpty follows the rendered
            // text. A schedule that renders as an empty string counts as both present and empty.
            HasSchedule = CurrentSchedule != null;
            Schedule = CurrentSchedule?.GetAsString(Employees) ?? string.Empty;
            IsScheduleEmpty = string.IsNullOrEmpty(Schedule);
            OnPropertyChanged(nameof(HasSchedule));
            OnPropertyChanged(nameof(Schedule));
            OnPropertyChanged(nameof(IsScheduleEmpty));
        }
    }
}
