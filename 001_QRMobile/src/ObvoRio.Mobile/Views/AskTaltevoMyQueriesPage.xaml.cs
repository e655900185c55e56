/*
 * Shows the signed-in customer's list of queries and lets the user post a new one or open an
 * existing one. The constructor runs a search with criteria built from the session's customer
 * code, and it runs the search again whenever in-app purchases finish initializing. Each time the
 * view model's items change, every item gets a selection command and the busy indicator is
 * cleared. Choosing an item loads its content from the service. The full reply is opened only when
 * it has a receipt or a matching purchase; otherwise the page opens with just the query.
 */
using QRModels.ViewModels;
using QRTypes;
using ObvoRio.Infrastructure;
using ObvoRio.Infrastructure.WebServices;
using ObvoRio.ViewModels;
using QRMobile.Infrastructure;
using Serilog;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskTaltevoMyQueriesPage : ContentPageBase
    {
        TeldaLiaSearchVM VM { get; set; } = new TeldaLiaSearchVM();
        /// <summary>
        /// The initializer reads the session's account info when the page is built, so an account
        /// must already be loaded at that point.
        /// </summary>
        public ClarificationSearchCriteria Criteria { get; set; } = new ClarificationSearchCriteria { 
            CustomerCode = SessionManager.Instance.AccountInfo.CustomerCode 
        };

        public AskTaltevoMyQueriesPage()
        {
            InitializeComponent();
            GlobalEventManager.Instance.OnIAPInitialized += Instance_OnIAPInitialized;
            // Busy is set before the first search and is cleared only in VM_OnItemsChanged.
            IsBusy = true;
            VM.OnItemsChanged += VM_OnItemsChanged;
            BindingContext = VM;
            // The handlers are subscribed before this first search, so its results reach
            // VM_OnItemsChanged.
            VM.SearchCommand.Execute(Criteria);
        }

        private void Instance_OnIAPInitialized()
        {
            // Searching again after purchases initialize lets purchase state be checked against
            // fresh items.
            VM.SearchCommand.Execute(Criteria);
        }

        private void VM_OnItemsChanged()
        {
            // attach item delegates
            foreach (TeldaLiaQuery item in VM.Items)
            {
                // Each new item set replaces its commands, so every listed item routes taps to
                // OnSelected.
                item.SelectedCommand = new QRDelegateCommand(OnSelected);
            }

            // The busy flag is set through the main thread, whichever thread raises the event.
            MainThread.InvokeOnMainThreadAsync(() => { IsBusy = false; });
        }

        private async void ask_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Without an enabled subscription, the user can only go to the subscription page
                // or cancel, and both paths return.
                if(!QRModels.ViewModels.SubscriptionManager.Instance.AskTaltevo.IsEnabled)
                {
                    if(await QR.Instance.Alert.Confirm("Upgrade Required", "You nust subscribe to a plan to post a query in Ask Taltevo. Would you like to upgrade now?", "Yes", "No, Later"))
                    {
                        SubscriptionPage page = new SubscriptionPage();
                        await Shell.Current.Navigation.PushAsync(page);
                        return;
                    }
                    return;
                }

                (bool, string) availablity = await CheckTeldaLiaServiceAvailablity();
                // The first tuple item is the availability flag and the second is the message
                // shown to the user.
                if(!availablity.Item1)
                {
                    QR.Instance.Alert.Error("Service Unavailable", availablity.Item2);
                    return;
                }

                AskTaltevoQueryPage page2 = new AskTaltevoQueryPage();
                await Shell.Current.Navigation.PushAsync(page2);
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
                QR.Instance.Alert.Error("Error", ex.Message);
            }
        }

        private async Task<(bool, string)> CheckTeldaLiaServiceAvailablity()
        {
            try
            {
                return await QR.Instance.Plugins.Services.TeldaLia.IsServiceAvailable();
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
                // Any exception counts as unavailable, and the error dialog then shows an empty
                // message.
                return (false, string.Empty);
            }
        }

        private async void OnSelected(object o)
        {
            try
            {
                // A null or non-query argument, such as an empty selection, skips all work, but
                // finally still clears busy.
                TeldaLiaQuery item = o as TeldaLiaQuery;
                IsBusy = true;

                if (item != null)
                {
                    ClarificationContent content = await Services.TeldaLia.GetContent(item.Model.TicketNo);

                    ContentPage page = null;
                    // The product id joins the customer code and ticket number, for example
                    // customer C1 and ticket 42 give TELDALIA-C1-42.
                    string productId = $"TELDALIA-{item.Model.CustomerCode}-{item.Model.TicketNo}";
                    // The default page shows only the query, so locked replies still open with the
                    // question alone.
                    page = new AskTaltevoContentPage(item.Model.TicketNo, content.Query);

                    if (item.Model.Status == ClarificationStatus.ReadyForCustomerReply)
                    {
                        bool isPurchased = InAppPurchaseManager.Instance.IsPurchased(productId);
                        // Either a receipt id from the server or a local purchase of the product
                        // id unlocks the full content.
                        if (item.Model.ReceiptID.HasValue || isPurchased)
                        {
                            page = new AskTaltevoContentPage(item.Model.TicketNo, content);
                        }
                        else
                        {
                            QR.Instance.Alert.Error("Information", "Your query has been answered. Kindly login to our website and to pay for the query and view our reply.");
                        }
                    }
                    else if(item.Model.Status == ClarificationStatus.ApprovedForReply)
                    {
                        // This status shows a notice, and the query-only page is still pushed
                        // afterwards.
                        QR.Instance.Alert.Error("Information", "Your query has been approved for reply. Kindly check your email for more details.");
                    }
                    if (page != null)
                        await Shell.Current.Navigation.PushAsync(page);
                }
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
                QR.Instance.Alert.LongToast("Error", ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first selected item is used, and an emptied selection passes null.
            OnSelected(e.CurrentSelection.Count > 0 ? e.CurrentSelection[0] : null);
        }
    }
}
