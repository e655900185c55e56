using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ObvoRio.Services;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using QRModels.Infrastructure;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QRMobile.Views
{
    /// <summary>The app's pages: a ContentPage with the app's plugins and services at hand.</summary>
    public class ContentPageBase : ContentPage
    {
        public IQRPlugins Plugins => QR.Instance.Plugins;

        public IDataServices Services => Plugins?.Services;

        public ILoggingService Logger => Plugins?.Logger;

        /// <summary>A resource by key, from the page up to the application.</summary>
        public T FindDynamicResource<T>(string key)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e is VisualElement v && v.Resources != null && v.Resources.TryGetValue(key, out var value) && value is T found)
                    return found;
            return Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue) && appValue is T appFound ? appFound : default(T);
        }

        /// <summary>The cart (books or forms) that the page adds items to.</summary>
        public ArticleType CurrentAT { get; set; } = ArticleType.Book;

        /// <summary>Shows the number of items in the page's cart on its cart badge.</summary>
        public void UpdateBadge()
        {
            var count = Plugins?.ShoppingCart?.GetCart(CurrentAT).CartItems.Sum(i => i.Quantity) ?? 0;
            if (this.FindByName<ContentView>("cartBadgeView") is ContentView badge)
                badge.Content = count == 0 ? null : new Label { Text = count.ToString() };
        }

        /// <summary>Opens the summary of the page's cart (a tap on the cart icon).</summary>
        protected async void cartIcon_Tapped(object sender, System.EventArgs e) => await CartSummaryPage.ShowSummaryPage(Plugins.ShoppingCart.GetCart(CurrentAT));

        /// <summary>Writes to the sales team about an item (for items that cannot be bought online).</summary>
        public static async Task ContactSales(ItemInfoViewModel item)
        {
            var to = SessionManager.Instance.AccountInfo?.Configuration?.SupportEmail ?? "support@swamypublishers.example";
            await Email.ComposeAsync(new EmailMessage
            {
                Subject = $"Enquiry: {item.Model.ItemClassSlim?.Name} ({item.Model.ItemCode})",
                Body = $"Please let me know how I can buy {item.Model.ItemClassSlim?.Name}, edition {item.Model.FGEdition}.",
                To = { to }
            });
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;
            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>Shows or hides the page's busy indicator, from any thread.</summary>
        public void SetBusy(bool busy) => Device.BeginInvokeOnMainThread(() => IsBusy = busy);

        /// <summary>A toolbar item showing a FontAwesome glyph.</summary>
        protected ToolbarItem TBI(int priority, ToolbarItemOrder order, string text, string automationId, string glyph) => new ToolbarItem
        {
            Priority = priority,
            Order = order,
            Text = text,
            AutomationId = automationId,
            IconImageSource = new FontImageSource { Glyph = glyph, FontFamily = FindDynamicResource<string>("FAFamily") }
        };
    }
}
