/*
 * Builds the subscription screen's view model from the current session, the subscription manager
 * and the in-app purchase catalog, and binds it to the page. The constructor subscribes to global
 * logout, authentication, purchase-initialization and subscription-change events, and each handler
 * except logout rebuilds the context through SetContext, which also clears IsBusy. The feature
 * list comes from reflecting over the access control object. Buttons open the terms page, the
 * upgrade page or a purchase restore.
 */
using QRModels.ViewModels;

using QRMobile.Infrastructure;
using QRMobile.Views.SubPages;

using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;

using Taltevo.CommonTypes;

using CalroVex.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Xamarin.Essentials;
using Xamarin.Forms;

using Device = Xamarin.Forms.Device;
using Xamarin.Forms.Xaml;
using ObvoRio.UserControls;
using ObvoRio.Utilities;

namespace QRMobile.Views
{
	/// <summary>
	/// Defines the <see cref="SubscriptionPage" />.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubscriptionPage : ContentPageBase
	{
		#region Properties

		/// <summary>
		/// Gets or sets the VM.
		/// </summary>
		private SubscriptionModel VM
		{
			get => _VM;
			set
			{
				// Raises the change notification only when a different instance is assigned;
				// SetContext always assigns a new one.
				if (_VM != value)
				{
					_VM = value;
					OnPropertyChanged("VM");
				}
			}
		}

		#endregion

		private SubscriptionModel _VM;
		/// <summary>
		/// Set on the main thread once purchases report initialization.
		/// </summary>
		private volatile bool initialized = false;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SubscriptionPage"/> class.
		/// </summary>
		public SubscriptionPage()
		{
			// Handlers are attached before InitializeComponent and are not detached anywhere in
			// this class.
			GlobalEventManager.Instance.OnLogout += Instance_OnLogout;
			GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
			GlobalEventManager.Instance.OnIAPInitialized += Instance_OnIAPInitialized;
			GlobalEventManager.Instance.OnSubscriptionChanged += Instance_OnSubscriptionChanged;
			InitializeComponent();
			// The page stays busy until a context is built; when not yet authenticated,
			// OnAuthenticated or OnIAPInitialized clears it later.
			this.IsBusy = true;
			if (SessionManager.Instance.IsAuthenticated)
			{
				try
				{
					SetContext();
					IsBusy = false;
				}
				catch (Exception x)
				{
					QR.Instance.Logger.Error(x, x.Message);
				}
			}
		}

		private void Instance_OnSubscriptionChanged(SchemeAccessControl obj)
		{
			if (SessionManager.Instance.IsAuthenticated)
			{
				try
				{
					// Upgrade plans are refreshed before rebuilding so the new plan's options are
					// current.
					InAppPurchaseManager.Instance.Subscriptions.RefreshUpgradePlans();
					SetContext();
					IsBusy = false;
				}
				catch (Exception x)
				{
					QR.Instance.Logger.Error(x, x.Message);
				}
			}
		}

		private async void Instance_OnIAPInitialized()
		{
			// SetContext updates BindingContext and IsBusy, so the work runs on the main thread.
			await MainThread.InvokeOnMainThreadAsync(() =>
			{
				initialized = true;
				try
				{
					SetContext();
					IsBusy = false;
				}
				catch (Exception x)
				{
					QR.Instance.Logger.Error(x, x.Message);
				}
			});
		}

		private async void Instance_OnAuthenticated(AppSessionInfoModel obj)
		{
			await MainThread.InvokeOnMainThreadAsync(() =>
			{
				SetContext();
			});
		}

		private void Instance_OnLogout()
		{
			// Only the binding is cleared; the VM field keeps the previous model until the next
			// SetContext.
			this.BindingContext = null;
		}

		#endregion

		#region Methods

		private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
		{
			SubscriptionTermsPage term_page = new SubscriptionTermsPage();
			await Shell.Current.Navigation.PushModalAsync(term_page);
		}

		private async void ViewUpgradePlans(object sender, EventArgs e)
		{
			if (InAppPurchaseManager.Instance.Subscriptions != null)
			{
				// A null Subscriptions object shows a wait alert instead, so the upgrade page
				// opens only when plans exist.
				if (!(InAppPurchaseManager.Instance.Subscriptions.UpgradePlansAvailable))
				{
					QR.Instance.Alert.Error("Upgrade Plans", "There are no plans available to upgrade from your current plan");
					return;
				}
				await Shell.Current.Navigation.PushAsync(new UpgradePage(), true);
			}
			else
			{
				QR.Instance.Alert.Error("Upgrade Plans", "Initializing purchases...please wait");
			}
		}

		private async void RestorePurchase(object sender, EventArgs e)
		{
			await InAppPurchaseManager.Instance.RecoverTransactions();
		}

		private IList<FeatureAccessDetail> GetFeatures(SchemeAccessControl scheme)
		{
			var features = new List<FeatureAccessDetail>();

			// Takes every public property whose type name is exactly FeatureAccessDetail; a
			// property holding null adds a null entry.
			PropertyInfo[] properties = scheme.GetType().GetProperties();
			foreach (PropertyInfo item in properties)
			{
				if (item.PropertyType.Name == "FeatureAccessDetail")
				{
					features.Add(item.GetValue(scheme) as FeatureAccessDetail);
				}
			}
			return features;
		}
		private void SetContext()
		{
			try
			{
				var subscription = SessionManager.Instance.Session.Model.Subscription;

				VM = new SubscriptionModel
				{
					Name = SessionManager.Instance.Session.Model.Account.Name,
					Subscription = SessionManager.Instance.Session.Model.Subscription,
					MellelixLicence = SessionManager.Instance.Session.Model.MellelixLicence,
					Scheme = SubscriptionManager.Instance.Scheme,
					PlanName = SubscriptionManager.Instance.AccessControl.PlanName,
					LocalizedPrice = InAppPurchaseManager.Instance.Subscriptions.Plans.SingleOrDefault(
				p => p.PlanName == SubscriptionManager.Instance.AccessControl.PlanName)?.LocalizedPrice
				};

				var accessControl = VM.Subscription.AccessControl;
				VM.Features = GetFeatures(accessControl);
				this.BindingContext = VM;
			}
			catch (Exception x)
			{
				QR.Instance.Logger.Error(x, x.Message);
			}
			finally
			{
				// Runs even when building fails, so the page never stays busy after a SetContext
				// call.
				this.IsBusy = false;
			}
		}
		#endregion
	}
}
