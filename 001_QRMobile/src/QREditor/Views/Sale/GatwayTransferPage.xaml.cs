/*
 * Runs a cart checkout in a modal page. The constructor saves the carts, then starts payment on a
 * background task. If the payment needs no further processing, the page pops itself and reports
 * success. Otherwise it shows the returned HTML in the web view and waits for a navigation whose
 * URL marks the outcome. A payment exception pops the page and reports failure.
 */
using Xamarin.Essentials;
using ObvoRio.ViewModels;
using QRModels.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GatewayTransferPage : ContentPage
    {
        /// <summary>
        /// Status is "success", "cancelled", "failure" (payment exception, null result) or "failed"
        /// (gateway URL).
        /// </summary>
        public Action<string, QRModels.Services.SaleResult> OnCompleted { get; set; }

        private CartSummaryViewModel Summary { get; set; }
        /// <summary>
        /// Stored here so Webview_Navigated can hand the same result to OnCompleted later.
        /// </summary>
        private QRModels.Services.SaleResult Result { get; set; }

        public GatewayTransferPage(CartSummaryViewModel summary)
        {
            InitializeComponent();
            Summary = summary;
            var processing = QRMobile.Properties.Resources.order;
            IsBusy = true;
            // Subscribed before any HTML is loaded, so the first gateway navigation is seen.
            webview.Navigated += Webview_Navigated;
            QR.Instance.Plugins.ShoppingCart.PersistCarts();
            var task = Task.Factory.StartNew(async () =>
            {
                try
                {
                    var info = await Summary.ProceedToPayment();
                    Result = info.Result;
                    // Page and web view changes are made on the main thread.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (!info.RequiresProcessing)
                        {
                            await Shell.Current.Navigation.PopModalAsync();
                            OnCompleted?.Invoke("success", info.Result);
                            return;
                        }

                        view.IsVisible = false;
                        webview.IsVisible = true;
                        // The gateway's response HTML is loaded directly; its redirects then fire
                        // Webview_Navigated.
                        webview.Source = new HtmlWebViewSource { Html = info.ResponseString };
                        IsBusy = false;
                    });
                }
                catch (Exception ex)
                {
                    QR.Instance.Logger.Error(ex, ex.Message);
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.Navigation.PopModalAsync();
                        OnCompleted?.Invoke("failure", null);
                    });
                }
                finally
                {
                    IsBusy = false;
                }
            });
           
        }

        private async void Webview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            QR.Instance.Logger.Info($" Gateway Page Navigated to {e.Url}");

            // A case-insensitive substring match anywhere in the URL. "success" is checked first,
            // so a URL containing both "failure" and "cancelled" reports "cancelled".
            if (e.Url.ToLower().Contains("success") || e.Url.ToLower().Contains("failure") || e.Url.ToLower().Contains("cancelled"))
            {
                var isSuccess = e.Url.ToLower().Contains("success");
                var isCancelled = e.Url.ToLower().Contains("cancelled");
                // Pops only when this page is first on the modal stack.
                if (Shell.Current.Navigation.ModalStack.FirstOrDefault() == this)
                {
                    await Shell.Current.Navigation.PopModalAsync();
                }

                OnCompleted?.Invoke(isSuccess ? "success" : isCancelled ? "cancelled" : "failed", Result);
            }
        }
    }
}
