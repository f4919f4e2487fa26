// Stand-in for LibVLCSharp.Forms (VideoView): the view that shows a LibVLCSharp MediaPlayer.
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    public class VideoView : View
    {
        public static readonly BindableProperty MediaPlayerProperty =
            BindableProperty.Create(nameof(MediaPlayer), typeof(MediaPlayer), typeof(VideoView));

        public MediaPlayer MediaPlayer
        {
            get => (MediaPlayer)GetValue(MediaPlayerProperty);
            set => SetValue(MediaPlayerProperty, value);
        }
    }
}
