/*
 * Builds the review screen for a quiz sheet. LoadItemsCommand takes a Quiz, pairs each question
 * with the answer at the same index, and fills the score, time and pass/fail summary only when the
 * quiz is read-only. For an editable quiz it instead records the elapsed time from the running
 * QuizViewModel and shows the save button. SaveCommand sends the sheet through AppManager, loads
 * the returned quiz into QuizPage and re-runs LoadItemsCommand with that page's quiz. Both
 * commands share IsBusy, so a call made while another is running does nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Newtonsoft.Json;
using SimpleQuiz.Models;
using SimpleQuiz.Response;
using SimpleQuiz.Services;
using SimpleQuiz.Views;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    public class RiepilogoSchedaViewModel : BaseViewModel
    {
        Quiz quiz;
        List<RiepilogoQuesito> quesiti;
        bool buttonSaveVisible;
        bool summaryVisible;
        int summaryEsatte;
        string summaryEsatteText;
        int summaryErrate;
        string summaryErrateText;
        string summaryRisultato;
        string summaryTempo;
        Style summaryStyle;
        Style summaryStyleLabel;

        public Quiz Quiz
        {
            get { return quiz; }
            set { SetProperty(ref quiz, value); }
        }

        public List<RiepilogoQuesito> Quesiti
        {
            get { return quesiti; }
            set { SetProperty(ref quesiti, value); }
        }

        public bool ButtonSaveVisible
        {
            get { return buttonSaveVisible; }
            set { SetProperty(ref buttonSaveVisible, value); }
        }

        public bool SummaryVisible
        {
            get { return summaryVisible; }
            set { SetProperty(ref summaryVisible, value); }
        }

        public int SummaryEsatte
        {
            get { return summaryEsatte; }
            set 
            {
                SetProperty(ref summaryEsatte, value);
                // Keeps the bound label text in step with the count, so only SummaryEsatte needs
                // to be set.
                SummaryEsatteText = String.Format("Risposte Esatte: {0}", value);
            }
        }

        public string SummaryEsatteText
        {
            get { return summaryEsatteText; }
            set { SetProperty(ref summaryEsatteText, value); }
        }

        public int SummaryErrate
        {
            get { return summaryErrate; }
            set 
            {
                SetProperty(ref summaryErrate, value);
                SummaryErrateText = String.Format("Risposte Errate: {0}", value);
            }
        }

        public string SummaryErrateText
        {
            get { return summaryErrateText; }
            set { SetProperty(ref summaryErrateText, value); }
        }

        public string SummaryRisultato
        {
            get { return summaryRisultato; }
            set { SetProperty(ref summaryRisultato, value); }
        }

        public string SummaryTempo
        {
            get { return summaryTempo; }
            set { SetProperty(ref summaryTempo, value); }
        }

        public Style SummaryStyle
        {
            get { return summaryStyle; }
            set { SetProperty(ref summaryStyle, value); }
        }

        public Style SummaryStyleLabel
        {
            get { return summaryStyleLabel; }
            set { SetProperty(ref summaryStyleLabel, value); }
        }

        public ICommand LoadItemsCommand { get; }
        public ICommand SaveCommand { get; }

        public RiepilogoSchedaViewModel()
        {
            Title = "Riepilogo Scheda";
            Quesiti = new List<RiepilogoQuesito>();

            // The command parameter must be a Quiz or null. With null, the list ends up empty, the
            // save button hidden and the summary hidden.
            LoadItemsCommand = new Command((quiz) =>
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                Quiz = (Quiz)quiz;
                if (Quiz?.IsReadOnly == false)
                {
                    // Elapsed minutes since QuizViewModel.SchedaStart, rounded up, so 4.2 minutes
                    // is stored as 5. QuizPage.Instance must already be bound to a QuizViewModel.
                    Quiz.tempo = (int)(Math.Ceiling(DateTime.Now.Subtract((QuizPage.Instance.BindingContext as QuizViewModel).SchedaStart).TotalMinutes));
                }
                var quesitiTemp = new List<RiepilogoQuesito>();
                if (Quiz?.quesiti?.Count > 0)
                {
                    for (int i = 0; i < Quiz.quesiti.Count; i++)
                    {
                        // risposte must have at least as many items as quesiti, since both are
                        // read with the same index.
                        var item = new RiepilogoQuesito(Quiz.quesiti[i], Quiz.risposte[i]);
                        item.CheckRisposta(Quiz.IsReadOnly);
                        quesitiTemp.Add(item);
                    }
                }
                Quesiti = quesitiTemp;

                ButtonSaveVisible = Quiz != null && !Quiz.IsReadOnly;
                ShowSummary();

                IsBusy = false;
            });

            SaveCommand = new Command(async () =>
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                var successResponse = await AppManager.Instance.SalvaScheda(Quiz, Quiz.tempo, Quiz.risposte.ToArray());

                // IsBusy is cleared before LoadItemsCommand runs below, because that command
                // returns at once while IsBusy is set.
                IsBusy = false;
                if (successResponse.success)
                {
                    ButtonSaveVisible = false;
                    // On success the message holds the saved quiz as JSON. These fields are
                    // carried over from the current quiz.
                    var quiz = JsonConvert.DeserializeObject<Quiz>(successResponse.message);
                    quiz.tipoScheda = this.quiz.tipoScheda;
                    quiz.abilitaSpiegazione = this.quiz.abilitaSpiegazione;
                    // ShowSummary reads tempo as seconds, so a value of 5 becomes 300 and shows as
                    // 05:00.
                    quiz.tempo *= 60;
                    quiz.maxErrori = this.quiz.maxErrori;
                    QuizPage.Instance.LoadQuiz(quiz);
                    LoadItemsCommand.Execute((QuizPage.Instance.BindingContext as QuizViewModel).Quiz);
                }
                else
                {
                    await RiepilogoSchedaPage.Instance.DisplayAlert(Title, successResponse.message, "OK");
                }
            });
        }

        private void ShowSummary()
        {
            // An editable or null quiz hides the summary.
            if (Quiz?.IsReadOnly != true)
            {
                SummaryVisible = false;
                return;
            }
            var esatte = 0;
            var errate = 0;
            for (int i = 0; i < Quiz.risposte.Count; i++)
            {
                // soluzioni must have at least as many items as risposte. Every answer that does
                // not equal its solution counts as wrong.
                if (Quiz.risposte[i] == Quiz.soluzioni[i])
                    esatte++;
                else
                    errate++;
            }
            SummaryEsatte = esatte;
            SummaryErrate = errate;
            // mm:ss under an hour; from an hour on the hours are shown too, so 3700 seconds is
            // 1:01:40.
            SummaryTempo = String.Format("Tempo impiegato: {0}", new TimeSpan(0,0,Quiz.tempo).ToString(Quiz.tempo < 3600 ? @"mm\:ss" : @"h\:mm\:ss"));
            // The limit is inclusive: with maxErrori 3, three wrong answers still give IDONEO and
            // four give NON IDONEO.
            var promosso = SummaryErrate <= Quiz.maxErrori;
            SummaryRisultato = String.Format("Risultato: {0}", promosso ? "IDONEO" : "NON IDONEO");
            // These style keys must exist in RiepilogoSchedaPage's resources, or the cast gets
            // null.
            SummaryStyle = (Style)RiepilogoSchedaPage.Instance.Resources[promosso ? "summaryPromosso" : "summaryRespinto"];
            SummaryStyleLabel = (Style)RiepilogoSchedaPage.Instance.Resources[promosso ? "summaryPromossoLabel" : "summaryRespintoLabel"];
            SummaryVisible = true;

        }
    }
}
