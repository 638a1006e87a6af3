using System;
using System.Linq;
using SimpleQuiz.Services;
using SimpleQuiz.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : TabbedPage
    {       
        public HomePage()
        {
			InitializeComponent();

            // The view model is created by the XAML, so it exists only after InitializeComponent.
            var viewModel = BindingContext as HomeViewModel;
            viewModel.ShowLoginCommand = new Command(() =>
            {
                this.CurrentPage = Children.First();
            });

			// check for fast login
			if (AppManager.Instance.allievo == null)
			{
				System.Collections.Generic.IDictionary<string, object> properties = App.Current.Properties;
				if (properties.ContainsKey("Username") &&
	                properties.ContainsKey("Password") &&
                    properties.ContainsKey("Scuola") &&
	                properties.ContainsKey("Lingua"))
				{
					string username = (string)properties["Username"];
					string password = (string)properties["Password"];
					string scuola = (string)properties["Scuola"];
					// A null stored language falls back to the first entry. The saved value is the
					// LanguageEnum value (0, 3, 7), and the picker lists the members in order.
					int lingua = properties["Lingua"] == null ? 0 : Array.IndexOf(Enum.GetValues(typeof(Enums.LanguageEnum)), (Enums.LanguageEnum)(int)properties["Lingua"]);
					// Clamps the index into the picker's range: an unknown value (-1) becomes 0.
					// With no languages it comes out as -1, which leaves the picker unselected.
					lingua = Math.Min(Math.Max(0, lingua), viewModel.LoginLingue.Count - 1);
                    // Sign-in starts only with both a user name and a password; the school code
                    // may still be empty.
                    if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                    {
                        viewModel.LoginUsername = username;
                        viewModel.LoginPassword = password;
                        viewModel.LoginScuola = scuola;
                        viewModel.LoginLingua = lingua;
                        viewModel.LoginCommand.Execute(null);
                    }
				}
			}
        }
	}
}
