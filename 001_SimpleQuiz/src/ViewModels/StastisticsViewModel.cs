/*
 * Shows statistics from AppManager.CaricaStatistiche. Assigning Statistics runs UpdateStatistics,
 * which rebuilds Argomenti and every label string from it. LoadItemsCommand only fetches and
 * assigns the data, and the formatting follows from the setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SimpleQuiz.Models;
using SimpleQuiz.Services;
using Xamarin.Forms;
using static SimpleQuiz.Models.Quiz;

namespace SimpleQuiz.ViewModels
{
    public class StastisticsViewModel : BaseViewModel
    {
        Statistiche statistics;
        List<QuizArgomento> argomenti;
        string schede;
        string promosso;
        string bocciato;
        string mediaErroriScheda;
        string mediaTempoScheda;

        public Statistiche Statistics
        {
            get { return statistics; }
            set
            {
                SetProperty(ref statistics, value);
                // Runs on every assignment, whatever SetProperty decides, so the labels always
                // match the object just assigned.
                UpdateStatistics();
            }
        }

        public List<QuizArgomento> Argomenti
        {
            get { return argomenti; }
            set { SetProperty(ref argomenti, value); }
        }

        public string Schede
        {
            get { return schede; }
            set { SetProperty(ref schede, value); }
        }

        public string Promosso
        {
            get { return promosso; }
            set { SetProperty(ref promosso, value); }
        }

        public string Bocciato
        {
            get { return bocciato; }
            set { SetProperty(ref bocciato, value); }
        }

        public string MediaErroriScheda
        {
            get { return mediaErroriScheda; }
            set { SetProperty(ref mediaErroriScheda, value); }
        }

        public string MediaTempoScheda
        {
            get { return mediaTempoScheda; }
            set { SetProperty(ref mediaTempoScheda, value); }
        }

        public ICommand LoadItemsCommand { get; }

        public StastisticsViewModel()
        {
            Title = "Statistiche";
            // Assigning an empty object here fills the labels with default values before the first
            // load.
            Statistics = new Statistiche();
            Argomenti = new List<QuizArgomento>();

            LoadItemsCommand = new Command(async () =>
            {
                // As on the other screens, a load that is still running makes a new one do nothing.
                if (IsBusy)
                    return;

                IsBusy = true;
                var statistics = await AppManager.Instance.CaricaStatistiche();
                // A null result is replaced by an empty object, so UpdateStatistics never reads a
                // null Statistics.
                Statistics = statistics ?? new Statistiche();
                IsBusy = false;
            });
        }

        private void UpdateStatistics()
        {
            var argomenti = new List<QuizArgomento>();
            // Null or empty argomenti leaves Argomenti as an empty list rather than null. The list
            // is a new one, so a bound view refreshes.
            if (Statistics.argomenti?.Count() > 0)
            {
                foreach (var item in Statistics.argomenti)
                {
                    argomenti.Add(item);
                }
            }
            Argomenti = argomenti;
            Schede = String.Format("Schede svolte: {0}", Statistics.schede);
            Promosso = String.Format("Promosso: {0}", Statistics.promosso);
            Bocciato = String.Format("Respinto: {0}", Statistics.bocciato);
            MediaErroriScheda = String.Format("Media Errori: {0}", Statistics.mediaErroriScheda);
            // The average time is shown with an m suffix, with no conversion here.
            MediaTempoScheda = String.Format("Media Tempo: {0}m", Statistics.mediaTempoScheda);
        }
    }
}
