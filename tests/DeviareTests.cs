/*
 * Checks each of the four event sink helpers in two phases: first every event is raised while its
 * delegate field is still null, and the test only goes on if those calls return without throwing;
 * then each delegate is set in turn, and the test checks that the matching event hands it the same
 * arguments in the same order. The nested classes and fields give each argument an object of its
 * own, so equality shows that these exact objects came through.
 */
using Deviare;
using DeviareCommonLib;
using DeviareParams;
using DeviareTools;
using Xunit;

public class DeviareTests
{
    class Process : IProcess { }
    class CallInfo : ICallInfo { }
    class RemoteCall : IRemoteCall { }
    class HookItem : Hook { }

    readonly IProcess proc = new Process();
    readonly ICallInfo info = new CallInfo();
    readonly IRemoteCall call = new RemoteCall();
    readonly Hook hook = new HookItem();
    /// <summary>
    /// Two different values, so a call that swapped old and new state would fail the array
    /// comparison.
    /// </summary>
    readonly HookState oldState = (HookState)1, newState = (HookState)2;

    [Fact]
    public void HookSinkForwardsEachCallAndDropsItWithoutDelegate()
    {
        // These calls come before any delegate is set, so they check that an event with no handler
        // is dropped rather than raising an exception.
        var sink = new DHookEvents_SinkHelper();
        sink.OnStateChanged(proc, oldState, newState);
        sink.OnFunctionCalled(proc, info, call);
        sink.OnRemove();

        // got records the arguments in the order the delegate received them; Assert.Equal compares
        // the arrays element by element.
        object[] got = null;
        int removed = 0;
        sink.m_OnStateChangedDelegate = (p, o, n) => got = new object[] { p, o, n };
        sink.OnStateChanged(proc, oldState, newState);
        Assert.Equal(new object[] { proc, oldState, newState }, got);
        sink.m_OnFunctionCalledDelegate = (p, i, c) => got = new object[] { p, i, c };
        sink.OnFunctionCalled(proc, info, call);
        Assert.Equal(new object[] { proc, info, call }, got);
        // OnRemove passes no arguments, so a counter is the only way to see the call; 1 shows it
        // was forwarded exactly once.
        sink.m_OnRemoveDelegate = () => removed++;
        sink.OnRemove();
        Assert.Equal(1, removed);
    }

    [Fact]
    public void HooksSinkForwardsEachCallWithItsHookAndDropsItWithoutDelegate()
    {
        var sink = new DHooksEvents_SinkHelper();
        sink.OnStateChanged(hook, proc, oldState, newState);
        sink.OnFunctionCalled(hook, proc, info, call);
        sink.OnRemove(hook);

        object[] got = null;
        sink.m_OnStateChangedDelegate = (h, p, o, n) => got = new object[] { h, p, o, n };
        sink.OnStateChanged(hook, proc, oldState, newState);
        Assert.Equal(new object[] { hook, proc, oldState, newState }, got);
        sink.m_OnFunctionCalledDelegate = (h, p, i, c) => got = new object[] { h, p, i, c };
        sink.OnFunctionCalled(hook, proc, info, call);
        Assert.Equal(new object[] { hook, proc, info, call }, got);
        // Here OnRemove carries the hook, unlike the single-hook sink above, so the recorded array
        // holds just that hook.
        sink.m_OnRemoveDelegate = h => got = new object[] { h };
        sink.OnRemove(hook);
        Assert.Equal(new object[] { hook }, got);
    }

    [Fact]
    public void ObjLoaderSinkForwardsEachCallAndDropsItWithoutDelegate()
    {
        var sink = new DObjLoaderEvents_SinkHelper();
        sink.OnObjectStarted(1);
        sink.OnObjectError(2, 3);
        sink.OnObjectTerminated(4);

        object[] got = null;
        // Started and terminated both pass only an id, so each lambda adds a tag to show which
        // callback wrote got.
        sink.m_OnObjectStartedDelegate = id => got = new object[] { "started", id };
        sink.OnObjectStarted(1);
        Assert.Equal(new object[] { "started", 1 }, got);
        // The distinct values 2 and 3 show that the error code and the id keep their order.
        sink.m_OnObjectErrorDelegate = (err, id) => got = new object[] { err, id };
        sink.OnObjectError(2, 3);
        Assert.Equal(new object[] { 2, 3 }, got);
        sink.m_OnObjectTerminatedDelegate = id => got = new object[] { "terminated", id };
        sink.OnObjectTerminated(4);
        Assert.Equal(new object[] { "terminated", 4 }, got);
    }

    [Fact]
    public void ComputerProcessesSinkForwardsEachCallAndDropsItWithoutDelegate()
    {
        var sink = new DComputerProcessesEvents_SinkHelper();
        var method = (ReportMethod)1;
        sink.OnProcessStarted(method, proc);
        sink.OnProcessTerminated(method, proc);
        sink.OnProcessMonitorMatch(proc, "kernel32.dll", info);

        object[] got = null;
        // The tags tell started from terminated, because both get the same method and process.
        sink.m_OnProcessStartedDelegate = (m, p) => got = new object[] { "started", m, p };
        sink.OnProcessStarted(method, proc);
        Assert.Equal(new object[] { "started", method, proc }, got);
        sink.m_OnProcessTerminatedDelegate = (m, p) => got = new object[] { "terminated", m, p };
        sink.OnProcessTerminated(method, proc);
        Assert.Equal(new object[] { "terminated", method, proc }, got);
        sink.m_OnProcessMonitorMatchDelegate = (p, name, i) => got = new object[] { p, name, i };
        sink.OnProcessMonitorMatch(proc, "kernel32.dll", info);
        Assert.Equal(new object[] { proc, "kernel32.dll", info }, got);
    }
}
