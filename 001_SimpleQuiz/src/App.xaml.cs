/*
 * Shared application: loads its XAML, then makes MainPage the first page shown.
 */
using SimpleQuiz.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new MainPage();
        }
    }
}
