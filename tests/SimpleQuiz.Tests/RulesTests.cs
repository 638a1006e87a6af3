/*
 * Unit tests that pin down the quiz app's grading, review, styling, date-label and
 * request-encoding rules. Most tests start the app with AppRun.Start and make their assertions on
 * the UI thread through Ui, because the code under test reads Application resources and static
 * page instances. The tests on plain models need neither. Saved builds a finished sheet in which
 * the correct answers equal each question's Risposta and the given answers come from each tuple's
 * second item. The page and summary tests build QuizPage from such a sheet before they read view
 * models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SimpleQuiz.Models;
using SimpleQuiz.Request;
using SimpleQuiz.ViewModels;
using SimpleQuiz.Views;
using Xamarin.Forms;
using Xunit;
using static SimpleQuiz.Tests.AppRun;

namespace SimpleQuiz.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, inside a started app (they read its resources and pages).
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// The question text is fixed; only the correct answer matters to these rules.
        /// </summary>
        private static Quiz.QuizQuesito Quesito(string risposta) => new Quiz.QuizQuesito { Quesito = "q", Risposta = risposta };

        /// <summary>
        /// Each tuple is (correct answer, given answer), and an empty given answer means
        /// unanswered. QuizSchede_2010 and abilitaSpiegazione are nonzero because the review test
        /// shows that setting either to 0 hides the lesson. maxErrori = 1 lets a sheet with one
        /// error still pass.
        /// </summary>
        private static Quiz Saved(params (string risposta, string data)[] answers) => new Quiz
        {
            QuizSchede_2010 = 5, readOnly = 1, abilitaSpiegazione = 1, tipoScheda = "SCHEDA ESAME", maxErrori = 1,
            quesiti = answers.Select(a => Quesito(a.risposta)).ToList(),
            soluzioni = answers.Select(a => a.risposta).ToList(),
            risposte = answers.Select(a => a.data).ToList()
        };

        [Fact]
        public async Task LoadedTagsThePlaceAndGradesOnlyWhenTheServerDidNot()
        {
            await using var run = await AppRun.Start();
            await Ui(() =>
            {
                // Correct answers are V, F, V and given answers are V, V, empty. So question 1 is
                // right, question 2 is wrong, and question 3 is unanswered, which Loaded also
                // grades as wrong. Loaded also turns the place "APP%" into "APP_ANDROID".
                var quiz = new Quiz { luogo = "APP%", quesiti = new List<Quiz.QuizQuesito> { Quesito("V"), Quesito("F"), Quesito("V") }, risposte = new List<string> { "V", "V", "" } };
                quiz.Loaded();
                Assert.Equal("APP_ANDROID", quiz.luogo);
                Assert.Equal(new[] { 1 }, quiz.esatte);
                Assert.Equal(new[] { 2, 3 }, quiz.errate);

                // When esatte and errate are already filled, Loaded keeps them as they are: 3
                // stays the only right answer even though the answers say otherwise. A null luogo
                // also stays null.
                var graded = new Quiz { quesiti = quiz.quesiti, risposte = quiz.risposte, esatte = new List<int> { 3 }, errate = new List<int> { 1, 2 } };
                graded.Loaded();
                Assert.Equal(new[] { 3 }, graded.esatte);
                Assert.Null(graded.luogo);
            });
        }

        [Fact]
        public void CategoriaCqcIsReadFromTheSheetNameOfACqcCourseOnly()
        {
            // The category comes from the letter in parentheses at the end of tipoScheda, in
            // either case and with or without a space before it. This holds only for TipoCorso QT
            // or RQT. An unknown letter, no parentheses or another course type all give No.
            Assert.Equal(Quiz.CategoriaCQC.Merci, new Quiz { TipoCorso = "QT", tipoScheda = "SCHEDA ESAME(m)" }.categoriaCQC);
            Assert.Equal(Quiz.CategoriaCQC.Persone, new Quiz { TipoCorso = "RQT", tipoScheda = "SCHEDA ESAME (P)" }.categoriaCQC);
            Assert.Equal(Quiz.CategoriaCQC.No, new Quiz { TipoCorso = "QT", tipoScheda = "SCHEDA ESAME(X)" }.categoriaCQC);
            Assert.Equal(Quiz.CategoriaCQC.No, new Quiz { TipoCorso = "QT", tipoScheda = "SCHEDA ESAME" }.categoriaCQC);
            Assert.Equal(Quiz.CategoriaCQC.No, new Quiz { TipoCorso = "PI", tipoScheda = "SCHEDA ESAME(M)" }.categoriaCQC);
        }

        [Fact]
        public async Task ASheetPassesWithErrorsUpToMaxErrori()
        {
            await using var run = await AppRun.Start();
            await Ui(() =>
            {
                // Both colours come from app resources, so the app must be running. Errori equal
                // to maxErrori still counts as a pass.
                Assert.Equal(Application.Current.Resources["ColorPromosso"], new Quiz { Errori = 1, maxErrori = 1 }.DisplayColor);
                Assert.Equal(Application.Current.Resources["ColorRespinto"], new Quiz { Errori = 2, maxErrori = 1 }.DisplayColor);

                // RiepilogoSchedaPage is built with no arguments yet reflects the sheet just given
                // to QuizPage, so QuizPage must be created first. The first sheet has one error
                // and passes; the second has two errors and fails.
                new QuizPage(Saved(("V", "V"), ("F", "V")));
                var summary = (RiepilogoSchedaViewModel)new RiepilogoSchedaPage().BindingContext;
                Assert.Equal("Risultato: IDONEO", summary.SummaryRisultato);
                new QuizPage(Saved(("V", "F"), ("F", "V")));
                summary = (RiepilogoSchedaViewModel)new RiepilogoSchedaPage().BindingContext;
                Assert.Equal("Risultato: NON IDONEO", summary.SummaryRisultato);
                // The failing style is looked up in the summary page's own resources through its
                // static Instance.
                Assert.Equal(RiepilogoSchedaPage.Instance.Resources["summaryRespinto"], summary.SummaryStyle);
            });
        }

        [Fact]
        public void CheckRispostaMarksTheChosenButton()
        {
            // CheckRisposta(true) grades the answer. A match marks the question right and gives
            // the true button its right-answer image.
            var right = new RiepilogoQuesito(Quesito("V"), "V");
            right.CheckRisposta(true);
            Assert.True(right.IsEsatto);
            Assert.Equal(("risposta_v_vera.png", "risposta_f.png"), (right.ImageTrue, right.ImageFalse));

            // A null correct answer never matches, so the chosen "f" is graded wrong and the false
            // button gets its error image.
            var wrong = new RiepilogoQuesito(Quesito(null), "f");
            wrong.CheckRisposta(true);
            Assert.True(wrong.IsErrato);
            Assert.Equal(("risposta_v.png", "risposta_f_err.png"), (wrong.ImageTrue, wrong.ImageFalse));

            // CheckRisposta(false) only marks the choice without grading it: neither flag is set
            // and the chosen button gets its selected image.
            var open = new RiepilogoQuesito(Quesito("F"), "F");
            open.CheckRisposta(false);
            Assert.False(open.IsEsatto || open.IsErrato);
            Assert.Equal("risposta_f_selected.png", open.ImageFalse);
        }

        [Fact]
        public async Task ReviewShowsTheOutcomeAndOffersTheLessonForWrongOrMissingAnswers()
        {
            await using var run = await AppRun.Start();
            await Ui(() =>
            {
                // Quesito is a zero-based index into right, wrong and unanswered questions. The
                // lesson stays hidden for the right answer and shows for both the wrong answer and
                // the missing one.
                var review = (QuizViewModel)new QuizPage(Saved(("V", "V"), ("V", "F"), ("F", ""))).BindingContext;
                Assert.Equal(("risposta_v_vera.png", "risposta_f.png", false), (review.ImageTrue, review.ImageFalse, review.LessonIsVisible));
                review.Quesito = 1;
                Assert.Equal(("risposta_v.png", "risposta_f_err.png", true), (review.ImageTrue, review.ImageFalse, review.LessonIsVisible));
                review.Quesito = 2;
                Assert.True(review.LessonIsVisible);
                // Each navigation button's style is mapped back to its resource key on QuizPage,
                // so an unanswered question shares the wrong-answer style.
                Assert.Equal(new[] { "buttonQuesitoEsatto", "buttonQuesitoErrato", "buttonQuesitoErrato" },
                    review.ButtonsQuesiti.Select(b => QuizPage.Instance.Resources.First(r => r.Value == b.Style).Key));

                // A wrong answer still hides the lesson when QuizSchede_2010 or abilitaSpiegazione
                // is 0.
                var notSaved = Saved(("V", "F"));
                notSaved.QuizSchede_2010 = 0;
                Assert.False(((QuizViewModel)new QuizPage(notSaved).BindingContext).LessonIsVisible);
                var noLessons = Saved(("V", "F"));
                noLessons.abilitaSpiegazione = 0;
                Assert.False(((QuizViewModel)new QuizPage(noLessons).BindingContext).LessonIsVisible);
            });
        }

        [Fact]
        public void TopicBackgroundFollowsComprensioneBands()
        {
            // 90 falls in the first band, 60 in the second and 59 in the third, so 60 is the
            // lowest value of the middle band. 0 gives an empty colour.
            Assert.Equal(new[] { "#BBF0A3", "#E5F0A3", "#F0A3A3", "" },
                new[] { 90, 60, 59, 0 }.Select(c => new ArgomentoQuiz { Comprensione = c }.BackgroundColor));
        }

        [Fact]
        public async Task MessageDatesReadAsTimeAgoYesterdayOrTheDate()
        {
            await using var run = await AppRun.Start();
            await Ui(() =>
            {
                // The read style checked below comes from MessagesPage.Instance, so a page must
                // exist first.
                new MessagesPage();
                string Label(TimeSpan ago, Messaggio.TipoMittente mittente = Messaggio.TipoMittente.Scuola) =>
                    new MessagesViewModel.MessageViewModel(new Messaggio { DataInvio = DateTime.Now - ago, Mittente = mittente }).DataInvio;
                // Under a minute reads in seconds. 90 s gives the singular "1 minuto" and 330 s
                // gives "5 minuti", so minutes round down. Three hours ago shows the clock time,
                // 30 hours ago shows "Ieri", and 400 days ago shows the full date.
                Assert.Matches(@"^\d+ secondi$", Label(TimeSpan.FromSeconds(10)));
                Assert.Equal("1 minuto", Label(TimeSpan.FromSeconds(90)));
                Assert.Equal("5 minuti", Label(TimeSpan.FromSeconds(330)));
                var threeHours = DateTime.Now.AddHours(-3);
                Assert.Equal(threeHours.ToString("HH:mm"), Label(DateTime.Now - threeHours));
                Assert.Equal("Ieri", Label(TimeSpan.FromHours(30)));
                var old = DateTime.Now.AddDays(-400);
                Assert.Equal(old.ToString("dd/MM/yyyy"), Label(DateTime.Now - old));

                // A message sent by the student is labelled "Tu" and styled as read.
                var mine = new MessagesViewModel.MessageViewModel(new Messaggio { DataInvio = DateTime.Now, Mittente = Messaggio.TipoMittente.Allievo });
                Assert.Equal("Tu", mine.Autore);
                Assert.Equal(MessagesPage.Instance.Resources["messageRead"], mine.Style);
            });
        }

        [Fact]
        public async Task RequestsGoAsFormFieldsWithTheStudentsAuth()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            // The encoding runs through Host after Login, and the auth fields in the login form
            // carry the logged-in student's values.
            var form = await Host(async () =>
            {
                // Request objects convert implicitly to FormUrlEncodedContent. The login form
                // sends its own fields in order, with unset ones left empty, then full_json, the
                // auth fields and the action.
                FormUrlEncodedContent login = new LoginRequest { Username = "mario", Lingua = "3" };
                FormUrlEncodedContent save = new SaveQuizRequest { Quiz = new Quiz { tipoScheda = "SCHEDA ESAME" }, Tempo = "2" };
                return (await login.ReadAsStringAsync(), await save.ReadAsStringAsync());
            });
            Assert.Equal("Username=mario&Password=&CodiceScuola=&Lingua=3&full_json=1&auth_uid=1&auth_un=mario&auth_sc=AS001&action=login_allievo", form.Item1);
            // The save form is split into a dictionary and decoded, with + turned back into
            // spaces, so the Quiz field can be parsed as JSON. An unset place is sent as an empty
            // Luogo.
            var save = form.Item2.Split('&').ToDictionary(f => f.Split('=')[0], f => Uri.UnescapeDataString(f.Split('=')[1].Replace('+', ' ')));
            Assert.Equal("save", save["action"]);
            Assert.Equal("2", save["Tempo"]);
            Assert.Equal("", save["Luogo"]);
            Assert.Equal("SCHEDA ESAME", Newtonsoft.Json.Linq.JObject.Parse(save["Quiz"])["tipoScheda"].ToString());
        }

        /// <summary>
        /// Runs the work through Android.App.Host.Run and returns its result.
        /// </summary>
        private static Task<T> Host<T>(Func<Task<T>> work) => Android.App.Host.Run(work);
    }
}
