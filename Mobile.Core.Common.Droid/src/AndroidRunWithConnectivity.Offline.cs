using System;
using System.Threading.Tasks;

namespace Mobile.Core.Common.Droid
{
    public partial class AndroidRunWithConnectivity
    {
        /// <summary>
        /// Runs the task with no dialog; a failure shows errorMsg, or the shared offline text, and
        /// gives default.
        /// </summary>
        public Task<T> RunOffline<T>(Func<Task<T>> task, string errorMsg = null)
        {
            return RunOfflineWithDialog(task, null, errorMsg.IsEmpty() ? CommonStrings.BaseOfflineError : errorMsg);
        }

        public Task RunOffline(Func<Task> task)
        {
            return RunOffline(async () =>
            {
                await task();
                return true;
            });
        }

        public Task RunOfflineWithDialog(Task task, string progressDialogMsg = null)
        {
            return RunOfflineWithDialog(async () =>
            {
                await task;
                return true;
            }, progressDialogMsg);
        }
    }
}
