/*
 * Formats a Xamarin.Forms Color as hex text and builds audio addresses from file names.
 */
using System;
using Xamarin.Forms;

namespace SimpleQuiz.Services
{
    public static class Utility
    {
        public static string ToHexString(this Color color, bool withAlpha = false)
        {
            // Components run from 0 to 1 and are scaled by 255, then truncated: R 1.0 gives FF and
            // 0.5 gives 7F. withAlpha puts alpha first, as #AARRGGBB.
            var normalizedAlpha = (int)(color.A * 255);
            var normalizedRed = (int)(color.R * 255);
            var normalizedGreen = (int)(color.G * 255);
            var normalizedBlue = (int)(color.B * 255);

            if (withAlpha)
                return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", normalizedAlpha, normalizedRed, normalizedGreen, normalizedBlue);
            else
                return string.Format("#{0:X2}{1:X2}{2:X2}", normalizedRed, normalizedGreen, normalizedBlue);
        }

        public static string GetAudioUrl(string fileAudio)
        {
            // Empty input gives "", and a name starting with http in any case is returned as is.
            // Any other name is placed into a fixed mp3 address.
            if (String.IsNullOrEmpty(fileAudio))
                return "";
            if (fileAudio.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                return fileAudio;
            return $"https://www.school-media.example/Audio/it/it_IT_{fileAudio}.mp3";
        }
    }
}
