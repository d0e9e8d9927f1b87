/*
 * Turns order creation into follow-up order creation. It changes the titles and, on create,
 * collects the dropdown selections and the selected items' new details. It then asks the work
 * order manager for a follow-up order based on the order in Param and opens that order's follow-up
 * summary.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using NaturalSort.Extension;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.FollowUp;

public class OrderCreateFollowUpViewModel : OrderCreateViewModel
{
    public override string Title => AppStrings.NewFollowUpOrderTitle;

    public override string CreateButtonTitle => AppStrings.CreateFollowUpOrderButtonTitle;

    protected override async Task CreateAsync()
    {
        // CurrentSelection is used as an index into WorkTypes and Departments, so each dropdown
        // needs an in-range selection before create.
        var selectedWorkType = WorkTypes[WorkTypeDropdown.CurrentSelection];
        var selectedDepartment = Departments[DepartmentDropdown.CurrentSelection];
        var items = ItemsCollection.Where(vm => vm.IsSelected).Select(vm => vm.GetNewDetail()).ToList();
        
        var orderId = await RunWithConnectivity.RunWithGifLoadingAnimation(async () =>
        {
            return await WorkOrderManager.CreateFollowUpOrderOrQuoteAsync(Param, isOrder: true,
                selectedWorkType,
                selectedDepartment,
                Request,
                CopySystemsFromOrder,
                items,
                CurrentSchedule);
        });
        // An empty Guid means no order was created, so no navigation happens.
        if (orderId != Guid.Empty)
        {
            var param = new OrderNavigationParameter(orderId);

            NavigateTo(param, NavigationRoutes.OrderFollowUpSummary);            
        }
    }
}
