/*
 * End-to-end tests that drive the started app through the AppRun helpers: logging in, opening and
 * saving sheets, and moving through the dashboard. They wait with Until for the expected page
 * before reading its view model on the UI thread.
 */
using System.Linq;
using System.Threading.Tasks;
using SimpleQuiz.Enums;
using SimpleQuiz.Services;
using SimpleQuiz.ViewModels;
using SimpleQuiz.Views;
using Xunit;
using static SimpleQuiz.Tests.AppRun;

namespace SimpleQuiz.Tests
{
    public class SlipsTests
    {
        [Fact]
        public async Task AFrenchLoginShowsFrenchQuestionsAndRestartsInFrench()
        {
            await using var run = await AppRun.Start();
            // Language 1 is French, as the later check of AppManager.lingua confirms, so the first
            // question must show its QueFrancese text.
            await run.Login(lingua: 1);
            await run.NewSheet("Scheda esame");
            var sheet = await run.Sheet();
            await Ui(() => Assert.Equal(sheet.Quiz.quesiti[0].QueFrancese, sheet.QuesitoText));

            // Launch restarts the app. The fast login to the dashboard must restore French without
            // a new login.
            run.Launch();
            await Until(() => run.Detail() is DashboardPage, "fast login");
            await Ui(() => Assert.Equal(LanguageEnum.Francese, AppManager.Instance.lingua));
            await run.NewSheet("Scheda esame");
            sheet = await run.Sheet();
            await Ui(() => Assert.Equal(sheet.Quiz.quesiti[0].QueFrancese, sheet.QuesitoText));
        }

        [Fact]
        public async Task StatisticsBuildTheChartOfATopicWithNoAnswers()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.TopicSheet(1);
            // Saving each question's own Risposta answers the whole topic sheet correctly.
            await run.Save(q => q.Risposta);
            await run.Dashboard("Statistiche");
            // The test waits until three topics are listed. The first topic's first entry must be
            // 0, and the second topic's second entry must use the given colour.
            await Until(() => run.Top is StatisticsPage && ((StastisticsViewModel)run.Top.BindingContext).Argomenti.Count == 3);
            await Ui(() =>
            {
                var charts = ((StastisticsViewModel)run.Top.BindingContext).Argomenti.Select(a => a.Chart.Entries.ToList()).ToList();
                Assert.Equal(SkiaSharp.SKColor.Parse("#66CC66"), charts[1][1].Color);
                Assert.Equal(0, charts[0][0].Value);
            });
        }
    }
}
