/*
 * Lists the message conversations with the driving school, or the messages of one conversation,
 * and formats each message for display. LoadItemsCommand takes an optional id. A positive id loads
 * that conversation and appends the already listed message with that Id. Any other value loads all
 * messages, each with its subject shown. IdMessaggio records which mode was loaded last, so
 * ReloadItemsCommand repeats it. MessageViewModel turns a Messaggio into display values, picking a
 * relative time label from the distance between DataInvio and now, and a style resource from the
 * read state and sender.
 */
using SimpleQuiz.Models;
using SimpleQuiz.Services;
using SimpleQuiz.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using MittenteMessaggio = SimpleQuiz.Models.Messaggio.TipoMittente;

namespace SimpleQuiz.ViewModels
{
    public class MessagesViewModel : BaseViewModel
    {
        /// <summary>
        /// Id of the conversation currently shown, or 0 when the full list is shown.
        /// </summary>
        private long idMessaggio;
        public long IdMessaggio
        {
            get { return idMessaggio; }
            set
            {
                SetProperty(ref idMessaggio, value);
            }
        }

        private List<MessageViewModel> items;
        public List<MessageViewModel> Items
        {
            get { return items; }
            set
            {
                SetProperty(ref items, value);
            }
        }

        /// <summary>
        /// One message as displayed: sender label, relative send time, subject and body with their
        /// visibility flags, and the page style chosen from the read state and sender.
        /// </summary>
        public class MessageViewModel : BaseViewModel
        {
            private long id;
            public long Id
            {
                get { return id; }
                set
                {
                    SetProperty(ref id, value);
                }
            }

            private long idMessaggio;
            public long IdMessaggio
            {
                get { return idMessaggio; }
                set
                {
                    SetProperty(ref idMessaggio, value);
                }
            }

            private string  dataInvio;
            public string DataInvio
            {
                get { return dataInvio; }
                set
                {
                    SetProperty(ref dataInvio, value);
                }
            }

            private string  autore;
            public string Autore
            {
                get { return autore; }
                set
                {
                    SetProperty(ref autore, value);
                }
            }

            private bool letto;
            public bool Letto
            {
                get { return letto; }
                set
                {
                    SetProperty(ref letto, value);
                }
            }

            private string  oggetto;
            public string Oggetto
            {
                get { return oggetto; }
                set
                {
                    SetProperty(ref oggetto, value);
                }
            }

            private string  testo;
            public string Testo
            {
                get { return testo; }
                set
                {
                    SetProperty(ref testo, value);
                }
            }

            private bool oggettoIsVisible;
            public bool OggettoIsVisible
            {
                get { return oggettoIsVisible; }
                set
                {
                    SetProperty(ref oggettoIsVisible, value);
                }
            }

            private bool testoIsVisible;
            public bool TestoIsVisible
            {
                get { return testoIsVisible; }
                set
                {
                    SetProperty(ref testoIsVisible, value);
                }
            }

            private Style style;
            public Style Style
            {
                get { return style; }
                set
                {
                    SetProperty(ref style, value);
                }
            }

            public MessageViewModel(Models.Messaggio messaggio)
            {
                // The full date is the fallback label. It is used when the message is two or more
                // days away and not in the current week of the same year.
                var dataInvio = messaggio.DataInvio.ToString("dd/MM/yyyy");
                // Absolute distance from now, so a future date gets the same label as a past one
                // at the same distance.
                var diff = messaggio.DataInvio > DateTime.Now ? messaggio.DataInvio - DateTime.Now : DateTime.Now - messaggio.DataInvio;
                // Labels go from finest to coarsest: seconds under a minute, minutes under an
                // hour, the send time HH:mm under a day, and Ieri for exactly one whole day. For
                // example, 3 min 20 s ago shows 3 minuti, and 30 hours ago shows Ieri because Days
                // is 1.
                if (diff.Days < 1)
                {
                    if (diff.Hours < 1)
                    {
                        if (diff.Minutes < 1)
                        {
                            // diff.Seconds is the seconds part only, from 0 to 59, so a zero
                            // distance shows 0 secondi.
                            if (diff.Seconds == 1) dataInvio = $"1 secondo";
                            else dataInvio = $"{ diff.Seconds } secondi";
                        }
                        else if (diff.Minutes == 1) dataInvio = "1 minuto";
                        else dataInvio = $"{diff.Minutes} minuti";
                    }
                    else dataInvio = messaggio.DataInvio.ToString("HH:mm");
                }
                else if (diff.Days == 1) dataInvio = "Ieri";
                else
                {
                    // Week numbers follow the Italian calendar's week rule and first day of week.
                    CultureInfo ci = new CultureInfo("it-IT");
                    Calendar cal = ci.Calendar;
                    // The week number and the year must both match for the weekday to show.
                    int weekThis = cal.GetWeekOfYear(DateTime.Now, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                    int weekPrevious = cal.GetWeekOfYear(messaggio.DataInvio, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                    // The weekday name uses the thread's current culture, because ToString("dddd")
                    // is given no culture.
                    if (weekThis == weekPrevious && DateTime.Now.Year == messaggio.DataInvio.Year) dataInvio = messaggio.DataInvio.ToString("dddd");
                }
                Id = messaggio.Id;
                IdMessaggio = messaggio.IdMessaggio;
                DataInvio = dataInvio;
                Autore = messaggio.Mittente == MittenteMessaggio.Allievo ? "Tu" : "Autoscuola";
                Letto = messaggio.Letto.Equals(1);
                Oggetto = messaggio.Oggetto;
                Testo = messaggio.Testo;
                // Messages sent by the student always get the read style. The style is looked up
                // by key in the MessagesPage singleton's resources, so that page and both keys
                // must exist whenever a message is built.
                Style = (Style)MessagesPage.Instance.Resources[(Letto || messaggio.Mittente == MittenteMessaggio.Allievo ? "messageRead" : "messageUnread")];
            }
        }

        /// <summary>
        /// Its parameter selects the mode: a positive number, or text that parses to one, loads
        /// that conversation; anything else loads all messages.
        /// </summary>
        public ICommand LoadItemsCommand { get; }

        public ICommand ReloadItemsCommand { get;  }

        public MessagesViewModel()
        {
            Title = "Messaggi con l'Autoscuola";
            Items = new List<MessageViewModel>();
            // Local function shared by both commands. The IsBusy check stops a second run from
            // starting while one is still in progress.
            async void action(object source)
            {
                if (IsBusy) return;
                IsBusy = true;
                var newItems = new List<MessageViewModel>();
                // source is parsed from its text form, so a long 42 and the string "42" both
                // select conversation 42. Null, 0 and non-numeric input select the full list.
                if (long.TryParse((source?.ToString() ?? ""), out var _idMessaggio) && _idMessaggio > 0)
                {
                    IdMessaggio = _idMessaggio;
                    var response = await AppManager.Instance.LoadMessageConversation(_idMessaggio);
                    if(response?.results?.Any() == true)
                    {
                        newItems.AddRange(response.results.Select(x => new MessageViewModel(x)));
                    }
                    // The conversation's own message is taken from the currently shown Items by Id
                    // and added after the loaded ones. A message with that Id must be present in
                    // Items.
                    var current = Items.First(x => x.Id.Equals(_idMessaggio));

                    newItems.Add(current);
                    foreach (var item in newItems)
                    {
                        // Only messages whose IdMessaggio is 0 show their subject. Every message
                        // in a conversation shows its body.
                        var isVisible = item.IdMessaggio.Equals(0L);
                        item.OggettoIsVisible = isVisible;
                        item.TestoIsVisible = true;
                    }
                }
                else
                {
                    IdMessaggio = 0;
                    // int.MaxValue as the page size requests every message at once. In this mode
                    // each message shows its subject.
                    var response = await AppManager.Instance.LoadMessages(pageSize: int.MaxValue);
                    if (response?.results != null)
                    {
                        newItems.AddRange(response.results.Select(x => new MessageViewModel(x) { OggettoIsVisible = true }));
                    }
                }
                // Items is replaced as a whole, so a null or empty response in list mode leaves an
                // empty list.
                Items = newItems;
                IsBusy = false;
            }
            LoadItemsCommand = new Command(action);
            // Reload passes the stored IdMessaggio, repeating whichever mode was loaded last.
            ReloadItemsCommand = new Command(() => LoadItemsCommand.Execute(IdMessaggio));
        }
    }
}
