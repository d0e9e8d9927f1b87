/*
 * Keeps local copies of server look-up data and reads them back. Look-ups are fetched from
 * LookUpProxy and written through DbProxy, and the tables handled are found by reflection over the
 * public properties of AllLookUps. Employees are downloaded separately. The logged-in employee is
 * found by matching the session in SecureStore against the saved rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.LookUp
{
	public class LookUpManager : SMBaseManager, ILookUpManager 
	{
		[Inject]
		public LookUpProxy LookUpProxy { get; set; }
		
		[Inject]
		public global::Mobile.Core.DL.ISecureStore SecureStore { get; set; }
		
		public LookUpManager() 
		{}

		public async Task DownloadEmployeesAsync()
		{
			Logger.Info("LookUpManager: DownloadEmployeesAsync START");
			var employees = await LookUpProxy.GetEmployeesAsync();
			// Employees are saved with their children, and no DeleteAll is issued before this
			// save.
			await DbProxy.SaveWithChildrenAsync(employees);
			Logger.Info("LookUpManager: DownloadEmployeesAsync END");
		}
		public async Task RefreshAllLookUpsAsync()
		{
			Logger.Info("LookUpManager: RefreshAllLookUpsAsync START");
			var lookUps = await LookUpProxy.GetAllLookUpsAsync();
			// Every public property of AllLookUps must hold a non-null sequence of
			// VeltenexBusinessEntityBase, or the cast or list copy throws.
			var allLookUps = typeof(AllLookUps).GetProperties();

			foreach (var lookUpObject in allLookUps)
			{
				// The property is looked up by name on the runtime type of the returned object, so
				// that object needs a property of the same name.
				var lookUpObjectValue = lookUps.GetType().GetProperty(lookUpObject.Name).GetValue(lookUps, null);
				var valuesAsVelteNexEntityBase = new List<VeltenexBusinessEntityBase>((IEnumerable<VeltenexBusinessEntityBase>)lookUpObjectValue);

				// Each property is replaced in its own transaction. Its delete and save succeed or
				// fail together, but a failure on a later property leaves the earlier ones already
				// refreshed.
				await DbProxy.RunInTransactionAsync(
					() =>
					{
						// The table to clear comes from the first element's runtime type. An empty
						// list clears nothing, so old rows of that type stay.
						if (valuesAsVelteNexEntityBase?.Count > 0)
							DbProxy.DeleteAll(valuesAsVelteNexEntityBase.First().GetType());
						DbProxy.SaveWithChildren(valuesAsVelteNexEntityBase);
					});
			}
			Logger.Info("LookUpManager: RefreshAllLookUpsAsync END");
		}

		public async Task<List<Employee>> GetEmployeesAsync()
		{
			var allEmployees = await DbProxy.AllWithChildrenAsync<Employee>();
			return  allEmployees.ToList();
		}
		public async Task DownloadLookUpsAsync()
		{
			Logger.Info("LookUpManager: DownloadAllLookUpsAsync");
			await RefreshAllLookUpsAsync();
		}

		public async Task<Employee> GetLoggedEmployeesAsync()
		{
			Employee employee = null;
			// Never returns null. With no stored session, or no employee whose EmpId equals the
			// session's Username, a new empty Employee is returned.
			var currentUser = SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);
			if (currentUser != null)
			{
				var allEmployee = await GetEmployeesAsync();
				 employee = allEmployee.FirstOrDefault(e => e.EmpId == currentUser.Username);
			}
			if(employee == null)
				employee = new Employee();
			
			return employee;
		}
		public async Task<List<PhoneType>> GetPhoneTypesAsync()
		{
			var phoneTypes = await DbProxy.AllWithChildrenAsync<PhoneType>();
			return phoneTypes.ToList();
		}
		
		public async Task<List<WorkType>>GetWorkTypesAsync()
		{
			var workTypes = await DbProxy.AllWithChildrenAsync<WorkType>();
			return workTypes.ToList();
		}
		public async Task<List<Department>>GetDepartmentsAsync()
		{
			var departments = await DbProxy.AllWithChildrenAsync<Department>();
			return departments.ToList();
		}

		public async Task<List<SignatureType>> GetSignatureTypesAsync()
		{
			var signatureTypes = await DbProxy.AllWithChildrenAsync<SignatureType>();
			return signatureTypes.ToList();
		}
		
		public async Task DeleteAllLookUpsAsync()
		{
			var allLookUps = typeof(AllLookUps).GetProperties();

			foreach (var lookUpObject in allLookUps)
			{
				// Only generic properties whose element type derives from
				// VeltenexBusinessEntityBase name a table; anything else is skipped.
				if (lookUpObject.PropertyType.IsGenericType)
				{
					// For example, a property of type List<Vendor> yields Vendor, and that is the
					// table cleared below.
					var objectType = 	lookUpObject.PropertyType.GetGenericArguments().FirstOrDefault();

					if (objectType.IsSubclassOf(typeof(VeltenexBusinessEntityBase)))
					{
						Logger.Info(this.GetType().Name + ": Deleting " + objectType?.Name + " Table");
						// Each table is cleared in a separate transaction, one after another.
						await DbProxy.RunInTransactionAsync(
							() =>
							{
								DbProxy.DeleteAll(objectType);
							});
					}
				}
			}
		}
		public async Task<List<TermType>> GetTermTypesAsync()
		{
			var termTypes = await DbProxy.AllWithChildrenAsync<TermType>();
			return termTypes.ToList();
		}
		
		public async Task<List<Vendor>> GetVendorsAsync()
		{
			var vendors = await DbProxy.AllWithChildrenAsync<Vendor>();
			return vendors.ToList();
		}
	}
}
