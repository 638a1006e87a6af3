/*
 * Holds the options for a quiz sheet, loads the sheet and rebuilds the sheet's menu from the
 * outcome. The parameterless LoadScheda repeats the request with the stored options. The full
 * overload first writes the given options into the backing fields and then asks AppManager to
 * create the sheet. A failed or null sheet leaves only the back entry in the menu. The menu
 * commands call back into the SchedaPage singleton.
 */
using Newtonsoft.Json;
using SimpleQuiz.Enums;
using SimpleQuiz.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    public class MenuSchedaViewModel : BaseViewModel
    {
        private IEnumerable<Models.MenuLink> menuItems;
        public IEnumerable<Models.MenuLink> MenuItems
        {
            get { return menuItems; }
            set
            {
                SetProperty(ref menuItems, value);
            }
        }

        private long idScheda;

        public long IdScheda
        {
            get { return idScheda; }
            set { SetProperty(ref idScheda, value); }
        }

        private string argomenti;

        public string Argomenti
        {
            get { return argomenti; }
            set { SetProperty(ref argomenti, value); }
        }

        private string categoria;

        public string Categoria
        {
            get { return categoria; }
            set { SetProperty(ref categoria, value); }
        }

        private bool esercitazione;

        public bool Esercitazione
        {
            get { return esercitazione; }
            set { SetProperty(ref esercitazione, value); }
        }

        private bool completamento;

        public bool Completamento
        {
            get { return completamento; }
            set { SetProperty(ref completamento, value); }
        }

        private bool ripassoErrori;
        
        public bool RipassoErrori
        {
            get { return ripassoErrori; }
            set { SetProperty(ref ripassoErrori, value); }
        }

        private bool erroriDifficili;

        public bool ErroriDifficili
        {
            get { return erroriDifficili; }
            set { SetProperty(ref erroriDifficili, value); }
        }

        public MenuSchedaViewModel()
        {
            Title = "Menu";
            MenuItems = new List<SimpleQuiz.Models.MenuLink>();
        }

        public async Task<Models.Quiz> LoadScheda(bool redo = false)
		{
            // Passes the current property values, which hold the options of the last full call or
            // any values set since, so redo can repeat the previous request.
            return await LoadScheda(IdScheda, Argomenti, Categoria, Esercitazione, Completamento, RipassoErrori, ErroriDifficili, redo);
		}

		public async Task<Models.Quiz> LoadScheda(long idScheda, string argomenti, string categoria, bool esercitazione, bool completamento, bool ripassoErrori, bool erroriDifficili, bool redo)
        {
            Models.Quiz result;
            try
            {
                // Writes the fields directly instead of going through the properties, so storing
                // these options raises no change notifications.
                this.idScheda = idScheda;
                this.argomenti = argomenti;
                this.categoria = categoria;
                this.esercitazione = esercitazione;
                this.completamento = completamento;
                this.ripassoErrori = ripassoErrori;
                this.erroriDifficili = erroriDifficili;
                // Any exception while creating the sheet is caught and treated like a null result.
                // The caller then only sees null, and the menu below keeps just the back entry.
                result = await AppManager.Instance.CreaScheda(esercitazione, argomenti, categoria, idScheda, completamento, ripassoErrori, erroriDifficili, redo);
            }
            catch
            {
                result = null;
            }
            var newMenuItems = new List<Models.MenuLink>();
            if (result != null)
            {
                // The new-sheet entry is offered only for ids below 1, i.e. 0 or negative. Its
                // command reloads the sheet with redo set to true.
                if (idScheda < 1)
                {
                    newMenuItems.Add(new Models.MenuLink
                    {
                        Text = "Nuova scheda",
                        Command = new Command(async () => await Views.SchedaPage.Instance.LoadScheda(true))
                    });
                }
                // When quesiti is null, the lifted comparison is false, so the summary entry
                // appears only when the sheet has at least one question.
                if (result.quesiti?.Count > 0)
                {
                    newMenuItems.Add(new Models.MenuLink
                    {
                        Text = "Riepilogo",
                        Command = new Command(() => Views.SchedaPage.Instance.Riepilogo())
                    });
                }
            }
            // The back entry is added on every path, so the menu is never empty, even when loading
            // failed.
            newMenuItems.Add(new Models.MenuLink
            {
                Text = "Torna indietro",
                Command = new Command(() => Views.SchedaPage.Instance.ReturnBack())
            });
            // A whole new list is assigned rather than the old one being changed, so the property
            // setter sees a new value for the bound menu.
            MenuItems = newMenuItems;
            return result;
        }

    }
}
