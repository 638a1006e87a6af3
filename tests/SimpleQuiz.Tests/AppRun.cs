using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.App;
using Microsoft.AspNetCore.Builder;
using SimpleQuiz.Droid;
using SimpleQuiz.Views;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimpleQuiz.Tests
{
    /// <summary>
    /// One run of the app as a test drives it: the school server stand-in on a free loopback port
    /// with the test's data, and MainActivity launched on the Android stand-in with a folder of its
    /// own for the saved Application.Properties.
    /// </summary>
    public sealed class AppRun : IAsyncDisposable
    {
        private WebApplication server;
        private readonly string folder = Directory.CreateTempSubdirectory("simplequiz").FullName;

        public MainActivity Activity { get; private set; }

        public static async Task<AppRun> Start(Action<JsonNode> changeData = null)
        {
            var run = new AppRun();
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "school.json")));
            changeData?.Invoke(data);
            var file = Path.Combine(run.folder, "school.json");
            File.WriteAllText(file, data.ToJsonString());
            run.server = SchoolServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", file });
            await run.server.StartAsync();
            Environment.SetEnvironmentVariable("SIMPLEQUIZ_API_ROOT", run.server.Urls.First() + "/mobile/ws/");
            Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(run.folder, "data"));
            Host.Errors.Clear();
            run.Launch();
            return run;
        }

        /// <summary>
        /// Starts the app again, as a person does after closing it.
        /// </summary>
        public void Launch()
        {
            Activity = Host.Launch<MainActivity>();
        }

        public async Task<AppRun> Login(string user = "mario", string password = "mario2024", string school = "AS001", int lingua = 0)
        {
            await Ui(() =>
            {
                var model = (ViewModels.HomeViewModel)Page<HomePage>().BindingContext;
                model.LoginUsername = user;
                model.LoginPassword = password;
                model.LoginScuola = school;
                model.LoginLingua = lingua;
                model.LoginCommand.Execute(null);
            });
            await Until(() => Detail() is DashboardPage);
            return this;
        }

        /// <summary>
        /// Dashboard, "Nuova scheda", then a tap on the option with that title.
        /// </summary>
        public async Task NewSheet(string option)
        {
            await Ui(() => Button(Detail(), "Nuova scheda").SendClicked());
            await Until(() => Top is NewQuizPage);
            await Ui(() =>
            {
                var list = Find<CollectionView>(Top);
                var item = ((List<ViewModels.NewQuizViewModel.QuizOptions>)list.ItemsSource).SelectMany(g => g).Single(o => o.Item.Title == option);
                Tap(ItemView(list, item));
            });
        }

        /// <summary>
        /// "Argomenti specifici", then a sheet of the topic at that place in the list.
        /// </summary>
        public async Task TopicSheet(int topic)
        {
            await NewSheet("Argomenti specifici");
            await Until(() => Top is ArgomentiPage && ((ViewModels.ArgomentiViewModel)Top.BindingContext).Items.Count == 3);
            await Ui(() =>
            {
                ((ViewModels.ArgomentiViewModel)Top.BindingContext).Items[topic].IsSelected = true;
                Find<ImageButton>(Top).SendClicked();
            });
        }

        /// <summary>
        /// From the saved sheet's summary back to the dashboard, where a tap opens the entry.
        /// </summary>
        public Task Dashboard(string entry) => Ui(() =>
        {
            Top.Navigation.PopModalAsync();
            SheetMenu("Torna indietro");
            Button(Detail(), entry).SendClicked();
        });

        /// <summary>
        /// Waits for the sheet on screen and gives its view model.
        /// </summary>
        public async Task<ViewModels.QuizViewModel> Sheet(bool readOnly = false)
        {
            await Until(() => Top is SchedaPage && QuizPage.Instance?.BindingContext is ViewModels.QuizViewModel m
                && m.Quiz.quesiti.Count > 0 && m.Quiz.IsReadOnly == readOnly, "the quiz sheet");
            return await Ui(() => (ViewModels.QuizViewModel)QuizPage.Instance.BindingContext);
        }

        /// <summary>
        /// Gives each question of the sheet on screen an answer, opens the summary from the sheet
        /// menu, presses CONFERMA and waits for the graded sheet.
        /// </summary>
        public async Task<ViewModels.RiepilogoSchedaViewModel> Save(Func<Models.Quiz.QuizQuesito, string> answer)
        {
            var sheet = await Sheet();
            await Ui(() =>
            {
                for (int i = 0; i < sheet.Quiz.quesiti.Count; i++)
                    sheet.Quiz.risposte[i] = answer(sheet.Quiz.quesiti[i]);
                SheetMenu("Riepilogo");
            });
            await Until(() => Top is RiepilogoSchedaPage);
            await Ui(() => Button(Top, "CONFERMA").SendClicked());
            await Until(() => ((ViewModels.RiepilogoSchedaViewModel)Top.BindingContext).SummaryVisible, "the graded sheet");
            return await Ui(() => (ViewModels.RiepilogoSchedaViewModel)Top.BindingContext);
        }

        /// <summary>
        /// Chooses an entry of the sheet's own menu.
        /// </summary>
        public static void SheetMenu(string text)
        {
            var menu = Find<ListView>(SchedaPage.Instance.Flyout);
            menu.SelectedItem = ((IEnumerable<Models.MenuLink>)menu.ItemsSource).Single(m => m.Text == text);
        }

        /// <summary>
        /// The school's server can no longer be reached.
        /// </summary>
        public Task ServerDown() => server.StopAsync();

        public async ValueTask DisposeAsync()
        {
            await server.StopAsync();
            await server.DisposeAsync();
            Directory.Delete(folder, true);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// The page on screen, modal or main.
        /// </summary>
        public Page Top => Activity.CurrentPage;

        /// <summary>
        /// The page shown in MainPage's Detail.
        /// </summary>
        public Page Detail() => ((NavigationPage)MainPage.Instance.Detail).CurrentPage;

        public IReadOnlyList<string> Alerts => Activity.Alerts;

        public T Page<T>() where T : Page => (T)(Top is T ? Top : Find<T>(Top));

        public static Task Ui(Action action) => Host.Run(() => { action(); return Task.CompletedTask; });

        public static Task<T> Ui<T>(Func<T> func) => Host.Run(() => Task.FromResult(func()));

        /// <summary>
        /// Waits on the main thread until the app shows what is asked.
        /// </summary>
        public static async Task Until(Func<bool> condition, string what = null)
        {
            for (int i = 0; i < 1500; i++)
            {
                if (await Ui(condition))
                    return;
                await Task.Delay(20);
            }
            Assert.Fail("never came: " + (what ?? "condition"));
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            return All<T>(root).FirstOrDefault(x => match == null || match(x));
        }

        public static IEnumerable<T> All<T>(Element root) where T : Element
        {
            if (root is T t)
                yield return t;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var x in All<T>(child))
                    yield return x;
        }

        public static Button Button(Element root, string text) => Find<Button>(root, b => b.Text == text);

        /// <summary>
        /// A tap on a view that takes taps through its gesture recognizer.
        /// </summary>
        public static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        /// <summary>
        /// The view that a renderer would make for an item of a CollectionView.
        /// </summary>
        public static View ItemView(ItemsView items, object item)
        {
            var view = (View)items.ItemTemplate.CreateContent();
            view.BindingContext = item;
            return view;
        }
    }
}
