/*
 * Code-behind for a modal page that lists messages through a MessagesViewModel. The constructor
 * publishes the page in a static field, binds the view model and loads items with a null argument.
 * Selecting a list entry reloads with that entry's Id. The sidebar button either reloads with null
 * or closes the page, depending on the view model's IdMessaggio.
 */
using SimpleQuiz.ViewModels;

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SimpleQuiz.Controls;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        /// <summary>
        /// Overwritten by each constructed page, so it refers to the most recent one; other code
        /// can use it to call ReloadMessages.
        /// </summary>
        public static MessagesPage Instance;
        MessagesViewModel viewModel;
        public MessagesPage()
        {
            InitializeComponent();

            Instance = this;

            viewModel = new MessagesViewModel();
            BindingContext = viewModel;

            viewModel.LoadItemsCommand.Execute(null);

            navBar.BindingContext = this;
            navBar.Title = viewModel.Title;
        }

        public void ReloadMessages()
        {
            viewModel.ReloadItemsCommand.Execute(null);
        }

        private void NavBar_SidebarButtonClicked(object sender, EventArgs e)
        {
            // A nonzero IdMessaggio makes this button reload items with null instead of popping
            // the page.
            if (viewModel.IdMessaggio > 0)
            {
                viewModel.LoadItemsCommand.Execute(null);
            }
            else
            {
                Navigation.PopModalAsync(false);
            }
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Selection reloads only when both the view model and the chosen item have IdMessaggio
            // 0; any other selection does nothing.
            if (viewModel.IdMessaggio == 0 && 
                e.SelectedItem is MessagesViewModel.MessageViewModel item && item.IdMessaggio == 0)
            {
                viewModel.LoadItemsCommand.Execute(item.Id);
            }
        }

        private async void NewMessageButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NewMessagePage(viewModel.IdMessaggio));
        }
    }
}
