/*
 * Holds the display data for one subscription or licence entry and restores store purchases from
 * the page. Each entry carries either an app subscription or a licence, and its expiry and source
 * text are derived from whichever one is present. Restoring first initializes the purchase manager
 * if needed and then restores against the known plans. A callback from that restore shows a toast
 * and pops the page, after which the page context is set again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Humanizer;
using Plugin.InAppBilling;
using QRCoreBL.Domain;
using QRMobile.Infrastructure;
using QRMobile.ViewModels;
using ObvoRio.ViewModels;
using ObvoRio.ViewModels.Bi;
using ObvoRio.ViewModels.Orders;
using static ObvoRio.ViewModels.QR;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static QRMobile.Infrastructure.InAppPurchaseManager;

namespace QRMobile.Views;

public partial class SubscriptionPage : ContentPageBase
{
    public class SubscriptionModel : BaseViewModelX
    {
        public string Name { get; set; }

        public string Description
        {
            get => Subscription?.Description;
        }

        public AppSubscription Subscription { get; set; }

        public LicenceInfo MellelixLicence { get; set; }

        public bool IsMellelixSuiteLicence => MellelixLicence != null;


        public short Scheme { get; set; }

        public string PlanName { get; set; }

        public IList<FeatureAccessDetail> Features { get; set; }

        public AppSchemeInfoViewModel Price { get; set; }

        public string LocalizedPrice { get; set; }

        public string Expiry
        {
            get
            {
                // A licence takes priority even when its Expiry is null, so the result is null
                // rather than the subscription end date. The subscription end is used only when
                // there is no licence.
                return MellelixLicence != null
                    ? MellelixLicence.Expiry?.Humanize()
                    : Subscription?.EndUTC?.Humanize();
            }
        }


        public string Source
        {
            get
            {
                // The platform is stored as an int and compared with cast enum values. A null
                // subscription or any other platform value falls to the default label.
                return Subscription?.Platform switch
                {
                    (int)Platform.AppStore => "App Store",
                    (int)Platform.PlayStore => "Google Play Store",
                    _ => "Brivetro Publishers"
                };
            }
        }

        public string Period { get; set; } = "Annual";
    }

    async void OnSubscriptionRestored(AppSchemeInfoViewModel vm, PurchaseState state)
    {
        try
        {
            QR.Instance.Alert.ShortToast("Refreshing", "Refreshing Subscription");
            VM.IsBusy = true;
            // IsBusy is cleared in finally, so the page is not left busy if the pop throws.
            await Shell.Current.Navigation.PopAsync();
        }
        finally
        {
            VM.IsBusy = false;
        }
    }

    async void RestorePurchases(object sender, EventArgs e)
    {
        try
        {
            // Refresh in-app purchases, since we might have purchase something using web service, after we purcahsed this last.
            if (!Infrastructure.InAppPurchaseManager.Instance.IsInitialized) await Infrastructure.InAppPurchaseManager.Instance.Initialize();


            // When no plans are loaded, no restore is attempted and SetContext is not called.
            if (Infrastructure.InAppPurchaseManager.Instance.Subscriptions?.Plans.Any() == true)
            {
                VM.IsBusy = true;

                await new Infrastructure.InAppPurchaseManager.SubscriptionPurchaseHandle()
                {
                    OnPurchased = OnSubscriptionRestored
                }.RestorePurchases(Infrastructure.InAppPurchaseManager.Instance.Subscriptions.Plans);

                SetContext();
            }
        }
        catch (Exception)
        {
            QR.Instance.Alert.Error("Error", "Unable to restore purchases");
        }
        finally
        {
            VM.IsBusy = false;
        }
    }
}
