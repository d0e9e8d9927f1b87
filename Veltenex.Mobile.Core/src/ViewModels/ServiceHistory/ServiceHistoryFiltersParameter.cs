/*
 * Bundles an order id with a filter set for the trip back from the filters screen.
 */
using System;
namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory
{
    /// <summary>
    /// Parameter passed in the BackNavigationParameters.Parameter when navigating back from service history filters.
    /// </summary>
    public class ServiceHistoryFiltersParameter
    {
        public Guid OrderId;
        /// <summary>
        /// These are public mutable fields, and Filters holds the caller's object itself, not a
        /// copy.
        /// </summary>
        public ServiceHistoryFilter Filters;

        public ServiceHistoryFiltersParameter(Guid orderId, ServiceHistoryFilter filters)
        {
            OrderId = orderId;
            Filters = filters;
        }
    }
}
