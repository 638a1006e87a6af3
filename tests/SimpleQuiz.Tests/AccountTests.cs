/*
 * Drives the whole app against the school server to check sign-in, failed sign-in, registration,
 * sign-in from saved credentials, logout and the dashboard's entries. Every test starts its own
 * AppRun, which await using disposes at the end. Work on the interface goes through Ui, and each
 * test waits with Until for the state it expects before asserting on it. The assertions show that
 * the default Login signs in the first seeded student of school AS001.
 */
using System.Linq;
using System.Threading.Tasks;
using SimpleQuiz.Models;
using SimpleQuiz.ViewModels;
using SimpleQuiz.Views;
using Xamarin.Forms;
using Xunit;
using static SimpleQuiz.Tests.AppRun;

namespace SimpleQuiz.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// The flyout menu's entry texts, in their order.
        /// </summary>
        private static string[] Menu() => ((MenuViewModel)MainPage.Instance.Flyout.BindingContext).MenuItems.Select(m => m.Text).ToArray();

        [Fact]
        public async Task LoginShowsTheCourseDashboardAndSavesTheCredentials()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await Ui(() =>
            {
                Assert.Equal("A-B", run.Detail().Title);
                // A signed-in student gets exactly these two entries.
                Assert.Equal(new[] { "Home", "Disconnetti" }, Menu());
                var properties = Application.Current.Properties;
                // The credentials are kept in the application properties, and the next start reads
                // them back there to sign in again.
                Assert.Equal("mario", properties["Username"]);
                Assert.Equal("mario2024", properties["Password"]);
                Assert.Equal("AS001", properties["Scuola"]);
            });
        }

        [Fact]
        public async Task RefusedLoginShowsTheServersReason()
        {
            await using var run = await AppRun.Start();
            await Ui(() =>
            {
                var model = (HomeViewModel)run.Page<HomePage>().BindingContext;
                model.LoginUsername = "mario";
                model.LoginPassword = "sbagliata";
                model.LoginScuola = "AS001";
                model.LoginCommand.Execute(null);
            });
            await Until(() => run.Alerts.Count > 0);
            await Ui(() =>
            {
                // The alert is the app's title prefix followed by the server's own refusal
                // message.
                Assert.Equal("Simple QUIZ: Nome utente, password o codice scuola errati", run.Alerts.Single());
                Assert.IsType<HomePage>(run.Detail());
                Assert.False(Application.Current.Properties.ContainsKey("Username"));
            });
        }

        [Fact]
        public async Task SavedCredentialsSignInAtTheNextStart()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            // Relaunching with the stored properties must reach the dashboard with no typing.
            run.Launch();
            await Until(() => run.Detail() is DashboardPage, "fast login");
            await Ui(() => Assert.Equal("mario", Services.AppManager.Instance.allievo.nick));
        }

        [Fact]
        public async Task RegisterFillsTheLoginTabAndRefusesANickInUse()
        {
            await using var run = await AppRun.Start();
            HomeViewModel model = null;
            await Ui(() =>
            {
                var home = run.Page<HomePage>();
                // Opens the registration tab, the second child of the home page, before filling it
                // in.
                home.CurrentPage = home.Children[1];
                model = (HomeViewModel)home.BindingContext;
                model.RegisterUsername = "anna";
                model.RegisterPassword = "anna2024";
                model.RegisterNome = "Anna";
                model.RegisterCognome = "Verdi";
                model.RegisterEmail = "anna@example.org";
                model.RegisterLingua = 1;
                model.RegisterCommand.Execute(null);
            });
            // A successful registration copies the new credentials and language into the login
            // tab.
            await Until(() => model.LoginUsername == "anna");
            await Ui(() =>
            {
                var home = run.Page<HomePage>();
                Assert.Same(home.Children[0], home.CurrentPage);
                Assert.Equal("anna2024", model.LoginPassword);
                Assert.Equal(1, model.LoginLingua);
                // The same nick again is refused by the server.
                model.RegisterCommand.Execute(null);
            });
            await Until(() => run.Alerts.Count > 0);
            Assert.Equal("Simple QUIZ: Il nome utente è già in uso", run.Alerts.Single());

            // The registered student, who has no school code, signs in.
            await run.Login("anna", "anna2024", "");
        }

        [Fact]
        public async Task LogoutShowsHomeAndForgetsTheCredentials()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await Ui(() =>
            {
                // Picking the menu entry by setting the ListView's selection acts as a tap.
                var menu = Find<ListView>(MainPage.Instance.Flyout);
                menu.SelectedItem = ((MenuViewModel)menu.BindingContext).MenuItems.Single(m => m.Text == "Disconnetti");
            });
            // Back home, the menu keeps only its single signed-out entry.
            await Until(() => run.Detail() is HomePage && Menu().Length == 1);
            await Ui(() =>
            {
                Assert.False(Application.Current.Properties.ContainsKey("Username"));
                Assert.False(Services.AppManager.Instance.IsAuthenticated);
            });
            // With the credentials forgotten, a relaunch stays on the home page.
            run.Launch();
            await Ui(() => Assert.IsType<HomePage>(run.Detail()));
        }

        [Fact]
        public async Task DashboardShowsTheUnreadMessagesAndItsEntries()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            // The messages button shows the unread count in brackets, here one.
            await Until(() => Button(run.Detail(), "Messaggi (1)") != null, "unread count");
            // Read elsewhere: the next check, MESSAGES_POLLING_INTERVAL later, shows no count.
            await Android.App.Host.Run(() => Services.AppManager.Instance.SetMessageUnread(1, true));
            await Until(() => Button(run.Detail(), "Messaggi") != null, "unread count polled again");
            // Opens the saved sheets, waits for the list to finish loading, closes that modal
            // page, then opens the statistics.
            await Ui(() => Button(run.Detail(), "Schede svolte").SendClicked());
            await Until(() => run.Top is SchedePage && !((SchedeViewModel)run.Top.BindingContext).IsBusy);
            await Ui(() => run.Top.Navigation.PopModalAsync());
            await Ui(() => Button(run.Detail(), "Statistiche").SendClicked());
            await Until(() => run.Top is StatisticsPage);
        }
    }
}
