/*
 * Holds three delegates passed to the constructor: the task, a bool precondition and an Action for
 * a failed precondition. The class runs none of them itself, and each one stays settable after
 * construction.
 */
using System;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities;

public class PromisableTask
{
    public PromisableTask(Func<Task> task, Func<bool> precondition, Action onPreconditionFailed) 
    {
        RetryUntilSuccessfulTask = task;
        Precondition = precondition;
        OnPreconditionFailed = onPreconditionFailed;
    }

    public Func<Task> RetryUntilSuccessfulTask { get; set; }
    public Func<bool> Precondition { get; set; }
    public Action OnPreconditionFailed { get; set; }
}
