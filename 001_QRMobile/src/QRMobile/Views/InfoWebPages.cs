using QRModels.ViewModels;
using Xamarin.Forms;

namespace QRMobile.Views
{
    /// <summary>The app's terms and conditions.</summary>
    public class TermsPage : ContentPage
    {
        public TermsPage()
        {
            Title = "Terms and Conditions";
            Content = new WebView { Source = QREnvironment.Rebase("https://content.publisher.example/Content/web2/app/TermsAndConditions.html") };
        }
    }

    /// <summary>India Post's tracking page; the tracking number is on the clipboard.</summary>
    public class IndiaPostTrackingPage : ContentPage
    {
        public IndiaPostTrackingPage()
        {
            Title = "Track with India Post";
            Content = new WebView { Source = "https://www.indiapost.gov.in/_layouts/15/dop.portal.tracking/trackconsignment.aspx" };
        }
    }
}

namespace QRMobile.Views.Cloudbooks
{
    /// <summary>Shown while an e-book is being opened.</summary>
    public class CBLoadingPage : ContentPage
    {
        public CBLoadingPage()
        {
            Title = "Opening";
            Content = new StackLayout { Children = { new ActivityIndicator { IsRunning = true }, new Label { Text = "Opening the e-book..." } } };
        }
    }
}
