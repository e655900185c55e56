using System;
using System.Threading.Tasks;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Plugin.FirebasePushNotification;

namespace QRMobile.Infrastructure
{
    /// <summary>
    /// Push notifications through Firebase: received ones go to the app's handler (the alerts list),
    /// an opened one opens the item it links to; the device's token is sent to the account service.
    /// </summary>
    public class PushNotificationManager
    {
        public static PushNotificationManager Instance { get; } = new PushNotificationManager();

        bool _receiving;

        public void InitReceiveEvents()
        {
            if (_receiving) return;
            _receiving = true;
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, e) => QR.Instance.Plugins?.OnReceivePushNotification(e.Data);
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, e) =>
            {
                if (e.Data != null && e.Data.TryGetValue("link", out var link) && link != null)
                    DeepLinkProcessor.ProcessDeepLink(link.ToString());
            };
            CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, e) => await Initialize();
        }

        /// <summary>Subscribes to the app's topics and registers the device's token for a signed-in user.</summary>
        public async Task Initialize()
        {
            CrossFirebasePushNotification.Current.Subscribe("general");
            var token = CrossFirebasePushNotification.Current.Token;
            if (string.IsNullOrEmpty(token) || !SessionManager.Instance.IsAuthenticated) return;
            try
            {
                await QR.Instance.Plugins.Services.Session.StoreGCMToken(new { Token = token, UUID = QR.Instance.Plugins.Device.GetMachineID() });
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
            }
        }
    }
}
