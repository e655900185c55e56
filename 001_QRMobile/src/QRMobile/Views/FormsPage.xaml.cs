/*
 * Shows a list of fillable forms fetched from the service and lets the user open one, holding back
 * forms whose scheme lies beyond the current subscription plan. The page's constructor sets a
 * FormsList as binding context, then starts a background task that waits a second and runs
 * RefreshCommand. Refresh loads the forms and wraps each with its scheme and an access flag.
 * SelectCommand either opens the chosen form in a FillableFormPage through Shell navigation or
 * offers a purchase of the form's plan.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QRCore.Constants;
using QRMobile.Sqlite;
using QRMobile.ViewModels;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.Types;
using Serilog;
using QRModels;
using Xamarin.Forms;
using QRModels.ViewModels;
using ObvoRio.Infrastructure;

namespace QRMobile.Views{
    public partial class FormsPage : ContentPageBase
    {
        public class FormsList : BaseViewModelX
        {
            private ObservableCollection<FormVM> _forms;
            public ObservableCollection<FormVM> Forms 
            { 
                get => _forms;
                // Refresh swaps in a whole new collection through this setter instead of editing
                // the existing one.
                set => SetProperty<ObservableCollection<FormVM>>(ref _forms, value);
            }

            public ICommand RefreshCommand { get; set; }
            public ICommand SelectCommand { get; set; }
            public class FormVM : BaseViewModelX
            {
                public FillableForm Form { get; set; }
                public ObvoRio.ViewModels.AppSchemeInfoViewModel Scheme { get; set; }

                public bool IsAccessible { get; set; }
            }

            public FormsList()
            {
                RefreshCommand = new QRDelegateCommand(async o =>
                {
                    // IsBusy is cleared in finally, so a failed fetch is logged and still ends the
                    // busy state, while Forms keeps its previous contents.
                    IsBusy = true;
                    try
                    {
                        var forms = await Services.OMS.GetFillableForms();
                        // The current plan is looked up once per refresh, outside the projection,
                        // so every form is compared with the same plan.
                        var currentPlan = QRMobile.Infrastructure.InAppPurchaseManager.Instance.Subscriptions.GetScheme((int)QRModels.ViewModels.SubscriptionManager.Instance.Scheme);
                        Forms = new ObservableCollection<FormVM>(
                            forms
                            .Select(f =>
                            {
                                var scheme = QRMobile.Infrastructure.InAppPurchaseManager.Instance.Subscriptions.GetScheme(f.AppScheme);
                                // A form counts as accessible exactly when CanUpgrade from the
                                // current plan to its scheme returns false.
                                var isAccessible = !currentPlan.CanUpgrade(scheme);
                                return new FormVM() { Form = f, Scheme = scheme, IsAccessible = isAccessible };
                            }
                            ));
                    }
                    catch (Exception e) { Logger.Error(e, e.Message); }
                    finally { IsBusy = false; }
                });
                SelectCommand = new QRDelegateCommand (async o =>{
                    // Any parameter that is not a FormVM is ignored.
                    if(o is FormVM form)
                    {
                        if(form.Form.AppScheme != null)
                        {
                            var planToUpgrade = form.Scheme;
                            // The plan is read again at selection time instead of using
                            // IsAccessible, so a subscription change made since the last refresh
                            // is taken into account.
                            var currentPlan = QRMobile.Infrastructure.InAppPurchaseManager.Instance.Subscriptions.GetScheme((int)QRModels.ViewModels.SubscriptionManager.Instance.Scheme);
                            if(currentPlan.CanUpgrade(planToUpgrade))
                            {
                               var upgrade = await Plugins.Alert.Confirm("Confirm",$"To download this form, an upgrade to {planToUpgrade.PlanName} Plan is required. Would you like to upgrade now?", "Yes", "Later");    
                                if(upgrade)
                                {
                                   // No page is opened after the purchase call, so the user has to
                                   // select the form again.
                                   QRMobile.Infrastructure.InAppPurchaseManager.Instance.Subscriptions.InappPurchaseHandle.MakePurchase(planToUpgrade);
                                }                            
                            }
                            else
                            {
                                FillableFormPage newPage = new FillableFormPage(form.Form);
                                await Shell.Current.Navigation.PushAsync(newPage);
                            }
                        }
                        else
                        {
                            // Forms with no AppScheme open without any plan check.
                            FillableFormPage newPage = new FillableFormPage(form.Form);
                            await Shell.Current.Navigation.PushAsync(newPage);
                        }
                    }
                });
            }
        }

        public FormsPage()
        {
            InitializeComponent();
            var vm = new FormsList();
            BindingContext = vm;
            // The refresh runs off the UI thread after a fixed one-second wait, and nothing awaits
            // its result.
            Task.Factory.StartNew(() =>
                    {
                        Task.Delay(1000).Wait();
                        vm.RefreshCommand.Execute(null);
                        });

        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }


    }
}
