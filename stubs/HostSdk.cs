// Stand-in for the maker's plug-in host SDK (Tizen.TV.Service.SAFSdk): the base class a host loads
// a UI plug-in through, and the callback the plug-in answers on.
using Tizen.TV.FLUX;

namespace Tizen.TV.Service.SAFSdk
{
    public delegate void UIPlugInEventHandler(object sender, object data);

    public abstract class UIPlugIn
    {
        public abstract void Init(FluxView parentView, string callerID, UIPlugInEventHandler callback = null);
        public abstract void SetData(object mdata);
        public abstract object GetData();
        public abstract void Show(object viewinfo = null);
        public abstract void Hide(object viewinfo = null);
        public abstract void Render(object viewinfo = null);
        public abstract void Destroy(object viewinfo = null);
        public abstract void SetFocus(object viewinfo = null);
        public abstract void Deactive(object viewinfo = null);
        public abstract void Active(object viewinfo = null);
        public abstract void Resume(object viewinfo = null);
        public abstract void Pause(object viewinfo = null);
    }
}
