/*
 * Owns the user's session. It logs in through LoginProxy, keeps the returned token in the secure
 * store under Constants.SessionKey, and remembers the last user in the local database. Logout is
 * split: LogoutAsync only tells the server, while CompleteLogoutAsync drops the stored session and
 * wipes work orders, appointments, inventory, purchase orders, form templates and lookups. Session
 * queries read the secure store on every call.
 */
using Mobile.Core.DL;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.Entities.Response.Warehouse;
using Veltenex.Mobile.Core.Managers.Form.Entities.Templates;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Services.Login;
using System;
using System.Threading.Tasks;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.User
{
    public class UserManager : SMBaseManager, IUserManager
    {
        [Inject]
        public LoginProxy LoginProxy { get; set; }

        [Inject]
        public ISecureStore SecureStore { get; set; }

        [Inject]
        public ILookUpManager LookUpManager { get; set; }

        /// <summary>
        /// Never throws: an exception from the proxy or the store becomes a failed LoginResult. On
        /// success the JWT is stored as SessionId with the user name upper-cased, while
        /// LastLoggedInUser keeps the name as typed. A failed save of LastLoggedInUser is only
        /// logged and does not fail the login.
        /// </summary>
        public async Task<LoginResult> LoginAsync(string companyId, string userName, string password)
        {
            Logger.Info($"UserManager: Logging in user {userName}");
            try
            {
                var login = await LoginProxy.LoginAsync(companyId, userName, password);
                if (login.Success)
                {
                    SessionInfo session = new SessionInfo()
                    {
                        SessionId = login.Data.Jwt,
                        Username = userName.ToUpper(),
                        CompanyId = companyId,
                        RedirectUrl = login.Data.RedirectUrl
                    };

                    await SecureStore.StoreAsync(Constants.SessionKey, session);
                    SetLastLoggedInUser(new LastLoggedInUser()
                    {
                        Username = userName,
                        CompanyId = companyId,
                    });
                }

                return login;
            }
            catch (Exception ex)
            {
                return new LoginResult(ex);
            }
        }

        /// <summary>
        /// Calls the server only when a session is stored, and does not delete that session itself.
        /// </summary>
        public async Task LogoutAsync()
        {
            Logger.Info("UserManager: LogoutAsync");
            if (HasCurrentSession())
                await LoginProxy.LogoutAsync();
        }

        /// <summary>
        /// The session is deleted first, then each table in turn. An exception stops the remaining
        /// deletions.
        /// </summary>
        public async Task CompleteLogoutAsync()
        {
            Logger.Info($"UserManager: Complete Logout");
            await DeleteCurrentSessionAsync();
            await DbProxy.DeleteAllAsync<Entities.WorkOrder>();
            await DbProxy.DeleteAllAsync<Entities.Appointment>();
            await DbProxy.DeleteAllAsync<WarehouseInventoryModel>();
            await DbProxy.DeleteAllAsync<PurchaseOrder>();
            await DbProxy.DeleteAllAsync<PurchaseOrderDocLink>();
            await DbProxy.DeleteAllAsync<FormManagerTemplate>();
            await DbProxy.DeleteAllAsync<FormManagerTemplateDetail>();
            await LookUpManager.DeleteAllLookUpsAsync();
            Logger.Info($"UserManager: Delete Database END");
        }

        /// <summary>
        /// Reads the row keyed by Guid.Empty, and a read error is logged and treated as no row. The
        /// fallback takes the user and company from the current session, or empty strings when
        /// there is no session.
        /// </summary>
        public LastLoggedInUser GetLastLoggedInUser()
        {
            LastLoggedInUser lastLoggedInUser = null;
            try
            {
                lastLoggedInUser = DbProxy.Get<LastLoggedInUser>(Guid.Empty);
            }
            catch (Exception ex)
            {
                Logger.Error($"GetLastLoggedInUser failed [{ex}]");
            }
            return lastLoggedInUser ?? new LastLoggedInUser()
            {
                Username = GetCurrentSession()?.Username ?? string.Empty,
                CompanyId = GetCurrentSession()?.CompanyId ?? string.Empty
            };
        }

        /// <summary>
        /// Returns false on failure instead of throwing. The error is only logged.
        /// </summary>
        public bool SetLastLoggedInUser(LastLoggedInUser lastLoggedInUser)
        {
            bool result = false;
            try
            {
                DbProxy.SaveWithChildren(lastLoggedInUser);
                result = true;
            }
            catch (Exception ex)
            {
                Logger.Error($"SetLastLoggedInUser failed [{ex}]");
            }
            return result;
        }

        /// <summary>
        /// Removes the key only when a session is stored under it.
        /// </summary>
        public async Task DeleteCurrentSessionAsync()
        {
            if (SecureStore.Retrieve<SessionInfo>(Constants.SessionKey) != null)
                await SecureStore.RemoveAsync(Constants.SessionKey);
            Logger.Info($"UserManager: DeleteCurrentSessionAsync END");
        }

        public SessionInfo GetCurrentSession()
        {
            return SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);
        }

        public bool HasCurrentSession()
        {
            return GetCurrentSession() != null;
        }

        public Task LoginTokenValidationAsync()
        {
            return LoginProxy.ValidateLoginTokenAsync();
        }
    }
}
