/*
 * Shows a pageable, searchable list of content items whose search view model is picked from an
 * entity type name. Setting EType routes through Entity, which builds or reuses a search view
 * model, hooks its item and reset events and makes it the binding context. Setting EFilter
 * switches the list to FilteredItems and reruns the search, so the filtered list fills as results
 * arrive. Tapping an item hands it to OnEntitySelected or opens it with EntityContent.Show.
 * Pull-to-refresh, load-on-demand and the subject filter buttons all drive the same SearchVM.
 */
using HydraLib;
using QRMobile.Controllers;
using QRMobile.ViewModels;
using Serilog;
using OMTypes;
using QRMobile.Infrastructure;
using Taltevo.CommonTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ObvoRio.Infrastructure.GlobalEventManager;
using static ObvoRio.ViewModels.IContentSearchVM;
using ObvoRio.ViewModels;
using ObvoRio.Infrastructure;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListView2 : ContentView, IEntityListDelegates
    {
        bool _isBusy;
        /// <summary>
        /// Raises a property change on every set, even for an unchanged value, so bound busy
        /// indicators follow the item-opening flow in OnItemSelected.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public SubjectInfoViewModel SubjectFilter { get; set; }

        /// <summary>
        /// Filled only when EFilter is set, from items whose Entity matches it; becomes the list's
        /// ItemsSource once the Filter setter runs.
        /// </summary>
        public ObservableItemCollection<IContent> FilteredItems { get; private set; } = new ObservableItemCollection<IContent>();
        /// <summary>
        /// Read only by the "OM" case of Entity; each element is cast with as, so
        /// non-OMInfoViewModel items become null.
        /// </summary>
        public IList<IContent> StaticList { get; set; }
        public bool ShowSearch { get; set; } = true;
        public Action<IContent> OnEntitySelected { get; set; }
        public event Action OnDataLoaded;

        /// <summary>
        /// Used only by the "OM" case, cast with as to OMSearchCriteria, so other criteria types
        /// arrive as null.
        /// </summary>
        public KeywordSearchCriteria Criteria { get; set; }
        /// <summary>
        /// Keeps OnDataLoaded to one raise per view, on the first items-changed notification.
        /// </summary>
        bool loaded = false;
        SubjectInfoViewModel _subject;

        public bool ShowSubjectFilter
        {
            get
            {
                return _showSubjectFilter;
            }
            set
            {
                _showSubjectFilter = value;
                OnPropertyChanged(nameof(ShowSubjectFilter));
            }
        }

        public RuleType RuleType { get; set; } = RuleType.All;

        bool _showSubjectFilter = true;

        object syncObj = new object();

        /// <summary>
        /// RuleType and Subject are copied into Rule and Act view models only when they are built,
        /// so set them before Entity. A null value returns at once. An unknown name leaves SearchVM
        /// unchanged, though it is still rewired and rebound. For example, "Act" builds a
        /// RuleSearchVM with RuleType.Act whatever RuleType holds.
        /// </summary>
        public string Entity
        {
            set
            {
                if (value == null)
                    return;

                switch (value)
                {
                    case "Announcement": SearchVM = new AnnouncementSearchVM(); break;
                    case "CaseLaw": SearchVM = new CaseLawSearchVM(); break;
                    case "ReadersForum": SearchVM = new RFSearchVM(); break;
                    case "Rule": SearchVM = new RuleSearchVM() { RuleType = RuleType, Subject = _subject }; break;
                    case "Act": SearchVM = new RuleSearchVM() { RuleType = RuleType.Act, Subject = _subject }; break;
                    // algolia is static, so every list showing "Any" shares one view model and its
                    // results.
                    case "Any": SearchVM = algolia; break;
                    case "Bookmarks": SearchVM = new BookmarkSearchVM(); break;
                    case "OM": SearchVM = new OMSearchVM(StaticList?.Select((i) => i as OMInfoViewModel), Criteria as OMSearchCriteria); break;
                    default:
                        break;
                }

                if (SearchVM != null)
                {
                    // Items already held by the view model get the select command now; later items
                    // get it in OnItemsChanged.
                    foreach (var item in SearchVM.GetItems<IContent>())
                        item.OnSelectEntityCommand = new QRDelegateCommand(OnItemSelected);

                    SearchVM.OnSearchReset += (() => FilteredItems?.Clear());
                    SearchVM.OnItemsChanged += async () =>
                    {
                        // Runs on the main thread because it touches FilteredItems, which the list
                        // view displays.
                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            foreach (var i in SearchVM.GetItems<IContent>())
                            {
                                i.OnSelectEntityCommand = new QRDelegateCommand(OnItemSelected);

                                if (EFilter != null)
                                {
                                    // The Contains check stops repeated change notifications from
                                    // adding the same item twice.
                                    if (i.Entity == EFilter && !FilteredItems.Contains(i))
                                        FilteredItems.Add(i);
                                }
                            }
                        });

                        if (!loaded)
                        {
                            loaded = true;
                            OnDataLoaded?.Invoke();
                        }

                        // Stops the pull-to-refresh spinner once results have arrived.
                        if (ItemsListView.IsPullToRefreshActive)
                            ItemsListView.EndRefresh();
                    };

                    SearchVM.OnCollectionChanged = (collection) =>
                    {
                    };

                }
                this.BindingContext = SearchVM;
            }
        }

        private void Instance_SubjectsLoaded(IList<SubjectInfoViewModel> subjects)
        {
        }

        public string Subject
        {
            get
            {
                return _subject?.Model.Name;
            }
            set
            {
                // Single throws when no subject, or more than one, has this name, so the name must
                // match exactly one loaded subject.
                _subject = QR.Instance.Subjects.Single(s => s.Name == value);

                // Passes the subject on to an existing view model; if none exists yet, _subject is
                // used when Entity builds one.
                if (SearchVM != null)
                    SearchVM.Subject = _subject;
            }
        }

        public EntityType? EType
        {
            get { return (EntityType?)GetValue(ETypeProperty); }
            set { SetValue(ETypeProperty, value); }
        }

        /// <summary>
        /// Converts the enum to its member name, which must match a case in the Entity setter; an
        /// EType named CaseLaw selects CaseLawSearchVM.
        /// </summary>
        private static void OnETypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var eListView = bindable as EntityListView2;

            eListView.Entity = newValue?.ToString();
        }

        public static readonly BindableProperty ETypeProperty =
    BindableProperty.Create(nameof(EType), typeof(EntityType?), typeof(EntityListView2), propertyChanged: OnETypeChanged);


        public EntityType? EFilter
        {
            get { return (EntityType?)GetValue(EFilterProperty); }
            set { SetValue(EFilterProperty, value); }
        }

        EntityType? _filter;

        /// <summary>
        /// Null values are ignored, so a filter cannot be cleared this way. A non-null value swaps
        /// the list source to FilteredItems and reruns the search to fill it.
        /// </summary>
        public EntityType? Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                if (value != null)
                {
                    _filter = value;

                    ItemsListView.ItemsSource = FilteredItems;

                    SearchVM?.SearchCommand.Execute(null);
                }
            }
        }

        private static void OnEFilterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var eListView = bindable as EntityListView2;

            eListView.Filter = (EntityType?)newValue;
        }
        public static readonly BindableProperty EFilterProperty =
      BindableProperty.Create(nameof(EFilter), typeof(EntityType?), typeof(EntityListView2), propertyChanged: OnEFilterChanged);
        public IContentSearchVM SearchVM { get; set; }
        static AlgoliaSearchVM algolia = new AlgoliaSearchVM();
        public EntityListView2()
        {
            InitializeComponent();

            ItemsListView.ItemSwipeStarting += ItemsListView_ItemSwipeStarting;

            GlobalEventManager.Instance.SubjectsLoaded += Instance_SubjectsLoaded;
        }

        private void ItemsListView_ItemSwipeStarting(object sender, ItemSwipeStartingEventArgs e)
        {
        }

        /// <summary>
        /// Invoked by each item's QRDelegateCommand. A caller-supplied OnEntitySelected takes
        /// priority. Otherwise the item opens with IsBusy raised, and finally resets it on both
        /// paths. A failure is logged and shows two alerts.
        /// </summary>
        private async void OnItemSelected(object obj)
        {
            if (obj == null)
                return;

            // A non-IContent argument becomes null here and is passed on as null.
            var vm = obj as IContent;

            try
            {
                if (OnEntitySelected != null)
                    OnEntitySelected(vm);
                else
                {
                    IsBusy = true;
                    await EntityContent.Show(vm);
                }
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
                QR.Instance.Alert.Error("Error", ex.Message);
                QR.Instance.Alert.Error("Error", "Unable to display content. Please try again");
            }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// Refreshes at most once per view, and only when the current view model holds no items.
        /// </summary>
        private void OMListPage_Appearing(object sender, EventArgs e)
        {
            if (!ShowSearch)
                searchBar.IsVisible = false;

            if (SearchVM?.Count == 0 && !_refreshed)
            {
                _refreshed = true;
                Refresh();
            }
        }

        bool _refreshed = false;
        public void Refresh()
        {
            // An unauthenticated user gets no search; the list keeps whatever it shows.
            if (QR.Instance.IsAuthenticated)
            {
                QR.Instance.Logger.Info("Refreshing EntityListview");
                SearchVM?.SearchCommand.Execute(null);
            }
        }

        /// <summary>
        /// The subject page's callback sets the subject, reruns the search and pops back, so the
        /// list refreshes before the user returns to it.
        /// </summary>
        protected async void btnFilterClicked(object sender, EventArgs e)
        {
            var subjectpage = new SubjectListPage();
            subjectpage.OnSubjectSelected = async (SubjectInfoViewModel subject) =>
            {
                this.SearchVM.Subject = subject;
                Refresh();

                await Shell.Current.Navigation.PopAsync();
            };
            await Shell.Current.Navigation.PushAsync(subjectpage, true);
        }

        /// <summary>
        /// Clearing the subject and refreshing shows results across all subjects again.
        /// </summary>
        protected void btnCancelFilterClicked(object sender, EventArgs e)
        {
            this.SearchVM.Subject = null;
            Refresh();
        }

        /// <summary>
        /// Fetches the next page into the same view model; the new items arrive through
        /// OnItemsChanged.
        /// </summary>
        private async void ItemsListView_LoadOnDemand(object sender, EventArgs e)
        {
            if (SearchVM != null)
                await SearchVM.LoadMore();
        }

        /// <summary>
        /// Reruns the full search; OnItemsChanged later calls EndRefresh to stop the spinner.
        /// </summary>
        private void RefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            SearchVM?.SearchCommand?.Execute(null);
        }
    }
}
