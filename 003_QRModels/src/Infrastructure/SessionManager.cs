/*
 * Holds the app's signed-in session and keeps it in step with the server and local storage.
 * Initialize restores the session JSON saved by PersistSession, then either validates a suite
 * licence or refreshes account data, checks the mobile number and fires global authenticated
 * events; Authenticate does the same after a fresh login. Every OnAuthenticated event runs
 * CheckLicence through the constructor's subscription. Refresh, RefreshSubscription and the
 * licence switches change Session.Model and, on success, end in PersistSession, which rebuilds the
 * view model and account info and writes them back to storage. Many failures are logged and turned
 * into global events or alerts instead of being thrown.
 */
using QRModels;
using QRModels.Infrastructure;
using QRModels.Interfaces;
using QRModels.ViewModels;
using ObvoRio.Services;
using ObvoRio.ViewModels;
using ObvoRio.ViewModels.Adhoc;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using Taltevo.CommonTypes.ExternalBrowserModels;
using CalroVex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using QRViewModelInvoker = ObvoRio.ViewModels.QR;
using QDataManager = ObvoRio.Services.SessionData;



namespace ObvoRio.Infrastructure
{
	//SessionManager is a singleton class to maintain the login session at any point in time
	//it is maintained in the file system of the app and seeded os startup
	public class SessionManager : ISessionManager
	{
		/// <summary>
		/// Cached after the first successful lookup; a null result from the provider is not cached,
		/// so the next read tries again.
		/// </summary>
		private static ISessionManager _Instance;
		/// <summary>
		/// The fixed passphrase passed to each auth-data read and write in this class, so data
		/// saved here can be read back by Initialize.
		/// </summary>
		private const string PASSPHRASE = "obvorio";
		/// <summary>
		/// Re-entry guard for Initialize. It is reset on the offline path and at the end of the
		/// method, including after caught exceptions.
		/// </summary>
		private bool initializing = false;

		/// <summary>
		/// Set from outside to verify a mobile number: VerifyMobile passes the current number and
		/// takes a non-empty return as the verified number; null or empty means not verified.
		/// </summary>
		public Func<string, string> OnVerifyMobile { get; set; }

		public static ISessionManager Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = QRViewModelInvoker.ServiceProvider.GetService(typeof(ISessionManager)) as ISessionManager; ;
				}

				return _Instance;
			}
		}
		private AppSessionInfoViewModel session;
		/// <summary>The signed-in session; the services send its credentials with each call.</summary>
		public AppSessionInfoViewModel Session { get => session; private set { session = value; ClientServiceBase.Session = value?.Model; } }
		public AccountInfoViewModel AccountInfo => Session?.AccountInfo;
		public string LicenceKey { get; set; }
		public LicenseManager.License Licence { get; set; }
		private IStorageService Storage { get; set; }
		private ILoggingService Logger { get; set; }
		private IQRPlugins Plugins { get; set; }
		private IAlert Alert { get; set; }
		private IDevice DeviceSvc { get; set; }
		public Taltevo.CommonTypes.DeviceInfo Device => Session?.Model.Device;

		public ObvoRio.Services.IDataServices DataSvc { get; set; }

		public SessionManager(IQRPlugins plugins, Services.IDataServices services, IStorageService storage, ILoggingService logger, IAlert alert, IDevice device)
		{
			// Through these subscriptions, each authenticated event runs CheckLicence and each
			// logout event drops the account info.
			GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
			GlobalEventManager.Instance.OnLogout += Instance_OnLogout;
			DataSvc = services;
			Storage = storage;
			Logger = logger;
			Alert = alert;
			DeviceSvc = device;
			Plugins = plugins;
		}

		private void Instance_OnLogout()
		{
			if(Session != null)
			{
				// Only the account info is cleared; Session stays, so IsAuthenticated remains true
				// until Logout nulls it.
				Session.AccountInfo = null;
			}
		}

		public bool IsAuthenticated => Session != null;
		public bool IsOfflineMode { get; private set; }
		/// <summary>
		/// True when the restored session is null or lacks account info, a persisted date or a
		/// subscription. Initialize then refreshes in the foreground and skips the delayed
		/// background refresh; a complete session is used at once and refreshed 40 seconds later.
		/// </summary>
		private bool CanRefresh(AppSessionInfoViewModel session)
		{

			if (session == null)
			{
				return true;
			}

			if (session.AccountInfo == null)
			{
				return true;
			}

			if (!session.LastPersistedDate.HasValue)
			{
				return true;
			}

			if (((Taltevo.CommonTypes.AppUserDetail)session.Model)?.Subscription == null)
			{
				return true;
			}


			return false;
		}
		private string AuthFileName { get; set; }

		public async Task Initialize(bool offline = false)
		{
			if (initializing)
			{
				return;
			}

			initializing = true;

			// Null means no saved session, which leads to the auth-required event instead of a
			// restore.
			string authData = Storage.GetAuthData(PASSPHRASE);
			if (authData != null)
			{
				try
				{
					IsOfflineMode = false;
					// The JSON is the session view model as serialized by PersistSession or
					// VerifyMobile.
					AppSessionInfoViewModel session = Newtonsoft.Json.JsonConvert.DeserializeObject<AppSessionInfoViewModel>(authData);
					Session = session;
					ClientServiceBase.Session = Session.Model;

					// An offline start uses the stored session as it is, with no licence, account
					// or device checks; CheckLicence later returns early because IsOfflineMode is
					// set.
					if (offline)
					{
						IsOfflineMode = true;
						// Reset here because the return below skips the reset at the end of the
						// method.
						initializing = false;

						await GlobalEventManager.Instance.Fire_OnOfflineMode();
						await GlobalEventManager.Instance.Fire_OnAuthenticated(Session.Model);
						return;
					}

					// True when a suite licence key was present and handled, whether kept or
					// switched to the mobile plan; the generic refresh below is then skipped.
					if (await ValidateExpiry())
					{
						await GlobalEventManager.Instance.Fire_OnAuthenticated(Session.Model);
						await GlobalEventManager.Instance.Fire_OnAccountRefreshed();

						return;
					}

					// Example: a stored session without LastPersistedDate gives true, so
					// PersistSession rebuilds the account info and Refresh revalidates before any
					// event fires.
					bool canRefresh = CanRefresh(session);
					if (canRefresh)
					{
						// Passes false so that the account-refreshed event fires only once, below.
						await PersistSession(session.Model, false);
						await Refresh(false);
					}

					// Asks for verification only when the account's mobile number is not yet
					// verified.
					await VerifyMobile(true);

					await GlobalEventManager.Instance.Fire_OnAuthenticated(Session.Model);
					await GlobalEventManager.Instance.Fire_OnAccountRefreshed();

					// StartNew with an async lambda yields a task for the lambda's start. Awaiting
					// it returns once the lambda reaches its first await, so the 40-second wait
					// and the device checks run after Initialize has finished.
					await Task.Factory.StartNew(async () =>
					{

						if (Plugins.GetEnvConfig().CheckLicence)
						{
							 /* License approval is done in CheckLicence()
							 */
							 return; 
						}

						await Task.Delay(40000);

						// Only sessions that were complete at startup get this delayed refresh;
						// incomplete ones were already refreshed above.
						if (!canRefresh)
						{
							try
							{
								await Refresh(true);

								// Refresh sets Device to null when the server error mentions "user
								// not active" or "not registered"; the device event fires and the
								// user is logged out.
								if (Session.Model.Device == null)
								{
									//Remote disabled device //loggedIn device deleted
									await GlobalEventManager.Instance.Fire_InactiveDevice(null);
									await Logout();
									return;
								}
								else if (!Session.Model.Device.IsActive)
								{
									Logger.Info($"Inactive Device - Current Subscription {session.Model.Subscription.GetSchemeType()}");
									await GlobalEventManager.Instance.Fire_InactiveDevice(Session.Model.Device);
									// Refresh marks the device inactive for other "not active"
									// errors. The app quits unless the environment config allows
									// sessions on inactive devices.
									if (!Plugins.GetEnvConfig().AllowSessionOnInactiveDevice)
									{
										Plugins.QuitApplication();
										return;
									}
								}

								// Set by Refresh when the error mentions "exceed"; the
								// inactive-device event fires, but the session continues.
								if (session.Model.IsDeviceLimitExceeds)
								{
									Logger.Info("Device Exceeds!");
									await GlobalEventManager.Instance.Fire_InactiveDevice(Session.Model.Device);
								}
							}
							catch (Exception ex)
							{
								Logger.Error(ex, ex.Message);
							}
						}
					});
				}
				catch (HttpRequestException e)
				{
					// Network failures during the restore are only logged, and the deserialized
					// session stays in place.
					Logger.Error(e, e.Message);
				}
				catch (Exception ex)
				{
					// Any other failure, including JSON that cannot be parsed, is shown as an
					// alert.
					Alert.Error("Error", ex.Message);
				}
			}
			else
			{
				await GlobalEventManager.Instance.Fire_AuthRequired();
			}

			initializing = false;
		}

		/// <summary>
		/// Returns false when there is no suite licence key or the server's licence list has no
		/// entry for it; Initialize then falls back to the normal refresh. Otherwise it keeps the
		/// licence without registering it again or, once expired, switches to the mobile
		/// subscription and refreshes; it returns true in both cases.
		/// </summary>
		private async Task<bool> ValidateExpiry()
		{
			if (string.IsNullOrEmpty(Session.Model.MellelixLicenceKey))
			{
				return false;
			}

			// SingleOrDefault throws if the list holds the key more than once.
			LicenceInfo existingLic = (await DataSvc.Session.GetLicenceInfo()).SingleOrDefault(l => l.LicenceKey == Session.Model.MellelixLicenceKey);

			if (existingLic == null)
			{
				return false;
			}

			////Mellelix licence is expired
			if (Utilities.DateUtils.EndOfTheDay(DateTime.UtcNow) > Utilities.DateUtils.EndOfTheDay(existingLic.Expiry.Value))
			{
				// Reached when the current UTC time, passed through DateUtils.EndOfTheDay, is
				// later than the expiry passed through the same call.
				QR.Instance.Alert.ShortToast("Information", "Your Mellelix Licence has expired. Switching to subscribed mobile plan");

				await SwitchToMobileLicence();
				await Refresh(false);
				return true;
			}

			await SwitchToMellelixLicence(existingLic, register: false);
			return true;
		}
		/// <summary>
		/// Sends the stored auth hash with the app version, email and machine ID for server
		/// validation; the returned data is not used here.
		/// </summary>
		public async Task ValidateSession()
		{
			var sessionKeyInfo = new AppAuthInfo()
			{
				AppVersion = DeviceSvc.GetAppVersion(),
				UserEmail = AccountInfo.EmailAddress,
				UUID = DeviceSvc.GetMachineID(),
				Hash = Session.Model.Session.AuthData
			};

			 await DataSvc.Session.SessionValidate(sessionKeyInfo);
		}

		/// <summary>
		/// Builds a fresh AccountInfoViewModel from Session.Model, using empty strings, BookPost
		/// and false when CustomerDetail is missing. It then loads the configuration and the
		/// default address from the server.
		/// </summary>
		public async Task<AccountInfoViewModel> UpdateAccount(bool sendEvent = true)
		{
			var current = new AccountInfoViewModel(DataSvc, this)
			{
				Name = Session.Model.Account.Name,
				EmailAddress = Session.Model.Account.UserEmail,
				CustomerCode = Session.Model.Account.CustomerCode,
				Mobile = Session.Model.Account.Mobile,
				MobileVerified = Session.Model.Account.MobileVerified,
				Subscription = Session.Model.Subscription,
				IsAgent = Session.Model.Account.CustomerDetail?.CustType == CustomerType.Agent,
				IsGovernment = Session.Model.Account.CustomerDetail?.CustType == CustomerType.Government,
				AddressLine1 = Session.Model.Account.CustomerDetail?.AddressLine1 ?? string.Empty,
				AddressLine2 = Session.Model.Account.CustomerDetail?.AddressLine2 ?? string.Empty,
				Pin = Session.Model.Account.CustomerDetail?.Pin ?? string.Empty,
				PreferredDispatchMode = Session.Model.Account.CustomerDetail?.PreferredDispatchMode ?? DispatchMode.BookPost,
				FulfilledByTaltevo = Session.Model.Account.CustomerDetail?.FulfilledByTaltevo ?? false
			};

			current.Configuration = await DataSvc.Utils.GetConfiguration();
			// This assignment must come before the AccountInfo uses below, because AccountInfo
			// reads Session.AccountInfo.
			Session.AccountInfo = current;

			// A suite licence with mobile access replaces the subscription's access control and
			// scheme with the licence's mobile values.
			if (Session.IsMellelixSuiteMobileAccessLicence)
			{
				Session.Model.Subscription.AccessControl = Session.Model.MellelixLicence.MobileAccessControl;
				Session.Model.Subscription.SchemeTypeNew = Session.Model.MellelixLicence.MobileAppSchemeID.Value;
			}

			var defaultAddress = await DataSvc.Web.GetCustomerDefaultAddress(Session.Model.Account.CustomerCode);
			AccountInfo.DefaultAddress = defaultAddress;

			// An account without a mobile number takes the one from the default address.
			if(string.IsNullOrEmpty(AccountInfo.Mobile))
			{
				AccountInfo.Mobile = AccountInfo.DefaultAddress.MobilePhone;
			}

			// PersistSession passes its own flag here, so the restore in Initialize can hold this
			// event back and fire it once itself.
			if (sendEvent)
			{
				await GlobalEventManager.Instance.Fire_OnAccountRefreshed();
			}

			return current;

		}

		/// <summary>
		/// Returns true without prompting when no handler is set, or when skipIfVerified is true
		/// and the number is already verified. Otherwise the handler runs on a pool thread; a
		/// non-empty answer marks both the view model and the model as verified and saves the
		/// session.
		/// </summary>
		public async Task<bool> VerifyMobile(bool skipIfVerified)
		{
			if (OnVerifyMobile == null)
			{
				return true;
			}

			if (AccountInfo.MobileVerified && skipIfVerified)
			{
				return true;
			}

			return await Task<bool>.Run(() =>
			{
				string result = OnVerifyMobile?.Invoke(AccountInfo.Mobile) ?? string.Empty;
				if (!string.IsNullOrEmpty(result))
				{
					AccountInfo.MobileVerified = Session.Model.Account.MobileVerified = true;
					AccountInfo.Mobile = Session.Model.Account.Mobile = result;

					//Update the session data
					Storage.PersistAuthData(Newtonsoft.Json.JsonConvert.SerializeObject(Session), PASSPHRASE);
					return true;
				}

				return false;
			});


		}

		/// <summary>
		/// Returns at once; the auth-required event is started on another task and not awaited.
		/// </summary>
		public bool CheckAuth()
		{
			if (!IsAuthenticated)
			{
				Task t = Task.Factory.StartNew(async () =>
				{
					await GlobalEventManager.Instance.Fire_AuthRequired();
				});

				return false;
			}

			return true;
		}

		/// <summary>
		/// Exceptions are sorted by their lower-cased message, and the first matching filter wins:
		/// a message containing both "expired" and "invalid" raises the licence-expired event.
		/// KeyNotFoundException logs the user out. Unmatched errors are logged and then shown as an
		/// alert after 30 seconds.
		/// </summary>
		public async Task CheckLicence()
		{

			try
			{
				if (this.IsOfflineMode)
				{
					return;
				}

				if (Plugins.GetEnvConfig().CheckLicence)
				{
					if (AccountInfo != null)
					{
						// Runs only when account info is loaded; the resulting licence and its
						// product key are kept on this manager.
						var lm = new LicenseManager(this);
						var licence = await lm.CheckLicence();

						 this.Licence = licence;
						 this.LicenceKey = licence.ProductKey;

					}
				}

				// IAP initialization is requested after a check that does not throw, including
				// when licence checks are switched off.
				await GlobalEventManager.Instance.Fire_RequestIAPInit();

			}
			catch(KeyNotFoundException ke)
			{
				this.Logger.Error(ke, ke.Message);
				await this.Logout();
			}
			catch (Exception ex) when (ex.Message.ToLower().Contains("expired"))
			{
				this.Logger.Error(ex, ex.Message);
				await GlobalEventManager.Instance.Fire_LicenceExpired(ex);
			}
			catch (Exception ex) when (ex.Message.ToLower().Contains("limit exceeded") 
				|| ex.Message.ToLower().Contains("invalid")
				|| ex.Message.ToLower().Contains("suspended")
				|| ex.Message.ToLower().Contains("approved"))
			{
				this.Logger.Error(ex, ex.Message);
				await GlobalEventManager.Instance.Fire_InvalidLicence(ex);
			}
			catch (Exception ex)
			{
				this.Logger.Error(ex, ex.Message);
				await Task.Delay(30000);
				this.Alert.Error("Licence Error", ex.Message);

			}

			// Runs after every path except the early offline return.
			await this.InitBookmarks();

		}
		/// <summary>
		/// Async void handler that runs on every OnAuthenticated event, including those fired by
		/// Initialize and Authenticate.
		/// </summary>
		private async void Instance_OnAuthenticated(AppSessionInfoModel obj)
		{
			await this.CheckLicence();
		}

		private async Task InitBookmarks()
		{
		}

		/// <summary>
		/// Logs in, stores the session with the account-refreshed event, checks the mobile number,
		/// then fires the authenticated event, which in turn runs CheckLicence.
		/// </summary>
		public async Task<AppSessionInfoModel> Authenticate(LoginInfoModel loginInfo)
		{
			var result = await DataSvc.Session.Login(loginInfo);
			await PersistSession(result);
			await VerifyMobile(true);

			await GlobalEventManager.Instance.Fire_OnAuthenticated(Session.Model);

			return result;
		}
		/// <summary>
		/// Wraps the model in a new view model, so the Session setter also updates
		/// ClientServiceBase. UpdateAccount reads this new Session, so the order of these steps
		/// matters. LastPersistedDate gets today's UTC date, which CanRefresh checks on the next
		/// start.
		/// </summary>
		private async Task PersistSession(AppSessionInfoModel obj, bool sendEvent = true)
		{
			if (obj == null)
			{
				throw new UnauthorizedAccessException("Session object in null");
			}

			this.Session = new AppSessionInfoViewModel(obj);
			var accountInfo = await UpdateAccount(sendEvent);
			this.Session.AccountInfo = accountInfo;
			this.Session.LastPersistedDate = DateTime.UtcNow.Date;
			// A test user's session is kept in memory and not written to storage here.
			if (!accountInfo.IsTestUser)
			{
				Storage.PersistAuthData(Newtonsoft.Json.JsonConvert.SerializeObject(Session), PASSPHRASE);
			}
		}

		public async Task RefreshSubscription()
		{

			if (Session.IsMellelixSuiteMobileAccessLicence)
			{
				//Mellelix Licences access control will be set at session validation
				return;
			}
			// The new subscription is saved through PersistSession, which also fires the
			// account-refreshed event.
			var s = await DataSvc.Session.GetAppSubscription();
			Session.Model.Subscription = s;
			await PersistSession(Session.Model);
		}

		/// <summary>
		/// Revalidates with the server and copies the subscription, counts, consumables, customer
		/// detail, device and licences into Session.Model before persisting. On any error it
		/// returns false after turning the message into the device flags that the background check
		/// in Initialize reads.
		/// </summary>
		public async Task<bool> Refresh(bool sendEvent = false)
		{
			var result = true;
			try
			{
				var u = await DataSvc.Session.SessionValidate(new AppAuthInfo
				{
					AppVersion = LicenseManager.GetAppVersion(),
					UserEmail = Session.Model.Account.UserEmail,
					Hash = Session.Model.Session.AuthData,
					UUID = LicenseManager.GetMachineID()
				});

				Session.Model.Subscription = u.Subscription;
				Session.Model.SubjectwiseCount = u.SubjectwiseCount;
				Session.Model.NewOMList = u.NewOMList;

				Session.Model.Consumables = u.Consumables;
				Session.Model.Account.CustomerDetail = u.UserDetail;
				Session.Model.Device = u.DeviceInfo;
				Session.Model.Licences = u.Licences;
				// The mobile state comes from the server's customer detail and overrides what was
				// stored.
				this.AccountInfo.MobileVerified = Session.Model.Account.CustomerDetail.MobileNumberIsVerified;
				this.AccountInfo.Mobile = Session.Model.Account.CustomerDetail.MobileNumber;

				if (Session.IsMellelixSuiteMobileAccessLicence)
				{
					//Mellelix Licences access control will be set at session validation
					Session.Model.Subscription.AccessControl = Session.Model.MellelixLicence.MobileAccessControl;
				}

				await PersistSession(Session.Model, sendEvent);
			}
			catch (Exception ex)
			{
				// Example: "User not active" in lower case contains both phrases. Device becomes
				// null here, so the next check skips the IsActive flag, and Initialize later logs
				// out.
				if (ex.Message.ToLower().Contains("user not active") || ex.Message.ToLower().Contains("not registered"))
				{
					Session.Model.Device = null;
				}

				if (ex.Message.ToLower().Contains("not active") && Session.Model.Device != null)
				{

					Session.Model.Device.IsActive = false;
				}

				// Any message containing "exceed" sets the device-limit flag.
				if (ex.Message.ToLower().Contains("exceed"))
				{
					Session.Model.IsDeviceLimitExceeds = true;
				}
				this.Logger.Error(ex, ex.Message);
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Clears stored auth and, when licence checks are on, the licence, then fires sign-out
		/// before nulling Session so handlers can still read it. A failure stops the sequence and
		/// is only logged, which leaves Session set.
		/// </summary>
		public async Task Logout()
		{

			try
			{
				Logger.Info("Logout - " + this.AccountInfo?.EmailAddress);

				Storage.ClearAuthData();
				if (Plugins.GetEnvConfig().CheckLicence)
				{
					new LicenseManager(this).ClearLicence();

				}

				await GlobalEventManager.Instance.Fire_OnSignOut();

				Session = null;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, ex.Message);
			}
		}

		public async Task<AddressInfo> SetDefaultAddress(AddressInfo address)
		{
			try
			{
				return await this.DataSvc.Web.SetCustomerDefaultAddress(Session.Model.Account.CustomerCode, address.ID);
			}
			catch (Exception ex)
			{
				// On failure the error is logged and alerted, and the passed address is returned
				// unchanged.
				this.Logger.Error(ex, ex.Message);
				this.Plugins.Alert.Error("Error", ex.Message);
				return address;
			}
		}

		public AddressInfo SetDefaultAddress()
		{
			return null;

		}

		/// <summary>
		/// With register true, the key is first registered against this device's UUID and the
		/// server's licence is used; otherwise the given licence is used as it is. The mobile
		/// plan's access control is fetched for the licence's MobileAppSchemeID and given the
		/// licence's CloudbooksAccess and a prefixed plan name. It is stored as
		/// MobileAccessControl, and the session is persisted. Errors are only logged.
		/// </summary>
		public async Task SwitchToMellelixLicence(LicenceInfo model, bool register = true)
		{
			try
			{
				LicenceInfo lic;
				if(register)
				{
					lic = await Plugins.Services.Session.RegisterLicenceKey2(model.LicenceKey, Device.UUID);
				}
				else
				{
					lic = model;
				}
				
				var ac = lic.AccessControl;

				var planInfo = await Plugins.Services.Subscription.GetAppSchemeAccessControl(lic.MobileAppSchemeID.Value);
				
				planInfo.AccessControl.CloudbooksAccess = ac.CloudbooksAccess;

				lic.MobileAccessControl = planInfo.AccessControl;
				lic.MobileAccessControl.PlanName = "Mellelix Suite (MA)- " + planInfo.AccessControl.PlanName + " access";

				Session.Model.MellelixLicence = lic;
				Session.Model.MellelixLicenceKey = lic.LicenceKey;

				await PersistSession(Session.Model);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, ex.Message);
			}
		}
		/// <summary>
		/// Clears the suite licence fields before RefreshSubscription fetches and persists the app
		/// subscription; errors are only logged.
		/// </summary>
		public async Task SwitchToMobileLicence()
		{
			try
			{
				Session.Model.MellelixLicenceKey = null;
				Session.Model.MellelixLicence = null;
				await this.RefreshSubscription();
			}
			catch (Exception ex)
			{

				Logger.Error(ex, ex.Message);
			}
		}
	}
}
