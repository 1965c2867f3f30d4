/*
 * Adapts the host's UIPlugIn lifecycle to the PIN popup by forwarding Init, SetData, Show and Hide
 * to the shared PinPopupView.Instance. GetData returns null, and the other lifecycle methods do
 * nothing beyond logging. Because the view is a singleton, every plugin object drives the same
 * popup.
 */
using Tizen.NUI;
using Tizen.NUI.BaseComponents;
using Tizen.TV.FLUX;
using Tizen.TV.Service.SAFSdk;
using Tizen.TV.FLUX.Component;
using Tizen.TV.Service.SAFCommonPluginLog;
using Newtonsoft.Json.Linq;

namespace Tizen.TV.Service.PinPopup
{
    class PinPopupPlugin : UIPlugIn
    {
        public PinPopupPlugin()
        {
            PluginLogger.I("PinPopupPlugin constructor");
        }
        public override void Init(FluxView parentView, string callerID, UIPlugInEventHandler callback = null)
        {
            PluginLogger.I(" ");
            // Must run before Show, because it stores the parent view and callback that Show and
            // all later events use.
            PinPopupView.Instance.Init(parentView, callerID, callback);
        }

        public override void SetData(object mdata)
        {
            // Changes the message and title of a popup that is already on screen. Before Show or
            // after Hide it does nothing.
            PinPopupView.Instance.UpdateText(mdata);
        }

        public override object GetData()
        {
            return null;
        }

        public override void Show(object viewinfo = null)
        {
            PluginLogger.I(" ");
            PinPopupView.Instance.Show(viewinfo);
        }

        public override void Hide(object viewinfo = null)
        {
            PluginLogger.I(" ");
            // Hiding also clears the stored parent view and callback, so Init is needed again
            // before the next Show.
            PinPopupView.Instance.HidePopup();
        }

        public override void Render(object viewinfo = null)
        {
        }

        public override void Destroy(object viewinfo = null)
        {
        }

        public override void SetFocus(object viewinfo = null)
        {
            PluginLogger.I(" ");
        }

        public override void Deactive(object viewinfo = null)
        {

        }

        public override void Active(object viewinfo = null)
        {

        }

        public override void Resume(object viewinfo = null)
        {

        }

        public override void Pause(object viewinfo = null)
        {

        }
    }

}
