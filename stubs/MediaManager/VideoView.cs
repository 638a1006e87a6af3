// Stand-in for MediaManager.Forms.VideoView (the MediaManager.Forms package is not served here): a
// view with the player's bindable settings. Playing is a device's work, so it only holds them.
using Xamarin.Forms;

namespace MediaManager.Playback
{
    public enum RepeatMode
    {
        Off,
        One,
        All
    }
}

namespace MediaManager.Forms
{
    using MediaManager.Playback;

    public class VideoView : View
    {
        /// <summary>
        /// A new Source is only stored here; in MediaManager.Forms its property-changed handler
        /// hands it to the media manager to play.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(VideoView));
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoView), true);
        public static readonly BindableProperty RepeatProperty = BindableProperty.Create(nameof(Repeat), typeof(RepeatMode), typeof(VideoView), RepeatMode.Off);
        public static readonly BindableProperty ShowControlsProperty = BindableProperty.Create(nameof(ShowControls), typeof(bool), typeof(VideoView), true);

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public RepeatMode Repeat
        {
            get { return (RepeatMode)GetValue(RepeatProperty); }
            set { SetValue(RepeatProperty, value); }
        }

        public bool ShowControls
        {
            get { return (bool)GetValue(ShowControlsProperty); }
            set { SetValue(ShowControlsProperty, value); }
        }
    }
}
