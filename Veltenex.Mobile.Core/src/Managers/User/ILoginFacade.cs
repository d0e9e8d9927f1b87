/*
 * Logs in with a company id, user name and password, logs out with a success flag, and starts
 * processes with a flag for silent login.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.User;

public interface ILoginFacade
{
    Task<LoginResult> LoginAsync(string companyId, string userName, string password);
    Task<bool> LogoutAsync();
    Task InitProcesses(bool isSilentLogin);
}
