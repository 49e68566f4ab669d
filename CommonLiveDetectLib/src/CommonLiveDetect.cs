using System.Runtime.InteropServices;

namespace CommonLiveDetectLib
{
    /// <summary>
    /// The coclass interface: "new CommonLiveDetect()" creates CommonLiveDetectClass, and the
    /// interface carries both the dispatch members and the events.
    /// </summary>
    [ComImport]
    [Guid("B75D4FAE-F447-49CF-9953-92D26B1E2488")]
    [CoClass(typeof(CommonLiveDetectClass))]
    public interface CommonLiveDetect : _DCommonLiveDetect, _DCommonLiveDetectEvents_Event
    {
    }

    /// <summary>
    /// The managed view of the events interface; the runtime routes add and remove to the event
    /// provider, which connects a sink per handler through the connection point.
    /// </summary>
    [ComEventInterface(typeof(_DCommonLiveDetectEvents), typeof(_DCommonLiveDetectEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _DCommonLiveDetectEvents_Event
    {
        event _DCommonLiveDetectEvents_LiveDetectStatusEventEventHandler LiveDetectStatusEvent;
    }
}
