/*
 * Course dashboard: its buttons open the new sheet, done sheets, statistics and messages pages as
 * modal pages without animation. The Messaggi button shows the unread count, refreshed on
 * appearing and then every MESSAGES_POLLING_INTERVAL milliseconds while the page stays visible.
 * The static Instance lets other code start a quiz on it: NuovoQuiz picks between the CQC category
 * page and the sheet, and ShowQuiz opens the sheet. The polling field works as a generation
 * number, so only the timer of the latest appearance keeps running.
 */
using SimpleQuiz.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// The last dashboard built, set in the constructor.
        /// </summary>
        public static DashboardPage Instance { get; private set; }

        // Each appearance starts its own polling; a newer one, or a disappearance, stops the older.
        private int polling;

        public DashboardPage()
        {
            InitializeComponent();

            Instance = this;

            // With no student, null goes to GetNomeCorso as the course type.
            Title = AppManager.GetNomeCorso(AppManager.Instance.allievo?.tipo_corso);
            navBar.BindingContext = this;
            navBar.Title = Title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The first appearance makes it 1. Disappearing makes it 2, so that timer's next tick
            // sees 1 ≠ 2 and returns false. Appearing again makes it 3 and starts a fresh timer.
            int current = ++polling;
            UpdateMessaggiNonLetti();
            Device.StartTimer(TimeSpan.FromMilliseconds(AppConfiguration.MESSAGES_POLLING_INTERVAL), () =>
            {
                if (current != polling)
                    return false;
                UpdateMessaggiNonLetti();
                return true;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            polling++;
        }

        private async void UpdateMessaggiNonLetti()
        {
            var response = await AppManager.Instance.CaricaMessaggiNonLetti();
            // A total of 3 shows "Messaggi (3)"; zero or less shows the bare label.
            buttonMessaggi.Text = response.total > 0 ? $"Messaggi ({response.total})" : "Messaggi";
        }

        public void ShowQuiz(bool esercitazione, string argomenti, string categoria, long id, bool completamento, bool ripassoErrori, bool erroriDifficili)
        {
            Navigation.PushModalAsync(new SchedaPage(esercitazione, argomenti, categoria, id, completamento, ripassoErrori, erroriDifficili), false);
        }

        /// <summary>
        /// The pages that ask with redo stay open, so with redo the modal page on top is closed
        /// first. A CQC student with no category chooses it before the sheet is made.
        /// </summary>
        public async void NuovoQuiz(bool esercitazione, string argomenti, string categoria, long id, bool completamento, bool ripassoErrori, bool erroriDifficili, bool redo)
        {
            if (redo)
                await Navigation.PopModalAsync(false);

            if (AppManager.Instance.allievo.isCQC && string.IsNullOrEmpty(categoria))
                await Navigation.PushModalAsync(new SelectCqcTypePage(esercitazione, ripassoErrori, erroriDifficili), false);
            else
                ShowQuiz(esercitazione, argomenti, categoria, id, completamento, ripassoErrori, erroriDifficili);
        }

        private void NavBar_SidebarButtonClicked(object sender, EventArgs e)
        {
            // Opens MainPage's side menu.
            MainPage.Instance.IsPresented = true;
        }

        private void NuovaScheda_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new NewQuizPage(), false);
        }

        private void SchedeSvolte_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new SchedePage(), false);
        }

        private void Statistiche_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new StatisticsPage(), false);
        }

        private void Messaggi_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new MessagesPage(), false);
        }
    }
}
