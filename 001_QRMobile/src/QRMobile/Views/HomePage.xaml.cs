/*
 * Shows the shared menu and blocks menu navigation until app startup or deep-link handling
 * finishes. The constructor subscribes to global events: authentication, auth-required and account
 * refresh clear IsBusy, deep-link processing sets or clears it, and connectivity changes update
 * IsConnected. A menu tap while IsBusy is true only repeats the startup toast. Otherwise it
 * navigates through Shell from the root. Each size change sets IsThreeColumn from the width and
 * raises change notification.
 */
using Plugin.FirebasePushNotification;
using QRMobile.ViewModels;
using QRUtilities.AppUtils;
using Serilog;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using CalroVex.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Behaviors;

namespace QRMobile.Views
{
    public partial class HomePage : ContentPageBase
    {
        public HomePage()
        {
            InitializeComponent();
            // Each handler below only sets IsBusy or IsConnected, so the first of these events to
            // arrive ends the startup block.
            GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
            GlobalEventManager.Instance.OnAuthRequired += Instance_OnAuthRequired;
            GlobalEventManager.Instance.OnConnectivityChanged += Instance_OnConnectivityChanged;
            GlobalEventManager.Instance.OnAccountRefreshed += Instance_OnAccountRefreshed;
            MenuItemsManager.Instance.OnItemTapped += Instance_OnItemTapped;
            GlobalEventManager.Instance.OnProcessingDeepLink += Instance_OnProcessingDeepLink;
            // Set the Initial Flag as true.
            IsBusy = true;
            // Bindings resolve against the singleton menu view model, so menu state is shared
            // rather than owned by this page.
            BindingContext = MenuItemsManager.Instance.VM;
            Appearing += HomePage_Appearing;
            AppInitMessage();
        }

        private void Instance_OnProcessingDeepLink(bool completed)
        {
            // A deep link that is starting passes false, which sets busy again and blocks taps
            // until it reports true.
            IsBusy = !completed;
        }

        private void Instance_OnAccountRefreshed()
        {
            IsBusy = false;
        }

        private void Instance_OnAuthRequired()
        {
            IsBusy = false;
        }

        private void Instance_OnAuthenticated(AppSessionInfoModel obj)
        {
            IsBusy = false;
        }

        private void Instance_OnConnectivityChanged(bool obj)
        {
            IsConnected = obj;
        }

        /// <summary>
        /// Starts as true, so the page counts as connected until the first connectivity event.
        /// </summary>
        bool isConnected = true;
        public bool IsConnected
        {
            get => isConnected;
            set
            {
                isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        private void HomePage_Appearing(object sender, EventArgs e)
        {
            QR.Instance.Logger?.Info($"{Title}-Entry");
        }

        private async void Instance_OnItemTapped(object parameter)
        {
            // Replacement for Authenticated to block calling when the app is initializing
            if (IsBusy)
            {
                // The toast shows again on every tap made during startup.
                AppInitMessage();
                return;
            }

            var mi = parameter as MenuItemsManager.MenuItem;
            // We need to have the '//' because we are navigating from the 'root'
            await Shell.Current.GoToAsync($"//{mi.Route}");
        }


        private void AppInitMessage()
        {
            QR.Instance.Alert.ShortToast("Info", $"Please wait while the app is initializing...");
        }



        bool _IsThreeColumn;
        public bool IsThreeColumn
        {
            get => _IsThreeColumn;
            set
            {
                _IsThreeColumn = value;
                OnPropertyChanged(nameof(IsThreeColumn));
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The comparison is strict, so a width of 720 gives three columns and a width of
            // exactly 600 does not.
            IsThreeColumn = width > 600;
        }
    }
}
