/*
 * Builds the side menu and its title from the logged-in student held in Allievo. Every Allievo
 * assignment, including the null one in the constructor, rebuilds Title and MenuItems through
 * UpdateViewModel. A student gets a Home entry leading to the course menu plus a logout entry.
 * Without a student there is only a Home entry leading to the start menu. Logout asks AppManager
 * to end the session and, on success, deletes the stored login keys from the application
 * properties.
 */
using SimpleQuiz.Enums;
using SimpleQuiz.Models;
using SimpleQuiz.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        private Allievo allievo;
        /// <summary>
        /// Derived from the allievo field. The setter is empty, so assignments are ignored and this
        /// property raises no notification of its own.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return this.allievo != null; }
            set { }
        }
        public Allievo Allievo
        {
            get { return this.allievo; }
            set
            {
                SetProperty(ref this.allievo, value);
                UpdateViewModel();
            }
        }

        private IEnumerable<Models.MenuLink> menuItems;
        public IEnumerable<Models.MenuLink> MenuItems
        {
            get { return menuItems; }
            set
            {
                SetProperty(ref menuItems, value);
            }
        }

        public MenuViewModel()
        {
            this.Title = "Menu";
            // Assigning through the property, rather than relying on the field's default, runs
            // UpdateViewModel so the menu starts with the logged-out entry.
            Allievo = null;
        }

        private void UpdateViewModel()
        {
            if (Allievo != null)
            {
                // The title falls back to nick when nome is null, empty or only whitespace. For
                // example, a nome of two spaces trims to empty, so nick is shown.
                var title = (Allievo.nome ?? "").Trim();
                if (string.IsNullOrEmpty(title)) title = Allievo.nick;
                Title = title;
                MenuItems = new List<SimpleQuiz.Models.MenuLink>
                    {
                        new SimpleQuiz.Models.MenuLink
                        {
                            Text = "Home",
                            Image = "tab_home.png",
                            Command = new Command(async () => await Views.MainPage.Instance.SetCurrentMenu(MenuTypeEnum.Corso))
                        },
                        new SimpleQuiz.Models.MenuLink
                        {
                            Text = "Disconnetti",
                            Image = "logout.png",
                            Command = new Command(Logout)
                        }
                    };
            }
            else
            {
                Title = "Menu";
                MenuItems = new List<SimpleQuiz.Models.MenuLink>
                    {
                        new SimpleQuiz.Models.MenuLink
                        {
                            Text = "Home",
                            Image = "tab_home.png",
                            Command = new Command(async () => await Views.MainPage.Instance.SetCurrentMenu(MenuTypeEnum.Home))
                        }
                    };
            }
        }

        /// <summary>
        /// Used as the action of a Command, so it returns no task to await.
        /// </summary>
        private async void Logout()
        {
            var result = await AppManager.Instance.LogoutAllievo();
            if (result.success)
            {
                // Removes the saved username, password, school and language keys.
                // SavePropertiesAsync then persists the removal.
                Application.Current.Properties.Remove("Username");
                Application.Current.Properties.Remove("Password");
                Application.Current.Properties.Remove("Scuola");
                Application.Current.Properties.Remove("Lingua");
                await Application.Current.SavePropertiesAsync();
            }
            else
            {
                // On failure the server's message is shown in an alert titled with the current
                // menu title, and the stored keys stay in place.
                await Views.MainPage.Instance.DisplayAlert(Title, result.message, "OK");
            }
        }
    }
}
