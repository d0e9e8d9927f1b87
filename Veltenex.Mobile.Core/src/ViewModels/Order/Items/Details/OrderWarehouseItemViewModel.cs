/*
 * A list row for one warehouse that shows its name, available quantity, phone and address, and
 * hands selection and kebab-menu requests back to the owning list through delegates passed to the
 * constructor. SelectWarehouseCommand only sets IsSelected. OnItemSelected refreshes the button
 * title, and it calls the owner's callback with the warehouse only when the row becomes selected.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.Details
{
    public class OrderWarehouseItemViewModel : SMSelectableFeedItemViewModel
    {
        private readonly Action<WareHouse> onItemSelectedAction;
        private readonly Func<OrderWarehouseItemViewModel, Task> showKebabMenuFunc;

        public WareHouse WareHouseEntity { get; }

        public string Title { get; }

        public string Description { get; }

        public string Phone { get; }

        public string Address { get; }

        public string SelectButtonTitle => IsSelected
            ? AppStrings.SelectedTitle
            : AppStrings.SelectTitle;

        public IAsyncRelayCommand ShowKebabMenuCommand { get; }

        public IRelayCommand SelectWarehouseCommand { get; }

        public OrderWarehouseItemViewModel(WareHouse wareHouse, double quantity, bool isSelected, Action<WareHouse> onItemSelectedAction, Func<OrderWarehouseItemViewModel, Task> showKebabMenuFunc)
        {
            this.onItemSelectedAction = onItemSelectedAction;
            this.showKebabMenuFunc = showKebabMenuFunc;

            WareHouseEntity = wareHouse;
            Title = wareHouse.Name;
            // The available quantity is formatted into the resource string; a missing address
            // becomes an empty string instead of a null.
            Description = string.Format(AppStrings.WareHouseAvailableQtyString, quantity);
            Phone = wareHouse.Phone;
            Address = wareHouse.Address != null
                ? wareHouse.Address.GetFullAddress()
                : string.Empty;

            IsSelected = isSelected;
            SelectWarehouseCommand = new RelayCommand(SelectWarehouse);
            // The row passes itself, so the owner knows which warehouse the menu is for.
            ShowKebabMenuCommand = new AsyncRelayCommand(() => showKebabMenuFunc(this));
        }

        protected override void OnItemSelected(bool isSelected)
        {
            base.OnItemSelected(isSelected);
            OnPropertyChanged(nameof(SelectButtonTitle));
            // Deselecting only refreshes the title; the owner's callback fires only on selection.
            if (isSelected)
            {
                onItemSelectedAction(WareHouseEntity);
            }
        }

        private void SelectWarehouse()
        {
            IsSelected = true;
        }
    }
}
