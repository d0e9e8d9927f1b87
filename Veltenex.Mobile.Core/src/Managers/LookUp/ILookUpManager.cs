/*
 * Lookup lists (employees, phone, work, signature and term types, departments and vendors), with
 * calls to download, refresh or delete them.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.LookUp;

public interface ILookUpManager
{
    Task RefreshAllLookUpsAsync();
    Task<List<Employee>> GetEmployeesAsync();
    Task DownloadLookUpsAsync();
    /// <summary>
    /// The order manager puts this employee's EmpId on schedules it adds.
    /// </summary>
    Task<Employee> GetLoggedEmployeesAsync();
    Task<List<PhoneType>> GetPhoneTypesAsync();
    Task<List<WorkType>> GetWorkTypesAsync();
    Task<List<Department>> GetDepartmentsAsync();
    Task<List<SignatureType>> GetSignatureTypesAsync();
    Task DeleteAllLookUpsAsync();
    Task<List<TermType>> GetTermTypesAsync();
    Task<List<Vendor>> GetVendorsAsync();
}
