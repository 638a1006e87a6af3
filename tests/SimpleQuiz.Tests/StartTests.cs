/*
 * Checks the first screen after start: MainPage showing HomePage with LOGIN and Registrati tabs,
 * and a logged-out menu holding only Home.
 */
using System.Linq;
using System.Threading.Tasks;
using SimpleQuiz.Models;
using SimpleQuiz.Views;
using Xamarin.Forms;
using Xunit;
using static SimpleQuiz.Tests.AppRun;

namespace SimpleQuiz.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartShowsHomeWithLoginAndRegisterTabsAndTheLoggedOutMenu()
        {
            await using var run = await AppRun.Start();
            await Ui(() =>
            {
                Assert.IsType<MainPage>(run.Top);
                var home = Assert.IsType<HomePage>(run.Detail());
                Assert.Equal(new[] { "LOGIN", "Registrati" }, home.Children.Select(c => c.Title));
                // The menu is read from the flyout's binding context through the static
                // MainPage.Instance.
                var menu = (ViewModels.MenuViewModel)MainPage.Instance.Flyout.BindingContext;
                Assert.Equal(new[] { "Home" }, menu.MenuItems.Select(m => m.Text));
            });
        }
    }
}
