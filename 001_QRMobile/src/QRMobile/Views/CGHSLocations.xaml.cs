/*
 * Lists CGHS locations and opens a hospitals page for the one the user picks. The constructor
 * binds a nested view model and runs its refresh command at once. That command loads the locations
 * through the view model's services and clears the busy flag when it finishes.
 */
using Microsoft.Extensions.DependencyInjection;
using QRMobile.ViewModels;
using ObvoRio.Infrastructure;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CGHSLocations : ContentPageBase
    {
        public CGHSLocations()
        {
            InitializeComponent();

            CGHSLocVM viewModel = new();
            BindingContext = viewModel;

            // Refresh is async void, so the constructor returns before any locations arrive and
            // the page stays busy until IsBusy is cleared.
            viewModel.RefreshCommand.Execute(null);
        }

        private async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first selected item is used, and an item that is not a CGHSLocation becomes
            // null and causes no navigation.
            var location = e.CurrentSelection[0] as CGHSLocation;
            if (location != null) {
                var page = new CGHSHospitalsPage(location);
                await Shell.Current.Navigation.PushAsync(page);
            }
        }

        public class CGHSLocVM : ViewModels.BaseViewModelX
        {
            IList<CGHSLocation>? _CGHSLocations;
            public IList<CGHSLocation>? CGHSLocations { get => _CGHSLocations; set => SetProperty(ref _CGHSLocations, value); }

            // Commands
            public ICommand RefreshCommand { get; init; }
            public ICommand SelectCommand { get; init; }


            public CGHSLocVM()
            {
                // The view model starts out busy so that the page shows loading before the first
                // Refresh completes.
                IsBusy = true;
                RefreshCommand = new QRDelegateCommand(Refresh);
                SelectCommand = new QRDelegateCommand(async (o) => {
                    var page = new CGHSHospitalsPage(o as CGHSLocation);
                    await Shell.Current.Navigation.PushAsync(page); }
                    );
            }

            public async void Refresh(object o)
            {
                try
                {
                    CGHSLocations = await Services!.Utils.GetCGHSLocations();
                    await MainThread.InvokeOnMainThreadAsync(() => IsBusy = false);
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so CGHSLocations keeps its previous
                    // value while the busy state still ends.
                    Logger.Error(ex, ex.Message);
                    await MainThread.InvokeOnMainThreadAsync(() => IsBusy = false);
                }
            }
        }

    }
}
