/*
 * Carries one OverlayRequest to DialogRequested handlers. The request is set only in the
 * constructor.
 */
namespace Talsara.UI.Events
{
    public class OverlayRequestEventArgs : System.EventArgs
    {
        public OverlayRequestEventArgs(OverlayRequest request)
        {
            Request = request;
        }

        public OverlayRequest Request {
            get;
            private set;
        }
    }
}
