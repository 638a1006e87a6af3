/*
 * Acts as the app's flyout root: it keeps one Detail page per menu entry and swaps that page when
 * a menu is chosen or when the AppManager it creates reports a connection change. Connecting shows
 * the Corso dashboard and disconnecting shows Home, both through SetCurrentMenu, which also closes
 * the flyout. OpenPage pushes further pages onto this page's navigation, and the static Instance
 * gives other code access to the most recently built MainPage.
 */
using SimpleQuiz.Enums;
using SimpleQuiz.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SimpleQuiz.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : FlyoutPage
    {
        MenuTypeEnum currentMenu;
        Dictionary<MenuTypeEnum, NavigationPage> menu = new Dictionary<MenuTypeEnum, NavigationPage>();

        public static MainPage Instance { get; private set; }

        AppManager appManager = new AppManager();

        public MainPage()
        {
            InitializeComponent();
            Instance = this;
            
            this.FlyoutLayoutBehavior = FlyoutLayoutBehavior.SplitOnPortrait;
            // The Detail page built from XAML is registered as the Home entry.
            menu.Add(MenuTypeEnum.Home, (NavigationPage)Detail);

            appManager.OnConnected.Add(AppManager_OnConnected);
            appManager.OnDisconnected.Add(AppManager_OnDisconnected);
        }

        async void AppManager_OnConnected()
        {
            await SetCurrentMenu(MenuTypeEnum.Corso);
        }

        async void AppManager_OnDisconnected()
        {
            await SetCurrentMenu(MenuTypeEnum.Home);
        }

        public async Task SetCurrentMenu(MenuTypeEnum newMenu)
        {
            NavigationPage newPage = null;

            // Choosing the menu that is already current replaces nothing, but the flyout is still
            // closed below.
            if (currentMenu != newMenu)
            {
                currentMenu = newMenu;

                switch (currentMenu)
                {
                    case MenuTypeEnum.Home:
                    // Registrazione and Login fall through to show HomePage, as Home does.
                    case MenuTypeEnum.Registrazione:
                    case MenuTypeEnum.Login:
                        newPage = new NavigationPage(new HomePage());
                        break;
                    case MenuTypeEnum.Corso:
                        newPage = new NavigationPage(new DashboardPage());
                        break;
                    case MenuTypeEnum.Messaggi:
                        newPage = new NavigationPage(new MessagesPage());
                        break;
                    default:
                        break;
                }
            }

            if (newPage != null)
            {
                // Only the first page built for each menu is stored; a newer page is shown but not
                // recorded.
                if (!menu.ContainsKey(currentMenu))
                {
                    menu.Add(currentMenu, newPage);
                }

                this.Detail = newPage;
            }

            // The flyout is closed 100 ms later on Android only.
            if (Device.RuntimePlatform == Device.Android)
            {
                await Task.Delay(100);
            }

            this.IsPresented = false;
        }

        public void OpenPage(Page page, bool isModal = false)
        {
            if (isModal)
            {
                // Both pushes run without animation and are not awaited.
                Navigation.PushModalAsync(page, false);
            }
            else
            {
                Navigation.PushAsync(page, false);
            }
        }
    }
}
