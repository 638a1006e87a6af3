/*
 * Makes an image that fills its layout slot act as a button. A tap gesture recognizer added in the
 * constructor runs the bound Command with CommandParameter. Only when no Command is set does it
 * raise Clicked, passing a ClickedArgs that carries the same parameter.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SimpleQuiz.Controls
{
    public class ImageButton : Image
    {
        /// <summary>
        /// These are bindable so Command can be set through XAML bindings; the tap handler reads it
        /// at tap time, so a later binding change takes effect.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(ImageButton), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ImageButton));

        /// <summary>
        /// Collegamento al comando di click
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Eventuali parametri associati al comando di click
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public event EventHandler Clicked;

        protected void OnClick(EventArgs e)
        {
            // The argument e is not used. Subscribers always receive a ClickedArgs holding the
            // current CommandParameter, and they must cast the EventArgs to read it.
            EventArgs args = new ClickedArgs()
            {
                CommandParameter = this.CommandParameter
            };

            if (Clicked != null)
                Clicked(this, args);
        }

        public class ClickedArgs : EventArgs
        {
            public object CommandParameter
            {
                get;
                set;
            }
        }

        public ImageButton()
        {
            VerticalOptions = LayoutOptions.Fill;
            HorizontalOptions = LayoutOptions.Fill;

            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // A set Command takes precedence, so Clicked is not raised for that tap.
                    if (Command != null)
                    {
                        Command.Execute(CommandParameter);
                    }
                    else
                    {
                        OnClick(null);
                    }
                })
            });
        }
    }
}
