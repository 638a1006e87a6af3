/*
 * Describes one question button by its position, caption and Xamarin.Forms style.
 */
using System;
using Xamarin.Forms;

namespace SimpleQuiz.Models
{
    public class ButtonQuesito
    {
        public int Index { get; set; }
        public string Text { get; set; }
        public Style Style { get; set; }
    }
}
