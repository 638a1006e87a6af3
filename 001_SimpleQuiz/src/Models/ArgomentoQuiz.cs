/*
 * Carries one topic's progress figures as received and turns them into a summary line and a
 * background colour for display.
 */
using Xamarin.Forms;

namespace SimpleQuiz.Models
{
    public class ArgomentoQuiz
    {
        public long Argomento_ID { get; set; }
        public string Argomento { get; set; }
        public string Descrizione { get; set; }
        public string FImage { get; set; }
        public int Completamento { get; set; }
        public int Comprensione { get; set; }

        public int Quesiti { get; set; }
        public int Fatti { get; set; }
        public int Esatte { get; set; }

        public string DisplayDescription
        {
            get
            {
                return $"Completamento: {Completamento}% ({Fatti} su {Quesiti}) - Comprensione: {Comprensione}%";
            }
        }

        public string BackgroundColor
        {
            get
            {
                // Thresholds on Comprensione: 90 or more and 60 to 89 each get their own colour,
                // exactly 0 gets an empty string, and anything else keeps this default; for
                // example 75 gives "#E5F0A3".
                string color = "#F0A3A3";
                if (Comprensione >= 90)
                    color = "#BBF0A3";
                else
                if (Comprensione >= 60)
                    color = "#E5F0A3";
                else
                if (Comprensione == 0)
                    color = "";
                return color;
            }
        }
    }

}
