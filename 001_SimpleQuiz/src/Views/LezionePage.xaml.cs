/*
 * Shows a lesson for one quiz question in a Xamarin.Forms page. The two-argument constructor
 * builds and binds a LezioneViewModel and keeps the navigation bar title in step with the view
 * model's Title. Tapping the page image opens a modal video or image page through SchedaPage's
 * detail navigation, and numbered buttons set the current page from their label text.
 */
using System;
using static SimpleQuiz.Models.Quiz;
using SimpleQuiz.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LezionePage : ContentPage
    {
        LezioneViewModel viewModel;

        public static LezionePage Instance { get; private set; }

        public LezionePage()
        {
            InitializeComponent();

            // Instance refers to the most recently constructed page; each new LezionePage replaces
            // it.
            Instance = this;

            imagePagina.Clicked += ImagePagina_Clicked;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so controls exist before binding; only
        /// this constructor sets viewModel, which every handler below reads.
        /// </summary>
        public LezionePage(QuizQuesito quesito, Spiegazione spiegazione) : this()
        {
            viewModel = new LezioneViewModel(quesito, spiegazione);
            BindingContext = viewModel;

            navBar.BindingContext = this;
            navBar.Title = viewModel.Title;

            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(viewModel.Title)))
            {
                navBar.Title = viewModel.Title;
            }
        }

        void ImagePagina_Clicked(object sender, EventArgs e)
        {
            // Video takes precedence over image; if neither is visible the tap does nothing.
            if (viewModel.VideoVisible)
            {
                SchedaPage.Instance.Detail.Navigation.PushModalAsync(new VideoPage(viewModel.Video));
            }
            else if(viewModel.ImageVisible)
            {
                SchedaPage.Instance.Detail.Navigation.PushModalAsync(new ImagePage(viewModel.Image));
            }
        }

        void NavBar_SidebarButtonClicked(object sender, EventArgs e)
        {
            // Closes this modal page without animation.
            Navigation.PopModalAsync(false);
        }

        void PageButton_Clicked(object sender, System.EventArgs e)
        {
            int num;
            // Button text that is not an integer is ignored; text "3" sets CurrentPage to 3.
            if(Int32.TryParse((sender as Button).Text, out num))
            {
                viewModel.CurrentPage = num;
            }
        }
    }
}
