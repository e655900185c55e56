/*
 * Shows a PDF's bookmark tree in a Telerik tree view and reports the chosen target through
 * OnDestinationSelected. The constructor turns the bookmark list into a view model of nested Items
 * and binds to it. Tapping a node takes the destination from the bookmark's GoTo action, or else
 * from its own Destination, and passes it to the callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Documents.Fixed.Model.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views.Cloudbooks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfBookmarksView : ContentView
    {
        /// <summary>
        /// The constructor leaves this null, and the null-conditional calls then make taps do
        /// nothing.
        /// </summary>
        public Action<Destination> OnDestinationSelected { get; set; }

        public PdfBookmarksView(IList<BookmarkItem> bookmarks)
        {
            InitializeComponent();
            BindingContext = new BMViewModel(bookmarks);
        }

        void treeView_ItemTapped(object sender, Telerik.XamarinForms.DataControls.TreeView.TreeViewItemEventArgs e)
        {
            var bookmark = (e.Item as Item).BMItem;
            // An action takes precedence: one that is not a GoToAction reports nothing, even if
            // Destination is set.
            if (bookmark.Action != null)
            {
                var goToAction = bookmark.Action as Telerik.Windows.Documents.Fixed.Model.Actions.GoToAction;
                if (goToAction != null)
                {
                    OnDestinationSelected?.Invoke(goToAction.Destination);
                }
            }
            else if (bookmark.Destination != null)
            {
                OnDestinationSelected?.Invoke(bookmark.Destination);
            }
        }

        public class BMViewModel
        {

            /// <summary>
            /// Sets Children only on bookmarks that have children, while every top-level Item gets
            /// a list, possibly empty.
            /// </summary>
            private IList<Item> BuildItemChildrenFromBookmark(BookmarkItem bm)
            {
                return bm.Children.Select(b =>
                {
                    var item = new Item(b);
                    if (b.Children.Any())
                    {
                        item.Children = BuildItemChildrenFromBookmark(b).ToList();
                    }
                    return item;
                }).ToList();
            }

            public BMViewModel(IList<BookmarkItem> bookmarks)
            {
                Source = new ObservableCollection<Item>();
                foreach (BookmarkItem b in bookmarks)
                {
                    Source.Add(new Item(b) { Children = BuildItemChildrenFromBookmark(b) });
                }
            }

            public ObservableCollection<Item> Source { get; set; }
        }
    }
}
