using System.Linq;
using System.Threading.Tasks;
using SimpleQuiz.ViewModels;
using SimpleQuiz.Views;
using Xamarin.Forms;
using Xunit;
using static SimpleQuiz.Tests.AppRun;

namespace SimpleQuiz.Tests
{
    public class MessagesTests
    {
        [Fact]
        public async Task ThreadsOpenAndNewMessagesAndRepliesAreSentWithTheirChecks()
        {
            await using var run = await AppRun.Start();
            await run.Login();
            await Ui(() => Find<Button>(run.Detail(), b => b.Text.StartsWith("Messaggi")).SendClicked());
            await Until(() => run.Top is MessagesPage && ((MessagesViewModel)run.Top.BindingContext).Items.Count == 1);
            var messages = await Ui(() => (MessagesViewModel)run.Top.BindingContext);
            await Ui(() =>
            {
                Assert.Equal("Autoscuola", messages.Items[0].Autore);
                Assert.Equal("Benvenuto", messages.Items[0].Oggetto);

                // A new conversation needs a subject and a text.
                Button(run.Top, "Scrivi").SendClicked();
                var write = (NewMessageViewModel)run.Top.BindingContext;
                Button(run.Top, "Invia").SendClicked();
                write.Oggetto = "Guida";
                Button(run.Top, "Invia").SendClicked();
                Assert.Equal(new[] { "Nuova conversazione: Digitare l'oggetto del messaggio", "Nuova conversazione: Digitare il testo del messaggio" }, run.Alerts);
                write.Testo = "Posso spostare la guida a giovedì?";
                Button(run.Top, "Invia").SendClicked();
            });
            await Until(() => run.Top is MessagesPage && messages.Items.Count == 2, "the new conversation");
            await Ui(() =>
            {
                Assert.Equal("Tu", messages.Items[0].Autore);
                Assert.Equal("Guida", messages.Items[0].Oggetto);
                Find<ListView>(run.Top).SelectedItem = messages.Items[1];
            });
            await Until(() => messages.IdMessaggio == 1 && !messages.IsBusy, "the thread");
            await Ui(() =>
            {
                Assert.Equal("Benvenuto in autoscuola, Mario! Per domande scrivici qui.", messages.Items.Single().Testo);
                Button(run.Top, "Scrivi").SendClicked();
                var reply = (NewMessageViewModel)run.Top.BindingContext;
                Assert.False(reply.OggettoIsVisible);
                reply.Testo = "Grazie!";
                Button(run.Top, "Invia").SendClicked();
            });
            await Until(() => run.Top is MessagesPage && messages.Items.Count == 2 && !messages.IsBusy, "the reply in the thread");
            await Ui(() =>
            {
                Assert.Equal(new[] { "Grazie!", "Benvenuto in autoscuola, Mario! Per domande scrivici qui." }, messages.Items.Select(m => m.Testo));
                var back = Find<Controls.ImageButton>(run.Top);
                ((TapGestureRecognizer)back.GestureRecognizers[0]).SendTapped(back);
            });
            await Until(() => messages.IdMessaggio == 0 && messages.Items.Count == 2 && !messages.IsBusy, "back to the threads");
            await Ui(() => messages.ReloadItemsCommand.Execute(null));
            await Until(() => !messages.IsBusy && messages.Items.Count == 2);
        }
    }
}
