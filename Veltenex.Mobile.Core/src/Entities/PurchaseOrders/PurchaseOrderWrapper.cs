/*
 * Summarizes a purchase order for display, with each linked work order shown under a localized
 * title.
 */
using System;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.Entities.PurchaseOrders
{
    public class PurchaseOrderWrapper
    {
        public Guid Id { get; init; }
        public string Number { get; init; }
        public string Vendor { get; init; }
        public decimal Total { get; init; }
        public string StatusDesc { get; init; }
        public PoWorkOrder[] WorkOrders { get; init; }
    }

    public class PoWorkOrder
    {
        /// <summary>
        /// Leaves HasData false and Company and WorkTypeDesc null.
        /// </summary>
        public PoWorkOrder(string number)
            : this(number, false)
        {
        }

        /// <summary>
        /// HasData is true only when company and workTypeDesc are both non-null and non-empty.
        /// </summary>
        public PoWorkOrder(string number, string company, string workTypeDesc)
            : this(number, !string.IsNullOrEmpty(company) && !string.IsNullOrEmpty(workTypeDesc))
        {
            Company = company;
            WorkTypeDesc = workTypeDesc;
        }

        private PoWorkOrder(string number, bool hasData)
        {
            HasData = hasData;
            // For number '42' this gives the AppStrings.Order text followed by ' #42'.
            NumberTitle = $"{AppStrings.Order} #{number}";
        }

        public bool HasData { get; }

        public string NumberTitle { get; }

        public string Company { get; }

        public string WorkTypeDesc { get; }
    }
}
