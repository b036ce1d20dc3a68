using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
public static class TaskExtensions
{
    /// <summary>
    /// Lets the task run on without waiting for it; a fault is observed so it is not rethrown later.
    /// </summary>
    public static void NoWait(this Task task)
    {
        task.ContinueWith(x => x.Exception, TaskContinuationOptions.OnlyOnFaulted);
    }
}
