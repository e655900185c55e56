/*
 * Shows a ticket's query text or formatted reply in a web view and handles every link tap itself.
 * Plain query text is HTML-encoded and wrapped in a styled div. Reply HTML is parsed and its
 * anchors are passed through ContentProcessor before display. Each tap is cancelled in the web
 * view. Links whose URL contains "/index/title/" run an item search and open an item page. Any
 * other link goes to an EntityContent page, which is pushed onto the Shell stack only if it loads
 * the URL.
 */
using HtmlAgilityPack;
using QRModels.ViewModels;
using QRTypes;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Linq;
using System.Net;
using Types;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskTaltevoContentPage : ContentPage
    {
        #region CONSTRUCTOR
        public AskTaltevoContentPage(string ticketNo, string teldaLiaContent)
        {
            InitializeComponent();
            Title = "Query - " + ticketNo;
            // Encoding first stops markup in the query from rendering, and each newline then
            // becomes two line breaks; only Environment.NewLine is replaced, so other line-ending
            // forms stay as they are.
            teldaLiaContent = "<div style='font-size:1.1em; font-family:helvitica; padding:5px'>" + WebUtility.HtmlEncode(teldaLiaContent).Replace(Environment.NewLine, "<br/><br/>") + "</div>";

            try
            {
                //! Set content to webview
                content.Source = new HtmlWebViewSource
                {
                    Html = teldaLiaContent,
                };
                content.Navigating += Content_Navigating;
            }
            catch (Exception e1)
            {
                QR.Instance.Logger.Error(e1, e1.Message);
            }
        }

        private async void Content_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Cancelling every navigation keeps the ticket content on screen; the target is opened
            // as a separate page instead.
            e.Cancel = true;

            string url = e.Url;

            try
            {
                if (e.Url.ToLower().Contains("/index/title/"))
                {
                    string[] parts = e.Url.Split('/');
                    // Example: a URL ending "/index/title/ABC-2" gives item code "ABC" and edition
                    // "2"; a last segment without a hyphen makes catInfo[1] throw, which the catch
                    // below logs at debug level.
                    var catInfo = parts[parts.Length - 1].Split('-');
                    ItemSearchCriteria2 iSearchCri = new()
                    {
                        ItemCode = catInfo[0],
                        FGEdition = catInfo[1]
                    };
                    SearchResult<ItemInfoSlim> fullList = await QR.Instance.Plugins.Services.Items.Search(iSearchCri);
                    if (fullList.Result.Any())
                    {
                        // Single throws when no result, or more than one, matches both code and
                        // edition, so no page opens and the exception is logged below.
                        ItemInfoPage iip = new(new ItemInfoViewModel(fullList.Result.Single(r => r.ItemClassSlim.Code == catInfo[0] && r.FGEdition == catInfo[1])));
                        await Shell.Current.Navigation.PushAsync(iip);
                    }
                }
                else
                {
                    EntityContent eContent = new(useModals: true);

                    // The page is pushed only when GoToUrl reports success.
                    if (await eContent.GoToUrl(url, ContentAction.AskTaltevo))
                    {
                        await Shell.Current.Navigation.PushAsync(eContent, true);
                    }
                }
            }
            catch (Exception e1)
            {
                QR.Instance.Logger.Debug(e1.ToString());
            }
        }

        public AskTaltevoContentPage(string ticketNo, ClarificationContent teldaLiaContent)
        {
            InitializeComponent();
            Title = "Reply - " + ticketNo;

            try
            {
                HtmlDocument htmlSnippet = new HtmlDocument();
                htmlSnippet.LoadHtml(teldaLiaContent.FormattedReplyHTML);

                // The parsed snippet is serialized back with OuterHtml after this pass, so any
                // changes made to its anchors here are what the web view shows.
                ContentProcessor.RefactorAnchorTags(htmlSnippet, null, null);

                content.Navigating += Content_Navigating;
                content.Navigated += Content_Navigated;

                //! Set content to webview
                content.Source = new HtmlWebViewSource
                {
                    Html = htmlSnippet.DocumentNode.OuterHtml
                };
            }
            catch (Exception e1)
            {
                QR.Instance.Logger.Error(e1, e1.Message);
            }
        }

        private void Content_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }
        #endregion
    }
}
