/*
 * Holds one question with the given answer, and from them works out the grading flags and the
 * names of the two answer-button images.
 */
using System;

namespace SimpleQuiz.Models
{
    public class RiepilogoQuesito
    {
        public Quiz.QuizQuesito Quesito { get; set; }
        public string Risposta { get; set; }
        public bool IsEsatto { get; set; }
        public bool IsErrato { get; set; }

        public string ImageTrue { get; set; }
        public string ImageFalse { get; set; }

        public RiepilogoQuesito(Quiz.QuizQuesito quesito, string risposta)
        {
            Quesito = quesito;
            Risposta = risposta;
            IsEsatto = false;
            IsErrato = false;
            ImageTrue = "risposta_v.png";
            ImageFalse = "risposta_f.png";
        }

        public void CheckRisposta(bool readOnly)
        {
            if (readOnly)
            {
                // The answer is graded only in read-only mode; nulls count as "" and the match is
                // case-sensitive.
                IsEsatto = (Quesito.Risposta??"").Equals(Risposta??"");
                IsErrato = !IsEsatto;
            }
            else
            {
                IsEsatto = false;
                IsErrato = false;
            }

            // The chosen button's image gets a suffix: _selected while answering, and _vera or
            // _err once read-only. For example, read-only with correct "V" and given "F" yields
            // ImageFalse "risposta_f_err.png" and a plain "risposta_v.png".
            if ((Risposta ?? "").Equals("V", StringComparison.CurrentCultureIgnoreCase))
            {
                ImageTrue = "risposta_v" + (!readOnly ? "_selected" : IsEsatto ? "_vera" : "_err") + ".png";
            }
            else
            {
                ImageTrue = "risposta_v.png";
            }

            if ((Risposta ?? "").Equals("F", StringComparison.CurrentCultureIgnoreCase))
            {
                ImageFalse = "risposta_f" + (!readOnly ? "_selected" : IsEsatto ? "_vera" : "_err") + ".png";
            }
            else
            {
                ImageFalse = "risposta_f.png";
            }
        }
    }

}
