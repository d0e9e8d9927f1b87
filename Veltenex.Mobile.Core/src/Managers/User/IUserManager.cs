/*
 * Covers the user session: login, LogoutAsync and CompleteLogoutAsync, the current session, and
 * the last logged-in user, whose user name MainApplication attaches to crash reports.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.User;

public interface IUserManager
{
    Task<LoginResult> LoginAsync(string companyId, string userName, string password);
    Task LogoutAsync();
    Task CompleteLogoutAsync();
    LastLoggedInUser GetLastLoggedInUser();
    bool SetLastLoggedInUser(LastLoggedInUser lastLoggedInUser);
    SessionInfo GetCurrentSession();
    bool HasCurrentSession();
}
