/*
 * Holds the app-wide subscription scheme and access-control record and answers whether content,
 * features and cloudbooks may be opened. Initialize must run first. It hooks the authentication,
 * licence-validation and account-refresh events and seeds Scheme and AccessControl from the
 * current session. Those handlers later replace AccessControl, and two of them broadcast the
 * change through OnSubscriptionChanged. The cloudbook check can also write a licence's cloudbook
 * settings back into AccessControl, which changes later reads.
 */
using QRModels.Infrastructure;
using QRModels.Services;
using ObvoRio.Infrastructure;
using static ObvoRio.Infrastructure.LicenseManager;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Linq;
using Utils;

namespace QRModels.ViewModels
{
	public class SubscriptionManager
	{
		SchemeAccessControl _accessControl;
		/// <summary>
		/// Single shared instance behind a private constructor, so every caller sees the same
		/// AccessControl.
		/// </summary>
		public static readonly SubscriptionManager Instance = new SubscriptionManager();

		short _scheme;
	    public SchemeAccessControl AccessControl { get { return _accessControl; } set { _accessControl = value; } }
		public short Scheme { 
			get { return _scheme; }
			set { 
				_scheme = value;
				QR.Instance.Logger.Info(string.Format("Scheme updated to {0}", value));
			}
		}

        SubscriptionManager()
		{

        }

		public void Initialize()
		{
			// Each call attaches these handlers again, so calling Initialize twice makes every
			// event run its handler twice.
			GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
			GlobalEventManager.Instance.OnLicenceValidated += Instance_OnLicenceValidated;
			GlobalEventManager.Instance.OnAccountRefreshed += Instance_OnAccountRefreshed;

			var env = QR.Instance.Plugins.GetEnvConfig();

			var session = SessionManager.Instance.Session;
			// Without a session the scheme falls back to 1 and AccessControl becomes null, so the
			// shortcut properties below return null.
			this.Scheme = session == null ? (short)1 : session.Model.Subscription.GetSchemeType();
			AccessControl = SessionManager.Instance.Session?.Model.Subscription.AccessControl;
		}

		async void Instance_OnAccountRefreshed()
		{
			var env = QR.Instance.Plugins.GetEnvConfig();
			// When the environment has licence checking on, account refreshes are ignored here and
			// nothing is fired.
			if (env.CheckLicence)
				return;
			if (SessionManager.Instance.Session.IsMellelixSuiteMobileAccessLicence)
			{
				this.Scheme = SessionManager.Instance.Session.Model.MellelixLicence.MobileAppSchemeID.Value;
				AccessControl = SessionManager.Instance.Session.Model.MellelixLicence.MobileAccessControl;
			}
			else
			{
                this.Scheme = (SessionManager.Instance.Session?.Model.Subscription.GetSchemeType()).Value;
                AccessControl = SessionManager.Instance.Session?.Model.Subscription.AccessControl;
			}
			await GlobalEventManager.Instance.Fire_OnSubscriptionChanged(AccessControl);
		}

		async void Instance_OnLicenceValidated(License obj)
		{
			AccessControl = obj.LicenceInfo.AccessControl;
			await GlobalEventManager.Instance.Fire_OnSubscriptionChanged(AccessControl);
		}

        public bool IsTrial()
		{
			return (int?)SessionManager.Instance.Session?.Model.Subscription.SchemeTypeNew == 4;
		}

        public bool IsBasic()
        {
            return (int?)SessionManager.Instance.Session?.Model.Subscription.SchemeTypeNew == 1;
        }
        /// <summary>
        /// Only AccessControl is taken from the new session; Scheme is left unchanged and no
        /// subscription-changed event is fired.
        /// </summary>
        void Instance_OnAuthenticated(CalroVex.Models.AppSessionInfoModel obj)
		{
			AccessControl = obj.Subscription.AccessControl;
		}

		public FeatureAccessDetail GetContentAccessDetail(ObvoRio.ViewModels.IContent content)
		{
			return GetContentAccessDetail(content.Entity);
		}

		/// <summary>
		/// AccessControl must be set except for QRConsumerUpdate, which gets a new detail with
		/// IsEnabled and AllowSearch set, and for unlisted entities, which get null. For rules, Act
		/// and ActUpdate map to ActsAccess, and any other or missing rType maps to RuleAccess.
		/// </summary>
		public FeatureAccessDetail GetContentAccessDetail(OMTypes.EntityType entity, OMTypes.RuleType? rType = null)
		{
			switch (entity)
			{
				case OMTypes.EntityType.QRConsumerUpdate:
					return new FeatureAccessDetail{ IsEnabled = true, AllowSearch = true};
				case OMTypes.EntityType.OM:
					return AccessControl.OMAccess;
				case OMTypes.EntityType.ReadersForum:
					return AccessControl.RFAccess;
				case OMTypes.EntityType.CaseLaw:
				case OMTypes.EntityType.Clarification:
					return AccessControl.CLAccess;
				case OMTypes.EntityType.MCQ:
					return AccessControl.MCQAccess;
                case OMTypes.EntityType.Cloudbooks:
                    return AccessControl.CloudbooksAccess;
                case OMTypes.EntityType.Rule:
					if (rType != null)
					{
						switch (rType)
						{
							case OMTypes.RuleType.Act:
							case OMTypes.RuleType.ActUpdate:
								return AccessControl.ActsAccess;
							default:
								return AccessControl.RuleAccess;
						}
					}
					return AccessControl.RuleAccess;
				default:
					return null;
			}
		}

		FeatureAccessDetail GetDownloadAccessDetail()
		{
			return AccessControl.DownloadRequest;
		}

		FeatureAccessDetail GetFeatureAccessDetail(AppFeatureType featureType)
		{
			return AccessControl.DownloadRequest;
		}

		/// <summary>
		/// True only when cloudbook access carries a magazine subscription and the current UTC time
		/// falls within its dates; a missing access record or subscription gives false.
		/// </summary>
		public bool HasMagazineAccess()
		{
			var cbookAccess = CloudbooksAccess;
			if (cbookAccess?.MagSubscription is MagSubscription mag && Utilities.DateUtils.IsWithinRange(DateTime.UtcNow, mag.StartDate, mag.EndDate))
			{
				return true;
			}
			return false;
		}

		public MagSubscription MagAccess => CloudbooksAccess?.MagSubscription;

		/// <summary>
		/// Checks run in order and the first match wins: cloudbooks disabled, plan access, the
		/// newest enabled active licence with cloudbooks, then the build's own flag. Only the first
		/// failure sets DisplayAccessLink, and a session is needed once the first two checks pass.
		/// </summary>
		public (bool HasAccess, bool DisplayAccessLink, string Reason) _CheckAccess(EBookViewModel vm, Taltevo.CommonTypes.EBookBuildInfo build)
		{
			if (!(CloudbooksAccess?.IsEnabled ?? false))
			{
				return (false, true, "Access to Mellelix Cloudbooks is not enabled for the current subscription plan");
			}
			if (CloudbooksAccess?.InPlanAccess ?? false)
			{
				return (true, false, string.Empty);
			}
			var licences = SessionManager.Instance.Session.Model.Licences;
			// Sorting newest first by CreatedUtc before filtering makes FirstOrDefault pick the
			// most recently created qualifying licence.
			var magLicenses = licences?.OrderByDescending(l => l.CreatedUtc).Where(l => l.IsEnabled && l.IsActive && l.AccessControl.CloudbooksAccess.IsEnabled);
			var lic = magLicenses?.FirstOrDefault();
			if (lic != null)
			{
				// first check if the licence purchased from mobile. If so use it for access control.
				if(SessionManager.Instance.Session.IsMellelixSuiteMobileAccessLicence == false)
					AccessControl.CloudbooksAccess = lic.AccessControl.CloudbooksAccess;
				// Unless the session holds a mobile-suite licence, this licence's cloudbook
				// settings have just replaced AccessControl.CloudbooksAccess. Later calls
				// therefore see them in the first two checks and in MagAccess.
				if (lic.AccessControl.CloudbooksAccess.InPlanAccess)
				{
					return (true, false, string.Empty);
				}
				var magAccess = lic.AccessControl.CloudbooksAccess.MagSubscription;
				if (magAccess != null)
				{
					// Only today's UTC date is compared here, whereas HasMagazineAccess compares
					// the full current UTC time.
					var now = DateTime.UtcNow.Date;
					if (now.IsBetween(magAccess.StartDate, magAccess.EndDate))
					{
						return (true, false, "");
					}
				}
			}
			// A build marked accessible grants access without plan or licence cover; a null build
			// falls through to the purchase message.
			if (build?.IsAccessible == true)
			{
				return (true, false, String.Empty);
			}
			return (false, false, "Kindly purchase this cloudbook from our website to access it");
		}

		/// <summary>
		/// Handbooks reuse the same check, but a denial gets the handbook reason and upgradeNeeded
		/// is cleared. For example, disabled cloudbooks give (false, true, …) from _CheckAccess and
		/// (false, false, handbook message) here.
		/// </summary>
		public (bool carryOn, bool upgradeNeeded, string reason) CanAccessCloudbook(EBookViewModel vm, Taltevo.CommonTypes.EBookBuildInfo build)
		{
			if (vm.IsHandbook)
			{
				var result = _CheckAccess(vm, build);
				if (!result.HasAccess)
				{
					return (false, false, "Kindly purchase Brivetro's Handbook Cloudbook or validate the current edition of Brivetro's Handbook to get free access to this cloudbook");
				}
				return result;
			}
			return _CheckAccess(vm, build);
		}

        public FeatureAccessDetail OMAccess => AccessControl?.OMAccess;
        public FeatureAccessDetail CLAccess => AccessControl?.CLAccess;
        public FeatureAccessDetail Bookmarks => AccessControl?.Bookmarks;
        public FeatureAccessDetail RFAccess => AccessControl?.RFAccess;
        public FeatureAccessDetail ActsAccess => AccessControl?.ActsAccess;
        public FeatureAccessDetail RuleAccess => AccessControl?.RuleAccess;
        public FeatureAccessDetail CloudbooksAccess => AccessControl?.CloudbooksAccess;
        public FeatureAccessDetail MCQAccess => AccessControl?.MCQAccess;
        public FeatureAccessDetail MellelixSearch => AccessControl?.EntitySearch;
        public FeatureAccessDetail AskTaltevo => AccessControl?.AskTaltevoAccess;
		public bool IsMagazineLicence => HasMagazineAccess();
	}
}
