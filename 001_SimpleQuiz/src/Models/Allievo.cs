/*
 * Holds one student's account fields and sorts the course code in tipo_corso into four groups
 * through read-only checks. The checks compare codes exactly and case-sensitively. They call
 * methods on tipo_corso, so it must stay non-null; the empty-string default keeps a fresh instance
 * usable.
 */
using SimpleQuiz.Services;

namespace SimpleQuiz.Models
{
    public class Allievo
    {
        public enum TipoAllievo
        {
            Standard,
            Premium,
            Autoscuola
        }

        public TipoAllievo tipoAllievo { get; set; }
        public long id { get; set; }
        public long id_allievo { get; set; }
        public long id_scuola { get; set; }
        public string nick { get; set; }
        public string cod_scuola { get; set; }
        public string cognome { get; set; }
        public string nome { get; set; }
        public string telefono { get; set; }
        public string email { get; set; }
        public string tipo_corso { get; set; } = "";

        public bool isAB
        {
            get
            {
                return tipo_corso.Equals("PI") || tipo_corso.Equals("RPI");
            }
        }

        public bool isAM
        {
            get
            {
                return tipo_corso.Equals("IC") || tipo_corso.Equals("RIC");
            }
        }

        public bool isCDE
        {
            get
            {
                // Depends on AppManager.CORSI_C and CORSI_C_R; a code counts if either collection
                // contains it.
                return AppManager.CORSI_C.Contains(tipo_corso) || AppManager.CORSI_C_R.Contains(tipo_corso);
            }
        }

        public bool isCQC
        {
            get
            {
                return tipo_corso.Equals("QT") || tipo_corso.Equals("RQT");
            }
        }
    }
}
