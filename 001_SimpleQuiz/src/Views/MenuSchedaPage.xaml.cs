/*
 * Code-behind for a menu list: choosing an entry runs that entry's command, then hides the menu
 * through the shared page instance.
 */
using Xamarin.Forms;

using SimpleQuiz.ViewModels;
using SimpleQuiz.Models;

namespace SimpleQuiz.Views {
	public partial class MenuSchedaPage : ContentPage {

		public MenuSchedaPage() {
			InitializeComponent();
		}

		void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e) {

			// Resetting the selection below re-raises this event with null, which this check
			// skips.
			if (e.SelectedItem != null) {
				MenuLink link = (MenuLink)e.SelectedItem;
				(sender as ListView).SelectedItem = null;

				link.Command.Execute(null);

				SchedaPage.Instance.HideMenu();
			}
		}

	}
}
