/*
 * Declares the operations for the work order detail items: reading, adding, updating and removing
 * them, searching for items, reading warehouse inventory, and loading the employee, warehouse,
 * category and manufacturer lists.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response.Warehouse;

namespace Veltenex.Mobile.Core.Managers.Items;

public interface IItemsManager
{
    Task<List<Detail>> GetItemsAsync(Guid id);
    Task<IEnumerable<Employee>> GetEmployeesAsync();
    Task<IEnumerable<WareHouse>> GetWarehousesAsync();
    /// <summary>
    /// Try pattern: the bool reports whether a cached model exists for itemNo, and cachedModel is
    /// meaningful only when it returns true.
    /// </summary>
    bool TryGetWarehouseInventoryCachedModel(string itemNo, out WarehouseInventoryModel cachedModel);
    Task<WarehouseInventory[]> GetWarehouseInventoryListAsync(string itemNo);
    Task<IEnumerable<ItPriCat>> GetPrimaryCategories();
    Task<IEnumerable<ItSubCat>> GetSubCategories();
    Task<IEnumerable<SystemManufacturer>> GetManufacturers();
    Task<Detail> GetDetailItemAsync(Guid workOrderId, Guid detailId);
    Task RemoveDetailItemAsync(Guid workOrderId, Guid detailId);
    /// <summary>
    /// Every filter is optional, with empty strings and SearchItemType.None as defaults, so callers
    /// set only the criteria they need.
    /// </summary>
    Task<List<SearchItemDTO>> SearchAsync(string itemNo = "", string searchStr = "", string primaryCategory = "", string subCategory = "", string manufacturer = "", SearchItemType itemType = SearchItemType.None);
    Task AddItemsDetailsAsync(Guid workOrderId, Detail detailItem, SearchItemComponentDTO[] components);
    Task<UpdateDetailItemDTO> UpdateDetailItemAsync(Guid workOrderId, Guid detailId, Detail updateModel, bool checkForNewPrice);
}
