/*
 * Shows Cloudbooks in a grid whose column count follows the page width. The nested view model
 * builds an `EBookSearchVM` from one of three sources: downloaded books, a list of item codes, or
 * a general search that can be limited to accessible books. It then runs the search off the UI
 * thread, picks the first item that has a magazine as the current issue, and clears `IsBusy` on
 * the main thread. A toolbar trash button asks for confirmation, removes every stored book and
 * runs the search again through `VM`.
 */
using Newtonsoft.Json;
using QRMobile.ViewModels;
using QRModels;
using QRModels.Infrastructure;
using QRModels.ViewModels;
using QRUtilities;
using ObvoRio.Core;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloudbooksListPage : ContentPageBase
    {
        /// <summary>
        /// Starts busy and stays busy until the first item-change notification arrives from
        /// `AllBooks`.
        /// </summary>
        public class CBViewModel : BaseViewModelX
        {
            EBookViewModel _currentIssue;
            public EBookViewModel CurrentIssue
            {
                get => _currentIssue;
                set => SetProperty(ref _currentIssue, value);
            }

            public EBookSearchVM AllBooks { get; set; }

            bool forNews;

            public CBViewModel(bool forNews,bool accessibleBooksOnly = true, string[] itemCodes = null, bool downloaded = false)
            {
                this.forNews = forNews;
                IsBusy = true;
                if (downloaded)
                {
                    // Blocks the constructor until the downloaded list is read, so `AllBooks` is
                    // never null when `Init` starts.
                    var downloadedBooks = EBookManager.Instance.GetDownloadedBooks().GetAwaiter().GetResult();
                    AllBooks = new EBookSearchVM(downloadedBooks);
                    // Gives the search view model a way to fetch the downloaded books again,
                    // instead of keeping only the snapshot taken above.
                    AllBooks.GetSourceList = () => EBookManager.Instance.GetDownloadedBooks().GetAwaiter().GetResult();
                }
                else
                {
                    if (itemCodes == null)
                        AllBooks = new EBookSearchVM(false) { getAccessibleBooksOnly = accessibleBooksOnly };
                    else
                        AllBooks = new EBookSearchVM(itemCodes) { getAccessibleBooksOnly = accessibleBooksOnly };
                    // Only the search-based branches receive `forNews`; the downloaded branch
                    // leaves it unset.
                    AllBooks.forNews = forNews;
                }

                // Runs on the thread pool, so the constructor returns while `IsBusy` is still
                // true.
                Task.Run(async () => await Init());
            }

            async Task Init()
            {
                AllBooks.SearchCommand.Execute(null);
                AllBooks.OnItemsChanged += async () =>
                {
                    // Becomes null when no item has a `Magazine`, for example when the list is
                    // empty.
                    CurrentIssue = AllBooks.Items.FirstOrDefault(i => i.Model.Magazine != null);
                    // `IsBusy` is bound to the UI, so it is set on the main thread.
                    await MainThread.InvokeOnMainThreadAsync(() => { IsBusy = false; });
                };
            }
        }

        protected CBViewModel VM;

        public CloudbooksListPage(bool forNews = false)
        {
            InitializeComponent();

            #region Using Popup
            // Despite the variable name, this button's command removes every Cloudbook, not just
            // one.
            var deleteOneI = TBI(1, ToolbarItemOrder.Primary, "", "", CustomControls.FAIcons.Trash);
            MenuItem item = deleteOneI;
            item.Command = new QRDelegateCommand(OnDeleteAllCloudbooks);
            ToolbarItems.Add(deleteOneI);
            #endregion
        }

        private async void OnDeleteAllCloudbooks(object obj)
        {
            if (await Shell.Current.DisplayAlert("Confirm", "Do you want to remove all the Cloudbooks stored on your device?", "Yes", "No"))
            {
                // The `finally` block clears busy even if removal throws; the search is skipped in
                // that case.
                IsBusy = true;
                await Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        await EBookManager.Instance.RemoveAll();
                        VM.AllBooks.SearchCommand.Execute(null);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Only a grid layout is adjusted. A width of 700, for example, fails the 800 test and
            // passes the 600 test, which gives 4 columns.
            if (itemsCollection.ItemsLayout is GridItemsLayout gridItemsLayout)
            {
                // Adjust columns based on screen width
                if (width >= 800)
                {
                    // For wider screens (tablets, large phones), you can use more columns.
                    gridItemsLayout.Span = 6;
                }
                else if (width >= 600)
                {
                    // For smaller tablets or large phones
                    gridItemsLayout.Span = 4;
                }
                else if (width >= 300)
                {
                    // For normal phones
                    gridItemsLayout.Span = 2;
                }
                else
                {
                    // For very small phones
                    gridItemsLayout.Span = 1;
                }
            }
        }
    }
}
