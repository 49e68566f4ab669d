/*
 * Receives the live-detection status callback through the _DCommonLiveDetectEvents interface and
 * forwards it to the owning AxCommonLiveDetect.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using CommonLiveDetectLib;

namespace AxCommonLiveDetectLib
{
    [ClassInterface(ClassInterfaceType.None)]
    public class AxCommonLiveDetectEventMulticaster : _DCommonLiveDetectEvents
    {
        private AxCommonLiveDetect parent;
        public AxCommonLiveDetectEventMulticaster(AxCommonLiveDetect parent)
        {
            this.parent = parent;
        }


       public virtual void LiveDetectStatusEvent(short nGatherImgs)
       {
          // Passes the parent as sender, so subscribers see the control rather than this
          // multicaster, with nGatherImgs wrapped in the event-args object.
          parent.RaiseOnLiveDetectStatusEvent(parent, new _DCommonLiveDetectEvents_LiveDetectStatusEventEvent(nGatherImgs));
       }
   }
}
