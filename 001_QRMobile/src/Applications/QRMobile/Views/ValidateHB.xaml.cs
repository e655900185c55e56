/*
 * Runs a page for checking a code in two ways: a camera QR scanner that opens a validation link in
 * the browser, or a typed code sent to the session service for validation. The scan button toggles
 * between CreateScanner and ReleaseScanner, and the IsScanning flag records which one ran last.
 * The scanner and overlay fields exist only between those two calls and are null otherwise. In the
 * constructor, the instruction text is fetched in the background while the busy state follows app
 * initialisation.
 */
using QRMobile.Services;
using QRModels.Helpers;
using ObvoRio.Infrastructure;
using ObvoRio.Messengers;
using ObvoRio.ViewModels;
using Rg.Plugins.Popup.Services;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidateHB : ContentPageBase
    {


        /// <summary>
        /// Chooses whether the scan button creates or releases the scanner; CreateScanner sets it
        /// and ReleaseScanner clears it.
        /// </summary>
        bool IsScanning = false;

        public ValidateHB()
        {
            InitializeComponent();
            IsBusy = !QR.Instance.IsInitialized; // init may have completed before the page opened
            GlobalEventManager.Instance.OnInitCompleted += (s) =>
            {
                IsBusy = false;
            };
            // The config is fetched off the UI thread, but the label is updated through MainThread
            // because controls must be changed on the main thread.
            Task.Factory.StartNew(async () =>
            {
                var config = await Services.OMS.GetConfigDetails();
                await MainThread.InvokeOnMainThreadAsync(() =>
               {
                   lblInstructions.Text = config.HPValidationText;
                   // Asks the page to re-measure, because the new instruction text can change the
                   // label's size.
                   InvalidateMeasure();
               });
            });
        }

        public ZXingScannerView scanner;
        public ZXingDefaultOverlay scannerlayout;

        void CreateScanner()
        {
            // Restricts decoding to QR codes and waits 5000 ms between continuous results, so a
            // code held in view is not reported over and over.
            scanner = new ZXingScannerView()
            {
                HeightRequest = 500,
                WidthRequest = 500,
                Options = new MobileBarcodeScanningOptions
                {
                    PossibleFormats = new List<ZXing.BarcodeFormat> { ZXing.BarcodeFormat.QR_CODE },
                    DelayBetweenContinuousScans = 5000,

                },
                AutomationId = "zxingScannerView",
                IsScanning = true,
                IsAnalyzing = true,

            };
            scanner.OnScanResult += OnScanResult;
            zScannerGrid.Children.Add(scanner);

            scannerlayout = new ZXingDefaultOverlay
            {
                HeightRequest = 500,
                WidthRequest = 500,
                AutomationId = "zxingscannerLayout",
                IsVisible = true
            };
            zScannerGrid.Children.Add(scannerlayout);
            IsScanning = true;

        }
        /// <summary>
        /// Detaches the handler and removes both views so that no more results arrive, then nulls
        /// the fields so the next CreateScanner builds fresh views. IsScanning is cleared even when
        /// no scanner exists.
        /// </summary>
        private void ReleaseScanner()
        {
            if (scanner != null)
            {
                scanner.IsAnalyzing = false;
                scanner.IsScanning = false;
                scanner.IsVisible = false;
                scanner.OnScanResult -= OnScanResult;
                scannerlayout.IsVisible = false;
                zScannerGrid.Children.Remove(scanner);
                zScannerGrid.Children.Remove(scannerlayout);
                scanner = null;
                scannerlayout = null;
            }
            IsScanning = false;
        }

        public void btnScan_Clicked(Object sender, EventArgs e)
        {
            Button b = sender as Button;
            try
            {
                b.IsEnabled = false;
                if (!IsScanning)
                {
                    CreateScanner();
                }
                else
                {
                    ReleaseScanner();
                }
            }
            finally
            {
                // Runs even if creating or releasing throws, so the button is not left disabled.
                b.IsEnabled = true;
            }
        }

        private async void OnScanResult(ZXing.Result result)
        {
            // The scan callback may arrive off the UI thread, so the alerts and browser launch are
            // run on the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                string url = string.Empty;
                if (result is null)
                    return;
                try
                {


                    var cre = result.Text;
                    var mobile = SessionManager.Instance.Session.Model.Account.UserEmail;
                    var email = SessionManager.Instance.Session.Model.Account.Mobile;
                    // The email parameter gets the account's UserEmail and the mobile parameter
                    // gets its Mobile, even though the local variable names are crossed.
                    url = cre + "&email=" + mobile + "&mobile=" + email; ;
                    // Everything before the first '=' must match the fixed validation prefix; text
                    // with no '=' is compared whole. The scanner is not released here, so scanning
                    // continues after a result.
                    if (result.Text.Split(new[] { '=' })[0] != "https://www.handbook-check.example/Qrvalidate/validate?qr")
                    {
                        await DisplayAlert("Error", "The QR code is invalid. Please scan the correct QR", "OK");
                        return;
                    }
                    await OpenInChrome(url);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.ExtractMessage(), "OK");
                }
            });
        }

        public async Task OpenInChrome(string url)
        {
            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            ReleaseScanner();
        }


        /// <summary>
        /// Ignores blank input. The code is upper-cased before it is sent, and the field is cleared
        /// only after a valid result has shown the popup.
        /// </summary>
        private async void btnValidate_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(uniqueCode.Text))
                return;
            try
            {
                var res = await this.Services.Session.GenerateCouponCode(new AppCertificateValidationRequest()
                {
                    UserEmail = SessionManager.Instance.Session.Model.Account.UserEmail,
                    CertID = uniqueCode.Text.ToUpper()
                });
                if (!res.IsValid)
                {
                    await DisplayAlert("Error", "The code you have typed is invalid. Please try again", "OK");
                    return;
                }

                await PopupNavigation.Instance.PushAsync(new Popupvalidate(), true);

                uniqueCode.Text = string.Empty;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.ExtractMessage(), "OK");
            }
        }
    }
}
