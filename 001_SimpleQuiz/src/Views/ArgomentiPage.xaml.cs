/*
 * Shows a topic-selection page as a modal: its view model loads the topics, and when the view
 * model raises a new-quiz event, the page closes itself and asks the dashboard to show a quiz for
 * the chosen topics, passing along the completion flag.
 */
using SimpleQuiz.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArgomentiPage : ContentPage
    {
        private readonly ArgomentiViewModel viewModel;
        private readonly bool Completamento;

        public ArgomentiPage()
        {
            InitializeComponent();
            viewModel = new ArgomentiViewModel();
            // The handler reads Completamento when the event fires, not when it subscribes, so it
            // sees the value the second constructor sets after this() returns.
            viewModel.OnNewQuiz += (argomenti) => {
                Navigation.PopModalAsync(false);

                DashboardPage.Instance.ShowQuiz(true, argomenti, "", 0, Completamento, false, false);
            };
            BindingContext = viewModel;
            viewModel.LoadItemsCommand.Execute(null);

            navBar.Title = viewModel.Title;
            navBar.SidebarButtonStyle = Controls.NavigationTitleBar.SidebarButtonType.Back;
            navBar.SidebarButtonClicked += (sender,e) => Navigation.PopModalAsync(false);

            var btn = new ImageButton
            {
                Source = "scheda_ex.png"
            };
            btn.Clicked += (sender, e) =>
            {
                // If the command cannot run, an alert asks for at least one topic instead.
                if (viewModel.NewQuizCommand.CanExecute(null))
                {
                    viewModel.NewQuizCommand.Execute(null);
                }
                else
                    DisplayAlert("Nuova Scheda", "Selezionare almeno un argomento", "OK");
            };
            navBar.AddToolbarButton(btn);
        }

        public ArgomentiPage(bool completamento)
            : this()
        {
            this.Completamento = completamento;
        }
    }
}
