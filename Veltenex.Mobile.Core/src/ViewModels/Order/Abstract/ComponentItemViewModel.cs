using System;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Abstract
{
    /// <summary>
    /// One line item of an order, wrapping a Detail entity. The full description opens in a modal
    /// sheet.
    /// </summary>
    public class ComponentItemViewModel : SMSelectableFeedItemViewModel
    {
        private readonly string fullDescription;

        [TinyIoC.Inject]
        public ITextModalSheet TextModalSheet { get; set; }

        /// <summary>
        /// QtyOrd is converted to decimal, so a QtyOrd of 2.5 is shown as 2.5.
        /// </summary>
        public ComponentItemViewModel(Detail entity)
        {
            // entity itself
            Entity = entity;

            // quantity
            Quantity = (decimal)Entity.QtyOrd;
            
            // full description
            fullDescription = entity.Desc;

            // show more action
            ShowMoreCommand = new AsyncRelayCommand(ShowMore);
        }

        /// <summary>
        /// Order's component itself
        /// </summary>
        public Detail Entity { get; }
        
        // item number
        public string ItemNumber => Entity.ItemNo;

        /// <summary>
        /// Component's description
        /// See also: "DescriptionMaxLines"
        /// </summary>
        public string Desсription => fullDescription;

        /// <summary>
        /// Maximum line count of the description on the "Items" order component screen
        /// </summary>
        public int DescriptionMaxLines => 3;

        /// <summary>
        /// Title of the "more" button
        /// (always the same)
        /// </summary>
        public string MoreButtonTitle => AppStrings.More;

        /// <summary>
        /// Service string for the "quantity" label
        /// </summary>
        public string QuantityString => AppStrings.Qty;
        
        /// <summary>
        /// Item description's quantity
        /// </summary>
        public OptionalResult<decimal> Quantity { get; set; }

        /// <summary>
        /// Command for the "show more" button
        /// </summary>
        public IAsyncRelayCommand ShowMoreCommand { get; set; }

        /// <summary>
        /// Show the modal text with a complete description of the item
        /// </summary>
        private async Task ShowMore()
        {
            // Shows the untruncated description that the list limits to DescriptionMaxLines.
            await TextModalSheet.ShowTextModalSheetAsync(fullDescription);
        }
        /// <summary>
        /// Create a new item model (used in the first add: we use a separate collection as a custom model in the first add flow).
        /// </summary>
        public Detail GetNewDetail()
        {
            // Get the quantity
            var qty = Quantity.TryGetValue(out var result) ? result : 0;

            // Return the entity
            return new Detail
            {
                Id = Guid.NewGuid(),
                ItemNo = Entity.ItemNo,
                Desc = Entity.Desc,
                QtyOrd = (double)qty,
                Price = Entity.Price,
                Extended = Entity.IsLabor() ? Entity.Extended : qty * Entity.Price,
                WhId = Entity.WhId,
                SystemNo = Entity.SystemNo,
                SystemId = Entity.SystemId,
                JobGuid = Entity.JobGuid,
                ParentId = Entity.ParentId,
                GroupId = Entity.GroupId,
                TaxCodePercent = Entity.TaxCodePercent,
                TaxCode2Percent = Entity.TaxCode2Percent,
                TaxCode3Percent = Entity.TaxCode3Percent,
                TaxCode4Percent = Entity.TaxCode4Percent,
                Taxable = Entity.Taxable,
                EmpId = Entity.EmpId,
                
                Type = Entity.Type,

                StartDateTime = Entity.StartDateTime,
                StopDateTime = Entity.StopDateTime,
                TotalTime = Entity.TotalTime,
                BillableDuration = Entity.BillableDuration,
            };
        }
    }
}
