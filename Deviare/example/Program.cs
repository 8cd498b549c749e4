// Example: plays the event side's part for the Deviare sinks. The interop's plumbing creates each
// sink and sets its delegate fields; the COM server calls its event interface. This host has no
// COM, so this program does both: each event is raised once with no handler (nothing happens) and
// once with a handler that prints what reached it.
using System;
using Deviare;
using DeviareCommonLib;
using DeviareParams;
using DeviareTools;

/// <summary>
/// Empty implementations of the interfaces. Each has a fixed ToString so that Print shows which
/// object reached a handler.
/// </summary>
class Process : IProcess { public override string ToString() { return "Process"; } }
class CallInfo : ICallInfo { public override string ToString() { return "CallInfo"; } }
class RemoteCall : IRemoteCall { public override string ToString() { return "RemoteCall"; } }
class HookItem : Hook { public override string ToString() { return "Hook"; } }

static class Program
{
    static readonly IProcess proc = new Process();
    static readonly ICallInfo info = new CallInfo();
    static readonly IRemoteCall call = new RemoteCall();
    static readonly Hook hook = new HookItem();
    /// <summary>
    /// The enums declare no members, so these casts print as plain numbers: 1 and 2 here, and 3
    /// below.
    /// </summary>
    static readonly HookState oldState = (HookState)1, newState = (HookState)2;
    static readonly ReportMethod method = (ReportMethod)3;

    static void Print(string name, params object[] args)
    {
        // string.Join calls ToString on each argument. OnStateChanged with proc and the two states
        // prints "  OnStateChanged(Process, 1, 2)".
        Console.WriteLine("  " + name + "(" + string.Join(", ", args) + ")");
    }

    /// <summary>
    /// Calls every member of the interface once, through the interface, with the shared sample
    /// arguments.
    /// </summary>
    static void Raise(DHookEvents events)
    {
        events.OnStateChanged(proc, oldState, newState);
        events.OnFunctionCalled(proc, info, call);
        events.OnRemove();
    }

    static void Raise(DHooksEvents events)
    {
        events.OnStateChanged(hook, proc, oldState, newState);
        events.OnFunctionCalled(hook, proc, info, call);
        events.OnRemove(hook);
    }

    static void Raise(DObjLoaderEvents events)
    {
        // Passes 7 as objId and 5 as err, so the error line reads OnObjectError(5, 7).
        events.OnObjectStarted(7);
        events.OnObjectError(5, 7);
        events.OnObjectTerminated(7);
    }

    static void Raise(DComputerProcessesEvents events)
    {
        events.OnProcessStarted(method, proc);
        events.OnProcessTerminated(method, proc);
        events.OnProcessMonitorMatch(proc, "user32.dll", info);
    }

    static void Main()
    {
        Console.WriteLine("DHookEvents_SinkHelper");
        var hookSink = new DHookEvents_SinkHelper();
        Raise(hookSink);
        // The delegate fields are assigned directly, and each lambda's parameters follow the
        // matching handler delegate, here (p, o, n) for OnStateChanged.
        hookSink.m_OnStateChangedDelegate = (p, o, n) => Print("OnStateChanged", p, o, n);
        hookSink.m_OnFunctionCalledDelegate = (p, i, c) => Print("OnFunctionCalled", p, i, c);
        hookSink.m_OnRemoveDelegate = () => Print("OnRemove");
        Raise(hookSink);

        Console.WriteLine("DHooksEvents_SinkHelper");
        var hooksSink = new DHooksEvents_SinkHelper();
        Raise(hooksSink);
        hooksSink.m_OnStateChangedDelegate = (h, p, o, n) => Print("OnStateChanged", h, p, o, n);
        hooksSink.m_OnFunctionCalledDelegate = (h, p, i, c) => Print("OnFunctionCalled", h, p, i, c);
        // This interface's OnRemove passes the hook, so its line prints OnRemove(Hook).
        hooksSink.m_OnRemoveDelegate = h => Print("OnRemove", h);
        Raise(hooksSink);

        Console.WriteLine("DObjLoaderEvents_SinkHelper");
        var loaderSink = new DObjLoaderEvents_SinkHelper();
        Raise(loaderSink);
        loaderSink.m_OnObjectStartedDelegate = id => Print("OnObjectStarted", id);
        loaderSink.m_OnObjectErrorDelegate = (err, id) => Print("OnObjectError", err, id);
        loaderSink.m_OnObjectTerminatedDelegate = id => Print("OnObjectTerminated", id);
        Raise(loaderSink);

        Console.WriteLine("DComputerProcessesEvents_SinkHelper");
        var processesSink = new DComputerProcessesEvents_SinkHelper();
        Raise(processesSink);
        processesSink.m_OnProcessStartedDelegate = (m, p) => Print("OnProcessStarted", m, p);
        processesSink.m_OnProcessTerminatedDelegate = (m, p) => Print("OnProcessTerminated", m, p);
        // The module name prints as given: OnProcessMonitorMatch(Process, user32.dll, CallInfo).
        processesSink.m_OnProcessMonitorMatchDelegate = (p, name, i) => Print("OnProcessMonitorMatch", p, name, i);
        Raise(processesSink);
    }
}
