/*
 * Shows a PDF in a Telerik viewer page, built from a local file path, a URI or a ready document
 * source. Only the file-path constructor records a path and can allow sharing. The URI constructor
 * turns saving off. Only the document-source constructor sets bookmark page mode, the zoom limit
 * and link handling, and builds the bookmark drawer. The save command hands the file to the system
 * share sheet, and the bookmarks command opens the side drawer, whose entries jump to pages.
 */
using System;
using System.Linq;
using ObvoRio.ViewModels;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFViewer : ContentPageBase
    {
        bool _isOutdated;
        /// <summary>
        /// Each read of this property creates a new Command instance.
        /// </summary>
        public System.Windows.Input.ICommand SavePdfDocumentCommand => new Command(SavePdfCommand);
        public System.Windows.Input.ICommand ViewBookmarksCommand => new Command(ViewBookmarks);

        public bool IsOutdated
        {
            get => _isOutdated;
            set => SetProperty(ref _isOutdated, value);
        }


        private void ViewBookmarks(object obj)
        {
            sideDrawer.IsOpen = true;
        }

        async void SavePdfCommand()
        {
            // Sharing needs both a stored path, which only the file-path constructor sets, and
            // CanSave; otherwise the command does nothing.
            if (PdfPath is string pdfFilePath && CanSave)
            {
                // iOS tablets get a small anchor rectangle near the top of the screen for the
                // share sheet; other devices pass Rectangle.Empty.
                await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareFileRequest
                {
                    Title = Title,
                    File = new Xamarin.Essentials.ShareFile(pdfFilePath, "application/pdf"),
                    PresentationSourceBounds = Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS && Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Tablet
                                               ? new System.Drawing.Rectangle(0, 20, 0, 0)
                                               : System.Drawing.Rectangle.Empty
                });
            }
        }

        public string PdfPath { get; set; }
        public bool CanSave { get; set; }
        RadFixedDocument document { get; set; }
        public PDFViewer(string pdfPath, string title, bool canSave = true, string password = null)
        {
            CanSave = canSave;
            InitializeComponent();

            var fileDocumentSource = new FileDocumentSource(pdfPath, true);
            PdfPath = pdfPath;
            pdfViewer.Source = fileDocumentSource;
            Title = title;
        }

        public PDFViewer(Uri uri, string title, string password = null)
        {
            InitializeComponent();
            var fileDocumentSource = new UriDocumentSource(uri);
            // A URI source has no local file to share, so saving stays off.
            CanSave = false;
            pdfViewer.Source = fileDocumentSource;
            Title = title;
        }

        public PDFViewer(DocumentSource source, string title, string password = null)
        {
            InitializeComponent();

            pdfViewer.Source = source;
            pdfViewer.Document.PageMode = Telerik.Windows.Documents.Fixed.Model.Common.PageMode.UseBookmarks;
            pdfViewer.MaxZoomLevel = 8;
            pdfViewer.LinkAnnotationTapped += PdfViewer_LinkAnnotationTapped;
            Title = title;
            // InitBookmarks reads pdfViewer.Document.Bookmarks, so it must run after Source is
            // assigned.
            InitBookmarks();
        }

        private async void PdfViewer_LinkAnnotationTapped(object sender, global::Telerik.XamarinForms.PdfViewer.Annotations.LinkAnnotationTappedEventArgs e)
        {
            var link = e.LinkAnnotation;
            var action = link.Action as global::Telerik.Windows.Documents.Fixed.Model.Actions.UriAction;
            // action is null for non-URI links, and the null-conditional then yields false, so
            // those links keep the viewer's default handling; a match is any substring of the URI
            // text.
            if (new[] { "zenmeto.com", "www.zenmeto.com", "ayradl://", "om://view" }.Any(l => action?.Uri.ToString().Contains(l) ?? false))
            {
                // Marking the tap handled before the async work stops default handling even if
                // GoToUrl returns false or throws.
                e.Handled = true;
                try
                {
                    var eContent = new EntityContent(true);
                    if (await eContent.GoToUrl(action.Uri.ToString()))
                    {
                        await Shell.Current.Navigation.PushAsync(eContent);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed here because this async void handler has no
                    // caller to observe them.
                    QR.Instance.Logger.Error(ex, ex.ToString());
                }
            }
        }

        void InitBookmarks()
        {
            var bookmarkView = new Cloudbooks.PdfBookmarksView(pdfViewer.Document.Bookmarks)
            {
                OnDestinationSelected = (destination) =>
                {
                    var pageIndex = pdfViewer.Document.Pages.IndexOf(destination.Page);
                    // IndexOf returns -1 when the bookmark's page is not in the document's page
                    // list; navigation is then skipped, but the drawer still closes.
                    if (pageIndex != -1)
                        pdfViewer.NavigateToPage(pageIndex);
                    sideDrawer.IsOpen = false;
                },
            };
            drawer.Content = bookmarkView;
        }
    }
}
