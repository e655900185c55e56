// Stand-in for Telerik UI for Xamarin (paid, not served): RadPdfViewer and its toolbar; it shows the document's page count and the current page's text (read by PdfPig).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.XamarinForms.PdfViewer.Annotations;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer.Annotations
{
    public class LinkAnnotation { public Telerik.Windows.Documents.Fixed.Model.Actions.Action Action { get; set; } }

    public class LinkAnnotationTappedEventArgs : EventArgs
    {
        public LinkAnnotationTappedEventArgs(LinkAnnotation link) { LinkAnnotation = link; }
        public LinkAnnotation LinkAnnotation { get; }
        public bool Handled { get; set; }
    }
}

namespace Telerik.XamarinForms.PdfViewer
{
    /// <summary>Where a document comes from; the viewer imports it into a RadFixedDocument.</summary>
    public abstract class DocumentSource
    {
        internal abstract Task<byte[]> LoadAsync();
        internal virtual byte[] LoadNow() => null;
    }

    public class ByteArrayDocumentSource : DocumentSource
    {
        readonly byte[] data;
        /// <summary>
        /// In this stub isImportAsync is ignored. LoadNow hands the bytes straight to the viewer,
        /// so they are imported at once on the calling thread. In Telerik, this flag chooses
        /// whether the import runs in the background.
        /// </summary>
        public ByteArrayDocumentSource(byte[] data, bool isImportAsync = true) { this.data = data; }
        internal override byte[] LoadNow() => data;
        internal override Task<byte[]> LoadAsync() => Task.FromResult(data);
    }

    public class FileDocumentSource : DocumentSource
    {
        readonly string path;
        /// <summary>
        /// Here too isImportAsync is ignored. The whole file is read with File.ReadAllBytes as soon
        /// as the source is set, and it is imported on that same thread.
        /// </summary>
        public FileDocumentSource(string path, bool isImportAsync = true) { this.path = path; }
        internal override byte[] LoadNow() => File.ReadAllBytes(path);
        internal override Task<byte[]> LoadAsync() => Task.FromResult(File.ReadAllBytes(path));
    }

    public class UriDocumentSource : DocumentSource
    {
        static readonly HttpClient http = new HttpClient();
        readonly Uri uri;
        public UriDocumentSource(Uri uri) { this.uri = uri; }
        internal override Task<byte[]> LoadAsync() => uri.IsFile ? Task.FromResult(File.ReadAllBytes(uri.LocalPath)) : http.GetByteArrayAsync(uri);
    }

    /// <summary>
    /// Shows a PDF: Source is imported into Document (at once for bytes and files, in the background for URIs);
    /// the screen shows the page count, the current page and its text. Paging through NavigateToPage and the toolbar.
    /// </summary>
    public class RadPdfViewer : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(DocumentSource), typeof(RadPdfViewer), null, propertyChanged: (b, o, n) => ((RadPdfViewer)b).Load((DocumentSource)n));
        public static readonly BindableProperty DocumentProperty = BindableProperty.Create(nameof(Document), typeof(RadFixedDocument), typeof(RadPdfViewer), null, propertyChanged: (b, o, n) => ((RadPdfViewer)b).Show());
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(RadPdfViewer), false);
        readonly Label page = new Label(), text = new Label();
        readonly StackLayout links = new StackLayout();
        int current;
        double zoom = 1;

        public RadPdfViewer()
        {
            Content = new StackLayout { Children = { page, text, links } };
            NavigateToNextPageCommand = new Command(() => NavigateToPage(current + 1));
            NavigateToPreviousPageCommand = new Command(() => NavigateToPage(current - 1));
            // Zooming in this stub only changes the "(zoom x)" suffix on the page label, and no
            // page image is scaled, unlike Telerik, which redraws the page larger or smaller.
            ZoomInCommand = new Command(() => { zoom = Math.Min(MaxZoomLevel, zoom * 1.25); Show(); });
            ZoomOutCommand = new Command(() => { zoom = Math.Max(MinZoomLevel, zoom / 1.25); Show(); });
            FitToWidthCommand = new Command(() => { zoom = 1; Show(); });
        }

        public DocumentSource Source { get => (DocumentSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public RadFixedDocument Document { get => (RadFixedDocument)GetValue(DocumentProperty); set => SetValue(DocumentProperty, value); }
        /// <summary>True while a document is being fetched (the console host waits).</summary>
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); private set => SetValue(IsBusyProperty, value); }
        public double MaxZoomLevel { get; set; } = 4;
        public double MinZoomLevel { get; set; } = 0.25;
        /// <summary>
        /// In this stub nothing reads SelectionSettings, so its fill, colours and menu items change
        /// nothing on screen. Telerik's viewer applies them to text selection.
        /// </summary>
        public SelectionSettings SelectionSettings { get; set; }
        public event EventHandler<LinkAnnotationTappedEventArgs> LinkAnnotationTapped;
        internal ICommand NavigateToNextPageCommand { get; }
        internal ICommand NavigateToPreviousPageCommand { get; }
        internal ICommand ZoomInCommand { get; }
        internal ICommand ZoomOutCommand { get; }
        internal ICommand FitToWidthCommand { get; }

        /// <summary>Shows the page with this index (from 0).</summary>
        public void NavigateToPage(int pageIndex)
        {
            var n = Document?.Pages.Count ?? 0;
            if (n == 0) return;
            current = Math.Max(0, Math.Min(n - 1, pageIndex));
            Show();
        }

        async void Load(DocumentSource source)
        {
            current = 0;
            if (source == null) { Document = null; return; }
            var now = source.LoadNow();
            if (now != null) { Document = new RadFixedDocument(now); return; }
            IsBusy = true;
            try
            {
                var bytes = await source.LoadAsync();
                if (Source == source) Document = await Task.Run(() => new RadFixedDocument(bytes));
            }
            catch (Exception ex) { page.Text = "The document could not be opened: " + ex.Message; }
            finally { IsBusy = false; }
        }

        void Show()
        {
            var doc = Document;
            var n = doc?.Pages.Count ?? 0;
            page.Text = doc == null ? null : string.Format(CultureInfo.InvariantCulture, "PDF page {0} of {1}{2}", n == 0 ? 0 : current + 1, n, Math.Abs(zoom - 1) > 0.01 ? $" (zoom {zoom:0.##})" : "");
            var t = n == 0 ? null : doc.Pages[current].Text;
            text.Text = t == null ? null : t.Length > 1000 ? t.Substring(0, 1000) + "..." : t;
            links.Children.Clear();
            if (n == 0) return;
            foreach (var uri in doc.Pages[current].Links)
            {
                var b = new Button { Text = "link " + uri };
                b.Clicked += (s, e) => TapLink(uri);
                links.Children.Add(b);
            }
        }

        /// <summary>A touch on a link on the page: LinkAnnotationTapped, and unless handled, the link is opened (reported by the host).</summary>
        void TapLink(Uri uri)
        {
            var e = new LinkAnnotationTappedEventArgs(new LinkAnnotation { Action = new Telerik.Windows.Documents.Fixed.Model.Actions.UriAction { Uri = uri } });
            LinkAnnotationTapped?.Invoke(this, e);
            if (!e.Handled) ConsoleHost.Notify("open " + uri);
        }
    }

    public class SelectionSettings : BindableObject
    {
        public Color SelectionFill { get; set; }
        public Color SelectionIndicatorColor { get; set; }
        public bool IsSelectionEnabled { get; set; } = true;
        public ControlTemplate SelectionMenuControlTemplate { get; set; }
        public SelectionMenuItemCollection MenuItems { get; set; } = new SelectionMenuItemCollection();
    }

    public class SelectionMenuItem : BindableObject
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SelectionMenuItem));
        public string Text { get; set; }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    }

    public class SelectionMenuItemCollection : ObservableCollection<SelectionMenuItem> { }

    /// <summary>The selection menu and its parts (visual only; text selection is off in the console).</summary>
    public class SelectionMenu : View
    {
        public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(Color), typeof(SelectionMenu), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SelectionMenu), Color.Default);
        public static readonly BindableProperty ArrowPositionProperty = BindableProperty.Create(nameof(ArrowPosition), typeof(SelectionMenuArrowPosition), typeof(SelectionMenu), SelectionMenuArrowPosition.Top);
        public static readonly BindableProperty MenuItemsProperty = BindableProperty.Create(nameof(MenuItems), typeof(SelectionMenuItemCollection), typeof(SelectionMenu));
        public Color Fill { get => (Color)GetValue(FillProperty); set => SetValue(FillProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public SelectionMenuArrowPosition ArrowPosition { get => (SelectionMenuArrowPosition)GetValue(ArrowPositionProperty); set => SetValue(ArrowPositionProperty, value); }
        public SelectionMenuItemCollection MenuItems { get => (SelectionMenuItemCollection)GetValue(MenuItemsProperty); set => SetValue(MenuItemsProperty, value); }
    }

    public enum SelectionMenuArrowPosition { Top, Bottom }

    public class SelectionMenuArrow : View
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(SelectionMenuArrowPosition), typeof(SelectionMenuArrow), SelectionMenuArrowPosition.Top);
        public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(object), typeof(SelectionMenuArrow));
        public SelectionMenuArrowPosition Position { get => (SelectionMenuArrowPosition)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object Fill { get => GetValue(FillProperty); set => SetValue(FillProperty, value); }
    }

    public class SelectionMenuToolbar : View
    {
        public static readonly BindableProperty MenuItemsProperty = BindableProperty.Create(nameof(MenuItems), typeof(SelectionMenuItemCollection), typeof(SelectionMenuToolbar));
        public static readonly BindableProperty OverflowButtonTextColorProperty = BindableProperty.Create(nameof(OverflowButtonTextColor), typeof(Color), typeof(SelectionMenuToolbar), Color.Default);
        public static readonly BindableProperty OverflowPopupBackgroundColorProperty = BindableProperty.Create(nameof(OverflowPopupBackgroundColor), typeof(Color), typeof(SelectionMenuToolbar), Color.Default);
        public SelectionMenuItemCollection MenuItems { get => (SelectionMenuItemCollection)GetValue(MenuItemsProperty); set => SetValue(MenuItemsProperty, value); }
        public Color OverflowButtonTextColor { get => (Color)GetValue(OverflowButtonTextColorProperty); set => SetValue(OverflowButtonTextColorProperty, value); }
        public Color OverflowPopupBackgroundColor { get => (Color)GetValue(OverflowPopupBackgroundColorProperty); set => SetValue(OverflowPopupBackgroundColorProperty, value); }
    }

    public class SelectionMenuArrowPositionToGridRowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is SelectionMenuArrowPosition p && p == SelectionMenuArrowPosition.Bottom ? 2 : 0;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A toolbar button; Command defaults to the built-in action of the subclass on the toolbar's viewer.</summary>
    public class PdfViewerToolbarItemBase : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(PdfViewerToolbarItemBase));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PdfViewerToolbarItemBase));
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(PdfViewerToolbarItemBase), true);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(PdfViewerToolbarItemBase), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(PdfViewerToolbarItemBase));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(PdfViewerToolbarItemBase), -1.0);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        internal virtual string DefaultText => null;
        internal virtual ICommand DefaultCommand(RadPdfViewer viewer) => null;
    }

    public class ZoomInToolbarItem : PdfViewerToolbarItemBase { internal override string DefaultText => "Zoom in"; internal override ICommand DefaultCommand(RadPdfViewer v) => v.ZoomInCommand; }
    public class ZoomOutToolbarItem : PdfViewerToolbarItemBase { internal override string DefaultText => "Zoom out"; internal override ICommand DefaultCommand(RadPdfViewer v) => v.ZoomOutCommand; }
    public class NavigateToNextPageToolbarItem : PdfViewerToolbarItemBase { internal override string DefaultText => "Next page"; internal override ICommand DefaultCommand(RadPdfViewer v) => v.NavigateToNextPageCommand; }
    public class NavigateToPreviousPageToolbarItem : PdfViewerToolbarItemBase { internal override string DefaultText => "Previous page"; internal override ICommand DefaultCommand(RadPdfViewer v) => v.NavigateToPreviousPageCommand; }
    public class FitToWidthToolbarItem : PdfViewerToolbarItemBase { internal override string DefaultText => "Fit to width"; internal override ICommand DefaultCommand(RadPdfViewer v) => v.FitToWidthCommand; }
    /// <summary>Go to page: the page number is typed in the console (the toolbar's entry named "page").</summary>
    public class NavigateToPageToolbarItem : PdfViewerToolbarItemBase { }
    /// <summary>Search (not offered in the console).</summary>
    public class SearchToolbarItem : PdfViewerToolbarItemBase { }

    /// <summary>The viewer's toolbar: a row of buttons for its items (and a page-number entry for NavigateToPageToolbarItem).</summary>
    [ContentProperty(nameof(Items))]
    public class RadPdfViewerToolbar : ContentView
    {
        public static readonly BindableProperty PdfViewerProperty = BindableProperty.Create(nameof(PdfViewer), typeof(RadPdfViewer), typeof(RadPdfViewerToolbar), null, propertyChanged: (b, o, n) => ((RadPdfViewerToolbar)b).Arrange());
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadPdfViewerToolbar), Color.Default);
        readonly StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal };

        public RadPdfViewerToolbar()
        {
            var items = new ObservableCollection<PdfViewerToolbarItemBase>();
            items.CollectionChanged += (s, e) => Arrange();
            Items = items;
            Content = row;
        }

        public RadPdfViewer PdfViewer { get => (RadPdfViewer)GetValue(PdfViewerProperty); set => SetValue(PdfViewerProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public IList<PdfViewerToolbarItemBase> Items { get; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var i in Items) i.BindingContext = BindingContext;
        }

        void Arrange()
        {
            row.Children.Clear();
            var viewer = PdfViewer;
            foreach (var item in Items)
            {
                item.BindingContext = BindingContext;
                if (item is SearchToolbarItem) continue;
                if (item is NavigateToPageToolbarItem)
                {
                    var entry = new Entry { Placeholder = "page", StyleId = "page" };
                    entry.Completed += (s, e) => { if (int.TryParse(entry.Text, out var n)) viewer?.NavigateToPage(n - 1); };
                    entry.TextChanged += (s, e) => { if (int.TryParse(e.NewTextValue, out var n)) viewer?.NavigateToPage(n - 1); };
                    row.Children.Add(entry);
                    continue;
                }
                var b = new Button { BindingContext = item };
                if (item.Text == null && item.DefaultText != null) b.Text = item.DefaultText;
                else b.SetBinding(Button.TextProperty, nameof(item.Text));
                b.SetBinding(VisualElement.IsVisibleProperty, nameof(item.IsVisible));
                var builtIn = viewer == null ? null : item.DefaultCommand(viewer);
                if (item.Command != null || builtIn == null) b.SetBinding(Button.CommandProperty, nameof(item.Command));
                else b.Command = builtIn;
                row.Children.Add(b);
            }
        }
    }
}
