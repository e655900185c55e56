/*
 * Shows a list picker of caller-supplied choices with the title as its placeholder, and opens it
 * as soon as the view is built. The selection handler stores the current item in a field. The
 * Accept command hands that stored item to the caller's callback, and Cancel invokes the cancel
 * callback.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using ObvoRio.Infrastructure;
using QRMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{

    // Allows XAML-centric picker popups
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChoicePickerView : Xamarin.Forms.ContentView
    {
        // Container Models
        class ChoicesVM : BaseViewModelX
        {
            public System.Windows.Input.ICommand Accept { get; set; }
            public System.Windows.Input.ICommand Cancel { get; set; }
            public IList<object> Items { get; init; }
        }

        /// <summary>
        /// Stays null until the selection handler runs, so accepting without a selection passes
        /// null to OnAccept.
        /// </summary>
        object selected { get; set; }

        public ChoicePickerView(string title, IEnumerable<Object> choices, Action<Object> OnAccept, Action OnCancel)
        {
            InitializeComponent();
            listPicker.Placeholder = title;

            listPicker.BindingContext = new ChoicesVM
            {
                Accept = new QRDelegateCommand(o =>
                {
                    // Reads the field when the command executes, not when it is built, so the
                    // latest selection is passed.
                    OnAccept(selected);
                }),
                Cancel = new QRDelegateCommand(o =>
                {
                    OnCancel();
                }),
                // Doesn't like enumerables (
                Items = choices.ToList()
            };

            // Wait - if this is done before the
            // BindingContext is set, then the page won't know what to do with it
            listPicker.ToggleCommand.Execute(null);
        }

        private void listPicker_SelectionChanged(object sender, EventArgs e)
        {
            selected = listPicker.SelectedItem;
        }
    }
}
