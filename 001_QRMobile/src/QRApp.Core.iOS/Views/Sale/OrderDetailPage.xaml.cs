/*
 * Supplies, within the order detail page, a data template whose content is a payment summary view.
 */
namespace QRMobile.Views
{
    using QRMobile.Models;
    using QRMobile.Utilities;
    using QRMobile.ViewModels;
    using QRModels;
    using Serilog;
    using Telerik.XamarinForms.Input;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public partial class OrderDetailPage : ContentPageBase
    {
        private static DataTemplate CreatePaymentSummaryTemplate()
        {
            // The lambda runs on each content creation, so every use gets its own view instead of
            // sharing one.
            return new DataTemplate(() => new PaymentSummaryView());
        }
    }
}
