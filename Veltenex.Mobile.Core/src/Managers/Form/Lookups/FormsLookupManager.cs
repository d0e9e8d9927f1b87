/*
 * Downloads named lookup lists from the server and caches each one as a single
 * FormManagerLookupData row holding the raw JSON text. Reads deserialize that text on demand. Each
 * lookup class carries a FormManagerLookupDataAttribute whose Name is both the download key and
 * the cached row's Name, so the generic helpers reach the data by type alone. Downloads run in
 * parallel and log their own failures instead of throwing. Reads return empty results when nothing
 * is cached, which is also the state after ClearLookupDataAsync until the next download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Form.Entities.Lookups;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Form.Lookups
{
    public class FormsLookupManager : SMBaseManager
    {
        [Inject]
        public FormsLookupProxy LookupProxy { get; set; }

        /// <summary>
        /// Used only to find the id of the logged-in employee.
        /// </summary>
        [Inject]
        public ILookUpManager LookUpManager { get; set; }

        /// <summary>
        /// Starts all nineteen downloads at once and waits for every one. Each download catches its
        /// own download and save errors, so one failing lookup does not fault the others or this
        /// task.
        /// </summary>
        public async Task TryDownloadAllLookupsAsync()
        {
            Logger.Info($"FormsLookupManager: ForceDownloadOfLookupsAsync");

            await Task.WhenAll(new List<Task>
            {
                TryDownloadLookupAsync<EmployeesLookupData>(),
                TryDownloadLookupAsync<RolesLookupData>(),
                TryDownloadLookupAsync<BusinessUnitsLookupData>(),
                TryDownloadLookupAsync<BranchesLookupData>(),
                TryDownloadLookupAsync<DepartmentsLookupData>(),
                TryDownloadLookupAsync<WorkTypeLookupData>(),
                TryDownloadLookupAsync<TermsLookupData>(),
                TryDownloadLookupAsync<ClientSourceLookupData>(),
                TryDownloadLookupAsync<ClientTypeLookupData>(),
                TryDownloadLookupAsync<MarketingSourceLookupData>(),
                TryDownloadLookupAsync<ContactTypeLookupData>(),
                TryDownloadLookupAsync<CoverageTypeLookupData>(),
                TryDownloadLookupAsync<JobGroupLookupData>(),
                TryDownloadLookupAsync<JobPhaseLookupData>(),
                TryDownloadLookupAsync<ManufacturerLookupData>(),
                TryDownloadLookupAsync<ReasonCodeLookupData>(),
                TryDownloadLookupAsync<ServiceWindowLookupData>(),
                TryDownloadLookupAsync<SystemLookupData>(),
                TryDownloadLookupAsync<WarehouseLookupData>(),
            });
        }

        public async Task ClearLookupDataAsync()
        {
            Logger.Info($"FormsLookupManager: Clearing local cache of documents");

            // Removes every cached lookup row whatever its name. All getters then return empty
            // results until lookups are downloaded again.
            await DbProxy.DeleteAllAsync<FormManagerLookupData>();
        }

        /// <summary>
        /// Returns null when no employee is logged in. It also returns null when no cached employee
        /// row has an Id string exactly equal to that employee's EmpId.
        /// </summary>
        public async Task<FormsManagerEmployeeResult> GetCurrentLoggedFormsManagerEmployee()
        {
            var currentUser = await LookUpManager.GetLoggedEmployeesAsync();
            if (currentUser == null) return null;

            return GetEmployeeLookupResults()
                .FirstOrDefault(e => e.Id == currentUser.EmpId);
        }

        /// <summary>
        /// Uses a separate helper because employee rows carry fields that the shared
        /// FormsManagerLookupResult shape would drop on deserialization.
        /// </summary>
        public IEnumerable<FormsManagerEmployeeResult> GetEmployeeLookupResults()
        {
            return GetEmployeeLookupResults<EmployeesLookupData>();
        }

        public IEnumerable<IdNameResult> GetRoleLookupResults()
        {
            return GetLookupResults<RolesLookupData>();
        }

        public IEnumerable<IdNameResult> GetBusinessUnitsLookupResults()
        {
            return GetLookupResults<BusinessUnitsLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetBranchLookupResults()
        {
            return GetLookupResults<BranchesLookupData>();
        }


        public IEnumerable<FormsManagerLookupResult> GetDepartmentsLookupResults()
        {
            return GetLookupResults<DepartmentsLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetWorkTypeLookupResults()
        {
            return GetLookupResults<WorkTypeLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetTermsLookupResults()
        {
            return GetLookupResults<TermsLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetClientSourceLookupResults()
        {
            return GetLookupResults<ClientSourceLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetClientTypeLookupResults()
        {
            return GetLookupResults<ClientTypeLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetMarketingSourceLookupResults()
        {
            return GetLookupResults<MarketingSourceLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetContactTypeLookupResults()
        {
            return GetLookupResults<ContactTypeLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetCoverageTypeLookupResults()
        {
            return GetLookupResults<CoverageTypeLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetJobGroupLookupResults()
        {
            return GetLookupResults<JobGroupLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetJobPhaseLookupDataResults()
        {
            return GetLookupResults<JobPhaseLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetManufacturerLookupDataResults()
        {
            return GetLookupResults<ManufacturerLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetReasonCodeLookupDataResults()
        {
            return GetLookupResults<ReasonCodeLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetServiceWindowLookupDataResults()
        {
            return GetLookupResults<ServiceWindowLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetSystemLookupDataResults()
        {
            return GetLookupResults<SystemLookupData>();
        }

        public IEnumerable<FormsManagerLookupResult> GetWarehouseLookupDataResults()
        {
            return GetLookupResults<WarehouseLookupData>();
        }

        /// <summary>
        /// Reads the attribute on T, loads the cached row with that name and deserializes its Data
        /// JSON as id/name/description rows. T must carry FormManagerLookupDataAttribute, because
        /// dataName.Name is read unguarded.
        /// </summary>
        private IEnumerable<FormsManagerLookupResult> GetLookupResults<T>()
        {
            var typeInfo = typeof(T).GetTypeInfo();
            var dataName = typeInfo.GetCustomAttributes(typeof(FormManagerLookupDataAttribute), false).SingleOrDefault()
                as FormManagerLookupDataAttribute;

            // Takes the first row with that name. The download path deletes older rows first, so
            // normally only one exists.
            var lookupData = DbProxy.FirstOrDefault<FormManagerLookupData>(a => a.Name == dataName.Name);

            // With no cached row the method returns an empty sequence rather than null, so callers
            // can enumerate the result directly.
            if (lookupData.IsNull())
            {
                return Enumerable.Empty<FormsManagerLookupResult>();
            }

            // The JSON is parsed again on every call. No parsed result is kept between reads.
            return JsonConvert.DeserializeObject<IEnumerable<FormsManagerLookupResult>>(lookupData.Data);
        }

        /// <summary>
        /// Follows the same steps but reads one captioned object. With nothing cached it returns a
        /// new instance whose Caption and Items are null.
        /// </summary>
        private FormsManagerBranchResult GetBranchesLookupResults<T>()
        {
            var typeInfo = typeof(T).GetTypeInfo();
            var dataName = typeInfo.GetCustomAttributes(typeof(FormManagerLookupDataAttribute), false).SingleOrDefault()
                as FormManagerLookupDataAttribute;

            var lookupData = DbProxy.FirstOrDefault<FormManagerLookupData>(a => a.Name == dataName.Name);

            if (lookupData.IsNull())
            {
                return new FormsManagerBranchResult();
            }

            return JsonConvert.DeserializeObject<FormsManagerBranchResult>(lookupData.Data);
        }

        /// <summary>
        /// Follows the same steps as GetLookupResults, but deserializes into employee rows so Email
        /// and the role fields are kept.
        /// </summary>
        private IEnumerable<FormsManagerEmployeeResult> GetEmployeeLookupResults<T>()
        {
            var typeInfo = typeof(T).GetTypeInfo();
            var dataName = typeInfo.GetCustomAttributes(typeof(FormManagerLookupDataAttribute), false).SingleOrDefault()
                as FormManagerLookupDataAttribute;

            var lookupData = DbProxy.FirstOrDefault<FormManagerLookupData>(a => a.Name == dataName.Name);

            if (lookupData.IsNull())
            {
                return Enumerable.Empty<FormsManagerEmployeeResult>();
            }

            return JsonConvert.DeserializeObject<IEnumerable<FormsManagerEmployeeResult>>(lookupData.Data);
        }

        /// <summary>
        /// Downloads one lookup under the attribute name on T. Only on HTTP 200 does it replace the
        /// cache: every row with that name is deleted, then one new row with a fresh Guid is saved.
        /// </summary>
        private async Task TryDownloadLookupAsync<T>()
        {
            var typeInfo = typeof(T).GetTypeInfo();
            var dataName = typeInfo.GetCustomAttributes(typeof(FormManagerLookupDataAttribute), false).SingleOrDefault()
                as FormManagerLookupDataAttribute;
            var name = dataName?.Name;

            if (name == null)
                Logger.Error($"FormsLookupManager: Failed to download lookup data: name is null");

            try
            {
                Logger.Info($"FormsLookupManager: Downloading lookup data for {name}");

                var response = await LookupProxy.DownloadLookupAsync(name);

                // Any other status code leaves the existing cached row untouched, so earlier data
                // stays readable.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var lookup = new FormManagerLookupData()
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        Data = response.Content
                    };

                    // Deleting before saving makes a re-download replace the row rather than add a
                    // duplicate. If the save then throws, no row remains for that name and the
                    // catch only logs.
                    await DbProxy.DeleteWhereAsync<FormManagerLookupData>(l => l.Name == name).ConfigureAwait(false);
                    await DbProxy.SaveWithChildrenAsync(lookup).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Proxy, HTTP and database errors all end here, so TryDownloadAllLookupsAsync
                // never receives an exception from a single lookup.
                Logger.Error($"FormsLookupManager: Failed to download lookup data for {name}", ex);
            }
        }
    }
}
