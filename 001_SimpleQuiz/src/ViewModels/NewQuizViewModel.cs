/*
 * Builds the choices shown on the screen for starting a new quiz sheet and reports which of them
 * are selected. The constructor only wires LoadItemsCommand, so Items stays an empty list until
 * that command runs and replaces it with a single group of five cards. Each card is a QuizOption
 * wrapped in SelectableItem; its Clicked action forwards to one of the Action properties, which
 * the owning page assigns. The two styles passed to the constructor are shared by every card, and
 * QuizOption.IsSelected switches a card between them. SelectedItems reads the selection state back
 * out of the same Items list.
 */
using SimpleQuiz.Models;
using SimpleQuiz.Services;
using SimpleQuiz.Views;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    /// <summary>
    /// Bindable model for the new-sheet screen; everything it exposes comes either from the Items
    /// list or from Action properties filled in by the caller.
    /// </summary>
    public class NewQuizViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for Items; the setter goes through SetProperty so that replacing the whole
        /// list is reported to the view.
        /// </summary>
        private List<QuizOptions> items;
        public List<QuizOptions> Items
        {
            get { return items; }
            set
            {
                SetProperty(ref items, value);
            }
        }
        /// <summary>
        /// Computed on every read: walks each group and each card inside it and collects the Id of
        /// every selected card, using an empty string for a missing Id, then joins them with ';'.
        /// With only the "Scheda esame" card and the "Ripasso errori" card selected, the result is
        /// "Scheda esame;" because the second card has no Id. A null or empty Items gives "".
        /// </summary>
        public string SelectedItems
        {
            get
            {
                List<string> selects = new List<string>();
                if (Items != null)
                {
                    foreach (var itemOptions in Items)
                    {
                        foreach (SelectableItem<QuizOption> sitem in itemOptions)
                        {
                            if (sitem.IsSelected)
                            {
                                selects.Add(sitem.Item.Id ?? "");
                            }
                        }
                    }
                }
                return string.Join(";", selects);
            }
        }
        public ICommand LoadItemsCommand { get; }
        /// <summary>
        /// Filled in by the view; the card actions call them through ?.Invoke, so an action left
        /// unset makes its click do nothing.
        /// </summary>
        public Action OnSchedaEsame { get; set; }
        public Action OnSchedaEsercitazione { get; set; }
        public Action OnArgomentoSelezionato { get; set; }
        public Action OnCompletaArgomentoSelezionato { get; set; }
        public Action OnRipassoErrori { get; set; }
        public Action OnQuizDifficili { get; set; }

        /// <summary>
        /// styleNormal and styleSelected are captured by the command and handed to every card,
        /// which starts out with Style set to styleNormal.
        /// </summary>
        public NewQuizViewModel(Style styleNormal, Style styleSelected)
        {
            Title = "Nuova scheda";
            Items = new List<QuizOptions>();
            // IsBusy is raised while the list is built, and the list is assembled in a local
            // before being assigned, so the view sees a single change of Items.
            LoadItemsCommand = new Command(async () =>
            {
                IsBusy = true;
                List<QuizOptions> items = new List<QuizOptions>();
                // One group, built with CanCreate set to false.
                items.Add(
                    new QuizOptions("Scheda casuale", false, new List<SelectableItem<QuizOption>> {
                        new SelectableItem<QuizOption>(new QuizOption() {
                            Id = "Scheda esame",
                            Title = "Scheda esame",
                            Description =
                                "Compila una nuova scheda esame fac-simile di quella ministeriale",
                            Image = "id_card.png",
                            Style = styleNormal, StyleNormal = styleNormal, StyleSelected = styleSelected,
                            Clicked = new Action(()=> {
                                OnSchedaEsame?.Invoke();
                            })
                        }),
                        new SelectableItem<QuizOption>(new QuizOption() {
                            Title = "Ripasso errori",
                            Description = "Compila una nuova scheda con i quesiti che sbagli più spesso",
                            Image = "data_error.png",
                            Style = styleNormal, StyleNormal = styleNormal, StyleSelected = styleSelected,
                            Clicked = new Action(()=> {
                                OnRipassoErrori?.Invoke();
                            })
                        }),
                        new SelectableItem<QuizOption>(new QuizOption() {
                            Title = "Quiz difficili",
                            Description = "Compila una nuova scheda con i quesiti più difficili",
                            Image = "data_warning.png",
                            Style = styleNormal, StyleNormal = styleNormal, StyleSelected = styleSelected,
                            Clicked = new Action(()=> {
                                OnQuizDifficili?.Invoke();
                            })
                        }),
                        new SelectableItem<QuizOption>(new QuizOption() {
                            Title = "Argomenti specifici",
                            Description =
                                "Compila una nuova scheda selezionando gli argomenti da trattare",
                            Image = "id_card.png",
                            Style = styleNormal, StyleNormal = styleNormal, StyleSelected = styleSelected,
                            Clicked = new Action(()=> {
                                OnArgomentoSelezionato?.Invoke();
                            })
                        }),
                        new SelectableItem<QuizOption>(new QuizOption() {
                            Title = "Completa argomenti",
                            Description =
                                "Compila una nuova scheda completando gli argomenti da trattare",
                            Image = "id_card.png",
                            Style = styleNormal, StyleNormal = styleNormal, StyleSelected = styleSelected,
                            Clicked = new Action(()=> {
                                OnCompletaArgomentoSelezionato?.Invoke();
                            })
                        }),
                    })
                );
                // Replaces the list rather than adding to it, so running the command again
                // rebuilds the same cards instead of duplicating them.
                Items = items;
                IsBusy = false;
            });
        }

        /// <summary>
        /// One card. Only Style raises change notification through SetProperty; the other
        /// properties are plain auto-properties whose values are fixed when the card is created.
        /// </summary>
        public class QuizOption : BaseViewModel
        {
            public string Id { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// Evaluated on each read from the current Description; nothing notifies when it
            /// changes.
            /// </summary>
            public bool HasDescription
            {
                get
                {
                    return (!string.IsNullOrEmpty(Description));
                }
            }
            public string Image { get; set; }
            /// <summary>
            /// Evaluated on each read from the current Image, in the same way as HasDescription.
            /// </summary>
            public bool HasImage
            {
                get
                {
                    return (!string.IsNullOrEmpty(Image));
                }
            }
            public bool IsEsame { get; set; }
            public bool IsEsercitazione { get; set; }
            public Style StyleNormal { get; set; }
            public Style StyleSelected { get; set; }
            private Style style;
            public Style Style
            {
                get
                {
                    return style;
                }
                set
                {
                    SetProperty(ref style, value);
                }
            }
            /// <summary>
            /// Switches between the two stored styles, which NewQuizViewModel gives every card.
            /// </summary>
            public void IsSelected(bool isSelected)
            {
                Style = (isSelected) ? StyleSelected : StyleNormal;
            }
            public Action Clicked { get; set; }
        }

        /// <summary>
        /// A group that is itself the list of its cards, with Name as its header; ToString returns
        /// Name, so the group displays its name where it is shown as text.
        /// </summary>
        public class QuizOptions : List<SelectableItem<QuizOption>>
        {
            public string Name { get; private set; }
            public bool CanCreate { get; private set; }

            /// <summary>
            /// base(list) copies the given cards into this list, so later changes to the list that
            /// was passed in do not reach the group.
            /// </summary>
            public QuizOptions(string name, bool canCreate, List<SelectableItem<QuizOption>> list)
                : base(list)
            {
                Name = name;
                CanCreate = canCreate;
            }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
