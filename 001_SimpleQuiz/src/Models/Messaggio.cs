/*
 * Represents one message between a student and a school as read from JSON, with the sender kind
 * held as an enum.
 */
using System;

namespace SimpleQuiz.Models
{
    public class Messaggio
    {
        public enum TipoMittente
        {
            Allievo,
            Scuola
        }

        public long Id { get; set; }
        public DateTime DataInvio { get; set; }
        public long IdAllievo { get; set; }
        public long IdScuola { get; set; }
        public TipoMittente Mittente { get; set; }
        public long IdMessaggio { get; set; }
        public int Letto { get; set; }
        public string Oggetto { get; set; }
        /// <summary>
        /// A property cannot share its class's name, so the JSON field Messaggio is bound to Testo
        /// instead.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Messaggio")]
        public string Testo { get; set; }
        public DateTime UltimoAggiornamento { get; set; }


        public bool IsLetto
        {
            get
            {
                // Only the value 1 counts as read; 0, 2 or any other value give false.
                return Letto.Equals(1);
            }
        }
    }
}
