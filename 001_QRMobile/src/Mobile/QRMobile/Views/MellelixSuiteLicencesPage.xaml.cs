/*
 * Shows the session's licences that have a mobile app scheme, newest first, and lets the user
 * switch the session to one of them or back to the mobile licence, then leaves the page. The
 * constructor binds a MellelixLicence view model and starts its refresh. Pull-to-refresh reruns
 * that refresh. Each LicenceInfoVM keeps a reference to that page view model so a switch can set
 * the page's IsBusy flag.
 */
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.ListView;
using Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MellelixSuiteLicencesPage : ContentPage
    {
        public class LicenceInfoVM : ObvoRio.ViewModels.InfoViewModel<LicenceInfo, LicenceInfoVM>
        {
            public LicenceInfoVM() : this(null, null)
            {
            }
            MellelixSuiteLicencesPage.MellelixLicence AL { get; set; }
            public LicenceInfoVM(LicenceInfo model, MellelixSuiteLicencesPage.MellelixLicence al) : base(model)
            {
                SwitchCommand = new ObvoRio.Infrastructure.QRDelegateCommand(_switch);
                AL = al;
            }
            /// <summary>
            /// Does nothing unless the licence has a mobile scheme. The page pop is queued on the
            /// main thread rather than awaited, so IsBusy is cleared as soon as the session switch
            /// finishes.
            /// </summary>
            private async void _switch(object obj)
            {
                if (Model.MobileAppSchemeID != null)
                {
                    AL.IsBusy = true;
                    await ObvoRio.Infrastructure.SessionManager.Instance.SwitchToMellelixLicence(Model, true);
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Shell.Current.Navigation.PopAsync();
                    });
                    AL.IsBusy = false;
                }
            }
            public ICommand SwitchCommand { get; set; }
            public bool HasMobileAccess => Model.MobileAppSchemeID != null;
            public AppSchemeType? MobileAccessScheme => (AppSchemeType?)Model.MobileAppSchemeID;
            /// <summary>
            /// If the session has no current Mellelix licence, the left side is null, so this is
            /// true only when Model.LicenceKey is also null.
            /// </summary>
            public bool IsCurrent => SessionManager.Instance.Session.Model.MellelixLicence?.LicenceKey == Model.LicenceKey;
            /// <summary>
            /// For example, the current licence gives false, and a non-current licence with a
            /// scheme ID gives true.
            /// </summary>
            public bool CanSwitch => !IsCurrent && HasMobileAccess;
            public string LicenceName => Model.AccessControl.PlanName;
        }
        public class MellelixLicence : QRMobile.ViewModels.BaseViewModelX
        {
            SynchronizedObservableCollection<LicenceInfoVM> _licences = new SynchronizedObservableCollection<LicenceInfoVM>();
            public SynchronizedObservableCollection<LicenceInfoVM> Licences
            {
                get => _licences; set => SetProperty(ref _licences, value);
            }
            /// <summary>
            /// These two are computed on each read and raise no change events of their own, so the
            /// refresh raises them explicitly once the list is replaced.
            /// </summary>
            public bool IsMellelixLicence => Licences.Any(l => l.IsCurrent);
            public bool HasLicences => Licences.Any();
            public ICommand RefreshCommand { get; init; }
            public MellelixLicence()
            {
                RefreshCommand = new QRDelegateCommand(async o =>
                {
                    IsBusy = true;
                    try
                    {
                        // The query is deferred, so session licences are read when it is
                        // enumerated inside the main-thread callback. Passing this lets each item
                        // toggle the page's IsBusy.
                        IEnumerable<LicenceInfoVM> licences = SessionManager.Instance.Session.Model.Licences.Where(l => l.MobileAppSchemeID != null).Select(l => new LicenceInfoVM(l, this));
                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            // The whole collection is replaced, not edited, so SetProperty
                            // notifies bindings of the new list.
                            Licences = new SynchronizedObservableCollection<LicenceInfoVM>(licences.OrderByDescending(l => l.Model.CreatedUtc));
                            IsBusy = false;
                            OnPropertyChanged(nameof(IsMellelixLicence));
                            OnPropertyChanged(nameof(HasLicences));
                        });
                    }
                    catch (Exception ex)
                    {
                        ObvoRio.ViewModels.QR.Instance.Alert.Error("Error", ex.Message);
                    }
                });
            }
        }
        public MellelixSuiteLicencesPage()
        {
            InitializeComponent();
            MellelixLicence AL = new();
            BindingContext = AL;
            // The command's delegate is async, so the constructor returns before the licences
            // load.
            AL.RefreshCommand.Execute(null);
        }
        private async void RadButton_Clicked_1(object sender, System.EventArgs e)
        {
            MellelixLicence al = BindingContext as MellelixLicence;
            al.IsBusy = true;
            // The switch to the mobile licence runs on a thread-pool thread. The page is popped
            // only after it completes.
            await Task.Run(async () =>
            {
                await ObvoRio.Infrastructure.SessionManager.Instance.SwitchToMobileLicence();
            });
            al.IsBusy = false;
            await Shell.Current.Navigation.PopAsync();
        }

        private void RadListView_OnRefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            (BindingContext as MellelixLicence).RefreshCommand.Execute(null);
            // Execute does not wait for the async refresh, so the pull indicator is ended right
            // away, before new data arrives.
            list.EndRefresh(false);
        }
    }
}
