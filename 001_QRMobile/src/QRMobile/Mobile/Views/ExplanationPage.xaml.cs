/*
 * Shows caller-supplied HTML in the page's web view; InitializeComponent must run first so that
 * HtmlWebView exists.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExplanationPage : ContentPageBase
    {
        public ExplanationPage(string htmlContent)
        {
            InitializeComponent();
            HtmlWebView.Source = new HtmlWebViewSource { Html = htmlContent }; 
        }
    }
}
