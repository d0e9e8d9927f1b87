/*
 * Adapts the order-creation screen to create a quote. It takes the chosen work type and department
 * and the selected items, and has the work order manager create the follow-up record without
 * leaving the page while that runs. If that succeeds, it opens the new record as a linked quote.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.LinkedQuotes;

public class OrderCreateQuoteViewModel : OrderCreateViewModel
{
    public override string Title => AppStrings.AddQuote;

    public override string CreateButtonTitle => AppStrings.CreateQuote;

    protected override async Task CreateAsync()
    {
        // CurrentSelection is used directly as an index into WorkTypes and Departments, so each
        // dropdown must have a valid selection before creation runs.
        WorkType selectedWorkType = WorkTypes[WorkTypeDropdown.CurrentSelection];
        Department selectedDepartment = Departments[DepartmentDropdown.CurrentSelection];
        List<Detail> items = (from vm in ItemsCollection
                              where vm.IsSelected
                              select vm.GetNewDetail()).ToList();
        Guid orderCreated = await RunWithConnectivity.RunWithGifLoadingAnimation(async () => await WorkOrderManager.CreateFollowUpOrderOrQuoteAsync(Param, false, selectedWorkType, selectedDepartment, Request, CopySystemsFromOrder, items, CurrentSchedule));
        // An empty Guid means nothing was created, so no navigation happens.
        if (orderCreated != Guid.Empty)
        {
            OrderNavigationParameter param = new OrderNavigationParameter(orderCreated, false)
            {
                IsLinkedQuote = true
            };
            NavigateTo(param, NavigationRoutes.OrderNewQuote);
        }
    }
}
