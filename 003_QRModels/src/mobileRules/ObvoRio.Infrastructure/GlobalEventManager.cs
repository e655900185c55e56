/*
 * Provides one shared hub of application-wide events, such as authentication, licensing,
 * purchases, connectivity and initialisation stages. Other code subscribes to the events directly
 * and raises them through the Fire_ methods. Every Fire_ method passes its arguments to
 * AsyncInvoke, which hands each subscribed handler, one at a time, to the platform dispatcher from
 * a worker task. Raising an event with no subscribers does nothing, and Fire_OnAuthenticated also
 * ignores a null session.
 */
using CalroVex.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Models;
using Plugins;
using Taltevo.CommonTypes;
using ObvoRio.ViewModels;

namespace ObvoRio.Infrastructure
{
    public class GlobalEventManager
    {
        /// <summary>
        /// Set once by the static constructor; because the instance constructor is private, this is
        /// the only instance.
        /// </summary>
        public static readonly GlobalEventManager Instance;
        static GlobalEventManager()
        {
            Instance = new GlobalEventManager();
        }

        public event Action<AppSessionInfoModel> OnAuthenticated;
        public event Action OnLogout;
        public event Action<SubjectInfoViewModel> CurrentSubjectChanged;
        public event Action<IList<SubjectInfoViewModel>> SubjectsLoaded;
        public event Action OnAuthRequired;
        public event Action OnMCQInitialized;
        public event Action OnInitIAP;
        public event Action<QRTypes.ConsumablePurchaseData> OnIAPConsumablePurchaseCompleted;
        public event Action OnAccountRefreshed;
        public event Action<LicenseManager.License> OnLicenceValidated;
        public event Action<Exception, LicenseManager.License> OnInvalidLicence;
        public event Action<Exception> OnLicenceExpired;
        public event Action<bool> OnConnectivityChanged;
        public event Action<SchemeAccessControl> OnSubscriptionChanged;
        public event Action OnBookmarkChanged;
        public event Action<string> OnUpdateAvailable;
        public event Action OnIAPInitialized;
        /// <summary>
        /// Carries the stage number; Fire_InitCompleted sends 1 unless a stage is given.
        /// </summary>
        public event Action<int> OnInitCompleted;
        public event Action OnInitCompletedStage2;
        public event Action<DeviceInfo> DeviceInactive;

        public event Action<string, string> ShowMessage;
        public event Action<bool> OnProcessingDeepLink;
        public event Action OnVerifyMobile;

        public event Action OnOfflineMode;


        private GlobalEventManager() { }
        /// <summary>
        /// A null session raises nothing, so handlers always get a non-null argument.
        /// </summary>
        internal async Task Fire_OnAuthenticated(AppSessionInfoModel obj) { if (obj == null) return; await AsyncInvoke(OnAuthenticated, obj); }

        internal async Task Fire_OnOfflineMode() { await AsyncInvoke(OnOfflineMode); }

        public async Task Fire_CurrentSubjectChanged(SubjectInfoViewModel subject) { await AsyncInvoke(CurrentSubjectChanged, subject); }
        public async Task Fire_SubjectsLoaded(IList<SubjectInfoViewModel> subjects) { await AsyncInvoke(SubjectsLoaded, subjects); }

        internal async Task Fire_OnSignOut() { await AsyncInvoke(OnLogout); }
        internal async Task Fire_ShowMessage(string title, string message) { await AsyncInvoke(ShowMessage, title, message); }

        internal async Task Fire_AuthRequired() { await AsyncInvoke(OnAuthRequired); }


        internal async Task Fire_InitCompleted(int stage = 1) { await AsyncInvoke(OnInitCompleted, stage); }

        public async Task Fire_InitCompletedStage2() {  await AsyncInvoke(OnInitCompletedStage2); }

        public async Task Fire_RequestIAPInit() { await AsyncInvoke(OnInitIAP); }
        public async Task Fire_IAPInitialized() { await AsyncInvoke(OnIAPInitialized); }

        public async Task Fire_IAPConsumablePurchaseComplete(QRTypes.ConsumablePurchaseData pdata) { await AsyncInvoke(OnIAPConsumablePurchaseCompleted, pdata); }

        internal async Task Fire_OnMCQInitialized()
        {
            await AsyncInvoke(OnMCQInitialized);
        }

        internal async Task Fire_OnAccountRefreshed()
        {
            await AsyncInvoke(OnAccountRefreshed);
        }

        internal async Task Fire_OnLicenceValidated(LicenseManager.License licence)
        {
            await AsyncInvoke(OnLicenceValidated, licence);
        }

        /// <summary>
        /// The licence defaults to null, so handlers must accept a null second argument.
        /// </summary>
        internal async Task Fire_InvalidLicence(Exception ex, LicenseManager.License licence = null)
        {
            await AsyncInvoke(OnInvalidLicence, ex, licence);
        }

        internal async Task Fire_LicenceExpired(Exception ex)
        {
            await AsyncInvoke(OnLicenceExpired, ex);
        }

        public async Task Fire_OnConnectivityChanged(bool isConnected)
        {
            await AsyncInvoke(OnConnectivityChanged, isConnected);
        }

        internal async Task Fire_OnSubscriptionChanged(SchemeAccessControl scheme)
        {
            await AsyncInvoke(OnSubscriptionChanged, scheme);
        }

        internal async Task Fire_OnBookmarkChanged()
        {
            await AsyncInvoke(OnBookmarkChanged);
        }

        internal async Task Fire_OnUpdateAvailable(string version)
        {
            await AsyncInvoke(OnUpdateAvailable, version);
        }

        internal async Task Fire_InactiveDevice(DeviceInfo di)
        {
            await AsyncInvoke(DeviceInactive, di);
        }
        public async Task Fire_ProcessingDeepLink(bool completed) => await AsyncInvoke(OnProcessingDeepLink, completed);  

        public async Task Fire_OnVerifyMobile()
        {
            await AsyncInvoke(OnVerifyMobile);
        }

        /// <summary>
        /// The invocation list is read at call time, so handlers added during a raise are not
        /// called for it. Each handler goes to the dispatcher from a new task, and that task is
        /// awaited before the next one starts, which keeps subscription order. The params array is
        /// forwarded unchanged as the handler's arguments, so its count and types must match the
        /// event's delegate. A null delegate means no subscribers, and nothing is invoked.
        /// </summary>
        private async Task AsyncInvoke(Delegate method, params object[] obj)
        {
            if (method != null)
            {
                var handlers = method.GetInvocationList();
                foreach (var handler in handlers)
                    await Task.Factory.StartNew(() => {
                        QR.Instance.Plugins.Dispatcher.Invoke(handler, obj);
                    });
            }
        }
    }
}
