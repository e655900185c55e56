/*
 * Shows the CGHS centers for one location in a page whose binding context is a nested view model.
 * The constructor builds that view model and runs its refresh command at once. Refresh fetches the
 * centers for the location's ID, stores them in the bound list and records the feature access.
 * Busy-flag changes are made on the main thread. The remaining commands take a tapped CGHSInfo as
 * their parameter and either open its Url in a PDF viewer or show its procedures or phone numbers
 * in an alert.
 */
using Newtonsoft.Json.Linq;
using QRMobile.CustomControls;
using ObvoRio.ViewModels;
using Serilog;
using Taltevo.CommonTypes;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Types;
using QRUtilities;
using Humanizer;
using ObvoRio.Infrastructure;
using QRModels.ViewModels;
using QRMobile.ViewModels;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CGHSHospitalsPage : ContentPageBase
    {
        public CGHSHospitalsPage(CGHSLocation location)
        {
            InitializeComponent();
            CGHSInfoVM cghsInfoVM = new CGHSInfoVM(location);
            BindingContext = cghsInfoVM;
            // Refresh is async void, so the constructor returns before the data arrives; the list
            // appears later through the CGHSHospitals property notification.
            cghsInfoVM.RefreshCommand.Execute(null);
        }

        public class CGHSInfoVM : BaseViewModelX
        {
            IList<CGHSInfo> _CGHSHostpitals;
            public IList<CGHSInfo>CGHSHospitals{
                get => _CGHSHostpitals;
                set => SetProperty(ref _CGHSHostpitals, value);
            }
            CGHSLocation location;
            public ICommand RefreshCommand { get; init; }
            public ICommand SelectCommand { get; init; }
            public ICommand ViewOMCommand { get; init; }
            public ICommand ViewProceduresCommand { get; init; }
            public ICommand ViewPhoneNumbersCommand { get; init; }
            public CGHSInfoVM(CGHSLocation location)
            {
                this.location = location;
                Title = $"Centers in {location.LocationName}";
                // Busy is set here so the page already shows a loading state before Refresh first
                // runs.
                IsBusy = true;
                RefreshCommand = new ObvoRio.Infrastructure.QRDelegateCommand(Refresh);

                SelectCommand = new ObvoRio.Infrastructure.QRDelegateCommand(o =>
                {
                });
                ViewOMCommand = new ObvoRio.Infrastructure.QRDelegateCommand(async o =>
                {
                    // The parameter must be a CGHSInfo whose Url is an absolute address, or the
                    // Uri constructor throws.
                    var pdfViewer = new PDFViewer(new Uri((o as CGHSInfo).Url), "OM", null);
                    await Shell.Current.Navigation.PushAsync(pdfViewer);
                });
                ViewProceduresCommand = new ObvoRio.Infrastructure.QRDelegateCommand(async o =>
                {
                    CGHSInfo info = o as CGHSInfo;
                    await Shell.Current.DisplayAlert("Procedures", info.Procedures, "Ok");
                });
                ViewPhoneNumbersCommand =  new ObvoRio.Infrastructure.QRDelegateCommand(async o =>
                {
                    var info = o as CGHSInfo;
                    await Shell.Current.DisplayAlert("Phone numbers", info.Phone, "Ok");
                });
            }
            /// <summary>
            /// Because this is async void, callers cannot await it, and the catch block is the only
            /// place its errors are handled.
            /// </summary>
            public async void Refresh(object o)
            {
                try
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        IsBusy = true;
                    });

                    var searchResult = await Services.Utils.GetCGHS(new CGHSSearchCriteria { CGHSLocationID = location.CGHSLocationID });
                    // The list is assigned before logging, so a logging failure still leaves the
                    // fetched centers on screen.
                    CGHSHospitals = searchResult.Result.ToList();
                    // CGHSLocationID is nullable, and .Value throws when it is null; the catch
                    // below then resets IsBusy.
                    await QR.Instance.LogFeatureAccess("CGHS", new FeatureContext { Title=$"CGHS - {location.LocationName}", Entity= "CGHS", ID = location.CGHSLocationID.Value, CurrentPlan = SubscriptionManager.Instance.Scheme.ToString()});
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        IsBusy = false;
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, ex.Message);
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        IsBusy = false;
                    });
                }
            }
        }


    }
}
