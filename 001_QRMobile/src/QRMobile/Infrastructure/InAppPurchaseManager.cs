/*
 * Drives purchases through Plugin.InAppBilling and reports each completed one to the subscription
 * service through Report. Initialize loads the plans, asks the store for localized prices and
 * builds SubscriptionPlans, whose single SubscriptionPurchaseHandle is shared by every plan view
 * model, so every plan's Purchase command reports through the same OnPurchased callback.
 * Consumables bought in PurchaseConsumable are kept on the device as JSON under their ID and later
 * checked against their expiry by IsPurchased. Each method that uses the store calls ConnectAsync
 * first; only Initialize checks its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Plugin.InAppBilling;
using ItemType = Plugin.InAppBilling.ItemType;
using QRModels.ViewModels;
using QRTypes;
using Taltevo.CommonTypes;
using Utilities;

namespace QRMobile.Infrastructure
{
    /// <summary>
    /// In-app purchases through the store's billing: the subscription plans (from the subscription
    /// service, priced by the store) and consumables (timed access, MCQ packs, downloads). A purchase
    /// the store completes is reported to the subscription service and kept on the device.
    /// </summary>
    public class InAppPurchaseManager
    {
        /// <summary>
        /// A single shared instance created on first use of the type.
        /// </summary>
        public static InAppPurchaseManager Instance { get; } = new InAppPurchaseManager();

        /// <summary>
        /// Stays false if Initialize throws, since it is set only after Subscriptions has been
        /// built.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public SubscriptionPlans Subscriptions { get; private set; }

        /// <summary>
        /// Resolved from QR.Instance on every access rather than captured once.
        /// </summary>
        static IQRPlugins Plugins => QR.Instance.Plugins;

        /// <summary>Initializes in the background.</summary>
        public void Access()
        {
            // Starts initialization without waiting for it; callers learn it finished through
            // IsInitialized or the IAPInitialized event, and any exception is logged instead of
            // being thrown.
            Task.Run(async () =>
            {
                try { await Initialize(); }
                catch (Exception ex) { Plugins.Logger.Error(ex, ex.Message); }
            });
        }

        public async Task Initialize()
        {
            var plans = await Plugins.Services.Subscription.GetSubscriptionPlans();
            var products = new List<InAppBillingProduct>();
            // If the store cannot connect, products stays empty and every plan falls back to its
            // own PriceLocal price below; plans with no IAPRef are never sent to the store.
            if (await CrossInAppBilling.Current.ConnectAsync())
                products.AddRange(await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription,
                    plans.Where(p => !string.IsNullOrEmpty(p.IAPRef)).Select(p => p.IAPRef).ToArray()));
            // One handle is shared by all plan view models and SubscriptionPlans, so a single
            // OnPurchased assignment covers purchases of any plan.
            var handle = new SubscriptionPurchaseHandle();
            // A plan takes the store's localized price when a product with its IAPRef was
            // returned, otherwise its PriceLocal formatted as currency.
            Subscriptions = new SubscriptionPlans(plans.Select(p => new AppSchemeInfoViewModel(p)
            {
                LocalizedPrice = products.FirstOrDefault(x => x.ProductId == p.IAPRef)?.LocalizedPrice ?? p.PriceLocal.ToCurrency(),
                PurchaseHandle = handle
            }).ToList(), handle);
            // IsInitialized is set before the event fires, so handlers already see it as true.
            IsInitialized = true;
            await GlobalEventManager.Instance.Fire_IAPInitialized();
        }

        public async Task<string> PurchaseConsumable(ConsumablePurchaseData purchaseData)
        {
            try
            {
                // The connect result is ignored; a failed connection shows up as an exception from
                // PurchaseAsync.
                await CrossInAppBilling.Current.ConnectAsync();
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(purchaseData.IAPRef, ItemType.InAppPurchaseConsumable);
                // A cancelled or pending purchase returns null without reporting, storing or
                // consuming anything.
                if (purchase == null || purchase.State != PurchaseState.Purchased) return null;
                // The store's transaction ID is set before serialisation so the stored record
                // includes it.
                purchaseData.TransactionID = purchase.Id;
                // The service is told first, then the device record is written, and only then is
                // the purchase consumed; if the report or the store write throws, the method
                // leaves before ConsumePurchaseAsync.
                await Report(purchase, purchaseData.IAPRef, true, purchaseData.Expiry);
                // Stored under purchaseData.ID, which is the key GetConsumable and IsPurchased
                // must later be given.
                Plugins.Device.Store(purchaseData.ID, JsonConvert.SerializeObject(purchaseData));
                await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken);
                await GlobalEventManager.Instance.Fire_IAPConsumablePurchaseComplete(purchaseData);
                return purchase.Id;
            }
            catch (InAppBillingPurchaseException ex)
            {
                Plugins.Logger.Error(ex, ex.Message);
                Plugins.Alert.Error("Purchase", "The purchase was not completed.");
                return null;
            }
        }

        /// <summary>
        /// Wraps the local, synchronous IsPurchased check; the store is not contacted.
        /// </summary>
        public Task<bool> VerifyPurchase(string purchaseID) => Task.FromResult(IsPurchased(purchaseID));

        public ConsumablePurchaseData GetConsumable(string purchaseID)
        {
            var stored = Plugins.Device.Get(purchaseID);
            // A missing or empty stored value gives null rather than a deserialisation attempt.
            return string.IsNullOrEmpty(stored) ? null : JsonConvert.DeserializeObject<ConsumablePurchaseData>(stored);
        }

        public bool IsPurchased(string purchaseID)
        {
            var data = GetConsumable(purchaseID);
            // True only when a record exists under that ID and it is not expired.
            return data != null && !data.IsExpired();
        }

        /// <summary>Reports the store's subscription purchases to the subscription service again.</summary>
        public async Task RecoverTransactions()
        {
            await CrossInAppBilling.Current.ConnectAsync();
            // Every subscription purchase the store returns is reported, whether or not it matches
            // a loaded plan, and the subscription is refreshed once at the end.
            foreach (var purchase in await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription))
                await Report(purchase, purchase.ProductId, false, null);
            await SessionManager.Instance.RefreshSubscription();
        }

        /// <summary>Subscribes to the plan that a subscription code (bought outside the app) stands for.</summary>
        public async Task AssociateSubscription(string code)
        {
            // No exception is caught here, so a rejected code leaves the subscription unrefreshed
            // and shows no toast.
            await Plugins.Services.Subscription.SubscribeToPlanByCode(code);
            await SessionManager.Instance.RefreshSubscription();
            Plugins.Alert.LongToast("Subscription", "Your subscription has been updated");
        }

        /// <summary>
        /// Shared by consumable, subscription and restore paths; consumable decides IsConsumable
        /// and expiry gives the Days sent.
        /// </summary>
        internal static async Task Report(InAppBillingPurchase purchase, string productID, bool consumable, DateTime? expiry)
        {
            // With no signed-in account, CustomerCode and Email are sent as null.
            var account = SessionManager.Instance.AccountInfo;
            // Days rounds the time left up to whole days: an expiry 36 hours ahead is 1.5 days and
            // sends 2; one 12 hours past is -0.5, whose ceiling becomes 0, and no expiry also
            // sends 0.
            await Plugins.Services.Subscription.InAppPurchase(new IAPPaymentInfo
            {
                TransactionID = purchase.Id,
                Receipt = purchase.PurchaseToken,
                ProductID = productID,
                CustomerCode = account?.CustomerCode,
                Email = account?.EmailAddress,
                IsConsumable = consumable,
                Days = expiry.HasValue ? (int)Math.Ceiling((expiry.Value - DateTime.UtcNow).TotalDays) : 0,
                PurchaseState = purchase.State.ToString(),
                TransactionDate = purchase.TransactionDateUtc
            });
        }

        /// <summary>The plans on offer, and those above the current plan.</summary>
        public class SubscriptionPlans
        {
            public SubscriptionPlans(IList<AppSchemeInfoViewModel> plans, SubscriptionPurchaseHandle handle)
            {
                Plans = plans;
                InappPurchaseHandle = handle;
            }

            public IList<AppSchemeInfoViewModel> Plans { get; }

            public SubscriptionPurchaseHandle InappPurchaseHandle { get; }

            /// <summary>
            /// Recomputed on every read from SubscriptionManager's current scheme; when that scheme
            /// matches no plan, GetScheme returns null and all plans are listed.
            /// </summary>
            public IList<AppSchemeInfoViewModel> UpgradePlans
                => Plans.Where(p => GetScheme(SubscriptionManager.Instance.Scheme)?.CanUpgrade(p) ?? true).ToList();

            public bool UpgradePlansAvailable => UpgradePlans.Any();

            /// <summary>Nothing to do: UpgradePlans follows the current plan each time it is read.</summary>
            public void RefreshUpgradePlans() { }

            /// <summary>
            /// Returns the first plan whose model's scheme type equals schemeType, or null when
            /// none does.
            /// </summary>
            public AppSchemeInfoViewModel GetScheme(int? schemeType)
                => Plans.FirstOrDefault(p => p.Model.GetSchemeType() == schemeType);
        }

        /// <summary>Buys or restores a subscription plan through the store.</summary>
        public class SubscriptionPurchaseHandle
        {
            public SubscriptionPurchaseHandle()
            {
                // The command argument is cast to a plan view model; any other argument becomes
                // null and MakePurchase returns at once.
                Purchase = new QRDelegateCommand(o => MakePurchase(o as AppSchemeInfoViewModel));
            }

            public Action<AppSchemeInfoViewModel, PurchaseState> OnPurchased { get; set; }

            public ICommand Purchase { get; }

            /// <summary>
            /// Runs as async void from the command, so the caller cannot await it and learns the
            /// outcome only through OnPurchased.
            /// </summary>
            public async void MakePurchase(AppSchemeInfoViewModel plan)
            {
                // A null plan returns without invoking OnPurchased.
                if (plan == null) return;
                try
                {
                    await CrossInAppBilling.Current.ConnectAsync();
                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(plan.Model.IAPRef, ItemType.Subscription);
                    // Only a Purchased result is reported and refreshed; other states are passed
                    // straight to OnPurchased.
                    if (purchase?.State == PurchaseState.Purchased)
                    {
                        await Report(purchase, plan.Model.IAPRef, false, null);
                        await SessionManager.Instance.RefreshSubscription();
                    }
                    // A null purchase from the store is reported to OnPurchased as Failed.
                    OnPurchased?.Invoke(plan, purchase?.State ?? PurchaseState.Failed);
                }
                catch (InAppBillingPurchaseException ex)
                {
                    Plugins.Logger.Error(ex, ex.Message);
                    Plugins.Alert.Error("Subscription", "The purchase was not completed.");
                    // OnPurchased is also told of the failure so the caller's UI can reset.
                    OnPurchased?.Invoke(plan, PurchaseState.Failed);
                }
            }

            /// <summary>
            /// Unlike RecoverTransactions, only purchases matching one of the given plans by IAPRef
            /// are reported.
            /// </summary>
            public async Task RestorePurchases(IList<AppSchemeInfoViewModel> plans)
            {
                await CrossInAppBilling.Current.ConnectAsync();
                foreach (var purchase in await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription))
                {
                    var plan = plans.FirstOrDefault(p => p.Model.IAPRef == purchase.ProductId);
                    if (plan == null) continue;
                    await Report(purchase, purchase.ProductId, false, null);
                    // The subscription is refreshed after each matched purchase, and OnPurchased
                    // is raised once per match with Restored.
                    await SessionManager.Instance.RefreshSubscription();
                    OnPurchased?.Invoke(plan, PurchaseState.Restored);
                }
            }
        }
    }
}
