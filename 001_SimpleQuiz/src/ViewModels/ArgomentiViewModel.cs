using SimpleQuiz.Models;
using SimpleQuiz.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    /// <summary>
    /// The topics of the student's course, each with a switch; the selected ones make a new sheet.
    /// </summary>
    public class ArgomentiViewModel : BaseViewModel
    {
        List<SelectableItem<ArgomentoQuiz>> items;
        public List<SelectableItem<ArgomentoQuiz>> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }

        public ICommand LoadItemsCommand { get; }
        /// <summary>
        /// Runs only while at least one topic is selected, and hands their ids, joined by ";", to
        /// OnNewQuiz.
        /// </summary>
        public ICommand NewQuizCommand { get; }
        public Action<string> OnNewQuiz { get; set; }

        public ArgomentiViewModel()
        {
            Title = "Argomenti";
            Items = new List<SelectableItem<ArgomentoQuiz>>();

            LoadItemsCommand = new Command(async () =>
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                var response = await AppManager.Instance.CaricaArgomenti();
                Items = response.results.Select(x => new SelectableItem<ArgomentoQuiz>(x)).ToList();
                IsBusy = false;
            });

            NewQuizCommand = new Command(
                () => OnNewQuiz?.Invoke(string.Join(";", Items.Where(x => x.IsSelected).Select(x => x.Item.Argomento_ID))),
                () => Items.Any(x => x.IsSelected));
        }
    }
}
