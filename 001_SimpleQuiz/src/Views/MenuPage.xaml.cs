/*
 * Shows the menu bound to a MenuViewModel and keeps its Allievo in step with AppManager's connect
 * and disconnect callbacks. Picking a list item runs that MenuLink's command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SimpleQuiz.Models;
using SimpleQuiz.ViewModels;
using SimpleQuiz.Views;
using SimpleQuiz.Services;

namespace SimpleQuiz.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPage : ContentPage
	{
		MenuViewModel viewModel;

		MainPage RootPage { get => Application.Current.MainPage as MainPage; }

		public MenuPage()
		{
			InitializeComponent();
			viewModel = new MenuViewModel();
			BindingContext = viewModel;
			// Without an AppManager instance no callbacks are registered, so Allievo is never set.
			if(AppManager.Instance!=null)
            {
				AppManager.Instance.OnConnected.Add(OnConnected);
				AppManager.Instance.OnDisconnected.Add(OnDisconnected);
			}
		}

		void OnConnected()
        {
			viewModel.Allievo = AppManager.Instance.allievo;
		}

		void OnDisconnected()
        {
			viewModel.Allievo = null;
        }

		void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection below raises this handler again with a null item, which this
			// check skips.
			if (e.SelectedItem != null)
			{
				var item = e.SelectedItem as MenuLink;
				(sender as ListView).SelectedItem = null;
				item.Command.Execute(null);
			}
		}
	}
}
