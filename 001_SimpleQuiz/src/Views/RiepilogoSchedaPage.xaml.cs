/*
 * Shows a summary of the quiz held by the current QuizPage. The constructor loads that quiz into a
 * new view model and sets the navigation bar to a back button that closes this modal page. When
 * built with the time-expired flag, the page saves on appearing without asking.
 */
using SimpleQuiz.ViewModels;
using System;
using Xamarin.Forms;

namespace SimpleQuiz.Views
{
    public partial class RiepilogoSchedaPage : ContentPage
    {
        public static RiepilogoSchedaPage Instance { get; private set; }

        private RiepilogoSchedaViewModel viewModel;

        public RiepilogoSchedaPage()
        {
            InitializeComponent();

            Instance = this;
            viewModel = new RiepilogoSchedaViewModel();
            // Needs QuizPage.Instance to exist with a QuizViewModel binding context; otherwise the
            // cast gives null and reading Quiz throws.
            var quiz = (QuizPage.Instance.BindingContext as QuizViewModel).Quiz;
            viewModel.LoadItemsCommand.Execute(quiz);
            BindingContext = viewModel;
            navBar.Title = viewModel.Title;
            navBar.BindingContext = this;
            navBar.SidebarButtonStyle = Controls.NavigationTitleBar.SidebarButtonType.Back;
            navBar.SidebarButtonClicked += Back_Clicked;
        }

        private bool timeExpired;

        /// <summary>
        /// Runs the default constructor first, so items are already loaded; the flag is read only
        /// in OnAppearing.
        /// </summary>
        public RiepilogoSchedaPage(bool timeExpired) : this()
        {
            this.timeExpired = timeExpired;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (timeExpired && viewModel.ButtonSaveVisible)
            {
                // Saves without the user confirming, because time has expired; a sheet already
                // saved is not saved again.
                viewModel.SaveCommand.Execute(null);
            }
        }

        private void Back_Clicked(object sender, EventArgs e)
        {
            // Pops without animation, so the page must have been pushed modally.
            Navigation.PopModalAsync(false);
        }
    }
}
