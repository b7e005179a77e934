using System.Net.NetworkInformation;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using LorveRel.Log;
using LorveRel.SmartThreadPool;
using LorveRel.SmartThreadPool.Internal;

namespace LorveRel.SmartThreadPool
{
    /// <summary>
    /// Declared in this namespace, these take precedence over System.Action here and are distinct
    /// types, so a System.Action cannot be passed where one of these is expected.
    /// </summary>
    public delegate void Action();
    public delegate void Action<T1, T2>(T1 arg1, T2 arg2);
    public delegate void Action<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
    public delegate void Action<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

    /// <summary>
    /// Flags: Always is 3 (1|2), so test with a bitwise AND; WhenWorkItemCanceled alone also
    /// matches inside Always.
    /// </summary>
    [System.Flags]
    public enum CallToPostExecute
    {
        Never = 0,
        WhenWorkItemCanceled = 1,
        WhenWorkItemNotCanceled = 2,
        Always = WhenWorkItemCanceled | WhenWorkItemNotCanceled
    }

    /// <summary>
    /// Like the Action set, these are separate from System.Func; a System.Func must be wrapped to
    /// pass where these are expected.
    /// </summary>
    public delegate TResult Func<TResult>();
    public delegate TResult Func<T, TResult>(T arg1);
    public delegate TResult Func<T1, T2, TResult>(T1 arg1, T2 arg2);
    public delegate TResult Func<T1, T2, T3, TResult>(T1 arg1, T2 arg2, T3 arg3);
    public delegate TResult Func<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

    public interface ISTPPerformanceCountersReader
    {
        long InUseThreads { get; }
        long ActiveThreads { get; }
        long WorkItemsQueued { get; }
        long WorkItemsProcessed { get; }
    }

    public interface IWaitableResult
    {
        IWorkItemResult GetWorkItemResult();
        IWorkItemResult<TResult> GetWorkItemResultT<TResult>();
    }

    /// <summary>
    /// Inherits IWaitableResult, so every typed result also offers GetWorkItemResult and
    /// GetWorkItemResultT.
    /// </summary>
    public interface IWorkItemResult<TResult> : IWaitableResult
    {
        TResult GetResult();
        TResult GetResult(int millisecondsTimeout, bool exitContext);
        TResult GetResult(System.TimeSpan timeout, bool exitContext);
        TResult GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle);
        TResult GetResult(System.TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle);
        TResult GetResult(out System.Exception e);
        TResult GetResult(int millisecondsTimeout, bool exitContext, out System.Exception e);
        TResult GetResult(System.TimeSpan timeout, bool exitContext, out System.Exception e);
        TResult GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle, out System.Exception e);
        TResult GetResult(System.TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle, out System.Exception e);
        bool IsCompleted { get; }
        bool IsCanceled { get; }
        object State { get; }
        bool Cancel();
        bool Cancel(bool abortExecution);
        WorkItemPriority WorkItemPriority { get; }
        TResult Result { get; }
        object Exception { get; }
    }

    // Summary:
    //     A delegate to call after the callback method completed
    //
    // Parameters:
    //   wir:
    //     The work item result object
    public delegate void PostExecuteWorkItemCallback(IWorkItemResult wir);

    //
    // Summary:
    //     A delegate to call after the callback method completed
    //
    // Parameters:
    //   wir:
    //     The work item result object
    //
    // Type parameters:
    //   TResult:
    //     The result type of the work item result
    public delegate void PostExecuteWorkItemCallback<TResult>(IWorkItemResult<TResult> wir);

    public delegate void ThreadInitializationHandler();
    public delegate void ThreadTerminationHandler();

    //
    // Summary:
    //     A delegate that represents the method to run as the work item
    //
    // Parameters:
    //   state:
    //     A state object for the method to run
    //
    // Returns:
    //     The result of the operation
    public delegate object WorkItemCallback(object state);

    /// <summary>
    /// Ordered lowest to highest: Normal is 2, and default(WorkItemPriority) is Lowest.
    /// </summary>
    public enum WorkItemPriority
    {
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest
    }

    public delegate void WorkItemsGroupIdleHandler(IWorkItemsGroup workItemsGroup);

    /// <summary>
    /// The object form of IWorkItemResult&lt;TResult&gt;, taken by PostExecuteWorkItemCallback.
    /// </summary>
    public interface IWorkItemResult : IWorkItemResult<object>
    {
    }

    /// <summary>
    /// A group of work items, as handed to WorkItemsGroupIdleHandler.
    /// </summary>
    public interface IWorkItemsGroup
    {
    }
}

namespace LorveRel.SmartThreadPool.Internal
{
    public interface IHasWorkItemPriority
    {
        WorkItemPriority WorkItemPriority { get; }
    }

    internal interface IInternalWaitableResult
    {
        IWorkItemResult GetWorkItemResult();
    }

    internal interface IInternalWorkItemResult
    {
        event WorkItemStateCallback OnWorkItemStarted;
        event WorkItemStateCallback OnWorkItemCompleted;
    }

    internal delegate void WorkItemStateCallback(WorkItem workItem);

    /// <summary>
    /// A queued work item, as handed to WorkItemStateCallback.
    /// </summary>
    internal class WorkItem
    {
    }
}
