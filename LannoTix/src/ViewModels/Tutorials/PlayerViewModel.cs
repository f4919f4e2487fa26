/*
 * Wraps a LibVLCSharp MediaPlayer for a tutorial video and exposes the position and length in
 * milliseconds, plus m:ss text for both, for binding. Initialize must run before Play, Stop, the
 * step methods, SetTime or Close, because each of them uses MediaPlayer. Player events update
 * IsPlaying, Length and Time by posting to the main thread. Play, pause and seek requests are
 * queued on the thread pool. Close pauses the player if needed and disposes it on the main thread.
 */
using System;
using System.Threading;
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Tutorials
{
    public class PlayerViewModel : PageViewModelBase
    {
        /// <summary>
        /// Seconds per skip; the step methods multiply it by 1000 to get milliseconds.
        /// </summary>
        public const int Step = 10;
        
        /// <summary>
        /// Starts at 1, and the Playing handler keeps Length at 1 or more as well.
        /// </summary>
        private double _length = 1;
        private double _time;
        /// <summary>
        /// Static, so every instance shares one LibVLC, which is created on the first Initialize.
        /// </summary>
        private static LibVLC LibVlc { get; set; }
        private bool _isPlaying;
        private MediaPlayer _mediaPlayer;

        public double Length
        {
            get => _length;
            set
            {
                if (_length == value)
                {
                    return;
                }

                _length = value;
                RaisePropertyChanged(nameof(LengthTxt));
                RaisePropertyChanged();
            }
        }

        public string LengthTxt
        {
            get
            {
                var time = ToTimeTxt(Length, out var sec);
                // Minutes are not padded or wrapped into hours, so 75 minutes reads "75:00".
                // Seconds always have two digits.
                return string.Format("{0}:{1:00}", time, sec);
            }
        }

        public double Time
        {
            get => _time;
            set
            {
                if (_time == value)
                {
                    return;
                }

                _time = value;
                RaisePropertyChanged(nameof(TimeTxt));
                RaisePropertyChanged();
            }
        }

        public string TimeTxt
        {
            get
            {
                var time = ToTimeTxt(Time, out var sec);
                return string.Format("{0}:{1:00}", time, sec);
            }
        }
        /// <summary>
        /// Truncates to whole seconds, held in ms, then splits them. For example, 125400 gives 125,
        /// which returns minute 2 with sec 5, shown as "2:05".
        /// </summary>
        private int ToTimeTxt(double time, out int sec)
        {
            var ms = (int)time / 1000;
            var min = ms / 60;
            sec = ms % 60;
            return min;
        }

        public bool IsPlaying
        {
            get => _isPlaying;
            set
            {
                if (_isPlaying == value)
                {
                    return;
                }

                _isPlaying = value;
                RaisePropertyChanged();
            }
        }

        public void Initialize(string url)
        {
            // Called on every Initialize, before any LibVLC object is created.
            Core.Initialize();
            if (LibVlc == null)
            {
                LibVlc = new LibVLC();
            }
            using (var media = new Media(LibVlc, new Uri(url)))
            {
                MediaPlayer = new MediaPlayer(LibVlc)
                {
                    Media = media
                };
            }
            MediaPlayer.PositionChanged += MediaPlayerPositionChanged;
            MediaPlayer.TimeChanged += MediaPlayer_TimeChanged;
            MediaPlayer.EncounteredError += MediaPlayer_EncounteredError;
            MediaPlayer.Playing += MediaPlayer_Playing;
            // Playback starts and then jumps to the stored Time, so a second Initialize resumes
            // where the last player stopped. On the first call Time is 0.
            MediaPlayer.Play();
            MediaPlayer.Time = (long)Time;
        }

        private void MediaPlayer_EncounteredError(object sender, EventArgs e)
        {
        }

        private void MediaPlayer_Playing(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsPlaying = true;
                // The player's length is clamped to at least 1.
                Length = Math.Max(MediaPlayer.Length, 1);
            });
        }

        private void MediaPlayer_TimeChanged(object sender, MediaPlayerTimeChangedEventArgs e)
        {
            // The event arrives off the UI thread, so the bound Time is set on the main thread.
            Device.BeginInvokeOnMainThread(() => Time = MediaPlayer.Time);
        }

        private void MediaPlayerPositionChanged(object sender, MediaPlayerPositionChangedEventArgs e)
        {
        }

        public void Play()
        {
            // Here IsPlaying is set on the pool thread, not on the main thread as in the Playing
            // handler.
            ThreadPool.QueueUserWorkItem(_ => { IsPlaying = true; MediaPlayer.Play(); });
        }

        public void Stop()
        {
            ThreadPool.QueueUserWorkItem(_ => { IsPlaying = false; MediaPlayer.Pause(); });
        }

        public void StepForward()
        {
            // For example, 30000 ms becomes 40000. The value is not clamped, so stepping back near
            // the start passes a negative time to SetTime.
            SetTime(MediaPlayer.Time + Step * 1000);
        }

        public void StepBackward()
        {
            SetTime(MediaPlayer.Time - Step * 1000);
        }

        public void SetTime(double val)
        {
            // Time is updated at once so the display moves before the seek. Later TimeChanged
            // events replace it with the player's actual time.
            Time = val;
            ThreadPool.QueueUserWorkItem(_ => MediaPlayer.Time = (long)val);
        }

        public void Close()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Pauses only when IsPlaying is true, then disposes either way. The property still
                // points to the disposed player afterwards.
                if (IsPlaying)
                {
                    MediaPlayer.Pause();
                }
                MediaPlayer.Dispose();
            });
        }

        public MediaPlayer MediaPlayer
        {
            get => _mediaPlayer;
            set
            {
                if (Equals(_mediaPlayer, value))
                {
                    return;
                }

                _mediaPlayer = value;
                RaisePropertyChanged();
            }
        }
    }
}
