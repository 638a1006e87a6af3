/*
 * Collects and sends a message, either opening a new conversation or replying in an existing one.
 * An id of 0 or less means a new conversation, which shows the subject field and requires a
 * subject. A positive id sends a reply to that conversation, and only the body is required.
 * SaveCommand validates the input, sends it through AppManager, stores any error in Errore and
 * then reports the outcome through OnSaved.
 */
using SimpleQuiz.Services;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    public class NewMessageViewModel : BaseViewModel
    {
        private long idMessaggio;
        public long IdMessaggio
        {
            get { return idMessaggio; }
            set
            {
                SetProperty(ref idMessaggio, value);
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

        private string errore;
        public string Errore
        {
            get { return errore; }
            set
            {
                SetProperty(ref errore, value);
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

        /// <summary>
        /// Called after each send attempt with the success flag and the error text, which is empty
        /// on success. Validation failures return earlier and do not call it.
        /// </summary>
        public Action<bool, string> OnSaved;

        public ICommand SaveCommand { get; }

        public NewMessageViewModel(long idMessaggio)
        {
            Title = "Nuova conversazione";
            // Fixed at construction, since the command's closure captures this local. IdMessaggio,
            // by contrast, is read when the message is sent.
            var isNewConversation = idMessaggio <= 0;
            IdMessaggio = idMessaggio;
            OggettoIsVisible = isNewConversation;
            this.SaveCommand = new Command(async () =>
            {
                if(IsBusy) return;
                // Validation alerts return before IsBusy is set, so the user can correct the input
                // and retry. A reply skips the subject check.
                if(isNewConversation && string.IsNullOrEmpty(Oggetto))
                {
                    await Views.NewMessagePage.Instance.DisplayAlert(Title, "Digitare l'oggetto del messaggio", "OK");
                    return;
                }
                if(string.IsNullOrEmpty(Testo))
                {
                    await Views.NewMessagePage.Instance.DisplayAlert(Title, "Digitare il testo del messaggio", "OK");
                    return;
                }
                IsBusy = true;
                // Cleared before sending so a previous failure is not reported after a later
                // success.
                Errore = "";
                var response = await AppManager.Instance.SendNewMessage(Oggetto, Testo, IdMessaggio);

                if (!response.success)
                {
                    // Falls back to a generic message when the response carries none.
                    Errore = string.IsNullOrEmpty(response.message) ? "Errore durante l'invio del messaggio" : response.message;
                }

                IsBusy = false;
                OnSaved?.Invoke(response.success, Errore);
            });
        }
    }
}
