// Stand-in for the rest of the Deviare interop assembly (a Windows COM hooking library that no
// registry serves): the declarations the event sink helpers use, and nothing else.

namespace DeviareCommonLib
{
    public enum HookState { }

    public enum ReportMethod { }
}

namespace DeviareTools
{
    public interface IProcess { }
}

namespace DeviareParams
{
    public interface ICallInfo { }
}

namespace Deviare
{
    using DeviareCommonLib;
    using DeviareParams;
    using DeviareTools;

    public interface Hook { }

    public interface IRemoteCall { }

    /// <summary>
    /// These interfaces carry no COM attributes in this stub, whereas the library's imported event
    /// interfaces have Guid and InterfaceType attributes.
    /// </summary>
    public interface DHookEvents
    {
        void OnStateChanged(IProcess proc, HookState oldState, HookState newState);
        void OnFunctionCalled(IProcess proc, ICallInfo callInfo, IRemoteCall pCall);
        void OnRemove();
    }

    public delegate void DHookEvents_OnStateChangedEventHandler(IProcess proc, HookState oldState, HookState newState);
    public delegate void DHookEvents_OnFunctionCalledEventHandler(IProcess proc, ICallInfo callInfo, IRemoteCall pCall);
    public delegate void DHookEvents_OnRemoveEventHandler();

    public interface DHooksEvents
    {
        void OnStateChanged(Hook hook, IProcess proc, HookState oldState, HookState newState);
        void OnFunctionCalled(Hook hook, IProcess proc, ICallInfo callInfo, IRemoteCall pCall);
        void OnRemove(Hook hook);
    }

    public delegate void DHooksEvents_OnStateChangedEventHandler(Hook hook, IProcess proc, HookState oldState, HookState newState);
    public delegate void DHooksEvents_OnFunctionCalledEventHandler(Hook hook, IProcess proc, ICallInfo callInfo, IRemoteCall pCall);
    public delegate void DHooksEvents_OnRemoveEventHandler(Hook hook);

    public interface DObjLoaderEvents
    {
        void OnObjectStarted(int objId);
        void OnObjectError(int err, int objId);
        void OnObjectTerminated(int objId);
    }

    public delegate void DObjLoaderEvents_OnObjectStartedEventHandler(int objId);
    public delegate void DObjLoaderEvents_OnObjectErrorEventHandler(int err, int objId);
    public delegate void DObjLoaderEvents_OnObjectTerminatedEventHandler(int objId);

    public interface DComputerProcessesEvents
    {
        void OnProcessStarted(ReportMethod reportMethod, IProcess proc);
        void OnProcessTerminated(ReportMethod reportMethod, IProcess proc);
        void OnProcessMonitorMatch(IProcess proc, string moduleName, ICallInfo callInfo);
    }

    public delegate void DComputerProcessesEvents_OnProcessStartedEventHandler(ReportMethod reportMethod, IProcess proc);
    public delegate void DComputerProcessesEvents_OnProcessTerminatedEventHandler(ReportMethod reportMethod, IProcess proc);
    public delegate void DComputerProcessesEvents_OnProcessMonitorMatchEventHandler(IProcess proc, string moduleName, ICallInfo callInfo);
}
