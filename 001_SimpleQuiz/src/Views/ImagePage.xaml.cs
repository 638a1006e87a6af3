/*
 * Full-screen view of one image loaded from its address, opened as a modal page; the nav bar's
 * sidebar button closes it without animation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : ContentPage
    {
        public ImagePage(string url)
        {
            InitializeComponent();

            image.Source = url;
            navBar.BindingContext = this;
        }

        private void NavBar_SidebarButtonClicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync(false);
        }
    }
}
