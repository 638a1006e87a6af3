// Stand-in for Xamarin.Forms' Android renderer (FormsAppCompatActivity and PageRenderer): it draws
// nothing, but does what Android's platform does to the pages: the page on screen is platform-
// enabled and appears, modal pages cover it and uncover it, a FlyoutPage's new Detail replaces the
// old, a page's registered PageRenderer is told when its window shows and goes, and alerts are
// answered. It prints one line for each page shown and each alert.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class PageRenderer
    {
        public PageRenderer(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        protected virtual void OnWindowVisibilityChanged(ViewStates visibility)
        {
        }

        internal void DispatchWindowVisibilityChanged(ViewStates visibility)
        {
            OnWindowVisibilityChanged(visibility);
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        private AndroidPlatform platform;

        protected void LoadApplication(Application application)
        {
            platform = new AndroidPlatform(this, application);
        }

        /// <summary>
        /// The page on screen: the top modal page, else the application's MainPage.
        /// </summary>
        public Page CurrentPage => platform.Top;

        /// <summary>
        /// Every alert shown, as "title: message".
        /// </summary>
        public IReadOnlyList<string> Alerts => platform.Alerts;
    }

    internal class AndroidPlatform : INavigation
    {
        private static AndroidPlatform current;

        private readonly Activity activity;
        private readonly Application application;
        private readonly List<Page> modals = new List<Page>();
        private readonly HashSet<Page> shown = new HashSet<Page>();
        private readonly HashSet<FlyoutPage> flyouts = new HashSet<FlyoutPage>();
        private readonly Dictionary<Page, PageRenderer> renderers = new Dictionary<Page, PageRenderer>();

        public List<string> Alerts { get; } = new List<string>();

        public Page Top => modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;

        public AndroidPlatform(Activity activity, Application application)
        {
            // A new launch replaces the activity that was on screen: its pages go.
            if (current != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(current, Page.AlertSignalName);
                current.Hide(current.Top);
            }
            current = this;

            this.activity = activity;
            this.application = application;
            application.NavigationProxy.Inner = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            Show(application.MainPage);
        }

        private void OnAlert(Page sender, AlertArguments arguments)
        {
            Alerts.Add($"{arguments.Title}: {arguments.Message}");
            Console.WriteLine($"[alert] {arguments.Title}: {arguments.Message} [{arguments.Cancel}]");
            arguments.SetResult(false);
        }

        /// <summary>
        /// The pages on screen when the page shows: itself, a FlyoutPage's menu and detail, a
        /// NavigationPage's or TabbedPage's current page.
        /// </summary>
        private static IEnumerable<Page> OnScreen(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            IEnumerable<Page> inner;
            switch (page)
            {
                case FlyoutPage flyout:
                    inner = OnScreen(flyout.Flyout).Concat(OnScreen(flyout.Detail));
                    break;
                case IPageContainer<Page> container:
                    inner = OnScreen(container.CurrentPage);
                    break;
                default:
                    inner = Enumerable.Empty<Page>();
                    break;
            }
            foreach (var p in inner)
                yield return p;
        }

        private void Show(Page root)
        {
            foreach (var page in OnScreen(root).ToList())
            {
                shown.Add(page);
                ((IVisualElementController)page).IsPlatformEnabled = true;
                if (page is FlyoutPage flyout && flyouts.Add(flyout))
                {
                    flyout.PropertyChanging += Flyout_PropertyChanging;
                    flyout.PropertyChanged += Flyout_PropertyChanged;
                }
                if (!(page is FlyoutPage) && !(page is NavigationPage))
                {
                    var tabs = page is TabbedPage tabbed ? " [" + string.Join(" | ", tabbed.Children.Select(c => c.Title)) + "]" : "";
                    Console.WriteLine($"[page] {page.GetType().Name}: {page.Title}{tabs}");
                }
                ((IPageController)page).SendAppearing();
                GetRenderer(page)?.DispatchWindowVisibilityChanged(ViewStates.Visible);
            }
        }

        private void Hide(Page root)
        {
            foreach (var page in OnScreen(root).ToList())
            {
                shown.Remove(page);
                ((IPageController)page).SendDisappearing();
                GetRenderer(page)?.DispatchWindowVisibilityChanged(ViewStates.Gone);
            }
        }

        private PageRenderer GetRenderer(Page page)
        {
            if (!renderers.TryGetValue(page, out var renderer))
            {
                var type = Registrar.Registered.GetHandlerType(page.GetType());
                if (type != null && typeof(PageRenderer).IsAssignableFrom(type))
                    renderer = (PageRenderer)Activator.CreateInstance(type, activity);
                renderers[page] = renderer;
            }
            return renderer;
        }

        private void Flyout_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            var flyout = (FlyoutPage)sender;
            if (e.PropertyName == nameof(FlyoutPage.Detail) && shown.Contains(flyout))
                Hide(flyout.Detail);
        }

        private void Flyout_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var flyout = (FlyoutPage)sender;
            if (e.PropertyName == nameof(FlyoutPage.Detail) && shown.Contains(flyout))
                Show(flyout.Detail);
        }

        public IReadOnlyList<Page> ModalStack => modals;

        public IReadOnlyList<Page> NavigationStack => new Page[0];

        public Task PushModalAsync(Page page)
        {
            return PushModalAsync(page, true);
        }

        public Task PushModalAsync(Page page, bool animated)
        {
            Hide(Top);
            modals.Add(page);
            Show(page);
            return Finished(page, animated);
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = Top;
            Hide(page);
            modals.Remove(page);
            Show(Top);
            return Finished(page, animated);
        }

        /// <summary>
        /// As on Android, an animated change finishes on a later turn of the main thread, once its
        /// animation has run; one without animation finishes at once.
        /// </summary>
        private static Task<Page> Finished(Page page, bool animated)
        {
            if (!animated)
                return Task.FromResult(page);
            var finished = new TaskCompletionSource<Page>();
            Host.Post(() => finished.SetResult(page));
            return finished.Task;
        }

        // As on Android, only a NavigationPage has a navigation stack.
        public void InsertPageBefore(Page page, Page before) => throw NotGlobal();
        public Task<Page> PopAsync() => throw NotGlobal();
        public Task<Page> PopAsync(bool animated) => throw NotGlobal();
        public Task PopToRootAsync() => throw NotGlobal();
        public Task PopToRootAsync(bool animated) => throw NotGlobal();
        public Task PushAsync(Page page) => throw NotGlobal();
        public Task PushAsync(Page page, bool animated) => throw NotGlobal();
        public void RemovePage(Page page) => throw NotGlobal();

        private static Exception NotGlobal()
        {
            return new InvalidOperationException("Not supported globally on Android: use a NavigationPage.");
        }
    }
}
