/*
 * Plays one audio clip at a time from a URL string, and is exposed to shared Xamarin.Forms code as
 * IAudio through the dependency attribute. A single MediaPlayer is kept between calls.
 */
using Android.App;
using SimpleQuiz.Droid.Services;
using SimpleQuiz.Services;
using System;
using Android.Media;
using Android.Net;

[assembly: Xamarin.Forms.Dependency(typeof(Audio))]

namespace SimpleQuiz.Droid.Services
{
    public class Audio : IAudio
    {
        private MediaPlayer _player;
        public bool PlayAudio(string url)
        {
            try
            {
                // The previous clip is stopped and its player released before a new player
                // replaces the field.
                if (_player != null) { _player.Stop(); _player.Release(); }
                var uri = Android.Net.Uri.Parse(url);

                _player = MediaPlayer.Create(Application.Context, uri);
                _player.Start();
                return true;
            }
            catch (Exception)
            {

            }
            // Reached when parsing, creating or starting the player throws, including when Create
            // returns null; the caller gets false instead of an exception.
            return false;
        }
    }
}
