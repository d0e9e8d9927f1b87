/*
 * Manages the equipment systems attached to work orders and keeps the local database and the
 * server in step. Each change is applied to the cached orders and saved locally first, then sent
 * through SystemsProxy. An edit to an existing system is copied onto every cached order that holds
 * a system with the same Id, and only the changed fields go to the server in a delta object. The
 * class is also its own Id-based equality comparer, used to subtract an order's systems from the
 * client's systems.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Systems
{
    public class SystemsManager : SMBaseManager, ISystemsManager, IEqualityComparer<Entities.System>
    {
        [Inject]
        public IWorkOrderManager WorkOrderManager { get; set; }

        [Inject]
        public SystemsProxy SystemsProxy { get; set; }

        public Task<IEnumerable<EqType>> GetSystemTypesAsync()
        {
            return DbProxy.AllWithChildrenAsync<EqType>();
        }

        public Task<IEnumerable<SystemManufacturer>> GetSystemManufacturersAsync()
        {
            return DbProxy.AllWithChildrenAsync<SystemManufacturer>();
        }

        public async Task SaveNewSystem(Guid orderId, Entities.System parameter)
        {
            var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
            if (order == null)
                return;

            // A fresh object is built instead of adding parameter itself. Each text field passes
            // through ToEmptyString, and PurDate is set to the current UTC time, ignoring
            // parameter.PurDate.
            var newSystem = new Entities.System
            {
                Id = parameter.Id,
                Location = parameter.Location.ToEmptyString(),
                Desc = parameter.Desc.ToEmptyString(),
                SerialNo = parameter.SerialNo.ToEmptyString(),
                ModelNo = parameter.ModelNo.ToEmptyString(),
                Manufact = parameter.Manufact.ToEmptyString(),
                PurDate = DateTime.UtcNow,
                Type = parameter.Type.ToEmptyString(),
                TypeDesc = parameter.TypeDesc.ToEmptyString()
            };

            order.Systems.Add(newSystem);

            await DbProxy.SaveWithChildrenAsync(order);
            await SystemsProxy.SaveNewSystemAndAttachToOrder(orderId, newSystem);
        }

        /// <summary>
        /// Returns without any change when the order is missing or does not hold a system with
        /// changes.Id.
        /// </summary>
        public async Task ChangeExistingSystem(Guid orderId, Entities.System changes)
        {
            var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
            if (order == null)
                return;

            var original = order.Systems.FirstOrDefault(s => s.Id == changes.Id);
            if (original == null)
                return;

            // A system can appear on several cached orders, so all of them are collected here and
            // the edit is applied to each. Example: if orders A and B both hold system S and S is
            // edited through A, then both A and B are saved with S updated.
            var allOrders = await WorkOrderManager.GetWorkOrdersAsync();
            var systemsToUpdate = allOrders
                .ToArray()
                .Select(o => (order: o, system: o.Systems.FirstOrDefault(system => system.Id == changes.Id)))
                .Where(pair => pair.system != null)
                .ToArray();
            var systems = systemsToUpdate
                .Select(pair => pair.system)
                .ToArray();

            // The delta starts with only the Id set. A field is filled in only when
            // AddChangesAndWriteDelta finds that it changed.
            var delta = new Entities.System
            {
                Id = changes.Id
            };
            AddChangesAndWriteDelta(original, changes, systems, s => s.Location, delta);
            AddChangesAndWriteDelta(original, changes, systems, s => s.Desc, delta);
            AddChangesAndWriteDelta(original, changes, systems, s => s.SerialNo, delta);
            AddChangesAndWriteDelta(original, changes, systems, s => s.ModelNo, delta);
            AddChangesAndWriteDelta(original, changes, systems, s => s.Manufact, delta);
            AddChangesAndWriteDelta(original, changes, systems, s => s.Type, delta);
            AddChangesAndWriteDelta(original, changes, systems, s => s.TypeDesc, delta);

            var ordersToUpdate = systemsToUpdate
                .Select(pair => pair.order)
                .ToArray();

            await DbProxy.SaveWithChildrenAsync(ordersToUpdate);
            await SystemsProxy.ChangeExistingSystem(orderId, delta);
        }

        /// <summary>
        /// The selector must be a plain property access such as s =&gt; s.Location, or the casts to
        /// MemberExpression and PropertyInfo throw. When the original value differs from the
        /// normalized new value, the new value is written to every system copy and to the delta.
        /// Example: Location changes from 'Hall' to 'Roof', so every copy and delta.Location become
        /// 'Roof'. An unchanged Desc leaves delta.Desc at its default.
        /// </summary>
        private void AddChangesAndWriteDelta(
            Entities.System originalObject,
            Entities.System changes,
            Entities.System[] systemsToUpdate,
            Expression<Func<Entities.System, string>> selector,
            Entities.System deltaObject)
        {
            var property = (PropertyInfo)((MemberExpression)selector.Body).Member;
            var oldValue = (string)property.GetValue(originalObject);
            var newValue = ((string)property.GetValue(changes)).ToEmptyString();

            if (oldValue == newValue)
                return;

            foreach (var system in systemsToUpdate)
            {
                property.SetValue(system, newValue);
            }

            property.SetValue(deltaObject, newValue);
        }

        /// <summary>
        /// TypeDesc is recomputed from the EqType lookup on every call and written onto the
        /// returned systems. A Type with no matching lookup entry gets an empty string. A missing
        /// order gives an empty array, but the lookup is still read.
        /// </summary>
        public async Task<IEnumerable<Entities.System>> GetOrderSystems(Guid orderId)
        {
            var result = Array.Empty<Entities.System>();
            var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
            if (order != null)
                result = order.Systems.ToArray();
            var systemTypes = (await DbProxy.AllWithChildrenAsync<EqType>()).ToArray();
            foreach (var system in result)
            {
                system.TypeDesc = systemTypes.FirstOrDefault(t => t.Type == system.Type)?.Desc ?? string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Returns the client's systems that are not yet on the order, matched by Id through this
        /// class's comparer. The client is the first entry in order.Client, and First throws if
        /// that list is empty.
        /// </summary>
        public async Task<IEnumerable<Entities.System>> GetOrderClientSystems(Guid orderId)
        {
            var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
            if (order == null)
                return Array.Empty<Entities.System>();
            var clientSystems = await SystemsProxy.GetClientSystems(GetClientId(order));
            var orderSystems = await GetOrderSystems(orderId);
            return clientSystems.Except(orderSystems, this).ToArray();
        }

        public async Task DetachSystemFromOrder(Guid orderId, Guid systemId)
        {
            var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
            if (order == null)
                return;

            // RemoveAll drops every entry with systemId. The server detach is still called when no
            // entry matched.
            order.Systems.RemoveAll(s => s.Id == systemId);
            await DbProxy.SaveWithChildrenAsync(order);
            await SystemsProxy.DetachSystem(orderId, systemId);
        }

        public async Task AttachSystemToOrder(Guid orderId, Entities.System system)
        {
            var order = await WorkOrderManager.GetWorkOrderAsync(orderId);
            if (order == null)
                return;

            // An Id that is already attached returns before any save or server call, so repeated
            // calls never add a duplicate.
            var alreadyAttached = order.Systems.Any(s => s.Id == system.Id);
            if (alreadyAttached)
                return;
            order.Systems.Add(system);
            await DbProxy.SaveWithChildrenAsync(order);
            await SystemsProxy.AttachSystem(orderId, system.Id);
        }

        private Guid GetClientId(Entities.WorkOrder workOrder) => workOrder.Client.First().Id;

        /// <summary>
        /// If either side is null the result is false, even when both are null. Otherwise the Ids
        /// decide. GetHashCode hashes the same Id, so Except groups matching systems together.
        /// </summary>
        public bool Equals(Entities.System x, Entities.System y)
        {
            if (y is null || x is null)
                return false;
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(Entities.System obj) => obj.Id.GetHashCode();
    }
}
