/*
 * Keeps the locally stored appointments and work orders for a UTC date range in line with the
 * server's dashboard. GetOrDownloadDashBoardAsync downloads only when the session asks for a
 * re-download or nothing is stored for the range. DownloadDashBoardAsync upserts the server's
 * appointments and orders, fetches their details in parallel, records the sync time and
 * back-office version, and announces the change on the bus. ProcessDashBoardScheduleChangeAsync
 * merges a fresh dashboard into local data: known items get new schedules, unknown ones are
 * inserted, and local items the response no longer lists are deleted, unscheduled ones included.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Appointment;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Mobile.Core.Bus;
using Mobile.Core.SAL;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Dashboard
{
    public class DashBoardManager : SMBaseManager, IDashBoardManager
    {
        [Inject]
        public BusManager BusManager { get; set; }

        [Inject]
        public DashBoardProxy DashBoardProxy { get; set; }
        [Inject]
        public IAppointmentManager AppointmentManager { get; set; }
        [Inject]
        public IWorkOrderManager WorkOrderManager { get; set; }
        [Inject]
        public IPreference Preferences { get; set; }
        [Inject]
        public ISmSessionStorage SmSessionStorage { get; set; }

        public DashBoardManager()
        {
        }

        public async Task GetOrDownloadDashBoardAsync(DateTimeRange schedDatesUtc)
        {
            // DownloadDashBoardAsync logs and swallows its own errors, so this flag is cleared
            // even when the download failed.
            if (SmSessionStorage.NeedReDownloadTodayWorkListData)
            {
                await DownloadDashBoardAsync(schedDatesUtc);
                SmSessionStorage.NeedReDownloadTodayWorkListData = false;
            }
            else
            {
                var dbAppointments = await AppointmentManager.GetAppointmentsByDateAsync(schedDatesUtc);
                var dbWorkOrders = await WorkOrderManager.GetWorkOrdersByDateAsync(schedDatesUtc);

                // Downloads only when both lists are empty; if either has items, local data is
                // used as is.
                if (!dbAppointments.Any() && !dbWorkOrders.Any())
                {
                    await DownloadDashBoardAsync(schedDatesUtc);
                }
            }
        }

        public async Task DownloadDashBoardAsync(DateTimeRange schedDatesUtc)
        {
            // Every exception is logged and swallowed, so the caller cannot tell a failed download
            // from a good one.
            try
            {
                List<Guid> workOrderIds = new List<Guid>();
                List<Guid> appointmentIds = new List<Guid>();
                Logger.Info($"DashBoardManager: DownloadDashBoardAsync {schedDatesUtc}");
                var result = await DashBoardProxy.GetDashBoardAsync(schedDatesUtc);

                var response = result.Data;

                var appointments = response.Data.Appointments;
                await AppointmentManager.UpsertAppointmentsAsync(appointments);

                List<Entities.WorkOrder> orders = response.Data.GetAllOrders();
                await WorkOrderManager.UpsertWorkOrdersAsync(orders);

                workOrderIds = orders.Select(o => o.Id).ToList();
                appointmentIds = appointments.Select(o => o.Id).ToList();

                // Runs only after both upserts, so details are fetched for items already stored;
                // order and appointment details download at the same time.
                await Task.WhenAll(
                        new List<Task>
                        {
                            WorkOrderManager.DownloadWorkOrdersDetailAsync(workOrderIds),
                            AppointmentManager.DownloadAppointmentsDetailAsync(appointmentIds)
                        });

                // Stored in the invariant culture so the timestamp reads the same on any device
                // locale.
                Preferences.SaveStringPreference(Mobile.Core.Constants.LastSyncDateTimeUtc,
                   DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));

                SaveBackOfficeVersion(result.ResponseHeaders);

                // Published only when every step above has succeeded.
                BusManager.Publish(new PurchaseOrdersUpdatedMessage(this));
            }
            catch (Exception ex)
            {
                Logger.Error($"DashBoardManager:DownloadDashBoardAsync [{ex}]");
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Has no try/catch, so proxy and storage failures reach the caller, unlike
        /// DownloadDashBoardAsync.
        /// </summary>
        public async Task ProcessDashBoardScheduleChangeAsync(DateTimeRange schedDatesUtc)
        {
            // Items with no schedule are added to these lists, so they can also be updated or
            // deleted below.
            var existingAppointments = (await AppointmentManager.GetAppointmentsByDateAsync(schedDatesUtc)).ToList();
            var existingWorkOrders = (await WorkOrderManager.GetWorkOrdersByDateAsync(schedDatesUtc)).ToList();

            var workOrdersWithutSchedule = await WorkOrderManager.GetWorkOrdersWithoutScheduleAsync();
            if (workOrdersWithutSchedule.Any())
            {
                existingWorkOrders.AddRange(workOrdersWithutSchedule);
            }

            var appointmentsWithutSchedule = await AppointmentManager.GetAppointmentsWithoutScheduleAsync();
            if (appointmentsWithutSchedule.Any())
            {
                existingAppointments.AddRange(appointmentsWithutSchedule);
            }

            Logger.Info($"DashBoardManager: ProcessDashBoardScheduleChangeAsync {schedDatesUtc}");
            var result = await DashBoardProxy.GetDashBoardAsync(schedDatesUtc);

            var response = result.Data;

            if (response.Data == null)
            {
                Logger.Info("DashBoardManager: ProcessDashBoardScheduleChangeAsync response has no data");
                return;
            }

            var updatedAppointments = new List<Entities.Appointment>();
            // A response without data has returned above, so local items are not deleted
            // because of a missing payload.
            var rescheduledAppointments = response.Data?.Appointments?.ToArray() ?? Array.Empty<Entities.Appointment>();
            foreach (var rescheduledAppointment in rescheduledAppointments)
            {
                // Only the schedule is copied; the rest of the local item stays as it was.
                var updatedAppointment = existingAppointments.FirstOrDefault(app => app.Id == rescheduledAppointment.Id);
                if (updatedAppointment != null)
                {
                    updatedAppointment.Schedule = rescheduledAppointment.Schedule;
                    updatedAppointments.Add(updatedAppointment);
                }
            }

            if (updatedAppointments.Count > 0)
            {
                await AppointmentManager.UpsertAppointmentsAsync(updatedAppointments);
            }

            var updatedWorkOrderItems = new List<Entities.WorkOrder>();
            var rescheduledWorkOrders = response.Data?.GetAllOrders() ?? new List<Entities.WorkOrder>(0);
            foreach (var rescheduledWorkOrder in rescheduledWorkOrders)
            {
                var updatedWorkOrderItem = existingWorkOrders.FirstOrDefault(wo => wo.Id == rescheduledWorkOrder.Id);
                if (updatedWorkOrderItem != null)
                {
                    // Only Schedules is taken from the server copy; other local fields are kept.
                    updatedWorkOrderItem.Schedules = rescheduledWorkOrder.Schedules;
                    updatedWorkOrderItems.Add(updatedWorkOrderItem);
                }
            }

            if (updatedWorkOrderItems.Count > 0)
            {
                await WorkOrderManager.UpsertWorkOrdersAsync(updatedWorkOrderItems);
            }

            // Get list of existing IDs
            var existingAppointmentGuids = existingAppointments.Select(o => o.Id).ToList();
            var existingWorkOrderGuids = existingWorkOrders.Select(o => o.Id).ToList();

            // Check which new Appointments and WorkOrders are new, so we can handle accordingly.
            var insertAppointmentItems = rescheduledAppointments.Where(a1 => existingAppointmentGuids.All(a2 => a1.Id != a2)).ToList();
            var insertWorkOrderItems = rescheduledWorkOrders.Where(w1 => existingWorkOrderGuids.All(w2 => w1.Id != w2)).ToList();

            if (insertAppointmentItems?.Count > 0)
            {
                await AppointmentManager.UpsertAppointmentsAsync(insertAppointmentItems);
            }

            if (insertWorkOrderItems?.Count > 0)
            {
                // Only newly inserted orders get their details downloaded; new appointments are
                // upserted without a detail download.
                var insertWorkOrderGuids = insertWorkOrderItems.Select(w => w.Id).ToList();
                await WorkOrderManager.UpsertWorkOrdersAsync(insertWorkOrderItems);
                await WorkOrderManager.DownloadWorkOrdersDetailAsync(insertWorkOrderGuids);
            }

            // Check which local Appointments and WorkOrders are not in the new Dashboard Response
            // (Not in Date Range anymore), so we can delete them.
            var newAppointmentGuids = rescheduledAppointments?.Select(o => o.Id).ToList();
            var newWorkOrderGuids = rescheduledWorkOrders.Select(o => o.Id).ToList();

            // Example: local A, B, C and response B, D give an updated schedule for B, an insert
            // of D, and deletion of A and C.
            var deleteAppointmentItems = existingAppointments.Where(a1 => newAppointmentGuids.All(a2 => a1.Id != a2)).ToList();
            var deleteWorkOrderItems = existingWorkOrders.Where(w1 => newWorkOrderGuids.All(w2 => w1.Id != w2)).ToList();

            if (deleteAppointmentItems?.Count > 0)
            {
                await AppointmentManager.DeleteAppointmentsAsync(deleteAppointmentItems);
            }

            if (deleteWorkOrderItems?.Count > 0)
            {
                await WorkOrderManager.DeleteWorkOrdersAsync(deleteWorkOrderItems);
            }


            // Written only after every delete and upsert has finished, the same as after a full
            // download.
            Preferences.SaveStringPreference(Mobile.Core.Constants.LastSyncDateTimeUtc,
                DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            SaveBackOfficeVersion(result.ResponseHeaders);
        }

        /// <summary>
        /// Stores only the first header value; without the header, the previously saved version
        /// stays.
        /// </summary>
        private void SaveBackOfficeVersion(System.Net.Http.Headers.HttpResponseHeaders headers)
        {
            if (headers.TryGetValues(Constants.BackOfficeVersionHeader, out IEnumerable<string> headerValues))
            {
                Preferences.SaveStringPreference(Constants.BackOfficeVersion, headerValues.FirstOrDefault());
            }
        }
    }
}
