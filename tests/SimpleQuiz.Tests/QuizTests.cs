/*
 * Tests the quiz sheet flows end to end, each on its own AppRun with its own server data,
 * sometimes changed first, such as a course's question count or time. Every test logs in and
 * reaches its screen through AppRun's helpers: NewSheet, Sheet, Save, SheetMenu and Dashboard. It
 * then checks the view models and pages the app shows. Some checks read static page instances such
 * as QuizPage.Instance and SchedaPage.Instance, which hold the sheet currently on screen. Answers
 * are produced from each question's Risposta, either matching it or the opposite given by Wrong.
 */
using System.Collections.Generic;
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
    public class QuizTests
    {
        /// <summary>
        /// Gives the opposite of the right answer: for Risposta "V" it returns "F", and for any
        /// other value it returns "V".
        /// </summary>
        private static string Wrong(Quiz.QuizQuesito q) => q.Risposta == "V" ? "F" : "V";

        [Fact]
        public async Task EachNewSheetOptionReachesASheetOfItsKind()
        {
            // The PI course's domande is set to 4, and the "Completa argomenti" sheet at the end
            // is checked to hold exactly that many questions.
            await using var run = await AppRun.Start(data => data["courses"]["PI"]["domande"] = 4);
            await run.Login();
            await run.NewSheet("Scheda esame");
            var exam = await run.Sheet();
            Assert.Equal("ESAME", exam.Title);
            // The ids of the exam's questions are kept so that the last sheet can be checked to
            // avoid them.
            var done = exam.Quiz.quesiti.Select(q => q.Quesito_ID).ToList();
            // Every answer below is "V", so exactly the questions whose right answer is "F" end up
            // wrong.
            var wrong = exam.Quiz.quesiti.Where(q => q.Risposta == "F").Select(q => q.Quesito_ID).ToList();
            await run.Save(q => "V");
            // The summary is modal over the sheet, so it is closed first and the sheet's menu then
            // leaves to the dashboard.
            await Ui(() => { run.Top.Navigation.PopModalAsync(); SheetMenu("Torna indietro"); });
            await Until(() => run.Top is MainPage);

            foreach (var option in new[] { "Ripasso errori", "Quiz difficili" })
            {
                await run.NewSheet(option);
                // With no "F" question nothing was wrong, so both options fail to build a sheet
                // and the app stays on the dashboard with an alert.
                if (wrong.Count == 0)
                {
                    await Until(() => run.Alerts.Contains("Quiz: Errore nel caricamento della scheda quiz") && run.Top is MainPage);
                    continue;
                }
                var sheet = await run.Sheet();
                Assert.Equal("ESERCITAZIONE", sheet.Title);
                // Both id lists are sorted because only the set of questions is checked, not their
                // order.
                Assert.Equal(wrong.OrderBy(x => x), sheet.Quiz.quesiti.Select(q => q.Quesito_ID).OrderBy(x => x));
                await Ui(() => SheetMenu("Torna indietro"));
                await Until(() => run.Top is MainPage);
            }

            // This option is only opened and closed here; its own flow is checked in
            // TopicsMakeASheetOfTheSelectedOnesOrAskForOne.
            await run.NewSheet("Argomenti specifici");
            await Until(() => run.Top is ArgomentiPage);
            await Ui(() => run.Top.Navigation.PopModalAsync());

            await run.NewSheet("Completa argomenti");
            await Until(() => run.Top is ArgomentiPage && ((ArgomentiViewModel)run.Top.BindingContext).Items.Count == 3);
            await Ui(() =>
            {
                ((ArgomentiViewModel)run.Top.BindingContext).Items.ForEach(i => i.IsSelected = true);
                Find<ImageButton>(run.Top).SendClicked();
            });
            var completa = await run.Sheet();
            Assert.Equal("PER ARGOMENTO", completa.Title);
            Assert.Equal(4, completa.Quiz.quesiti.Count);
            // Questions already answered in the exam sheet are left out of the sheet built from
            // all three topics.
            Assert.DoesNotContain(completa.Quiz.quesiti, q => done.Contains(q.Quesito_ID));
        }

        [Fact]
        public async Task ACqcStudentChoosesTheCategoryBeforeARandomSheet()
        {
            await using var run = await AppRun.Start();
            // This login's course shows the CQC category choice before an exam sheet, which the
            // default login does not.
            await run.Login("giulia", "giulia2024");
            await run.NewSheet("Scheda esame");
            await Until(() => run.Top is SelectCqcTypePage);
            // Annulla closes the choice without building a sheet, so the app is back on the
            // dashboard.
            await Ui(() => Button(run.Top, "Annulla").SendClicked());
            await Until(() => run.Top is MainPage);

            await run.NewSheet("Scheda esame");
            await Until(() => run.Top is SelectCqcTypePage);
            await Ui(() => Button(run.Top, "MERCI").SendClicked());
            var sheet = await run.Sheet();
            Assert.Equal("ESAME (MERCI)", sheet.Title);
            Assert.Equal(Quiz.CategoriaCQC.Merci, sheet.Quiz.categoriaCQC);
            // Every question shares Argomento_ID 11, so the MERCI sheet is drawn from a single
            // topic.
            Assert.All(sheet.Quiz.quesiti, q => Assert.Equal(11, q.Argomento_ID));
        }

        [Fact]
        public async Task TopicsMakeASheetOfTheSelectedOnesOrAskForOne()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.NewSheet("Argomenti specifici");
            await Until(() => run.Top is ArgomentiPage && ((ArgomentiViewModel)run.Top.BindingContext).Items.Count == 3);
            await Ui(() =>
            {
                var items = ((ArgomentiViewModel)run.Top.BindingContext).Items;
                Assert.Equal("Segnali di divieto", items[1].Item.Argomento);
                // No sheet has been done yet, so the description counts 0 of the topic's 4
                // questions.
                Assert.Equal("Completamento: 0% (0 su 4) - Comprensione: 0%", items[1].Item.DisplayDescription);
                Find<ImageButton>(run.Top).SendClicked();
                // Single checks that the click with no topic selected raised this one alert and
                // nothing else.
                Assert.Equal("Nuova Scheda: Selezionare almeno un argomento", run.Alerts.Single());
                items[1].IsSelected = true;
                Find<ImageButton>(run.Top).SendClicked();
            });
            var sheet = await run.Sheet();
            Assert.Equal("PER ARGOMENTO", sheet.Title);
            Assert.Equal(4, sheet.Quiz.quesiti.Count);
            // The topic at index 1 has Argomento_ID 2, so every question of the sheet comes from
            // it.
            Assert.All(sheet.Quiz.quesiti, q => Assert.Equal(2, q.Argomento_ID));
        }

        [Fact]
        public async Task TheSheetMovesAnswersCountsDownAndSavesWhenTimeRunsOut()
        {
            // The course time is set to 8, short enough for the countdown to run out within
            // Until's 1500 tries of 20 ms, about 30 seconds.
            await using var run = await AppRun.Start(data => data["courses"]["PI"]["tempo"] = 8);
            await run.Login();
            await run.NewSheet("Scheda esame");
            var sheet = await run.Sheet();
            await Ui(() =>
            {
                Assert.Equal("Quesito n. 1", sheet.QuesitoNumber);
                Assert.False(sheet.MovePreviousEnabled);
                sheet.AnswerCommand.Execute("V");
            });
            // Answering moves to the next question asynchronously, so the test waits for index 1
            // and for IsBusy to clear.
            await Until(() => sheet.Quesito == 1 && !sheet.IsBusy, "the next question after an answer");
            await Ui(() =>
            {
                Assert.Equal("V", sheet.Quiz.risposte[0]);
                sheet.MovePreviousCommand.Execute(null);
                // Question 1 was answered "V", so going back shows the selected image for the true
                // option.
                Assert.Equal("risposta_v_selected.png", sheet.ImageTrue);
                Assert.Equal(0, sheet.Quesito);
                var strip = QuizPage.Instance.FindByName<CollectionView>("buttonsQuesitiView");
                // ItemView builds the strip's item for the third question from the template, and
                // its button jumps to index 2.
                Find<Button>(ItemView(strip, sheet.ButtonsQuesiti[2])).SendClicked();
                Assert.Equal("Quesito n. 3", sheet.QuesitoNumber);
                Assert.Equal(sheet.Quiz.quesiti[2].QuesitoLocalized, sheet.QuesitoText);
            });

            // No save is pressed; the summary appears only because the countdown ran out and the
            // sheet was saved.
            await Until(() => run.Top is RiepilogoSchedaPage && ((RiepilogoSchedaViewModel)run.Top.BindingContext).SummaryVisible, "the summary saved at the end of time");
            await Ui(() =>
            {
                Assert.Contains("Quiz: Il tempo a tua disposizione è scaduto.", run.Alerts);
                var summary = (RiepilogoSchedaViewModel)run.Top.BindingContext;
                // Only the first question was answered, "V", so the count is 1 when its right
                // answer is "V" and 0 otherwise.
                Assert.Equal("Risposte Esatte: " + (sheet.Quiz.quesiti[0].Risposta == "V" ? 1 : 0), summary.SummaryEsatteText);
                Assert.True(((QuizViewModel)QuizPage.Instance.BindingContext).Quiz.IsReadOnly);
                run.Top.Navigation.PopModalAsync();
                SheetMenu("Riepilogo");
            });
            await Until(() => run.Top is RiepilogoSchedaPage);
            // The current SchedaPage is kept so that the wait below can tell when "Nuova scheda"
            // has replaced it with a new one.
            var first = await Ui(() => { run.Top.Navigation.PopModalAsync(); SheetMenu("Nuova scheda"); return SchedaPage.Instance; });
            await Until(() => SchedaPage.Instance != first && run.Top == SchedaPage.Instance, "a new sheet");
            await run.Sheet();
            await Ui(() => SheetMenu("Torna indietro"));
            await Until(() => run.Top is MainPage);

            // The summary opened again after time ran out saves nothing more.
            await Ui(() => Button(run.Detail(), "Schede svolte").SendClicked());
            // Only the sheet saved by the timeout is listed: reopening its summary and leaving the
            // new sheet saved nothing more.
            await Until(() => run.Top is SchedePage && !((SchedeViewModel)run.Top.BindingContext).IsBusy);
            await Ui(() => Assert.Single(((SchedeViewModel)run.Top.BindingContext).Items));
        }

        [Fact]
        public async Task ListenPlaysTheQuestionsAudioOnTheDevice()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.NewSheet("Scheda esame");
            var sheet = await run.Sheet();
            await Ui(() =>
            {
                // Points the sheet at the first question with an audio code, so that ASCOLTA has a
                // sound to play.
                sheet.Quesito = sheet.Quiz.quesiti.FindIndex(q => q.FAudio != "");
                Button(QuizPage.Instance, "ASCOLTA").SendClicked();
                // The URL is built from the question's FAudio code in the Italian audio path.
                Assert.Equal($"https://www.school-media.example/Audio/it/it_IT_{sheet.Quiz.quesiti[sheet.Quesito].FAudio}.mp3", Android.Media.MediaPlayer.LastStarted);
                // Playing again releases the player of the sound before.
                var players = Android.Media.MediaPlayer.Unreleased;
                Button(QuizPage.Instance, "ASCOLTA").SendClicked();
                Assert.Equal(players, Android.Media.MediaPlayer.Unreleased);
            });
        }

        [Fact]
        public async Task ATapOnThePictureOpensIt()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.NewSheet("Scheda esame");
            var sheet = await run.Sheet();
            await Ui(() =>
            {
                sheet.Quesito = sheet.Quiz.quesiti.FindIndex(q => q.Figura != "");
                // Several image buttons are on the page, so the one bound to ImageClickedCommand
                // is picked.
                Tap(Find<Controls.ImageButton>(QuizPage.Instance, b => b.Command == sheet.ImageClickedCommand));
                var page = Assert.IsType<ImagePage>(run.Top);
                // The opened page shows the same file as the question's QuesitoImage.
                Assert.Equal(sheet.QuesitoImage, ((FileImageSource)page.FindByName<Image>("image").Source).File);
                page.Navigation.PopModalAsync();
                Assert.IsType<SchedaPage>(run.Top);
            });
        }

        [Fact]
        public async Task ConfermaSavesAndShowsTheGradedSheet()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.NewSheet("Scheda esame");
            int n = 0;
            // Only the first answer is wrong, so the 10 questions of the exam grade as 9 right and
            // 1 wrong, which still gives IDONEO.
            var summary = await run.Save(q => n++ == 0 ? Wrong(q) : q.Risposta);
            await Ui(() =>
            {
                Assert.Equal("Risposte Esatte: 9", summary.SummaryEsatteText);
                Assert.Equal("Risposte Errate: 1", summary.SummaryErrateText);
                Assert.Equal("Risultato: IDONEO", summary.SummaryRisultato);
                Assert.Equal("Tempo impiegato: 01:00", summary.SummaryTempo);
                Assert.False(summary.ButtonSaveVisible);
                Assert.True(summary.Quesiti[0].IsErrato);
                // A positive QuizSchede_2010 shows that the server gave the saved sheet an id.
                Assert.True(summary.Quiz.QuizSchede_2010 > 0);
            });
            // The saved sheet's countdown stops, long before its time could run out.
            var scheda = SchedaPage.Instance;
            // The countdown flag is private, so it is read by reflection and polled until the save
            // has stopped the timer.
            var running = typeof(SchedaPage).GetField("timerIsRunning", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            await Until(() => !(bool)running.GetValue(scheda), "the countdown stopped by the save");
        }

        [Fact]
        public async Task ReviewShowsRightAndWrongAnswersAndSpiegazioneOpensTheLesson()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.TopicSheet(0);
            int n = 0;
            // Only the first question is answered right, so the review shows one right and one
            // wrong case at indexes 0 and 1.
            await run.Save(q => n++ == 0 ? q.Risposta : Wrong(q));
            var review = await Ui(() => { run.Top.Navigation.PopModalAsync(); return (QuizViewModel)QuizPage.Instance.BindingContext; });
            await Ui(() =>
            {
                Assert.True(review.Quiz.IsReadOnly);
                review.Quesito = 0;
                Assert.False(review.LessonIsVisible);
                // For a right answer, the image of the right option is marked "_vera" and no
                // lesson is offered.
                Assert.Contains("_vera", review.Quiz.quesiti[0].Risposta == "V" ? review.ImageTrue : review.ImageFalse);
                review.Quesito = 1;
                Assert.True(review.LessonIsVisible);
                // For a wrong answer, the image of the option chosen is marked "_err" and
                // SPIEGAZIONE appears.
                Assert.Contains("_err", review.Quiz.quesiti[1].Risposta == "V" ? review.ImageFalse : review.ImageTrue);
                Button(QuizPage.Instance, "SPIEGAZIONE").SendClicked();
            });
            await Until(() => run.Top is LezionePage);
            await Ui(() => Assert.Equal("Lezione 1 - Pagina 1", run.Top.BindingContext is LezioneViewModel l ? l.Title : null));
        }

        [Fact]
        public async Task TheLessonShowsItsPagesAndTheVideoTurnsTheScreen()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.TopicSheet(0);
            // Every answer is wrong, so SPIEGAZIONE is shown on the sheet's current question once
            // the summary is closed.
            await run.Save(Wrong);
            await Ui(() => { run.Top.Navigation.PopModalAsync(); Button(QuizPage.Instance, "SPIEGAZIONE").SendClicked(); });
            await Until(() => run.Top is LezionePage);
            await Ui(() =>
            {
                var page = (LezionePage)run.Top;
                var lesson = (LezioneViewModel)page.BindingContext;
                // The lesson's first page shows an image and text and lists no questions.
                Assert.True(lesson.ImageVisible);
                Assert.StartsWith("I segnali di pericolo", lesson.Text);
                Assert.False(lesson.QuesitiVisible);

                // The second page button moves to page 2, which has a video and two questions.
                Find<Button>(ItemView(page.FindByName<CollectionView>("pageButtonsView"), lesson.PageButtons[1])).SendClicked();
                Assert.Equal("Lezione 1 - Pagina 2", lesson.Title);
                Assert.True(lesson.VideoVisible);
                Assert.Equal(2, lesson.Quesiti.Count);
                Find<Button>(ItemView(page.FindByName<CollectionView>("quesitiView"), lesson.Quesiti[1])).SendClicked();
                // A question's button in the lesson plays that question's audio through the same
                // player as the sheet.
                Assert.Equal("https://www.school-media.example/Audio/it/it_IT_102.mp3", Android.Media.MediaPlayer.LastStarted);

                Tap(page.FindByName<Controls.ImageButton>("imagePagina"));
                Assert.IsType<VideoPage>(run.Top);
                // Opening the video asks for landscape, and closing it restores portrait on the
                // same lesson page.
                Assert.Equal(Android.Content.PM.ScreenOrientation.Landscape, run.Activity.RequestedOrientation);
                run.Top.Navigation.PopModalAsync();
                Assert.Same(page, run.Top);
                Assert.Equal(Android.Content.PM.ScreenOrientation.Portrait, run.Activity.RequestedOrientation);
            });
        }

        [Fact]
        public async Task SheetsDoneAreListedWithTheirResultAndReopenForReview()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.NewSheet("Scheda esame");
            await run.Save(q => q.Risposta);
            await Ui(() => { run.Top.Navigation.PopModalAsync(); SheetMenu("Torna indietro"); });
            await run.NewSheet("Scheda esame");
            // The first sheet is all right and the second all wrong, so the list must show one
            // passed and one failed entry.
            await run.Save(Wrong);
            await run.Dashboard("Schede svolte");
            await Until(() => run.Top is SchedePage && ((SchedeViewModel)run.Top.BindingContext).Items.Count == 2);
            await Ui(() =>
            {
                var items = ((SchedeViewModel)run.Top.BindingContext).Items;
                // The newest sheet comes first: number 2, with all 10 answers wrong and the failed
                // colour.
                Assert.Equal("Scheda n.: 2 - Tempo: 1m - Errori: 10", items[0].DisplayDescription);
                Assert.Equal(Application.Current.Resources["ColorRespinto"], items[0].DisplayColor);
                Assert.Equal(Application.Current.Resources["ColorPromosso"], items[1].DisplayColor);
                // Selecting the older, passed sheet reopens it read-only, which Sheet waits for
                // with readOnly true.
                Find<ListView>(run.Top).SelectedItem = items[1];
            });
            var review = await run.Sheet(readOnly: true);
            await Ui(() =>
            {
                Assert.Equal(1, review.Quiz.QuizSchede_2010);
                // Every answer of that sheet was right, so its answers equal its solutions and all
                // 10 count as right.
                Assert.Equal(review.Quiz.soluzioni, review.Quiz.risposte);
                Assert.Equal(10, review.Quiz.CountEsatte);
            });
        }

        [Fact]
        public async Task SheetsDoneAreEmptyWhenTheServerCannotBeReached()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            // The server is stopped after login, so the list request fails, and DisposeAsync still
            // requires Host.Errors to be empty.
            await run.ServerDown();
            await Ui(() => Button(run.Detail(), "Schede svolte").SendClicked());
            await Until(() => run.Top is SchedePage && !((SchedeViewModel)run.Top.BindingContext).IsBusy);
            // An unreachable server leaves the list empty once loading ends.
            await Ui(() => Assert.Empty(((SchedeViewModel)run.Top.BindingContext).Items));
        }

        [Fact]
        public async Task StatisticsShowTheTotalsAndEachTopic()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await run.NewSheet("Scheda esame");
            // One sheet with every answer wrong gives one failed sheet and an average of 10
            // errors.
            await run.Save(Wrong);
            await run.Dashboard("Statistiche");
            await Until(() => run.Top is StatisticsPage && ((StastisticsViewModel)run.Top.BindingContext).Argomenti.Count == 3);
            await Ui(() =>
            {
                var stats = (StastisticsViewModel)run.Top.BindingContext;
                Assert.Equal("Schede svolte: 1", stats.Schede);
                Assert.Equal("Respinto: 1", stats.Bocciato);
                Assert.Equal("Media Errori: 10", stats.MediaErroriScheda);
                // The 10 errors are spread over the three topics, and their sum per topic must add
                // back up to 10.
                Assert.Equal(10, stats.Argomenti.Sum(a => a.Errori));
                foreach (var topic in stats.Argomenti)
                {
                    Assert.Equal(Application.Current.Resources["ColorPromosso"], topic.DisplayColor);
                    var entries = topic.Chart.Entries.ToList();
                    Assert.Equal(new[] { "Completamento", "Comprensione" }, entries.Select(e => e.Label));
                    // The second chart slice, Comprensione, is drawn in this fixed colour for
                    // every topic.
                    Assert.Equal(SkiaSharp.SKColor.Parse("#D00000"), entries[1].Color);
                }
            });
        }
    }
}
