/*
 * Drives the messages screen end to end with the user interface helpers from AppRun. Two school
 * messages are added to the server's data before launch. The test then logs in, waits for the
 * unread count on the dashboard button, and opens the thread list. There it checks the alerts for
 * an incomplete new conversation, sends one, opens a thread and replies in it. Finally it leaves
 * the thread, reloads to see which threads are read, and returns to the dashboard, where the count
 * has dropped.
 */
using System.Linq;
using System.Text.Json.Nodes;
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
            // Besides the welcome (Id 1), the school has replied to it (Id 3) and started a second thread (Id 4).
            await using var run = await AppRun.Start(data =>
            {
                // Start runs this change on its copy of school.json before the server is created,
                // so the server only ever sees the extended list.
                var messaggi = data["messaggi"].AsArray();
                // IdMessaggio 1 puts this message into the welcome's thread, while the next one
                // carries its own Oggetto and no IdMessaggio.
                messaggi.Add(JsonNode.Parse("{\"IdAllievo\": 1, \"IdMessaggio\": 1, \"Messaggio\": \"La prima guida è lunedì.\", \"DataInvio\": \"2026-12-01 10:00:00\"}"));
                messaggi.Add(JsonNode.Parse("{\"IdAllievo\": 1, \"Oggetto\": \"Orari\", \"Messaggio\": \"A Natale siamo chiusi.\", \"DataInvio\": \"2026-11-30 09:00:00\"}"));
            });
            await run.Login();
            var button = await Ui(() => Find<Button>(run.Detail(), b => b.Text.StartsWith("Messaggi")));
            // The button text is filled in after the dashboard appears, so it is polled: the
            // welcome plus the two added messages make three unread.
            await Until(() => button.Text == "Messaggi (3)", "three unread");
            await Ui(() => button.SendClicked());
            // The list holds threads, not messages, so the three messages make two entries: the
            // welcome's thread and the added one.
            await Until(() => run.Top is MessagesPage && ((MessagesViewModel)run.Top.BindingContext).Items.Count == 2);
            var messages = await Ui(() => (MessagesViewModel)run.Top.BindingContext);
            await Ui(() =>
            {
                Assert.Equal("Autoscuola", messages.Items[0].Autore);
                Assert.Equal("Benvenuto", messages.Items[0].Oggetto);

                // A new conversation needs a subject and a text.
                Button(run.Top, "Scrivi").SendClicked();
                var write = (NewMessageViewModel)run.Top.BindingContext;
                // Both fields are empty here, and the one after sets only the subject, which
                // yields the two alerts below in that order.
                Button(run.Top, "Invia").SendClicked();
                write.Oggetto = "Guida";
                Button(run.Top, "Invia").SendClicked();
                // The alerts are recorded synchronously by each click inside this one Ui call, so
                // they can be checked before the sending click.
                Assert.Equal(new[] { "Nuova conversazione: Digitare l'oggetto del messaggio", "Nuova conversazione: Digitare il testo del messaggio" }, run.Alerts);
                write.Testo = "Posso spostare la guida a giovedì?";
                Button(run.Top, "Invia").SendClicked();
            });
            // Sending goes to the server, so the wait covers the return to the list and the third
            // thread appearing.
            await Until(() => run.Top is MessagesPage && messages.Items.Count == 3, "the new conversation");
            await Ui(() =>
            {
                Assert.Equal("Tu", messages.Items[0].Autore);
                Assert.Equal("Guida", messages.Items[0].Oggetto);
                // The new conversation is now first, so the welcome's thread has moved to index 1.
                Find<ListView>(run.Top).SelectedItem = messages.Items[1];
            });
            // IdMessaggio becomes the opened thread's id, and IsBusy stays true while its messages
            // load.
            await Until(() => messages.IdMessaggio == 1 && !messages.IsBusy, "the thread");
            await Ui(() =>
            {
                Assert.Equal(new[] { "La prima guida è lunedì.", "Benvenuto in autoscuola, Mario! Per domande scrivici qui." }, messages.Items.Select(m => m.Testo));
                Button(run.Top, "Scrivi").SendClicked();
                var reply = (NewMessageViewModel)run.Top.BindingContext;
                // A reply belongs to a thread that already has a subject, so the subject field is
                // hidden.
                Assert.False(reply.OggettoIsVisible);
                reply.Testo = "Grazie!";
                Button(run.Top, "Invia").SendClicked();
            });
            await Until(() => run.Top is MessagesPage && messages.Items.Count == 3 && !messages.IsBusy, "the reply in the thread");
            await Ui(() =>
            {
                // The newest reply first, the thread's first message last.
                Assert.Equal(new[] { "Grazie!", "La prima guida è lunedì.", "Benvenuto in autoscuola, Mario! Per domande scrivici qui." }, messages.Items.Select(m => m.Testo));
                // The page's only image button leaves the thread and returns to the list with
                // IdMessaggio back at 0.
                Tap(Find<Controls.ImageButton>(run.Top));
            });
            await Until(() => messages.IdMessaggio == 0 && messages.Items.Count == 3 && !messages.IsBusy, "back to the threads");
            // The reload fetches the read flags again after the thread was opened.
            await Ui(() => messages.ReloadItemsCommand.Execute(null));
            await Until(() => !messages.IsBusy && messages.Items.Count == 3);
            await Ui(() =>
            {
                // The opened thread is read now, the other school thread is not.
                Assert.Equal(new[] { true, true, false }, messages.Items.Select(m => m.Letto));
                Tap(Find<Controls.ImageButton>(run.Top));
            });
            // Only the added thread's message stays unread, so the dashboard count goes from 3 to
            // 1.
            await Until(() => run.Top is MainPage && button.Text == "Messaggi (1)", "one unread left");
        }
    }
}
