/*
 * Central application view model, reached as a lazily resolved singleton through a static service
 * provider. ConfigureServices registers the environment options, the platform services and the
 * shared singletons. Initialize then runs once under a lock and starts the subject search; when
 * subjects arrive, it fills Subjects, fires init-completed and starts the session. Global events
 * feed back into it: authentication sets the greeting and the registration flag, logout clears
 * them, and connectivity changes toggle IsConnected and may retry the subject search. Commands
 * hand login, registration, product registration and sign-out to the plugin prompts,
 * LicenseManager and the session.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ObvoRio.Infrastructure;
using System.Linq;
using CalroVex.Models;
using System.Collections.ObjectModel;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using ObvoRio.Services;
using Newtonsoft.Json;
using QRModels.Infrastructure;
using QRModels.Interfaces;
using QRModels.Services;
using Microsoft.Extensions.DependencyInjection;

namespace ObvoRio.ViewModels
{
    public class QR : BaseViewModel
    {
        static QR _Instance;
        public static IQRPluginFactory PluginFactory { get; set; }
        public class ProductKeyInfo
        {
            public string ProductKey { get; set; }
        }
        /// <summary>
        /// Resolved from ServiceProvider on first access and cached. If the container returns
        /// nothing, the cache stays null and the next access tries again.
        /// </summary>
        public static QR Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = ServiceProvider.GetService(typeof(QR)) as QR;
                return _Instance;
            }
        }
        /// <summary>
        /// Instance and Session both read this, so it has to be assigned before either is used.
        /// </summary>
        public static System.IServiceProvider ServiceProvider {  get; set; }
        public static IServiceCollection ServiceCollection { get; set; }
        /// <summary>
        /// ConfigureServices
        /// </summary>
        /// <param name="platformConfigFunc">A configration function to be invoked for deriving classes from platform specific project.
        /// for example, WinQR will register all its services using this function.
        /// </param>
        public static void ConfigureServices(IServiceCollection services, Action<IServiceCollection> platformConfigFunc, 
            Type pluginType, IQREnvironment options)
        {
            ServiceCollection = services;
            services.AddSingleton<IQREnvironment>(options); // use Startup options - dependency injection.
            // The platform callback runs after the options are added and before the common
            // registrations. With the Microsoft container, a later registration of the same
            // service type wins for single-service resolution, so the common registrations take
            // precedence over platform ones of the same type.
            platformConfigFunc(services);
            ConfigureServices(services, pluginType);
        }

        /// <summary>
        /// Configures all QR common implementation services
        /// </summary>
        /// <param name="services"></param>
        private static void ConfigureServices(IServiceCollection services, Type pluginType)
        {
            services.AddSingleton<ISessionManager, SessionManager>();
            services.AddSingleton<OMService>();
            services.AddSingleton<ISessionService, AppSessionService>();
            services.AddSingleton<SubscriptionService>();
            services.AddSingleton<WebService>();
            services.AddSingleton<ItemsService>();
            services.AddSingleton<UtilityService>();
            services.AddSingleton<EBookService>();
            services.AddSingleton<TeldaLiaService>();
            services.AddSingleton<ShoppingCartService>();
            services.AddSingleton<IDataServices, Service>();
            services.AddSingleton<IEBookManager, EBookManager>();

            // Registered as a singleton, so the container constructs QR once, passing itself as
            // the IServiceProvider argument.
            services.AddSingleton(typeof(QR));
            // Binds the caller-supplied pluginType as the IQRPlugins implementation.
            services.AddSingleton(typeof(IQRPlugins), pluginType);
            services.AddSingleton<IQRPluginFactory, QRPluginFactoryStd>();
            services.AddSingleton<SubjectSearchVM>();
            
            
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            private set { SetProperty(ref _isConnected, value); }
        }
        private bool _isConnected = true;
        /// <summary>
        /// Guards the IsInitialized / initializing check so only one caller proceeds with
        /// initialization.
        /// </summary>
        object initLock = new object();
        /// <summary>
        /// Two independent content managers: one for normal content and one for global search.
        /// Logout clears only the first.
        /// </summary>
        public IContentManager ContentManager { get; } = new ContentManager();
        public IContentManager GlobalSearchContentManager { get; } = new ContentManager();

        ViewType _currentView = ViewType.OMView;
        public event Action<ViewType> OnCurrentViewChanged;

        public ObservableCollection<SubjectInfoViewModel> Subjects { get; set; } = new ObservableCollection<SubjectInfoViewModel>();

        public QR(System.IServiceProvider sp)
        {
            // CanSignIn reads false while IsBusy is true, so sign-in stays unavailable until
            // initialization clears it.
            IsBusy = true;
            GlobalEventManager.Instance.OnConnectivityChanged += Instance_OnConnectivityChanged;
            GlobalEventManager.Instance.SubjectsLoaded += Instance_SubjectsLoaded;
            GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
            GlobalEventManager.Instance.OnLogout += Instance_OnLogout;
            GlobalEventManager.Instance.CurrentSubjectChanged += Instance_CurrentSubjectChanged;
            GlobalEventManager.Instance.OnAuthRequired += Instance_OnAuthRequired;
            GlobalEventManager.Instance.OnAccountRefreshed += Instance_OnAccountRefreshed;
            GlobalEventManager.Instance.OnInitCompleted += Instance_OnInitCompleted;
        }
        
        public bool IsInitialized { get; private set; }

        #region UI Mgmt
       
        public string AppVersion
        {
            get
            {
                // Null when Plugins has not been set.
                return Plugins?.Device.GetAppVersion();
            }
        }
        #endregion

        #region Plans
        public bool IsTrialOrBasicPlan { get
            {
                // Not cached; each read queries SubscriptionManager, and RefreshProperties raises
                // the change notification.
                return SubscriptionManager.Instance.IsTrial() ||
                    SubscriptionManager.Instance.IsBasic();
            }
        }

        public string SubscriptionMessage
        {
            get
            {
                // Only the trial state is tested; every other plan state gets the basic-plan text.
                if (SubscriptionManager.Instance.IsTrial())
                    return "You are on a Trial Plan";
                else return "You are on Basic Plan";
            }
        }

        #endregion

        #region Services
        public ISessionManager Session 
        {
            // Resolved on every read. The registration is a singleton, so every read yields the
            // same instance.
            get { return ServiceProvider.GetRequiredService<ISessionManager>(); }
        }


        #endregion

        public async Task Initialize()
        {
            if (Plugins == null)
            {
                throw new Exception("Plugin not initialized");
            }

            IsConnected = true;
            lock (initLock) // only one thread should take care in an app session
            {
                // Returns early if a previous call finished, or if one is still waiting for
                // subjects. initializing is cleared only by the subject callback, the offline path
                // or the catch block.
                if (IsInitialized || initializing)
                    return;
                initializing = true;

                var plugins = Plugins;
                // Copies the plugin prompts into bindable command properties.
                PromptLogin = Plugins.PromptLogin;
                PromptRegistration = Plugins.PromptUserRegistration;
                plugins.GetEnvConfig();
                if (IsConnected)
                {
                    // do normal init
                    try
                    {
                        Logger.Info("Initializing QR...");

                        LicenseManager.Initialize();
                        SubscriptionManager.Instance.Initialize();

                        this.SubjectSearchVM = new SubjectSearchVM();
                        EBooksVM = new EBookSearchVM(false);
                        plugins.ShoppingCart?.Initialize();
                        // Attached before the search is executed so the first result is not
                        // missed. It runs each time OnItemsChanged is raised, so a later search,
                        // such as the reconnect retry, refills Subjects and fires init-completed
                        // again. Exceptions thrown inside this async handler are not caught by the
                        // surrounding catch.
                        this.SubjectSearchVM.OnItemsChanged += async () =>
                        {
                            MCQManager.Instance.Access();
                            Logger.Info("Subjects fetched...");
                            // Clears and re-adds items instead of replacing the collection, so
                            // existing bindings keep observing the same instance.
                            Subjects.Clear();
                            foreach (var subject in this.SubjectSearchVM.Items)
                                Subjects.Add(subject);
                            // Flags are set before the event fires, so handlers already see the
                            // app as initialized.
                            initializing = false;
                            IsInitialized = true;
                            await GlobalEventManager.Instance.Fire_InitCompleted(1);
                            RefreshProperties();

                            // do session initialize 
                            await Session.Initialize(false);
                        };
                        SubjectSearchVM.SearchCommand.Execute(null);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, ex.Message);
                        // Clearing the flag lets a later Initialize call retry, while
                        // IsInitialized stays false.
                        initializing = false;
                        Plugins.Alert.Error("Error", ex.Message);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
                else
                {
                    // offline mode
                    {
                        // Offline initialization happens only when the environment config allows
                        // it.
                        if (plugins.GetEnvConfig().AllowOfflineMode)
                            OfflineInit();
                    }

                }
            }
        }

        private void OfflineInit()
        {
            // Runs on the thread pool after the lock has been released. Unlike the connected path,
            // the session is initialized before init-completed is fired.
            Task.Run(async () =>
            {
                initializing = false;
                IsInitialized = true; // make sure for all views (BindableBase-IsValid) is true
                RefreshProperties();

                // do session initialize 
                await Session.Initialize(isOfflineMode: true);

                await GlobalEventManager.Instance.Fire_InitCompleted(1);

            });
        }

        async Task CheckForAppUpdate()
        {

            try
            {
                Logger.Info("Checking for an updated version...");
                var res = await Plugins.Services.Ebooks.GetAppInfo();
                // Versions are compared as strings, character by character. For example, "2.1"
                // against "2.0" compares greater, so the event fires with "2.1". Any failure is
                // only logged.
                if (string.Compare(res.CurrentVersion, Plugins.GetEnvConfig().AppVersion) > 0)
                {
                    await GlobalEventManager.Instance.Fire_OnUpdateAvailable(res.CurrentVersion);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
            }
        }

        private void Instance_OnConnectivityChanged(bool obj)
        {
            // Connectivity events are ignored entirely when the config disables connectivity
            // checks.
            if (!Plugins.GetEnvConfig().CheckConnectivity)
                return;
            try
            {
                IsConnected = obj;
                if (IsConnected)
                {
                    Logger.Info("Connected to network");
                    Plugins.Alert.LongToast("Network", "Connected to network");
                    // Retries the subject search only when a search view model exists and reports
                    // zero items. If SubjectSearchVM is null, Count yields null, the comparison is
                    // false and nothing runs.
                    if (0 == SubjectSearchVM?.Count)
                        SubjectSearchVM.SearchCommand.Execute(null);
                }
                else
                {
                    Logger.Info("Network connection lost");
                    Plugins.Alert.LongToast("Network", "Network connection lost");
                }
            }
            catch (Exception ex)
            {
                Plugins.Logger.Error(ex, ex.Message);
            }
        }

        private void RefreshProperties()
        {
            // These properties are computed and have no setter that notifies, so bindings are
            // refreshed explicitly.
            OnPropertyChanged(nameof(AppVersion));
            OnPropertyChanged(nameof(IsTrialOrBasicPlan));
            OnPropertyChanged(nameof(LoginName));
            OnPropertyChanged(nameof(SubscriptionMessage));
        }

        private void Instance_OnAccountRefreshed()
        {
            RefreshProperties();
        }

        private void Instance_OnInitCompleted(int stage)
        {
            // The stage argument is ignored; any completion stage marks the instance initialized.
            IsInitialized = true;
            Logger.Info("QR Init Complete ! ...");
        }
        static public ObservableCollection<SubjectInfoViewModel> AllSubjects { get; private set; }
        private void Instance_SubjectsLoaded(IList<SubjectInfoViewModel> obj)
        {
            // Replaced with a fresh copy on every SubjectsLoaded event. Authentication fires that
            // event with Subjects, so this copy tracks the latest subject list.
            AllSubjects = new ObservableCollection<SubjectInfoViewModel>(obj);
        }

        private void Instance_OnAuthRequired()
        {
            Plugins.PromptLogin.Execute(null);
        }

        private void Instance_CurrentSubjectChanged(SubjectInfoViewModel subject)
        {
            CurrentSubject = subject;
        }

        private void Instance_OnLogout()
        {
            // LoginName is cleared after IsAuthenticated, because the LoginName setter raises
            // CanSignIn and must see the updated authentication flag.
            IsAuthenticated = false;
            ContentManager.Content = null;
            LoginName = null;
        }

        private bool _isAuthenticated;
        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            set { SetProperty(ref _isAuthenticated, value); }
        }
        private bool _CanRegister;
        public bool CanRegister
        {
            get { return _CanRegister; }
            set { SetProperty(ref _CanRegister, value); }
        }

        /// <summary>
        /// Limits the update check to the first authentication that has CheckForUpdate enabled on
        /// this instance.
        /// </summary>
        bool updateChecked;
        /// <summary>
        /// Async void event handler; the work runs on the thread pool. Errors are logged and shown
        /// as a toast, not rethrown.
        /// </summary>
        async void Instance_OnAuthenticated(AppSessionInfoModel obj)
        {
            await Task.Run(async () =>
            {
                try
                {
                    Logger.Info("Session Authenticated...");
                    IsAuthenticated = true;
                    // Test accounts are greeted as "Demo User"; all other accounts use the account
                    // name from the session info.
                    LoginName = "Hello " + (SessionManager.Instance.AccountInfo.IsTestUser ? "Demo User" : obj.Account.Name) + "!";

                    CanRegister = IsAuthenticated;
                    if (Plugins.GetEnvConfig().CheckLicence )
                    {
                        // With licence checks enabled, registration is allowed only when
                        // authenticated and no licence is found. For example, an existing licence
                        // makes CanRegister false.
                        CanRegister = CanRegister
                            && new LicenseManager(this.Session).GetLicense() == null;
                    }
                    // Broadcasting the current Subjects also refreshes the static AllSubjects
                    // through Instance_SubjectsLoaded.
                    await GlobalEventManager.Instance.Fire_SubjectsLoaded(Subjects);

                    if (Plugins.GetEnvConfig().CheckForUpdate && !updateChecked)
                    {
                        // Set before awaiting, so a failed check is not repeated on a later
                        // authentication.
                        updateChecked = true;
                        await CheckForAppUpdate();
                    }

                }
                catch (Exception ex)
                {
                    Logger.Error(ex, ex.Message);
                    Alert?.LongToast("Error", ex.Message);
                }
            });
        }

        private string _loginName;
        public string LoginName
        {
            get { return _loginName; }
            // CanSignIn and AppVersion are computed, so this setter raises their change
            // notifications as well.
            set { SetProperty(ref _loginName, value); OnPropertyChanged(nameof(CanSignIn)); OnPropertyChanged(nameof(AppVersion)); }
        }

        public bool CanSignIn
        {
          get { return !IsAuthenticated && !IsBusy; }
        }

        private bool initializing;
        public SubjectInfoViewModel GetSubject(string name)
        {
            // Compares names case-insensitively with ToLower. It returns null when there is no
            // search view model or no match. SingleOrDefault throws if two subjects share a name,
            // and a null name throws.
            return SubjectSearchVM?.Items
                .SingleOrDefault(i => i.Name.ToLower() == name.ToLower());
        }

        public ICommand LoginCommand
        {
            get
            {
                // A new command instance is created on every read.
                return new QRDelegateCommand(ExecuteLogin);
            }
        }
        public ICommand NewRegistrationCommand
        {
            get
            {
                return new QRDelegateCommand(NewRegistration);
            }
        }

        public ICommand RegisterProductCommand
        {
            get
            {
                return new QRDelegateCommand(RegisterProduct);
            }
        }


        private void RegisterProduct(object obj)
        {
            new LicenseManager(Session).PromptRegisterProduct();
        }

        /// <summary>
        /// Logs access to a feature
        /// </summary>
        /// <param name="featureName"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task LogFeatureAccess(string featureName, FeatureContext context)
        {
            // The context is serialized to JSON for the request. Failures are logged and never
            // reach the caller.
            await Task.Run(async () =>
            {
                try
                {
                    await Services.Utils.LogFeatureAccess(new AppFeatrureAccessRequest
                    {
                        FeatureName = featureName,
                        FeatureContent = JsonConvert.SerializeObject(context),
                        AccessUtc = DateTime.UtcNow
                    });
                }
                catch (Exception ex)
                {
                    Instance.Logger.Error(ex, ex.Message);
                }
            });
        }

        public ICommand SignoutCommand
        {
            get
            {
                return new QRDelegateCommand(async (o) => 
                {
                    await Session.Logout();
                });
            }
        }

        public ICommand PromptLogin { get; set; }
        public ICommand PromptRegistration { get; set; }
        public IAlert Alert
        {
            get { return Plugins?.Alert;}
        }
        private void ExecuteLogin(object o)
        {
            // Passes the product-registration command as the prompt's parameter.
            Plugins?.PromptLogin.Execute(RegisterProductCommand);
        }

        private void NewRegistration(object o)
        {
            // The registration prompt receives an anonymous object with an empty email.
            Plugins?.PromptUserRegistration.Execute(new { UserEmail = "" });
        }
        public ViewType CurrentView
        {
            get { return _currentView; }
            set
            {
                // The SetProperty result is ignored, so the event and the CurrentViewName
                // notification fire even when the value is unchanged.
                SetProperty(ref _currentView, value);
                OnCurrentViewChanged?.Invoke(value);
                OnPropertyChanged(nameof(CurrentViewName));
            }
        }
        /// <summary>
        /// Derived from the enum value's description, not stored.
        /// </summary>
        public string CurrentViewName { get { return Utils.EnumUtils.Enum2Description(_currentView); } }

        SubjectInfoViewModel _currentSubject;
        public SubjectInfoViewModel CurrentSubject { get { return _currentSubject; } set { SetProperty(ref _currentSubject, value); } }

        public SubjectSearchVM SubjectSearchVM { get; private set; }

        public EBookSearchVM EBooksVM { get; private set; }
    }
}
