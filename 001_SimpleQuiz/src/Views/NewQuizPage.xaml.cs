/*
 * A modal page where the user picks a kind of quiz, which is then started through the shared
 * DashboardPage instance. The constructor builds the view model with two styles from the page
 * resources. It wires each view model event either to a DashboardPage.NuovoQuiz call or to
 * replacing this modal with an ArgomentiPage, then binds the page and loads the items. Tapping a
 * row runs that option's own Clicked action.
 */
using SimpleQuiz.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewQuizPage : ContentPage
    {
        private NewQuizViewModel viewModel;

        public NewQuizPage()
        {
            InitializeComponent();

            // InitializeComponent must run first so these resource keys exist; a resource that is
            // not a Style becomes null through the as cast.
            this.viewModel = new NewQuizViewModel(this.Resources["normal"] as Style, this.Resources["selected"] as Style);
            this.viewModel.OnSchedaEsame += () => DashboardPage.Instance.NuovoQuiz(false, "", "", 0L, false, false, false, true);
            this.viewModel.OnSchedaEsercitazione += () => DashboardPage.Instance.NuovoQuiz(true, "", "", 0L, false, false, false, true);
            this.viewModel.OnArgomentoSelezionato += () =>
            {
                // Neither call is awaited, so the push of ArgomentiPage starts without waiting for
                // the pop to finish.
                this.Navigation.PopModalAsync();
                this.Navigation.PushModalAsync(new ArgomentiPage(false), false);
            };
            this.viewModel.OnCompletaArgomentoSelezionato += () =>
            {
                this.Navigation.PopModalAsync();
                this.Navigation.PushModalAsync(new ArgomentiPage(true), false);
            };
            this.viewModel.OnRipassoErrori += () => DashboardPage.Instance.NuovoQuiz(true, "", "", 0L, false, true, false, true);
            this.viewModel.OnQuizDifficili += () => DashboardPage.Instance.NuovoQuiz(true, "", "", 0L, false, false, true, true);

            BindingContext = viewModel;
            viewModel.LoadItemsCommand.Execute(null);

            navBar.BindingContext = this;
            navBar.Title = viewModel.Title;
        }

        /// <summary>
        /// A row without a bound item or Clicked action does nothing, because every step uses a
        /// null-conditional call.
        /// </summary>
        private void OnTapped(object sender, EventArgs e)
        {
            ((sender as Grid).BindingContext as SimpleQuiz.Models.SelectableItem<NewQuizViewModel.QuizOption>)?.Item?.Clicked?.Invoke();
        }

        private void NavBar_SidebarButtonClicked(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync(false);
        }

        private void ArgomentiSelezionati_Clicked(object sender, EventArgs e)
        {
            var ids = this.viewModel.SelectedItems;
            // An empty or null SelectedItems leaves the modal open and starts no quiz.
            if (!string.IsNullOrEmpty(ids))
            {
                this.Navigation.PopModalAsync(false);
                DashboardPage.Instance.ShowQuiz(true, ids, "", 0L, false, false, false);
            }
        }

        private void CompletaArgomentiSelezionati_Clicked(object sender, EventArgs e)
        {
            var ids = this.viewModel.SelectedItems;
            if (!string.IsNullOrEmpty(ids))
            {
                this.Navigation.PopModalAsync(false);
                // This differs from the handler above only in the fifth argument, which is true
                // here.
                DashboardPage.Instance.ShowQuiz(true, ids, "", 0L, true, false, false);
            }
        }
    }
}
