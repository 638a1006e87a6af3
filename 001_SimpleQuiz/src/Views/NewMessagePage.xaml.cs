using System;

using SimpleQuiz.Controls;
using SimpleQuiz.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewMessagePage : ContentPage
	{
		/// <summary>
		/// Set by every constructor, so it always refers to the most recently created page; a later
		/// page replaces an earlier one here.
		/// </summary>
		public static NewMessagePage Instance { get; private set; }

		NewMessageViewModel viewModel;

		public NewMessagePage()
		{
			InitializeComponent();
			Instance = this;
		}

		/// <summary>
		/// Only this constructor creates the view model; the parameterless one leaves
		/// BindingContext unset.
		/// </summary>
		public NewMessagePage(long idMessaggio) : this()
		{
			// Crea il viewModel
			viewModel = new NewMessageViewModel(idMessaggio);
			viewModel.OnSaved += async (success, message) =>
			{
				if (success)
				{
					// aggiorna la pagina dei messaggi e chiudi personalizzato da solo
					MessagesPage.Instance.ReloadMessages();
					// Refresh runs before the pop so the list already shows the new message when
					// it reappears.
					await Navigation.PopModalAsync(false);
				}
				else // mostra l'alert
					await DisplayAlert(Title, message, "OK");
			};

			// Imposta il context della pagina sul view model
			BindingContext = viewModel;

			// Imposta il titolo della NavBar
			navBar.BindingContext = this;
			navBar.Title = viewModel.Title;
		}

		private void NavBar_SidebarButtonClicked(object sender, EventArgs e)
		{
			Navigation.PopModalAsync(false);
		}
	}
}
