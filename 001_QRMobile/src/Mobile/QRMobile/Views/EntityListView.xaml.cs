/*
 * Shows a searchable list of one kind of content in a Xamarin.Forms view. A change to EType is
 * passed through OnETypeChanged to the Entity setter, which creates a matching search view model,
 * wires its events and makes it the binding context. A non-null EFilter, passed through Filter,
 * points the list at FilteredItems and reruns the search; each items-changed event then adds the
 * matching items. Picking an item either goes to OnEntitySelected or shows the content here, and
 * the subject filter buttons change the search model's subject and refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OMTypes;
using QRMobile.Infrastructure;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Telerik.XamarinForms.Common;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EntityListView : ContentView, IEntityListDelegates
	{
		bool _isBusy;
		
		/// <summary>
		/// Set by the first items-changed event, so OnDataLoaded is raised at most once per view.
		/// </summary>
		bool loaded = false;
		/// <summary>
		/// Hides the base IsBusy and raises change notification so bindings see it.
		/// </summary>
		public new bool IsBusy
		{
			get => _isBusy;
			set
			{
				_isBusy = value;
				OnPropertyChanged(nameof(IsBusy));
			}
		}
		/// <summary>
		/// Used as the list source only after Filter receives a non-null value.
		/// </summary>
		public ObservableItemCollection<IContent> FilteredItems { get; private set; } = new ObservableItemCollection<IContent>();

		bool _showSearch = true;
		SubjectInfoViewModel _subject = null;
		EntityType? _filter = null;
		/// <summary>
		/// Keeps Appearing from starting more than one automatic refresh.
		/// </summary>
		bool _refreshed = false;
		object syncObj = new object();

		public EntityListView()
		{
			InitializeComponent();
			if (Device.RuntimePlatform == Device.iOS)
			{
				ItemsListView.ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem;
				ItemsListView.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
			}
			GlobalEventManager.Instance.SubjectsLoaded += Instance_SubjectsLoaded;
		}

		public SubjectInfoViewModel SubjectFilter { get; set; }
		public IList<IContent> StaticList { get; set; }
		public Action<IContent> OnEntitySelected { get; set; }
		public event Action OnDataLoaded;
		public bool ShowSearch
		{
			get
			{
				return _showSearch;
			}
			set
			{
				_showSearch = value;
				OnPropertyChanged(nameof(ShowSearch));
			}
		}
		public KeywordSearchCriteria Criteria { get; set; }
		public RuleType RuleType { get; set; } = RuleType.Any;
		bool _showSubjectFilter = true;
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
		/// <summary>
		/// Values that match none of the cases leave the previous search model in place. The Rule
		/// and Act models copy _subject when created, and Rule also copies RuleType, so RuleType
		/// should be set before Entity for it to apply.
		/// </summary>
		public string Entity
		{
			set
			{
				if (value == null)
					return;
				switch (value)
				{
					case nameof(EntityType.Announcement):
						SearchVM = new AnnouncementSearchVM();
						break;
					case nameof(EntityType.CaseLaw):
						SearchVM = new CaseLawSearchVM();
						break;
					case nameof(EntityType.ReadersForum):
						SearchVM = new RFSearchVM();
						break;
					case nameof(EntityType.Rule):
						SearchVM = new RuleSearchVM()
						{
							RuleType = RuleType,
							Subject = _subject
						};
						break;
					case nameof(EntityType.Act):
						SearchVM = new RuleSearchVM()
						{
							RuleType = RuleType.Act,
							Subject = _subject
						};
						break;
					// Reuses the existing algolia instance instead of creating a new model.
					case "Any":
						SearchVM = algolia;
						break;
					case "Bookmarks":
						SearchVM = new BookmarkSearchVM();
						break;
					case nameof(EntityType.GSR):
					case nameof(EntityType.OM):
						// Entries of StaticList that are not OMInfoViewModel become null through
						// the cast.
						SearchVM = new OMSearchVM(StaticList?.Select(i => i as OMInfoViewModel), Criteria as OMSearchCriteria);
						break;
				}
				
				if (SearchVM != null)
				{
					// Gives items already loaded a selection command; later items get one in the
					// items-changed handler.
					foreach (var v in SearchVM.GetItems<IContent>())
					{
						v.OnSelectEntityCommand = new QRDelegateCommand(OnItemSelected);
					}
					SearchVM.OnSearchReset += () =>
					{
						FilteredItems?.Clear();
					};
					SearchVM.OnItemsChanged += async () =>
					{
						// Runs on the main thread because FilteredItems is bound to the list. The
						// Contains check stops repeated events from adding the same item twice.
						await MainThread.InvokeOnMainThreadAsync(() =>
						{
							foreach (var v in SearchVM.GetItems<IContent>())
							{
								v.OnSelectEntityCommand = new QRDelegateCommand(OnItemSelected);
								if (EFilter.HasValue)
								{
									if (v.Entity == EFilter.Value && !FilteredItems.Contains(v))
										FilteredItems.Add(v);
								}
							}
						});
						if (!loaded)
						{
							loaded = true;
							OnDataLoaded?.Invoke();
						}
					};
					SearchVM.OnCollectionChanged = (collection) =>
					{

					};
				}
				BindingContext = SearchVM;
			}
		}

		public string Subject
		{
			get => _subject?.Model.Name;
			set
			{
				// Single throws when no subject, or more than one, has this name.
				_subject = QR.Instance.Subjects.Single(s => s.Name == value);
				if (SearchVM != null)
				{
					SearchVM.Subject = _subject;
				}
			}
		}
		public EntityType? EType
		{
			get { return (EntityType?)GetValue(ETypeProperty); }
			set
			{
				SetValue(ETypeProperty, value);
			}
		}

		private static void OnETypeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as EntityListView).Entity = newValue?.ToString();
		}

		public EntityType? EFilter
		{
			get { return (EntityType?)GetValue(EFilterProperty); }
			set
			{
				SetValue(EFilterProperty, value);
			}
		}

		public EntityType? Filter
		{
			get { return _filter; }
			set
			{
				// A null value is ignored, so this setter cannot clear the filter.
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
			(bindable as EntityListView).Filter = (EntityType?)newValue;
		}

		public IContentSearchVM SearchVM { get; set; }

		private void Instance_SubjectsLoaded(IList<SubjectInfoViewModel> subjects)
		{
		}

		/// <summary>
		/// Anything that is not IContent reaches the callback or Show as null. IsBusy is reset in
		/// finally on every path, including after an error is logged and shown as two alerts.
		/// </summary>
		private async void OnItemSelected(object obj)
		{
			if (obj == null)
				return;
			IContent vm = obj as IContent;
			try
			{
				if (OnEntitySelected != null)
				{
					OnEntitySelected(vm);
				}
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
			finally
			{
				IsBusy = false;
			}

		}

		void OMListPage_Appearing(object sender, EventArgs e)
		{
			if (!ShowSearch)
				searchBar.IsVisible = false;
			// Refreshes only when the search model reports zero items and no automatic refresh has
			// run yet.
			if (SearchVM?.Count == 0 && !_refreshed)
			{
				_refreshed = true;
				Refresh();
			}
		}

		public void Refresh()
		{
			// Does nothing when the user is not authenticated.
			if (QR.Instance.IsAuthenticated)
			{
				QR.Instance.Logger.Info("Refreshing EntityListview");
				SearchVM?.SearchCommand.Execute(null);
			}
		}

		protected async void btnFilterClicked(object sender, EventArgs e)
		{
			var subjectsView = new SubjectListPage
			{
				OnSubjectSelected = async (subject) =>
				{
					SearchVM.Subject = subject;
					Refresh();
					await Shell.Current.Navigation.PopAsync();
				}
			};
			await Shell.Current.Navigation.PushAsync(subjectsView);
		}

		protected void btnCancelFilterClicked(object sender, EventArgs e)
		{
			// Removes the subject filter and reruns the search without it.
			SearchVM.Subject = null;
			Refresh();
		}
	}
}
