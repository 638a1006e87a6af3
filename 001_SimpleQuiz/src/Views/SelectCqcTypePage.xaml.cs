/*
 * Modal page offering two quiz categories: picking one closes the modal and has the dashboard open
 * a quiz with the mode flags given at construction, while cancel only closes it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCqcTypePage : ContentPage
    {
        private readonly bool Esercitazione;
        private readonly bool RipassoErrori;
        private readonly bool ErroriDifficili;

        public SelectCqcTypePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML loads before the flags are stored;
        /// omitted flags stay false.
        /// </summary>
        public SelectCqcTypePage(bool esercitazione = false, bool ripassoErrori = false, bool erroriDifficili = false) :
            this()
        {
            Esercitazione = esercitazione;
            RipassoErrori = ripassoErrori;
            ErroriDifficili = erroriDifficili;
        }

        void SetCategory(string category)
        {
            // The pop is not awaited, so ShowQuiz starts while the modal is still closing.
            Navigation.PopModalAsync();
            // Only the category and the three stored flags vary; the other arguments are fixed.
            DashboardPage.Instance.ShowQuiz(Esercitazione, "", category, 0, false, RipassoErrori, ErroriDifficili);
        }

        private void SelectCategoryMerci_Clicked(object sender, EventArgs e)
        {
            SetCategory("3");
        }

        private void SelectCategoryPersone_Clicked(object sender, EventArgs e)
        {
            SetCategory("2");
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
