/*
 * Shows a lesson explanation attached to a quiz question, one page at a time. The constructor
 * stores the question and explanation, builds one numbered button per page in LoadLezione, then
 * sets CurrentPage to 1. Each later CurrentPage assignment reruns UpdateLezionePagina, which
 * copies that page's text, media and extra items into the bound properties. Setting Text, Image,
 * Video or Quesiti also recomputes the matching visibility flag, so the view only needs to bind to
 * them. Page numbers start at 1, while the page array index starts at 0.
 */
using Newtonsoft.Json;
using SimpleQuiz.Enums;
using static SimpleQuiz.Models.Quiz;
using SimpleQuiz.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SimpleQuiz.ViewModels
{
    public class LezioneViewModel : BaseViewModel
    {
        private QuizQuesito quesito;
        public QuizQuesito Quesito
        {
            get { return this.quesito; }
            set
            {
                SetProperty(ref this.quesito, value);
            }
        }

        private Spiegazione spiegazione;
        public Spiegazione Spiegazione
        {
            get { return this.spiegazione; }
            set
            {
                SetProperty(ref this.spiegazione, value);
            }
        }

        private int currentPage;
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                SetProperty(ref currentPage, value);
                // Runs after SetProperty whatever it returns, so assigning the same page number
                // again still reloads that page's content from Spiegazione.
                UpdateLezionePagina();
            }
        }
        private string text;
        public string Text
        {
            get { return text; }
            set
            {
                SetProperty(ref text, value);
                // Keeps TextVisible in step with Text; a null text and an empty text both hide it.
                TextVisible = !string.IsNullOrEmpty(this.Text);
            }
        }

        private bool textVisible;
        public bool TextVisible
        {
            get { return textVisible; }
            set { SetProperty(ref textVisible, value); }
        }

        private string image;
        public string Image
        {
            get { return image; }
            set 
            { 
                SetProperty(ref image, value);
                ImageVisible = !string.IsNullOrEmpty(this.Image);
            }
        }

        private bool imageVisible;
        public bool ImageVisible
        {
            get { return imageVisible; }
            set { SetProperty(ref imageVisible, value); }
        }

        private string video;
        public string Video
        {
            get { return video; }
            set {
                SetProperty(ref video, value);
                VideoVisible = !string.IsNullOrEmpty(this.Video);
                // With no video, the URL falls back to about:blank, so a bound web view gets a
                // blank page rather than an empty string.
                VideoUrl = string.IsNullOrEmpty(this.Video) ? "about:blank" : this.Video;
            }
        }

        private string videoUrl;
        public string VideoUrl
        {
            get { return videoUrl; }
            set { SetProperty(ref videoUrl, value); }
        }

        private bool videoVisible;
        public bool VideoVisible
        {
            get { return videoVisible; }
            set { SetProperty(ref videoVisible, value); }
        }
        private List<LezionePaginaViewModel> quesiti;
        public List<LezionePaginaViewModel> Quesiti
        {
            get { return quesiti; }
            set {
                SetProperty(ref quesiti, value);
                // Quesiti?.Any() yields a nullable bool. Comparing it with true maps both null and
                // an empty list to false, and only a non-empty list to true.
                QuesitiVisible = true.Equals(Quesiti?.Any());
            }
        }

        private bool quesitiVisible;
        public bool QuesitiVisible
        {
            get { return quesitiVisible; }
            set { SetProperty(ref quesitiVisible, value); }
        }

        private List<Button> pageButtons;
        public List<Button> PageButtons
        {
            get { return pageButtons; }
            set { SetProperty(ref pageButtons, value); }
        }

        public LezioneViewModel(QuizQuesito quesito, Spiegazione spiegazione)
        {
            Quesito = quesito;
            Spiegazione = spiegazione;
            LoadLezione();
            // Set after LoadLezione so the page buttons already exist. This first assignment also
            // fills Title, Text and the media for page 1. With no pages, nothing is filled.
            CurrentPage = 1;
        }

        private void LoadLezione()
        {
            var newButtons = new List<Button>();
            var pageNumber = 1;
            // A null explanation or a null page array makes the loop run zero times, which gives
            // an empty button list. Buttons are labelled 1, 2, 3 in page order, matching the
            // 1-based CurrentPage.
            foreach(var pagina in Spiegazione?.pagine ?? new Spiegazione.Pagina[0])
            {
                newButtons.Add(new Button { Text = (pageNumber++).ToString() });
            }
            PageButtons = newButtons;
        }

        private void UpdateLezionePagina()
        {
            // Copies the pages into a list, or uses an empty list when the explanation or its
            // pages are null, so the index check below needs no null tests.
            var pagine = (spiegazione?.pagine as IEnumerable<Spiegazione.Pagina>)?.ToList() ?? new List<Spiegazione.Pagina>();
            // Out-of-range numbers, including 0 and negatives, give null and leave the displayed
            // content as it was. For example, CurrentPage 2 on a three-page lesson reads index 1.
            var pagina = CurrentPage > 0 && CurrentPage <= pagine.Count ? pagine[CurrentPage - 1] : null;
            if(pagina != null)
            {
                Title = $"Lezione {spiegazione?.Lezione_ID ?? 0} - Pagina {CurrentPage}";
                Text = pagina.Testo;
                // Image and Video are cleared first so media from the previous page does not carry
                // over. At most one is set again, chosen by a case-sensitive check of how UrlImage
                // ends. Any ending other than jpg or mp4 leaves both empty.
                Image = "";
                Video = "";
                if (pagina.UrlImage.EndsWith("jpg"))
                {
                    Image = pagina.UrlImage;
                }
                else if (pagina.UrlImage.EndsWith("mp4"))
                {
                    Video = pagina.UrlImage;
                }
                // Each extra item of the page gets its own LezionePaginaViewModel. A null Altri
                // yields an empty list, which turns QuesitiVisible off.
                Quesiti = new List<LezionePaginaViewModel>(
                    (IEnumerable<LezionePaginaViewModel>)pagina.Altri?.Select(x => new LezionePaginaViewModel(x)) ?? new LezionePaginaViewModel[0]
                    );
            }
        }
    }
}
