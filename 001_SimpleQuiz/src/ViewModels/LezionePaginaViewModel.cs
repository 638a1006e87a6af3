/*
 * Copies a lesson page's question text and audio name into read-only properties; the listen button
 * shows only when there is an audio name, and plays it through AppManager's player at the address
 * Utility builds.
 */
using SimpleQuiz.Services;
using System.Windows.Input;
using Xamarin.Forms;
using static SimpleQuiz.Models.Quiz;

namespace SimpleQuiz.ViewModels
{
    /// <summary>
    /// A question related to a lesson page, with its audio.
    /// </summary>
    public class LezionePaginaViewModel : BaseViewModel
    {
        public string Text { get; }
        public string Audio { get; }
        public bool AudioVisible { get; }
        public ICommand ListenCommand { get; }

        public LezionePaginaViewModel(Spiegazione.PaginaQuesito quesito)
        {
            Text = quesito.Quesito;
            Audio = quesito.Audio;
            AudioVisible = !string.IsNullOrEmpty(Audio);
            ListenCommand = new Command(() => AppManager.Instance.Audio.PlayAudio(Utility.GetAudioUrl(Audio)));
        }
    }
}
