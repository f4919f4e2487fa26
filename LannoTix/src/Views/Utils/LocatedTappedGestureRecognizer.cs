/*
 * Gesture recognizer with tap and long-tap events that carry the x and y position. SendTapped and
 * SendLongTapped raise the matching event and do nothing when nobody has subscribed.
 */
using Xamarin.Forms;

namespace LannoTix.Views.Utils
{
    public class LocatedTappedGestureRecognizer : Element, IGestureRecognizer
    {
        public delegate void TappedHandler(float x, float y);
        public event TappedHandler Tapped;
        public event TappedHandler LongTapped;

        public void SendTapped(float x, float y)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null reference.
            var handler = Tapped;
            handler?.Invoke(x, y);
        }

        public void SendLongTapped(float x, float y)
        {
            var handler = LongTapped;
            handler?.Invoke(x, y);
        }
    }
}
