/*
 * Adapts four COM event interfaces to .NET delegates. Each sink class implements one event
 * interface. Each callback it receives checks its matching public delegate field and, if one is
 * set, invokes it with the same arguments in the same order. The delegate fields and the cookie
 * field are public, so code that holds a sink can attach handlers and keep a cookie. The sinks
 * share no state with one another. Warning 1591, missing XML documentation, stays suppressed until
 * the end of the file.
 */
#pragma warning disable 1591

namespace Deviare
{
    using System.Security;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ClassInterface None means COM gets no generated class interface, so COM callers reach the
    /// sink only through the event interface it implements. FHidden marks the type as hidden in the
    /// type library.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class DHookEvents_SinkHelper : DHookEvents
    {
        
        /// <summary>
        /// Each delegate field backs one callback, and while it is null the matching callback does
        /// nothing.
        /// </summary>
        public DHookEvents_OnStateChangedEventHandler m_OnStateChangedDelegate;
        
        public DHookEvents_OnFunctionCalledEventHandler m_OnFunctionCalledDelegate;
        
        public DHookEvents_OnRemoveEventHandler m_OnRemoveDelegate;
        
        /// <summary>
        /// Int slot for a connection cookie; within these classes only the constructor writes it,
        /// setting it to zero.
        /// </summary>
        public int m_dwCookie;
        
        public void OnStateChanged(DeviareTools.IProcess proc, DeviareCommonLib.HookState oldState, DeviareCommonLib.HookState newState)
        {
            // Because of the null check, a callback with no handler attached is dropped without
            // notice. An exception thrown by an attached handler propagates to whoever called
            // OnStateChanged.
            if ((this.m_OnStateChangedDelegate != null))
            {
                this.m_OnStateChangedDelegate(proc, oldState, newState);
            }
        }
        
        public void OnFunctionCalled(DeviareTools.IProcess proc, DeviareParams.ICallInfo callInfo, IRemoteCall pCall)
        {
            if ((this.m_OnFunctionCalledDelegate != null))
            {
                this.m_OnFunctionCalledDelegate(proc, callInfo, pCall);
            }
        }
        
        public void OnRemove()
        {
            if ((this.m_OnRemoveDelegate != null))
            {
                this.m_OnRemoveDelegate();
            }
        }
        
        /// <summary>
        /// Internal, so only code in this assembly can create a sink; the explicit assignments
        /// repeat the field defaults.
        /// </summary>
        internal DHookEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnStateChangedDelegate = null;
            this.m_OnFunctionCalledDelegate = null;
            this.m_OnRemoveDelegate = null;
        }
    }
    
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class DHooksEvents_SinkHelper : DHooksEvents
    {
        
        /// <summary>
        /// Unlike the single-hook sink, every callback here also receives the Hook, so one handler
        /// can serve many hooks and tell which one raised the event.
        /// </summary>
        public DHooksEvents_OnStateChangedEventHandler m_OnStateChangedDelegate;
        
        public DHooksEvents_OnFunctionCalledEventHandler m_OnFunctionCalledDelegate;
        
        public DHooksEvents_OnRemoveEventHandler m_OnRemoveDelegate;
        
        public int m_dwCookie;
        
        public void OnStateChanged(Hook hook, DeviareTools.IProcess proc, DeviareCommonLib.HookState oldState, DeviareCommonLib.HookState newState)
        {
            if ((this.m_OnStateChangedDelegate != null))
            {
                this.m_OnStateChangedDelegate(hook, proc, oldState, newState);
            }
        }
        
        public void OnFunctionCalled(Hook hook, DeviareTools.IProcess proc, DeviareParams.ICallInfo callInfo, IRemoteCall pCall)
        {
            if ((this.m_OnFunctionCalledDelegate != null))
            {
                // If several handlers are combined into this delegate, each runs in order before
                // this call returns.
                this.m_OnFunctionCalledDelegate(hook, proc, callInfo, pCall);
            }
        }
        
        public void OnRemove(Hook hook)
        {
            if ((this.m_OnRemoveDelegate != null))
            {
                this.m_OnRemoveDelegate(hook);
            }
        }
        
        internal DHooksEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnStateChangedDelegate = null;
            this.m_OnFunctionCalledDelegate = null;
            this.m_OnRemoveDelegate = null;
        }
    }
    
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class DObjLoaderEvents_SinkHelper : DObjLoaderEvents
    {
        
        public DObjLoaderEvents_OnObjectStartedEventHandler m_OnObjectStartedDelegate;
        
        public DObjLoaderEvents_OnObjectErrorEventHandler m_OnObjectErrorDelegate;
        
        public DObjLoaderEvents_OnObjectTerminatedEventHandler m_OnObjectTerminatedDelegate;
        
        public int m_dwCookie;
        
        public void OnObjectStarted(int objId)
        {
            if ((this.m_OnObjectStartedDelegate != null))
            {
                this.m_OnObjectStartedDelegate(objId);
            }
        }
        
        /// <summary>
        /// The error code and object id pass through unchanged, with err first, matching the
        /// delegate's parameter order.
        /// </summary>
        public void OnObjectError(int err, int objId)
        {
            if ((this.m_OnObjectErrorDelegate != null))
            {
                this.m_OnObjectErrorDelegate(err, objId);
            }
        }
        
        public void OnObjectTerminated(int objId)
        {
            if ((this.m_OnObjectTerminatedDelegate != null))
            {
                this.m_OnObjectTerminatedDelegate(objId);
            }
        }
        
        internal DObjLoaderEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnObjectStartedDelegate = null;
            this.m_OnObjectErrorDelegate = null;
            this.m_OnObjectTerminatedDelegate = null;
        }
    }
    
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class DComputerProcessesEvents_SinkHelper : DComputerProcessesEvents
    {
        
        public DComputerProcessesEvents_OnProcessStartedEventHandler m_OnProcessStartedDelegate;
        
        public DComputerProcessesEvents_OnProcessTerminatedEventHandler m_OnProcessTerminatedDelegate;
        
        public DComputerProcessesEvents_OnProcessMonitorMatchEventHandler m_OnProcessMonitorMatchDelegate;
        
        public int m_dwCookie;
        
        /// <summary>
        /// reportMethod is forwarded as received; the sink does not filter started processes by it.
        /// </summary>
        public void OnProcessStarted(DeviareCommonLib.ReportMethod reportMethod, DeviareTools.IProcess proc)
        {
            if ((this.m_OnProcessStartedDelegate != null))
            {
                this.m_OnProcessStartedDelegate(reportMethod, proc);
            }
        }
        
        public void OnProcessTerminated(DeviareCommonLib.ReportMethod reportMethod, DeviareTools.IProcess proc)
        {
            if ((this.m_OnProcessTerminatedDelegate != null))
            {
                this.m_OnProcessTerminatedDelegate(reportMethod, proc);
            }
        }
        
        /// <summary>
        /// moduleName and callInfo pass through as given, null references included, since no
        /// argument is inspected before the delegate is called.
        /// </summary>
        public void OnProcessMonitorMatch(DeviareTools.IProcess proc, string moduleName, DeviareParams.ICallInfo callInfo)
        {
            if ((this.m_OnProcessMonitorMatchDelegate != null))
            {
                this.m_OnProcessMonitorMatchDelegate(proc, moduleName, callInfo);
            }
        }
        
        /// <summary>
        /// As in the other sinks, construction leaves every handler unset, so no event is delivered
        /// until a delegate field is assigned.
        /// </summary>
        internal DComputerProcessesEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnProcessStartedDelegate = null;
            this.m_OnProcessTerminatedDelegate = null;
            this.m_OnProcessMonitorMatchDelegate = null;
        }
    }
}

#pragma warning restore 1591
