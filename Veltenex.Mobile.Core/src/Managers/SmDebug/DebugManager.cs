/*
 * Passes injected services to its base class and checks a debug code, which is valid only when it
 * equals the current date.
 */
using System;
using Mobile.Core.BL.Managers;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.ServerAccess.Proxies;

namespace Veltenex.Mobile.Core.Managers.SmDebug
{
    public class DebugManager : DebugManagerBase
    {
	    public DebugManager(ILogger logger, DebugProxy debugProxy, RestDatabaseProxy restDatabaseProxy, DatabaseProxy dbProxy, IPathUtility pathUtility, 
			    IConfiguration configuration, ISecureStore secureStore)
	    {
		    Logger        = logger;
		    DebugProxy    = debugProxy;
		    RestDbProxy   = restDatabaseProxy;
		    DbProxy       = dbProxy;
		    PathUtility   = pathUtility;
		    Configuration = configuration;
		    SecureStore   = secureStore;
	    }
	    
	    #region Validate Password

        public bool ValidatePassword(string password)
        {
            // These two codes switch the FTNI base URL to the configured production or test URL as
            // a side effect, and they still return false because they never match the
            // eight-character date string.
            if (password == "0001")
            {
              Configuration.FTNIBaseUrl = Configuration.FTNIProdUrl;
            }

            if (password == "0002")
            {
              Configuration.FTNIBaseUrl = Configuration.FTNITestUrl;
            }

            // Accepts only trimmed input equal to today's local date written as two-digit month,
            // two-digit day and four-digit year.
            return DateTime.Now.ToString("MMddyyyy").Equals(password.Trim(), StringComparison.CurrentCultureIgnoreCase);
        }
	    
	    #endregion
    }
}
