/*
 * Base view model for editing one purchase order line, whose record a subclass supplies through
 * GetPoItem. Loading copies the line's item number, description, quantity and price into the
 * editable fields. Saving writes the description, price, quantity and a recomputed extended price
 * back onto that same record. Quantity is a decimal while editing and is converted from and to the
 * record's double field. Setting QtyValue refreshes the extended price, and saving is allowed only
 * while a quantity is present and no extended-price error is flagged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders
{
    public abstract class BaseEditPurchaseOrderItemViewModel : BaseOrderItemDetailEditViewModel
    {
        private OptionalResult<decimal> Qty;
        protected BaseEditPurchaseOrderItemViewModel()
        {
            ShouldDisplayPrices = true;
        }

        public override string Title => AppStrings.ItemDetailsTitle;
        public string QuantityString => AppStrings.Qty;

        public OptionalResult<decimal> QtyValue
        {
            get => Qty;
            set
            {
                SetPropertyAndUpdateSaveButton(ref Qty, value);
                OnExtendedPriceChanged(true);
            }
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadDataCommand.ExecuteAsync(null);
        }

        protected override Task LoadDataAsync(CancellationToken cancellationToken)
        {
            var poItem = GetPoItem();
            DetailItem = poItem;
            ItemNumberValue = DetailItem.ItemNo;
            DescriptionValue = DetailItem.Desc;
            // Writes the backing fields directly instead of going through the QtyValue setter, so
            // no extended-price refresh runs for each field; a single refresh follows once both
            // quantity and price are set.
            SetPropertyAndUpdateSaveButton(ref Qty, (decimal)DetailItem.QtyOrd, nameof(QtyValue));
            SetPropertyAndUpdateSaveButton(ref priceValue, DetailItem.Price, nameof(PriceValue));

            OnExtendedPriceChanged(false);
            return Task.CompletedTask;
        }

        protected override Guid CurrentOrderId()
        {
            return Guid.Empty;
        }

        protected override decimal CalculateExtendedPrice()
        {
            // Either value missing gives zero rather than a partial product; with quantity 3 and
            // price 2.50 the result is 7.50.
            if (!QtyValue.HasResult || !PriceValue.HasResult)
            {
                return decimal.Zero;
            }

            return QtyValue.Result * PriceValue.Result;
        }

        protected override bool CanSaveChanges()
        {
            return QtyValue.HasResult &&
                !HasExtendedPriceError;
        }

        protected override void OnSavingItem(Detail itemToSave)
        {
            DetailItem.Desc = DescriptionValue;
            // CanSaveChanges checks only quantity, so price may be empty when saving and is then
            // stored as zero.
            DetailItem.Price = PriceValue.TryGetValue(out var val) ? val : decimal.Zero;
            DetailItem.QtyOrd = (double)QtyValue.Result;
            DetailItem.Extended = CalculateExtendedPrice();
        }

        protected override async Task ShowFullDescription()
        {
            var result = await TextModalSheet.ShowEditableTextSheetAsync(DescriptionValue, DescriptionString, AppStrings.DeleteDescription, AppStrings.DeleteDescriptionConfirmation, AppStrings.Delete);
            // The description changes only when the sheet returns a result.
            if (result.HasResult)
            {
                DescriptionValue = result.Result;
            }
        }

        protected abstract PoDetailBlueprint GetPoItem();
    }
}
