/*
 * Shows the client knowledge base by binding the page to a ClientKnowledgeBaseViewModel built from
 * an optional category and article. The page adds nothing to the base page's appearing logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRMobile.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Extensions;
using QRMobile.Data;
using QRModels;
using HtmlAgilityPack;
using QRMobile.Popups;
using Xamarin.Essentials;
using Telerik.XamarinForms.DataControls.ListView;
using QRModels.Models;
using QRMobile.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QRUtilities;
using QRMobile.Helpers;
using Telerik.XamarinForms.DataControls.ExpanderView;
using Humanizer;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientKnowledgeBasePage : ContentPageBase
    {
        ClientKnowledgeBaseViewModel viewModel;                
        /// <summary>
        /// Both arguments are optional, and an empty category or a null article is handed to the
        /// view model unchanged.
        /// </summary>
        public ClientKnowledgeBasePage(string Category = "", ArticleContainer Article = null)
        {
            InitializeComponent ();
            // The field and BindingContext hold the same view model instance.
            BindingContext = viewModel = new ClientKnowledgeBaseViewModel(Category, Article);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void expander_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
