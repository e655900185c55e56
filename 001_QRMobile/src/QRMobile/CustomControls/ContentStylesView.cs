/*
 * Builds a fixed stack of buttons, each forwarding one string key to a callback the hosting page
 * assigns; the view itself keeps no state and changes no styling.
 */
using System;
using Xamarin.Forms;

namespace QRMobile.CustomControls
{
    /// <summary>Lets the reader choose the content's font size, font and colours; the page applies the choice.</summary>
    public class ContentStylesView : ContentView
    {
        /// <summary>
        /// The callbacks can be set at any time after construction, since each button reads its
        /// callback only when clicked; an unset callback makes its button do nothing.
        /// </summary>
        public Action OnClose { get; set; }
        public Action<string> OnFontSizeChanged { get; set; }
        public Action<string> OnStyleSelected { get; set; }
        public Action<string> OnColorSelected { get; set; }

        public ContentStylesView()
        {
            var stack = new StackLayout();
            stack.Children.Add(Choice("Normal text", () => OnFontSizeChanged?.Invoke("font-normal")));
            stack.Children.Add(Choice("Large text", () => OnFontSizeChanged?.Invoke("font-large")));
            stack.Children.Add(Choice("Roboto", () => OnStyleSelected?.Invoke("Roboto")));
            stack.Children.Add(Choice("Serif", () => OnStyleSelected?.Invoke("Serif")));
            stack.Children.Add(Choice("Light colours", () => OnColorSelected?.Invoke("color-default")));
            stack.Children.Add(Choice("Dark colours", () => OnColorSelected?.Invoke("color-black")));
            stack.Children.Add(Choice("Close", () => OnClose?.Invoke()));
            Content = stack;
        }

        /// <summary>
        /// Wraps the action in a Clicked handler so each button carries its own behaviour.
        /// </summary>
        static Button Choice(string text, Action action)
        {
            var button = new Button { Text = text };
            button.Clicked += (s, e) => action();
            return button;
        }
    }
}
