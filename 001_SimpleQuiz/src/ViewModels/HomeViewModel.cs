/*
 * Holds the fields of the login and registration forms as properties that notify the bound view,
 * and runs the two form buttons as calls to AppManager. Both commands share IsBusy, so while
 * either call is running a tap on either button does nothing. A failed reply shows its message in
 * an alert on MainPage. A successful registration fills the login fields from the registration
 * ones and asks the view to switch to the login tab.
 */
using SimpleQuiz.Enums;
using SimpleQuiz.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    /// <summary>
    /// Backs the LOGIN and Registrati tabs of HomePage. The pickers show the names of LanguageEnum's
    /// members; their index is turned back into the member, whose values (0, 3, 7) are no indexes.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        private string loginUsername;
        public string LoginUsername
        {
            get { return loginUsername; }
            set { SetProperty(ref loginUsername, value); }
        }

        private string loginPassword;
        public string LoginPassword
        {
            get { return loginPassword; }
            set { SetProperty(ref loginPassword, value); }
        }

        private string loginScuola;
        public string LoginScuola
        {
            get { return loginScuola; }
            set { SetProperty(ref loginScuola, value); }
        }

        /// <summary>
        /// Enum.GetNames and Enum.GetValues list the members in the same order, sorted by value, so
        /// position i here names the member that GetLingua gives for index i.
        /// </summary>
        public List<string> LoginLingue { get; } = Enum.GetNames(typeof(LanguageEnum)).ToList();

        /// <summary>
        /// The picker's selected index, not a LanguageEnum value; 0 selects the first member.
        /// </summary>
        private int loginLingua;
        public int LoginLingua
        {
            get { return loginLingua; }
            set { SetProperty(ref loginLingua, value); }
        }

        private string registerUsername;
        public string RegisterUsername
        {
            get { return registerUsername; }
            set { SetProperty(ref registerUsername, value); }
        }

        private string registerPassword;
        public string RegisterPassword
        {
            get { return registerPassword; }
            set { SetProperty(ref registerPassword, value); }
        }

        private string registerNome;
        public string RegisterNome
        {
            get { return registerNome; }
            set { SetProperty(ref registerNome, value); }
        }

        private string registerCognome;
        public string RegisterCognome
        {
            get { return registerCognome; }
            set { SetProperty(ref registerCognome, value); }
        }

        private string registerEmail;
        public string RegisterEmail
        {
            get { return registerEmail; }
            set { SetProperty(ref registerEmail, value); }
        }

        public List<string> RegisterLingue { get; } = Enum.GetNames(typeof(LanguageEnum)).ToList();

        private int registerLingua;
        public int RegisterLingua
        {
            get { return registerLingua; }
            set { SetProperty(ref registerLingua, value); }
        }

        public ICommand LoginCommand { get; }
        public ICommand RegisterCommand { get; }
        /// <summary>
        /// Set by HomePage: shows the LOGIN tab.
        /// </summary>
        public ICommand ShowLoginCommand { get; set; }

        public HomeViewModel()
        {
            Title = "Simple QUIZ";

            // On success AppManager's OnConnected callbacks change the page and the menu.
            LoginCommand = new Command(async () =>
            {
                if (IsBusy)
                    return;
                IsBusy = true;
                var response = await AppManager.Instance.LoginAllievo(LoginUsername, LoginPassword, LoginScuola, GetLingua(LoginLingua));
                // Cleared before the alert is awaited, so the buttons accept taps again while the
                // alert is still open.
                IsBusy = false;
                if (!response.success)
                    await Views.MainPage.Instance.DisplayAlert(Title, response.message, "OK");
            });

            RegisterCommand = new Command(async () =>
            {
                if (IsBusy)
                    return;
                IsBusy = true;
                // Registration sends no language: RegisterLingua is only carried over to the login
                // picker below.
                var response = await AppManager.Instance.RegistraAcccount(RegisterUsername, RegisterPassword, RegisterNome, RegisterCognome, RegisterEmail);
                IsBusy = false;
                if (response.success)
                {
                    LoginUsername = RegisterUsername;
                    LoginPassword = RegisterPassword;
                    LoginLingua = RegisterLingua;
                    // Does nothing if HomePage has not set the command; the filled login fields
                    // stay in place.
                    ShowLoginCommand?.Execute(null);
                }
                else
                    await Views.MainPage.Instance.DisplayAlert(Title, response.message, "OK");
            });
        }

        private static LanguageEnum GetLingua(int index)
        {
            // With values 0, 3 and 7, index 1 gives the member whose value is 3, where a cast of 1
            // would give no named member; an index outside the list, such as -1, makes GetValue
            // throw IndexOutOfRangeException.
            return (LanguageEnum)Enum.GetValues(typeof(LanguageEnum)).GetValue(index);
        }
    }
}
