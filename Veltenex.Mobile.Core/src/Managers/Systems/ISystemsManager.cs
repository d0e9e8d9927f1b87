/*
 * Handles the systems on an order: type and manufacturer lists, the order's own and its client's
 * systems, and saving, changing, attaching and detaching them. Entities.System is written out in
 * full because a bare System here would resolve to the System namespace.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.Systems;

public interface ISystemsManager
{
    Task<IEnumerable<EqType>> GetSystemTypesAsync();
    Task<IEnumerable<SystemManufacturer>> GetSystemManufacturersAsync();
    Task SaveNewSystem(Guid orderId, Entities.System parameter);
    Task ChangeExistingSystem(Guid orderId, Entities.System changes);
    Task<IEnumerable<Entities.System>> GetOrderSystems(Guid orderId);
    Task<IEnumerable<Entities.System>> GetOrderClientSystems(Guid orderId);
    Task DetachSystemFromOrder(Guid orderId, Guid systemId);
    Task AttachSystemToOrder(Guid orderId, Entities.System system);
}
