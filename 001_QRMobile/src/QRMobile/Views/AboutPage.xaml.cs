/*
 * Displays app-bundled HTML in a web view, logs an entry line with the page title when the page
 * appears, and forwards the button click to a platform rating service.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using QRMobile.ViewModels;
using ObvoRio.ViewModels;
namespace QRMobile.Views
{
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        public class AboutUs : BaseViewModelX
        {
            public string About { get; set; }
        }
        public AboutPage()
        {
            InitializeComponent();
            aboutView.Source = new HtmlWebViewSource() { Html = Properties.Resources.AppAbout };
        }
		private void HomePage_Appearing(object sender, EventArgs e)
		{
			 QR.Instance.Logger.Info(Title + "-Entry");
		}
        private void Button_Clicked(object sender, EventArgs e)
        {
            // DependencyService resolves whichever IAppRating implementation the platform project
            // registered, so rating behaviour differs per platform.
            DependencyService.Get<Infrastructure.IAppRating>().RateApp();
        }
    }
}
