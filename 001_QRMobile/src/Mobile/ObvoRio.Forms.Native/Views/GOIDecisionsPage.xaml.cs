/*
 * Shows a grouped list of GIDInfo items for either a rule or a subject, newest first, and opens
 * the matching content when one is tapped. Either constructor leads to Initialize, which sets up
 * grouping and sorting on the list. It then loads data on a background task and binds a
 * GOIViewModel on the main thread, clearing IsBusy. Selecting an item looks up content by its
 * OMKey and pushes either a picker list or a single content page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObvoRio.ViewModels;
using QRMobile.ViewModels;
using Xamarin.Essentials;
using Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Taltevo.CommonTypes;

namespace QRMobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GOIDecisionsPage : ContentPageBase
	{
		/// <summary>
		/// Set only by the rule constructor; when it is null, Initialize loads by subject instead.
		/// </summary>
		RuleInfoViewModel VM;
		public GOIDecisionsPage(RuleInfoViewModel vm)
		{
			InitializeComponent();
			this.VM = vm;
			this.Initialize();
		}

		SubjectInfoViewModel subjectVM { get; set; }
		public GOIDecisionsPage(SubjectInfoViewModel vm)
		{
			InitializeComponent();
			this.subjectVM = vm;
			this.Initialize();
		}
		public class GOIViewModel : BaseViewModelX
		{
			public string Title { get; set; }
			public string Subject { get; set; }
			public SynchronizedObservableCollection<GIDInfo> Notifications { get; set; }
			public SynchronizedObservableCollection<GIDInfo> GOIList { get; set; }
			public GOIViewModel(IList<GIDInfo> gids, string subject)
			{
				this.Subject = subject;
				this.GOIList = new SynchronizedObservableCollection<GIDInfo>(gids);
			}
		}
		public void Initialize()
		{
			// Items with IsGSR true go under "Gazette Notifications" and all others under "GOI
			// Decisions"; the cast assumes every item is a GIDInfo.
			DelegateGroupDescriptor groupDescriptor = new DelegateGroupDescriptor
			{
				KeyExtractor = (o) => (o as GIDInfo).IsGSR ? "Gazette Notifications" : "GOI Decisions",
			};
			list.GroupDescriptors.Add(groupDescriptor);
			// Orders items by DatedUTC, newest first, within each group.
			list.SortDescriptors.Add(new Telerik.XamarinForms.DataControls.ListView.PropertySortDescriptor { PropertyName = "DatedUTC", SortOrder = Telerik.XamarinForms.Common.SortOrder.Descending });
			this.IsBusy = true;
			// The returned task is not awaited, so the constructor returns at once while loading
			// continues; errors surface only through the catch below.
			Task.Factory.StartNew(async () =>
			{
				try
				{
					if (this.VM != null)
					{
						await InitRule(VM);
					}
					else
					{
						await InitWithSubjects(subjectVM);
					}
				}
				catch (Exception ex)
				{
					QR.Instance.Logger.Error(ex, ex.Message);
					// On failure the BindingContext stays as it was and only the busy flag is
					// cleared, on the main thread.
					await MainThread.InvokeOnMainThreadAsync(() => this.IsBusy = false);
				}
			});
		}

		private async Task InitWithSubjects(SubjectInfoViewModel subjectVM)
		{
			var notifications = await Services.OMS.GetGSRNotificationsForSubject(subjectVM.Model.ID);
			var gids = notifications;
			// Binding and IsBusy are UI state, so they are set on the main thread rather than on
			// the background task.
			await MainThread.InvokeOnMainThreadAsync(() =>
			{
				var vModel = new GOIViewModel(gids, subjectVM.Name)
				{
					Title = subjectVM.Name + " - GOI Decisions"
				};
				this.BindingContext = vModel;
				this.IsBusy = false;
			});
		}

		public async Task InitRule(RuleInfoViewModel vm)
		{
			await vm.RefreshGIDs();
			await MainThread.InvokeOnMainThreadAsync(() =>
			{
				var vModel = new GOIViewModel(vm.GIDList, vm.Subject)
				{
					Title = vm.ShortTitle + " - GOI Decisions & Notifications"
				};
				this.BindingContext = vModel;
				this.IsBusy = false;
			});
		}

		async void list_SelectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			try
			{
				// Only the first newly selected item is used; an event with no new items ends in
				// the catch and is logged.
				var item = e.NewItems[0] as GIDInfo;
				if (item != null)
				{
					await ShowOM(item.OMKey);
				}
			}
			catch (Exception ex)
			{
				QR.Instance.Logger.Error(ex, ex.Message);
			}
		}
		public async Task ShowOM(string key)
		{
			QR.Instance.Logger.Info( "ShowContent - " + key);
			// An empty result leaves the page unchanged.
			var oms = (await Services.OMS.GetOMListForOMKey2(key, string.Empty, false, false)).Select(o => new OMInfoViewModel(o)).ToList();
			if (oms.Any())
			{
				// With several matches the user picks one from a list, and that entry opens with
				// false passed for versions; a single match passes its own HasVersions.
				if (oms.Count > 1)
				{
					var omListPage = new OMStaticListPage(oms);
					omListPage.OnEntitySelected = async (o) =>
					{
						if (o != null)
						{
							var v = o as IContent;
							var entityContent = new EntityContent(false, ContentAction.Show)
							{
								EContent = v,
							};
							await Shell.Current.Navigation.PushAsync(entityContent,true);
						}
					};
					await Shell.Current.Navigation.PushAsync(omListPage,true);
				}
				else
				{
					var o = oms.First();
					var entityContent = new EntityContent(o.HasVersions, ContentAction.Show)
					{
						EContent = o,
					};
					await Shell.Current.Navigation.PushAsync(entityContent,true);
				}
			}
		}
	}
}
