/*
 * Shows the FAQ HTML, read from the app's string resources, in a web view.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRMobile.ViewModels;
using QRMobile.Properties;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQPage : ContentPageBase
    {
		public FAQPage()
		{
            // InitializeComponent must run first, because faqView is created from the XAML.
            InitializeComponent();
            // Changing the FAQ text means editing this resource string, not this code.
            faqView.Source = new HtmlWebViewSource { Html = QRMobile.Properties.Resources.TaltevoAppFAQ };

        }
        private IList<FAQViewModel> VM { get; set; }

        public class FAQViewModel : BaseViewModelX
        {
            public string question { get; set; }
            public IList<FAQAnswer> answers { get; set; }
        }

        public class FAQAnswer
        {
            public string answer { get; set; }
        }
    }
}
