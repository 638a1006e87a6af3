/*
 * Models a quiz sheet as deserialized, together with its questions, per-topic statistics and
 * explanation pages. Loaded puts a platform tag into luogo. When esatte arrived empty, Loaded also
 * grades each answer into esatte and errate. The computed properties read those fields to give
 * counts, display text and result colours taken from the app's resource dictionary. Answers are
 * matched by position, the i-th entry of risposte belonging to the i-th question. Question text is
 * chosen by the language held in AppManager.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleQuiz.Services;
using Xamarin.Forms;

namespace SimpleQuiz.Models
{
    public class Quiz
    {
        public enum CategoriaCQC
        {
            No,
            Comune,
            Persone,
            Merci
        }


        public long QuizSchede_2010 { get; set; }
        public Allievo user { get; set; }
        /// <summary>
        /// readOnly and abilitaSpiegazione are integer flags; only the value 1 turns on IsReadOnly
        /// and IsSpiegazioneEnabled.
        /// </summary>
        public int readOnly { get; set; }
        public int abilitaSpiegazione { get; set; }
        public string tipoScheda { get; set; }
        public string luogo { get; set; }
        public List<QuizQuesito> quesiti { get; set; }
        public List<string> risposte { get; set; }
        public List<string> soluzioni { get; set; }
        public int tempo { get; set; }
        public int tempoConcesso { get; set; }
        public int maxErrori { get; set; }
        /// <summary>
        /// esatte and errate hold 1-based positions of questions answered right and wrong; Loaded
        /// builds them from quesiti and risposte when esatte is empty.
        /// </summary>
        public List<int> esatte { get; set; }
        public List<int> errate { get; set; }
        public string TipoCorso { get; set; }
        public int Errori { get; set; }
        public DateTime Giorno { get; set; }

        public bool IsEsercitazione
        {
            get
            {
                // Upper-cases before searching, so any casing of ESERCITAZIONE matches; a null
                // tipoScheda yields false.
                return tipoScheda?.ToUpper()?.Contains("ESERCITAZIONE") ?? false;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return readOnly.Equals(1);
            }
        }

        public bool IsSpiegazioneEnabled
        {
            get
            {
                return abilitaSpiegazione.Equals(1);
            }
        }

        public int CountEsatte
        {
            get
            {
                // A null list counts as zero instead of throwing; CountErrate does the same for
                // errate.
                return esatte?.Count ?? 0;
            }
        }

        public int CountErrate
        {
            get
            {
                return errate?.Count ?? 0;
            }
        }

        public Color DisplayColor
        {
            get
            {
                // Errori above maxErrori picks ColorRespinto, otherwise ColorPromosso: with
                // maxErrori 3, Errori 3 gives ColorPromosso and 4 gives ColorRespinto. The
                // resource must hold a Color for the cast.
                object color = Application.Current.Resources[Errori > maxErrori ? "ColorRespinto" : "ColorPromosso"];
                return (Color)color;
            }
        }

        public string DisplayText
        {
            get
            {
                return tipoScheda;
            }
        }

        public string DisplayDescription
        {
            get
            {
                return $"Scheda n.: {QuizSchede_2010} - Tempo: {tempo}m - Errori: {Errori}";
            }
        }

        public CategoriaCQC categoriaCQC
        {
            get
            {
                // Only course codes QT and RQT have a category; every other TipoCorso gives No.
                if (TipoCorso == "QT" || TipoCorso == "RQT")
                {
                    if (tipoScheda?.IndexOf("(") >= 0)
                    {
                        // Takes the text after the first "(", drops every ")", then trims and
                        // upper-cases it: "Scheda (m)" becomes "M" and gives Merci, while "(C)
                        // bis" becomes "C BIS" and falls through to No.
                        switch (tipoScheda.Substring(1+ tipoScheda.IndexOf("(")).Replace(")", "").Trim().ToUpper())
                        {
                            case "C":
                                return CategoriaCQC.Comune;
                            case "M":
                                return CategoriaCQC.Merci;
                            case "P":
                                return CategoriaCQC.Persone;
                        }
                    }
                }
                return CategoriaCQC.No;
            }
        }

        public void Loaded()
        {
            // Rewrites the "APP%" placeholder in luogo with a platform tag: APP_ANDROID, APP_IOS,
            // or APP_MOBILE on any other platform.
            if (!String.IsNullOrEmpty(luogo))
            {
                string piva = "APP_MOBILE";
                switch (Xamarin.Forms.Device.RuntimePlatform)
                {
                    case Device.Android:
                        piva = "APP_ANDROID";
                        break;
                    case Device.iOS:
                        piva = "APP_IOS";
                        break;
                }
                luogo = luogo.Replace("APP%", piva);
            }
            // Grading runs only when esatte is missing or empty, so lists already present are
            // kept; errate is then left as it is.
            if (esatte == null || esatte.Count == 0)
            {
                if (quesiti?.Count > 0)
                {
                    // Needs both lists non-empty; otherwise esatte and errate stay as they were,
                    // possibly null.
                    if (risposte?.Count > 0)
                    {
                        esatte = new List<int>();
                        errate = new List<int>();
                        // risposte is indexed in step with quesiti, so it needs at least
                        // quesiti.Count entries, and each question's Risposta must be non-null.
                        for (int i = 0; i < quesiti.Count; i++)
                        {
                            // Exact, case-sensitive comparison, with positions stored 1-based.
                            // Example: answers V,F,V with risposte V,V,V give esatte [1,3] and
                            // errate [2].
                            if (quesiti[i].Risposta.Equals(risposte[i]))
                                esatte.Add(i + 1);
                            else
                                errate.Add(i + 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One question of the sheet, with its correct answer in Risposta, optional figure and
        /// audio file names, and text in up to three languages.
        /// </summary>
        public class QuizQuesito : ICloneable
        {
            public long Quesito_ID { get; set; }
            public long Argomento_ID { get; set; }
            public int NDomanda { get; set; }
            public int NQuesito { get; set; }
            public string Risposta { get; set; }
            public string Figura { get; set; }
            public string Quesito { get; set; }
            public string QueFrancese { get; set; }
            public string QueTedesco { get; set; }
            public string FAudio { get; set; }
            public string QuesitoLocalized
            {
                get
                {
                    // French and German select their own text, and every other language selects
                    // the base Quesito. A missing translation returns null instead of falling
                    // back.
                    switch (AppManager.Instance.lingua)
                    {
                        case Enums.LanguageEnum.Francese:
                            return QueFrancese;
                        case Enums.LanguageEnum.Tedesco:
                            return QueTedesco;
                    }
                    return Quesito;
                }
            }

            public object Clone()
            {
                // Copies every property into a new instance; the strings are shared, since strings
                // are immutable.
                return new QuizQuesito
                {
                    Quesito_ID = Quesito_ID,
                    Argomento_ID = Argomento_ID,
                    NDomanda = NDomanda,
                    NQuesito = NQuesito,
                    Risposta = Risposta,
                    Figura = Figura,
                    Quesito = Quesito,
                    QueFrancese = QueFrancese,
                    QueTedesco = QueTedesco,
                    FAudio = FAudio
                };
            }

            public bool isEsatto(string risposta)
            {
                // Ignores case under invariant rules, so "v" matches "V"; Loaded, by contrast,
                // compares case-sensitively. Risposta must be non-null.
                return this.Risposta.Equals(risposta,StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Per-topic statistics with percentage figures and answer counts, turned into colours,
        /// labels and a chart.
        /// </summary>
        public class QuizArgomento
        {
            public long Argomento_ID { get; set; }
            public string Argomento { get; set; }
            public int Completamento { get; set; }
            public int Comprensione { get; set; }

            public int Quesiti { get; set; }
            public int Fatti { get; set; }
            public int Esatte { get; set; }

            public int Errori { get; set; }
            public int Corretti { get; set; }

            public Color DisplayColor
            {
                get
                {
                    // A topic with neither errors nor correct answers gets Color.Default, so it
                    // shows neither result colour.
                    if (Errori > 0 || Corretti > 0)
                    {
                        // Completamento below 50 picks ColorRespinto: 49 gives ColorRespinto and
                        // 50 gives ColorPromosso. DisplayColorCompletamento applies the same rule.
                        object color = Application.Current.Resources[Completamento < 50 ? "ColorRespinto" : "ColorPromosso"];
                        return (Color)color;
                    }
                    return Color.Default;
                }
            }

            public Color DisplayColorCompletamento
            {
                get
                {
                    if (Errori > 0 || Corretti > 0)
                    {
                        object color = Application.Current.Resources[Completamento < 50 ? "ColorRespinto" : "ColorPromosso"];
                        return (Color)color;
                    }
                    return Color.Default;
                }
            }

            public Color DisplayColorComprensione
            {
                get
                {
                    if (Errori > 0 || Corretti > 0)
                    {
                        // Same threshold of 50, applied to Comprensione instead.
                        object color = Application.Current.Resources[Comprensione < 50 ? "ColorRespinto" : "ColorPromosso"];
                        return (Color)color;
                    }
                    return Color.Default;
                }
            }

            public string DisplayText
            {
                get
                {
                    return Argomento;
                }
            }

            public string DisplayCorretti
            {
                get
                {                    
                    return $"Corretti: {Corretti}";
                }
            }

            public string DisplayErrori
            {
                get
                {
                    return $"Errori: {Errori}";
                }
            }

            public string DisplayCompletamento
            {
                get
                {
                    return $"Completamento: {Completamento}%";
                }
            }

            /// <summary>
            /// Builds a new two-bar chart on every read. Bar colours reuse the display colours as
            /// #RRGGBB strings, the form SKColor.Parse accepts; a topic with no answers has
            /// Color.Default, which has no such form, and its bars no colour.
            /// </summary>
            public Microcharts.Chart Chart
            {
                get
                {
                    // Each bar's height is the raw percentage, and its value label is that number
                    // followed by "%", so 72 shows "72%".
                    var entries = new[]
                    {
                        new Microcharts.ChartEntry(Completamento)
                        {
                            Label = "Completamento",
                            ValueLabel = Completamento.ToString()+ "%",
                            Color = DisplayColorCompletamento.IsDefault ? SkiaSharp.SKColor.Empty : SkiaSharp.SKColor.Parse(DisplayColorCompletamento.ToHexString())
                        },
                        new Microcharts.ChartEntry(Comprensione)
                        {
                            Label = "Comprensione",
                            ValueLabel = Comprensione.ToString()+ "%",
                            Color = DisplayColorComprensione.IsDefault ? SkiaSharp.SKColor.Empty : SkiaSharp.SKColor.Parse(DisplayColorComprensione.ToHexString())
                        }
                    };
                    // A fresh BarChart is built on each read, so these settings apply to every
                    // chart handed out.
                    var chart = new Microcharts.BarChart
                    {
                        Entries = entries,
                        LabelOrientation = Microcharts.Orientation.Vertical,
                        ValueLabelOrientation = Microcharts.Orientation.Vertical,
                        IsAnimated = true
                    };
                    return chart;
                }
            }

        }

        /// <summary>
        /// Aggregate sheet counts and averages, plus per-topic figures in argomenti as
        /// QuizArgomento items.
        /// </summary>
        public class Statistiche
        {
            public IEnumerable<QuizArgomento> argomenti { get; set; }
            public int schede { get; set; }
            public int promosso { get; set; }
            public int bocciato { get; set; }
            public int maxErrori { get; set; }
            public int mediaErroriScheda { get; set; }
            public int mediaTempoScheda { get; set; }
        }

        /// <summary>
        /// Explanation for a lesson as a sequence of pages with text and image paths, each page
        /// carrying a further list of PaginaQuesito entries in Altri.
        /// </summary>
        public class Spiegazione
        {
            public class PaginaQuesito
            {
                public string Quesito { get; set; }
                public string Audio { get; set; }
            }

            public class Pagina
            {
                public long Pagina_ID { get; set; }
                public long Quesito_ID { get; set; }
                public long Lezione_ID { get; set; }
                public string Testo { get; set; }
                public string ImagePath { get; set; }
                public string UrlImage { get; set; }
                public string UrlThumb { get; set; }
                public IEnumerable<PaginaQuesito> Altri { get; set; }
            }

            public long Lezione_ID { get; set; }
            public IEnumerable<Pagina> pagine { get; set; }
        }
    }
}
