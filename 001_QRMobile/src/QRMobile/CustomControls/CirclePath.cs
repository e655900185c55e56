/*
 * A tappable view that carries the mark's path data and colour as bindable properties and runs a
 * bound command when tapped.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace QRMobile.CustomControls
{
    /// <summary>The round mark beside an MCQ choice: its shape (PathData) and colour (PathColor) for the renderer; a tap runs Command with CommandParameter.</summary>
    public class CirclePath : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CirclePath));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CirclePath));
        /// <summary>
        /// Gray is used until a binding or setter supplies a colour.
        /// </summary>
        public static readonly BindableProperty PathColorProperty = BindableProperty.Create(nameof(PathColor), typeof(Color), typeof(CirclePath), Color.Gray);
        public static readonly BindableProperty PathDataProperty = BindableProperty.Create(nameof(PathData), typeof(string), typeof(CirclePath));

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color PathColor { get => (Color)GetValue(PathColorProperty); set => SetValue(PathColorProperty, value); }
        public string PathData { get => (string)GetValue(PathDataProperty); set => SetValue(PathDataProperty, value); }

        /// <summary>
        /// The tap recognizer is attached once here, so every CirclePath responds to taps with no
        /// setup from the page.
        /// </summary>
        public CirclePath()
        {
            var tap = new TapGestureRecognizer();
            // With no Command, the null-conditional yields null, which is not true, so the tap
            // does nothing; a command whose CanExecute returns false is also skipped, and both
            // calls get the same CommandParameter.
            tap.Tapped += (s, e) => { if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter); };
            GestureRecognizers.Add(tap);
        }
    }
}
