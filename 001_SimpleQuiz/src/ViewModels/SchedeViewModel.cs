/*
 * Loads the list of sheets returned by AppManager.CaricaSchede into Items. LoadItemsCommand is
 * guarded by IsBusy and replaces the list as a whole, so a bound view refreshes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using SimpleQuiz.Models;
using SimpleQuiz.Services;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    public class SchedeViewModel : BaseViewModel
    {
        List<Quiz> items;
        public List<Quiz> Items
        {
            get { return items; }
            set {
                SetProperty(ref items, value);
            }
        }



        public ICommand LoadItemsCommand { get; }

        public SchedeViewModel()
        {
            Title = "Schede svolte";
            Items = new List<Quiz>();

            LoadItemsCommand = new Command(async () =>
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                var quizzes = new List<Quiz>();

                // ConfigureAwait(true) resumes on the captured context, so Items and IsBusy are
                // set back on that context.
                var response = await AppManager.Instance.CaricaSchede().ConfigureAwait(true);
                // A failed load, with no results, leaves an empty list, so the screen is cleared
                // instead of keeping old items.
                if (response?.results != null)
                    quizzes.AddRange(response.results);

                Items = quizzes;
                IsBusy = false;
            });
        }
    }
}
