/*
 * Builds a tabbed page for one subject. The constructor binds the subject and stores the rule
 * type. When consumable purchases are enabled and the subject can be bought but is not yet
 * accessible, it shows a picker that runs a store purchase behind a waiting modal. The first
 * Appearing event fills each tab with a view, disables tabs whose subject count is zero, removes
 * the disabled tabs and refreshes list views. IsBusy stays true from construction until that pass
 * ends, and only then is inited set.
 */
using OMTypes;
using Plugins;
using QRMobile.Data;
using QRMobile.Services;
using QRMobile.ViewModels;
using QRModels;
using QRUtilities;
using ObvoRio.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RulesEntityGroupPage : ContentPageBase
    {
        /// <summary>
        /// Set true only at the end of the first Appearing pass; checked so later appearances do
        /// not rebuild the tabs.
        /// </summary>
        bool inited = false;
        SubjectInfoViewModel subject { get; set; }
        /// <summary>
        /// Chosen by the caller: it picks the view for the main rules tab and is the Entity value
        /// in the rules, notification and readers forum tab contexts.
        /// </summary>
        OMTypes.RuleType RType { get; set; }
        public RulesEntityGroupPage(SubjectInfoViewModel subject, OMTypes.RuleType ruleType)
        {
            InitializeComponent();
            this.BindingContext = subject;
            this.subject = subject;
            RType = ruleType;
            Appearing += RulesEntityGroupPage_Appearing;
            // Cleared only inside the Appearing handler once the tabs are built.
            IsBusy = true;

            if (Plugins.GetEnvConfig().EnableIAPConsumables)
            {
                if (subject.CanPurchaseAccess && !subject.IsAccessible)
                {
                    // The picker lists the subject's access purchase options; the first callback
                    // buys the chosen option, the second clears and hides the picker.
                    choiceView.Content = new ChoicePickerView("Purchase Access -" + subject.Name, subject.IAPRefAccess, async (choice) =>
                    {
                        var purchaseActivity = new ActivityModal() { Title = "Awaiting response from Store,  Please Wait..." };
                        try
                        {
                            // AccessDays sets the expiry from the current UTC time, e.g. a 30-day
                            // option gives an expiry 30 days after the purchase call.
                            var iapChoice = choice as IAPData;
                            Plugins.Logger.Info("Proceeding to purchase (from subject view)- Purchase ID - " + subject.EntityAccessPurchaseID);
                            await Shell.Current.Navigation.PushModalAsync(purchaseActivity);
                            await Plugins.PurchaseConsumable(new QRTypes.ConsumablePurchaseData()
                            {
                                IAPRef = iapChoice.IAPRef,
                                Entity = subject.ForEntity,
                                Expiry = DateTime.UtcNow.AddDays(iapChoice.AccessDays),
                                ID = subject.EntityAccessPurchaseID,
                                Title = subject.Name.ToUpper()
                            });
                        }
                        catch (Exception ex)
                        {
                            Plugins.Logger.Info("Error during purchase (from subject view)- Purchase ID - " + subject.EntityAccessPurchaseID);
                        }
                        finally
                        {
                            // Runs after success or failure, closing the waiting modal and
                            // clearing the picker content.
                            await Shell.Current.Navigation.PopModalAsync();
                            choiceView.Content = null;
                        }

                    }, () =>
                    {
                        choiceView.Content = null;
                        choiceView.IsVisible = false;
                    });
                    choiceView.IsVisible = true;
                }
            }
        }
        async void RulesEntityGroupPage_Appearing(object sender, EventArgs e)
        {
            if (!inited)
            {
                // Before a fixed cutoff day this informational alert appears on each first
                // appearance of a new page; after that day it never shows.
                if (DateTime.UtcNow.Date < new DateTime(2020, 08, 01))
                {
                    ObvoRio.ViewModels.QR.Instance.Alert.Error("Information", $"This item will be made available as an In-app purchase from 1-Aug-2020. We thank you for your patience!." );
                }
                // StartNew is given an async lambda, so awaiting it waits only until that lambda
                // reaches its first await; the handler can return before the tabs are built, which
                // is why inited and IsBusy are set inside.
                await Task.Factory.StartNew(async () =>
                {
                    await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
                    {

                        var factory = new EntityViewFactory();
                        var ruleView = factory.GetView(subject, RType);
                        hRules.Content = ruleView;
                        // Each tab's binding context is an anonymous object giving the entity type
                        // and the rule type it shows.
                        hRules.BindingContext = new { Type = OMTypes.EntityType.Rule, Entity = RType };

                        hSchedules.Content = factory.GetView(subject, OMTypes.RuleType.Schedules);
                        hSchedules.BindingContext = new { Type = OMTypes.EntityType.Rule, Entity = OMTypes.RuleType.Schedules };
                        // Each tab below is enabled only when the subject's matching total is
                        // above zero, e.g. a TotalScheduleCount of 0 disables the schedules tab,
                        // which the loop then removes.
                        hSchedules.IsEnabled = subject.Count.TotalScheduleCount > 0;

                        hForms.Content = factory.GetView(subject, OMTypes.RuleType.Forms);
                        hForms.BindingContext = new { Type = OMTypes.EntityType.Rule, Entity = OMTypes.RuleType.Forms };
                        hForms.IsEnabled = subject.Count.TotalFormsCount > 0;

                        hTables.Content = factory.GetView(subject, OMTypes.RuleType.Table);
                        hTables.BindingContext = new { Type = OMTypes.EntityType.Rule, Entity = OMTypes.RuleType.Table };
                        hTables.IsEnabled = subject.Count.TotalTablesCount > 0;

                        hIllustrations.Content = factory.GetView(subject, OMTypes.RuleType.Illustration);
                        hIllustrations.BindingContext = new { Type = OMTypes.EntityType.Rule, Entity = OMTypes.RuleType.Illustration };
                        hIllustrations.IsEnabled = subject.Count.TotalIllustrationCount > 0;


                        hAppendix.Content = factory.GetView(subject, OMTypes.RuleType.Appendix);
                        hAppendix.BindingContext = new { Type = OMTypes.EntityType.Rule, Entity = OMTypes.RuleType.Appendix };
                        hAppendix.IsEnabled = subject.Count.TotalAppendixCount > 0;

                        hAnnex.Content = factory.GetView(subject, OMTypes.RuleType.Annexure);
                        hAnnex.BindingContext = new { Type = OMTypes.EntityType.Rule, Entity = OMTypes.RuleType.Annexure };
                        hAnnex.IsEnabled = subject.Count.TotalAnnexureCount > 0;

                        hNotif.Content = new GSRView(subject);
                        hNotif.BindingContext = new { Type = OMTypes.EntityType.Notification, Entity = RType };

                        hRF.Content = new RFView(subject);
                        hRF.BindingContext = new { Type = OMTypes.EntityType.ReadersForum, Entity = RType };
                        // Always disabled here, so the loop removes it if it is one of
                        // ruleEntityTab's items.
                        hRF.IsEnabled = false;
                        // Iterates a ToList copy so removing items does not alter the collection
                        // being enumerated; each item, removed or not, is refreshed when its
                        // content is either list view type.
                        foreach (var it in ruleEntityTab.Items.ToList())
                        {
                            if (!it.IsEnabled)
                                ruleEntityTab.Items.Remove(it);
                            (it.Content as EntityListView2)?.Refresh();
                            (it.Content as EntityListView)?.Refresh();
                        }

                        // Waits two seconds on this main-thread flow before marking the page
                        // initialised and clearing the busy indicator.
                        await Task.Delay(2000);

                        inited = true;
                        IsBusy = false;
                    });
                });
            }
        }
        void View_OnDataLoaded()
        {

        }

    }
}
