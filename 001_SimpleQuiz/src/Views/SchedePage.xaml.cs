/*
 * Lists quiz entries from a SchedeViewModel that also serves as the page's binding context. Items
 * load the first time the page appears with an empty list. Picking an entry opens a SchedaPage
 * modally, and the nav bar button pops the top modal page.
 */
using SimpleQuiz.Models;
using SimpleQuiz.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedePage : ContentPage
    {
        private SchedeViewModel viewModel;

        public SchedePage()
        {
            InitializeComponent();

            BindingContext = viewModel = new SchedeViewModel();

            // The nav bar is bound to the page rather than the view model, so its title is copied
            // in directly.
            navBar.BindingContext = this;
            navBar.Title = viewModel.Title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading only when the list is empty keeps items from being fetched again each time a
            // pushed modal page closes.
            if (viewModel.Items.Count == 0)
            {
                viewModel.LoadItemsCommand.Execute(null);
            }
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem after navigation raises this handler again with null, which
            // this check skips, and lets the same entry be picked again.
            if (e.SelectedItem != null)
            {
                var item = (Models.Quiz)e.SelectedItem;

                await Navigation.PushModalAsync(new SchedaPage(item.IsEsercitazione, string.Empty, string.Empty, item.QuizSchede_2010, false, false, false));

                (sender as ListView).SelectedItem = null;
            }
        }

        private void NavBar_SidebarButtonClicked(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync(false);
        }
    }
}
