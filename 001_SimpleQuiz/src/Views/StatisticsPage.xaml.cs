/*
 * Shows a statistics list in a modal page, reloading the view model's items every time it appears
 * and closing the modal when the nav bar's sidebar button is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SimpleQuiz.ViewModels;

namespace SimpleQuiz.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StatisticsPage : ContentPage
	{
		StastisticsViewModel viewModel;

		public StatisticsPage ()
		{
			InitializeComponent ();
			BindingContext = viewModel = new StastisticsViewModel ();
			navBar.BindingContext = this;
			navBar.Title = viewModel.Title;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			viewModel.LoadItemsCommand.Execute (null);
		}

		void Handle_SidebarButtonClicked (object sender, System.EventArgs e)
		{
			this.Navigation.PopModalAsync (false);
		}

		void Argomenti_ItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection fires ItemSelected again with null, so the null check stops
			// that repeat, and the same row can be tapped again.
			if (e.SelectedItem != null)
				(sender as ListView).SelectedItem = null;
		}
	}
}
