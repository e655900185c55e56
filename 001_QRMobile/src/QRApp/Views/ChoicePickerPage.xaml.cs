/*
 * Shows caller-supplied choices in a picker bound to a private view model, tracks the picked item
 * and passes it to the accept callback, or calls the cancel callback.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using QRMobile.ViewModels;
using ObvoRio.Infrastructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChoicePickerPage : ContentPage
    {
        /// <summary>
        /// Stays null until the picker reports a selection, so accepting first passes null to
        /// OnAccept.
        /// </summary>
        object selected { get; set; }
        public ChoicePickerPage(string title, IEnumerable<object> choices, Action<object> OnAccept, Action OnCancel)
        {
            InitializeComponent();
            listPicker.Placeholder = title;
            // Accept reads selected when it runs, not here; ToList copies choices once, so later
            // source changes are not seen.
            listPicker.BindingContext = new ChoicesVM
            {
                Accept = new QRDelegateCommand((object o) => { OnAccept(selected); }),
                Cancel = new QRDelegateCommand((object o) => { OnCancel(); }),
                Items = choices.ToList(),
            };
            // Runs the picker's toggle command once at construction.
            listPicker.ToggleCommand.Execute(null);
        }
        private void listPicker_SelectionChanged(object sender, EventArgs e)
        {
            selected = listPicker.SelectedItem;
        }

        /// <summary>
        /// Items is init-only, so the list reference is fixed once built.
        /// </summary>
        class ChoicesVM : BaseViewModelX
        {
            public System.Windows.Input.ICommand Accept {get; set;}
            public System.Windows.Input.ICommand Cancel { get; set; }
            public System.Collections.Generic.IList<object> Items { get; init; }
        }
    }
}
