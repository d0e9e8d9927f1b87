/*
 * Loads reference data with two GETs, the employee list and the combined mobile lookups, each
 * unwrapping the RestResponse's Data and then the Response's Data before returning it.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies;

public class LookUpProxy : SMBaseProxy
{
    private const string LookUpEmployeeEndPoint = "employees";
    private const string AllLookUpsEndPoint = "Type/Mobile/Lookups";

    public async Task<List<Employee>> GetEmployeesAsync()
    {
        var uri = BuildRequestUri(LookUpEmployeeEndPoint);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri);

        var employeesResponse = await RestClient.RequestAsync<Response<List<Employee>>>(httpRequest);
        return employeesResponse.Data.Data;
    }

    public async Task<AllLookUps> GetAllLookUpsAsync()
    {
        var uri = BuildRequestUri(AllLookUpsEndPoint);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri);

        var result = await RestClient.RequestAsync<Response<AllLookUps>>(httpRequest);
        return result.Data.Data;
    }

}
