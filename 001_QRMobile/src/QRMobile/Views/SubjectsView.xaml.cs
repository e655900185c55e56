/*
 * Builds a grouped list of subjects from the shared QR.Instance.SubjectSearchVM and rebuilds it
 * whenever a global event fires or the search command runs. Instance_SubjectsLoaded does all the
 * work on a background task. With no rule type it builds one "All Subjects" group filtered by
 * ChapterID. With a rule type it builds copies sorted into "Accessible", "Buy Now" and "Pending
 * Curation" groups. It then wires selection callbacks, reports the flat list, and on the main
 * thread binds the result and clears IsBusy.
 */
using OMTypes;
using QRMobile.CustomControls;
using QRMobile.Helpers;
using QRTypes;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectsView : ContentView
    {
        /// <summary>
        /// Each rebuild replaces this collection rather than mutating it, so the UI sees the new
        /// groups only when BindingContext is reassigned at the end of a load.
        /// </summary>
        public SynchronizedObservableCollection<GroupedSubjects> Subjects { get; set; } = new SynchronizedObservableCollection<GroupedSubjects>();

        /// <summary>
        /// Raised from the list's tap and selection handlers and from each item's OnSelected
        /// callback set during a rebuild.
        /// </summary>
        public Action<SubjectInfoViewModel> OnSubjectSelected;
        public Action<IList<SubjectInfoViewModel>> SubjectsLoaded { get; set; }

        SubjectSearchVM VM { get; set; }

        bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public ICommand SearchCommand { get; private set; }

        public short? ChapterID { get; set; }

        /// <summary>
        /// Chooses the grouping mode: null gives the single chapter-filtered group, any value gives
        /// the purchase-state groups.
        /// </summary>
        readonly RuleType? ruleType;
        public SubjectsView(short? chapterID = 1, RuleType? ruleType = null)
        {
            this.ruleType = ruleType;
            ChapterID = chapterID;
            // Each of these singleton events, like the search command, leads to a full rebuild
            // through Instance_SubjectsLoaded.
            GlobalEventManager.Instance.OnIAPInitialized += Instance_OnIAPInitialized;
            GlobalEventManager.Instance.SubjectsLoaded += Instance_SubjectsLoaded;
            GlobalEventManager.Instance.OnSubscriptionChanged += Instance_OnSubscriptionChanged;
            GlobalEventManager.Instance.OnIAPConsumablePurchaseCompleted += Instance_OnIAPConsumablePurchaseCompleted;
            SearchCommand = new QRDelegateCommand(OnSearch);

            InitializeComponent();

            // Set before the first load and cleared on the main thread in that load's finally
            // block.
            IsBusy = true;
            Instance_SubjectsLoaded(QR.Instance.SubjectSearchVM?.Items);
        }

        private void Instance_OnSubscriptionChanged(SchemeAccessControl obj)
        {
            Instance_SubjectsLoaded(QR.Instance.SubjectSearchVM?.Items);
        }

        private void Instance_OnIAPConsumablePurchaseCompleted(ConsumablePurchaseData obj)
        {
            Instance_SubjectsLoaded(QR.Instance.SubjectSearchVM?.Items);
        }

        private void Instance_OnIAPInitialized()
        {
            Instance_SubjectsLoaded(QR.Instance.SubjectSearchVM?.Items);
        }

        void OnSearch(object obj)
        {
            Instance_OnIAPInitialized();
        }

        async void Instance_SubjectsLoaded(IList<SubjectInfoViewModel> subjects)
        {
            // The rebuild runs off the UI thread, so bindable state is only touched inside the
            // main-thread call in the finally block.
            await Task.Factory.StartNew(async () =>
            {
                VM = QR.Instance.SubjectSearchVM;
                // This return comes before the try block, so the finally block does not run:
                // BindingContext and IsBusy keep their earlier values.
                if (VM is null || !VM.Items.Any()) return;
                try
                {
                    Subjects = new SynchronizedObservableCollection<GroupedSubjects>
                    {
                        new GroupedSubjects("All Subjects", VM.Items.Where(i => i.Model.Chapter.ID == ChapterID).OrderBy(s => s.Name).ToList())
                    };
                    // In this branch the "All Subjects" collection is discarded, and the groups
                    // are built from all VM.Items without the ChapterID filter.
                    if (ruleType.HasValue)
                    {
                        List<SubjectInfoViewModel> srbVMs = new List<SubjectInfoViewModel>();
                        switch (ruleType)
                        {
                            case RuleType.Act:
                                srbVMs = VM.Items
                                    .Where(i => i.Count.TotalValidActCount > 0 && i.IsAct)
                                    .Select(i => new SubjectInfoViewModel(i.Model)).ToList();
                                break;
                            case RuleType.Rule:
                                srbVMs = VM.Items
                                    .Where(i => i.Count.TotalValidRuleCount > 0 && i.IsRule)
                                    .Select(i => new SubjectInfoViewModel(i.Model)).ToList();
                                break;
                            // ActRule selects the same items as Act: those with a valid act count
                            // above zero and IsAct set.
                            case RuleType.ActRule:
                                srbVMs = VM.Items
                                    .Where(i => i.Count.TotalValidActCount > 0 && i.IsAct)
                                    .Select(i => new SubjectInfoViewModel(i.Model)).ToList();
                                break;
                        }
                        foreach (var item in srbVMs)
                        {
                            item.ForEntity = EntityType.Subject;
                            item.ForRuleType = ruleType ?? RuleType.Rule;
                        }
                        var accessibleVMs = srbVMs
                        .Where(s => s.IsAccessible)
                        .OrderBy(s => s.Name)
                        .ToList();
                        // Except removes anything already accessible. For example, an item with
                        // IsAccessible and CanPurchaseAccess both true appears only under
                        // "Accessible".
                        var purchaseEnabledVMs = srbVMs
                            .Where(s => s.CanPurchaseAccess)
                            .Except(accessibleVMs)
                            .OrderBy(s => s.Name)
                            .ToList();
                        var purchaseDisabledVMs = srbVMs
                            .Where(s => !s.IsPurchaseEnabled)
                            .Except(accessibleVMs)
                            .OrderBy(s => s.Name)
                            .ToList();
                        var groupedSubjects = new List<GroupedSubjects>();

                        // Empty groups are left out, so Subjects ends up empty when no item
                        // matches.
                        if (accessibleVMs.Any())
                            groupedSubjects.Add(new GroupedSubjects("Accessible", accessibleVMs));

                        if (purchaseEnabledVMs.Any())
                            groupedSubjects.Add(new GroupedSubjects("Buy Now", purchaseEnabledVMs));

                        if (purchaseDisabledVMs.Any())
                            groupedSubjects.Add(new GroupedSubjects("Pending Curation", purchaseDisabledVMs));

                        Subjects = new SynchronizedObservableCollection<GroupedSubjects>(groupedSubjects);
                    }
                    // Runs for whichever collection was built. Because items are new objects on
                    // each rebuild, every load attaches the callbacks again.
                    foreach (var csb in Subjects.SelectMany(s => s))
                    {
                        csb.OnSelected = (vm) =>
                        {
                            subjectList.SelectedItem = vm;
                            OnSubjectSelected?.Invoke(vm);
                        };
                    }
                    // Receives the items of all groups flattened into one list, and is invoked on
                    // the background thread.
                    SubjectsLoaded?.Invoke(Subjects.SelectMany(s => s).ToList());

                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so the finally block still binds
                    // whatever Subjects holds at that point.
                    QR.Instance.Logger.Error(ex, ex.Message);
                }
                finally
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        // The binding context is the group collection itself, so the XAML binds
                        // directly to the groups.
                        BindingContext = Subjects;
                        IsBusy = false;
                    });
                }
            });
        }

        void RadListView_ItemTapped(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            // The as-cast passes null to subscribers when the tapped item is not a
            // SubjectInfoViewModel.
            OnSubjectSelected?.Invoke(e.Item as SubjectInfoViewModel);
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            OnSubjectSelected?.Invoke(e.SelectedItem as SubjectInfoViewModel);
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
