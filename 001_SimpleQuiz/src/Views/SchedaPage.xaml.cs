/*
 * Runs a timed quiz sheet inside a flyout page. The parameterised constructor copies the sheet's
 * options into the flyout menu's view model, and the first OnAppearing loads the quiz and shows it
 * as a QuizPage in the detail. StartTimerScheda counts down the quiz's allowed time once a second
 * and opens the summary when the time runs out. The cancelTimer and timerIsRunning fields work as
 * a handshake: setting cancelTimer makes the countdown stop on its next tick and clear
 * timerIsRunning, and a redo load waits for that before asking DashboardPage to rebuild the quiz.
 */
using System;
using SimpleQuiz.Models;
using SimpleQuiz.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedaPage : FlyoutPage
    {
        private readonly MenuSchedaViewModel viewModel;
        /// <summary>
        /// True from construction until the first load finishes, so OnAppearing loads the sheet
        /// only once and the allowed time is reset from the quiz on that load.
        /// </summary>
        private bool createScheda;
        /// <summary>
        /// Set when the countdown reaches the allowed time, and passed to the summary page.
        /// </summary>
        private bool timeExpired;
        /// <summary>
        /// timerIsRunning stays true while a countdown is ticking, and cancelTimer asks it to stop,
        /// so timerIsRunning can lag a stop request by up to one tick.
        /// </summary>
        private bool timerIsRunning;
        private bool cancelTimer;

        /// <summary>
        /// Holds the most recently constructed page.
        /// </summary>
        public static SchedaPage Instance { get; private set; }

        public SchedaPage()
        {
            InitializeComponent();

            Instance = this;
            this.FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
            this.IsPresented = false;
            createScheda = true;
        }

        public SchedaPage(bool esercitazione, string argomenti, string categoria, long idScheda, bool completamento, bool ripassoErrori, bool erroriDifficili)
            : this()
        {
            // If the flyout's binding context is not a MenuSchedaViewModel, the cast yields null
            // and the next assignment throws.
            viewModel = Flyout.BindingContext as MenuSchedaViewModel;
            viewModel.Esercitazione = esercitazione;
            viewModel.Argomenti = argomenti;
            viewModel.Categoria = categoria;
            viewModel.IdScheda = idScheda;
            viewModel.Completamento = completamento;
            viewModel.RipassoErrori = ripassoErrori;
            viewModel.ErroriDifficili = erroriDifficili;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (createScheda)
            {
                // Awaited before clearing createScheda because LoadScheda reads that flag to
                // decide whether to reset the allowed time.
                await LoadScheda(false);
                createScheda = false;
            }
        }

        public async Task LoadScheda(bool redo)
        {
            if (redo)
            {
                // this workaround is here to ensure that quiz is reloaded after page has been closed 
                cancelTimer = true;
                // Polls once a second until the running countdown has seen cancelTimer and
                // stopped. It then asks the dashboard once to rebuild the quiz, and returning
                // false ends the poll.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (timerIsRunning)
                    {
                        return true;
                    }

                    DashboardPage.Instance.NuovoQuiz(viewModel.Esercitazione, viewModel.Argomenti, viewModel.Categoria, viewModel.IdScheda,
                        viewModel.Completamento, viewModel.RipassoErrori, viewModel.ErroriDifficili, true);
                    return false;
                });
            }
            else
            {
                Quiz result = await viewModel.LoadScheda(redo);
                // A null quiz, a null question list or zero questions all go to the error branch.
                if (result?.quesiti?.Count > 0)
                {
                    if (createScheda || redo)
                    {
                        // Resets the allowance to the quiz's full time in seconds. For example, a
                        // tempo of 600 starts the countdown at 10:00.
                        result.tempoConcesso = result.tempo;
                    }
                    Detail = new NavigationPage(new QuizPage(result));

                    if (redo)
                    {
                        // this workaround is here to be sure that quiz page is shown
                        // before starting the quiz timer
                        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                        {
                            if (timerIsRunning)
                            {
                                return true;
                            }

                            cancelTimer = false;
                            StartTimerScheda();
                            return false;
                        });
                    }
                }
                else
                {
                    await DisplayAlert("Quiz", "Errore nel caricamento della scheda quiz", "OK");
                    await Navigation.PopModalAsync(false);
                }
            }
        }

        public void ReturnBack()
        {
            // The sheet is closed, so its countdown stops.
            cancelTimer = true;
            Navigation.PopModalAsync(false);
        }

        public void HideMenu()
        {
            this.IsPresented = false;
        }

        public void ShowMenu()
        {
            this.IsPresented = true;
        }

        public void Riepilogo()
        {
            // Pushed on the detail's navigation so the summary opens over the quiz.
            Detail.Navigation.PushModalAsync(new RiepilogoSchedaPage(timeExpired));
        }

        public void StartTimerScheda()
        {
            QuizViewModel viewModel = QuizPage.Instance.BindingContext as QuizViewModel;

            // Counts the seconds used, is kept by the closure, and is advanced only in
            // GetTempoText for an editable quiz.
            int elapsed = 0;
            timerIsRunning = true;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (this.cancelTimer)
                {
                    this.timerIsRunning = false;
                    return false;
                }

                // Because elapsed is advanced inside this queued callback, the expiry check below
                // can see the count from before this tick's increment.
                Device.BeginInvokeOnMainThread(() =>
                {
                    viewModel.Tempo = GetTempoText();
                });

                // The countdown runs only while the quiz is editable, QuizSchede_2010 is below 1
                // and QuizPage still shows it: a save loads the saved copy in a new view model.
                bool keepTicking = viewModel.Quiz != null && !viewModel.Quiz.IsReadOnly && viewModel.Quiz.QuizSchede_2010 < 1 && QuizPage.Instance.BindingContext == viewModel;
                if (keepTicking && elapsed >= viewModel.Quiz.tempoConcesso)
                {
                    keepTicking = false;
                    timeExpired = true;
                    // The alert is not awaited, so the summary is pushed right after the alert is
                    // shown.
                    DisplayAlert("Quiz", "Il tempo a tua disposizione è scaduto.", "OK");
                    Riepilogo();
                }

                // Returning false stops Device.StartTimer, and mirroring it in timerIsRunning lets
                // a waiting redo poll go ahead.
                this.timerIsRunning = keepTicking;
                return keepTicking;

                string GetTempoText()
                {
                    TimeSpan tempo;
                    if (viewModel.Quiz.IsReadOnly)
                    {
                        tempo = new TimeSpan(0, 0, viewModel.Quiz.tempoConcesso);
                    }
                    else
                    {
                        // Pre-increments elapsed, so the first tick of a 60 second allowance shows
                        // 00:59. A read-only quiz shows its full allowance without counting.
                        tempo = new TimeSpan(0, 0, viewModel.Quiz.tempoConcesso - ++elapsed);
                    }
                    // Formats minutes and seconds, so 75 seconds becomes 01:15.
                    return tempo.ToString(@"mm\:ss");
                }
            });
        }
    }
}
