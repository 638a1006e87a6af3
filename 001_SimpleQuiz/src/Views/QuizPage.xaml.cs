/*
 * Shows a quiz on a page. Loading wraps the quiz, or an empty one if it is null, in a view model,
 * hooks its callbacks to modal pages, binds it and selects the first question. Unless the quiz is
 * read-only, it also stamps the start time and starts the timer on the shared SchedaPage. With no
 * questions, it shows an alert and closes the modal.
 */
using SimpleQuiz.Models;
using SimpleQuiz.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizPage : ContentPage
    {
        /// <summary>
        /// Both constructors set this, so it always points to the most recently created page.
        /// </summary>
        public static QuizPage Instance { get; private set; }
        private QuizViewModel viewModel;

        public QuizPage()
        {
            InitializeComponent();

            Instance = this;
        }

        public QuizPage(Quiz quiz) : this()
        {
            LoadQuiz(quiz);
        }

        public void LoadQuiz(Quiz quiz)
        {
            viewModel = new QuizViewModel(quiz ?? new Quiz());
            viewModel.OnSpiegazioneLoaded = async (quesito, spiegazione) => 
            { 
                if (spiegazione != null)
                {
                    // The explanation page is pushed on the SchedaPage detail's navigation, not on
                    // this page's own.
                    await SchedaPage.Instance.Detail.Navigation.PushModalAsync(new LezionePage(quesito, spiegazione), false);
                }
            };
            viewModel.OnImageClicked = (imageUrl) =>
            {
                if (!string.IsNullOrEmpty(imageUrl))
                    Navigation.PushModalAsync(new ImagePage(imageUrl), false);
            };

            BindingContext = viewModel;

            if (viewModel.Quiz?.quesiti?.Count > 0)
            {
                viewModel.Quesito = 0;

                if (!viewModel.Quiz.IsReadOnly)
                {
                    viewModel.SchedaStart = DateTime.Now;
                    SchedaPage.Instance.StartTimerScheda();
                }    
            }
            else
            {
                DisplayAlert("Quiz", "Errore nel caricamento della scheda quiz", "OK");
                Navigation.PopModalAsync(false);
            }
        }

        private void ButtonQuesito_Clicked(object sender, EventArgs e)
        {
            // Button labels are 1-based, so the text "3" selects index 2. Text that is not a
            // number is ignored.
            if (int.TryParse((sender as Button).Text, out int quesito))
                viewModel.Quesito = quesito - 1;
        }

        private void ButtonQuesito_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection means no item stays selected. The clear raises this handler
            // again with an empty selection, which this check then skips.
            if (e.CurrentSelection?.Count > 0)
            {
                (sender as CollectionView).SelectedItem = null;
            }
        }
    }
}
