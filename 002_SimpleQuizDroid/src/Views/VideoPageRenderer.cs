/*
 * Forces landscape while the video page's window is visible and restores the earlier requested
 * orientation once the window is gone. The orientation in effect before the first visible event is
 * kept in a field for later restores.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(SimpleQuiz.Views.VideoPage), typeof(SimpleQuiz.Droid.Views.VideoPageRenderer))]
namespace SimpleQuiz.Droid.Views
{
    using Android.Content;
    using Android.Content.PM;
    using Xamarin.Forms.Platform.Android;
    using App = Android.App;
    using Views = Android.Views;

    public class VideoPageRenderer : PageRenderer
    {
        private ScreenOrientation _previousOrientation = ScreenOrientation.Unspecified;

        public VideoPageRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnWindowVisibilityChanged(Views.ViewStates visibility)
        {
            base.OnWindowVisibilityChanged(visibility);
            var realContext = (App.Activity)this.Context;

            if (visibility == Views.ViewStates.Gone)
            {
                // Portrait is used when nothing was captured, or when the captured orientation was
                // itself Unspecified.
                realContext.RequestedOrientation = _previousOrientation == ScreenOrientation.Unspecified ?
                    ScreenOrientation.Portrait : _previousOrientation;
            }
            else if (visibility == Views.ViewStates.Visible)
            {
                // The field is set only while it is Unspecified, so a later visible event, after
                // landscape was forced, does not store landscape as the orientation to restore.
                if (_previousOrientation == ScreenOrientation.Unspecified)
                {
                    _previousOrientation = realContext.RequestedOrientation;
                }

                realContext.RequestedOrientation = ScreenOrientation.Landscape;
            }
        }
    }
}
