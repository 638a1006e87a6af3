/*
 * Drives the page where a quiz sheet is answered or, when the quiz is read-only, reviewed.
 * Assigning Quiz rebuilds the title, the question labels in Quesiti and the answer slots, and then
 * selects the first question. Every change to Quesito reruns UpdateQuesito, which fills the text,
 * image, audio and answer-image properties, the visibility and navigation flags, and restyles the
 * strip of numbered buttons. The commands share IsBusy as a guard, so a tap that arrives while
 * another command is running is dropped. Answers are written into Quiz.risposte by index, and that
 * list has to have one entry per question for anything to be shown.
 */
using SimpleQuiz.Models;
using SimpleQuiz.Services;
using SimpleQuiz.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    /// <summary>
    /// Holds the current question index and copies of the selected question's data as bindable
    /// properties; the page listens through the public Action fields.
    /// </summary>
    public class QuizViewModel : BaseViewModel
    {
        private Quiz quiz;
        /// <summary>
        /// Assigning a quiz, including null, reruns UpdateQuiz, which resets the index and every
        /// derived property.
        /// </summary>
        public Quiz Quiz
        {
            get
            {
                return quiz;
            }
            set
            {
                SetProperty(ref quiz, value);
                UpdateQuiz();
            }
        }
        private int quesito;
        /// <summary>
        /// Zero-based index into Quiz.quesiti and Quiz.risposte, with -1 meaning no question. The
        /// setter reruns UpdateQuesito and fires OnQuesitoChanged on every assignment, -1 included.
        /// </summary>
        public int Quesito
        {
            get { return quesito; }
            set
            {
                SetProperty(ref quesito, value);
                UpdateQuesito();
                OnQuesitoChanged?.Invoke(quesito);
            }
        }
        private List<string> quesiti = new List<string>();
        /// <summary>
        /// One display label per question; its Count sets the navigation bounds and the number of
        /// buttons.
        /// </summary>
        public List<string> Quesiti
        {
            get { return quesiti; }
            set
            {
                SetProperty(ref quesiti, value);
                UpdateQuesito();
            }
        }
        private string quesitoNumber;
        public string QuesitoNumber
        {
            get { return quesitoNumber; }
            set
            {
                SetProperty(ref quesitoNumber, value);
            }
        }
        private string quesitoText;
        public string QuesitoText
        {
            get { return quesitoText; }
            set
            {
                SetProperty(ref quesitoText, value);
            }
        }
        private string quesitoImage;
        public string QuesitoImage
        {
            get { return quesitoImage; }
            set
            {
                SetProperty(ref quesitoImage, value);
            }
        }
        private bool quesitoImageVisible;
        public bool QuesitoImageVisible
        {
            get { return quesitoImageVisible; }
            set
            {
                SetProperty(ref quesitoImageVisible, value);
            }
        }
        private bool lessonIsVisible;
        public bool LessonIsVisible
        {
            get { return lessonIsVisible; }
            set
            {
                SetProperty(ref lessonIsVisible, value);
            }
        }
        private string imageTrue;
        public string ImageTrue
        {
            get { return imageTrue; }
            set
            {
                SetProperty(ref imageTrue, value);
            }
        }
        private bool imageTrueVisible;
        public bool ImageTrueVisible
        {
            get { return imageTrueVisible; }
            set
            {
                SetProperty(ref imageTrueVisible, value);
            }
        }
        private string imageFalse;
        public string ImageFalse
        {
            get { return imageFalse; }
            set
            {
                SetProperty(ref imageFalse, value);
            }
        }
        private bool imageFalseVisible;
        public bool ImageFalseVisible
        {
            get { return imageFalseVisible; }
            set
            {
                SetProperty(ref imageFalseVisible, value);
            }
        }
        private bool movePreviousEnabled;
        public bool MovePreviousEnabled
        {
            get { return movePreviousEnabled; }
            set
            {
                SetProperty(ref movePreviousEnabled, value);
            }
        }
        private bool moveNextEnabled;
        public bool MoveNextEnabled
        {
            get { return moveNextEnabled; }
            set
            {
                SetProperty(ref moveNextEnabled, value);
            }
        }
        private string audio;
        public string QuesitoAudio
        {
            get { return audio; }
            set
            {
                SetProperty(ref audio, value);
            }
        }
        private bool audioEnabled;
        public bool QuesitoAudioVisible
        {
            get { return audioEnabled; }
            set
            {
                SetProperty(ref audioEnabled, value);
            }
        }
        private bool spiegazioneEnabled;
        public bool SpiegazioneEnabled
        {
            get { return spiegazioneEnabled; }
            set
            {
                SetProperty(ref spiegazioneEnabled, value);
            }
        }

        private DateTime schedaStart;
        public DateTime SchedaStart
        {
            get
            {
                return schedaStart;
            }
            set
            {
                SetProperty(ref schedaStart, value);
            }
        }

        private string tempo;
        public string Tempo
        {
            get { return tempo; }
            set
            {
                SetProperty(ref tempo, value);
            }
        }

        private List<ButtonQuesito> buttonsQuesiti;
        public List<ButtonQuesito> ButtonsQuesiti
        {
            get { return buttonsQuesiti; }
            set
            {
                SetProperty(ref buttonsQuesiti, value);
            }
        }

        /// <summary>
        /// Callbacks set by the page: the question index after a change, the index and letter after
        /// an answer, the loaded explanation, and the image that was tapped.
        /// </summary>
        public Action<int> OnQuesitoChanged;
        public Action<int,string> OnQuesitoAnswered;
        public Action<Quiz.QuizQuesito,Quiz.Spiegazione> OnSpiegazioneLoaded;
        public Action<string> OnImageClicked;

        public ICommand MovePreviousCommand { get; }
        public ICommand MoveNextCommand { get; }
        public ICommand AnswerCommand { get; }
        public ICommand ListenCommand { get; }
        public ICommand ReadLessonCommand { get; }
        public ICommand ImageClickedCommand { get; }

        public QuizViewModel(Quiz quiz)
        {
            // ButtonsQuesiti starts empty, so assigning Quiz builds the buttons of its questions.
            ButtonsQuesiti = new List<ButtonQuesito>();
            // Runs UpdateQuiz before any command exists; that is safe because UpdateQuiz and
            // UpdateQuesito never use the commands.
            Quiz = quiz;
            MovePreviousCommand = new Command(() =>
            {
                // A tap that arrives while another command holds IsBusy is ignored.
                if (IsBusy)
                    return;
                IsBusy = true;
                // Steps back only from index 1 upward while the index is inside Quesiti, so at the
                // first question nothing happens.
                if (Quesito > 0)
                {
                    if (Quesiti?.Count > 0 && Quesito < Quesiti.Count)
                        --Quesito;
                }
                IsBusy = false;
            });
            MoveNextCommand = new Command(() =>
            {
                if (IsBusy)
                    return;
                IsBusy = true;
                // With 30 questions the valid indices are 0 to 29, so from 29 the index stays
                // where it is.
                if (Quesito >= 0 && Quesito < Quesiti.Count - 1)
                    ++Quesito;
                IsBusy = false;
            });
            AnswerCommand = new Command(async (object answer) =>
            {
                if (IsBusy)
                    return;
                IsBusy = true;
                // Answers are taken only for a quiz that is not read-only; comparing with false
                // also skips a null Quiz.
                if (Quiz?.IsReadOnly == false)
                {
                    if (!string.IsNullOrEmpty((answer?.ToString() ?? "").ToString()))
                    {
                        string answered = string.Empty;
                        // The parameter is upper-cased first, so "v" and "f" are accepted as well.
                        switch (answer.ToString().ToUpper())
                        {
                            case "V":
                                answered = "V";
                                break;
                            case "F":
                                answered = "F";
                                break;
                            default:
                                return;
                        }
                        // Overwrites the answer stored at the current index, so answering the same
                        // question again replaces the earlier answer.
                        Quiz.risposte[Quesito] = answered;
                        UpdateQuesito();

                        OnQuesitoAnswered?.Invoke(Quesito, answered);

                        // Waits briefly, then drops IsBusy so that MoveNextCommand's own guard
                        // lets it advance. It then holds IsBusy for another second, which blocks
                        // new answers and navigation while the next question settles.
                        await Task.Delay(100);
                        IsBusy = false;
                        MoveNextCommand.Execute(null);
                        IsBusy = true;
                        await Task.Delay(1000);
                    }
                }
                IsBusy = false;
            });
            ListenCommand = new Command(() =>
            {
                // Plays audio only when the current question has any, according to
                // QuesitoAudioVisible.
                if (QuesitoAudioVisible)
                {
                    string audio = Utility.GetAudioUrl(QuesitoAudio);
                    AppManager.Instance.Audio.PlayAudio(audio);
                }
            });
            ReadLessonCommand = new Command(async () =>
            {
                // Loads the explanation for the current question by its Quesito_ID and passes the
                // question and the explanation to the page together.
                Quiz.QuizQuesito quesito = Quiz.quesiti[Quesito];
                Quiz.Spiegazione spiegazione = await AppManager.Instance.CaricaSpiegazione(quesito.Quesito_ID);
                OnSpiegazioneLoaded?.Invoke(quesito,spiegazione);
            });
            ImageClickedCommand = new Command(() =>
            {
                // Passes the image name of the current question to the page.
                OnImageClicked?.Invoke(QuesitoImage);
            });
        }
        /// <summary>
        /// Rebuilds everything that depends on the quiz as a whole, and finishes by choosing the
        /// first question.
        /// </summary>
        private void UpdateQuiz()
        {
            if (Quiz != null)
            {
                // Strips the "SCHEDA " prefix, then expands only the marker that belongs to the
                // quiz's category; for a Merci quiz, "SCHEDA ESAME(M)" becomes "ESAME (MERCI)".
                string tipoScheda = Quiz.tipoScheda.Replace("SCHEDA ", "");
                switch (Quiz.categoriaCQC)
                {
                    case Quiz.CategoriaCQC.Comune:
                        tipoScheda = tipoScheda.Replace("(C)", " (COMUNE)");
                        break;
                    case Quiz.CategoriaCQC.Merci:
                        tipoScheda = tipoScheda.Replace("(M)", " (MERCI)");
                        break;
                    case Quiz.CategoriaCQC.Persone:
                        tipoScheda = tipoScheda.Replace("(P)", " (PERSONE)");
                        break;
                    default:
                        break;
                }
                if (tipoScheda.Equals("X ARGOMENTO"))
                    Title = "PER ARGOMENTO";
                else
                    Title = tipoScheda;
                // An editable quiz starts with one empty answer per question; this keeps the
                // risposte count equal to the quesiti count, which UpdateQuesito checks and the
                // button styling indexes into. A read-only quiz keeps its stored answers.
                if (!Quiz.IsReadOnly)
                {
                    Quiz.risposte.Clear();
                    Quiz.quesiti.ForEach((q) => Quiz.risposte.Add(""));
                }
                List<string> quesiti = new List<string>();
                if (Quiz.quesiti != null)
                {
                    int indice = 0, count = Quiz.quesiti.Count;
                    foreach (Models.Quiz.QuizQuesito q in Quiz.quesiti)
                    {
                        // Labels are one-based, for example "Domanda 1 di 30" through "Domanda 30
                        // di 30".
                        quesiti.Add(string.Format("Domanda {0} di {1}", ++indice, count));
                    }
                }
                // The new labels come first, so the buttons are rebuilt to their count before any
                // is restyled. Setting -1 makes sure the later change to 0 always counts as a
                // change, so the first question is shown even if the old quiz was also on 0.
                Quesiti = quesiti;
                Quesito = -1;
                if (quesiti.Count > 0)
                {
                    Quesito = 0;
                }
            }
            else
            {
                // With no quiz, Quesito is set to -1 before Quesiti is emptied, so both setters
                // run UpdateQuesito.
                Title = "";
                Quesito = -1;
                Quesiti = new List<string>();
            }
        }
        /// <summary>
        /// Derives the display of the current question from Quiz, Quesito and risposte, then
        /// updates the visibility flags, the navigation flags and the button styles.
        /// </summary>
        private void UpdateQuesito()
        {
            bool isQuesitoSelezionato = false;
            bool didSbagliare = false;
            if (Quiz?.quesiti?.Count > 0)
            {
                // Shows a question only when every question has an answer slot and the index falls
                // inside Quesiti; otherwise every field is cleared further down.
                if (Quiz.quesiti.Count.Equals(Quiz.risposte.Count) && Quesito >= 0 && Quesito < Quesiti.Count)
                {
                    isQuesitoSelezionato = true;
                    Models.Quiz.QuizQuesito quesito = Quiz.quesiti[Quesito];
                    QuesitoNumber = "Quesito n. " + (Quesito + 1).ToString();
                    QuesitoText = quesito.QuesitoLocalized;
                    QuesitoImage = quesito.Figura;
                    QuesitoAudio = Utility.GetAudioUrl(quesito.FAudio);
                    // Review mode: the chosen image gets "_vera" or "_err" depending on whether it
                    // matches the correct answer. With correct "V" and stored "F", ImageTrue is
                    // "risposta_v.png" and ImageFalse is "risposta_f_err.png", and the answer
                    // counts as wrong.
                    if (Quiz.IsReadOnly)
                    {
                        string risposta = Quiz.risposte[Quesito];
                        if (!string.IsNullOrEmpty(risposta))
                        {
                            didSbagliare = (!quesito.Risposta.Equals(risposta));
                            ImageTrue = "risposta_v" + ((!"V".Equals(risposta)) ? "" : ((quesito.Risposta.Equals(risposta)) ? "_vera" : "_err")) + ".png";
                            ImageFalse = "risposta_f" + ((!"F".Equals(risposta)) ? "" : ((quesito.Risposta.Equals(risposta)) ? "_vera" : "_err")) + ".png";
                        }
                        else
                        {
                            // An unanswered question in review mode counts as wrong and shows both
                            // plain images.
                            didSbagliare = true;
                            ImageTrue = "risposta_v.png";
                            ImageFalse = "risposta_f.png";
                        }
                    }
                    else
                    {
                        // Editing mode: only the letter already given gets the "_selected" suffix.
                        ImageTrue = "risposta_v" + (("V".Equals(Quiz.risposte[Quesito])) ? "_selected" : "") + ".png";
                        ImageFalse = "risposta_f" + (("F".Equals(Quiz.risposte[Quesito])) ? "_selected" : "") + ".png";
                    }
                }
            }
            if (!isQuesitoSelezionato)
            {
                QuesitoNumber = "";
                QuesitoText = "";
                QuesitoImage = "";
                QuesitoAudio = "";
                ImageTrue = "";
                ImageFalse = "";
            }
            // Each element is visible only when a question is selected and its value is not empty.
            QuesitoImageVisible = isQuesitoSelezionato && !string.IsNullOrEmpty(QuesitoImage);
            ImageTrueVisible = isQuesitoSelezionato && !string.IsNullOrEmpty(ImageTrue);
            ImageFalseVisible = isQuesitoSelezionato && !string.IsNullOrEmpty(ImageFalse);
            QuesitoAudioVisible = isQuesitoSelezionato && !string.IsNullOrEmpty(QuesitoAudio);
            SpiegazioneEnabled = isQuesitoSelezionato && (Quiz?.IsSpiegazioneEnabled == true);
            // didSbagliare is set only in review mode, so the lesson link appears only for wrong
            // or missing answers while reviewing. When nothing is selected, SpiegazioneEnabled is
            // false and Quiz is not read.
            LessonIsVisible = (SpiegazioneEnabled && Quiz.QuizSchede_2010 > 0) && didSbagliare;
            MovePreviousEnabled = (isQuesitoSelezionato && Quesito > 0);
            MoveNextEnabled = (isQuesitoSelezionato && Quesito >= 0 && Quesito < Quesiti.Count - 1);
            // Runs on every question change, so the button strip follows the answers as they are
            // given.
            RefreshButtonsQuesiti();
        }
        /// <summary>
        /// Review mode picks "correct" or "wrong" from isEsatto on the stored answer; editing mode
        /// picks "answered" or "unanswered". The index must be valid for both quesiti and risposte.
        /// </summary>
        private Style GetStyleForButtonQuesito(int i)
        {
            string styleName = "";
            if (Quiz.IsReadOnly)
            {
                if (Quiz.quesiti[i].isEsatto(Quiz.risposte[i]))
                {
                    styleName = "buttonQuesitoEsatto";
                }
                else
                {
                    styleName = "buttonQuesitoErrato";
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Quiz.risposte[i]))
                {
                    styleName = "buttonQuesito";
                }
                else
                {
                    styleName = "buttonQuesitoRisposta";
                }
            }
            // The style is looked up by key in QuizPage.Instance.Resources, so that page instance
            // must exist and must define all four keys.
            return (Style)QuizPage.Instance.Resources[styleName];
        }
        private void RefreshButtonsQuesiti()
        {

            // Buttons are only restyled while there is one for each question label; a quiz with
            // a different number of questions gets new ones.
            if (ButtonsQuesiti?.Count > 0 && ButtonsQuesiti.Count == Quesiti?.Count)
            {
                foreach (ButtonQuesito bttn in ButtonsQuesiti)
                {
                    bttn.Style = GetStyleForButtonQuesito(bttn.Index);
                }
            }
            else
            {
                List<ButtonQuesito> bttnQuesiti = new List<ButtonQuesito>();
                if (Quesiti?.Count > 0)
                {
                    for (int i = 0, count = Quesiti.Count; i < count; i++)
                    {
                        // Index is zero-based, matching quesiti and risposte, while Text shows the
                        // one-based number.
                        bttnQuesiti.Add(new ButtonQuesito()
                        {
                            Index = i,
                            Text = (i + 1).ToString(),
                            Style = GetStyleForButtonQuesito(i)
                        });
                    }
                }
                // Assigns a new list, so the view receives a property change for the rebuilt
                // buttons.
                ButtonsQuesiti = bttnQuesiti;
            }
        }
    }
}
