/*
 * Shows a searchable item list that is created only once the session is authenticated: the VM
 * setter binds the view model, the binding change runs its search, and each item change gives
 * every item an add-to-cart command. Derived pages supply the view model by overriding GetVM.
 * Config starts empty, then is filled by a background fetch and replaced on each account refresh.
 * IsBusy is set in the constructor and cleared by authentication, a finished search or an item
 * change.
 */
using Plugin.Badge.Abstractions;
using QRModels.ViewModels;
using QRMobile.CustomControls;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using CalroVex.Models;
using Taltevo.CommonTypes;
using System;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemsStorePage : ContentPageBase
    {
        IContentSearchVM _VM;
        public IContentSearchVM VM
        {
            get => _VM;
            set
            {
                _VM = value;
                if (_VM != null)
                    _VM.OnItemsChanged += VM_OnItemsChanged;
                // BindingContext is assigned after the subscription because it raises
                // BindingContextChanged, whose handler starts the search, so results cannot arrive
                // before OnItemsChanged is handled.
                this.BindingContext = _VM;
            }
        }
        public ConfigurationInfo Config
        {
            get => _Config;
            set => SetProperty(ref _Config, value);
        }

        /// <summary>
        /// An empty instance gives bindings a non-null object until the fetch or an account refresh
        /// replaces it.
        /// </summary>
        ConfigurationInfo _Config = new ConfigurationInfo();

        public ItemsStorePage()
        {
            InitializeComponent();
            GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
            // The fetch is started and not awaited, so the constructor returns at once and Config
            // is set whenever the call completes.
            System.Threading.Tasks.Task.Factory.StartNew(async () =>
            {
                Config = await Services.Utils.GetConfiguration();
            });

            GlobalEventManager.Instance.OnAccountRefreshed += Instance_OnAccountRefreshed;
            this.Appearing += ItemsStorePage_Appearing;
            this.BindingContextChanged += BookStorePage_BindingContextChanged;
            IsBusy = true;
        }

        private void Instance_OnAccountRefreshed()
        {
            Config = SessionManager.Instance.AccountInfo.Configuration;
        }

        private void ItemsStorePage_Appearing(object sender, EventArgs e)
        {
            if (VM != null)
                return; //Load data only one time, that too after authentication.

            if (SessionManager.Instance.IsAuthenticated)
            {
                VM = GetVM();
            }
        }

        private void Instance_OnAuthenticated(AppSessionInfoModel obj)
        {
            VM = GetVM();
            IsBusy = false;
        }

        /// <summary>
        /// The base returns null, so unless a derived page overrides this, VM stays null and no
        /// search ever runs.
        /// </summary>
        protected virtual IContentSearchVM GetVM()
        {
            return null;
        }

        private void BookStorePage_BindingContextChanged(object sender, EventArgs e)
        {
            if (VM == null)
                return;

            try
            {
                // A failing search is logged, not rethrown, and the finally block clears IsBusy
                // either way.
                VM?.SearchCommand.Execute(null);
            }
            catch (Exception ex) { QR.Instance.Logger.Error(ex, ex.Message); }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void VM_OnItemsChanged()
        {
            foreach (var item in VM.GetItems<ItemInfoViewModel>())
            {
                // Each item change gives every item a new command bound to this page, replacing
                // any earlier one.
                item.AddToCartCommand = new QRDelegateCommand(OnAddToCart);
            }

            await MainThread.InvokeOnMainThreadAsync(() => { this.IsBusy = false; });
        }
        private void OnAddToCart(object item)
        {
            var itemInfoVM = item as ItemInfoViewModel;
            // After the model is added to the cart for CurrentAT, the badge and the item's
            // properties are refreshed so bound views show the new cart state.
            QR.Instance.Plugins.ShoppingCart.GetCart(CurrentAT).AddItem(itemInfoVM.Model);
            UpdateBadge();
            itemInfoVM.RefreshProperties();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            emptyView.Initialize();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with Initialize in OnAppearing, so emptyView is set up only while the page is
            // shown.
            emptyView.Uninitialize();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Clears the whole cart for CurrentAT; the badge is not updated here.
            QR.Instance.Plugins.ShoppingCart.GetCart(CurrentAT).Clear();
        }
    }
}
